// Stand-in for the firmware update server: over https on 127.0.0.1:<port> it serves the versions
// list (a JSON file) at /versions.json, whatever the query, and a firmware image at any other path.
// Its certificate, for 127.0.0.1, is made at start and written as PEM to <cert.pem>: a run trusts it
// by handing that file to the configuration service as SSL_CERT_FILE. It prints a line per request.
//   dotnet FirmwareServer.dll <port> <cert.pem> <versions.json> <image>
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var request = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var names = new SubjectAlternativeNameBuilder();
names.AddIpAddress(IPAddress.Loopback);
request.CertificateExtensions.Add(names.Build());
var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(30));
File.WriteAllText(args[1], certificate.ExportCertificatePem());

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, int.Parse(args[0]), l => l.UseHttps(certificate)));
var app = builder.Build();
app.Run(context =>
{
    var versions = context.Request.Path == "/versions.json";
    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
    return context.Response.SendFileAsync(Path.GetFullPath(versions ? args[2] : args[3]));
});
Console.WriteLine($"Firmware server on https://127.0.0.1:{args[0]}/, certificate in {args[1]}");
app.Run();
