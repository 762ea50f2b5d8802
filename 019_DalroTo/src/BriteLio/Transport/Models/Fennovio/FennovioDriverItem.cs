/*
 * One vendor, model and driver entry that supports a text search.
 */
namespace BriteLio.Transport.Models.Fennovio
{
    class FennovioDriverItem : ModelBase
    {
        public string Vendor { get; set; }

        public string Model { get; set; }

        public string Driver { get; set; }

        /// <summary>
        /// Matching is case-insensitive through ToLower on both sides. Driver is searched only when
        /// includeDriver is true, because &amp;&amp; binds tighter than ||. A null Model, Vendor or
        /// text throws.
        /// </summary>
        public bool Contains(string text, bool includeDriver = false)
        {
            var textLower = text.ToLower();
            return Model.ToLower().Contains(textLower) || Vendor.ToLower().Contains(textLower) || includeDriver && Driver.ToLower().Contains(textLower);
        }
    }
}
