// Stand-in for a PC/SC card reader, a device that can't be had here. CardReaderPlugin puts it in
// place of the hub's P/Invoke binding (DalroTo.Common.SCard.WinSCard.WinSCard), which stays as it
// is. It has one reader, "Stand-in Reader 00 00", and is told on stdin which card is put on
// ("on 04A1B2C3") or taken off ("off"); the UID command returns the UID of the card on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DalroTo.Common.SCard.WinSCard;

namespace CardReader
{
	public class CardReaderStandIn : IWinSCard
	{
		public const string ReaderName = "Stand-in Reader 00 00";
		const string PnpNotification = @"\\?PnP?\Notification";
		const SCardError NoSmartCard = (SCardError) 0x8010000C;
		static readonly byte [] Atr = { 0x3B, 0x80, 0x80, 0x01, 0x01 };

		readonly WinSCard _text = new WinSCard ();
		// Cards put on in order, null for taken off; the reader sees each change in turn.
		readonly Queue<string> _changes = new Queue<string> ();
		string _last;
		string _card;
		int _events;

		public void Follow (TextReader input)
		{
			string line;
			while ((line = input.ReadLine ()) != null) {
				var words = line.Split (new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 2 && words [0] == "on")
					Put (words [1].ToUpperInvariant ());
				else if (words.Length == 1 && words [0] == "off")
					Put (null);
			}
		}

		void Put (string uid)
		{
			lock (_changes) {
				// A card put on another is only laid on once the other is taken off.
				if (_last != null && uid != null && uid != _last)
					Change (null);
				Change (uid);
			}
		}

		void Change (string uid)
		{
			if (uid == _last)
				return;
			_last = uid;
			_changes.Enqueue (uid);
			Monitor.PulseAll (_changes);
		}

		SCardState State => (SCardState) ((uint) _events << 16) | (_card == null ? SCardState.SCARD_STATE_EMPTY : SCardState.SCARD_STATE_PRESENT);

		/// <summary>
		/// Only the first entry of the array is read and written, whereas PC/SC's
		/// SCardGetStatusChange reports on every reader state passed to it.
		/// </summary>
		public void GetStatusChange (int hContext, TimeSpan timeOut, SCARD_READERSTATE [] arr, out SCardError result)
		{
			if (arr [0].szReader == PnpNotification) {
				// The reader count is kept in the upper bits; it is always one.
				if ((uint) arr [0].dwCurrentState >> 16 == 1) {
					Thread.Sleep (timeOut);
					result = SCardError.SCARD_E_TIMEOUT;
					return;
				}
				arr [0].dwEventState = (SCardState) (1u << 16) | SCardState.SCARD_STATE_CHANGED;
				result = SCardError.SCARD_S_SUCCESS;
				return;
			}
			lock (_changes) {
				if ((arr [0].dwCurrentState & ~SCardState.SCARD_STATE_CHANGED) == State && _changes.Count == 0 && !Monitor.Wait (_changes, timeOut)) {
					result = SCardError.SCARD_E_TIMEOUT;
					return;
				}
				if (_changes.Count > 0) {
					_card = _changes.Dequeue ();
					_events++;
				}
				arr [0].dwEventState = State | SCardState.SCARD_STATE_CHANGED;
				arr [0].cbAtr = _card == null ? 0 : Atr.Length;
				// The fixed ATR is copied even with no card on, so only cbAtr, which is zero then,
				// tells the two cases apart.
				arr [0].rgbAtr = new byte [36];
				Atr.CopyTo (arr [0].rgbAtr, 0);
				result = SCardError.SCARD_S_SUCCESS;
			}
		}

		public void EstablishContext (SCardScope scope, ref int hContext, out SCardError ret)
		{
			hContext = 1;
			ret = SCardError.SCARD_S_SUCCESS;
		}

		public SCardError ReleaseContext (int hContext) => SCardError.SCARD_S_SUCCESS;

		/// <summary>
		/// The group argument is ignored and the one name is always written, whereas PC/SC's
		/// SCardListReaders lists only the readers in the groups given.
		/// </summary>
		public SCardError ListReaders (int hContext, byte [] mszGroup, byte [] mszReaders, ref int pcchReaders)
		{
			var names = Encoding.ASCII.GetBytes (ReaderName + "\0\0");
			names.CopyTo (mszReaders, 0);
			pcchReaders = names.Length;
			return SCardError.SCARD_S_SUCCESS;
		}

		/// <summary>
		/// The requested share mode and protocols are ignored and T1 is always reported, whereas
		/// PC/SC negotiates the protocol from those requested.
		/// </summary>
		public void Connect (int hContext, string readername, SCardShare accessRequested, SCardProtocol protoRequested, out SCardProtocol proto, out int hcard, out SCardError ret)
		{
			proto = SCardProtocol.SCARD_PROTOCOL_T1;
			lock (_changes) {
				hcard = _card == null ? 0 : 1;
				ret = _card == null ? NoSmartCard : SCardError.SCARD_S_SUCCESS;
			}
		}

		public void Disconnect (int hcard, SCardDisposition dispositionOnDisconnect, out SCardError ret)
		{
			ret = SCardError.SCARD_S_SUCCESS;
		}

		public void GetStatus (int hcard, out SCardState state, out SCardProtocol proto, out string readername, out string atrid, out SCardError ret)
		{
			lock (_changes)
				state = State;
			proto = SCardProtocol.SCARD_PROTOCOL_T1;
			readername = ReaderName;
			atrid = BytesToHex (Atr, 0, Atr.Length);
			ret = SCardError.SCARD_S_SUCCESS;
		}

		public void GetUID (int hcard, SCardProtocol proto, out string uid, out SCardError ret)
		{
			lock (_changes) {
				uid = _card;
				ret = _card == null ? NoSmartCard : SCardError.SCARD_S_SUCCESS;
			}
		}

		public string UIntToBin (uint number) => _text.UIntToBin (number);
		public string BytesToHex (byte [] data, int startindex, int length) => _text.BytesToHex (data, startindex, length);
		public string CBytesToString (byte [] array, ref int offset, ref int length) => _text.CBytesToString (array, ref offset, ref length);
		public IEnumerable<string> CBytesToStrings (byte [] array, int offset, int length) => _text.CBytesToStrings (array, offset, length);

		// Not called by the hub.
		public SCardError EstablishContext (SCardScope dwScope, IntPtr pvReserved1, IntPtr pvReserved2, ref int phContext) => throw new NotSupportedException ();
		public SCardError Connect (int hContext, string szReader, SCardShare dwShareMode, SCardProtocol dwPreferredProtocols, ref int phCard, ref int pdwActiveProtocol) => throw new NotSupportedException ();
		public SCardError Disconnect (int hCard, SCardDisposition dwDisposition) => throw new NotSupportedException ();
		public SCardError Status (int hcard, byte [] readernames, ref int readernameslen, ref int stateint, ref int pbAtr, byte [] atr, ref int atrlen) => throw new NotSupportedException ();
		public SCardError Transmit (int hCard, SCardProtocol proto, byte [] pbSendBuffer, int cbSendBuffer, byte [] pbRecvBuffer, ref int pcbRecvLength) => throw new NotSupportedException ();
		public SCardError GetStatusChange (int hContext, int dwTimeout, SCARD_READERSTATE [] rgReaderStates, int cReaders) => throw new NotSupportedException ();
		public SCardError Reconnect (int hCard, SCardShare dwShareMode, SCardProtocol dwPreferredProtocols, SCardDisposition dwInitialization, ref int pdwActiveProtocol) => throw new NotSupportedException ();
		public void Reconnect (int hcard, SCardShare accessRequested, SCardProtocol protoRequested, SCardDisposition dispositionOnReconnect, out SCardProtocol proto, out SCardError ret) => throw new NotSupportedException ();
	}
}
