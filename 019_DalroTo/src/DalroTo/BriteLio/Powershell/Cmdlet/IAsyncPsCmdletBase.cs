/*
 * Follows the write methods of PowerShell's Cmdlet class, plus Dispose, so callers can send
 * objects and debug, error, progress, verbose and warning records through an interface.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet;

using System.Management.Automation;


public interface IAsyncPsCmdletBase {
    void Dispose();
    void WriteDebug(string text);
    void WriteError(ErrorRecord errorRecord);
    void WriteObject(object obj);
    void WriteObject(object? sendToPipeline, bool enumerateCollection);
    void WriteProgress(ProgressRecord progressRecord);
    void WriteVerbose(string text);
    void WriteWarning(string text);
}
