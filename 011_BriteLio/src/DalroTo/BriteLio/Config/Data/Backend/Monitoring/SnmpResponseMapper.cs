/*
 * Turns raw SNMP values into printer status and error names. MapStatus reads a numeric status.
 * MapError reads an octet-string bit mask whose first flag sits in the highest bit of the first
 * byte.
 */
using Lextm.SharpSnmpLib;
using System.Collections;
using System.Collections.Generic;

namespace DalroTo.BriteLio.Config.Data.Backend.Monitoring
{
	public static class SnmpResponseMapper
	{
		/// <summary>
		/// Declaration order is the bit index: LOWPAPER is bit 0 and OVERDUEPREVENTMAINT is bit 14.
		/// </summary>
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

		public enum PrinterStatus
		{
			OTHER = 1,
			UNKNOWN = 2,
			IDLE = 3,
			PRINTING = 4,
			WARMUP = 5
		}

		public static PrinterStatus MapStatus(ISnmpData value)
		{
			// Non-numeric text gives OTHER, while any number is cast unchanged, so 7 yields a
			// PrinterStatus with no named member.
			if (long.TryParse(value.ToString(), out long snmpStatus))
			{
				return (PrinterStatus)snmpStatus;
			}

			return PrinterStatus.OTHER;
		}

		public static List<string> MapError(ISnmpData value)
		{
			List<string> errors = new List<string>();
			// A value that is not an OctetString throws InvalidCastException here.
			var data = ((OctetString)value).GetRaw();
			if (data.Length == 0)
			{
				return errors;
			}

			// BitArray counts from the lowest bit of the first byte, so each byte is bit-reversed
			// first. A byte 0x80 becomes 0x01 and maps to LOWPAPER, and the bytes 0x00, 0x80 set
			// index 8, which is INPUTTRAYMISSING.
			var bits = new BitArray(Reverse(data));

			for (int i = 0; i < bits.Length; i++)
			{
				// Set bits past the last enum member, such as index 15 in a two-byte value, are
				// ignored.
				if (bits[i] && i < System.Enum.GetNames(typeof(PrinterErrorStatus)).Length)
				{
					errors.Add(((PrinterErrorStatus)i).ToString());
				}
			}

            return errors;
		}

		private static byte[] Reverse(byte[] array)
		{
			for (int i = 0; i < array.Length; i++)
			{
				byte b = array[i];
				// Reverses the eight bits of b with multiply-and-mask arithmetic; the passed array
				// is overwritten in place and also returned.
				byte r1 = (byte)((((b * (uint)0x0802 & 0x22110) | (b * (ulong)0x8020 & 0x88440)) * 0x10101) >> 16);
				array[i] = r1;
			}

			return array;
		}
	}

}
