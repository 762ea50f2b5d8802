/*
 * Exception that carries an operating-system error reported by the server, keeping OSErrorCode and
 * OSErrorText beside the message. The detailed overloads append a pointer to OSErrorText to the
 * message and route it through the simpler constructors.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Enums;

namespace DalroTo.PersonalPrinting.Protocol.Models.Exceptions {
    [Serializable]
    public class ServerOperatingSystemException : PersonalPrnException {
        public OSError OSErrorCode { get; private set; }
        public string OSErrorText { get; private set; }

        public ServerOperatingSystemException() { }
        public ServerOperatingSystemException(string message)
            : base(message) { }
        /// <summary>
        /// Chains through the message-only constructor, then fills both the code and the text.
        /// </summary>
        public ServerOperatingSystemException(string message, OSError osErrorCode, string osErrorText)
            : this(message + " For further description see OSErrorText.") {
            this.OSErrorCode = osErrorCode;
            this.OSErrorText = osErrorText;
        }
        public ServerOperatingSystemException(string message, Exception innerException)
            : base(message, innerException) { }
        /// <summary>
        /// Sets only OSErrorText; OSErrorCode keeps its default value.
        /// </summary>
        public ServerOperatingSystemException(string message, Exception innerException, string osErrorText)
            : this(message + " For further description see OSErrorText.", innerException) {
            this.OSErrorText = osErrorText;
        }
    }
}
