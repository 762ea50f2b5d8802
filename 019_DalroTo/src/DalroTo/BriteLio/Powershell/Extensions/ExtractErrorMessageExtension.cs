/*
 * Turns a FlurlHttpException into a list of error lines. ExtractErrorMessage flattens the
 * exception's Data with ExtractErrorDetail and GetDetailMessage. When nothing usable remains, it
 * falls back to the exception message or the HTTP status. Verbose mode adds the status and the
 * exception texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriteLio.Common.Extensions;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalroTo.BriteLio.Powershell.Extensions
{
    public static class ExtractErrorMessageExtension
    {
        public static IEnumerable<string> ExtractErrorMessage(this FlurlHttpException httpException, bool verbose)
        {
            try
            {
                // Data is used only when it really is a Dictionary<string, object>. Any other type
                // gives null, and Message becomes the single candidate.
                var parsedDictionary = httpException.Data as Dictionary<string, object>;
                var defaultResult = httpException.Message;

                // Lines of 255 characters or more are dropped, which can leave the list empty.
                var errors =
                    (parsedDictionary?.ExtractErrorDetail() ?? Enumerable.Repeat(defaultResult, 1))
                    .Unique(errorMessage => errorMessage)
                    .Where(errorMessage => errorMessage.Length < 255)
                    .ToList();

                if (!errors.Any())
                {
                    return new[]
                    {
                        $"{httpException.Call?.Response?.StatusCode} {httpException.Call?.Response?.StatusCode}",
                        httpException.Call?.Exception?.ToString().Substring(0,20),
                        httpException.Call?.Exception?.InnerException?.ToString().Substring(0, 20)
                    };
                }
                // augment the message with stats that will appear in verbose and in the json output
                if (verbose)
                {
                    // errors has at least one entry here, because the empty case returned above.
                    errors[0] = $"{httpException.Call?.Response?.StatusCode} {httpException.Call?.Response?.StatusCode} - {errors[0]}";
                    errors.Add(httpException.Call?.Exception?.ToString());
                    errors.Add(httpException.Call?.Exception?.InnerException?.ToString());
                }
                return errors;
            }
            catch (JsonReaderException)
            {
                var statusCode = httpException.Call?.Response?.StatusCode;
                return new[] {$"{statusCode}", $"{statusCode}"};
            }
        }

        // take the politician's approach to deal with whatever corrupt type of output you happen to get
        // workaround https://github.com/tmenier/Flurl/issues/119 where HttpDetails string are incorrectly parsed
        public static IEnumerable<string> ExtractErrorDetail(this Dictionary<string, object> response)
        {
            // Each entry yields one line. A JArray is joined by GetDetailMessage, a null value
            // falls back to the key, and any other value uses ToString. For example, {"title":
            // "Bad", "id": null} gives "Bad" and "id".
            return response.Select(r =>
                r.Value is JArray 
                    ? GetDetailMessage(r) 
                    : r.Value == null 
                        ? r.Key == null 
                            ? ""
                            : r.Key
                        : r.Value.ToString());
        }
        public static string GetDetailMessage(this KeyValuePair<string,object> pair)
        {
            // Tokens are appended with no separator, so ["a","b"] becomes "ab".
            if (pair.Value is JArray array)
            {
                var errorMessageBuilder = new System.Text.StringBuilder();
                foreach (var token in array)
                {
                    errorMessageBuilder.Append(token);
                }
                return errorMessageBuilder.ToString();
            }
            return pair.Value.ToString();
        }

    }
}
