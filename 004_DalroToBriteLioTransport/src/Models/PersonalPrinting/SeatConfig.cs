/*
 * Describes a seat: its modes, name, active flag and the ids of the service configs it uses.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class SeatConfig
    {
        public MultiServiceMode MultiServiceMode { get; set; }

        public JobHandlingMode JobHandlingMode { get; set; }

        public string SeatName { get; set; } = "?";

        public bool IsActive { get; set; } = true;

        /// <summary>
        /// The entries of ServiceConfigIds refer to ServiceConfig.ConfigId values. The default
        /// placeholder "?" is not a generated id.
        /// </summary>
        public string[] ServiceConfigIds { get; set; } = new string[] { "?" };

    }
}
