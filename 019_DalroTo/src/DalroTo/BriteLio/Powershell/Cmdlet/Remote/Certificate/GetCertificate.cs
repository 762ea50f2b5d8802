/*
 * Reads the certificate configuration from the Certificate controller and writes matching
 * certificate descriptions to the pipeline. Execute only fetches the JSON. ProcessResult then
 * chooses which entries to output. With no filters, every entry is written. Otherwise each
 * requested thumbprint, and then each requested name, must match an entry, or
 * CertificateCmdletUtility raises a ValidationException. The same GetConfig endpoint is also read
 * by Get-UnconfirmedCertificate.
 */
using BriteLio.Transport.Models.Certificate;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Translation;
using System.ComponentModel.DataAnnotations;


namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Certificate
{
    [Cmdlet(VerbsCommon.Get, NounPrefix + "Certificate")]
    [OutputType(typeof(CertificateDescription))]
    public class GetCertificate : CmdletBase<Void, CertificateConfig>
    {
        [Parameter(
            ValueFromPipeline = true,
            Mandatory = true,
            ParameterSetName = "manual1",
            Position = 0)]
        public string[] Name { get; set; } = new string[] { };

        [Parameter(
            ValueFromPipeline = false,
            Mandatory = false,
            ParameterSetName = "manual2",
            Position = 1)]
        public string[] ThumbPrint { get; set; } = new string[] { };

        public GetCertificate() : base(controllerName: "Certificate",
                                       method: "GetConfig") { }

        protected override Task<CertificateConfig> Execute(Void param, CancellationToken ct)
        {
            return FlurlClient.Request()
                .GetJsonAsync<CertificateConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(CertificateConfig result)
        {
            var certificates = new List<CertificateDescription>();

            // An empty filter on both parameters means the whole list is returned unchanged.
            if (!Name.Any() && !ThumbPrint.Any())
            {
                certificates.AddRange(result.DescCertificates);
            }
            else
            {
                foreach (var byThumbprint in ThumbPrint)
                {
                    // SingleOrDefault yields null when nothing matches, and it throws if two
                    // entries share the same thumbprint.
                    var certificate = result.DescCertificates.SingleOrDefault(p => p.Thumbprint == byThumbprint);
                    CertificateCmdletUtility.ThrowIfNotFound(certificate, $"For ThumbPrint: {byThumbprint}");
                    // Results are added in order: thumbprint matches first, then name matches. A
                    // certificate requested by both thumbprint and name is added twice.
                    certificates.Add(certificate);
                }

                foreach (var byName in Name)
                {
                    // Name is compared exactly against IssuedTo, so case and spacing must match.
                    var certificate = result.DescCertificates.SingleOrDefault(p => p.IssuedTo == byName);
                    CertificateCmdletUtility.ThrowIfNotFound(certificate, $"For Name: {byName}");
                    certificates.Add(certificate);
                }
            }

            // without type 'PSObject' because there are problems on the server side to convert it back to 'PSObject' (values were missed)
            foreach (CertificateDescription printer in certificates.Where(printer => printer.Thumbprint != null))
                WriteObject(printer);
        }
    }

    public static class CertificateCmdletUtility
    {
        /// <summary>
        /// The translation key text becomes the error message, and the context string is used both
        /// as the member name and as the validated value. For example, thumbprint "AB12" gives the
        /// context "For ThumbPrint: AB12".
        /// </summary>
        public static void ThrowIfNotFound(CertificateDescription certificate, string context = "")
        {
            if (certificate == null)
                throw new ValidationException(
                    new ValidationResult(
                            TranslationKey.CERT_ITEM_NOT_FOUND.ToString(),
                            Enumerable.Repeat(context, 1)
                        ),
                    null,
                    context);
        }
    }

}
