/*
 * Exposes the Personal Printing activity log read-only: reading returns the file's last line as
 * the last identity, and writing does nothing.
 */
#region Using Directives

using System;
using System.Linq;
using BriteLio.Config.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Translation;

#endregion

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class ExternPpActivityBackend : FileDataBackendBase<PPActivity>, IExternPpActivityBackend
    {
        #region Constructors

        /// <summary>
        /// Passing host?.FileSystem lets a null host reach the explicit check below instead of
        /// failing while the base call's arguments are built.
        /// </summary>
        public ExternPpActivityBackend(ILogService logService, IHost host, ISettings settings)
            : base(logService, host?.FileSystem, settings?.PPActivityLogPath)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
        }

        #endregion

        #region Protected Methods

        protected override PPActivity GetData()
        {
            // A missing file gives the NO_PP_CONTENT key name, while an existing but empty file
            // gives null from LastOrDefault.
            return new PPActivity
            {
                LastIdentity = Exists ? GetFileLines()?.LastOrDefault() : TranslationKey.NO_PP_CONTENT.ToString(),
            };
        }

        protected override void SetData(PPActivity data)
        {
            // Do nothing
        }

        #endregion
    }
}
