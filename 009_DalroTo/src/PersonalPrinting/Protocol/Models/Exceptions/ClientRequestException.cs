/*
 * Exception for a failed client request. The overloads that take errortext keep it in ErrorText
 * and add a pointer to it to the message, while the other overloads leave ErrorText null.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Exceptions {
    [Serializable]
    public class ClientRequestException : PersonalPrnException {
        public string ErrorText { get; private set; }

        public ClientRequestException() { }
        public ClientRequestException(string message)
            : base(message) { }
        /// <summary>
        /// Example: message "Bad job." becomes "Bad job. For further description see ErrorText."
        /// </summary>
        public ClientRequestException(string message, string errortext)
            : base(message + " For further description see ErrorText.") {
            this.ErrorText = errortext;
        }
        public ClientRequestException(string message, Exception innerException)
            : base(message, innerException) { }
        public ClientRequestException(string message, string errortext, Exception innerException)
            : base(message + " For further description see ErrorText.", innerException) {
            this.ErrorText = errortext;
        }
    }
}
