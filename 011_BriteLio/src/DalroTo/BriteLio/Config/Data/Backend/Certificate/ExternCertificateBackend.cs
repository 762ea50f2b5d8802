/*
 * Exposes the certificate store as a CertificateConfig for external editing. GetData reads the
 * internal SSL config to find which thumbprints are in active use. It then describes each
 * well-formed stored certificate against that locked list and reports whether any unconfirmed
 * certificates exist. SetData only removes certificates: it deletes every stored certificate whose
 * fingerprint is absent from the submitted descriptions.
 */
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.Backend;
using DalroTo.BriteLio.Transport.Models.Certificate;

namespace DalroTo.BriteLio.Config.Data.Backend.Certificate
{
    public class ExternCertificateBackend : DataBackendBase<CertificateConfig>, IExternCertificateBackend
    {
        private readonly IInternSslConfigBackend internSslBackend;
        private readonly ICertificateLoader certLoader;

        public ExternCertificateBackend(IInternSslConfigBackend internSslBackend, ICertificateLoader certLoader)
        {
            this.internSslBackend = internSslBackend;
            this.certLoader = certLoader;
        }

        protected override CertificateConfig GetData()
        {
            var config = this.internSslBackend.LoadData();

            // A thumbprint is locked only when its matching Use flag is set. Disabled slots become
            // null and are filtered out together with blank values. For example,
            // UseWebServerCertificate false drops WebServerCertificate even when it holds a
            // thumbprint.
            var locked = new[]
            {
                config.UseRootPrintCertificate ? config.RootPrintCertificate : null,
                config.UseClientPrintCertificate ? config.ClientPrintCertificate : null,
                config.UseWebServerCertificate ? config.WebServerCertificate : null,
            }.Where(t => !string.IsNullOrWhiteSpace(t)).ToArray();

            var certificates = certLoader.Store.List();

            var descCertificates = new CertificateDescription[0];

            if (certificates.Any())
            {
                // Certificates missing a fingerprint, issuer or subject are left out of the
                // description list.
                descCertificates = certificates
                    .Where(cert => !cert.IsNullOrDefault() &&
                                   !cert.Fingerprint.IsNullOrWhitespace() &&
                                   !cert.Issuer.IsNullOrWhitespace() &&
                                   !cert.Subject.IsNullOrWhitespace())
                    .Select(cert => new CertificateDescription(cert, locked)).ToArray();
            }
            
            return new CertificateConfig { DescCertificates = descCertificates, HasUnconfirmedCertificate = certLoader.ListUnconfirmed().Any() };
        }   

        protected override void SetData(CertificateConfig data)
        {
            // A lookup, unlike a dictionary, tolerates duplicate thumbprints in the submitted
            // list. Keys are compared as exact strings against the store's Fingerprint values.
            var dic = data.DescCertificates.ToLookup(desc => desc.Thumbprint);
            var outdatedCertificates = certLoader.Store.List().Where(c => !dic.Contains(c.Fingerprint));

            // ToArray runs the query against the store once, before any removal starts.
            certLoader.Store.Remove(outdatedCertificates.ToArray());
        }
    }
}
