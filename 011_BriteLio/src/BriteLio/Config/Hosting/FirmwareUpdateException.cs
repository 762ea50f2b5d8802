/*
 * Wraps a failed firmware update in an exception that carries a list of error strings. The public
 * constructor normalizes the caller's messages and passes them to the protected one, which uses
 * the first entry as the exception message and stores the whole array in Data under "errors",
 * where Errors reads it back.
 */
namespace BriteLio.Config.Hosting
{
    using System;
    using System.Linq;
    using BriteLio.Transport.Translation;

    public class FirmwareUpdateException : Exception
    {
        public string[] Errors => this.Data["errors"] as string[];

        public FirmwareUpdateException(
            Exception innerException,
            params string[] messages)
            : this(innerException, FixErrors(innerException, messages), true)
        {
        }

        // ReSharper disable once EntityNameCapturedOnly.Local
        // ReSharper disable once OptionalParameterHierarchyMismatch
        // ReSharper disable once UnusedParameter.Local
        protected FirmwareUpdateException(Exception innerException, string[] errors, bool ignored)
            : base(errors.FirstOrDefault(), innerException)
        {
            this.Data["errors"] = errors;
        }

        /// <summary>
        /// A null or empty list becomes one slot, a blank first entry becomes the generic failure
        /// key, and the inner exception's message is appended last. For example, ("", "x") with
        /// inner message "io" gives [key, "x", "io"].
        /// </summary>
        private static string[] FixErrors(Exception innerException, params string[] errors)
        {
            if (errors == null || errors.Length == 0)
            {
                errors = new string[1];
            }

            if (string.IsNullOrWhiteSpace(errors[0]))
            {
                errors[0] = TranslationKey.ERROR_FIRMWARE_UPDATE_FAILED.ToString();
            }

            if (innerException != null)
            {
                errors = errors.Concat(new[] {innerException.Message}).ToArray();
            }

            return errors;
        }
    }
}
