/*
 * Brackets a named section with Enter and Exit events and puts the section name in front of every
 * event written through it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Logs
{
	public sealed class SectionLog : ILogDisposable
	{
		readonly ILog _log;
		readonly string _name;

		const string Enter = "Enter";
		const string Exit = "Exit";

		public SectionLog (ILog log, string name)
		{
			_log  = log;
			// Null, empty or whitespace names become null; events then pass through without a name
			// prefix. _log must not be null, since the constructor already writes through it.
			_name = string.IsNullOrEmpty (name) ? string.Empty : name.Trim ();
			_name = _name == string.Empty ? null : _name;

			this.Write (new NamedLogEvent (Enter, null));
		}
		/// <summary>
		/// Writes Exit only; the wrapped log is not disposed.
		/// </summary>
		public void Dispose ()
		{
			this.Write (new NamedLogEvent (Exit, null));
		}
		public void Write (ILogEvent logEvent)
		{
			_log.Write (_name == null ? logEvent : new NamedLogEvent (_name, logEvent));
		}
	}
}
