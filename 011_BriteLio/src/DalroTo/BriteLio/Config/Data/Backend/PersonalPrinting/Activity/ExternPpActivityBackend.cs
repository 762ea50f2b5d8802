/*
 * Reports the most recent personal printing activity by reading the activity log file; saving does
 * nothing.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Activity
{
    using System;
    using System.Linq;

    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
    using DalroTo.BriteLio.Transport.Translation;

    public class ExternPpActivityBackend : FileDataBackendBase<PPActivity>, IExternPpActivityBackend
    {
        public ExternPpActivityBackend(ILogService logService, IHost host, ISettings settings)
            : base(logService, host?.FileSystem, settings?.PPActivityLogPath)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
        }

        protected override PPActivity GetData()
        {
            // The last line of the log is taken as the latest identity. An existing empty file
            // yields null; a missing file yields the name of the TXT_NO_ACTIVITY key.
            return new PPActivity {
                LastIdentity = this.Exists ? this.GetFileLines()?.LastOrDefault() : TranslationKey.TXT_NO_ACTIVITY.ToString()
            };
        }

        /// <summary>
        /// The log is only read by this backend; any data passed to save is ignored.
        /// </summary>
        protected override void SetData(PPActivity data)
        {
        }
    }
}
