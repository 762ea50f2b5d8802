/*
 * Keeps an IKeyValueStore and a text in step through one regex whose named groups are value names.
 * Load copies every successful group of every match into the store. Save rewrites each matched
 * group with the store's value, leaves all other text untouched, then lets a callback add names
 * that no match covered. Definition and LineBasedDefinition hold the regex and the line template,
 * and MakeSession creates one editor per store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DalroTo.BriteLio.Config.File.Editor
{
    public class RxTextEditor
    {
        private readonly IKeyValueStore store;
        private readonly Regex rx;
        private readonly MissingEntryCall missingEntryCall;

        /// <summary>
        /// Default callback: names with no matching text are not added.
        /// </summary>
        public static void IgnoreMissingEntryCall(ref string text, string name, string value)
        {
        }

        public RxTextEditor(IKeyValueStore store, Regex rx, MissingEntryCall missingEntryCall = null)
        {
            this.store = store;
            this.rx = rx;
            this.missingEntryCall = missingEntryCall ?? IgnoreMissingEntryCall;
        }

        public virtual void Load(string input)
        {
            // Group 0 is the whole match and is skipped; when a name matches several times, the
            // last value set wins.
            foreach (Match m in rx.Matches(input))
            {
                for (var i = 1; i < m.Groups.Count; i++)
                {
                    var group = m.Groups[i];
                    if (m.Groups[i].Success)
                    {
                        var name = rx.GroupNameFromNumber(i);
                        store.SetValue(name, group.Value);
                    }
                }
            }
        }

        public virtual string Save(string input)
        {
            List<string> names = new List<string>(store.GetValueNames()); // Remaining names to be added
            // Each match is rebuilt from its parts: text between groups is copied, and each
            // successful group is swapped for the stored value or kept if the store returns false.
            // Successful groups must follow in text order without overlapping. With ENABLED=true,
            // "  ENABLED = false # x" becomes "  ENABLED = true # x".
            string ret = rx.Replace(input, m =>
            {
                StringBuilder repl = new StringBuilder();
                int copyIndex = m.Index;
                for (var i = 1; i < m.Groups.Count; i++)
                {
                    var group = m.Groups[i];
                    if (group.Success)
                    {
                        var name = rx.GroupNameFromNumber(i);
                        repl.Append(input.Substring(copyIndex, group.Index - copyIndex));
                        string repltext;
                        if (group.Success &&
                            store.GetValue(name, out repltext))
                        {
                            repl.Append(repltext);
                            // A name is removed the first time it is written, so repeated entries
                            // are all rewritten but never appended.
                            names.Remove(name);
                        }
                        else
                        {
                            repl.Append(group.Value);
                        }
                        copyIndex = group.Index + group.Length;
                    }
                }
                repl.Append(input.Substring(copyIndex, m.Index + m.Length - copyIndex));
                return repl.ToString();
            });
            // Names that no match wrote go to the callback only if the store has a value for them.
            foreach (var name in names)
            {
                string value;
                if (store.GetValue(name, out value))
                {
                    missingEntryCall(ref ret, name, value);
                }
            }
            return ret;
        }

        public class LineBasedDefinition : Definition
        {
            private string[] props;
            private string templateRx;
            private string templateRxProp;

            public LineBasedDefinition(IEnumerable<string> props, string templateRx, string templateRxProp, string templateMissingLine)
                : base(templateMissingLine, null)
            {
                this.props = props.ToArray();
                this.templateRx = templateRx;
                this.templateRxProp = templateRxProp;
            }
            /// <summary>
            /// The regex is built on first use and cached in the inherited rx field.
            /// </summary>
            protected override Regex GetRx()
            {
                rx = rx ?? MakeRx();
                return base.GetRx();
            }

            /// <summary>
            /// Wraps each property's pattern in parentheses, joins them with '|' and places the
            /// result into templateRx.
            /// </summary>
            protected virtual Regex MakeRx()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var prop in props)
                {
                    if (sb.Length != 0)
                        sb.Append("|");
                    sb.Append("(");
                    sb.AppendFormat(templateRxProp, prop);
                    sb.Append(")");
                }
                return new Regex(string.Format(templateRx, sb), RegexOptions.Compiled);
            }
        }

        /// <summary>
        /// Receives the text by reference so it can extend or replace the result of Save.
        /// </summary>
        public delegate void MissingEntryCall(ref string text, string name, string value);

        public class Definition
        {
            protected Regex rx;
            protected string templateMissingLine;

            public Definition(string templateMissingLine, Regex rx)
            {
                this.templateMissingLine = templateMissingLine;
                this.rx = rx;
            }

            public virtual RxTextEditor MakeSession(IKeyValueStore store)
            {
                return new RxTextEditor(store, GetRx(), AddMissingEntryCall);
            }
            protected virtual Regex GetRx() { return rx; }
            /// <summary>
            /// Formats the template with the current text, the name and the value as arguments 0, 1
            /// and 2.
            /// </summary>
            protected virtual void AddMissingEntryCall(ref string text, string name, string value)
            {
                text = string.Format(templateMissingLine, text, name, value);
            }
        }
    }
}
