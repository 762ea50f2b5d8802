/*
 * Prints the connection-service status from the config that the GetDalroToConConfig base class
 * fetches as one coloured console line, and does not call the base ProcessResult. A client whose
 * IsActive is false stops early with a red message. Otherwise the ConnectionStatus value picks a
 * translated message and its colour.
 */
using System;
using System.Management.Automation;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.DalroTo {
    [Cmdlet(VerbsCommon.Get, "MibeZaDalroToConSvcConfigTest")]
    public class GetDalroToConTestConnection : GetDalroToConConfig {
        protected override void ProcessResult(DalroToConConfigViewModel result) {
            // A null result fails this check and falls through to the switch, reaching its default
            // branch.
            if (result?.IsActive == false) {
                Host.UI.WriteLine(ConsoleColor.Red, Host.UI.RawUI.BackgroundColor, $"Client is not enabled.");
                return;
            }

            // The lambda passes the host's current background colour, so each status changes only
            // the foreground colour.
            Action<ConsoleColor, string> writeToConsole = (c, t) => Host.UI.WriteLine(c, Host.UI.RawUI.BackgroundColor, t);
            switch (result?.ConnectionStatus) {
                case global::BriteLio.Transport.Models.Service.CsConnectionStatus.DOWN:
                writeToConsole(ConsoleColor.White, Translate("CONNECTION_SERVICE_STATUS_DOWN"));
                break;
                case global::BriteLio.Transport.Models.Service.CsConnectionStatus.UP:
                writeToConsole(ConsoleColor.White, Translate("CONNECTION_SERVICE_STATUS_UP"));
                break;
                case global::BriteLio.Transport.Models.Service.CsConnectionStatus.CONNECTED:
                writeToConsole(ConsoleColor.Green, Translate("CONNECTION_SERVICE_STATUS_CONNECTED"));
                break;
                case global::BriteLio.Transport.Models.Service.CsConnectionStatus.DISCONNECTED:
                writeToConsole(ConsoleColor.Red, Translate("CONNECTION_SERVICE_STATUS_DISCONNECTED"));
                break;
                // Any status not listed above prints an untranslated red message. The raw enum
                // value goes to the debug stream only when a result exists, so a null result
                // writes the message alone.
                default:
                writeToConsole(ConsoleColor.Red, "No status found. ");
                if (result != null) WriteDebug(result.ConnectionStatus.ToString());
                break;
            }
        }
    }
}
