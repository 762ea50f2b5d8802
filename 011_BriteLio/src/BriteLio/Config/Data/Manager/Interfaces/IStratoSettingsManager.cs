/*
 * Strato config manager that can also restart, check a server from a config, start a websocket
 * with a key, and report websocket info.
 */
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IStratoSettingsManager : IDataManager<StratoConfig>
    {
        void Restart(StratoConfig config);
        bool CheckServer(StratoConfig config);
        void StartWebsocket(string mkey);
        string WebsocketInfo();
    }
}
