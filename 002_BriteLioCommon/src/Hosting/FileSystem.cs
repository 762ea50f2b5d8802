/*
 * Wraps System.IO file and directory operations behind IFileSystem and, after most writes,
 * deletes, copies and moves, calls Sync to flush the disk through the shell. Sync debounces: the
 * first call sets a flag shared by all instances and starts a background task that waits
 * SyncInterval, runs the shell's "sync" command on POSIX, and then clears the flag. Read helpers
 * return null, and directory listings return an empty array, when the path is missing, instead of
 * throwing. Write helpers create the parent folder first. Permission constants and a libc chmod
 * import support Unix file modes, and Link and Chmod do nothing useful off POSIX.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Common.Hosting
{
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Delay before the background sync runs, so writes made during this window share one
        /// "sync" command.
        /// </summary>
        private static readonly TimeSpan SyncInterval = TimeSpan.FromMilliseconds(500);
        protected readonly IShell Shell;
        /// <summary>
        /// Static, so it is shared by every FileSystem instance; it is true from when a sync is
        /// scheduled until that sync's command has finished.
        /// </summary>
        private static bool _syncAlreadyTriggered;
        private const int S_IRUSR = 256; // octal 400
        private const int S_IWUSR = 128; // octal 200
        private const int S_IXUSR =  64; // octal 100
        private const int S_IRGRP =  32; // octal  40
        private const int S_IWGRP =  16; // octal  20
        private const int S_IXGRP =   8; // octal  10
        private const int S_IROTH =   4; // octal   4
        private const int S_IWOTH =   2; // octal   2
        private const int S_IXOTH =   1; // octal   1
        /// <summary>
        /// Sums to 256+128+64+32+8+4+1 = 493 decimal, which is 755 in octal.
        /// </summary>
        public const int _0755 = S_IRUSR | S_IWUSR | S_IXUSR | S_IRGRP | S_IXGRP | S_IROTH | S_IXOTH; // = octal 755
        /// <summary>
        /// Sums to 256+128+32+4 = 420 decimal, which is 644 in octal.
        /// </summary>
        public const int _0644 = S_IRUSR | S_IWUSR | S_IRGRP | S_IROTH; // = octal 644
        /// <summary>
        /// Sums to 256+128 = 384 decimal, which is 600 in octal.
        /// </summary>
        public const int _0600 = S_IRUSR | S_IWUSR; // = octal 600
        private object Lock = new object();

        /// <summary>
        /// The POSIX chmod returns 0 on success and -1 on failure, and SetLastError lets the caller
        /// read errno through Marshal after a failure.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        public static extern int chmod(string pathname, int mode);

        public FileSystem(IShell shell)
        {
            Shell = shell;
        }

        public virtual bool FileExists(string path) => File.Exists(path);

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException when the file does not exist.
        /// </summary>
        public virtual long FileLength(string path) => new FileInfo(path).Length;

        public virtual void DeleteIfExists(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("The path may not be null or whitespace.", nameof(path));
            }

            // Sync is requested only when a file was actually deleted; a missing file is a silent
            // no-op.
            if (File.Exists(path))
            {
                File.Delete(path);
                Sync();
            }
        }

        public virtual void TruncateFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("The path may not be null or whitespace.", nameof(path));
            }

            // FileMode.Truncate throws if the file does not exist; opening it cuts the file to
            // zero length.
            using (var fs = new FileStream(path, FileMode.Truncate, FileAccess.Write))
            {
                fs.Flush();
            }

            Sync();
        }

        public virtual void CreateDirectoryIfNotExists(string name)
        {
            if (!Directory.Exists(name))
            {
                Directory.CreateDirectory(name);
                Sync();
            }
        }

        public virtual string PathCombine(params string[] paths) => Path.Combine(paths);

        public virtual string StripName(string path) => Path.GetFileNameWithoutExtension(path);

        public virtual string[] GetFiles(string path)
        {
            // A missing directory yields an empty array rather than DirectoryNotFoundException.
            if (!Directory.Exists(path))
            {
                return new string[] {};
            }

            return Directory.GetFiles(path);
        }

        public virtual string[] GetFiles(string path, string searchPattern)
        {
            if (!Directory.Exists(path))
            {
                return new string[] { };
            }

            return Directory.GetFiles(path, searchPattern);
        }

        public string[] GetAbsoluteFilePaths(string path)
        {
            if (!Directory.Exists(path))
            {
                return new string[] { };
            }

            return Directory.EnumerateFiles(path).ToArray();
        }

        public virtual string[] GetFilesRecursive(string path, string searchPattern)
        {
            if (!Directory.Exists(path))
            {
                return new string[] { };
            }

            return Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
        }

        public virtual void WriteAllBytes(string filename, byte[] bytes)
        {
            // Creates the parent folder first so that writing to a new subfolder does not fail.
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
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("The path may not be null or whitespace.", nameof(path));
            }

            // For a bare name such as "a.txt" this is empty, so no folder is created and the
            // current directory is used.
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                CreateDirectoryIfNotExists(folder);
            }
        }

        public virtual byte[] ReadAllBytes(string path)
        {
            // Returns null for a missing file instead of throwing; callers must check for it.
            if (!File.Exists(path))
            {
                return null;
            }

            return File.ReadAllBytes(path);
        }

        public string ReadAllText(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            return File.ReadAllText(path);
        }

        public string[] ReadAllLines(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            return File.ReadAllLines(path);
        }

        public TextReader ReadText(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            return File.OpenText(path);
        }

        public DateTime? ReadLastWriteTimeUtc(string path)
        {
            var ts = File.GetLastWriteTimeUtc(path);
            // GetLastWriteTimeUtc returns this FromFileTimeUtc(0) value for a path that does not
            // exist, so null here means the file is missing.
            if (ts == DateTime.FromFileTimeUtc(0))
            {
                return null;
            }

            return ts;
        }

        public void CopyFile(string sourcePath, string destinationPath, bool overwrite)
        {
            // The destination folder is created only if the source exists; a missing source leaves
            // File.Copy to throw FileNotFoundException.
            if (FileExists(sourcePath))
            {
                CreateDirectoryForFile(destinationPath);
            }

            File.Copy(sourcePath, destinationPath, overwrite);
            Sync();
        }

        public void MoveFile(string sourcePath, string destinationPath, bool overwrite)
        {
            // If the copy throws, DeleteIfExists is never reached, so the source stays in place.
            CopyFile(sourcePath, destinationPath, overwrite);
            DeleteIfExists(sourcePath);
            Sync();
        }

        public void RenameFile(string sourcePath, string destinationPath, bool overwrite)
        {
            // File.Move without an overwrite flag throws when the destination exists, so that file
            // is removed first when overwrite is requested.
            if (overwrite && File.Exists(destinationPath))
            {
                File.Delete(destinationPath);
            }
            File.Move(sourcePath, destinationPath);
            Sync();
        }

        public Stream WriteStream(string path)
        {
            CreateDirectoryForFile(path);
            // File.Create creates the file or truncates an existing one; Sync is handed to the
            // wrapper together with the stream.
            return new SyncingStream(Sync, File.Create(path));
        }

        public Stream ReadStream(string path)
        {
            if (!FileExists(path))
            {
                return null;
            }

            // FileShare.Read lets other readers open the file at the same time, but not writers.
            return new SyncingStream(Sync, new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public ITempFile MakeTempFile()
        {
            // Path.GetTempFileName creates an empty, uniquely named file in the system temp
            // directory.
            var path = Path.GetTempFileName();
            return new TempFile(this, path);
        }

        public ITempFile MakeTempFile(string directory, string fileNamePrefix = null)
        {
            CreateDirectoryIfNotExists(directory);

            // The "N" format gives 32 hex digits without hyphens, so the name is ".tmp_" plus 32
            // hex digits, or with prefix "log" it is ".log.tmp_" plus 32 hex digits.
            var tmpFilePrefix = String.IsNullOrEmpty(fileNamePrefix)
                ? String.Format(".tmp_{0:N}", Guid.NewGuid())
                : String.Format(".{0}.tmp_{1:N}", fileNamePrefix, Guid.NewGuid());
            var path = Path.Combine(directory, tmpFilePrefix);

            // Writes an empty file so the path exists before the TempFile is handed out.
            File.WriteAllBytes(path, Array.Empty<byte>());

            return new TempFile(this, path);
        }

        private void SyncBtrfs()
        {
            // Skips when no shell was supplied or when the host is not POSIX.
            if (Shell != null && Shell.Environment.IsPosix)
            {
                Shell.RunCommand("sync");
            }
        }

        protected void Sync()
        {
            // Check and set happen under one lock, so only the first caller schedules a sync and
            // any later caller returns at once.
            lock (Lock)
            {
                if (_syncAlreadyTriggered)
                {
                    return;
                }
                _syncAlreadyTriggered = true;
            }

            // Runs in the background, so the caller is not blocked by the delay or by the command.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Thread.Sleep(SyncInterval);
                    SyncBtrfs();
                }
                finally
                {
                    lock (Lock)
                    {
                        // Cleared in finally so that a failing command still allows later syncs; a
                        // write made while the command is running returns early and does not
                        // schedule another sync.
                        _syncAlreadyTriggered = false;
                    }
                }
            });
        }

        public bool Link(string targetPath, string linkName)
        {
            if (Shell.Environment.IsPosix)
            {
                // -s makes a symbolic link, -f replaces an existing one, and -n treats an existing
                // link to a directory as a file so it is replaced rather than followed. Shell must
                // not be null here.
                return Shell.RunCommand("ln", "-sfn", targetPath, linkName).ExitCode == 0;
            }
            return false;
        }

        public int Chmod(string path, int mode)
        {
            // Off POSIX, returns 0 without changing anything; this reads RunEnvironment.Instance
            // rather than Shell.Environment.
            return RunEnvironment.Instance.IsPosix ? chmod(path, mode) : 0;
        }
    }
}
