/*
 * Exception for protocol-level failures; it offers only the plain message and inner-exception
 * constructors over PersonalPrnException.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Exceptions {
    [Serializable]
    public class PrnProtocolException : PersonalPrnException {
        public PrnProtocolException() { }
        public PrnProtocolException(string message)
            : base(message) { }
        public PrnProtocolException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
