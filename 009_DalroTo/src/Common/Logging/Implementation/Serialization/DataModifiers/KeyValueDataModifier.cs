/*
 * Stores a key and a value given at construction, as an IDataModifier.
 */
namespace DalroTo.Common.Logging.Implementation.Serialization.DataModifiers
{
    public class KeyValueDataModifier : IDataModifier
    {
        private object key;
        private object value;

        public KeyValueDataModifier(object key, object value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
