/*
 * Reports the host's live IPv4 address, gateway and IPv6 settings, and on save writes a
 * NetworkManager connection file for the configured interface. Saving builds a
 * NetworkManagerConfig from the request. It deploys the 802.1X certificates the chosen EAP type
 * needs and, when a client certificate comes back, settles the EAP identity from it. The file mode
 * is then set to owner-only and the generated text is written both to the connection file and to a
 * second path from settings.
 */
using BriteLio.Common.Certificates;
using BriteLio.Common.Extensions;
using BriteLio.Common.Logging;
using BriteLio.Config.File.Writer;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.EAP;
using BriteLio.Transport.Models.Network;
using System.Security.Cryptography.X509Certificates;

namespace BriteLio.Config.Data.Backend.Network
{
	public class ExternalInterfacesDataBackend : FileDataBackendBase<NetworkConfig>, IExternalInterfacesDataBackend
	{
		private readonly IHost _host;
		private readonly ISettings _settings;
		private readonly ICertificateLoader _certLoader;

		/// <summary>
		/// The base path is folder + "/" + interface + ".nmconnection". For example, folder A and
		/// interface eth0 give A/eth0.nmconnection.
		/// </summary>
		public ExternalInterfacesDataBackend(
			ILogService logservice,
			IHost host,
			ISettings settings,
			ICertificateLoader certLoader
			)
			: base(logservice, host?.FileSystem, settings?.SysNetworkConfigPath + "/" + settings?.SysNetworkInterface + ".nmconnection")
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			if (settings == null) throw new ArgumentNullException(nameof(settings));

			_host = host;
			_settings = settings;
			_certLoader = certLoader;

			// Interface can be reassigned later, but the file path passed to the base stays the
			// one built in the constructor.
			Interface = settings.SysNetworkInterface;
		}

		public string Interface { get; set; }

		protected override NetworkConfig GetData()
		{
			var ipV4 = _host.GetIpV4Addr();
			var gateway = _host.GetIpV4Gateway();
			var ipV6 = _host.GetIpV6Addr();

			var backendConfig = new NetworkConfig();
			backendConfig.IpV4 = ipV4;
			backendConfig.IpV6 = ipV6;
			// The gateway is stored on the IPv4 object returned by the host, so GetIpV4Addr must
			// not return null.
			backendConfig.IpV4.Gateway = gateway;

			return backendConfig;
		}

		protected override void SetData(NetworkConfig data)
		{
			_log.Information("create config");
			// The config object is created here, but Write runs only after the EAP identity has
			// been settled below.
			var networkManagerConfig = new NetworkManagerConfig(Interface, _log, _settings)
			{
				IpV4 = data.IpV4,
				IpV6 = data.IpV6,
				eapConfig = data.Eap,
			};

			X509Certificate2 certForIdentity = null;
			// data.Eap must be non-null. A client certificate is returned only for TLS, or for
			// PEAP or TTLS with inner EAP-TLS. PEAP with another inner method still deploys the
			// client and root certificates, TTLS with another inner method deploys only the root
			// certificate, and any other type deploys nothing.
			if (data.Eap.IsActive)
			{
				switch (data.Eap.SelectedType)
				{
					case EAPTypes.TLS:
						certForIdentity = DeployCertificatesAndGetCert(data.Eap);
						break;
					case EAPTypes.PEAP:
						if (data.Eap.SelectedInnerAuthOption == EAPInnerAuthOption.EAPTLS)
							certForIdentity = DeployCertificatesAndGetCert(data.Eap);
						else
							DeployCertificates(data.Eap);
						break;
					case EAPTypes.TTLS:
						if (data.Eap.SelectedInnerAuthOption == EAPInnerAuthOption.EAPTLS)
							certForIdentity = DeployCertificatesAndGetCert(data.Eap);
						else
							DeployRootCert(data.Eap);
						break;
				}
			}

			if (certForIdentity != null)
			{
				// The certificate returned by the loader is disposed once the identity has been
				// read from it.
				using (certForIdentity)
				{
					var frontendIdentity = data.Eap.Username;
					var upn = certForIdentity.ExtractUpn();

					if (upn == null && certForIdentity.HasSanExtension())
					{
						_log.Warning("Certificate has SAN extension but no UPN could be extracted");
					}

					// As the log labels show, the identity comes from the manually entered name if
					// there is one, else from a UPN in the SAN, else from the subject CN.
					data.Eap.Username = certForIdentity.ExtractIdentity(frontendIdentity);

					var identitySource = !string.IsNullOrWhiteSpace(frontendIdentity) ? "manual" : !string.IsNullOrWhiteSpace(upn) ? "UPN from SAN" : "CN from Subject";
					// Only the first three characters are logged. For example, "abcdef" becomes
					// "abc***", while a name of three characters or fewer, or null, becomes "***".
					var maskedUsername = data.Eap.Username?.Length > 3 ? data.Eap.Username.Substring(0, 3) + "***" : "***";
					_log.Debug($"802.1X Identity source: {identitySource}, value: {maskedUsername}");

					// When no anonymous outer identity was given, the real identity is used for it
					// too.
					if (string.IsNullOrWhiteSpace(data.Eap.AnnonymusUsername))
					{
						data.Eap.AnnonymusUsername = data.Eap.Username;
					}
				}
			}

			//networkconfig file should not be readable by user "pi" but only by user "system-connections" and "root"
			_fs.Chmod(Path, 0b0000_0001_1000_0000); // 600
			string fileData = networkManagerConfig.Write();

			SetFileText(fileData);
			// The same text is also written to the TPTestNetworkManagerconfig path.
			_host.FileSystem.WriteAllText(_settings.TPTestNetworkManagerconfig, fileData);
		}

		/// <summary>
		/// The client certificate is deployed before the root certificate, and the client
		/// certificate is returned, or null if no thumbprint was set.
		/// </summary>
		private X509Certificate2 DeployCertificatesAndGetCert(EapConfig eapConfig)
		{
			var cert = DeployClientCertAndGetCert(eapConfig);
			DeployRootCert(eapConfig);
			return cert;
		}

		private void DeployCertificates(EapConfig eapConfig)
		{
			DeployClientCert(eapConfig);
			DeployRootCert(eapConfig);
		}

		/// <summary>
		/// An empty root thumbprint deletes any CA file already deployed, so an earlier CA is not
		/// left in place.
		/// </summary>
		private void DeployRootCert(EapConfig eapConfig)
		{
			if (string.IsNullOrWhiteSpace(eapConfig.RootCertThumbprint))
			{
				_host.FileSystem.DeleteIfExists(_settings.SysNetworkCertCA);
			}
			else
			{
				_certLoader.Deploy(eapConfig.RootCertThumbprint, _settings.SysNetworkCertCA, false, CertificateFormat.CaChain | CertificateFormat.Pem);
			}
		}

		/// <summary>
		/// With no client thumbprint, both the certificate file and the key file are deleted and
		/// null is returned. Otherwise the certificate is written without its key and the key to
		/// its own file, both PEM, and both files are set to mode 600.
		/// </summary>
		private X509Certificate2 DeployClientCertAndGetCert(EapConfig eapConfig)
		{
			X509Certificate2 foundCert = null;

			if (string.IsNullOrWhiteSpace(eapConfig.ClientCertThumbprint))
			{
				_host.FileSystem.DeleteIfExists(_settings.SysNetworkCertClient);
				_host.FileSystem.DeleteIfExists(_settings.SysNetworkCertClientKey);
			}
			else
			{
				foundCert = _certLoader.DeployAndGetCertificate(
					eapConfig.ClientCertThumbprint,
					_settings.SysNetworkCertClient,
					withKey: false,
					CertificateFormat.Base64 | CertificateFormat.Pem
				);

				_certLoader.Deploy(
					eapConfig.ClientCertThumbprint,
					_settings.SysNetworkCertClientKey,
					withKey: true,
					CertificateFormat.Base64 | CertificateFormat.Pem
				);

				_host.FileSystem.Chmod(_settings.SysNetworkCertClient, 0b0000_0001_1000_0000); // 600
				_host.FileSystem.Chmod(_settings.SysNetworkCertClientKey, 0b0000_0001_1000_0000); // 600
			}

			return foundCert;
		}

		/// <summary>
		/// Works like DeployClientCertAndGetCert but returns no certificate.
		/// </summary>
		private void DeployClientCert(EapConfig eapConfig)
		{
			if (string.IsNullOrWhiteSpace(eapConfig.ClientCertThumbprint))
			{
				_host.FileSystem.DeleteIfExists(_settings.SysNetworkCertClient);
				_host.FileSystem.DeleteIfExists(_settings.SysNetworkCertClientKey);
			}
			else
			{
				_certLoader.Deploy(
					eapConfig.ClientCertThumbprint,
					_settings.SysNetworkCertClient,
					withKey: false,
					CertificateFormat.Base64 | CertificateFormat.Pem
				);

				_certLoader.Deploy(
					eapConfig.ClientCertThumbprint,
					_settings.SysNetworkCertClientKey,
					withKey: true,
					CertificateFormat.Base64 | CertificateFormat.Pem
				);

				_host.FileSystem.Chmod(_settings.SysNetworkCertClient, 0b0000_0001_1000_0000); // 600
				_host.FileSystem.Chmod(_settings.SysNetworkCertClientKey, 0b0000_0001_1000_0000); // 600
			}
		}
	}
}
