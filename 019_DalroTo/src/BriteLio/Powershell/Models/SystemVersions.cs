namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// The versions of the hub's parts, as Get-MibeZaVersions shows them.
    /// </summary>
    public class SystemVersions
    {
        public string Firmware { get; set; }

        public string Frontend { get; set; }

        public string PersonalPrinting { get; set; }

        public string DalroToClient { get; set; }

        public string EzeepClient { get; set; }
    }
}
