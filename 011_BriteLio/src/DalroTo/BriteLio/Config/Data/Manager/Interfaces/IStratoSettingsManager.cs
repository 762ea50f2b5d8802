/*
 * Data manager for StratoConfig that can also restart with a config, check a server for a given
 * config, start a websocket with a key and describe it as a string.
 */
#region using

using DalroTo.BriteLio.Transport.Models.Strato;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager.Interfaces
{
    public interface IStratoSettingsManager : IDataManager<StratoConfig>
    {
        void Restart(StratoConfig config);

        bool CheckServer(StratoConfig config);

        void StartWebsocket(string mkey);

        string WebsocketInfo();
    }
}
