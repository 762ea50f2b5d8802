using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class UriAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets or sets the accepted schemes for the <see cref="UriAttribute"/>.
        /// </summary>
        public string[] Schemes { get; set; } = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        /// <summary>
        /// Gets or sets a value indicating whether null, empty or whitespace values are allowed.
        /// The default value is false.
        /// </summary>
        public bool AllowEmpty { get; set; }

        /// <summary>
        /// Gets or sets the value that indicates if the Uri is relative, absolute, or indeterminate.
        /// </summary>
        public UriKind Kind { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the host the uri must contain is defined or not.
        /// </summary>
        public bool RequireHost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user the uri must contain is defined or not.
        /// </summary>
        public bool RequireUser { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the password the uri must contain is defined or not.
        /// </summary>
        public bool RequirePassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a port the uri must contain is defined or not.
        /// The default value is false.
        /// </summary>
        public bool RequirePort { get; set; }

        /// <summary>
        /// Gets or sets whether a path is allowed or not. The default value is true.
        /// </summary>
        public bool AllowPath { get; set; } = true;

        /// <summary>
        /// Initializes a new <see cref="UriAttribute"/>.
        /// </summary>
        public UriAttribute()
        {
            ErrorMessage = "ERROR_URI_INVALID";
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Every failure returns this same result, so callers cannot tell which check failed.
            var result = new ValidationResult(ErrorMessage, new[] { validationContext.DisplayName });

            if (value == null)
            {
                if (!AllowEmpty)
                {
                    return result;
                }

                return ValidationResult.Success;
            }

            var text = value as string ?? value.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                if (!AllowEmpty)
                {
                    return result;
                }

                return ValidationResult.Success;
            }

            // Kind defaults to RelativeOrAbsolute, so relative references parse too, and the user
            // and port checks below then read properties of a relative Uri.
            if (!Uri.TryCreate(text, Kind, out Uri uri))
                return result;

            // Schemes are compared only for absolute URIs and with exact, case-sensitive Contains;
            // Uri normalises schemes to lower case.
            if (uri.IsAbsoluteUri && !Schemes.Contains(uri.Scheme))
            {
                return result;
            }

            if (RequireHost && (!uri.IsAbsoluteUri || string.IsNullOrWhiteSpace(uri.Host)))
            {
                return result;
            }

            if (RequireUser)
            {
                if (string.IsNullOrWhiteSpace(uri.UserInfo))
                {
                    return result;
                }

                // A password exists only as text after a colon; "user" yields one part and fails
                // when RequirePassword is set, while "user:pass" yields two.
                string[] userInfo = uri.UserInfo.Split(':');
                // RequirePassword takes effect only together with RequireUser.
                if (RequirePassword && userInfo.Length != 2)
                {
                    return result;
                }
            }

            // An explicit port equal to the scheme default, such as :80 for http, still counts as
            // default and fails.
            if (RequirePort && uri.IsDefaultPort)
            {
                return result;
            }

            if (!AllowPath)
            {
                // Only an empty path or "/" with no query passes when paths are disallowed; "/x"
                // or "/?a=1" fail.
                if (!"/".Equals(uri.PathAndQuery) && !string.IsNullOrWhiteSpace(uri.PathAndQuery))
                {
                    return result;
                }
            }

            return ValidationResult.Success;
        }
    }

}
