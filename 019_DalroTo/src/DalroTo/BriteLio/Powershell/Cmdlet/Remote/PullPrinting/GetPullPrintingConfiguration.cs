/*
 * Loads the full personal printing configuration from "GetConfig" and copies the active flag,
 * selected type, pull printing password and job mode into a PullPrintingVieModel.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.PullPrinting
{
	using Flurl.Http;
	using global::BriteLio.Transport.Models.PersonalPrinting;
	using global::BriteLio.Transport.Models.PersonalPrinting.RequestModel;
	using System.Management.Automation;

	/// <summary>
	/// Reduces the shared configuration to the pull printing fields, in the shape that
	/// Set-MibeZaPullPrintingConfiguration accepts from the pipeline.
	/// </summary>
	[Cmdlet(VerbsCommon.Get, "MibeZaPullPrintingConfiguration")]
	public class GetPullPrintingConfiguration : CmdletBase<Void, PullPrintingVieModel>
	{
		public GetPullPrintingConfiguration() : base("PersonalPrinting", "GetConfig")
		{
		}

		protected override async System.Threading.Tasks.Task<PullPrintingVieModel> Execute(Void param, System.Threading.CancellationToken ct)
		{
			var model = await FlurlClient.Request().
					GetJsonAsync<PPRequestModel>(System.Net.Http.HttpCompletionOption.ResponseContentRead, ct);
			// Expects the response and its PullPrinting section to be non-null, since both are
			// dereferenced without checks.
			return new PullPrintingVieModel()
			{

				IsActive = model.IsActive,
				PpType = model.Selected,
				Password = model.PullPrinting.Password,
				JobHandlingMode = model.PullPrinting.JobMode
			};
		}
	}
}
