/*
 * Like ISimpleSocket but opened with an extra key, and with no event handler methods.
 */
#region using

using System.Security.Policy;

#endregion

namespace DalroTo.BriteLio.Config.Websocket
{
    public interface IStratodeskSocket
    {
        void Open(Url url, string mKey);

        void Close();

        void Send(string message);

        string Status();
    }
}
