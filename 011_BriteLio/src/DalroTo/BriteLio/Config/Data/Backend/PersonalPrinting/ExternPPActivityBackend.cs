/*
 * Read-only backend that reports the last line of the activity log file at PPActivityLogPath as
 * the last identity; saving is refused.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class ExternPPActivityBackend : FileDataBackendBase<PPActivity>, IExternPPActivityBackend
    {
        public ExternPPActivityBackend(IHost host, ISettings settings)
            : base(host?.FileSystem, settings?.PPActivityLogPath)
        {
            if (host == null) throw new ArgumentNullException("host");
        }

        protected override PPActivity GetData()
        {
            // When GetFileLines returns null or no lines, LastIdentity becomes "Unavailable."
            // instead of null.
            var activityData = new PPActivity
            {
                LastIdentity = this.GetFileLines()?.LastOrDefault() ?? "Unavailable."
            };
            return activityData;
        }

        protected override void SetData(PPActivity data)
        {
            // Activity data cannot be written through this backend; any save throws.
            throw new InvalidOperationException();
        }
    }
}
