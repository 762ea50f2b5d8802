namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The print defaults of the connection service, as Get-/Set-MibeZaDalroToConfig show them.
    /// </summary>
    public class DalroToDefConfigViewModel
    {
        public ushort Port { get; set; }

        public uint BandwidthControl { get; set; }

        public bool EnableBandwidthControl { get; set; }

        public int WriteTimeout { get; set; }
    }
}
