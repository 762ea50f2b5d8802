/*
 * Presents the certificate store as a list of descriptions, and a save can only delete
 * certificates. Reading takes the SSL settings, the store contents and the loader's unconfirmed
 * list: only the certificate values of SSL slots that are switched on are passed to each
 * description. Writing keeps only the stored certificates whose fingerprint still appears among
 * the submitted descriptions.
 */
using System;
using System.Linq;
using BriteLio.Common.Certificates;
using BriteLio.Common.Extensions;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Certificate;
using BriteLio.Transport.Models.Maintenance;
using System.Collections.Generic;

namespace BriteLio.Config.Data.Backend.Certificate
{
    public class ExternCertificateBackend : DataBackendBase<CertificateConfig>, IExternCertificateBackend
    {
        private readonly IInternSslConfigBackend internSslBackend;
        private readonly ICertificateLoader certLoader;

        public ExternCertificateBackend(IInternSslConfigBackend internSslBackend,
                                        ICertificateLoader certLoader)
        {
            this.internSslBackend = internSslBackend;
            this.certLoader = certLoader;
        }

        /// <summary>
        /// Read anew each time: uploads reach the store and the unconfirmed list through the
        /// certificate loader, not through this backend.
        /// </summary>
        public override CertificateConfig LoadData() => GetData();

        protected override CertificateConfig GetData()
        {
            var sslConfig = this.internSslBackend.LoadData();

            // A slot adds its value only when its Use flag is set. Null or blank values are then
            // filtered out, so with every flag off the list is empty and no description receives a
            // locked entry.
            var locked = new[]
            {
                sslConfig.UseRootPrintCertificate ? sslConfig.RootPrintCertificate : null,
                sslConfig.UseClientPrintCertificate ? sslConfig.ClientPrintCertificate : null,
                sslConfig.UseWebServerCertificate ? sslConfig.WebServerCertificate : null
            }.Where(t => !string.IsNullOrWhiteSpace(t)).ToArray();

            var allCertificates = certLoader.Store.List();

            // Starting from an empty array means DescCertificates is never null when the store is
            // empty.
            CertificateDescription[] certDescriptions = new CertificateDescription[0];

            if (allCertificates.Any())
            {
                // Certificates that lack a fingerprint, an issuer or a subject are left out of the
                // list entirely.
                certDescriptions = allCertificates
                    .Where(cert => !cert.IsNullOrDefault() 
                    && !cert.Fingerprint.IsNullOrWhitespace()
                    && !cert.Issuer.IsNullOrWhitespace()
                    && !cert.Subject.IsNullOrWhitespace())
                    .Select(cert => new CertificateDescription(cert, locked))
                    .ToArray();
            }

            var config = new CertificateConfig()
            {
                DescCertificates = certDescriptions,
                HasUnconfirmedCertificate = certLoader.ListUnconfirmed().Any()
            };
            return config;
        }

        /// <summary>
        /// Deletion works by omission: any stored certificate whose fingerprint is not among the
        /// submitted thumbprints is removed, and nothing is ever added. An empty description list
        /// therefore removes every stored certificate.
        /// </summary>
        protected override void SetData(CertificateConfig data)
        {
            // A lookup accepts duplicate thumbprints, which a dictionary would reject.
            var tp = data.DescCertificates.ToLookup(desc => desc.Thumbprint);
            var delete = certLoader.Store.List().Where(c => !tp.Contains(c.Fingerprint));

            certLoader.Store.Remove(delete.ToArray());
        }
    }
}
