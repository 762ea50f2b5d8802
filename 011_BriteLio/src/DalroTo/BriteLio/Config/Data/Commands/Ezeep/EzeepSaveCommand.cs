using System;
using BriteLio.Transport.Models.Service;
using BriteLio.Config.Data.Commands;
using BriteLio.Config.Data.Manager.Interfaces;

namespace DalroTo.BriteLio.Config.Data.Commands.Ezeep
{
    /// <summary>
    /// Command to change custom EzeepService 
    /// </summary>
    public class EzeepSaveCommand
        : ManagerCommandBase<ServiceConfig, ServiceConfig>
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="EzeepSaveCommand" />
        /// class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="input">The input.</param>
        public EzeepSaveCommand(IServiceDataManager manager, ServiceConfig input)
            : base(manager, input, false, TimeSpan.FromSeconds(30))
        {
            
        }

        /// <summary>
        /// Does the command as implemented by derived classes.
        /// </summary>
        /// <param name="action">The action.</param>
        protected override void Change(IDataManagerAction<ServiceConfig> action)
        {
            // Only EzeepConfig is copied from the input; the other ServiceConfig values in the
            // manager's data stay as they were stored.
            action.Data.EzeepConfig = Input.EzeepConfig;
        }
    }
}
