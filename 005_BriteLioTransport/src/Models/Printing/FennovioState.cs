namespace BriteLio.Transport.Models.Printing
{
    /// <summary>
    /// Cloud state of a printer. The order matters, the manager and the CUPS shell compare ranges:
    /// up to ErrorToken a printer still needs its proxy registered; from Active up to Placeholder
    /// CUPS serves it (from Registered on its IPP proxy runs too); from Placeholder on it is in error,
    /// and from PrinterRemoteDeleted on it must be registered anew.
    /// </summary>
    public enum FennovioPrinterState
    {
        Undefined,
        None,
        FennovioRegistration,
        ProxyRegistration,
        DoRefreshToken,
        TokenRefreshed,
        ErrorToken,
        Active,
        Registered,
        ReadyForPrint,
        ErrorProxyRefreshToken,
        ErrorProxyTooManyRefreshCalls,
        ProxyNotRefreshable,
        NetworkConnetError,
        FennovioNotAccessible,
        ErrorNoSubscription,
        Placeholder,
        FailScanTokenFile,
        FailProxyRegister,
        ProxyNoAttribs,
        ErrorProxyUnregister,
        RegisterFailure,
        Register_Error_Retry,
        Register_Error_Partial_Save,
        Register_Error_Major,
        Register_localerror,
        PrinterRemoteDeleted,
        PrinterRemoteDelete,
        PrinterLocalDeleted,
        Deleted
    }

    /// <summary>
    /// State of a printer's IPP proxy service.
    /// </summary>
    public enum FennovioProxyState
    {
        Stopped,
        Started,
        Running,
        Active,
        NoContent,
        Throttled,
        TokenError,
        Failed
    }
}
