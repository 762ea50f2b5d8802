/*
 * Checks certificate upload against a running service. openssl first makes a self-signed key and
 * certificate in the device root's upload folder, and the test joins them into one PEM and also
 * packs them into a password-protected PKCS#12 file. The PEM is added and listed, then the PKCS#12
 * file is added without a password. The SSL config is written beforehand so that it already names
 * the new certificate's thumbprint, and the expected listing shows that certificate as locked.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace ConfigService.Tests
{
    public class CertificateTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public CertificateTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void AnOpensslPemIsStoredAndListedAndAPasswordProtectedFileStaysUnconfirmed()
        {
            var dir = Directory.CreateDirectory(Path.Combine(_service.DeviceRoot, "upload")).FullName;
            OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 30 -subj /CN=hub.example");
            OpenSsl(dir, "pkcs12 -export -in cert.pem -inkey key.pem -passout pass:secret -out hub.p12");
            File.WriteAllText(Path.Combine(dir, "hub.pem"), File.ReadAllText(Path.Combine(dir, "cert.pem")) + File.ReadAllText(Path.Combine(dir, "key.pem")));
            // The thumbprint is read from the certificate part alone, which is the value expected
            // both in the certificate listing and in the SSL config.
            var thumbprint = X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(dir, "cert.pem"))).Thumbprint;
            var sslConfig = Directory.CreateDirectory(Path.Combine(_service.DeviceRoot, "var/dalroto")).FullName + "/SslConfig.json";
            File.WriteAllText(sslConfig, $"{{\"UseWebServerCertificate\":true,\"WebServerCertificate\":\"{thumbprint}\"}}");

            var result = _service.Module(
                $"Add-MibeZaCertificate {dir}/hub.pem",
                "\"unconfirmed=$(Get-MibeZaUnconfirmedCertificate)\"",
                "Get-MibeZaCertificate | % { \"certificate=$($_.IssuedTo) $($_.Thumbprint) $($_.HasPrivateKey) $($_.IsLocked)\" }",
                "$s = Get-MibeZaSslConfig",
                "\"ssl=$($s.UseWebServerCertificate) $($s.WebServerCertificate)\"",
                $"Add-MibeZaCertificate {dir}/hub.p12",
                "\"unconfirmed=$(Get-MibeZaUnconfirmedCertificate)\"");

            Assert.Equal("", result.Err);
            // The whole output is compared, so the lines must come in script order. The second
            // unconfirmed=True follows adding the PKCS#12 file, for which no password is given.
            Assert.Equal($"unconfirmed=False\ncertificate=hub.example {thumbprint} True True\nssl=True {thumbprint}\nunconfirmed=True\n", result.Out);
        }

        private static void OpenSsl(string dir, string args)
        {
            // Standard error is redirected and read to the end before waiting, so openssl's
            // messages stay out of the test output and a full pipe cannot block the wait. A
            // nonzero exit code fails the test.
            using var openssl = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, RedirectStandardError = true });
            openssl.StandardError.ReadToEnd();
            openssl.WaitForExit();
            Assert.Equal(0, openssl.ExitCode);
        }
    }
}
