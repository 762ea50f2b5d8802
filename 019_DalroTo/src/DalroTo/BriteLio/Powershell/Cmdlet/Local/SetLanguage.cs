/*
 * Validates the given language with LanguageAttribute and then stores it in settings. A failed
 * validation throws ValidationException, which is routed through the TaskCompletionSource and
 * rethrown at the await, so the setting stays unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Management.Automation;
using System.Threading.Tasks;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local
{
  [Cmdlet(VerbsCommon.Set, "MibeZaLanguage")]
  public class SetLanguage : AsyncPsCmdletBase
  {
    [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true)]
    public string Language { get; set; }

    protected override async Task ProcessRecordAsync()
    {
      var syncTask = new TaskCompletionSource<bool>();
      try
      {
        var languageAttribute = new LanguageAttribute();
        languageAttribute.Validate(Language, new ValidationContext(this, null));
        // This runs only when Validate did not throw.
        Settings.Default.Language = Language;
        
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
