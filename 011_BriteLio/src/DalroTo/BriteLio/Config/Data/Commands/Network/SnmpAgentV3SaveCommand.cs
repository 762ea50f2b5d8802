/*
 * Command that saves SNMP v3 settings from one save model: it always writes the enabled flag and
 * replaces V3Config only when an input is given.
 */
using System;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Config.Data.Commands.Network
{
	public class SnmpAgentV3SaveCommand : ManagerCommandBase<SnmpAgentConfig, SnmpV3Config>
	{
		public SnmpAgentV3SaveCommand(SnmpAgentV3SaveModel saveModel) : base(saveModel.manager, saveModel.input, saveModel.uninitialized, TimeSpan.FromMilliseconds(10000))
        {
            enabled = saveModel.enabled;
        }

        protected override void Change(IDataManagerAction<SnmpAgentConfig> action)
        {
            action.Data.V3Enabled = enabled;
			// With no input the stored V3 configuration stays, so passing enabled false alone just
			// switches v3 off.
			if(Input != null)
				action.Data.V3Config = Input;
        }

        private bool enabled;

		/// <summary>
		/// Holds the constructor arguments; manager, input and uninitialized go to the base class,
		/// enabled stays in the command.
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
