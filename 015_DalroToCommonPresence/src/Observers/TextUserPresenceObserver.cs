/*
 * Writes each arrival or departure as one JSON object per line and flushes after each line. Stop
 * closes the writer and marks the observer dead so that composites drop it. IsPresent answers
 * false for every presence.
 */
using System;
using System.IO;
using System.Text.Json;

namespace DalroTo.Common.Presence.Observers
{
	public class TextUserPresenceObserver : IUserPresenceObserver
	{
		public bool IsAlive { get; set; } = true;

        private readonly TextWriter _writer;

		public TextUserPresenceObserver(TextWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException(nameof(writer));
			}
			_writer = writer;
		}

		public void Arrived(IUserPresence presence)
		{
			Write(presence, true);
		}

		public void Gone(IUserPresence presence)
		{
			Write(presence, false);
		}

		public bool IsPresent(IUserPresence presence)
		{
			return false;
		}

		public void Stop()
		{
			IsAlive = false;
			_writer.Close();
		}

		public void Write(IUserPresence presence, bool present)
		{
			// Identity must not be null; the monitors here only notify for presences that have
			// one. Names are JSON-escaped, and a null name is written as an empty string.
			_writer.WriteLine($"{{\"present\":{present.ToString().ToLower()},\"time\":{GetunixTimeStamp()},\"user\":\"{EncodeJsonString(presence.Identity.Name)}\",\"reader\":\"{EncodeJsonString(presence.Seat.Name)}\"}}");
			_writer.Flush();
		}

		private static string EncodeJsonString(string value)
		{
			return JsonEncodedText.Encode(value ?? string.Empty).ToString();
		}

		public long GetunixTimeStamp()
		{
			var epochStart = new DateTime(1970, 1, 1);
			var timespan = (DateTime.UtcNow - epochStart);
			// Milliseconds since the Unix epoch, taken from UTC now; DateTime subtraction ignores
			// the epoch value's unspecified kind.
			return (long)timespan.TotalMilliseconds;
		}
	}
}
