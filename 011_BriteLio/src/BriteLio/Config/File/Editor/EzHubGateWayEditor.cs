/*
 * Reads and writes the ENABLED entry of a KEY=value text for the hub gateway model, splitting
 * lines on Environment.NewLine and skipping lines that start with '#'. Load ignores the passed
 * object and returns a new one whose Enabled is true only when the trimmed value is exactly
 * "true". Save hands the text to TrySetValue, which rewrites matching lines and keeps all other
 * lines as they were.
 */
using System;
using System.Linq;
using System.Text;
using BriteLio.Transport.Models.EzeepHubGateway;

namespace BriteLio.Config.File.Editor
{
    public class EzHubGateWayEditor : IEditor<EzeepHubGatewayBase>
    {
        public EzeepHubGatewayBase Load(string text, EzeepHubGatewayBase data)
        {
            return new EzeepHubGatewayBase()
            {
                Enabled = TryGetValue("ENABLED", text).Equals("true")
            };
        }
        public string Save(string text, EzeepHubGatewayBase data)
        {
            return TrySetValue(text, "ENABLED", data.Enabled ? "true " : "false");
        }

        /// <summary>
        /// A line counts when it contains the key anywhere and has exactly one '='; if no line
        /// does, the result is "", which Load reads as disabled.
        /// </summary>
        private string TryGetValue(string key, string text)
        {
            foreach (var line in GetLines(text))
            {
                if (!line.StartsWith("#") && line.Contains(key))
                {
                    var splitted = line.Split('=');
                    if (splitted.Length == 2)
                        return splitted[1].Trim();
                }
            }
            return "";
        }

        private string TrySetValue(string text, string key, string newValue)
        {
            StringBuilder sb = new StringBuilder();
            string[] lines = GetLines(text);
            var found = false;
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                if (!line.StartsWith("#") && line.Contains(key))
                {
                    sb.Append(string.Format("{0}={1}", key, newValue));
                    found = true;
                }
                else
                    sb.Append(line);
                if (i < lines.Length - 1)
                    sb.Append(Environment.NewLine);
            }
            // With no matching line the entry is appended, after a newline only if the text was
            // not empty, so "" becomes "ENABLED=false".
            if (!found)
            {
                if (sb.Length > 0)
                    sb.Append(Environment.NewLine);
                sb.Append(string.Format("{0}={1}", key, newValue));
            }
            return sb.ToString();
        }

        private string[] GetLines(string text)
        {
            return text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
        }
    }
}
