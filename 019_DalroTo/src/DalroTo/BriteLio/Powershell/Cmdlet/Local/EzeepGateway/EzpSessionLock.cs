/*
 * Gives EzpSession one static reader-writer lock, shared by every instance.
 */
using System.Threading;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  public partial class EzpSession
  {
    private static readonly ReaderWriterLockSlim SessionLock = new ReaderWriterLockSlim();
  }
}
