/*
 * Signs in with the given Ezeep settings and stores the result inside the service configuration,
 * using the separate service manager rather than the action passed to Change.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.Ezeep;

namespace DalroTo.BriteLio.Config.Data.Commands.Ezeep
{
    public class EzeepSignInCommand : ManagerCommandBase<EzeepConfig, EzeepConfig>
    {
        private readonly IServiceDataManager _serviceManager;

        public EzeepSignInCommand(IEzeepManager manager, IServiceDataManager serviceManager, EzeepConfig input)
            : base(manager, input, true, TimeSpan.FromMinutes(5))
        {
            _serviceManager = serviceManager;
        }

        protected override void Change(IDataManagerAction<EzeepConfig> action)
        {
            // The whole service configuration is read, only its Ezeep part is replaced, and the
            // full object is written back through the service manager's Action.
            var serviceConfig = _serviceManager.GetData();
            var ezeepConfig = (Manager as IEzeepManager)?.SignIn(Input);
            serviceConfig.EzeepConfig = ezeepConfig;
            _serviceManager.Action(a => a.Data = serviceConfig);

        }
    }
}
