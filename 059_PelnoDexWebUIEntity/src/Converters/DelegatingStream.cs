/*
 * Forwards every Stream member to the stream given at construction, so a subclass overrides just
 * the members it changes and passes the rest through. Stream's own single-byte, copy and async
 * members fall back on the synchronous Read and Write below, so they also reach the inner stream.
 */
using System;
using System.IO;

namespace PelnoDex.Web.UI.Entity.Converters
{
    /// <summary>
    /// Stream that hands every call to an inner stream; subclasses change single members.
    /// </summary>
    public abstract class DelegatingStream : Stream
    {
        protected DelegatingStream(Stream innerStream)
        {
            // Throwing here keeps InnerStream non-null for every member below.
            InnerStream = innerStream ?? throw new ArgumentNullException(nameof(innerStream));
        }

        protected Stream InnerStream { get; }

        public override bool CanRead => InnerStream.CanRead;

        public override bool CanSeek => InnerStream.CanSeek;

        public override bool CanWrite => InnerStream.CanWrite;

        public override long Length => InnerStream.Length;

        public override long Position
        {
            get => InnerStream.Position;
            set => InnerStream.Position = value;
        }

        public override void Flush() => InnerStream.Flush();

        public override int Read(byte[] buffer, int offset, int count) => InnerStream.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => InnerStream.Seek(offset, origin);

        public override void SetLength(long value) => InnerStream.SetLength(value);

        public override void Write(byte[] buffer, int offset, int count) => InnerStream.Write(buffer, offset, count);

        /// <summary>
        /// Stream.Dispose calls Close, so disposing the wrapper also closes the inner stream.
        /// </summary>
        public override void Close() => InnerStream.Close();
    }
}
