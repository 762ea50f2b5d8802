/*
 * Reads the same certificate configuration as Get-Certificate. It writes only its
 * HasUnconfirmedCertificate flag to the pipeline.
 */
using BriteLio.Transport.Models.Certificate;
using System;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;


namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Certificate
{
    [Cmdlet(VerbsCommon.Get, NounPrefix + "UnconfirmedCertificate")]
    public class GetUnconfirmedCertificate : CmdletBase<Void, CertificateConfig>
    {
        public GetUnconfirmedCertificate() : base(controllerName: "Certificate",
                                                  method: "GetConfig") { }

        protected override Task<CertificateConfig> Execute(Void param, CancellationToken ct)
        {
            return FlurlClient.Request()
                .GetJsonAsync<CertificateConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(CertificateConfig result)
        {
            // A single value is written, not the certificate list, so callers can test it directly
            // in a condition.
            WriteObject(result.HasUnconfirmedCertificate);
        }
    }
}
