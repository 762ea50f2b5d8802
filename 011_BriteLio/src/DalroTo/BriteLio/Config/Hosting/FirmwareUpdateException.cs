namespace DalroTo.BriteLio.Config.Hosting
{
    using BriteLio.Transport.Translation;
    using System;
    using System.Linq;

    public class FirmwareUpdateException : Exception
    {
        /// <summary>
        /// Null when Data holds no string[] under this key.
        /// </summary>
        public string[] Errors => Data[@"errors"] as string[];

        /// <remarks>
        ///     we cannot pass string[] to params string[] as additional parameters,
        ///     so we need an additional method to implement this
        /// </remarks>
        public FirmwareUpdateException( Exception innerException, params string[] messages )
            : this( innerException, FixErrors( innerException, messages ), true )
        {
        }

        /// <param name="ignored">only distinguishes this c'tor from the public one</param>
        protected FirmwareUpdateException( Exception innerException, string[] errors, bool ignored )
            : base( errors.FirstOrDefault(), innerException )
        {
            Data[@"errors"] = errors;
        }

        private static string[] FixErrors( Exception innerException, params string[] errors )
        {
            // A null or empty list becomes one empty slot, so errors[0] below always exists and
            // becomes the message.
            if ( errors == null || errors.Length == 0 )
            {
                errors = new string[1];
            }

            if ( string.IsNullOrWhiteSpace( errors[0] ) )
            {
                errors[0] = TranslationKey.FIRMWARE_VERSION_AVAIL_ERROR.ToString();
            }

            if ( innerException != null )
            {
                // The inner message goes last so errors[0] stays the Message. For example, ("",
                // inner "io") gives [FIRMWARE_VERSION_AVAIL_ERROR, "io"].
                errors = errors.Concat( new[]
                {
                    innerException.Message
                } ).ToArray();
            }

            return errors;
        }
    }
}
