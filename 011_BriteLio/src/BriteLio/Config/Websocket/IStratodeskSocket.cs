/*
 * Like ISimpleSocket without callbacks, except that Open also takes an mkey string.
 */
using System;

namespace BriteLio.Config.Websocket
{
    public interface IStratodeskSocket
    {
        void Open(Uri url, string mkey);
        void Close();
        void Send(string message);
        string Status();
    }
}
