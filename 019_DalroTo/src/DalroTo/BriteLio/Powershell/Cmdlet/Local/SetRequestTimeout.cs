/*
 * Stores the request timeout in settings. Values outside the ushort range of 0 to 65535 fail at
 * parameter binding, before this code runs.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Set, "MibeZaRequestTimeout")]
  public class SetRequestTimeout : AsyncPsCmdletBase
  {
    [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
    public ushort Timeout { get; set; }

    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      try
      {
        Settings.Default.Timeout = Timeout;
        syncTask.SetResult(true);
      }
      catch (Exception e)
      {
        syncTask.SetException(e);
      }

      // Awaiting rethrows any exception captured above, so the caller sees the original error.
      await syncTask.Task;
    }
  }
}
