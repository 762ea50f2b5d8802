// Stand-in for BriteLio.Fennovio.Lib, the client library of the Fennovio cloud-print service
// (OAuth device-code sign-in, printer registration, device tokens), which the repository does not
// hold. Only the members the configuration service calls. The models are saved and loaded as JSON
// files and the certificate request is made for real with BouncyCastle, but there is no cloud:
// every call to it fails with a non-retryable FennovioException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Fennovio.Lib.Exceptions;
using BriteLio.Fennovio.Lib.Model;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;

namespace BriteLio.Fennovio.Lib.Model
{
    public abstract class BaseModel
    {
        /// <summary>Null when the file does not exist.</summary>
        public static async Task<T> Load<T>(string path, CancellationToken ct) where T : BaseModel
        {
            ct.ThrowIfCancellationRequested();
            if (!File.Exists(path)) return null;
            using (var reader = new StreamReader(path))
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        public async Task Save(string path, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var writer = new StreamWriter(path))
                await writer.WriteAsync(JsonConvert.SerializeObject(this));
        }
    }

    public class LinkAndCodeResponse : BaseModel
    {
        public string DeviceCode { get; set; }
    }

    public class FennovioTokenResponse : BaseModel
    {
        public string AccessToken { get; set; }
    }

    /// <summary>A key pair and the PEM certificate signing request made from it.</summary>
    public class CertificateInfo : BaseModel
    {
        public string PrivateKeyPem { get; set; }
        public string CertificateRequestPem { get; set; }
    }

    public class FennovioPrinter : BaseModel
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string DeviceType { get; set; }
        public CertificateInfo CertificateRequest { get; set; }
    }

    public class RegistrationResponse : BaseModel
    {
        public string Id { get; set; }
    }

    public class RegistrationSuccess : BaseModel
    {
        public Guid? CloudDeviceId { get; set; }
    }
}

namespace BriteLio.Fennovio.Lib.Exceptions
{
    public enum FennovioErrorCode { NonRetryable, Throttling, FailScanTokenFile }

    public class FennovioException : Exception
    {
        public FennovioException(FennovioErrorCode errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public FennovioErrorCode ErrorCode { get; }

        internal static FennovioException NoCloud(string call) =>
            new FennovioException(FennovioErrorCode.NonRetryable, $"{call}: the Fennovio cloud is not available (stand-in library).");
    }
}

namespace BriteLio.Fennovio.Lib.Calls
{
    public class AuthorizeCall
    {
        public Task<LinkAndCodeResponse> GetLinkAndCode(string clientId, CancellationToken ct) =>
            Task.FromException<LinkAndCodeResponse>(FennovioException.NoCloud(nameof(GetLinkAndCode)));

        public Task<FennovioTokenResponse> PollToken(string clientId, string deviceCode, string grantType) =>
            Task.FromException<FennovioTokenResponse>(FennovioException.NoCloud(nameof(PollToken)));
    }

    public class RegisterCall
    {
        public Task<RegistrationResponse> RegisterPrinter(FennovioPrinter printer, string userToken) =>
            Task.FromException<RegistrationResponse>(FennovioException.NoCloud(nameof(RegisterPrinter)));

        public Task<RegistrationSuccess> PollRegisterStatus(RegistrationResponse response, string userToken) =>
            Task.FromException<RegistrationSuccess>(FennovioException.NoCloud(nameof(PollRegisterStatus)));

        public Task<FennovioTokenResponse> GetDeviceToken(RegistrationSuccess success, string clientId, CertificateInfo certificate) =>
            Task.FromException<FennovioTokenResponse>(FennovioException.NoCloud(nameof(GetDeviceToken)));
    }
}

namespace BriteLio.Fennovio.Lib.Utils
{
    public class CertificateGenerator
    {
        /// <summary>A new 2048-bit RSA key and a SHA-256 signing request for the given subject.</summary>
        public Task<CertificateInfo> Generate(Dictionary<DerObjectIdentifier, string> subject)
        {
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var keys = keyGenerator.GenerateKeyPair();
            var name = new X509Name(subject.Keys.ToList(), subject);
            var request = new Pkcs10CertificationRequest("SHA256WITHRSA", name, keys.Public, null, keys.Private);
            return Task.FromResult(new CertificateInfo { PrivateKeyPem = Pem(keys.Private), CertificateRequestPem = Pem(request) });
        }

        private static string Pem(object value)
        {
            var text = new StringWriter();
            var writer = new PemWriter(text);
            writer.WriteObject(value);
            writer.Writer.Flush();
            return text.ToString();
        }
    }
}
