/*
 * Maps FollowMeConfig.IsActive to an ENABLED line in a config text, opening a line-based
 * RxTextEditor session over a store for the config object on each call. Load sets IsActive only
 * when an ENABLED line exists, and sets it to true only for exactly "true"; Save rewrites existing
 * ENABLED values or appends a new line.
 */
using System;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

namespace DalroTo.BriteLio.Config.File.Editor
{
    public class MibeZaPPSvcDefaultsEditor : ITPHubPPSvcDefaultsEditor, IEditor<FollowMeConfig>
    {
        private const string templateMissing = "{0}\n{1}={2}\t# Added by BriteLio\n";
        private const string templateRxLine = "^\\s*{0}\\s*=\\s*(?<{0}>.*?)\\s*($|#)";
        /// <summary>
        /// (?nm) lets ^ and $ match at every line and makes only named groups capture, so the
        /// editor sees just the property groups.
        /// </summary>
        private const string templateRx = "(?nm){0}";
        private const string truestr = "true";
        private const string falsestr = "false";

        static ObjStore<FollowMeConfig>.Definition propdefs = new ObjStore<FollowMeConfig>.Definition
        {
            {"ENABLED", c=> c.IsActive?"true":"false", (c,v) => { c.IsActive = "true".Equals(v); }}
        };
        static RxTextEditor.LineBasedDefinition rxdefs = new RxTextEditor.LineBasedDefinition(propdefs, templateRx, templateRxLine, templateMissing);

        protected RxTextEditor Open(FollowMeConfig data)
        {
            if (data == null)
                throw new ArgumentException(string.Format("Expected {0}", typeof(FollowMeConfig).Name), "data");
            var store = propdefs.MakeStore(data);
            return rxdefs.MakeSession(store);
        }

        public FollowMeConfig Load(string text, FollowMeConfig data)
        {
            Open(data).Load(text);
            return data;
        }

        public string Save(string text, FollowMeConfig data)
        {
            return Open(data).Save(text);
        }
    }
}
