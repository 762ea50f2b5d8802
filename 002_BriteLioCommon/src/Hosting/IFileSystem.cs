using System.IO;

namespace BriteLio.Common.Hosting
{
    public interface IFileSystem
    {
        void CopyFile(string sourcePath, string destinationPath, bool overwrite);
        void MoveFile(string sourcePath, string destinationPath, bool overwrite);

        void RenameFile(string sourcePath, string destinationPath, bool overwrite);

        void CreateDirectoryIfNotExists(string path);
        void CreateDirectoryForFile(string path);

        void DeleteIfExists(string path);

        bool FileExists(string path);
        long FileLength(string exportPath);

        string[] GetFiles(string path);
        string[] GetFiles(string path, string searchPattern);
        
        /// <summary>
        /// Gets all file paths as absolute path for the specified directory
        /// </summary>
        /// <param name="path">Path to the directory</param>
        /// <returns>Returns all file paths as the absolute path</returns>
        string[] GetAbsoluteFilePaths(string path);

        string[] GetFilesRecursive(string path, string searchPattern);

        string PathCombine(params string[] paths);

        byte[] ReadAllBytes(string path);

        string[] ReadAllLines(string path);

        string ReadAllText(string path);

        Stream ReadStream(string path);

        /// <summary>
        /// Stream and TextReader are IDisposable; callers must dispose what these return.
        /// </summary>
        TextReader ReadText(string path);

        /// <summary>
        /// Gets the <see cref="System.DateTime"/> that represents the UTC datetime that the file was last
        /// last written to.
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns><see cref="System.DateTime"/> that the file was last written to.  Will be <see cref="System.DateTimeKind.Utc"/></returns>
        /// <remarks>
        /// This uses <see cref="File.GetLastWriteTimeUtc(string)"/> internally, with the exception that if the file 
        /// didn't exist then <c>null</c> will be returned instead of <see cref="System.DateTime.MinValue"/>.
        /// </remarks>
        System.DateTime? ReadLastWriteTimeUtc(string path);

        string StripName(string path);

        void WriteAllBytes(string path, byte[] bytes);

        void WriteAllText(string path, string data);

        void AppendAllText(string path, string data);

        void TruncateFile(string path);

        Stream WriteStream(string path);

        ITempFile MakeTempFile();
        /// <summary>
        /// ITempFile is IDisposable; dispose it once the file is no longer needed.
        /// </summary>
        ITempFile MakeTempFile(string directory, string fileNamePrefix = null);

        bool Link(string targetPath, string linkName);

        /// <summary>
        /// mode is a Unix permission value and C# has no octal literals: 644 octal is 420 decimal,
        /// or Convert.ToInt32("644", 8).
        /// </summary>
        int Chmod(string pathname, int mode);
    }
}
