using System;

namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The hub's system time, as Get-/Set-MibeZaTime show it.
    /// </summary>
    public class TimeConfigModel
    {
        public DateTime Time { get; set; }
    }
}
