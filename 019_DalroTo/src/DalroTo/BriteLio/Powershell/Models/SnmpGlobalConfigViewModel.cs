/*
 * Global SNMP settings as a plain view model. It has the same version, Communitystring and V3
 * fields as PrinterSnmpViewModel, with EnableGlobalSnmp in place of UseGlobalSettings.
 */
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V3;

namespace DalroTo.BriteLio.Powershell.Models
{
    public class SnmpGlobalConfigViewModel
    {
        public bool EnableGlobalSnmp { get; set; }

        public SnmpVersion SelectedSnmpVersion { get; set; }

        public string Communitystring { get; set; }

        public string Username { get; set; }

        public AuthenticationType AuthenticationType { get; set; }
        public string AuthenticationPassphrase { get; set; }

        public Privacy PrivacyType { get; set; }
        public string PrivacyPassphrase { get; set; }
    }
}
