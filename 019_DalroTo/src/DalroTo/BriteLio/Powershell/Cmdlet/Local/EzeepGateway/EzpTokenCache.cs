/*
 * Persists one token as JSON in a single file inside a configured directory, whose environment
 * variables are expanded once in the constructor. Load and Save each take a named mutex and
 * release it in finally, so calls that use the same mutex name, including calls from other
 * processes, never read and write the file at the same time. A missing or unreadable file makes
 * Load return null, and saving null deletes the file.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
    using System;
    using Newtonsoft.Json;
    using global::BriteLio.Powershell.Properties;
    using System.IO;
    using System.Security.Principal;
    using System.Threading;

    public class EzpTokenCache : IFileCache<EzpToken>
    {
        private static readonly Mutex Mutex = new Mutex(false, "EzpTokenCacheLock");
        private readonly string _path;
        private readonly string _cacheDir;

        public EzpTokenCache()
        {
            _cacheDir = Environment.ExpandEnvironmentVariables(Settings.Default.EzpCacheDir);
            _path = Path.Combine(_cacheDir, Settings.Default.EzpTokenFileName);
        }

        public EzpToken Load() 
        {
            Mutex.WaitOne();

            try
            {
                if (File.Exists(_path))
                {
                    // Any exception from reading or parsing falls into the catch below, so a
                    // corrupt file reads the same as an absent one.
                    return JsonConvert.DeserializeObject<EzpToken>(File.ReadAllText(_path));
                }

                return null;
            }
            catch (Exception)
            {                
                return null;
            }
            finally
            {
                Mutex.ReleaseMutex();
            }
        }

        public void Save(EzpToken jwt)
        {
            Mutex.WaitOne();

            try
            {
                if (jwt is null)
                {
                    File.Delete(_path);
                    return;
                }

                if (!Directory.Exists(_cacheDir))
                {
                    Directory.CreateDirectory(_cacheDir);
                }

                // FileMode.Create truncates an existing file, so no bytes from a longer earlier
                // token remain.
                using (var fileStream = File.Open(_path, FileMode.Create))
                using (var streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(jwt));
                }
            }
            finally
            {
                Mutex.ReleaseMutex();
            }            
        }
    }
}
