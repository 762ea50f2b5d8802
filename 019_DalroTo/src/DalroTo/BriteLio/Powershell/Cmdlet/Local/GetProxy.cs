/*
 * Writes the stored proxy string exactly as saved, whether that is "none", "system", "default" or
 * an address.
 */
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Get, "MibeZaProxy")]
  public class GetProxy : AsyncPsCmdletBase
  {
    protected override Task ProcessRecordAsync()
    {
      WriteObject(Settings.Default.Proxy);
      return Task.FromResult(true);
    }
  }
}
