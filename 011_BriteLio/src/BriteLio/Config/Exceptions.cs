/*
 * Two exception types that carry extra payload in Exception.Data: one holds a list of error
 * strings, the other a translation key with context values.
 */
using System;
using System.Linq;
using BriteLio.Transport.Translation;

namespace BriteLio.Config
{
    public class CommandException
        : Exception
    {
        public string[] Errors
        {
            get { return Data["errors"] as string[]; }
        }

        /// <summary>
        /// The message is the first error, or null when no errors are given; Errors reads the same
        /// array back from Data.
        /// </summary>
        public CommandException(Exception innerException, params string[] errors)
            : base(errors != null ? errors.FirstOrDefault() : null, innerException)
        {
            Data["errors"] = errors;
        }
    }

    public class SelroliaException
        : Exception
    {
        public SelroliaException(TranslationKey translationKey, params object[] context)
            : base(Convert.ToString(translationKey))
        {
            Data["context"] = context;
        }
    }
}
