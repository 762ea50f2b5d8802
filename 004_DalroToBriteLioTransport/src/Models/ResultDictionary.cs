/*
 * String-keyed dictionary of arbitrary objects with no added behavior.
 */
using System.Collections.Generic;

namespace DalroTo.BriteLio.Transport.Models
{
    public class ResultDictionary : Dictionary<string, object>
    {
        public ResultDictionary()
        {
        }
    }
}
