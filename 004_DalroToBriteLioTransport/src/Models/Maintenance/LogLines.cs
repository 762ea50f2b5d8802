/*
 * Wraps a sequence of log text lines for transport. It starts as an empty array, so Lines is never
 * null on a new instance.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DalroTo.BriteLio.Transport.Models.Maintenance
{
    public class LogLines : ModelBase
    {
        public IEnumerable<string> Lines { get; set; } = new string[0];
    }
}
