/*
 * Describes one personal printing server version report. The parsing constructor reads key=value
 * text line by line.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class PPVersion : ModelBase
    {
        public PPVersion()
        {

        }

        /// <summary>
        /// For each line containing "TPFMSISAPIEXTENSION.DLL" or "Users" that also has an '=', the
        /// text between the first and second '=' is stored. For example, "Users=25" sets Users to
        /// "25". Matching is case-sensitive, and a later matching line overwrites an earlier one.
        /// Fields with no matching line stay null.
        /// </summary>
        public PPVersion(string ppversionString, string uri)
        {
            Url = uri;
            StringReader reader = new StringReader(ppversionString);
            string line = reader.ReadLine();
            while(line != null)
            {
                var spl = line.Split('=');
                if(line.Contains("TPFMSISAPIEXTENSION.DLL") && spl.Length >= 2)
                {
                    Api = spl[1];
                }
                if (line.Contains("Users") && spl.Length >= 2)
                {
                    Users = spl[1];
                }
                line = reader.ReadLine();
            }
        }

        public string Url { get; set; }
        public string Users { get; set; }
        public string Api { get; set; }
        public string Error { get; set; }
    }
}
