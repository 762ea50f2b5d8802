/*
 * Writes each event to a text writer as one serialized line.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Logs
{
	public sealed class TextLog : ILog
	{
		/// <summary>
		/// Null fix and serializer parts fall back to SimpleFix and SimpleStr inside
		/// LogEventSerializer.
		/// </summary>
		public static readonly ILog ConsoleErrorLog = new TextLog (null, null, null);

		readonly LogEventSerializer _serializer;
		readonly System.IO.TextWriter _writer;

		public TextLog (System.IO.TextWriter writer, IFix fix, IStr str)
		{
			_serializer = new LogEventSerializer (fix, str);
			_writer     = writer;
		}
		/// <summary>
		/// A null writer means Console.Error, looked up on each write, so standard error redirected
		/// later still applies.
		/// </summary>
		public void Write (ILogEvent logEvent)
		{
			(_writer ?? Console.Error).WriteLine (_serializer.Serialize (logEvent));
		}
	}
}
