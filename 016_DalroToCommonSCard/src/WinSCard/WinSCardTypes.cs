using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DalroTo.Common.SCard.WinSCard
{
    public enum SCardScope
    {
        SCARD_SCOPE_USER = 0,      // Scope in user space
        SCARD_SCOPE_TERMINAL = 1,  // Scope in terminal
        SCARD_SCOPE_SYSTEM = 2    // Scope in system
    }


    /// <summary>
    /// Flags combine, so test bits with a mask; UNAWARE is zero, and asking for status with it
    /// returns the full current state.
    /// </summary>
    [Flags]
    public enum SCardState : uint
    {
        /// <summary>
        /// App wants status. 
        /// </summary>
        SCARD_STATE_UNAWARE = 0x00000000,

        /// <summary>
        /// Ignore this reader 
        /// </summary>
        SCARD_STATE_IGNORE = 0x00000001,

        /// <summary>
        /// State has changed
        /// </summary>
        SCARD_STATE_CHANGED = 0x00000002,

        /// <summary>
        /// Reader type unknown or reader doesn't exist. 
        /// </summary>
        SCARD_STATE_UNKNOWN = 0x00000004,

        /// <summary>
        /// Reader is unavailable. 
        /// </summary>
        SCARD_STATE_UNAVAILABLE = 0x00000008,

        /// <summary>
        /// Card removed from reader. 
        /// </summary>
        SCARD_STATE_EMPTY = 0x00000010,

        /// <summary>
        /// Card inserted into reader. 
        /// </summary>
        SCARD_STATE_PRESENT = 0x00000020,

        /// <summary>
        /// ATR matches card. 
        /// </summary>
        SCARD_STATE_ATRMATCH = 0x00000040,

        /// <summary>
        /// Exclusive Mode 
        /// </summary>
        SCARD_STATE_EXCLUSIVE = 0x00000080,

        /// <summary>
        /// Shared Mode 
        /// </summary>
        SCARD_STATE_INUSE = 0x00000100,

        /// <summary>
        /// Unresponsive card. 
        /// </summary>
        SCARD_STATE_MUTE = 0x00000200,

        /// <summary>
        /// The card is unpowered.
        /// </summary>
        SCARD_STATE_UNPOWERED = 0x00000400
    }
    /// <summary>
    /// Ordinal values are passed to native calls, so the member order must not change.
    /// </summary>
    public enum SCardDisposition
    {
        LEAVE_CARD,     // Don't do anything special on close
        RESET_CARD,     // Reset the card on close
        UNPOWER_CARD,   // Power down the card on close
        EJECT_CARD      // Eject the card on close
    }

    /// <summary>
    /// Flags may be combined as a preferred set when connecting.
    /// </summary>
    public enum SCardProtocol
    {
        SCARD_PROTOCOL_T0 = 0x00000001,       // T=0 is the active protocol.
        SCARD_PROTOCOL_T1 = 0x00000002,       // T=1 is the active protocol.
        SCARD_PROTOCOL_RAW = 0x00010000          // Raw is the active protocol.
    }

    public enum SCardShare
    {
        SCARD_SHARE_EXCLUSIVE = 1, //Exclusive mode only
        SCARD_SHARE_SHARED = 2, //Shared mode only
        SCARD_SHARE_DIRECT = 3 //Raw mode only
    }

    /// <summary>
    /// Protocol and header length go together; cbPciLength covers the header itself.
    /// </summary>
    public struct SCARD_IO_REQUEST
    {
        public SCardProtocol dwProtocol; // Protocol identifier
        public int cbPciLength; // Protocol Control Information Length
    }

    /// <summary>
    /// Passed to GetStatusChange, which reads dwCurrentState and writes dwEventState; feed
    /// dwEventState back as dwCurrentState on the next call so only new changes wake it.
    /// </summary>
    public struct SCARD_READERSTATE
    {
        /// <summary>
        /// Reader names go out as ANSI strings, so the native calls paired with this struct must
        /// use the ANSI form.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string szReader;
        public IntPtr pvUserData;
        public SCardState dwCurrentState;
        public SCardState dwEventState;
        public int cbAtr;
        /// <summary>
        /// The ATR buffer must stay exactly 36 bytes for the struct layout to match native memory;
        /// cbAtr says how many of them are valid.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] rgbAtr;

    }

    /// <summary>
    /// Methods return SCardError and fill results through ref or out parameters, so callers must
    /// check the result before using them.
    /// </summary>
    public interface IWinSCard
    {
        string UIntToBin(uint number);
        string BytesToHex(byte[] data, int startindex, int length);
        /// <summary>
        /// Offset and length are passed by ref so repeated calls can walk a multi-string buffer one
        /// entry at a time.
        /// </summary>
        string CBytesToString(byte[] array, ref int offset, ref int length);
        IEnumerable<string> CBytesToStrings(byte[] array, int offset, int length);
        SCardError EstablishContext(SCardScope dwScope, IntPtr pvReserved1, IntPtr pvReserved2, ref int phContext);
        SCardError ReleaseContext(int hContext);
        /// <summary>
        /// The reader list is a run of null-terminated names ending with an empty one; pcchReaders
        /// carries the buffer size in and the used size out.
        /// </summary>
        SCardError ListReaders(int hContext, byte[]? mszGroup, byte[] mszReaders, ref int pcchReaders);
        SCardError Connect(int hContext, string szReader, SCardShare dwShareMode, SCardProtocol dwPreferredProtocols, ref int phCard, ref int pdwActiveProtocol);
        SCardError Disconnect(int hCard, SCardDisposition dwDisposition);
        SCardError Status(int hcard, byte[]? readernames, ref int readernameslen, ref int stateint, ref int pbAtr, byte[]? atr, ref int atrlen);
        SCardError Transmit(int hCard, SCardProtocol proto, byte[] pbSendBuffer, int cbSendBuffer, byte[] pbRecvBuffer, ref int pcbRecvLength);
        /// <summary>
        /// cReaders must equal the number of entries in rgReaderStates.
        /// </summary>
        SCardError GetStatusChange(int hContext, int dwTimeout, SCARD_READERSTATE[] rgReaderStates, int cReaders);
        SCardError Reconnect(int hCard, SCardShare dwShareMode, SCardProtocol dwPreferredProtocols, SCardDisposition dwInitialization, ref int pdwActiveProtocol);

        // Middle layer API
        void GetStatusChange(int hContext, TimeSpan timeOut, SCARD_READERSTATE[] arr, out SCardError result);
        /// <summary>
        /// The context handle is only valid until ReleaseContext is called.
        /// </summary>
        void EstablishContext(SCardScope scope, ref int hContext, out SCardError ret);
        void Connect(int hContext, string readername, SCardShare accessRequested,
                            SCardProtocol protoRequested, out SCardProtocol proto, out int hcard, out SCardError ret);
        void Reconnect(int hcard, SCardShare accessRequested,
                        SCardProtocol protoRequested, SCardDisposition dispositionOnReconnect,
                        out SCardProtocol proto, out SCardError ret);
        void Disconnect(int hcard, SCardDisposition dispositionOnDisconnect, out SCardError ret);
        void GetStatus(int hcard, out SCardState state, out SCardProtocol proto, out string readername, out string atrid, out SCardError ret);
        void GetUID(int hcard, SCardProtocol proto, out string uid, out SCardError ret);
    }
}
