using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Transport.Translation
{
    /// <summary>
    /// Serves interface text as JSON per language and caches parsed dictionaries per language code
    /// in Dict.
    /// </summary>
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
            // java script device don't support XMLHttpRequest to request the whole resource folder structure
            // so instat of providing a method like GetLanguages() which delivered all available languages
            // and requesting localized files for each language externaly we request an enriched dictionary
            // all translations in a single http response

            // Do not accept arbitrary language codes (directory traversal attack)
            language = GetLanguages().Contains(language) ? language : "en";
            // Only the "ezeep" style is accepted; any other value disables style overrides.
            style = "ezeep".Equals(style) ? style : null;

            var styleTranslations = new Dictionary<string, string>();
            try
            {
                // Style entries are loaded first so they can overwrite matching default keys
                // below.
                if (!string.IsNullOrWhiteSpace(style))
                {
                    styleTranslations = LoadJsonTranslation($"DalroTo.BriteLio.Transport.Translation.translations-{style}-{language}.json");
                }
            }
            catch (Exception)
            {
                // no translation ressource found -> ignore
            }

            // load complete default translations
            var translations = new Dictionary<string, string>();
            try
            {
                // LoadJsonTranslation returns null for a missing resource, which also falls back
                // to the English file.
                translations = LoadJsonTranslation($"DalroTo.BriteLio.Transport.Translation.translations-{language}.json");
                // An empty resource yields an empty dictionary, which falls back to the English
                // file.
                if (translations == null || !translations.Any())
                {
                    // tranlations not found -> use english text (default)
                    translations = LoadJsonTranslation($"DalroTo.BriteLio.Transport.Translation.translations-en.json");
                }

                // override texts
                foreach (var item in styleTranslations)
                {
                    // Indexer assignment replaces an existing key or adds a new one, so a style
                    // file may also add keys.
                    translations[item.Key] = item.Value;
                }
            }
            catch (Exception)
            {
                // no translation ressource found -> ignore
            }

            // On any load failure this serializes an empty object, never null.
            return JsonConvert.SerializeObject(translations);
        }

        /// <summary>
        /// Returns null when the resource is absent and an empty dictionary when its content is
        /// blank.
        /// </summary>
        private Dictionary<string, string> LoadJsonTranslation(string filename)
        {
            Stream stream = null;
            try
            {
                stream = GetType().Assembly.GetManifestResourceStream(filename);
                if (stream == null)
                    return null; // no translation found : could be error -> do nothing

                using (var strm = new StreamReader(stream))
                {
                    var jsonstring = strm.ReadToEnd();

                    // html-endpoint f√ºr web gui expects string...
                    if (string.IsNullOrWhiteSpace(jsonstring))
                        return new Dictionary<string, string>(); // just return an empty dictionary -> avoid null pointer exceptions.

                    // but JS-Ajax-Controller 
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonstring);
                }
            }
            finally
            {
                // Closing here also covers the early null return; closing twice after the reader's
                // dispose has no effect.
                stream?.Close();
            }
        }

        public virtual string GetTranslation(string language, TranslationKey key)
        {
            return GetTranslation(language, key.ToString());
        }

        /// <summary>
        /// Lookup order is the requested language, then English, then the key itself as the
        /// displayed text.
        /// </summary>
        public virtual string GetTranslation(string language, string stringkey)
        {
            if (stringkey == null) return string.Empty;
            // A null language becomes an empty code, which GetTranslationDictionary maps to "en".
            if (language == null) language = string.Empty;

            if (!GetTranslationDictionary(language.ToLower()).TryGetValue(stringkey, out var value) &&
                !GetTranslationDictionary("en").TryGetValue(stringkey, out value))
            {
                return stringkey;
            }

            // A key present with a null value yields an empty string rather than the key.
            return value ?? string.Empty;
        }

        /// <summary>
        /// Unknown codes are mapped to "en" before the cache lookup, so the cache holds at most the
        /// languages listed.
        /// </summary>
        protected virtual IDictionary<string, string> GetTranslationDictionary(string language)
        {
            // Do not accept arbitrary language codes (directory traversal attack)
            language = GetLanguages().Contains(language) ? language : "en";

            if (Dict.TryGetValue(language, out var dictionary))
            {
                return dictionary;
            }
            else
            {
                dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(GetTranslations(language));
                // The first request for a language fills the cache; later calls reuse it without
                // reloading resources.
                Dict[language] = dictionary;
                return dictionary;
            }
        }
    }
}
