namespace BriteLio.Transport.Models.Network
{
    /// <summary>
    /// Security of a WLAN. The first names follow NetworkManager's key management (WlanSecurityConverter
    /// maps the web UI's labels to them); the upper-case names, which the WLAN backend switches on, stand
    /// for the same modes.
    /// </summary>
    public enum WlanSecurity
    {
        None,
        WpaPsk,
        WpaEap,
        WpaEapSuiteB192,
        Owe,
        Ieee8021X,
        Sae,
        WPS,
        Unknown,
        NONE = None,
        WPA2 = WpaPsk,
        WPA3 = Sae,
        OWE = Owe,
        Enterprise = WpaEap
    }

    /// <summary>
    /// Outcome of connecting to a WLAN.
    /// </summary>
    public enum WlanConnectStatus
    {
        Ok,
        WrongPassword,
        NotInRange,
        Error
    }
}
