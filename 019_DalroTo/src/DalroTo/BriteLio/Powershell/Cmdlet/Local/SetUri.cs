/*
 * Validates the URI with ProtocolAttribute, clears any selected gateway connector, and sets it as
 * the session's service base. Validation runs first, so an invalid URI leaves both sessions
 * unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Set, "MibeZaUri")]
  public class SetUri : AsyncPsCmdletBase
  {
    [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
    public string Uri { get; set; }

    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      try
      {
        var protocolValidationAttribute = new ProtocolAttribute();
        protocolValidationAttribute.Validate(Uri, new ValidationContext(this));

        // The selection is cleared before the base is set. If the gateway session is not
        // initialized, Instance throws here and ServiceUriBase is not touched.
        EzpSession.Instance.Selected = null;
        PowershellSession.Instance.ServiceUriBase = Uri;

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
