/*
 * Base exception of the printing protocol types; the other exceptions here derive from it, and
 * some add their own fields.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Exceptions {
    [Serializable]
    public class PersonalPrnException : Exception {
        public PersonalPrnException() { }
        public PersonalPrnException(string message)
            : base(message) { }
        public PersonalPrnException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
