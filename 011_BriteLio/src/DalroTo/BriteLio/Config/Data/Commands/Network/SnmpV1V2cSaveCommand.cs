/*
 * Command that saves SNMP v1/v2c settings from one save model: the enabled flag is always written,
 * V1Config only when an input is given.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Config.Data.Commands.Network
{
	public class SnmpV1V2cSaveCommand : ManagerCommandBase<SnmpAgentConfig, SnmpV1Config>
    {
        public SnmpV1V2cSaveCommand(SnmpV1SaveModel v1SaveModel) : base(v1SaveModel.manager, v1SaveModel.input, v1SaveModel.uninitialized,  TimeSpan.FromMilliseconds(10000))
        {
            enabled = v1SaveModel.enabled;
        }
        protected override void Change(IDataManagerAction<SnmpAgentConfig> action)
        {
            action.Data.V1Enabled = enabled;
            // A null input keeps the stored V1 configuration, so the flag can be changed on its
            // own.
            if(Input != null)
                action.Data.V1Config = Input;
        }

        private bool enabled;

		/// <summary>
		/// Bundles the constructor arguments; enabled is kept by the command, the rest is passed to
		/// the base class.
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
