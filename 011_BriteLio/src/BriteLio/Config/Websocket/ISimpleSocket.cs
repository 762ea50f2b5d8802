/*
 * Minimal socket contract: open by URI, send text and close, with four sender-and-string callbacks
 * and a status string.
 */
using System;

namespace BriteLio.Config.Websocket
{
    public interface ISimpleSocket
    {
        void Open(Uri url);
        void Close();
        void Send(string message);
        
        void OnMessage(Object sender, string msg);
        void OnError(Object sender, string msg);
        void OnOpened(Object sender, string msg);
        void OnClose(Object sender, string msg);

        string Status();
    }
}
