/*
 * Writes the current service base URI, and throws when it is blank. PowershellSession.Instance
 * throws as well if the session was never initialized.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Get, "MibeZaUri")]
  public class GetUri : AsyncPsCmdletBase
  {
    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      try
      {
        if (string.IsNullOrWhiteSpace(PowershellSession.Instance.ServiceUriBase))
        {
          throw new Exception("Uri is not set yet. Use Set-MibeZaUri or select a remote connector via -ConnectorName.");
        }
        WriteObject(PowershellSession.Instance.ServiceUriBase);
      }
      finally
      {
        // The task completes before it is awaited, so the await in finally returns at once and any
        // exception from the try block still reaches the caller.
        syncTask.SetResult(true);
        await syncTask.Task;
      }
    }
  }
}
