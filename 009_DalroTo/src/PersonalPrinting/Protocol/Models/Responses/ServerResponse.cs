/*
 * Base of the protocol responses. It holds the server's error text, the operating-system error and
 * the numeric return code, and derives Success from all of them. ErrorText treats a missing Return
 * value as an invalid-header error when no other text has been set.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Enums;

namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public abstract class ServerResponse {

        #region Public Properties

        public virtual string ErrorText {
            get {
                string result = _errorText;
                // Example: with Return null and no stored text, the message is filled with the
                // Return header's description from GetDescription.
                if (result == null && !Return.HasValue) result = string.Format(ERROR_INVALID_HEADER, LibUtils.GetDescription(ExtHttpHeader.Return));
                return result;
            }
            set {
                // Null or empty values are ignored, so an error text, once set, cannot be cleared.
                if (!string.IsNullOrEmpty(value)) {
                    _errorText = value;
                }
            }
        }
        private string _errorText;

        public virtual OSError OSError { get; set; }
        public virtual string OSErrorText { get; set; }
        /// <summary>
        /// A non-zero return value indicates an error.
        /// </summary>
        public virtual int? Return { get; set; }

        public virtual bool Success {
            get {
                // All four must hold: the flag set, no error text, OSError.Success and Return exactly
                // 0; a null Return fails.
                return _success && string.IsNullOrEmpty(ErrorText) && OSError == OSError.Success && Return == (Int32?)0;
            }
            set {
                _success = value;
            }
        }
        private bool _success;

        #endregion

        #region Protected Methods

        protected ServerResponse() {

        }

        #endregion

        #region Public Fields

        /// <summary>
        /// {0} receives the header's description.
        /// </summary>
        public const string ERROR_INVALID_HEADER = "The {0} Header of the response from the Personal Printing Server was empty, not set or invalid.";

        #endregion
    }
}
