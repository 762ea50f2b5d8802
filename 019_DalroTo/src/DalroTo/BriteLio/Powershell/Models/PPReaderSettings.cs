/*
 * Plain data holder. The ushort constructor sets only UsbPort, leaving PersonalPrintingID and
 * Comment null.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    public class PPReaderSettings
    {
        public PPReaderSettings() { }

        public PPReaderSettings(ushort port)
        {
            UsbPort = port;
        }

        public ushort UsbPort;
        public string PersonalPrintingID;
        public string Comment;
    }
}
