using DalroTo.Common.Logging;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Setup;

namespace DalroTo.PersonalPrinting.FollowMe.Observers;

/// <summary>
/// We removed execution by LogonToken because HP Wolf causes this to display the logfile GUI.
/// When executing by logon, we need to close the application immediately after starting it.
/// The MSRE then properly detaches from the logonsession.
/// </summary>
public class JustPrintObserver : PersonalPrintingObserver
{
    public JustPrintObserver(IFollowMeSetup config, ILog log)
        : base(config, log)
    { }

    protected override void Start(IUserPresence presence)
    {
        base.Start(presence);
        // Stop runs right after the base start, so this observer acts only on the presence it was
        // started with and then closes.
        Stop();
    }
}
