/*
 * Wraps one card connection made through IWinSCard inside a context that the creating reader owns.
 * Connect or Reconnect stores the card handle and last result, then Load reads the card status and
 * UID in turn; each read runs only while the previous call succeeded. The shared result field is
 * what Status and every later step check, and hcard being zero is the marker for "no connection".
 * Dispose only disconnects, and any exception from that is ignored.
 */
using System;
using DalroTo.Common.Logging;
using DalroTo.Common.SCard;

namespace DalroTo.Common.SCard.WinSCard
{
    public class Card : ICard
    {
        /// <summary>
        /// Card handle from the last Connect; zero means not connected, and only a successful
        /// Disconnect resets it.
        /// </summary>
        public int hcard;
        protected SCardProtocol proto;
        protected readonly IWinSCard winscard;
        private readonly int hContext;
        private SCardState state;
        private string readername;
        private string atrid;
        private string uid;
        
        private readonly ConvenientLogger _log;

        /// <summary>
        /// Result of the most recent native call; LoadStatus and LoadUID skip their call when it is
        /// nonzero, and Status reads it.
        /// </summary>
        protected SCardError result = SCardError.SCARD_E_NOT_READY;

        protected SCardShare accessRequested = SCardShare.SCARD_SHARE_SHARED;
        protected SCardProtocol protoRequested = SCardProtocol.SCARD_PROTOCOL_T0 | SCardProtocol.SCARD_PROTOCOL_T1;
        /// <summary>
        /// Both dispositions reset the card, so a Reconnect or Disconnect leaves the card reset.
        /// </summary>
        protected SCardDisposition dispositionOnReconnect = SCardDisposition.RESET_CARD;
        protected SCardDisposition dispositionOnDisconnect = SCardDisposition.RESET_CARD;

        /// <summary>
        /// A zero handle wins over any error, so a never-connected card reads Disconnected; with a
        /// handle, a zero result means Connected. Example: a failed Disconnect keeps the handle and
        /// a nonzero result, giving Fault.
        /// </summary>
        public CardStatus Status
        {
            get
            {
                if (hcard == 0)
                    return CardStatus.Disconnected;
                if (result == 0)
                    return CardStatus.Connected;
                return CardStatus.Fault;
            }
        }

        /// <summary>
        /// atrIdentity is the ATR the reader saw, so GetATR returns it before Connect; the context
        /// handle is the reader's, not owned here.
        /// </summary>
        public Card(string atrIdentity, string readername, IWinSCard service, int hContext, ILog log)
        {
            _log = ConvenientLogger.CreateFor(log, this);
            atrid = atrIdentity;
            this.readername = readername;
            winscard = service;
            this.hContext = hContext;
        }

        public override string ToString()
        {
            return $"SCard {uid} {Status} {state} {proto} in {readername} ({atrid})";
        }

        /// <summary>
        /// Requests shared access with T0 or T1; the active protocol and handle come back by out
        /// parameters, and Load then fills status and UID only if the connect succeeded.
        /// </summary>
        public bool Connect()
        {
            if (winscard == null)
                return false;
            winscard.Connect(hContext, readername, accessRequested, protoRequested, out proto, out hcard, out result);
            Load();
            return result == SCardError.SCARD_S_SUCCESS;
        }

        /// <summary>
        /// Reuses the existing handle with the same access and protocols, then reloads status and
        /// UID so the cached values match the card after its reset.
        /// </summary>
        public bool Reconnect()
        {
            if (winscard == null)
                return false;
            winscard.Reconnect(hcard, accessRequested, protoRequested, dispositionOnReconnect, out proto, out result);
            Load();
            return result == SCardError.SCARD_S_SUCCESS;
        }

        /// <summary>
        /// Returns true without a call when there is no handle or no IWinSCard; the handle is kept
        /// on failure so a later call can try again.
        /// </summary>
        public bool Disconnect()
        {
            if (hcard == 0)
                return true;
            if (winscard == null)
                return true;
            winscard.Disconnect(hcard, dispositionOnDisconnect, out result);
            if (result == SCardError.SCARD_S_SUCCESS)
                hcard = 0;
            return result == SCardError.SCARD_S_SUCCESS;
        }

        /// <summary>
        /// Order matters: LoadStatus refreshes proto, which LoadUID then uses to build the transmit
        /// request.
        /// </summary>
        protected void Load()
        {
            LoadStatus();
            LoadUID();
        }

        /// <summary>
        /// Overwrites the reader name and ATR taken from the constructor with what the card status
        /// reports, and logs the result either way.
        /// </summary>
        protected void LoadStatus()
        {
            using (var section = _log.Section("LoadStatus"))
            {
                if (result == 0)
                {
                    winscard.GetStatus(hcard, out state, out proto, out readername, out atrid, out result);
                }
                section.Write(result.ToString(), new
                {
                    state,
                    proto,
                    readername,
                    atrid
                });
            }
        }

        /// <summary>
        /// Runs only if LoadStatus left result at zero; a failing UID read leaves uid null and
        /// result nonzero, which turns Status into Fault.
        /// </summary>
        protected void LoadUID()
        {
            using (var section = _log.Section("LoadUID"))
            {
                if (result == 0)
                {
                    winscard.GetUID(hcard, proto, out uid, out result);
                }
                section.Write(result.ToString(), new
                {
                    uid
                });
            }
        }

        /// <summary>
        /// Returns the UID cached by the last successful load; null means it was never loaded,
        /// which is also logged.
        /// </summary>
        public string GetUID()
        {
            if (uid == null)
                _log.Write("GetUID", "Card has not been connected");
            return uid;
        } 
        
        /// <summary>
        /// Returns the ATR from the constructor until a successful LoadStatus replaces it with the
        /// hex ATR reported by the card.
        /// </summary>
        public string GetATR()
        {
            if (atrid == null)
                _log.Write("GetATR", "Card has not been connected");
            return atrid;
        } 

        public string LoadApplet(System.IO.Stream stream, string name, string parameters)
        {
            throw new NotImplementedException();
        }

        public string OpenSecureChannel(string[] inputKeys)
        {
            throw new NotImplementedException();
        }

        public string PutKey(string[] putKeyInput)
        {
            throw new NotImplementedException();
        }

        public string Send(string apdu)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Dispose only disconnects. The handle value is cleared by a successful Disconnect.
        /// </summary>
        public
        void
        
        Dispose()
        {
            try
            { 
                Disconnect();
            }
            catch
            {
                //ignore the exceptions of disconnect because it is just
                //called for releasing all resources and should not be fatal
            }
        }

        public bool Reset()
        {
            throw new NotImplementedException();
        }
    }
}
