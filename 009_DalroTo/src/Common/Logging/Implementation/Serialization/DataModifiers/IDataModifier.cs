/*
 * Declares no members of its own; types implement it only to be marked as data modifiers.
 */
namespace DalroTo.Common.Logging.Implementation.Serialization.DataModifiers
{
    public interface IDataModifier
    {
    }
}
