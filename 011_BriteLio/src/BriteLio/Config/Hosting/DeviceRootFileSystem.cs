using System;
using System.IO;
using System.Linq;
using BriteLio.Common.Hosting;

namespace BriteLio.Config.Hosting
{
    /// <summary>
    /// Stand-in for the device's file tree (no hub can be had here): every absolute path the service
    /// reads or writes is taken inside the folder that the DeviceRoot setting names, so /etc/ntp.conf
    /// becomes {root}/etc/ntp.conf. Paths already inside the root, and the service's own files beside
    /// its assembly, are left as they are. The work is done by the FileSystem it wraps.
    /// </summary>
    public class DeviceRootFileSystem : IFileSystem
    {
        private readonly IFileSystem _fs;
        private readonly string _root;

        public DeviceRootFileSystem(IFileSystem fs, string root)
        {
            _fs = fs;
            _root = Path.GetFullPath(root).TrimEnd('/');
        }

        public string Map(string path) =>
            path != null && Path.IsPathRooted(path) && !path.StartsWith(_root + "/") && !path.StartsWith(AppContext.BaseDirectory)
                ? _root + path
                : path;

        public void CopyFile(string sourcePath, string destinationPath, bool overwrite) => _fs.CopyFile(Map(sourcePath), Map(destinationPath), overwrite);
        public void MoveFile(string sourcePath, string destinationPath, bool overwrite) => _fs.MoveFile(Map(sourcePath), Map(destinationPath), overwrite);
        public void RenameFile(string sourcePath, string destinationPath, bool overwrite) => _fs.RenameFile(Map(sourcePath), Map(destinationPath), overwrite);
        public void CreateDirectoryIfNotExists(string path) => _fs.CreateDirectoryIfNotExists(Map(path));
        public void CreateDirectoryForFile(string path) => _fs.CreateDirectoryForFile(Map(path));
        public void DeleteIfExists(string path) => _fs.DeleteIfExists(Map(path));
        public bool FileExists(string path) => _fs.FileExists(Map(path));
        public long FileLength(string exportPath) => _fs.FileLength(Map(exportPath));
        public string[] GetFiles(string path) => _fs.GetFiles(Map(path));
        public string[] GetFiles(string path, string searchPattern) => _fs.GetFiles(Map(path), searchPattern);
        /// <summary>
        /// The device's own paths (/dev/lp/by-path/...), as a hub lists them to its users.
        /// </summary>
        public string[] GetAbsoluteFilePaths(string path) =>
            _fs.GetAbsoluteFilePaths(Map(path)).Select(p => p.StartsWith(_root + "/") ? p.Substring(_root.Length) : p).ToArray();
        public string[] GetFilesRecursive(string path, string searchPattern) => _fs.GetFilesRecursive(Map(path), searchPattern);
        public string PathCombine(params string[] paths) => _fs.PathCombine(paths);
        public byte[] ReadAllBytes(string path) => _fs.ReadAllBytes(Map(path));
        public string[] ReadAllLines(string path) => _fs.ReadAllLines(Map(path));
        public string ReadAllText(string path) => _fs.ReadAllText(Map(path));
        public Stream ReadStream(string path) => _fs.ReadStream(Map(path));
        public TextReader ReadText(string path) => _fs.ReadText(Map(path));
        public DateTime? ReadLastWriteTimeUtc(string path) => _fs.ReadLastWriteTimeUtc(Map(path));
        public string StripName(string path) => _fs.StripName(path);
        public void WriteAllBytes(string path, byte[] bytes) => _fs.WriteAllBytes(Map(path), bytes);
        public void WriteAllText(string path, string data) => _fs.WriteAllText(Map(path), data);
        public void AppendAllText(string path, string data) => _fs.AppendAllText(Map(path), data);
        public void TruncateFile(string path) => _fs.TruncateFile(Map(path));
        public Stream WriteStream(string path) => _fs.WriteStream(Map(path));
        public ITempFile MakeTempFile() => _fs.MakeTempFile(Map(Path.GetTempPath()));
        public ITempFile MakeTempFile(string directory, string fileNamePrefix = null) => _fs.MakeTempFile(Map(directory), fileNamePrefix);
        public bool Link(string targetPath, string linkName) => _fs.Link(Map(targetPath), Map(linkName));
        public int Chmod(string pathname, int mode) => _fs.Chmod(Map(pathname), mode);
    }
}
