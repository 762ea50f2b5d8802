namespace DalroTo.Common.SCard.WinSCard
{
    /// <summary>
    /// PC/SC return codes; the native results are cast to it.
    /// </summary>
    public enum SCardError : uint
    {
        SCARD_S_SUCCESS = 0,
        SCARD_E_INVALID_HANDLE = 0x80100003,
        SCARD_E_TIMEOUT = 0x8010000A,
        SCARD_E_NOT_READY = 0x80100010,
        SCARD_E_NO_SERVICE = 0x8010001D,
        SCARD_E_NO_READERS_AVAILABLE = 0x8010002E,
    }
}
