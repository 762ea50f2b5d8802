/*
 * Holds SNMP object identifier strings used for printer monitoring, plus two lookup tables that
 * pair selected identifiers with labels. Each label is 'OID_' followed by the constant's name, so
 * the key hrPrinterStatus maps to 'OID_hrPrinterStatus'.
 */
using System.Collections.Generic;

namespace DalroTo.BriteLio.Config.Data.Backend.Monitoring
{
	public static class OidProvider
	{
		public const string hrDeviceDescr = ".1.3.6.1.2.1.25.3.2.1.3.1";
		public const string prtGeneralPrinterName = ".1.3.6.1.2.1.1.5.0";
		public const string sysLocation = ".1.3.6.1.2.1.1.6.0";
		public const string hrPrinterStatus = ".1.3.6.1.2.1.25.3.5.1.1.1";
		public const string prtMediaPathType = ".1.3.6.1.2.1.43.13.4.1.9"; //Recording Media Type
		public const string prtMediaPathDescription = ".1.3.6.1.2.1.43.13.4.1.10";
		public const string sysUpTime = ".1.3.6.1.2.1.1.3.0";
		public const string printerManufacture = ".1.3.6.1.2.1.43.8.2.1.14.1.1";
		/// <summary>
		/// Holds the same identifier string as hrDeviceDescr, so both names query the same value.
		/// </summary>
		public const string printerModel = ".1.3.6.1.2.1.25.3.2.1.3.1";
		
		public const string hrPrinterDetectedErrorState = ".1.3.6.1.2.1.25.3.5.1.2.1";

        /// <summary>
        /// None of the usm statistics identifiers are entries in the tables below.
        /// </summary>
        public const string usmStatsUnsupportedSecLevels = ".1.3.6.1.6.3.15.1.1.1.0";
        public const string usmStatsNotInTimeWindows = ".1.3.6.1.6.3.15.1.1.2.0";
        public const string usmStatsUnknownUserNames = ".1.3.6.1.6.3.15.1.1.3.0";
        public const string usmStatsUnknownEngineIDs = ".1.3.6.1.6.3.15.1.1.4.0";
        public const string usmStatsWrongDigests = ".1.3.6.1.6.3.15.1.1.5.0";
        public const string usmStatsDecryptionErrors = ".1.3.6.1.6.3.15.1.1.6.0";

		/// <summary>
		/// Keys must be distinct: adding printerModel next to hrDeviceDescr would throw when the
		/// class is initialized, because the two strings are equal. Both tables are public static
		/// fields, so a change made through one caller is seen by all.
		/// </summary>
		public static Dictionary<string, string> infoOID = new Dictionary<string, string>()
	{
		{hrDeviceDescr, $"OID_{nameof(hrDeviceDescr)}"},
		{prtGeneralPrinterName, $"OID_{nameof(prtGeneralPrinterName)}"},
		{sysLocation, $"OID_{nameof(sysLocation)}"},
		{hrPrinterStatus, $"OID_{nameof(hrPrinterStatus)}"}
	};

		/// <summary>
		/// Kept apart from infoOID, it holds only the detected error state identifier.
		/// </summary>
		public static Dictionary<string, string> errorOID = new Dictionary<string, string>()
	{
		{hrPrinterDetectedErrorState, $"OID_{nameof(hrPrinterDetectedErrorState)}"}
	};
	}
}
