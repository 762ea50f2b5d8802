/*
 * Updates the V1/V2c part of the stored SNMP agent config with a 10-second timeout. The enabled
 * flag is written on every save, while the V1 settings are replaced only when a config is
 * supplied. The arguments arrive bundled in the nested save model.
 */
using System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V1;

namespace BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpV1V2cSaveCommand : ManagerCommandBase<SnmpAgentConfig, SnmpV1Config>
    {
        bool enabled;
        public SnmpV1V2cSaveCommand(SnmpV1SaveModel v1SaveModel) : 
            base(v1SaveModel.manager, v1SaveModel.input, v1SaveModel.uninitialized, TimeSpan.FromMilliseconds(10000))
        {
            enabled = v1SaveModel.enabled;
        }

        protected override void Change(IDataManagerAction<SnmpAgentConfig> action)
        {
                action.Data.V1Enabled = enabled;
                // A null input toggles V1/V2c without touching its settings, so disabling it keeps
                // the previous V1 config.
                if (Input != null)
                {
                    action.Data.V1Config = Input;
                }
        }

        /// <summary>
        /// Plain argument bundle; the constructor copies all four fields, so changing the model
        /// afterwards does not affect the command.
        /// </summary>
        public class SnmpV1SaveModel
        {
            public ISnmpAgentManager manager;
            public bool enabled;
            public SnmpV1Config input;
            public bool uninitialized;
        }

    }
}
