using System.Collections.Generic;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Regen #2417
    /// </summary>
    public class LogLines : ModelBase
    {
        /// <summary />
        public IEnumerable<string> Lines { get; set; } = new string[0];
    }
}
