/*
 * Stores the chosen certificate option in settings as its numeric ushort value.
 * Get-MibeZaServerCertificateValidation writes that stored value back.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Set, "MibeZaServerCertificateValidation")]
  public class SetServerCertificateValidation : AsyncPsCmdletBase
  {
    [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
    public ServerCertificateOption Option { get; set; }

    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      try
      {
        // The enum's underlying number is what gets saved, not its name.
        Settings.Default.ServerCertificateOption = (ushort)Option;
        syncTask.SetResult(true);
      }
      catch (Exception e)
      {
        syncTask.SetException(e);
      }

      await syncTask.Task;
    }
  }
}
