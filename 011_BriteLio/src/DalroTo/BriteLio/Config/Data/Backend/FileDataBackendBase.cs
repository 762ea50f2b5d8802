/*
 * Ties a data backend to one file path and gives subclasses small helpers that read, write, check
 * and delete that file through IFileSystem. The path is fixed at construction and cannot change.
 * The read helpers turn a null result from the file system into an empty string or an empty array,
 * so callers can parse the content without null checks.
 */
using System;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Config.Data.Backend
{
    public abstract class FileDataBackendBase<TObj> 
        : DataBackendBase<TObj>
        where TObj : class, new()
    {
        #region Log strings

        private enum L
        {
            Write
        }

        #endregion
        
        protected readonly IFileSystem _fs;

        protected readonly ILogHandler _log;

        protected FileDataBackendBase(ILogService logService, IFileSystem fs, string path)
        {
            if (fs == null)
            {
                throw new ArgumentNullException(nameof(fs));
            }

            // An empty path is also rejected, with ArgumentNullException.
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            _fs  = fs;
            Path = path;
            _log = logService.GetHandler(this);
        }

        public String Path { get; }

        protected Boolean Exists => _fs.FileExists(Path);

        protected void DeleteFile()
        {
            _fs.DeleteIfExists(Path);
        }

        protected void SetFileText(String text)
        {
            _fs.WriteAllText(Path, text);
        }

        protected String GetFileText()
        {
            return _fs.ReadAllText(Path) ?? String.Empty;
        }

        protected String[] GetFileLines()
        {
            return _fs.ReadAllLines(Path) ?? new String[0];
        }
    }
}
