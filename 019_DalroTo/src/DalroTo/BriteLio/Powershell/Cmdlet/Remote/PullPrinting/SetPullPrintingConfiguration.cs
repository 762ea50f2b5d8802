/*
 * PowerShell cmdlet that selects the Ezeep type and updates the pull printing settings. GetOrigin
 * loads the stored configuration from "GetConfig". CreateModelFromParams overwrites fields on that
 * model: an explicit parameter wins, then the piped PullPrintingVieModel, and otherwise the stored
 * value is kept. Execute posts the whole model to "SetConfig", so settings for other types are
 * sent back unchanged.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.PullPrinting
{
	using Flurl.Http;
	using global::BriteLio.Transport.Models;
	using global::BriteLio.Transport.Models.PersonalPrinting;
	using global::BriteLio.Transport.Models.PersonalPrinting.RequestModel;
	using System.Management.Automation;
	using System.Net.Http;

	[Cmdlet(VerbsCommon.Set, "MibeZaPullPrintingConfiguration")]
	public class SetPullPrintingConfiguration : CmdletBase<PPRequestModel, ResultDictionary>
	{
		[Parameter(ValueFromPipeline = true, Mandatory = false)]
		public PullPrintingVieModel Config { get; set; }

		[Parameter(Mandatory = false)]
		public bool? IsActive { get; set; }

		[Parameter(Mandatory = false)]
		public JobHandlingMode? JobHandlingMode { get; set; }

		[Parameter(Mandatory = false)]
		public string Password { get; set; }

		public SetPullPrintingConfiguration() : base("PersonalPrinting", "SetConfig")
		{
		}

		public override async System.Threading.Tasks.Task<PPRequestModel> GetOrigin(System.Threading.CancellationToken ct)
		{
			// A null response becomes an empty model, so the merge below still has an object to
			// update.
			return await GetOriginAsync<PPRequestModel>("GetConfig", ct) ?? new PPRequestModel();
		}

		protected override PPRequestModel CreateModelFromParams()
		{

			// Always set, so running this cmdlet switches the selected type to Ezeep.
			Origin.Selected = PersonalPrintingType.Ezeep;
			Origin.IsActive = IsActive ?? Config?.IsActive ?? Origin.IsActive;
			Origin.PullPrinting.JobMode = JobHandlingMode ?? Config?.JobHandlingMode ?? Origin.PullPrinting.JobMode;
			// A blank or whitespace password from either source is ignored, which means this
			// cmdlet cannot clear a stored password.
			Origin.PullPrinting.Password = !string.IsNullOrWhiteSpace(Password) ? Password : (!string.IsNullOrWhiteSpace(Config?.Password) ? Config?.Password : Origin.PullPrinting.Password);

			return Origin;

		}

		protected override async System.Threading.Tasks.Task<ResultDictionary> Execute(PPRequestModel param, System.Threading.CancellationToken ct)
		{
			return await FlurlClient.Request().
					PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct).
					ReceiveJson<ResultDictionary>();
		}
	}


}
