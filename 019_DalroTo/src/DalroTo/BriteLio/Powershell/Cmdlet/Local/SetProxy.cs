/*
 * Stores the proxy text in settings. CmdletUtility.SetProxy reads it whenever it builds a handler
 * without an explicit proxy. A mandatory string parameter rejects empty input at binding.
 */
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Set, "MibeZaProxy")]
  public class SetProxy : AsyncPsCmdletBase
  {
    [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
    public string Proxy { get; set; }

    protected override Task ProcessRecordAsync()
    {
      Settings.Default.Proxy = Proxy;
      return Task.FromResult(Proxy);
    }
  }
}
