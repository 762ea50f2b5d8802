/*
 * Owns a path on an IFileSystem and deletes that file when disposed or finalized, at most once.
 */
using System;
using System.Threading;

namespace BriteLio.Common.Hosting
{
    // a temp file if disposed releases the file too
    public sealed class TempFile : ITempFile
    {
        private readonly IFileSystem _fs;
        private int _dispose;

        public TempFile(IFileSystem fs, string path)
        {
            if (fs == null) throw new ArgumentNullException(nameof(fs));
            if (path == null) throw new ArgumentNullException(nameof(path));
            _fs = fs;
            Path = path;
        }

        public string Path { get; }

        ~TempFile()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The Interlocked counter lets only the first of Dispose and the finalizer delete the
            // file; any later call returns at once.
            if (1 != Interlocked.Increment(ref _dispose)) return;
            // Deletion errors are swallowed so neither path throws.
            try
            {
                _fs.DeleteIfExists(Path);
            }
            catch
            {
            }
        }
    }
}
