/*
 * Parses lines of the form identity@source, where "@@" stands for a literal "@" in either part.
 * Both parts are trimmed and unescaped, a line without a source part keeps the given source, and
 * an empty identity gives a presence without one.
 */
using System.Text.RegularExpressions;
using static System.Text.RegularExpressions.RegexOptions;

namespace DalroTo.Common.Presence.Parser
{

	public class PresenceParser : IPresenceParser
	{
		private static string linePartSeparator = "@";
		private static string linePartPattern = "(@@|[^@])*";

		private static Regex linePartsRx =
			new Regex($"^(?<identity>{linePartPattern})({linePartSeparator}(?<source>{linePartPattern}))?$",
				ExplicitCapture | Compiled);

		private static Regex partCleanerRx =
			new Regex(@"@(?<escaped>[@])|^\s+|\s+$",
				Compiled);

		public IUserPresence Parse(string id, string src)
		{
			if (id != null)
			{
				var linePartsMatch = linePartsRx.Match(id);
				if (linePartsMatch.Success == false)
				{
					// A line with a second unpaired "@", e.g. "a@b@c", fails to match and gets no
					// identity.
					return MakePresence(src, null);
				}

				if (linePartsMatch.Groups["source"].Success)
				{
					// Each "@@" becomes "@" and surrounding whitespace is dropped, because the
					// unmatched "escaped" group substitutes as empty; e.g. " x@@y " becomes "x@y".
					src = partCleanerRx.Replace(linePartsMatch.Groups["source"].Value, "${escaped}");
				}
				if (linePartsMatch.Groups["identity"].Success)
				{
					id = partCleanerRx.Replace(linePartsMatch.Groups["identity"].Value, "${escaped}");
				}
			}
			return MakePresence(src, id);
		}

		protected virtual SimplePresence MakePresence(string sourceName, string id)
		{
			var identity = MakeIdentity(id);
			var seat = MakeSeat(sourceName);
			return new SimplePresence(identity, seat);
		}

		protected virtual IUserIdentity MakeIdentity(string id) => string.IsNullOrEmpty(id) ? null : new NamedIdentity(id);
		/// <summary>
		/// An empty name gives a NamedSeat with a null name, which it turns into "default".
		/// </summary>
		protected virtual IUserSeat MakeSeat(string seatname) => string.IsNullOrEmpty(seatname) ? new NamedSeat(null) : new NamedSeat(seatname);
	}
}
