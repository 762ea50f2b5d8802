/*
 * Saves WLAN settings with a 190-second TimeSpan: radio and access-point switches are always
 * copied, while SSID, security, password and hidden flag are copied only when the input marks them
 * as changed in the frontend.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Commands.Network;

public class WlanSaveCommand : ManagerCommandBase<WlanConfig, WlanConfig>
{
    public WlanSaveCommand(IWlanManager manager, WlanConfig input, bool uninitialized) : base(manager, input, uninitialized, TimeSpan.FromSeconds(190))
    {
    }

    protected override void Change(IDataManagerAction<WlanConfig> action)
    {
        action.Data.RadioEnabled = Input!.RadioEnabled ;
        action.Data.ApEnabled = Input.ApEnabled;

        if (Input.SSIDorPasswordChangedInFrontend)
        {
            action.Data.SSID = Input.SSID;
            action.Data.Security = Input.Security;
            action.Data.Password = Input.Password;
            action.Data.IsHiddenNetwork = Input.IsHiddenNetwork;
        }


        // Cleared in the stored data so the change marker is never persisted as set.
        action.Data.SSIDorPasswordChangedInFrontend = false;
    }
}
