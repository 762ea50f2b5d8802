/*
 * One job in a job list. Its id is kept as a string, while Id accepts any numeric or string value.
 * Id reads back as a long when the text parses as one, and as the raw string otherwise.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Structures {
    public class Job {
        internal String _Id { get; set; }

        public Object Id {
            get {
                Int64 i64;
                if (Int64.TryParse(_Id, out i64)) return i64;
                else return _Id;
            }
            set {
                // Every numeric type goes through Convert.ToString with the current culture. As a
                // result 42u reads back as long 42, while 7.5 reads back as its string. Null
                // throws from GetType, and other types throw InvalidCastException.
                switch (Type.GetTypeCode(value.GetType())) {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        _Id = Convert.ToString(value);
                        break;
                    case TypeCode.String:
                        _Id = (String)value;
                        break;
                    default:
                        throw new InvalidCastException("JobId must be long or string");
                }
            }
        }
        public DateTime CreationDate { get; set; }
        public String DisplayName { get; set; }
        public String DriverDisplayName { get; set; }
        public Int32 FileAttributes { get; set; }
        public String Filename { get; set; }
        public Int64 FileSize { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
