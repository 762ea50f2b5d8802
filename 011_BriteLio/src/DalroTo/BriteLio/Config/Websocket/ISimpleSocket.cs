/*
 * Small socket wrapper that is opened with a System.Security.Policy.Url, closed, sends strings and
 * reports a Status string, with OnMessage, OnError, OnOpened and OnClose handlers that each take a
 * sender and a message text.
 */
#region using

using System.Security.Policy;

#endregion

namespace DalroTo.BriteLio.Config.Websocket
{
    public interface ISimpleSocket
    {
        void Open(Url url);

        void Close();

        void Send(string message);

        void OnMessage(object sender, string msg);

        void OnError(object sender, string msg);

        void OnOpened(object sender, string msg);

        void OnClose(object sender, string msg);

        string Status();
    }
}
