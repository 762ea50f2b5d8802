/*
 * Signs in through the ezeep manager and writes the returned ezeep settings into the service
 * configuration, not into this command's own data. Change blocks until sign-in finishes, and if
 * the manager is not an IEzeepManager or yields null, the previous ezeep settings are kept.
 */
using System.Threading;
using BriteLio.Config.Data.Commands;
using BriteLio.Config.Data.Manager;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Commands.Ezeep;

public class EzeepSignInCommand : ManagerCommandBase<EzeepConfig, EzeepConfig>
{
    private readonly IServiceDataManager _serviceManager;

    public EzeepSignInCommand(IEzeepManager manager, IServiceDataManager serviceManager, EzeepConfig input) : base(manager, input, true, TimeSpan.FromMinutes(5))
    {
        _serviceManager = serviceManager;
    }

    protected override void Change(IDataManagerAction<EzeepConfig> action)
    {
        // Read before signing in, so the service configuration written back differs only in
        // EzeepConfig.
        var currentConfig = _serviceManager.GetData();
        var task = (Manager as IEzeepManager)?.SignIn(Input!, CancellationToken.None);
        task?.Wait();

        currentConfig.EzeepConfig = task?.Result ?? currentConfig.EzeepConfig;
        _serviceManager.Action(a => a.Data = currentConfig, false);
    }
}
