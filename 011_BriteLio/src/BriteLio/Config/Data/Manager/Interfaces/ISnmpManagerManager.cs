/*
 * Manager for SnmpGlobalConfig; it adds no members to IDataManager.
 */
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface ISnmpManagerManager : IDataManager<SnmpGlobalConfig>
    {
    }
}
