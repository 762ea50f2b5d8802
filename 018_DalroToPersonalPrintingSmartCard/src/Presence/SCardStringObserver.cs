/*
 * Turns card-reader callbacks into identities on a string user presence monitor. Each callback
 * takes one shared lock and then re-evaluates a single reader by name. An unknown reader or an
 * empty slot clears that reader's identity. A present card is connected so its UID can be read,
 * and that UID becomes the identity.
 */
using System;
using System.Collections.Generic;
using DalroTo.Common.Logging;
using DalroTo.Common.Presence.Monitors;
using DalroTo.Common.SCard;
using DalroTo.Common.SCard.WinSCard;

namespace DalroTo.PersonalPrinting.SmartCard.Presence;


public class SCardStringObserver : IReaderObserver
{
	private readonly StringUserPresenceMonitor _monitor;
	private readonly ConvenientLogger _log;

	/// <summary>
	/// Observer is 'alive' as long as underlying user presence monitor is.
	///
	/// Note that underlying monitor will be dead even before Stop() call
	/// in case service crashes.
	/// </summary>
	public bool IsAlive => _monitor.IsAlive;


	///<summary>Timeout to ignore newly added reader</summary>
	public TimeSpan TimeOut { get; set; } = TimeSpan.FromMilliseconds(5000);

	/// <summary>
	/// Guards Readers and serializes HandleCard across all three callbacks.
	/// </summary>
	private readonly object _syncObj = new();
	
	/// <summary>
	/// Keyed by reader.Name, which HandleCard also looks up, so removal works only when callers
	/// pass that same name.
	/// </summary>
	private IDictionary<string, IReader> Readers = new Dictionary<string, IReader>();

	public SCardStringObserver(StringUserPresenceMonitor monitor, ILog log)
	{
		_monitor = monitor;
		
		_log = ConvenientLogger.CreateFor<SCardStringObserver>(log, this);
	}

	public void ReaderAdded(string name, Func<string, IReader> factory)
	{
		using (_log.Section("ReaderAdded")) {
			lock (_syncObj) {
				var reader = factory(name);
				reader.Init();
				// Registering this observer routes the reader's later state changes back to
				// ReaderStateChanged.
				reader.Register(this);
				// A reader added again under the same name replaces the earlier entry.
				Readers[reader.Name] = reader;

				// Checks right away, so a card already in the slot is reported without waiting for
				// a state change.
				HandleCard(reader.Name);
			}
		}
	}

	public void ReaderRemoved(string name)
	{
		using (_log.Section("ReaderRemoved")) {
			lock (_syncObj) {
				Readers.Remove(name);
				// Removing an unknown name does nothing. HandleCard then finds the name absent and
				// clears its identity.
				HandleCard(name);
			}
		}
	}

	public void ReaderStateChanged(string name)
	{
		using (_log.Section("ReaderStateChanged")) {
			lock (_syncObj) {
				HandleCard(name);
			}
		}
	}

	private void HandleCard(string readername)
	{
		using (var section = _log.Section("ReaderStateChanged")) {
			if (!Readers.TryGetValue(readername, out IReader? reader)) {
				section.Write("ReaderName.Absent", readername);
				_monitor.SetIdentity(null, readername);
				return;
			}
			section.Write("ReaderName.Present", readername);

			ICard? card = reader.GetCard();
			if (card is null) {
				_monitor.SetIdentity(null, reader.Name);
				return;
			}

			string? uid = null;
			// The card is disposed even if Connect or GetUID throws. In that case the exception
			// propagates and SetIdentity is not called.
			using (card) {
				card.Connect();
				uid = card.GetUID();
				card.Disconnect();
			}
			_monitor.SetIdentity(uid, reader.Name);
		}
	}
}
