/*
 * Builds per-language translation tables from JSON resources embedded in the assembly, laying an
 * optional theme-specific file over the base file, and serves single lookups from a cache.
 * GetTranslations returns the merged table as a JSON string. GetTranslationDictionary turns that
 * string back into a dictionary and caches non-empty results in Dict by language. The
 * GetTranslation overloads look keys up in those cached tables. Unsupported language codes fall
 * back to "en".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriteLio.Common;
using Newtonsoft.Json;

namespace BriteLio.Transport.Translation
{
    public class Translations
    {
        /// <summary>
        /// Receives the merged dictionary after theme overrides are applied and before the error
        /// alias is added, so it can change entries in place.
        /// </summary>
        public Action<Dictionary<string, string>> TranslationFilter { get; set; }

        public virtual string GetTranslations(string language)
        {
            language = Languages.Contains(language) ? language : "en";
            // Only the Ezeep and Fennovio themes select an override file; any other theme gives
            // null, and no override file is loaded.
            var theme = Global.THEME == Theme.Ezeep ? "ezeep" : Global.THEME == Theme.Fennovio ? "fennovio" : null;

            var customTransDict = new Dictionary<string, string>();
            // If loading the theme file fails, customTransDict stays empty and the base
            // translations are still returned.
            try
            {
                if (!string.IsNullOrWhiteSpace(theme))
                {
                    customTransDict =
                        LoadJsonTranslation(
                            "BriteLio.Transport.Translation.translations-" + theme + "-" + language + ".json");
                }
            }
            catch (Exception)
            {
                // ignored
            }

            var transDict = new Dictionary<string, string>();
            try
            {
                transDict = LoadJsonTranslation("translations-" + language + ".json");
                // Any exception thrown here is swallowed by the handler below, so transDict stays
                // null and the method serializes null.
                if (transDict == null)
                {
                    throw new Exception("No translation-file or resource found with that name: translations-{language}.json.");
                }
                if (!transDict.Any())
                {
                    transDict = LoadJsonTranslation("translations-en.json");
                }

                // Theme entries replace base entries that share a key and add keys the base file
                // lacks.
                foreach (var kvp in customTransDict)
                {
                    transDict[kvp.Key] = kvp.Value;
                }

                TranslationFilter?.Invoke(transDict);

                // Throws KeyNotFoundException if ERROR_VALUE_CONVERSION is absent; the handler
                // then returns the dictionary as built up to this point.
                transDict["The input was not valid."] = transDict["ERROR_VALUE_CONVERSION"];
            }
            catch (Exception)
            {
                // ignored
            }
            
            return JsonConvert.SerializeObject(transDict);
        }

        /// <summary>
        /// Finds the resource by matching the end of its manifest name; when several names match,
        /// the last one in manifest order is used. Returns an empty dictionary when nothing matches
        /// or the content is blank.
        /// </summary>
        private Dictionary<string, string> LoadJsonTranslation(string filename)
        {
            Stream jsonFile = null;
            try
            {
                var assembly = GetType().Assembly;
                var resourceNames = assembly.GetManifestResourceNames();
                var resourceName = "";
                foreach (var rn in resourceNames)
                {
                    if (rn.EndsWith(filename))
                    {
                        resourceName = rn;
                    }
                }
                jsonFile = resourceName == "" ? null : assembly.GetManifestResourceStream(resourceName);

                if (jsonFile == null)
                {
                    return new Dictionary<string, string>();
                }

                using (var reader = new StreamReader(jsonFile))
                {
                    var json = reader.ReadToEnd();
                    return string.IsNullOrWhiteSpace(json)
                               ? new Dictionary<string, string>()
                               : JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
            finally
            {
                // Closes the stream even when reading or deserializing throws.
                jsonFile?.Close();
            }
        }


        /// <summary>
        /// A result equal to the key means the key was missing in that language, so the lookup is
        /// repeated in English.
        /// </summary>
        public virtual string GetTranslation(string language, TranslationKey key)
        {
            var result = GetTranslation(language, key.ToString());
            if (!result.Equals(key.ToString()))
            {
                return result;
            }
            return GetTranslation("en", key.ToString());
        }

        /// <summary>
        /// Returns empty for a blank key, and the key itself for a blank language or a missing
        /// entry. Returns null when the language's table is empty.
        /// </summary>
        public virtual string GetTranslation(string language, string stringkey)
        {
            if (string.IsNullOrWhiteSpace(stringkey))
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(language))
            {
                return stringkey;
            }

            // Lowercased so that "DE" finds the "de" table.
            var dict = GetTranslationDictionary(language.ToLower());

            if (dict == null || !dict.Any())
            {
                return null;
            }

            if (!dict.TryGetValue(stringkey, out string result))
            {
                return stringkey;
            }

            return result;
        }

        public string[] Languages { get; } = { "en", "de" };

        /// <summary>
        /// Cache from language code to translation table, filled on demand by
        /// GetTranslationDictionary.
        /// </summary>
        protected readonly IDictionary<string, IDictionary<string, string>> Dict =
            new Dictionary<string, IDictionary<string, string>>();

        protected virtual IDictionary<string, string> GetTranslationDictionary(string language)
        {
            if (!Languages.Contains(language))
            {
                language = "en";
            }

            if (Dict.TryGetValue(language, out IDictionary<string, string> item))
            {
                return item;
            }

            // Goes through GetTranslations' JSON output, so any override of that method also
            // shapes the cached table.
            item = JsonConvert.DeserializeObject<Dictionary<string, string>>(GetTranslations(language));
            // Null or empty tables are not cached, so the next call rebuilds them.
            if (item != null && item.Count > 0)
            {
                Dict[language] = item;
            }

            return item;
        }
    }
}
