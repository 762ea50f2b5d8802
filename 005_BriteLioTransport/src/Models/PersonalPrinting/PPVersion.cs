/*
 * Parses key=value text into Url, Users and Api; Error is only a settable property.
 */
namespace BriteLio.Transport.Models.PersonalPrinting
{
    public class PPVersion : ModelBase
    {
        public string Url { get; set; }

        public string Users { get; set; }

        public string Api { get; set; }

        public string Error { get; set; }

        public PPVersion() { }

        /// <summary>
        /// Each line is split on '='. A line containing the DLL marker sets Api, and a line
        /// containing "Users" sets Users, each to the text between the first and second '='. A
        /// later match overwrites an earlier one, and "Users=a=b" gives "a".
        /// </summary>
        public PPVersion(string ppversionString, string uri)
        {
            Url = uri;

            var stringReader = new System.IO.StringReader(ppversionString);
            var line = stringReader.ReadLine();
            while (line != null)
            {
                var splitted = line.Split(new char[] { '=' });
                if (line.Contains("TPFMSISAPIEXTENSION.DLL") && splitted.Length >= 2)
                {
                    Api = splitted[1];
                }

                if (line.Contains("Users") && splitted.Length >= 2)
                {
                    Users = splitted[1];
                }
                
                line = stringReader.ReadLine();
            }
        }
    }
}
