/*
 * List of driver items that can be deep-copied.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BriteLio.Transport.Models.Fennovio
{
    class FennovioDriverList : List<FennovioDriverItem>, ICloneable
    {
        /// <summary>
        /// Round-trips the list through JSON to get new item instances. GetType keeps the runtime
        /// list type.
        /// </summary>
        public object Clone()
        {
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }
    }
}
