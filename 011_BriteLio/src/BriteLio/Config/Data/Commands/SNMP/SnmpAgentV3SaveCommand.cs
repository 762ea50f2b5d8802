/*
 * Updates the V3 part of the stored SNMP agent config with a 10-second timeout. The enabled flag
 * is written on every save, while the V3 settings are replaced only when a config is supplied. The
 * arguments arrive bundled in the nested save model.
 */
using System;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V3;

namespace BriteLio.Config.Data.Commands.SNMP
{
    public class SnmpAgentV3SaveCommand : ManagerCommandBase<SnmpAgentConfig, SnmpV3Config>
    {
        bool enabled;

        public SnmpAgentV3SaveCommand(SnmpAgentV3SaveModel saveModel) : 
            base(saveModel.manager, saveModel.input, saveModel.uninitialized, TimeSpan.FromMilliseconds(10000))
        {
            enabled = saveModel.enabled;
        }

        protected override void Change(IDataManagerAction<SnmpAgentConfig> action)
        {
            action.Data.V3Enabled = enabled;
            // A null input toggles V3 without touching its settings, so disabling V3 keeps the
            // previous V3 config for a later re-enable.
            if (Input != null)
            {
                action.Data.V3Config = Input;
            }
        }

        /// <summary>
        /// Plain argument bundle; the constructor copies all four fields, so changing the model
        /// afterwards does not affect the command.
        /// </summary>
        public class SnmpAgentV3SaveModel
        {
            public ISnmpAgentManager manager;
            public SnmpV3Config input;
            public bool enabled;
            public bool uninitialized;
        }
    }
}
