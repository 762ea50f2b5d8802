/*
 * Holds OIDs as dotted strings without a leading dot, the form the monitoring backend compares
 * against each reply's Id.ToString(). They are consts, so they can serve as switch case labels.
 */
namespace BriteLio.Config.Data.Backend.Monitoring;

public static class OidProvider
{
    /// <summary>
    /// printerModel below has the same value, so both names address one OID.
    /// </summary>
    public const string hrDeviceDescr = "1.3.6.1.2.1.25.3.2.1.3.1";
    public const string prtGeneralPrinterName = "1.3.6.1.2.1.1.5.0";
    public const string sysLocation = "1.3.6.1.2.1.1.6.0";
    public const string hrPrinterStatus = "1.3.6.1.2.1.25.3.5.1.1.1";
    public const string prtMediaPathType = "1.3.6.1.2.1.43.13.4.1.9";
    public const string prtMediaPathDescription = "1.3.6.1.2.1.43.13.4.1.10";
    public const string sysUpTime = "1.3.6.1.2.1.1.3.0";
    public const string printerManufacture = "1.3.6.1.2.1.43.8.2.1.14.1.1";
    public const string printerModel = "1.3.6.1.2.1.25.3.2.1.3.1";
    public const string hrPrinterDetectedErrorState = "1.3.6.1.2.1.25.3.5.1.2.1";


    /// <summary>
    /// SNMPv3 user-based security counters, which an agent reports back when a v3 message fails its
    /// checks, such as an unknown user name or a wrong digest.
    /// </summary>
    public const string usmStatsUnsupportedSecLevels = "1.3.6.1.6.3.15.1.1.1.0";
    public const string usmStatsNotInTimeWindows = "1.3.6.1.6.3.15.1.1.2.0";
    public const string usmStatsUnknownUserNames = "1.3.6.1.6.3.15.1.1.3.0";
    public const string usmStatsUnknownEngineIDs = "1.3.6.1.6.3.15.1.1.4.0";
    public const string usmStatsWrongDigests = "1.3.6.1.6.3.15.1.1.5.0";
    public const string usmStatsDecryptionErrors = "1.3.6.1.6.3.15.1.1.6.0";

    /// <summary>
    /// Maps OIDs to label strings; errorOID keeps the error-state OID apart from the informational
    /// ones.
    /// </summary>
    public static Dictionary<string, string> infoOID = new Dictionary<string, string>
    {
        {hrDeviceDescr, "OID_hrDeviceDescr"},
        {prtGeneralPrinterName, "OID_prtGeneralPrinterName"},
        {sysLocation, "OID_sysLocation"},
        {hrPrinterStatus, "OID_hrPrinterStatus"},
    };
    public static Dictionary<string, string> errorOID = new Dictionary<string, string>
    {
        {hrPrinterDetectedErrorState, "OID_hrPrinterDetectedErrorState"},
    };
}
