/*
 * Discards every event written to it and always dumps an empty sequence.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Serialization;


namespace DalroTo.Common.Logging.Implementation.Logs
{
	public sealed class QuietLog : ILogDump
	{
		public static readonly ILogDump Instance = new QuietLog ();

		public void Write (ILogEvent logEvent)
		{}
		/// <summary>
		/// An iterator with yield break, so each call returns an empty sequence.
		/// </summary>
		public IEnumerable <ILogEvent> Dump ()
		{
			yield break;
		}
	}
}
