/*
 * Keeps one presence per seat name and turns each new input into Gone and Arrived notifications
 * for the registered observers. Strings pass through the parser to become presences. SetIdentity
 * compares the stored identity at that seat by name and, when it changes, sends Gone for the old
 * presence and then Arrived for the new one, sending nothing for a null identity. The per-seat map
 * is only touched under one lock, and Stop clears every seat by setting a null identity on it.
 */
namespace DalroTo.Common.Presence.Monitors
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using Parser;
	using Logging;

	public class StringUserPresenceMonitor : AbstractUserPresenceMonitor
	{
		protected readonly IPresenceParser Parser;
		private readonly ConvenientLogger _log;
		private readonly string _name;
		private readonly object _syncObj = new object();
		private readonly IDictionary<string, IUserPresence> _presence = new SortedDictionary<string, IUserPresence>();

		public StringUserPresenceMonitor(string name, IPresenceParser parser, ILog log)
		{
			if (parser == null)
			{
				throw new ArgumentNullException(nameof(parser));
			}

			_name = name ?? nameof(StringUserPresenceMonitor);
			Parser = parser;
			_log = ConvenientLogger.CreateFor<StringUserPresenceMonitor>(log, this);
		}

		public override IEnumerable<IUserPresence> GetPresence()
		{
			lock (_syncObj)
			{
				// Copies under the lock, so callers can enumerate while other threads call
				// SetIdentity.
				return _presence.Values.ToArray();
			}
		}

		public override void Stop()
		{
			base.Stop();

			_log.Write("Stop");

			// GetPresence returns an array copy, so StopPresence can rewrite the map during this
			// loop.
			var pr = GetPresence();
			foreach (var p in pr)
				StopPresence(p);
		}

		public void SetIdentity(IUserPresence newPresence)
		{
			using (var group = _log.Section("SetIdentity"))
			{
				group.Write("Input", newPresence);

				// Seats with a null name fall back to the monitor's name and so share one slot.
				var key = newPresence.Seat.Name ?? _name;
				lock (_syncObj)
				{
					// find the matching old user by its seat
					_presence.TryGetValue(key, out var oldPresence);

					// that user left
					if (oldPresence != null && IsSameIdentity(oldPresence.Identity, newPresence.Identity) == false)
					{
						group.Write("Bye", oldPresence);

						if (oldPresence.Identity != null)
						{
							Observer.Gone(oldPresence);
						}

						// Clearing it makes the next step store the new presence in place of the
						// old one.
						oldPresence = null;
					}

					// the previous user did not left. the new one has just arrived
					if (oldPresence == null)
					{
						// Reached for an empty seat or after the old occupant left; a repeat of
						// the same identity keeps the stored presence and sends nothing.
						_presence[key] = newPresence;

						group.Write("Hi", newPresence);
						if (newPresence.Identity != null)
						{
							Observer.Arrived(newPresence);
						}
					}
				}
			}
		}

		public void SetIdentity(string id, string sourceName = null)
		{
			using (_log.Section("SetIdentity"))
			{
			    var presence = Parser.Parse(id, sourceName ?? _name);
                SetIdentity(presence);
			}
		}

        private bool IsSameIdentity(IUserIdentity identity1, IUserIdentity identity2)
        {
            var name1 = identity1?.Name;
            var name2 = identity2?.Name;
            // Null and empty names count as equal, e.g. "" against null gives true, so such a
            // change fires no notification.
            return name1 == name2 || (string.IsNullOrEmpty(name1) && string.IsNullOrEmpty(name2));

        }
		protected virtual void StopPresence(IUserPresence presence)
		{
			// With PresenceParser a null id yields a presence without identity for this seat, so
			// the occupant gets Gone and no Arrived follows.
			SetIdentity(null, presence.Seat.Name);
		}
	}
}
