/*
 * Tests the validation attributes and the translation table directly, without starting pwsh. The
 * language attribute takes only de or en, in any case. The protocol attribute needs an http or
 * https scheme. Translations fall back to English and return unknown keys unchanged, and every
 * validation key on the models must have an English text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models;
using BriteLio.Transport.Translation;
using Xunit;

namespace PowerShellModule.Tests
{
    /// <summary>
    /// The rules the local settings rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// "EN" passes, so case is ignored. The three-letter "deu" and the empty string are
        /// refused.
        /// </summary>
        [Theory]
        [InlineData("de", true)]
        [InlineData("EN", true)]
        [InlineData("deu", false)]
        [InlineData("fr", false)]
        [InlineData("", false)]
        public void LanguageTakesGermanOrEnglishOnly(string language, bool valid)
            => Assert.Equal(valid, new LanguageAttribute().IsValid(language));

        [Theory]
        [InlineData("http://127.0.0.1:8080", true)]
        [InlineData("https://hub", true)]
        [InlineData("ftp://hub", false)]
        [InlineData("127.0.0.1:8080", false)]
        public void HubAddressNeedsHttpOrHttps(string uri, bool valid)
            => Assert.Equal(valid, new ProtocolAttribute().IsValid(uri));

        [Fact]
        public void TranslationsFallBackToEnglishAndPassUnknownKeysThrough()
        {
            var translations = new Translations();

            Assert.Equal("The address is invalid.", translations.GetTranslation("en", TranslationKey.ERROR_URI_INVALID));
            // A German lookup gives the English text.
            Assert.Equal("The address is invalid.", translations.GetTranslation("de", "ERROR_URI_INVALID"));
            // An unknown language with free text returns that text as it is.
            Assert.Equal("The input was not valid.", translations.GetTranslation("xx", "The input was not valid."));
            Assert.Equal("NO_SUCH_KEY", translations.GetTranslation("en", "NO_SUCH_KEY"));
        }

        [Fact]
        public void EveryValidationKeyOfTheModelsHasAText()
        {
            var translations = new Translations();
            // Collects the ErrorMessage of every validation attribute on the properties of
            // concrete, non-generic types in both assemblies. Messages with "{" are format
            // strings, not keys, so they are skipped.
            var keys = typeof(ModelBase).Assembly.GetTypes().Concat(typeof(CountAttribute).Assembly.GetTypes())
                .Where(t => !t.IsAbstract && !t.ContainsGenericParameters)
                .SelectMany(t => t.GetProperties().SelectMany(p => p.GetCustomAttributes(typeof(ValidationAttribute), true)))
                .Select(a => ((ValidationAttribute)a).ErrorMessage)
                .Where(k => !string.IsNullOrEmpty(k) && !k.Contains("{"))
                .Distinct().ToList();

            Assert.NotEmpty(keys);
            // A key without a text comes back unchanged (as NO_SUCH_KEY did above), so equality
            // here marks a missing translation.
            Assert.All(keys, k => Assert.NotEqual(k, translations.GetTranslation("en", k)));
        }
    }
}
