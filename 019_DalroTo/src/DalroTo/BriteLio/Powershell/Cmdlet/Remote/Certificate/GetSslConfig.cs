/*
 * Fetches the SSL configuration from the SslConfig controller's GetConfig action. It writes it as
 * an SslConfigVieModel that copies the two certificate fields and their two use flags.
 */
using BriteLio.Powershell.Models;
using BriteLio.Transport.Models.Certificate;
using System;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;



namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Certificate
{
    [Cmdlet(VerbsCommon.Get, NounPrefix + "SslConfig")]
    public class GetSslConfig : CmdletBase<Void, SslConfig>
    {
        /// <summary>
        /// The controller name is passed by position, unlike the other cmdlets, which name it.
        /// </summary>
        public GetSslConfig() : base("SslConfig", method: "GetConfig") { }


        protected override async Task<SslConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request()
                .GetJsonAsync<SslConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(SslConfig sslConfig)
        {
            // without type 'PSObject' because there are problems on the server side to convert it back to 'PSObject' (values were missed)
            var ssl = new SslConfigVieModel
            {
                ClientPrintCertificate = sslConfig.ClientPrintCertificate,
                UseClientPrintCertificate = sslConfig.UseClientPrintCertificate,
                WebServerCertificate = sslConfig.WebServerCertificate,
                UseWebServerCertificate = sslConfig.UseWebServerCertificate
            };

            // Exactly one view model is written per call. Fields of SslConfig other than the four
            // copied above are dropped.
            WriteObject(ssl);
        }
    }
}
