using BriteLio.Transport.Models.SNMP.V3;

namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The hub's SNMP v3 agent, as Get-/Set-MibeZaSnmpAgentV3 show it.
    /// </summary>
    public class SnmpV3ConfigViewModel
    {
        public bool IsActive { get; set; }

        public string Username { get; set; }

        public AuthenticationType AuthenticationType { get; set; }
        public string AuthenticationPassphrase { get; set; }

        public Privacy PrivacyType { get; set; }
        public string PrivacyPassphrase { get; set; }
    }
}
