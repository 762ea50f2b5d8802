/*
 * Wraps a WebSocket4Net client so that subclasses only override string-based hooks for open,
 * close, error and incoming messages. Open builds a new client for the given address, wires its
 * events to private handlers that pull a string out of the event args, and starts connecting. Send
 * and Close act only while the connection is open. Status reports the client's current state as
 * text.
 */
using System;
using System.Security.Policy;
using WebSocket4Net;

namespace DalroTo.BriteLio.Config.Websocket
{
    public class SimpleSocket : ISimpleSocket
    {
        /// <summary>
        /// Both text frames and binary data frames go to the same message handler.
        /// </summary>
        private void SetupSocket(string server)
        {
            _webSocket = new WebSocket(server);
            _webSocket.Opened += OnOpened;
            _webSocket.Error += OnError;
            _webSocket.Closed += OnClose;
            _webSocket.MessageReceived += OnMessage;
            _webSocket.DataReceived += OnMessage;
        }

        public void Open(Url url)
        {
            SetupSocket(url.Value);

            if (_webSocket.State == WebSocketState.Connecting ||
                _webSocket.State == WebSocketState.Open)
            {
                return;
            }

            _webSocket.Open();
        }

        public virtual void Close()
        {
            // Closing while still connecting or already closed is silently ignored.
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
                throw new Exception($"You need to open the socket before sending data");
            }

            _webSocket.Send(message);
        }

        public virtual void OnMessage(
            object sender,
            string msg)
        {

        }

        public virtual void OnError(
            object sender,
            string msg)
        {
        }

        public virtual void OnOpened(
            object sender,
            string msg)
        {
        }

        public virtual void OnClose(
            object sender,
            string msg)
        {
        }

        private void OnMessage(
            object sender,
            EventArgs e)
        {
            // Binary frames do not carry MessageReceivedEventArgs, so they reach the string hook
            // with a null message.
            OnMessage(sender, (e as MessageReceivedEventArgs)?.Message);
        }

        private void OnError(
            object sender,
            EventArgs e)
        {
            OnError(sender, (e as SuperSocket.ClientEngine.ErrorEventArgs)?.Exception.Message);
        }

        private void OnOpened(
            object sender,
            EventArgs e)
        {
            OnOpened(sender, (e as MessageReceivedEventArgs)?.Message);
        }

        private void OnClose(
            object sender,
            EventArgs e)
        {
            OnClose(sender, (e as MessageReceivedEventArgs)?.Message);
        }

        public virtual string Status()
        {
            return _webSocket.State.ToString();
        }

        private WebSocket _webSocket;
    }
}
