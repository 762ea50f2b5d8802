/*
 * Parses a multi-line version text into API and user values, keeping the source URL passed
 * alongside it; the parameterless constructor leaves every property null.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
	using System.IO;

	public class PPVersion : ModelBase
	{
		public string Url { get; set; }
		public string Users { get; set; }
		public string Api { get; set; }
		public string Error { get; set; }

		public PPVersion()
		{
		}

		public PPVersion(string ppversionString, string uri)
		{
			Url = uri;
			StringReader stringReader = new StringReader(ppversionString);
			string line = stringReader.ReadLine();
			while (line != null)
			{
				// Each line is split on '=', and a matching line with at least one '=' stores the
				// second piece, so "Users=5" sets Users to "5"; a later match overwrites an
				// earlier one, text after a second '=' is dropped, and Error is never set here.
				string[] lines = line.Split('=');
				if (line.Contains("TPFMSISAPIEXTENSION.DLL") && lines.Length >= 2)
					Api = lines[1];
				if (line.Contains("Users") && lines.Length >= 2)
					Users = lines[1];

				line = stringReader.ReadLine();
			}
		}
	}
}
