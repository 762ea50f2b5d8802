/*
 * Keeps Promtail's remote-logging setup as files in the Promtail config folder, with config.yml as
 * the main file handled by the file backend base. Reading gives back only the expiry date of the
 * client certificate in client_cert.pem. Writing parses the submitted token and then either
 * installs the CA, client certificate, key, rendered config and enabled marker, or blanks the
 * certificate files and removes the marker. Both paths then restart promtail and rsyslog, and a
 * token with an invalid format is reported afterwards as a ValidationException on
 * RemoteLoggingToken.
 */
using BriteLio.Common.Certificates;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.ValidationRules.Logs;

using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BriteLio.Config.Data.Backend.Logs
{
    public class ExternalPromtailBackend : FileDataBackendBase<LogConfig>, IExternalPromtailBackend
    {
        private readonly ISettings _settings;
        private readonly IHost _host;
        private readonly ICertificateConverter _certConverter;

        public ExternalPromtailBackend(ILogService logService, IFileSystem fs, ISettings settings, IHost host, ICertificateConverter certConverter)
            : base(logService, fs, System.IO.Path.Join(settings.PromtailConfFolderPath, "config.yml"))
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _certConverter = certConverter;
        }

        protected override LogConfig GetData()
        {
            try
            {
                // Only the first certificate in the PEM file is used; any failure to read or
                // describe it is logged and turns into a null result instead of an exception.
                ICertificate[] certData = _certConverter.OpenSslDescribe(OpenSslCertConverter.OpenSSLForm.PEM, System.IO.Path.Join(_settings.PromtailConfFolderPath, "client_cert.pem"), "");
                if (certData == null || certData.Length == 0)
                {
                    _log.Error("Failed to parse client_cert.pem");
                    return null;
                }
                // If the first entry or its ValidUntil is null, .Value throws
                // InvalidOperationException, which the catch below turns into a null result.
                return new LogConfig { RemoteLoggingValidUntil = (certData.First()?.ValidUntil).Value };
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                return null;
            }
        }

        protected override void SetData(LogConfig data)
        {
            var remoteLoggingToken = new RemoteLoggingToken(_log);
            // Only VALID installs the token; every other status falls through to the disable
            // branch.
            RemoteLoggingToken.Status savingStatus = remoteLoggingToken.Parse(data.RemoteLoggingToken);

            if (savingStatus == RemoteLoggingToken.Status.VALID)
            {
                InstallPromtailConfig(remoteLoggingToken, data);
                if (!_fs.FileExists(_settings.PromtailEnabledMarker))
                {
                    _fs.WriteAllText(_settings.PromtailEnabledMarker, string.Empty);
                }
            }
            else
            {
                // Disable
                _fs.DeleteIfExists(_settings.PromtailEnabledMarker);
                // The certificate files are blanked rather than deleted, so they still exist but
                // hold nothing.
                _fs.WriteAllText(System.IO.Path.Join(_settings.PromtailConfFolderPath, "ca_cert.pem"), string.Empty);
                _fs.WriteAllText(System.IO.Path.Join(_settings.PromtailConfFolderPath, "client_cert.pem"), string.Empty);
                _fs.WriteAllText(System.IO.Path.Join(_settings.PromtailConfFolderPath, "client_key.pem"), string.Empty);
            }
            // Restart services
            DebianService.ServiceAction(_host.Shell, DebianServiceName.promtail, DebianServiceAction.Restart);
            // The restarts run before the format error is thrown, so an enable or disable already
            // written to disk takes effect even when the call then fails.
            DebianService.ServiceAction(_host.Shell, DebianServiceName.rsyslog, DebianServiceAction.Restart);

            // Report save error
            if (savingStatus == RemoteLoggingToken.Status.INVALID_FORMAT)
            {
                // Statuses other than VALID and INVALID_FORMAT disable logging without raising an
                // error.
                ThrowException("LOG_PROMTAIL_ERROR_MAGIC_STRING_INVALID_FORMAT", data);
            }
        }

        private void InstallPromtailConfig(RemoteLoggingToken remoteLoggingToken, LogConfig data)
        {
            try
            {
                // Write files from Post data
                _fs.WriteAllText(System.IO.Path.Join(_settings.PromtailConfFolderPath, "ca_cert.pem"), remoteLoggingToken.CA);
                _fs.WriteAllText(System.IO.Path.Join(_settings.PromtailConfFolderPath, "client_cert.pem"), remoteLoggingToken.Cert);
                _fs.WriteAllText(System.IO.Path.Join(_settings.PromtailConfFolderPath, "client_key.pem"), remoteLoggingToken.Key);
            }
            catch (IOException)
            {
                _log.Error($"Failed to write file(s) to directory '{_settings.PromtailConfFolderPath}'.");
                // ThrowException always throws, so a failed certificate write stops the method
                // before the template is read.
                ThrowException("LOG_PROMTAIL_ERROR_MAGIC_STRING_INSTALL_FAILED", data);
            }

            // Write promtail config from template
            string templatePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Environment.CurrentDirectory, "promtail-config-template.yml");
            string template = _fs.ReadAllText(templatePath);
            if (string.IsNullOrWhiteSpace(template)) throw new Exception("Empty Promtail config template!");
            // Placeholder {0} receives the Loki push URL and {1} the support case number, so any
            // literal braces in the YAML template must be doubled or string.Format throws
            // FormatException.
            string conf = string.Format(template, _settings.LokiPushURL, remoteLoggingToken.SupportCaseNumber);

            try
            {
                // Writes to the base class Path, which the constructor set to config.yml in the
                // Promtail folder.
                this.SetFileText(conf);
            }
            catch (IOException)
            {
                _log.Error($"Failed to write Promtail's config file to '{Path}'.");
                ThrowException("LOG_PROMTAIL_ERROR_MAGIC_STRING_INSTALL_FAILED", data);
            }
        }

        private static void ThrowException(string key, LogConfig data)
        {
            var memberName = $"{nameof(LogConfig.RemoteLoggingToken)}";
            // The key becomes the error message and the result is tied to RemoteLoggingToken, so
            // callers can show the error on that input field.
            throw new ValidationException(new ValidationResult(key, new string[] { memberName }), null, data);
        }
    }
}
