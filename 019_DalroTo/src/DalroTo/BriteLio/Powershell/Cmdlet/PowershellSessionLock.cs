/*
 * Gives PowershellSession one static reader-writer lock, shared across all instances.
 */
using System.Threading;

namespace DalroTo.BriteLio.Powershell.Cmdlet
{
  public partial class PowershellSession
  {
    private static readonly ReaderWriterLockSlim sessionLock = new ReaderWriterLockSlim();
  }
}
