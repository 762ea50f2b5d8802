/*
 * Adds string helpers for splitting, IP comparison, Base64, hex decoding, substring searching,
 * lenient int parsing, line-by-line diffs and bulk replacement. They build on the standard library
 * string, Convert, Encoding and IPAddress calls. The logging handler is used only by ToIntOrZero,
 * and only when a caller passes one.
 */
using System;
using System.Collections.Generic;
using BriteLio.Common;
using System.Net;
using System.Linq;
using System.Text;
using BriteLio.Common.Logging;

namespace BriteLio.Common.Extensions
{
    public static class StringExtensions
    {
        public static IEnumerable<string> Split(this string value, string separator, StringSplitOptions options = StringSplitOptions.None) {
            // The single separator is wrapped in an array to call the string.Split(string[],
            // options) overload.
            return value.Split(Enumerable.Repeat(separator, 1).ToArray(), options);
        }

        /// <summary>
        /// Empty entries are kept, so "a,,b" split on "," gives "a", "", "b".
        /// </summary>
        public static IEnumerable<string> Split(this string value, params string[] separator) {
            return value.Split(separator, StringSplitOptions.None);
        }

        /// <summary>
        /// False when either text fails to parse. Parsed addresses are compared, so "::1" equals
        /// "0:0:0:0:0:0:0:1".
        /// </summary>
        public static bool IPEquals(this string ip1, string ip2) 
            => IPAddress.TryParse(ip1, out var addr1) && IPAddress.TryParse(ip2, out var addr2) && addr1.Equals(addr2);
    
        public static bool IsNullOrWhitespace(this string value)
            => string.IsNullOrWhiteSpace(value);

        public static string ToBase64(this string text)
            => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        public static string FromBase64(this string base64)
            => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        /// <summary>
        /// "48690a" gives the bytes 0x48, 0x69, 0x0A; an odd last digit is ignored.
        /// </summary>
        public static byte[] FromHexToBytes(this string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        /// <summary>
        /// True when any search term occurs in input; an empty search list gives false.
        /// </summary>
        public static bool Contains(this string input, params string[] search)
            => search.Any(input.Contains);

        /// <summary>
        /// On a parse failure TryParse leaves i at 0, so the caller gets zero; a warning is written
        /// only when a log is given.
        /// </summary>
        public static int ToIntOrZero(this string value, ILogHandler log = null) 
        {
            if (!int.TryParse(value, out int i))
                if (log != null) log.Warning("Could not parse int from '{value}'");
            return i;
        }

        public static string Diff(this string current, string expected)
        {
            // Splitting on both '\n' and '\r' turns "\r\n" into an extra empty entry, so "a\r\nb"
            // yields "a", "", "b" and line numbers count those blanks.
            var items = expected.Split('\n', '\r').ToList();
            var currents = current.Split('\n', '\r').ToList();
            var res = new StringBuilder();

            // Runs to the longer of the two lists, so surplus lines on either side are reported.
            // Entries are appended with no separator, and equal texts give an empty string.
            for (int i = 0; i < Math.Max(items.Count, currents.Count); i++)
            {
                if (i > items.Count - 1) {
                    res.Append($"{i, 3} no line expected");
                    continue;
                }
                if (i > currents.Count - 1) {
                    res.Append($"{i, 3}    line expected");
                    continue;
                }
                if (!items[i].Equals(currents[i])) {
                    res.Append($"{i, 3}'{items[i]}' -- '{currents[i]}'"); 
                }
            }

            return res.ToString();
        }
        /// <summary>
        /// replaces all items from the list with the replacement
        /// </summary>
        /// <param name="list"></param>
        /// <param name="replacement"></param>
        /// <example>
        ///   txt.Replace(new[] { "World", "txt" }, "there"); 
        ///   "Hello, World! This is text." becomes "Hello, there! This is there."
        /// </example>
        /// <returns></returns>
        public static string Replace(this string txt, IEnumerable<string> list, string replacement) 
            => list.Aggregate(txt, (current, item) => current.Replace(item, replacement));

    }
}
