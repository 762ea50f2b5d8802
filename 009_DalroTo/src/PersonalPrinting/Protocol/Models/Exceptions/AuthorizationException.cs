/*
 * Exception for authorization failures; it derives from PersonalPrnException, so it can be caught
 * together with the other protocol exceptions.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Exceptions {
    [Serializable]
    public class AuthorizationException : PersonalPrnException {
        public AuthorizationException() { }
        public AuthorizationException(string message)
            : base(message) { }
        public AuthorizationException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
