/*
 * Maps config ids to files named id plus ".config" inside one folder, and opens them for reading
 * or writing. Ids are escaped, so any character other than letters, digits, space, dot, underscore
 * and hyphen becomes its decimal code between equals signs. Read returns null for a missing file.
 * Write creates the folder if needed and truncates any existing file. Both log the file name to
 * standard error.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Console = System.Console;

namespace DalroTo.Common.Config
{
    public class FolderConfigSource: IConfigSource
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's current directory.
        /// </summary>
        public static IConfigSource Default = new FolderConfigSource("Config");
        protected string path;

        public FolderConfigSource(string path)
        {
            this.path = path;
        }
        
        public override string ToString()
        {
            return string.Format(
                "Config folder {1}: '{0}'",
                this.path, System.IO.Directory.Exists(path) ? "exists" : "absent");
        }
        
        public System.IO.Stream Read(string id)
        {
            var fileName = GetFileName(id);
            Console.Error.WriteLine("Create Stream " + fileName);
            if (!File.Exists(fileName))
                return null;
            
            return new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
        }
        
        private static Regex BadFsChars = new Regex("[^a-zA-Z0-9 ._-]", RegexOptions.Compiled);

        protected virtual string GetFileName(string id)
        {
            if(string.IsNullOrEmpty(id) || id.All(c=>char.IsWhiteSpace(c)))
                throw new System.ArgumentNullException("id");
            return System.IO.Path.Combine(path, EscapeFsName(id)+".config");
        }

        public static string EscapeFsName(string name)
        {
            return BadFsChars.Replace(name, EscapeFsNameChar);
        }

        /// <summary>
        /// Example: '/' (code 47) becomes "=47="; '=' itself is escaped to "=61=", so escaped names
        /// stay unambiguous.
        /// </summary>
        private static string EscapeFsNameChar(Match match)
        {
            char c = match.Value[0];
            return string.Format("={0}=", (int) c);
        }

        public System.IO.Stream Write(string id)
        {
            var fileName = GetFileName(id);
            var dirName = Path.GetDirectoryName(fileName);
            if (!System.IO.Directory.Exists(dirName))
                System.IO.Directory.CreateDirectory(dirName);
            
            Console.Error.WriteLine("Create Stream " + fileName);
            // FileShare.None: while this stream is open, other attempts to open the file fail.
            return new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        }
    }
}
