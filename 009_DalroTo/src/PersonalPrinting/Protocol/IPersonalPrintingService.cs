/*
 * Declares one Call overload per request type, each returning an async result typed to the
 * matching response, so the request type alone picks the operation; callers read the response
 * through GetResult.
 */
using DalroTo.Common.Tasks;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;

namespace DalroTo.PersonalPrinting.Protocol
{
	public interface IPersonalPrintingService
	{
		IAsyncResult<VersionResponse> Call(VersionRequest request);
		IAsyncResult<PrintJobResponse> Call(PrintJobRequest request);
		IAsyncResult<JobListResponse> Call(JobListRequest request);
		IAsyncResult<DeleteJobResponse> Call(DeleteJobRequest request);
		IAsyncResult<CapabilitiesResponse> Call(CapabilitiesRequest request);
		IAsyncResult<CancelPrintJobResponse> Call(CancelPrintJobRequest request);
		IAsyncResult<SetJobPropertiesResponse> Call(SetJobPropertiesRequest request);
	}
}
