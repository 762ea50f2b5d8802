using System;

using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.Models.Printing
{
    /// <summary>Transportklasse zum Darstellen eines Druckers</summary>
    /// <seealso cref="BriteLio.Transport.Models.Printing.PrinterConfig" />
    public class Printer : ModelBase
    {
        /// <summary>Idx des Druckers</summary>
        /// <updated>5.11.2018</updated>
        [PrinterId(AllowNull = false)]
        public virtual int? PrnUIdx { get; set; }

        /// <updated>5.11.2018</updated>
        [ExtRequired]
        [PrinterName]
        public string PrnName { get; set; }

        /// <updated>5.11.2018</updated>
        public string DrvName { get; set; }

        /// <updated>5.11.2018</updated>
        public string CupsDriver { get; set; }

        /// <updated>5.11.2018</updated>
        public string PnPID { get; set; }

        /// <updated>5.11.2018</updated>
        public string Model { get; set; }

        /// <updated>5.11.2018</updated>
        public string Manufacturer { get; set; }

        /// <updated>5.11.2018</updated>
        public bool AutomaticAdded { get; set; }

        /// <summary>
        /// Angabe dass dieser Drucker neu ist
        /// </summary>
        /// <updated>5.11.2018</updated>
        public bool New { get; set; }

        /// <updated>5.11.2018</updated>
        public SnmpPrinterConfig SnmpConfig { get; set; }

        /// <summary>
        /// Printer-GUID from FENNOVIO Service
        /// </summary>
        /// <updated>5.11.2018</updated>
        public Guid? FennovioCloudDeviceId { get; set; }

        /// <summary>
        /// Gibt den aktuellen fennovio State an
        /// </summary>
        /// <updated>5.11.2018</updated>
        public FennovioPrinterState FennovioState { get; set; }

        /// <summary>
        /// Gibt den Druckerstatus im CUPS als Interner Code an          
        /// </summary>
        /// <updated>5.11.2018</updated>
        public int CupPrinterState { get; set; }

        /// <summary>
        /// Gibt an dass ein Proxy/Fennovio Dienst data zur Verfügung stellt         
        /// </summary>
        /// <updated>5.11.2018</updated>
        public FennovioProxyState ProxyState { get; set; }

        /// <summary>
        /// Die GUID Mobileprint hub server
        /// </summary>
        /// <updated>5.11.2018</updated>
        public Guid? FennovioDeviceId { get; set; }

        /// <updated>5.11.2018</updated>
        [ValidateObject(ErrorMessage = "ERROR_PRINTER_ADDRESS_INVALID")]
        public PrinterAddress Address { get; set; } = new PrinterAddress();        
    }
}
