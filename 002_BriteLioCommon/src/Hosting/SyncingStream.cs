/*
 * Wraps a FileStream so that flushing or closing it also runs a callback supplied by the caller,
 * after the file operation finishes, while every other member passes straight through to the inner
 * stream. FileSystem creates these wrappers with its Sync method as the callback. Stream.Dispose
 * calls Close, so a stream closed by a using block also ends in a sync.
 */
using System;
using System.IO;

namespace BriteLio.Common.Hosting
{
    public class SyncingStream : Stream
    {
        private readonly FileStream _fileStream;
        /// <summary>
        /// Runs only after the inner stream has finished its flush or close.
        /// </summary>
        private readonly Action _sync;

        public SyncingStream(Action sync, FileStream fileStream)
        {
            _fileStream = fileStream;
            _sync = sync;
        }

        public override void Flush()
        {
            _fileStream.Flush();
            _sync();
        }

        public override void Close()
        {
            _fileStream.Close();
            _sync();
        }

        /// <summary>
        /// Disposes only the inner stream and does not run the callback; the sync on disposal comes
        /// from the overridden Close.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _fileStream.Dispose();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _fileStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _fileStream.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _fileStream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _fileStream.Write(buffer, offset, count);
        }

        public override bool CanRead
        {
            get { return _fileStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return _fileStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return _fileStream.CanWrite; }
        }

        public override long Length
        {
            get { return _fileStream.Length; }
        }

        public override long Position
        {
            get { return _fileStream.Position; }
            set { _fileStream.Position = value; }
        }
    }
}
