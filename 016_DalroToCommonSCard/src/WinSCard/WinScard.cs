/*
 * Binds IWinSCard to the PC/SC lite library through P/Invoke and adds helpers for hex, binary and
 * C string handling. The native functions return uint codes, which the public wrappers cast to
 * SCardError; the out-parameter wrappers used by Card, Reader and Service prepare buffers and
 * lengths, call the native function and convert handles, protocols, ATRs and names. Handles and
 * lengths are passed as int throughout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DalroTo.Common.SCard.WinSCard
{
    public class WinSCard : IWinSCard
    {
        /// <summary>
        /// Shared library name every DllImport below loads.
        /// </summary>
        private const string winscard = "libpcsclite.so.1";

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardEstablishContext(
            SCardScope dwScope,
            IntPtr pvReserved1,
            IntPtr pvReserved2,
            ref Int32 phContext);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardReleaseContext(
            Int32 hContext);
 
        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardListReaders(
            int hContext,
            byte[] mszGroups,
            byte[] mszReaders,
            ref int pcchReaders);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardConnect(
            int                hContext, 
            [MarshalAs(UnmanagedType.LPStr)]
            string                szReader, 
            SCardShare        dwShareMode, 
            SCardProtocol     dwPreferredProtocols, 
            ref int               phCard, 
            ref int               pdwActiveProtocol);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardReconnect(
            int              hCard, 
            SCardShare       dwShareMode, 
            SCardProtocol    dwPreferredProtocols, 
            SCardDisposition dwInitialization, 
            ref int              pdwActiveProtocol);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardDisconnect(
            int            hCard, 
            SCardDisposition dwDisposition);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardTransmit(
            int              hCard,
            ref SCARD_IO_REQUEST  pioSendPci,
            byte[]               pbSendBuffer,
            int                  cbSendBuffer,
            ref SCARD_IO_REQUEST  pioRecvPci,
            byte[]               pbRecvBuffer,
            ref int                  pcbRecvLength);

        [DllImport(winscard, CharSet = CharSet.Ansi)]
        protected
        static extern
            uint
        SCardStatus(
            int hCard,
            byte[] szReaderName,
            ref int pcchReaderLen,
            ref int pdwState,
            ref int pdwProtocol,
            byte[] pbAtr,
            ref int pcbAtrLen);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardGetStatusChange(
            int hContext,
            int dwTimeout,
            [In, Out] SCARD_READERSTATE[] rgReaderStates,
            int cReaders);

        [DllImport(winscard)]
        protected
        static extern
        uint
        SCardCancel(
            int hContext);

        /// <summary>
        /// Base-2 text of the value without leading zeros; example: 5 gives "101".
        /// </summary>
        public string UIntToBin(uint number)
        {
            return Convert.ToString(number, 2);
        }

        /// <summary>
        /// Uppercase hex with the dashes removed; example: bytes 3B 8F give "3B8F".
        /// </summary>
        public string BytesToHex(byte[] data, int startindex, int length)
        {
            return BitConverter.ToString(data, startindex, length).Replace("-", "");
        }

        /// <summary>
        /// Reads one NUL-terminated string from offset, moving offset past the terminator and
        /// reducing length to match; each byte is turned directly into one char.
        /// </summary>
        public string CBytesToString(byte[] array, ref int offset, ref int length)
        {
            // Clamps length so reading never goes past the end of the array.
            if (length > array.Length - offset) length = array.Length - offset;
            // One byte or less left can only be the final terminator of a multi-string, so null
            // signals the end.
            if (length <= 1) return null;
            var sb = new StringBuilder();
            while (length > 0)
            {
                if (array[offset] == 0) break;
                sb.Append($"{(char) array[offset]}");
                offset++;
                length--;
            }
            // Skips the NUL. Example: "A\0B\0\0" with length 5 yields "A" (offset 2, length 3),
            // then "B" (offset 4, length 1), then null.
            offset++;
            length--;

            return sb.ToString();
        }

        /// <summary>
        /// Yields each name of a NUL-separated list until CBytesToString returns null; an empty
        /// string can still be yielded when a NUL is reached with more than one byte left.
        /// </summary>
        public IEnumerable<string> CBytesToStrings(byte[] array, int offset, int length)
        {
            string str;
            while ((str = CBytesToString(array, ref offset, ref length)) != null)
            {
                yield return str;
            }
        }

        /// <summary>
        /// With no context it returns INVALID_HANDLE without a native call, a zero handle and the
        /// requested protocols echoed as the current protocol.
        /// </summary>
        public virtual void Connect(int hContext, string readerName, SCardShare access, SCardProtocol protocol, out SCardProtocol currentProtocol, out int hCard, out SCardError ret)
        {
            if (hContext == 0)
            {
                hCard = 0;
                ret = SCardError.SCARD_E_INVALID_HANDLE;
                currentProtocol = protocol;
                return;
            }
            // Seeded with the requested protocols; the native call overwrites it with the protocol
            // actually chosen.
            var actproto = (int) protocol;
            hCard = 0;
            ret = Connect(hContext, readerName, access, protocol, ref hCard, ref actproto);
            currentProtocol = (SCardProtocol) actproto;
        }

        /// <summary>
        /// The active protocol comes back the same way as in Connect; the handle is not checked
        /// here.
        /// </summary>
        public virtual void Reconnect(int hCard, SCardShare access, SCardProtocol protocol, SCardDisposition disposition, out SCardProtocol currentProtocol, out SCardError ret)
        {
            var actproto = (int) protocol;
            ret = Reconnect(hCard, access, protocol, disposition, ref actproto);
            currentProtocol = (SCardProtocol) actproto;
        }

        /// <summary>
        /// Out-parameter form of Disconnect that Card uses.
        /// </summary>
        public virtual void Disconnect(int hcard, SCardDisposition disposition, out SCardError ret)
        {
            ret = Disconnect(hcard, disposition);
        }

        /// <summary>
        /// Fills reader name, state, protocol and ATR from one native status call.
        /// </summary>
        public virtual void GetStatus(int hcard, out SCardState state, out SCardProtocol proto, out string reader,
            out string atrid, out SCardError ret)
        {
            // Fixed buffers of 200 bytes for the name and 32 for the ATR; the native call updates
            // both lengths to what it wrote.
            var readerlen = 200;
            var rdr = new byte[readerlen];
            var atrlen = 32;
            var atr = new byte[atrlen];
            var src = 0;
            var actproto = 0;
            ret = Status(hcard, rdr, ref readerlen, ref src, ref actproto, atr, ref atrlen);
            state = (SCardState)(uint)src;
            proto = (SCardProtocol) actproto;
            // The reader name is decoded as UTF-8 with trailing NULs trimmed; the ATR is hex of
            // just the returned length.
            reader = Encoding.UTF8.GetString(rdr, 0, readerlen).TrimEnd('\0');
            atrid = BytesToHex(atr, 0, atrlen);
        }

        /// <summary>
        /// Sends a fixed command through Transmit with a 256-byte receive buffer.
        /// </summary>
        public void GetUID(int hcard, SCardProtocol proto, out string uid, out SCardError ret)
        {
            var cmd = new byte[] {0xFF, 0xCA, 0x00, 0x00, 0x00};
            var rcv = new byte[256];
            var rcvcnt = rcv.Length;
            ret = Transmit(hcard, proto, cmd, cmd.Length, rcv, ref rcvcnt);
            // On success the last two bytes of the reply are dropped before hex encoding; on
            // failure uid is null.
            uid = ret == 0 ? BytesToHex(rcv, 0, rcvcnt - 2) : null;
        }

        /// <summary>
        /// With no context it returns INVALID_HANDLE without a native call.
        /// </summary>
        public virtual void GetStatusChange(int hContext, TimeSpan timeout, SCARD_READERSTATE[] arr, out SCardError ret)
        {
            if (hContext == 0)
            {
                ret = SCardError.SCARD_E_INVALID_HANDLE;
                return;
            }
            // The timeout is truncated to whole milliseconds, for example 1.5 s gives 1500, and
            // the array length is the reader count; the states are marshalled back into arr.
            ret = GetStatusChange(hContext, (int) timeout.TotalMilliseconds, arr, arr.Length);
        }

        /// <summary>
        /// An existing handle is released and zeroed first; the release code is then overwritten by
        /// the result of establishing.
        /// </summary>
        public void EstablishContext(SCardScope scope, ref int hContext, out SCardError ret)
        {
            if (hContext != 0)
            {
                ret = ReleaseContext(hContext);
                hContext = 0;
            }
            ret = EstablishContext(scope, IntPtr.Zero, IntPtr.Zero, ref hContext);
        }

        public SCardError EstablishContext(SCardScope dwScope,
            nint pvReserved1,
            nint pvReserved2,
            ref int phContext)
        {
            return (SCardError) SCardEstablishContext(dwScope, pvReserved1, pvReserved2, ref phContext);
        }

        public SCardError ReleaseContext(int hContext)
        {
            return (SCardError) SCardReleaseContext(hContext);
        }

        public SCardError Connect(int hContext,
            string szReader,
            SCardShare dwShareMode,
            SCardProtocol dwPreferredProtocols,
            ref int phCard,
            ref int pdwActiveProtocol)
        {
            return (SCardError) SCardConnect(hContext, szReader, dwShareMode, dwPreferredProtocols, ref phCard,
                ref pdwActiveProtocol);
        }

        public SCardError Reconnect(int hCard, SCardShare dwShareMode, SCardProtocol dwPreferredProtocols, SCardDisposition dwInitialization, ref int pdwActiveProtocol)
        {
            return (SCardError) SCardReconnect(hCard, dwShareMode, dwPreferredProtocols, dwInitialization,
                ref pdwActiveProtocol);
        }

        public SCardError Disconnect(int hCard, SCardDisposition dwDisposition)
        {
            return (SCardError) SCardDisconnect(hCard, dwDisposition);
        }

        public SCardError ListReaders(int hContext, byte[] mszGroup, byte[] mszReaders, ref int pcchReaders)
        {
            return (SCardError) SCardListReaders(hContext, mszGroup, mszReaders, ref pcchReaders);
        }

        public SCardError Status(int hcard, byte[] readernames, ref int readernameslen, ref int stateint, ref int pbAtr, byte[] atr, ref int atrlen)
        {
            return (SCardError)SCardStatus(hcard, readernames, ref readernameslen, ref stateint, ref pbAtr, atr, ref atrlen);
        }

        public SCardError GetStatusChange(int hContext, int dwTimeout, SCARD_READERSTATE[] rgReaderStates, int cReaders)
        {
            return (SCardError) SCardGetStatusChange(hContext, dwTimeout, rgReaderStates, cReaders);
        }

        /// <summary>
        /// The same request structure is passed as both send and receive PCI, with its length set
        /// to the structure's marshalled size.
        /// </summary>
        public SCardError Transmit(int hCard, SCardProtocol proto, byte[] pbSendBuffer, int cbSendBuffer, byte[] pbRecvBuffer, ref int pcbRecvLength)
        {
            var io = new SCARD_IO_REQUEST {dwProtocol = proto, cbPciLength = Marshal.SizeOf(typeof(SCARD_IO_REQUEST))};
            return (SCardError) SCardTransmit(hCard, ref io, pbSendBuffer, cbSendBuffer, ref io, pbRecvBuffer, ref pcbRecvLength);
        }
    }
}
