/*
 * Writes the stored language setting to the pipeline. The completed TaskCompletionSource makes the
 * async method finish synchronously.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Get, "MibeZaLanguage")]
  [OutputType(typeof(string))]

  public class GetLanguage : AsyncPsCmdletBase
  {
    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      WriteObject(Settings.Default.Language);
      syncTask.SetResult(true);
      await syncTask.Task;
    }
  }
}
