/*
 * Turns follow-me configuration into per-presence settings and service clients. GetConfigurations
 * matches the seat where a presence was seen against the configured seats, falling back to
 * wildcard seats, and expands each seat's service ids into service configs. GetService builds a
 * PPClient for one service with a thumbprint certificate check. GetId pairs the presence's
 * identity name with that service's PIN.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Text.RegularExpressions;
using DalroTo.Common.Logging;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.FollowMe.Security;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Bindings;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.FollowMe.Setup
{
	public class FollowMeSetup : IFollowMeSetup
	{
		readonly ConvenientLogger _log;
		readonly FollowMeConfig _config;

		public FollowMeSetup (FollowMeConfig config, ILog log)
		{
			_log    = ConvenientLogger.CreateFor (log, this);
			_config = config;
		}

		public IPersonalPrintingService GetService (PresenceConfig presenceConfig, ServiceConfig svcConfig)
		{
			using (var log = _log.Section ("GetService")) {
				log.Write ("Binding", svcConfig.ServerUri);
				var uri = new Uri (svcConfig.ServerUri);
				return new PPClient (new PPBinding (uri, false, 30000, GetCertValidationDelegate (svcConfig), _log));
			}
		}

		protected RemoteCertificateValidationCallback GetCertValidationDelegate (ServiceConfig svcConfig)
		{
			using (var log = _log.Section ("GetService")) {
				log.Write ("Decisions", new { svcConfig.ValidateServerCertificate, svcConfig.ServerCertificateThumbprint });
				var cv = new ThumbprintCertValidator (svcConfig.ValidateServerCertificate, svcConfig.ServerCertificateThumbprint, _log);
				return cv.IsServerCertValid;
			}
		}

		public PresenceConfig[] GetConfigurations (IUserPresence presence)
		{
			using (var log = _log.Section ("GetConfigurations")) {
				log.Write ("Presence", presence);

				// PC/SC reader names end in two hex numbers ("Reader 00 00"); the seat is configured without them.
				var readerName = Regex.Replace (presence.Seat.Name, " [0-9A-F]{2} [0-9A-F]{2}$", "");

				var seatCfgs = _config.SeatConfigs
					.Where (c => c.SeatName == readerName)
					.ToArray ();

				log.Write ("ExplicitSeats", seatCfgs.Length);

				// Blank or "?" seats apply only when no seat is named exactly after the reader; a
				// named match hides every wildcard seat.
				if (!seatCfgs.Any ()) {
					seatCfgs = _config.SeatConfigs
						.Where (c => string.IsNullOrWhiteSpace (c.SeatName)
						       || c.SeatName.Equals ("?"))
						.ToArray ();

					log.Write ("DefaultSeats", seatCfgs.Length);
				}

				// A lookup lets several service configs share a ConfigId, and an unknown id yields
				// an empty group rather than an error.
				var svcCfgs = _config.ServiceConfigs
					.ToLookup (c => c.ConfigId);

				log.Write ("AvailableServices", svcCfgs.Count);

				var res = seatCfgs.Select (seatConfig => new {
						seatConfig,
						servers = seatConfig.ServiceConfigIds
							.SelectMany (id => id == "?"
							            ? svcCfgs
								.Select (c => c.Key)
								.Except (_config.SeatConfigs
								         .SelectMany (c => c.ServiceConfigIds))
							            : new[] { id })
							.SelectMany (id => svcCfgs[id])
							.ToArray ()
					})
					.Select (a => new PresenceConfig (presence, a.seatConfig, a.servers))
					.ToArray ();

				log.Write ("PresenceConfigs", res.Length);

				return res;
			}
		}

		public IClientIdentity GetId (PresenceConfig cfg, ServiceConfig srv)
		{
			using (var log = _log.Section ("GetService")) {
				// Identities other than NamedIdentity are only logged; their Name is still used as
				// the username.
				if (cfg.Presence.Identity as NamedIdentity == null)
					log.Write ("UnknownPresenceIdType", cfg.Presence.Identity);

				return new UsernamePasswordIdentity (cfg.Presence.Identity.Name,
					srv.Pin);
			}
		}

	}
}
