/*
 * Wraps a WebSocket4Net client so subclasses see plain string callbacks. Each Open builds a new
 * socket for the URL and routes its events through private adapters to the public virtual
 * handlers, which do nothing unless overridden. Close, Send and Status read the socket field, so
 * Open has to run first or that field is still null.
 */
using System;
using WebSocket4Net;

namespace BriteLio.Config.Websocket
{
    /// <summary>
    /// SimpleSocket Class
    /// </summary>
    public class SimpleSocket : ISimpleSocket
    {
        private WebSocket _webSocket;

        private void SetupSocket(string server)
        {
            _webSocket = new WebSocket(
                server,
                ""
            );

            _webSocket.Opened += OnOpened;
            _webSocket.Error += OnError;
            _webSocket.Closed += OnClose;
            _webSocket.MessageReceived += OnMessage;
            // Text and binary arrivals both go to the same adapter, which casts to
            // MessageReceivedEventArgs; for binary data the cast yields null, so handlers get a
            // null message.
            _webSocket.DataReceived += OnMessage;
        }

        public void Open(Uri url)
        {
            SetupSocket(url.ToString());

            if (_webSocket.State == WebSocketState.Connecting
                || _webSocket.State == WebSocketState.Open)
            {
                return;
            }

            _webSocket.Open();
        }

        public virtual void Close()
        {
            // Closing is skipped unless the state is Open, so a close during Connecting leaves the
            // connection attempt running.
            if (_webSocket.State != WebSocketState.Open)
            {
                return;
            }

            _webSocket.Close();
        }

        public virtual void Send(string message)
        {
            // Unlike Close, sending on a socket that is not open throws instead of doing nothing.
            if (_webSocket.State != WebSocketState.Open)
            {
                throw new Exception("You need to open the socket before sending data");
            }

            _webSocket.Send(message);
        }

        public virtual void OnMessage(object sender, string msg)
        {
        }

        public virtual void OnError(object sender, string msg)
        {
        }

        public virtual void OnOpened(object sender, string msg)
        {
        }

        public virtual void OnClose(object sender, string msg)
        {
        }

        private void OnMessage(object sender, EventArgs e)
        {
            var messageReceived = e as MessageReceivedEventArgs;

            OnMessage(sender, messageReceived?.Message);
        }

        private void OnError(object sender, EventArgs e)
        {
            SuperSocket.ClientEngine.ErrorEventArgs errorEventArgs =
                e as SuperSocket.ClientEngine.ErrorEventArgs;

            OnError(sender, errorEventArgs?.Exception.Message);
        }

        private void OnOpened(object sender, EventArgs e)
        {
            var messageReceived = e as MessageReceivedEventArgs;

            OnOpened(sender, messageReceived?.Message);
        }

        private void OnClose(object sender, EventArgs e)
        {
            var messageReceived = e as MessageReceivedEventArgs;

            OnClose(sender, messageReceived?.Message);
        }

        public virtual string Status()
        {
            return _webSocket.State.ToString();
        }
    }
}
