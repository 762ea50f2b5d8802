/*
 * Wraps another Stream and passes every call through to it, writing each argument, returned value
 * and exception to a ConvenientLogger. Every member has the same shape: call the inner stream, log
 * the outcome, and on failure log the exception and rethrow it with a bare throw, which keeps the
 * original stack trace. Read and Write also log the transferred bytes decoded as UTF-8. That text
 * is built inside a lambda, so it is produced only when the logger evaluates it.
 */
using System;
using System.IO;
using System.Text;

using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Logs;

namespace DalroTo.PersonalPrinting.Protocol.Logging
{
    using IO = Stream;

    public class LoggingStream : IO
    {
        /// <summary>
        /// Target of every forwarded call; the constructor does not check it, so a null stream
        /// fails on the first member used.
        /// </summary>
        private IO dataStream;
        private ConvenientLogger log;
        public LoggingStream(IO dataStream, ILog log)
        {
            this.dataStream = dataStream;
            this.log = ConvenientLogger.CreateFor(log, this);
        }
        public override bool CanRead
        {
            get
            {
                try
                {
                    // The value is logged only after the inner call returns, so a throwing getter
                    // produces just a GetError entry.
                    bool can_read = this.dataStream.CanRead;
                    this.log.Write("CanRead.GetValue", can_read);
                    return can_read;
                }
                catch (Exception error)
                {
                    this.log.Write("CanRead.GetError", error);
                    throw;
                }
            }
        }
        public override bool CanSeek
        {
            get
            {
                try
                {
                    bool seek = this.dataStream.CanSeek;
                    this.log.Write("CanSeek.GetValue", seek);
                    return seek;
                }
                catch (Exception e)
                {
                    this.log.Write("CanSeek.GetError", e);
                    throw;
                }
            }
        }
        public override bool CanWrite
        {
            get
            {
                try
                {
                    bool val = this.dataStream.CanWrite;
                    this.log.Write("CanWrite.GetValue", val);
                    return val;
                }
                catch (Exception e)
                {
                    this.log.Write("CanWrite.GetError", e);
                    throw;
                }
            }
        }
        public override long Length
        {
            get
            {
                try
                {
                    // Length throws NotSupportedException on streams that cannot seek; that
                    // exception is logged as Length.GetError and rethrown unchanged.
                    long len = this.dataStream.Length;
                    this.log.Write("Length.GetValue", len);
                    return len;
                }
                catch (Exception e)
                {
                    this.log.Write("Length.GetError", e);
                    throw;
                }
            }
        }
        public override long Position
        {
            get
            {
                try
                {
                    long pos = this.dataStream.Position;
                    this.log.Write("Position.GetValue", pos);
                    return pos;
                }
                catch (Exception e)
                {
                    this.log.Write("Position.GetError", e);
                    throw;
                }
            }
            set
            {
                try
                {
                    this.dataStream.Position = value;
                    // Logged only after the assignment succeeds, so a SetValue entry means the
                    // inner position really changed.
                    this.log.Write("Position.SetValue", value);
                }
                catch (Exception e)
                {
                    this.log.Write("Position.SetError", e);
                    throw;
                }
            }
        }
        public override void Flush()
        {
            try
            {
                this.dataStream.Flush();
                this.log.Write("Flush.Done");
            }
            catch (Exception e)
            {
                this.log.Write("Flush.Error", e);
                throw;
            }
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                // -1 stands for a null buffer, so the log call itself cannot fail before the inner
                // Read reports the argument error.
                this.log.Write("Read.Buffer", (buffer == null) ? -1 : buffer.Length);
                this.log.Write("Read.Offset", offset);
                this.log.Write("Read.Count", count);
                int len = this.dataStream.Read(buffer, offset, count);
                this.log.Write("Read.Length", len);
                // Decodes only the len bytes actually read, starting at offset. For example, a
                // Read(buffer, 10, 100) that returns 4 logs bytes 10 to 13, and a return of 0 logs
                // an empty line. Multi-byte UTF-8 characters split across reads show as
                // replacement characters.
                this.log.Write("Read.Data", () => Environment.NewLine + Encoding.UTF8.GetString(buffer, offset, len));
                return len;
            }
            catch (Exception e)
            {
                this.log.Write("Read.Error", e);
                throw;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            try
            {
                // Both arguments are logged before the call, so a failing seek still leaves them
                // in the log.
                this.log.Write("Seek.Offset", offset);
                this.log.Write("Seek.Origin", origin);
                long pos = this.dataStream.Seek(offset, origin);
                this.log.Write("Seek.Position", pos);
                return pos;
            }
            catch (Exception e)
            {
                this.log.Write("Seek.Error", e);
                throw;
            }
        }
        public override void SetLength(long value)
        {
            try
            {
                // Logged before the call, unlike the Position setter, so the requested length
                // appears even when SetLength throws.
                this.log.Write("SetLength.Value", value);
                this.dataStream.SetLength(value);
            }
            catch (Exception e)
            {
                this.log.Write("SetLength.Error", e);
                throw;
            }
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                this.log.Write("Write.Buffer", (buffer == null) ? -1 : buffer.Length);
                this.log.Write("Write.Offset", offset);
                this.log.Write("Write.Count", count);
                // Logged before the inner Write, so the outgoing data is recorded even if the
                // write throws; it decodes all count bytes from offset.
                this.log.Write("Write.Data", () => Environment.NewLine + Encoding.UTF8.GetString(buffer, offset, count));
                this.dataStream.Write(buffer, offset, count);
            }
            catch (Exception e)
            {
                this.log.Write("Write.Error", e);
                throw;
            }
        }
    }
}
