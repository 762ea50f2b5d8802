/*
 * Edits configuration text through a regex whose named groups each capture one key's value,
 * reading those values into a key-value store and writing them back. Load copies every successful
 * named capture into the store. Save rebuilds each match, swaps each captured value for the
 * store's value, and keeps all other text. It then passes each stored name not found in the text
 * to a missing-entry callback. Definition and LineBasedDefinition build that regex and callback
 * and create editor sessions over a store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BriteLio.Config.File.Editor
{
    public class RxTextEditor
    {
        private readonly IKeyValueStore store;
        private readonly Regex rx;
        private readonly MissingEntryCall missingEntryCall;


        /// <summary>
        /// The default callback used when none is given, so Save leaves the text unchanged for keys
        /// absent from it.
        /// </summary>
        public static void IgnoreMissingEntryCall(ref string text, string name, string value)
        {
            //nop
        }

        public RxTextEditor(IKeyValueStore store, Regex rx, MissingEntryCall? missingEntryCall = null)
        {
            this.store = store;
            this.rx = rx;
            this.missingEntryCall = missingEntryCall ?? IgnoreMissingEntryCall;
        }

        public virtual void Load(string input)
        {
            foreach (var m in rx.Matches(input).Cast<Match>())
            {
                // Group 0 is the whole match, so the loop starts at 1. In an alternation of keys,
                // only one named group succeeds per match.
                for(int n = 1; n < m.Groups.Count; n++)
                {
                    var g = m.Groups[n];
                    if (m.Groups[n].Success)
                    {
                        // store value
                        var name = rx.GroupNameFromNumber(n);
                        store.SetValue(name, g.Value);
                    } 
                }
            }
        }

        public virtual string Save(string input)
        {

            // Starts with every stored name. Each name found in the text is removed, and whatever
            // remains is handled as missing.
            var toAppend = new List<string>(store.GetValueNames());

            var result = rx.Replace(input, m => {

                StringBuilder sb = new StringBuilder();
                // p marks how far the match text has been copied, starting at the match start.
                var p = m.Index;
                for (int n = 1; n < m.Groups.Count; n++)
                {
                    var g = m.Groups[n];
                    if (g.Success)
                    {
                        var name = rx.GroupNameFromNumber(n);

                        //output existing input up until match
                        sb.Append(input.Substring(p, g.Index - p));

                        // lookup store and replace
                        string value = null;
                        if(g.Success && store.GetValue(name, out value))
                        {
                            sb.Append(value);
                            // If a key occurs twice, both occurrences are replaced, and the second
                            // Remove does nothing.
                            toAppend.Remove(name);
                        } else
                        {
                            // Keeps the original capture when the store has no value for the name.
                            sb.Append(g.Value);
                            // missing value for capture 
                        }

                        // move pointer to end of the match
                        p = g.Index + g.Length;
                        
                    }

                }
                // output left overs
                sb.Append(input.Substring(p, m.Index + m.Length - p));

                return sb.ToString();
            });

            // missing from input
            foreach(var name in toAppend)
            {
                string value;
                // Only names the store can actually supply are appended.
                if(store.GetValue(name, out value))
                {
                    missingEntryCall(ref result, name, value);
                }
            }

            return result;

        }

        public delegate void MissingEntryCall(ref string text, string name, string value);

        /// <summary>
        /// Builds the regex from a list of key names instead of taking a ready-made one.
        /// </summary>
        public class LineBasedDefinition : Definition
        {
            private readonly string[] props;
            private readonly string templateRx;
            private readonly string templateRxProp;

            public LineBasedDefinition(IEnumerable<string> props, string templateRx, string templateRxProp, string templateMissingLine)
                : base(templateMissingLine, null)
            {

                this.props = props.ToArray();
                this.templateRx = templateRx;
                this.templateRxProp = templateRxProp;
            }

            protected override Regex GetRx()
            {
                // Builds the regex on first use and caches it in the base field, so the base GetRx
                // returns it.
                rx = rx ?? MakeRx();
                return base.GetRx();
            }
            
            protected virtual Regex MakeRx()
            {
                StringBuilder sb1 = new StringBuilder();
                // Key names are inserted into the pattern unescaped and used as group names, so
                // they must be valid in both places. For ["ENABLED"], the result is
                // "(?nm)(^\s*ENABLED\s*=…(?<ENABLED>.*?)…)".
                foreach (var p in props)
                {
                    if (sb1.Length != 0)
                        sb1.Append("|");

                    sb1.Append("(");
                    sb1.AppendFormat(templateRxProp, p);
                    sb1.Append(")");
                }

                return new Regex(string.Format(templateRx, sb1), RegexOptions.Compiled);
            }
        }

        public class Definition
        {
            protected Regex? rx;
            protected string templateMissingLine;

            public Definition(string templateMissingLine, Regex? rx)
            {
                this.templateMissingLine = templateMissingLine;
                this.rx = rx;
            }

            public virtual RxTextEditor MakeSession(IKeyValueStore store)
            {
                return new RxTextEditor(store, GetRx(), AddMissingEntryCall);
            }

            protected virtual Regex GetRx()
            {
                 // Returns the regex given to the constructor, or the one cached by a subclass.
                 return rx!;
            }

            protected virtual void AddMissingEntryCall(ref string text, string name, string value)
            {
                // Arguments are 0 for the current text, 1 for the key name and 2 for the value.
                // The template therefore decides where the new entry goes relative to the existing
                // text.
                text = string.Format(templateMissingLine, text, name, value);
            }
        }
    }
}
