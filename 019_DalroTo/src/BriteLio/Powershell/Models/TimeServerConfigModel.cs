namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The hub's NTP server, as Get-/Set-MibeZaTimeServer show it.
    /// </summary>
    public class TimeServerConfigModel
    {
        public string TimeServer { get; set; }
    }
}
