/*
 * Stores the connector list as a JSON file whose directory and file name come from settings, with
 * environment variables expanded. Every read and write holds the named system mutex
 * "EzpCacheLock", so other processes that use the same mutex name take turns with this one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  public class EzpConnectorCache
  {
    private readonly string _path;
    private readonly string _cacheDir;
    /// <summary>
    /// The mutex is static and named, so all instances in this process share it, and processes that
    /// open the same name share it too.
    /// </summary>
    private static readonly Mutex Mutex = new Mutex(false, "EzpCacheLock");

    public EzpConnectorCache()
    {
      _cacheDir = Environment.ExpandEnvironmentVariables(Settings.Default.EzpCacheDir);
      _path = Path.Combine(_cacheDir, Settings.Default.EzpSessionCacheFileName);
    }

    public List<EzpConnector> Load()
    {
      Mutex.WaitOne();
      try
      {
        if (!File.Exists(_path))
        {
          // A missing file gives an empty list, and so does any read or parse error that the catch
          // below swallows.
          return new List<EzpConnector>();
        }

        return JsonConvert.DeserializeObject<List<EzpConnector>>(File.ReadAllText(_path));
      }
      catch (Exception)
      {
        //just ignore the file
      }
      finally
      {
        Mutex.ReleaseMutex();
      }

      return new List<EzpConnector>();
    }

    public void Save(List<EzpConnector> connectors)
    {
      Mutex.WaitOne();
      try
      {
        if (!Directory.Exists(_cacheDir))
        {
          Directory.CreateDirectory(_cacheDir);
        }

        // Passing null clears the cache: the file is deleted instead of being written.
        if (connectors == null)
        {
          if (File.Exists(_path))
          {
            File.Delete(_path);
          }

          return;
        }

        // FileMode.Create truncates an existing file, so the old content is replaced, not appended
        // to.
        using (var outputStream = File.Open(_path, FileMode.Create))
        using (var file = new StreamWriter(outputStream))
        {
          file.Write(JsonConvert.SerializeObject(connectors));
        }
      }
      finally
      {
        Mutex.ReleaseMutex();
      }
    }
  }
}
