/*
 * Maps the ENABLED key of a line-based key=value text onto a FollowMeConfig's IsActive flag. Load
 * and Save each wrap the given config in a new store built from the static property definitions.
 * They then open a regex session from the shared line-based definition and run it over the text.
 */
using System;
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.File.Editor
{
    public class MibeZaPPSvcDefaultsEditor : ITPHubPPSvcDefaultsEditor, IEditor<FollowMeConfig>
    {
        /// <summary>
        /// Example: a missing ENABLED key becomes a new line "ENABLED=true\t# Added by BriteLio".
        /// </summary>
        private const string templateMissing = "{0}\n{1}={2}\t# Added by BriteLio\n";
        /// <summary>
        /// {0} is filled with the key name. The named group lazily captures the value, trimmed of
        /// surrounding whitespace, up to the end of the line or a '#' comment; for example, "
        /// ENABLED = true # x" captures "true".
        /// </summary>
        private const string templateRxLine = "^\\s*{0}\\s*=\\s*(?<{0}>.*?)\\s*($|#)";
        /// <summary>
        /// Option n keeps the unnamed wrapper groups from capturing, so that only named groups are
        /// numbered. Option m lets ^ and $ match at each line.
        /// </summary>
        private const string templateRx = "(?nm){0}";

        private const string truestr = "true";
        private const string falsestr = "false";

        protected RxTextEditor Open(FollowMeConfig data)
        {
            if (data is null)
                throw new ArgumentException("Expected FollowMeConfig", nameof(data));

            IKeyValueStore store = propdefs.MakeStore(data);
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

        private static ObjStore<FollowMeConfig>.Definition propdefs = new ObjStore<FollowMeConfig>.Definition(null)
        {
            { "ENABLED", 
                (FollowMeConfig c) => c.IsActive ? truestr: falsestr,
                (FollowMeConfig c, string v) => c.IsActive = truestr.Equals(v)
            },
        };

        /// <summary>
        /// This depends on propdefs being declared earlier, because static field initializers run
        /// in textual order.
        /// </summary>
        private static RxTextEditor.LineBasedDefinition rxdefs = new RxTextEditor.LineBasedDefinition(propdefs, templateRx, templateRxLine, templateMissing); 
    }
}
