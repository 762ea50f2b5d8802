using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting
{
    /// <summary>
    /// Seat settings. Unlike its siblings it does not derive from ModelBase; it defaults to active,
    /// with "?" as the seat name and as the only service id.
    /// </summary>
    public class SeatConfig
    {
        public string SeatName { get; set; } = "?";

        public bool IsActive { get; set; } = true;

        public MultiServiceMode MultiServiceMode { get; set; }

        public JobHandlingMode JobHandlingMode { get; set; }

        public string[] ServiceConfigIds { get; set; } = new[] { "?" };
    }
}
