/*
 * Produces per-language key-to-text maps from embedded JSON resources. GetTranslations merges an
 * optional style file over the language file and returns the result as JSON;
 * GetTranslationDictionary parses that JSON once per language into Dict; GetTranslation looks a
 * key up there, falling back to English and then to the key itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Transport.Translation
{
    public class Translations
    {
        protected readonly IDictionary<string, IDictionary<string, string>> Dict =
            new Dictionary<string, IDictionary<string, string>>();

        public virtual string[] GetLanguages()
        {
            return new[] { "en", "de" };
        }

        public virtual string GetTranslations(string language, string style = null)
        {
            // Languages outside GetLanguages become "en" and any style other than "ezeep" is
            // dropped; for example ("de", "ezeep") loads translations-ezeep-de.json and then
            // translations-de.json.
            language = GetLanguages().Contains(language) ? language : "en";
            style = "ezeep".Equals(style) ? style : null;

            IDictionary<string, string> translations = new Dictionary<string, string>();
            try
            {
                if (!string.IsNullOrWhiteSpace(style))
                    translations = LoadJsonTranslation($"DalroTo.BriteLio.Transport.Translation.translations-{style}-{language}.json");
            }
            catch (System.Exception)
            {
                //Ignore not defined or json error in file
            }
            var baseTranslations = new Dictionary<string, string>();
            try
            {
                baseTranslations = LoadJsonTranslation($"DalroTo.BriteLio.Transport.Translation.translations-{language}.json");
                // A language file that is missing or empty falls back to the English file.
                if (baseTranslations == null || baseTranslations.Any() == false)
                    baseTranslations = LoadJsonTranslation("DalroTo.BriteLio.Transport.Translation.translations-en.json");

                // Style entries overwrite base entries with the same key, so a style file need
                // only hold the texts it changes.
                foreach (var styleTranslation in translations)
                    baseTranslations[styleTranslation.Key] = styleTranslation.Value;

            }
            catch (System.Exception)
            {
                //Ignore not defined or json error in file
            }
            return JsonConvert.SerializeObject(baseTranslations);
        }

        /// <summary>
        /// Returns null when no resource has this name, an empty map when its text is blank,
        /// otherwise the parsed JSON object; the finally closes the stream on every exit, including
        /// a parse exception.
        /// </summary>
        private Dictionary<string, string> LoadJsonTranslation(string filename)
        {
            System.IO.Stream resourceStream = null;
            try
            {
                resourceStream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(filename);
                if (resourceStream == null)
                    return null;

                using (var reader = new System.IO.StreamReader(resourceStream))
                {
                    string result = reader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(result))
                        return new Dictionary<string, string>();
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                }
            }
            finally
            {
                if (resourceStream != null)
                    resourceStream.Close();
            }
        }

        public virtual string GetTranslation(string language, TranslationKey key)
        {
            return GetTranslation(language, key.ToString());
        }

        public virtual string GetTranslation(string language, string stringkey)
        {
            // A null key gives an empty string; a null language becomes empty, which
            // GetTranslationDictionary then maps to English.
            if (stringkey == null)
                return string.Empty;

            if (language == null)
                language = string.Empty;

            // Lowercased, so "DE" finds the "de" entry; a key missing there is tried in English,
            // and if missing in both the key itself is returned.
            var langDic = GetTranslationDictionary(language.ToLower());

            string result;
            if (!langDic.TryGetValue(stringkey, out result))
            {
                //try default english
                if (!GetTranslationDictionary("en").TryGetValue(stringkey, out result))
                    return stringkey; //return the key, otherwise we don't have anything to display
            }

            return result ?? string.Empty;
        }

        /// <summary>
        /// Caches each language's parsed map in Dict on first use; entries are built without a
        /// style overlay and kept for the life of this instance.
        /// </summary>
        protected virtual IDictionary<string, string> GetTranslationDictionary(string language)
        {
            language = GetLanguages().Contains(language) ? language : "en";
            IDictionary<string, string> langDic;
            if (Dict.TryGetValue(language, out langDic))
            {
                return langDic;
            }

            langDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(GetTranslations(language, null));
            Dict[language] = langDic;

            return langDic;
        }

    }
}
