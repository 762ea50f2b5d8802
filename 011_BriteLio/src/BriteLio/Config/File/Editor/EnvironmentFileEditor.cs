using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using BriteLio.Common.Extensions;
using BriteLio.Config.File.Writer;

namespace BriteLio.Config.File.Editor
{
    public class EnvironmentFileEditor : FileWriterBase
    {
        private readonly Dictionary<string, string> _original;
        private readonly List<KeyValuePair<string, string>> _updates;
        public EnvironmentFileEditor(string originalText, List<KeyValuePair<string, string>> updates)
        {
            _original = ToDictionary(originalText);
            _updates = updates;
        }

        protected override void WriteIntern(TextWriter writer)
        {
            // Updates must be applied before the dictionary is turned back into text.
            UpdateConfig();
            writer.Write(ToConfig());
        }

        private void UpdateConfig()
        {
            foreach (var pair in _updates)
            {
                // A blank or whitespace value removes the key. Any other value adds it or
                // overwrites it.
                if (string.IsNullOrWhiteSpace(pair.Value))
                    _original.Remove(pair.Key);
                else
                    _original[pair.Key] = pair.Value;
            }
        }

        private Dictionary<string, string> ToDictionary(string text)
        {
            // NAME='value' and NAME=value pairs are read, as ToConfig writes them, and a value cannot
            // contain a single quote. Other lines and comments are not kept. A repeated key makes
            // ToDictionary throw. For example, FOO='a b' gives FOO -> "a b".
            return Regex.Matches(text, @"(?<key>\w+)='?(?<value>[^'\r\n]*)'?")
                .Cast<Match>()
                .ToDictionary(m => m.Groups["key"].Value, m => m.Groups["value"].Value);
        }
        private string ToConfig()
        {
            // Pairs are written as NAME=value without quotes, one per line.
            return string.Join(Environment.NewLine, _original.Select(pair => string.Format("{0}={1}", pair.Key, pair.Value)));
        }
    }
}
