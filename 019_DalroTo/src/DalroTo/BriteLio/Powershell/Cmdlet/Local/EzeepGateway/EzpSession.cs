/*
 * Holds the process-wide gateway session: the client id, the selected connector, the connector
 * list and the access token. Connectors and Token load lazily from their disk caches and write
 * back through them when set. The single instance comes from Initialize and is read through
 * Instance, and both go through SessionLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BriteLio.Common.Extensions;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  public partial class EzpSession : IEzpSession
  {
    public EzpLoginTool LoginTool { get; } = new EzpLoginTool();
    /// <summary>
    /// This value is passed to the login tool as the "--appid" argument.
    /// </summary>
    public string ClientId { get; set; }
    public string ConnectorApi { get; set; }
    private List<EzpConnector> _connectors;
    private EzpToken _token;
    private readonly EzpTokenCache _tokenCache = new EzpTokenCache();
    /// <summary>
    /// Set-MibeZaUri clears this, so that an explicitly set URI takes over from a connector
    /// selected earlier.
    /// </summary>
    public EzpConnector Selected { get; set; }

    public static IEzpSession Instance { get { return GetInstance(); } }

    public List<EzpConnector> Connectors
    {
      get
      {
        // The list is reloaded from the file cache each time the field is null, including right
        // after the setter clears it.
        if (_connectors == null || _connectors.IsNullOrDefault())
        {
          _connectors = new EzpConnectorCache().Load();
        }
        return _connectors;
      }
      set
      {
        // Writes the merged list to disk and drops the one in memory, so the getter reads it anew.
        new EzpConnectorCache().Save(MergeConnectors(_connectors, value));
        _connectors = null;
      }
    }

    /// <summary>
    /// This checks only the field and never loads the token cache. Created is compared with UtcNow,
    /// so a token created at 10:00 UTC is treated as invalid from 10:55 on.
    /// </summary>
    public bool IsTokenValid()
    {
      if (_token == null)
      {
        return false;
      }

      if (string.IsNullOrWhiteSpace(_token.AccessToken))
      {
        return false;
      }

      if (_token.Created.AddMinutes(55) < DateTime.UtcNow)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// A null value gives null, which makes Save delete the file. An empty value keeps the current
    /// list. When both lists have entries, they are concatenated and duplicates are removed by Id:
    /// {A,B} plus {B,C} gives one A, one B and one C.
    /// </summary>
    private List<EzpConnector> MergeConnectors(List<EzpConnector> connectors, List<EzpConnector> value)
    {
      if (value == null)
      {
        return value;
      }

      if (!value.Any())
      {
        return connectors;
      }

      if (connectors == null || !connectors.Any())
      {
        return value;
      }

      return connectors.Concat(value).Unique(c => c.Id).ToList();
    }

    public EzpToken Token
    {
      get
      {
        // A missing or blank access token triggers a reload from the token cache, which may return
        // an older token.
        if (string.IsNullOrWhiteSpace(_token?.AccessToken))
        {
          _token = _tokenCache.Load();
        }

        return _token;
      }
      set
      {
        _token = value;
        _tokenCache.Save(value);
      }
    }

    #region Singleton

    private static IEzpSession _instance;

    /// <summary>
    /// Reading under the shared read lock lets many callers proceed at once. Lock misuse, such as
    /// recursion or a disposed lock, is rethrown as InvalidOperationException with a resource
    /// message.
    /// </summary>
    private static IEzpSession GetInstance()
    {
      try
      {
        SessionLock.EnterReadLock();
        try
        {
          if (_instance != null)
          {
            return _instance;
          }

          throw new InvalidOperationException(global::BriteLio.Powershell.Properties.Resources.SessionNotInitialized);
        }
        finally
        {
          SessionLock.ExitReadLock();
        }
      }
      catch (LockRecursionException exception)
      {
        throw new InvalidOperationException(global::BriteLio.Powershell.Properties.Resources.SessionLockReadRecursion, exception);
      }
      catch (ObjectDisposedException exception)
      {
        throw new InvalidOperationException(global::BriteLio.Powershell.Properties.Resources.SessionLockReadDisposed, exception);
      }
    }

    /// <summary>
    /// The first successful call wins. Later calls do not invoke the creator, and the creator runs
    /// while the write lock is held.
    /// </summary>
    public static void Initialize(Func<EzpSession> instanceCreator)
    {
      try
      {
        SessionLock.EnterWriteLock();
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
          SessionLock.ExitWriteLock();
        }
      }
      catch (LockRecursionException exception)
      {
        throw new InvalidOperationException(global::BriteLio.Powershell.Properties.Resources.SessionLockWriteRecursion, exception);
      }
      catch (ObjectDisposedException exception)
      {
        throw new InvalidOperationException(global::BriteLio.Powershell.Properties.Resources.SessionLockWriteDisposed, exception);
      }
    }

    #endregion
  }
}
