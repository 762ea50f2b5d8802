/*
 * Signs the ezeep connector out through its manager, optionally deleting the connector first, and
 * then copies the resulting ezeep configuration into the service configuration. The command
 * carries no input; all data comes from the two managers.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.Ezeep;

namespace DalroTo.BriteLio.Config.Data.Commands.Ezeep
{
    public class EzeepSignOutCommand : ManagerCommandBase<EzeepConfig, EzeepConfig>
    {
        #region private fields

        private readonly bool                  _delete;
        private readonly IServiceDataManager _serviceManager;

        #endregion

        #region c'tor

        public EzeepSignOutCommand(IEzeepManager manager, IServiceDataManager serviceManager, bool delete)
            : base(manager, null
                 , true, TimeSpan.FromSeconds(10)) 
        {
            _serviceManager = serviceManager;
            _delete         = delete;
        }

        #endregion

        /// <summary>
        ///     Implementation of the signout command for the ezeep cloud connector.
        /// </summary>
        /// <param name="action">The specification of the changes.</param>

        #pragma warning disable CC0001, CCR0354
        protected override void Change(IDataManagerAction<EzeepConfig> action)
        {
            var ezeepManager = Manager as IEzeepManager;

            // Deletion happens before sign-out and only when requested.
            if (_delete && ezeepManager != null)
            {
                ezeepManager.DeleteConnector();
            }

            ezeepManager?.SignOut();

            var serviceConfig = _serviceManager.GetData();
            // If Manager is not an IEzeepManager, nothing is signed out and EzeepConfig in the
            // service configuration is set to null.
            serviceConfig.EzeepConfig = ezeepManager?.GetData();

            _serviceManager.Action(a => a.Data = serviceConfig, false);
        }
        #pragma warning restore
    }
}
