/*
 * Helpers for the protocol models. GetDescription reads the DescriptionAttribute text of an enum
 * value or a reflected member. The Unix pair converts between seconds since 1970-01-01 UTC and
 * DateTime. ReadToEnd reads a whole stream as text, and disposing the StreamReader also closes
 * that stream.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol {

    public static class LibUtils {
        private const string CALLING_TYPE = "DalroTo.LibPersonalPrinting.LibUtils";

        public static string GetDescription(this object objType) {
            MemberInfo m = null;

            if (objType.GetType().IsEnum) {
                m = objType.GetType().GetField(objType.ToString());
            }
            else if (objType is MemberInfo) {
                m = objType as MemberInfo;
            }

            // Any object that is neither an enum value nor a MemberInfo gives null.
            if (m == null) return null;

            DescriptionAttribute[] d = (DescriptionAttribute[])m.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first attribute is used; without one, the object's own ToString text is
            // returned.
            if (d != null && d.Length > 0) return d[0].Description;
            else return objType.ToString();
        }

        public static String ReadToEnd(this Stream stream, Encoding encoding) {
            using (var reader = new StreamReader(stream, encoding)) {
                return reader.ReadToEnd();
            }
        }

        public static DateTime FromUnixToDateTime(Int64 unixTime) {
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return origin.AddSeconds(unixTime);
        }

        public static Int64 FromDateTimeToUnix(DateTime dateTime) {
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Convert.ToInt64 rounds fractional seconds to the nearest whole second. Local or
            // Unspecified values are subtracted as if they were UTC, so one day after the origin
            // gives 86400.
            return Convert.ToInt64((dateTime - origin).TotalSeconds);
        }
    }
}
