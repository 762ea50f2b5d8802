using Newtonsoft.Json;
using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.Fennovio
{
    /// <summary>
    /// Stratos backend class
    /// </summary>
    public class Fennovio : ModelBase
    {
        /// <summary />
        public string Link { get; set; }

        /// <summary />
        public string Code { get; set; }
    }

    /// <summary />
    public class FennovioDriverItem : ModelBase
    {
        /// <summary />
        public string Vendor { get; set; }

        /// <summary />
        public string Model { get; set; }

        /// <summary />
        public string Driver { get; set; }

        /// <summary />
        public bool Contains(string text, bool includeDriver = false)
        {
            // text, Model and Vendor must be non-null, or this throws. Driver must also be
            // non-null when includeDriver is true.
            var lower = text.ToLower();

            // The match is case-insensitive and partial. For example, "hp" matches Vendor "HP
            // Inc.". Driver is only read when includeDriver is true, because of the short-circuit.
            return Model.ToLower().Contains(lower) || Vendor.ToLower().Contains(lower) || (includeDriver && Driver.ToLower().Contains(lower));
        }
    }

    /// <summary />
    public class FennovioDriverList : System.Collections.Generic.List<FennovioDriverItem>, ICloneable
    {
        /// <summary />
        public object Clone()
        {
            // doesn't need to be performant
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }
    }

    /// <summary />
    public class FennovioProxyStatusConfig : ModelBase
    {
        /// <summary />
        public FennovioProxyStatusConfig()
        {
        }

        /// <summary />
        public void ReadProxyStati(string fennovio)
        {
        }

        /// <summary>
        /// Excerpt of data as given by Dalroto if you call `/g/data` in http
        /// </summary>
        private class FennovioData
        {
            /// <summary />
            public string GlobalErrorFile { get; set; } = "";

            /// <summary />
            public string Tokensstate { get; set; }

            /// <summary />
            public string TmpErroCode { get; set; } = "";
        }
    }
}
