/*
 * Implements IFileSystem over System.IO. Reads of missing files return null, listings of missing
 * directories return an empty array, and writes create the file's directory first. Every operation
 * that changes the disk ends with Sync, which coalesces bursts of changes into one delayed
 * background run of the shell's sync command on POSIX systems. Streams come back wrapped in
 * SyncingStream, so flushing or closing them syncs too. Temp files come back as TempFile, which
 * deletes them through this class.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Common.Hosting
{
    internal class FileSystem : IFileSystem
    {
        /// <summary>
        /// The delay between the first change and the sync command; changes made in this window
        /// share one sync.
        /// </summary>
        private static readonly TimeSpan SyncInterval = TimeSpan.FromMilliseconds(500);
        protected readonly IShell Shell;
        /// <summary>
        /// Static, so a pending sync started by any instance makes Sync on every instance return
        /// early.
        /// </summary>
        private static bool _syncAlreadyTriggered = false;
        private object Lock = new object();

        public FileSystem(IShell shell)
        {
            Shell = shell;
        }

        public virtual bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public virtual long FileLength(string path)
        {
            return new FileInfo(path).Length;
        }

        public virtual void DeleteIfExists(string path)
        {
            // Null or whitespace paths throw, while a missing file is a no-op without a sync.
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("The path may not be null or whitespace.", nameof(path));

            if (File.Exists(path))
            {
                File.Delete(path);
                Sync();
            }
        }

        public virtual void CreateDirectoryIfNotExists(string name)
        {
            if (!Directory.Exists(name))
            {
                Directory.CreateDirectory(name);
                Sync();
            }
        }

        public virtual string PathCombine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// Drops the directory and the extension, so a/b/report.txt gives report.
        /// </summary>
        public virtual string StripName(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public virtual string[] GetFiles(string path)
        {
            if (!Directory.Exists(path)) return new string[0];

            return Directory.GetFiles(path);
        }

        public virtual string[] GetFiles(string path, string searchPattern)
        {
            if (!Directory.Exists(path)) return new string[0];

            return Directory.GetFiles(path, searchPattern);
        }

        /// <summary>
        /// EnumerateFiles yields full paths, so this returns the same as GetFiles(path).
        /// </summary>
        public string[] GetFileNames(string path)
        {
            if (!Directory.Exists(path)) return new string[0];

            return Directory.EnumerateFiles(path).ToArray();
        }

        public virtual string[] GetFilesRecursive(string path, string searchPattern)
        {
            if (!Directory.Exists(path)) return new string[0];

            return Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
        }

        public virtual void WriteAllBytes(string filename, byte[] bytes)
        {
            CreateDirectoryForFile(filename);
            File.WriteAllBytes(filename, bytes);
            Sync();
        }

        public virtual void WriteAllText(string filename, string data)
        {
            CreateDirectoryForFile(filename);
            File.WriteAllText(filename, data);
            Sync();
        }

        public virtual void AppendAllText(string filename, string data)
        {
            CreateDirectoryForFile(filename);
            File.AppendAllText(filename, data);
            Sync();
        }

        public virtual void CreateDirectoryForFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentException("The path may not be null or whitespace.", nameof(path));

            var dir = Path.GetDirectoryName(path);
            // A bare file name has an empty directory part, so nothing is created.
            if (!string.IsNullOrEmpty(dir)) CreateDirectoryIfNotExists(dir);
        }

        public virtual byte[] ReadAllBytes(string path)
        {
            if (!File.Exists(path)) return null;

            return File.ReadAllBytes(path);
        }

        public string ReadAllText(string path)
        {
            if (!File.Exists(path)) return null;

            return File.ReadAllText(path);
        }

        public string[] ReadAllLines(string path)
        {
            if (!File.Exists(path)) return null;

            return File.ReadAllLines(path);
        }

        public TextReader ReadText(string path)
        {
            if (!File.Exists(path)) return null;

            return File.OpenText(path);
        }

        public void CopyFile(string sourcePath, string destinationPath, bool overwrite)
        {
            // The directory is made only for an existing source; for a missing one, File.Copy
            // throws FileNotFoundException.
            if (FileExists(sourcePath)) CreateDirectoryForFile(destinationPath);
            File.Copy(sourcePath, destinationPath, overwrite);
            Sync();
        }

        public void MoveFile(string sourcePath, string destinationPath, bool overwrite)
        {
            // Copy, then delete, each calling Sync: the copy's Sync schedules the run, and the two
            // later calls return early while it is pending.
            CopyFile(sourcePath, destinationPath, overwrite);
            DeleteIfExists(sourcePath);
            Sync();
        }

        public Stream WriteStream(string path)
        {
            CreateDirectoryForFile(path);
            // File.Create truncates an existing file; the wrapper syncs on flush and close.
            return new SyncingStream(Sync, File.Create(path));
        }

        public Stream ReadStream(string path)
        {
            if (!FileExists(path)) return null;
            // Shares read access with other readers; closing this read stream still runs Sync.
            return new SyncingStream(Sync, new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public ITempFile MakeTempFile()
        {
            // GetTempFileName creates an empty file on disk, which TempFile deletes when disposed.
            var name = Path.GetTempFileName();
            return new TempFile(this, name);
        }

        private void SyncBtrfs()
        {
            // On other platforms the delay still runs, but no command is issued.
            if (Shell.Environment.IsPosix)
            {
                Shell.RunCommand("sync");
            }
        }

        protected void Sync()
        {
            lock (Lock)
            {
                // Returns while a sync is pending, including while the command is running, so this
                // change relies on the run already started.
                if (_syncAlreadyTriggered) return;
                _syncAlreadyTriggered = true;
            }

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This is a ugly workaround why Temp-File can not pushed to rename method
                    // for get closed before copying/renaming it.
                    System.Threading.Thread.Sleep(SyncInterval);
                    SyncBtrfs();
                }
                finally
                {
                    lock (Lock)
                    {
                        // Cleared only after the command ends, so the next change schedules a
                        // fresh run.
                        _syncAlreadyTriggered = false;
                    }
                }
            });
        }
    }
}
