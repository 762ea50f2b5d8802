/*
 * PowerShell cmdlet that switches the remote personal printing setup to the DalroTo type and
 * updates its settings. GetOrigin loads the current configuration through "GetConfig".
 * CreateModelFromParams then edits that Origin model in place: for each setting, an explicit
 * parameter wins, then the piped Config object, and otherwise the stored value is kept. Execute
 * posts the merged model to "SetConfig" and returns the ResultDictionary the server sends back.
 */
using BriteLio.Transport.Models.Certificate;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using System;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using System.Threading;
using DalroTo.BriteLio.Powershell.Models;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using BriteLio.Transport.Models;
using Flurl.Http;
using System.Net.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.PersonalPrinting
{
	[Alias("Set-MibeZaPersonalPrintingConfiguration")]
	[Cmdlet(VerbsCommon.Set, "MibeZaPPConfiguration")]
	public class SetConfiguration : CmdletBase<PPRequestModel, ResultDictionary>
	{
		[Parameter(ValueFromPipeline =true,Mandatory =false)]
		public PPServerSettings Config { get; set; }

		[Parameter(Mandatory = false)]
		public bool? IsActive { get; set; }

		[Parameter(Mandatory = false)]
		public JobHandlingMode? JobHandlingMode { get; set; }

		[Parameter(Mandatory = false)]
		public string ServerUri { get; set; }

		[Parameter(Mandatory = false)]
		public bool? ValidateServerCertificate { get; set; }

		[Parameter(Mandatory = false)]
		public CertificateDescription CertificateDescription { get; set; }

		[Parameter(Mandatory = false)]
		public string Password { get; set; }

		/// <summary>
		/// Sentinel meaning no thumbprint was passed, so CertificateThumbprint can tell "not given"
		/// apart from an explicit value.
		/// </summary>
		private const string defaultThumbprint = "NONE";
		[Parameter(Mandatory = false)]
		public string CertificateThumbprint { get; set; } = defaultThumbprint;

		public SetConfiguration() : base("PersonalPrinting", "SetConfig")
		{
		}

		public override async Task<PPRequestModel> GetOrigin(CancellationToken ct)
		{
			// A null GetConfig response is replaced by an empty model, so the merge still has an
			// object to write into.
			return await GetOriginAsync<PPRequestModel>("GetConfig", ct) ?? new PPRequestModel();
		}

		protected override PPRequestModel CreateModelFromParams()
		{

			// Always forced, so running this cmdlet also selects DalroTo even if another type was
			// active.
			Origin.Selected = PersonalPrintingType.DalroTo;
			Origin.IsActive = IsActive ?? Config?.IsActive ?? Origin.IsActive;
			Origin.PersonalPrinting.Settings.JobMode = JobHandlingMode ?? Config?.JobMode ?? Origin.PersonalPrinting.Settings.JobMode;
			// A null, empty or whitespace-only password counts as absent, so the stored password
			// is kept.
			Origin.PersonalPrinting.Settings.Password = !string.IsNullOrWhiteSpace(Password) ? Password : (!string.IsNullOrWhiteSpace(Config?.Password) ? Config.Password : Origin.PersonalPrinting.Settings.Password);
			Origin.PersonalPrinting.Settings.ValidateCertificate = ValidateServerCertificate ?? Config?.ValidateCertificate ?? Origin.PersonalPrinting.Settings.ValidateCertificate;
			// Any value other than "NONE" is used directly. With "NONE", the order is the
			// CertificateDescription thumbprint, then Config, then the stored value.
			Origin.PersonalPrinting.Settings.CertificateThumbprint = defaultThumbprint.Equals(CertificateThumbprint) ? CertificateDescription?.Thumbprint ?? Config?.CertificateThumbprint ?? Origin.PersonalPrinting.Settings.CertificateThumbprint : CertificateThumbprint;
			// Indexing Servers[0] requires the stored model to hold at least one server entry.
			Origin.PersonalPrinting.Servers[0].ServerUri = ServerUri ?? Config?.ServerUrl ?? Origin?.PersonalPrinting.Servers?.First()?.ServerUri;

			return Origin;

		}

		protected override async Task<ResultDictionary> Execute(PPRequestModel param, CancellationToken ct)
		{
			return await FlurlClient.Request().
					PostJsonAsync(param, HttpCompletionOption.ResponseContentRead,ct).
					ReceiveJson<ResultDictionary>();
		}

	}
}
