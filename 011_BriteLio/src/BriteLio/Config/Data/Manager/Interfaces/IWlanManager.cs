/*
 * Declares a WlanConfig data manager that can also list WLAN networks and disconnect.
 */
using BriteLio.Transport.Models.Network;
using System.Collections.Generic;

namespace BriteLio.Config.Data.Manager.Interfaces
{
	public interface IWlanManager : IDataManager<WlanConfig>
	{
		IEnumerable<WlanNetwork> List();
		void Disconnect();
	}
}
