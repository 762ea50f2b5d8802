using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.ValidationRules.DalroTo;

namespace BriteLio.Transport.Models.Service
{
    /// <summary>
    /// Transportklasse für den Dalroto connect Dienst
    /// </summary>
    internal class DalroToConConfig :ModelBase
    {

        /// <summary>
        /// Dienst aktiv
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Verbindungsserver (z.B. 192.168.100.101)
        /// </summary>
        [HostName(Types = new[]
        {
            System.UriHostNameType.Dns,
            System.UriHostNameType.IPv4,
            System.UriHostNameType.IPv6
        }, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public string Address { get; set; }

        /// <summary>
        /// Port (i.d.R 4001)
        /// </summary>
        [ConnectionServicePort()]
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public ushort? Port { get; set; } = 4001;

        /// <summary>
        /// Benutzername für den Connect-Server
        /// </summary>
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public uint? ClientId { get; set; }

        /// <summary>
        /// Passwort für den Connect-Server
        /// </summary>
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public uint? AuthKey { get; set; }

        /// <summary>
        /// Intervall in dem der Verbindungsserver erreichbarkeitstest erfolgt in Sekunden
        /// </summary>
        public uint? ConnectInterval { get; set; }

        /// <summary>
        /// GetConnectionServerStatus 
        /// </summary>
        /// <remarks>readonly</remarks>
        public CsConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Anzahl der vorhaltenden ConnectionServer Instanzen
        /// </summary>
        /// <remarks>readonly</remarks>
        public int CsPreFork { get; set; } = 2;
    }
}
