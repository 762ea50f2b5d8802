/*
 * Maps the proxy error text of the store helper to a FennovioPrinterState. ReadProxyErrorIfExists
 * reads a file through FileSystem and passes its text to ConvertProxyErrorToFennovioError, which
 * expects "state/action", parses the first two fields as integers and picks the enum value from
 * the state number.
 */
using BriteLio.Common.Hosting;

namespace BriteLio.Transport.Models.Printing
{
    /// <summary>
    /// Interne Darstellung von Proxy Fehlern
    /// </summary>
    public class FennovioPrinterErrors
    {
        /// <summary>
        /// Hole den aktuellen FENNOVIO Fehler anhand des Proxy vom Tplstorehelper
        /// </summary>
        /// <param name="In">Input errorstring von tplstorehelper proxyerror</param>
        /// <updated>2018.11.5</updated>
        public static FennovioPrinterState ConvertProxyErrorToFennovioError(string In)
        {
            // Starts as None, which is returned for null input, input without a slash and any
            // state number not handled below.
            var lastFennovioState = FennovioPrinterState.None;
            if (In == null)
            {
                return lastFennovioState;
            }
            try
            {
                var state = In.Split('/');
                if (state.Length > 1)
                {
                    var stateNumber = 0;
                    var actionNumber = 0;
                    // A field that is not a number leaves its value at 0, so "x/y" is read as 0/0
                    // and reported as ReadyForPrint. Fields after the second are ignored, so
                    // "6/1/9" gives PrinterRemoteDelete.
                    int.TryParse(state[0].Trim(), out stateNumber);
                    int.TryParse(state[1].Trim(), out actionNumber);

                    // The action number matters only here: "0/4" matches no branch and stays None,
                    // while "5/4" still gives PrinterLocalDeleted.
                    if (stateNumber == 0 && actionNumber == 0)
                    {// Alles OK
                        lastFennovioState = FennovioPrinterState.ReadyForPrint;
                    }
                    if (stateNumber == 5)
                    {
                        lastFennovioState = FennovioPrinterState.PrinterLocalDeleted;
                    }
                    if (stateNumber == 6)
                    {
                        lastFennovioState = FennovioPrinterState.PrinterRemoteDelete;
                    }
                    if (stateNumber == 8)
                    {
                        lastFennovioState = FennovioPrinterState.ProxyNoAttribs;
                    }
                    if (stateNumber == 10)
                    {
                        lastFennovioState = FennovioPrinterState.RegisterFailure;
                    }
                    // State 12 gives the same result as state 6.
                    if (stateNumber == 12)
                    {
                        lastFennovioState = FennovioPrinterState.PrinterRemoteDelete;
                    }
                    if (stateNumber == 13)
                    {
                        lastFennovioState = FennovioPrinterState.NetworkConnetError;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return lastFennovioState;
        }

        public static FennovioPrinterState ReadProxyErrorIfExists(string proxyerrorfile)
        {            
            var fs = new FileSystem(null);
            return ConvertProxyErrorToFennovioError(fs.ReadAllText(proxyerrorfile));
        }
    }
}
