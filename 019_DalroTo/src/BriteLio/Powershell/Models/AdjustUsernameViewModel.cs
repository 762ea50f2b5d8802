namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The connection service's user-name adjustment, as Get-/Set-MibeZaAdjustUsername show it.
    /// </summary>
    public class AdjustUsernameViewModel
    {
        public string Username { get; set; }

        public bool Enabled { get; set; }
    }
}
