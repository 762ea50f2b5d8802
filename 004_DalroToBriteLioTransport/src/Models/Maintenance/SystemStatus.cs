/*
 * Reports device status: two flags and one free-form string per software component.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Maintenance
{
    public class SystemStatus : ModelBase
    {
        /// <summary>
        /// This class defines no validation logic of its own. ConfigurationBackup stores it as its
        /// Maintenance section.
        /// </summary>
        public bool IsRestarting { get; set; }

        public bool IsEzeep { get; set; }

        public string Firmware { get; set; }


        public string Frontend { get; set; }


        public string ThnuClnt { get; set; }


        public string PersonalPrinting { get; set; }

        public string StratodeskClient { get; set; }

        public string EzeepClient { get; set; }

        public string EzHubGwClient { get; set; }
    }
}
