/*
 * Reads the personal printing configuration from "GetConfig" and writes only its Selected type to
 * the pipeline. An empty response or one with no selected type raises ArgumentNullException
 * instead of writing nothing.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.PullPrinting
{
	using Flurl.Http;
	using global::BriteLio.Transport.Models.PersonalPrinting;
	using global::BriteLio.Transport.Models.PersonalPrinting.RequestModel;
	using System.Management.Automation;

	[Cmdlet(VerbsCommon.Get, "MibeZaPpType")]
	public class GetPpType : CmdletBase<Void, PPRequestModel>
	{
		public GetPpType() : base("PersonalPrinting", "GetConfig")
		{

		}

		protected override async System.Threading.Tasks.Task<PPRequestModel> Execute(Void param, System.Threading.CancellationToken ct)
		{
			return await FlurlClient.Request().
					GetJsonAsync<PPRequestModel>(System.Net.Http.HttpCompletionOption.ResponseContentRead, ct);

		}

		protected override void ProcessResult(PPRequestModel config)
		{
			// Selected is nullable here, so a configuration with no chosen type is treated the
			// same as a missing response.
			if (config == null || config.Selected == null)
			{
				throw new System.ArgumentNullException(nameof(PPRequestModel));
			}
			WriteObject(config.Selected);
		}

	}
}
