/*
 * Client for the printing protocol. Each Call overload pairs a request type with its response type
 * and passes the request to the IBinding given at construction. The request goes along with a
 * factory that creates a fresh, empty response. Every overload returns the binding's IAsyncResult
 * for that response. A null binding is rejected, and the binding cannot be changed afterwards.
 */
using System;
using DalroTo.Common.Tasks;
using DalroTo.PersonalPrinting.Protocol.Generic;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;

namespace DalroTo.PersonalPrinting.Protocol {
    public class PPClient : IPersonalPrintingService {
        public PPClient(IBinding binding) {
            if (binding == null) {
                throw new ArgumentNullException("binding");
            }
            Binding = binding;
        }

        public IBinding Binding { get; private set; }

        #region All calls

        /// <summary>
        /// Of the responses returned here, only PrintJobResponse implements IDisposable. Callers
        /// should therefore call Finish or Dispose on it.
        /// </summary>
        public IAsyncResult<PrintJobResponse> Call(PrintJobRequest request) {
            return Binding.Call<PrintJobRequest, PrintJobResponse>(request, () => new PrintJobResponse());
        }

        public IAsyncResult<CancelPrintJobResponse> Call(CancelPrintJobRequest request) {
            return Binding.Call<CancelPrintJobRequest, CancelPrintJobResponse>(request, () => new CancelPrintJobResponse());
        }

        public IAsyncResult<CapabilitiesResponse> Call(CapabilitiesRequest request) {
            return Binding.Call<CapabilitiesRequest, CapabilitiesResponse>(request, () => new CapabilitiesResponse());
        }

        public IAsyncResult<JobListResponse> Call(JobListRequest request) {
            return Binding.Call<JobListRequest, JobListResponse>(request, () => new JobListResponse());
        }

        public IAsyncResult<VersionResponse> Call(VersionRequest request) {
            return Binding.Call<VersionRequest, VersionResponse>(request, () => new VersionResponse());
        }

        public IAsyncResult<DeleteJobResponse> Call(DeleteJobRequest request) {
            return Binding.Call<DeleteJobRequest, DeleteJobResponse>(request, () => new DeleteJobResponse());
        }

        public IAsyncResult<SetJobPropertiesResponse> Call(SetJobPropertiesRequest request) {
            return Binding.Call<SetJobPropertiesRequest, SetJobPropertiesResponse>(request, () => new SetJobPropertiesResponse());
        }
        #endregion
    }
}
