namespace BriteLio.Powershell.Models
{
    /// <summary>
    /// Which certificates the hub uses, as Get-MibeZaSslConfig shows it.
    /// </summary>
    public class SslConfigVieModel
    {
        public string ClientPrintCertificate { get; set; }

        public bool UseClientPrintCertificate { get; set; }

        public string WebServerCertificate { get; set; }

        public bool UseWebServerCertificate { get; set; }
    }
}
