/*
 * Serves the certificate settings from the service configuration and takes certificate files
 * posted as a multipart form, reading each one into memory for the loader.
 */
using System.IO;
using BriteLio.Common.Certificates;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Certificate;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class CertificateController : ApiControllerBase
    {
        private readonly IServiceDataManager _service;
        private readonly ICertificateLoader _loader;

        public CertificateController(IServiceDataManager service, ICertificateLoader loader)
        {
            _service = service;
            _loader = loader;
        }

        [HttpGet]
        public CertificateConfig GetConfig() => _service.GetData().CertificateConfig;

        /// <summary>
        /// Imports each uploaded file into the certificate store; a file that can't be read without
        /// a password stays unconfirmed.
        /// </summary>
        [HttpPost]
        public ResultDictionary UploadUnconfirmedCertificate()
        {
            // With no files in the form the loop does nothing, and the reply is still an empty
            // success.
            foreach (var file in Request.Form.Files)
            {
                // One buffer per file, disposed at the end of each pass, because Import takes a
                // byte array rather than a stream.
                using var bytes = new MemoryStream();
                file.CopyTo(bytes);
                var import = _loader.Import(bytes.ToArray());
                if (import.IsSuccess)
                    _loader.Delete(import.Ids);
            }
            return new ResultDictionary();
        }
    }
}
