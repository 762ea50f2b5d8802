/*
 * String helpers for splitting on string separators, comparing IP addresses, UTF-8 Base64,
 * matching any of several terms, and a line-by-line difference report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace DalroTo.BriteLio.Common.Extensions
{
    internal static class StringExtensions
    {
        public static IEnumerable<string> Split(this string value, string separator,
                                                StringSplitOptions options = StringSplitOptions.None)
        {
            // Wraps the single separator in an array so that the framework's string-array Split
            // overload is used.
            return value.Split(Enumerable.Repeat(separator, 1).ToArray(), options);
        }
        
        public static IEnumerable<string> Split(this string value, params string[] separator)
        {
            return value.Split(separator, StringSplitOptions.None);
        }

        public static bool IPEquals(this string ip1, string ip2)
        {
            IPAddress address1 = null;
            var resultIP1 = IPAddress.TryParse(ip1, out address1);

            IPAddress address2 = null;
            var resultIP2 = IPAddress.TryParse(ip2, out address2);

            // Compares parsed addresses, not text, so "::1" equals "0:0:0:0:0:0:0:1". If either
            // side fails to parse, the result is false.
            return resultIP1 && resultIP2 && address1.Equals(address2);
        }

        public static bool IsNullOrWhitespace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static string ToBase64(this string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string FromBase64(this string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        /// <summary>
        /// True when any term occurs in input, and false for an empty term list. A call with a
        /// single string binds to the instance string.Contains instead.
        /// </summary>
        public static bool Contains(this string input, params string[] search)
            => search.Any(input.Contains);

        public static string Diff(this string current, string expected)
        {
            // Splitting on LF and CR separately turns each CRLF into a line followed by an empty
            // entry, the same way for both texts.
            var lineOfExpected = expected.Split(new[] {'\n', '\r'}).ToList();
            var lineOfCurrent = current.Split(new[] {'\n', '\r'}).ToList();

            var builder = new StringBuilder();

            var count = Math.Max(lineOfExpected.Count, lineOfCurrent.Count);

            // Only differing lines are reported, each index right-aligned to three places, with no
            // separator between entries. For example, expected "a\nb" against current "a\nc" gives
            // "  1'b' -- 'c'". Identical texts give an empty string.
            for (var i = 0; i < count; i++)
            {
                if (i > lineOfExpected.Count - 1)
                {
                    builder.Append($"{i,3} no line expected");
                }
                else if (i > lineOfCurrent.Count - 1)
                {
                    builder.Append($"{i,3}    line expected");
                }
                else if (!lineOfExpected[i].Equals(lineOfCurrent[i]))
                {
                    builder.Append($"{i,3}'{lineOfExpected[i]}' -- '{lineOfCurrent[i]}'");
                }
            }

            return builder.ToString();
        }
    }
}
