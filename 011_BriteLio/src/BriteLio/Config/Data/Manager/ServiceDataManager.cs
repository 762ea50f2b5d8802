/*
 * Combines service settings into one ServiceConfig. The internal view is built from the printer,
 * SSL, DalroTo, certificate and Ezeep sources, and the external view is read from the thnuclnt
 * backend. Merging copies only the DalroTo connection status from the external view.
 * SetInternalData first validates and normalizes the new config, then writes only the parts that
 * differ from the old one. SetExternalData compares the same parts and pushes changes to
 * certificates, thnuclnt and nginx, publishes to Ezeep, and resets the SNMP revision hash when
 * printers change.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Certificate;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Data.Backend.DalroTo;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Manager
{
	/// <summary>
	/// Settings assembled from printer, SSL, DalroTo, certificate and Ezeep sources; the thnuclnt
	/// backend is the external side.
	/// </summary>
	public class ServiceDataManager : DataManagerBase<ServiceConfig>, IServiceDataManager
	{
		private readonly IInternalPrinterBackend _printerBackend;
		private readonly IInternSslConfigBackend _sslConfigBackend;
		private readonly IInternDalroToBackend _dalroToBackend;
		private readonly IExternCertificateBackend _certificateBackend;
		private readonly IExternThnuclntBackend _thnuclntBackend;
		private readonly IExternNginxBackend _nginxBackend;
		private readonly ISnmpAgentManager _snmpAgentManager;
		private readonly IInternFindPrinterBackend _findPrinterBackend;
		private readonly IEzeepManager _ezeepManager;
		private readonly IHost _host;
		private readonly ILogHandler _log;

		#region public methods
		/// <summary>
		/// Reloads printer data from the backend on every read and counts printers flagged New;
		/// three printers with one flagged gives 1.
		/// </summary>
		public int NewCount => _printerBackend.LoadData().Printers.Count(x => x.New);
		#endregion

		#region ctor
		public ServiceDataManager(
			IInternalPrinterBackend printerBackend,
			IInternDalroToBackend dalroToBackend,
			IInternSslConfigBackend sslConfigBackend,
			IExternCertificateBackend certificateBackend,
			IExternThnuclntBackend thnuclntBackend,
			IExternNginxBackend nginxBackend,
			ISnmpAgentManager snmpAgentManager,
			IInternFindPrinterBackend findPrinterBackend,
			IEzeepManager ezeepManager,
			IHost host,
			ILogService logService)
		{
			_printerBackend = printerBackend;
			_dalroToBackend = dalroToBackend;
			_sslConfigBackend = sslConfigBackend;
			_certificateBackend = certificateBackend;
			_thnuclntBackend = thnuclntBackend;
			_nginxBackend = nginxBackend;
			_snmpAgentManager = snmpAgentManager;
			_findPrinterBackend = findPrinterBackend;
			_ezeepManager = ezeepManager;
			_host = host;
			_log = logService.GetHandler<ServiceDataManager>(this);
		}
		#endregion

		#region DataManagerBase abstract methods and overrides
		protected override ServiceConfig GetExternalData()
		{
			// The whole external ServiceConfig comes from thnuclnt, but GetMergedData uses only
			// its DalroTo connection status.
			return _thnuclntBackend.LoadData();
		}

		protected override ServiceConfig GetInternalData()
		{
			return new ServiceConfig
			{
				PrinterConfig = _printerBackend.LoadData(),
				SslConfig = _sslConfigBackend.LoadData(),
				DalroToConfig = _dalroToBackend.LoadData(),
				CertificateConfig = _certificateBackend.LoadData(),
				EzeepConfig = _ezeepManager.GetData()
			};
		}

		protected override ServiceConfig GetMergedData(ServiceConfig dataIntern, ServiceConfig dataExtern)
		{
			// Only the live connection status comes from the external side; every other value
			// stays as stored internally. The internal object is changed in place and returned.
			dataIntern.DalroToConfig.Con.ConnectionStatus = dataExtern.DalroToConfig.Con.ConnectionStatus;
			return dataIntern;
		}
		protected override void SetInternalData(ServiceConfig newdata, ServiceConfig olddata)
		{
			// Validation runs before any save, so a port conflict throws and nothing is written.
			// Certificate pruning and sorting change newdata, so the comparisons below see
			// normalized values.
			CheckPortInUse(newdata, olddata);
			CertificateValidation(newdata);
			SortPrintersAndSetDefault(newdata);

			var ssldif = !newdata.SslConfig.Equals(olddata.SslConfig);
			var prndif = !newdata.PrinterConfig.Equals(olddata.PrinterConfig);
			var thpdif = !newdata.DalroToConfig.Equals(olddata.DalroToConfig);
			var ezedif = !newdata.EzeepConfig.Equals(olddata.EzeepConfig);

			if (ssldif)
				_sslConfigBackend.SaveData(newdata.SslConfig);

			if (prndif)
			{
				_printerBackend.SaveData(newdata.PrinterConfig);
				// Runs only when printers changed, and is given both the new and the old printer
				// config.
				_findPrinterBackend.UpdateBlacklist(newdata.PrinterConfig, olddata.PrinterConfig);
			}

			// DalroTo data is saved again when SSL or printer settings change, not only when its
			// own settings differ.
			if (ssldif || prndif || thpdif)
			{
				_dalroToBackend.SaveData(newdata.DalroToConfig);
			}

			if (prndif || ezedif)
			{
				_ezeepManager.Action(a => a.Data = newdata.EzeepConfig);
			}
		}

		/// <summary>
		/// Orders printers by PrnUIdx and sets a default when one is missing. Printers with PrnUIdx
		/// 3 and 1 and no default become [1, 3] with default 1. An existing default is kept as is.
		/// </summary>
		private static void SortPrintersAndSetDefault(ServiceConfig newdata)
		{
			// Sort printers.
			newdata.PrinterConfig.Printers = newdata.PrinterConfig.Printers.OrderBy(p => p.PrnUIdx).ToList();

			// Make sure there is a default printer if there is any printer.
			if (!newdata.PrinterConfig.Printers.Any())
			{
				// With an empty list, the default always ends up null, because FirstOrDefault
				// below yields null too.
				newdata.PrinterConfig.DefaultPrinter = null;
			}
			if (!newdata.PrinterConfig.DefaultPrinter.HasValue)
			{
				newdata.PrinterConfig.DefaultPrinter = newdata.PrinterConfig.Printers.FirstOrDefault()?.PrnUIdx;
			}
		}

		/// <summary>
		/// Keeps each SSL certificate selection only if its thumbprint belongs to a described
		/// certificate that has a private key. Any other selection is set to null.
		/// </summary>
		private static void CertificateValidation(ServiceConfig newData)
		{
			var privThumbs = newData.CertificateConfig.DescCertificates.Where(c => c.HasPrivateKey).Select(c => c.Thumbprint).ToArray();
			if (!privThumbs.Contains(newData.SslConfig.RootPrintCertificate))
				newData.SslConfig.RootPrintCertificate = null;
			if (!privThumbs.Contains(newData.SslConfig.WebServerCertificate))
				newData.SslConfig.WebServerCertificate = null;
			if (!privThumbs.Contains(newData.SslConfig.ClientPrintCertificate))
				newData.SslConfig.ClientPrintCertificate = null;
		}

		/// <summary>
		/// Checked only for an active connection whose port differs from the stored one; a missing
		/// port counts as 0.
		/// </summary>
		private void CheckPortInUse(ServiceConfig newData, ServiceConfig oldData)
		{
			if ((newData.DalroToConfig.Con.IsActive) && (newData?.DalroToConfig?.Con?.Port != null))
			{
				// With an old port of 8080 and a new one of 9100, availability is checked on the
				// connection address. Re-saving the same port skips the check.
				if (((int?) newData.DalroToConfig.Con.Port).GetValueOrDefault() != ((int?) oldData.DalroToConfig.Con.Port).GetValueOrDefault())
				{
					if (!_host.IsPortAvailable(newData.DalroToConfig.Con.Address, (int) newData.DalroToConfig.Con.Port))
					{
						throw new ValidationException("ERROR_PORT_ALREADY_IN_USE");
					}
				}
			}
		}

		protected override void SetExternalData(ServiceConfig newdata, ServiceConfig olddata)
		{
			var ssldif = !newdata.SslConfig.Equals(olddata.SslConfig);
			var crtdif = !newdata.CertificateConfig.Equals(olddata.CertificateConfig);
			var prndif = !newdata.PrinterConfig.Equals(olddata.PrinterConfig);
			var thpdif = !newdata.DalroToConfig.Equals(olddata.DalroToConfig);
			var ezedif = !newdata.EzeepConfig.Equals(olddata.EzeepConfig);

			if (crtdif)
			{
				_certificateBackend.SaveData(newdata.CertificateConfig);
			}

			if (thpdif || prndif || ssldif || ezedif)
			{
				// thnuclnt receives the whole config when the DalroTo, printer, SSL or Ezeep part
				// changed. A change to certificates alone does not trigger this write.
				_thnuclntBackend.SaveData(newdata);
			}

			if (ssldif)
			{
				_nginxBackend.SaveData(newdata.SslConfig);
			}

			if (prndif || thpdif || ezedif)
			{
				// PublishToEzeep swallows its own failures, so a failed publish does not stop the
				// SNMP reset below.
				PublishToEzeep();
			}

			// reset _snmpAgentManager.Data.RevisionHash whenever printers are changed
			if (prndif)
			{
				_snmpAgentManager.Action((a) =>
				{
					a.Data.RevisionHash = 0;
				});
			}
		}

		/// <summary>
		/// Publishes the Ezeep data and then the printers, blocking on each in turn. If the first
		/// step throws, printers are not published, and the exception ends the method without
		/// reaching the caller.
		/// </summary>
		public void PublishToEzeep()
		{
			try
			{
				_ezeepManager.Publish(CancellationToken.None).Wait();
				_ezeepManager.PublishPrinters().Wait();
			}
			catch (Exception)
			{
				// Fail silent.
			}
		}
		#endregion
	}
}
