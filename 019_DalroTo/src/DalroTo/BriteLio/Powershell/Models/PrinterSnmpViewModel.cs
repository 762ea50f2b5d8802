/*
 * Per-printer SNMP settings as a plain view model. It carries the SNMP version, Communitystring
 * and the V3 user, authentication and privacy settings, plus a UseGlobalSettings flag.
 */
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V3;

namespace DalroTo.BriteLio.Powershell.Models
{
    public class PrinterSnmpViewModel
    {
        public bool UseGlobalSettings { get; set; }

        public SnmpVersion SelectedSnmpVersion { get; set; }

        public string Communitystring { get; set; }

        public string Username { get; set; }

        public AuthenticationType AuthenticationType { get; set; }
        public string AuthenticationPassphrase { get; set; }

        public Privacy PrivacyType { get; set; }
        public string PrivacyPassphrase { get; set; }
    }
}
