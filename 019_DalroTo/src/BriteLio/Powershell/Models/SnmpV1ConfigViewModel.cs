namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The hub's SNMP v1 agent, as Get-/Set-MibeZaSnmpAgentV1 show it.
    /// </summary>
    public class SnmpV1ConfigViewModel
    {
        public bool IsActive { get; set; }

        public string Communitystring { get; set; }
    }
}
