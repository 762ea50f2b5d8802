/*
 * Adds file access to the cached backend. Subclasses read and write the text file at Path through
 * the injected IFileSystem. Each read, write and delete holds a lock object looked up by path, so
 * backends of the same type on one file take turns.
 */
using System;
using System.Collections.Concurrent;
using BriteLio.Common;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;

namespace BriteLio.Config.Data.Backend;

public abstract class FileDataBackendBase<TObj> : DataBackendBase<TObj> where TObj : class, new()
{
    /// <summary>
    /// This is static inside a generic class, so there is one dictionary per TObj. Locks are shared
    /// only between instances with the same path and the same TObj.
    /// </summary>
    private static readonly ConcurrentDictionary<string, object> Locks = new();
    protected readonly IFileSystem _fs;
    protected readonly ILogHandler _log;
    public string Path { get; }
    protected bool Exists => this._fs.FileExists(this.Path);

    protected FileDataBackendBase(ILogService logService, IFileSystem fs, string path) {
        if (fs == null) throw new ArgumentNullException(nameof (fs));
        if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof (path));
        this._fs = fs;
        this.Path = path;
        this._log = logService.GetHandler<FileDataBackendBase<TObj>>(this);
        // TryAdd keeps the first lock object for a path, so later instances on that path reuse it.
        Locks.TryAdd(this.Path, new object());
    }
    
    protected void DeleteFile() {
        lock (Locks[this.Path]) this._fs.DeleteIfExists(this.Path);
    }

    protected void SetFileText(string text) {
        lock (Locks[this.Path]) {
            this._log.Information(new { this.Path });
            this._fs.WriteAllText(this.Path, text);
        }
    }

    protected string GetFileText() {
        lock (Locks[this.Path]) return this._fs.ReadAllText(this.Path) ?? string.Empty;
    }

    protected string[] GetFileLines() {
        lock (Locks[this.Path]) return this._fs.ReadAllLines(this.Path) ?? Array.Empty<string>();
    }
}
