/*
 * Contract for one smart card: callers connect, check Status, exchange commands and key or applet
 * data as strings, read the card's UID and ATR, and dispose it when done.
 */
using System;
using System.IO;

namespace DalroTo.Common.SCard
{
    public enum CardStatus
    {
        Disconnected = 0,
        Fault = -1,
        Connected = 1,
    }

    public interface ICard : IDisposable
    {
        bool Connect();
        bool Reconnect();
        bool Disconnect();
        bool Reset();

        CardStatus Status { get; }

        string Send(string apdu);

        string OpenSecureChannel(String[] inputKeys);

        string PutKey(String[] putKeyInput);

        string LoadApplet(Stream stream, String name, String parameters);
        string GetUID();
        string GetATR();
    }
}
