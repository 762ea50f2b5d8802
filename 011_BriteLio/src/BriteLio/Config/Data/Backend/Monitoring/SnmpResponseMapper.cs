/*
 * Converts raw SNMP values from printer replies into names: a numeric status becomes a
 * PrinterStatus, and the error-state bit string becomes the names of its set flags.
 */
using Lextm.SharpSnmpLib;
using System.Collections;
using System.Collections.Generic;
using static BriteLio.Config.Data.Backend.Monitoring.SnmpResponseMapper;

namespace BriteLio.Config.Data.Backend.Monitoring;

public static class SnmpResponseMapper
{
    /// <summary>
    /// A number outside 1–5 still casts, so its ToString is the bare number; non-numeric text gives
    /// OTHER.
    /// </summary>
    public static PrinterStatus GetMappedPrinterStatus(ISnmpData value)
    {
        if (long.TryParse(value.ToString(), out var intValue))
        {
            return (PrinterStatus)intValue;
        }

        return PrinterStatus.OTHER;
    }

    /// <summary>
    /// Reads the octets as an SNMP BITS value, where flag 0 is the top bit of the first byte. For
    /// example, a first byte of 0x40 reverses to 0x02, sets index 1 and yields NOPAPER. Indexes
    /// past the last PrinterErrorStatus member are ignored.
    /// </summary>
    public static List<string> GetMappedErrorState(ISnmpData value)
    {
        var errors = new List<string>();
        var bytes = ((OctetString)value).GetRaw();

        if (bytes.Length == 0)
        {
            return errors;
        }

        BitArray binary = new BitArray(Reverse(bytes));
        for (int i = 0; i < binary.Length; i++)
        {
            if (binary[i] && i < Enum.GetNames(typeof(PrinterErrorStatus)).Length)
            {
                errors.Add(((PrinterErrorStatus)i).ToString());
            }
        }

        return errors;
    }

    /// <summary>
    /// Reverses the bit order of each byte in place with a multiply-and-mask trick, e.g. 0x80
    /// becomes 0x01, so BitArray's low-bit-first indexing matches the flag numbering.
    /// </summary>
    private static byte[] Reverse(byte[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            byte b = array[i];
            array[i] = (byte)(((b * 0x802 & 0x22110) | (b * 0x8020 & 0x88440)) * 0x10101 >> 16);
        }

        return array;
    }

    public enum PrinterStatus
    {
        OTHER = 1,
        UNKNOWN,
        IDLE,
        PRINTING,
        WARMUP
    }

    private enum PrinterErrorStatus
    {
        LOWPAPER,
        NOPAPER,
        LOWTONER,
        NOTONER,
        DOOROPEN,
        JAMMED,
        OFFLINE,
        SERVICEREQUESTED,
        INPUTTRAYMISSING,
        OUTPUTTRAYMISSING,
        MARKERSUPPLYMISSING,
        OUTPUTNEARFULL,
        OUTPUTFULL,
        INPUTTRAYEMPTY,
        OVERDUEPREVENTMAINT
    }
}
