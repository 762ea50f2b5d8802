/*
 * Holds the process-wide PowerShell session: the token configuration and the service base URI that
 * Get-MibeZaUri and Set-MibeZaUri use. Initialize creates the single instance under sessionLock's
 * write lock, and Instance reads it under the read lock, throwing until it exists.
 */
using System;
using BriteLio.Transport.Models.Authentication;

namespace DalroTo.BriteLio.Powershell.Cmdlet
{
  public partial class PowershellSession : IPowershellSession
  {
    public TokenConfig TokenConfig { get; set; }

    public string ServiceUriBase { get; set; }

    private static PowershellSession _instance;

    public static IPowershellSession Instance
    {
      get
      {
        sessionLock.EnterReadLock();
        try
        {
          if (_instance != null)
          {
            return _instance;
          }

          throw new InvalidOperationException("Powershell session not initialized");
        }
        finally
        {
          sessionLock.ExitReadLock();
        }
      }
    }

    /// <summary>
    /// Only the first call creates the instance. Later calls return without invoking the creator.
    /// </summary>
    public static void Initialize(Func<PowershellSession> instanceCreator)
    {
      sessionLock.EnterWriteLock();
      try
      {
        if (_instance != null)
        {
          // already initialized; nothing to do.
          return;
        }

        _instance = instanceCreator();
      }
      finally
      {
        sessionLock.ExitWriteLock();
      }
    }
  }
}
