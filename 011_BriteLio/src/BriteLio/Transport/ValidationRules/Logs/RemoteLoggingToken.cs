using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BriteLio.Common.Logging;

namespace BriteLio.Transport.ValidationRules.Logs
{
    /// <summary>
    /// A remote loggngs parser class
    /// </summary>
    public class RemoteLoggingToken
    {
        /// <summary>
        /// Gets the ca.
        /// </summary>
        public string CA { get; set; }

        /// <summary>
        /// Gets the cert.
        /// </summary>
        public string Cert { get; set; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets the support case number.
        /// </summary>
        public string SupportCaseNumber { get; set; }

        private ILogHandler _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteLoggingToken" /> class.
        /// </summary>
        /// <param name="logService">The logging service.</param>
        public RemoteLoggingToken(ILogService logService)
        {
            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            _log = logService.GetHandler<RemoteLoggingToken>(this);
        }

        /// <summary>
        /// Parses the specified token.
        /// </summary>
        /// <param name="remoteLoggingToken">The remote logging token.</param>
        /// <returns>Parse status (VALID or UNINSTALL)</returns>
        public Status Parse(string remoteLoggingToken)
        {
            // All values are cleared first, so a failed parse never keeps the values of an earlier
            // token.
            CA = null;
            Cert = null;
            Key = null;
            SupportCaseNumber = null;

            // A null, empty or whitespace-only token returns UNINSTALL, not INVALID_FORMAT.
            if (string.IsNullOrWhiteSpace(remoteLoggingToken))
            {
                _log.Warning("Remote logging token is null or whitespace.");
                return Status.UNINSTALL;
            }

            // Remove all whitspaces to avoid newlines, spaces and so forth.
            string remoteLoggingTokenNoWhitespace = Regex.Replace(remoteLoggingToken, @"\s+", "");

            try
            {
                // Invalid Base64 throws FormatException, which is caught below.
                var remoteLoggingTokenDecoded = Convert.FromBase64String(remoteLoggingTokenNoWhitespace);

                // The bytes are read as ASCII, so any non-ASCII byte becomes '?'. Malformed JSON,
                // or a top-level value that is not an object such as an array, throws
                // JsonReaderException.
                var o = JObject.Parse(System.Text.Encoding.ASCII.GetString(remoteLoggingTokenDecoded));

                if (o == null)
                {
                    _log.Error("Failed to parse remote logging token. Invalid JSON (B).");

                    return Status.INVALID_FORMAT;
                }

                // A missing key yields null. A numeric value is converted to its text, so 123
                // becomes "123".
                CA = o["ca"]?.ToObject<string>();
                Cert = o["cert"]?.ToObject<string>();
                Key = o["key"]?.ToObject<string>();
                SupportCaseNumber = o["supportCaseNumber"]?.ToObject<string>();

                // Fields are checked in the order CA, Cert, Key, SupportCaseNumber and stop at the
                // first failure, so only that one is logged. Values already parsed stay set even
                // when INVALID_FORMAT is returned.
                if (!IsValidField(CA, nameof(CA)) || !IsValidField(Cert, nameof(Cert))
                    || !IsValidField(Key, nameof(Key))
                    || !IsValidField(SupportCaseNumber, nameof(SupportCaseNumber)))
                {
                    return Status.INVALID_FORMAT;
                }

                // Remove all whitspaces to avoid newlines, spaces and so forth.
                SupportCaseNumber = Regex.Replace(SupportCaseNumber, @"\s+", "");

                // Ensure that the field "supportCaseNumber" has no double-quotes.
                if (string.IsNullOrWhiteSpace(SupportCaseNumber) || SupportCaseNumber.Contains('\"'))
                {
                    _log.Error("Support case number is empty or contains double-quotes (\").");

                    return Status.INVALID_FORMAT;
                }
            }
            catch (FormatException)
            {
                _log.Error("Failed to parse remote logging token. Invalid Base64.");

                return Status.INVALID_FORMAT;
            }
            catch (JsonReaderException)
            {
                _log.Error("Failed to parse remote logging token. Invalid JSON (A).");

                return Status.INVALID_FORMAT;
            }

            // This is reached only when all four fields are present and the case number has no
            // whitespace and no double quotes.
            return Status.VALID;
        }

        /// <summary>
        /// Determines whether the specified field is present and not empty
        /// </summary>
        /// <param name="field">The value to evaluate</param>
        /// <param name="fieldName">the field's name</param>
        /// <returns><c>true</c> if the specified field is present and not empty; otherwise, <c>false</c>.</returns>
        private bool IsValidField(string field, string fieldName)
        {
            // Null means the key was absent or set to JSON null; whitespace-only means it was
            // present but empty. Each case logs its own message.
            if (field == null)
            {
                _log.Error($"Field '{fieldName}' was not found in remote logging token.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(field))
            {
                _log.Error($"Field '{fieldName}' is empty.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Status enum.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Valid remote logging token.
            /// </summary>
            VALID,

            /// <summary>
            /// Null token -> remove client!
            /// </summary>
            UNINSTALL,

            /// <summary>
            /// Invalid token.
            /// </summary>
            INVALID_FORMAT,

            /// <summary>
            /// Expired token.
            /// </summary>
            INVALID_EXPIRED
        }
    }
}
