/*
 * String-to-number helpers that return a caller-given default instead of throwing. The overload is
 * picked by the type of the default.
 */
using System;

namespace DalroTo.LorriVel.Discovery.Extensions
{
    static public class NumExtensions
    {
        /// <summary>
        /// Any exception from Parse counts as failure: null text, bad format or overflow. For
        /// example, "3000000000" returns defaultValue.
        /// </summary>
        public static int TryParseOrDefault(this string value, int defaultValue)
        {
            try
            {
                return int.Parse(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// A byte default needs a cast to reach this overload, since a literal 0 picks the int one.
        /// "300" overflows and returns the default.
        /// </summary>
        public static byte TryParseOrDefault(this string value, byte defaultValue)
        {
            try
            {
                return byte.Parse(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static short TryParseOrDefault(this string value, short defaultValue)
        {
            try
            {
                return short.Parse(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Negative text such as "-1" overflows uint and yields the default.
        /// </summary>
        public static uint TryParseOrDefault(this string value, uint defaultValue)
        {
            try
            {
                return uint.Parse(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static long TryParseOrDefault(this string value, long defaultValue)
        {
            try
            {
                return long.Parse(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
