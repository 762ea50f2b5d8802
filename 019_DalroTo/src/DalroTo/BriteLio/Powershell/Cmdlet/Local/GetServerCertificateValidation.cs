/*
 * Writes the stored certificate-validation setting, which Set-MibeZaServerCertificateValidation
 * saves as the option's ushort value.
 */
using System;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Get, "MibeZaServerCertificateValidation")]
  [OutputType(typeof(ServerCertificateOption))]

  public class GetServerCertificateValidation : AsyncPsCmdletBase
  {
    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      WriteObject(Settings.Default.ServerCertificateOption);
      syncTask.SetResult(true);
      await syncTask.Task;
    }
  }
}
