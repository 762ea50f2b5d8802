using System.Management.Automation;
using System.Threading.Tasks;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.EzeepCloudManagement
{
    /// <summary>
    /// Base of the commands that change a hub's claim in the cloud.
    /// </summary>
    public abstract class ClaimCmndlet : AsyncPsCmdletBase
    {
        /// <summary>
        /// Writes an unknown connector (404) or a refused token (401, 403) as the command's error and
        /// returns true; any other failure is left to the caller.
        /// </summary>
        protected async Task<bool> HandleError(FlurlHttpException exception, string id)
        {
            var status = exception.Call?.Response?.StatusCode;
            var category = status == 404 ? ErrorCategory.ObjectNotFound
                : status == 401 || status == 403 ? ErrorCategory.PermissionDenied
                : (ErrorCategory?)null;
            if (category == null)
                return false;

            WriteError(new ErrorRecord(exception, $"{status} - {await exception.GetResponseStringAsync()}", category.Value, id));
            return true;
        }
    }
}
