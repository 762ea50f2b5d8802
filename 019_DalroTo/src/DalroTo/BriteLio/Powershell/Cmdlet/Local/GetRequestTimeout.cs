/*
 * Writes the stored request timeout. As a ushort it ranges from 0 to 65535. The awaited task is
 * already complete, so nothing actually waits.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Get, "MibeZaRequestTimeout")]
  [OutputType(typeof(ushort))]

  public class GetRequestTimeout : AsyncPsCmdletBase
  {
    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      WriteObject(Settings.Default.Timeout);
      syncTask.SetResult(true);
      await syncTask.Task;
    }
  }
}
