/*
 * Runs a deserialization delegate and turns any Json.NET JsonException into a RemoteApiException
 * carrying the request-failed message, translated into the configured language.
 */
using System;
using BriteLio.Transport.Translation;
using DalroTo.BriteLio.Powershell.Cmdlet.Remote;
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Powershell.Extensions
{

    public static class JsonExceptionFilter
    {
        public static T Filter<T>(Func<T> deserializeFunc)
        {
            try
            {
                // Exceptions other than JsonException pass through unchanged.
                return deserializeFunc();
            }
            catch (JsonException)
            {
                // The caught JsonException is not attached; null is passed as the second argument.
                throw new RemoteApiException(new Translations().GetTranslation(global::BriteLio.Powershell.Properties.Settings.Default.Language, TranslationKey.ERROR_REQUEST_FAILED), null);
            }
        }
    }
}
