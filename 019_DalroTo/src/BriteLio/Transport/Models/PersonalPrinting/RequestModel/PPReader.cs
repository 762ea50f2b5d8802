using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPReader : ModelBase
    {
        public string Comment { get; set; }

        public bool IsActive { get; set; }

        public string Name { get; set; }

        //copied from s/v1
        [PrinterPpId]
        public string PrinterID { get; set; } = "1";

        /// <summary>
        /// A reader built this way keeps PrinterID "1" and is inactive.
        /// </summary>
        public PPReader() { }

        /// <summary>Creates a reader from a service config.</summary>
        /// <param name="service">Service configuration.</param>
        /// <param name="active">Seat is active or not</param>
        /// <param name="name">Name of service.</param>
        public PPReader(ServiceConfig service, bool active, string name)
        {
            IsActive = active;
            Comment = service.Comment;
            // Replaces the default "1" with the service's PrinterId, even when that is null. The
            // name comes from the caller, not from the service.
            PrinterID = service.PrinterId;
            Name = name;
        }
    }
}
