/*
 * Wraps a sequence of log lines, empty by default rather than null.
 */
using System.Collections.Generic;

namespace BriteLio.Transport.Models.Maintenance
{
    public class LogLines : ModelBase
    {
        /// <summary />
        public IEnumerable<string> Lines { get; set; } = new string[0];
    }
}
