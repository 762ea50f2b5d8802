/*
 * Defines two exceptions that keep their details in the Data dictionary: a list of error strings,
 * or context objects beside a translation-key message.
 */
using System;
using System.Linq;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Config
{
    public class CommandException : Exception
    {
        public string[] Errors => Data["errors"] as string[];

        public CommandException(
            Exception innerException,
            params string[] errors)
            : base(errors?.FirstOrDefault(), innerException)
        {
            Data["errors"] = errors;
        }
    }

    public class SelroliaException : Exception
    {
        public SelroliaException(
            TranslationKey translationKey,
            params object[] context)
            : base(Convert.ToString(translationKey))
        {
            Data["context"] = context;
        }
    }
}
