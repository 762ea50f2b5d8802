using System.Collections.Generic;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Carries log text lines. Lines starts as an empty sequence, not null.
    /// </summary>
    class LogLines : ModelBase
    {
        public IEnumerable<string> Lines { get; set; } = new string[0];
    }
}
