/*
 * Wraps an existing System.IO.Stream as a VfsStream under a caller-supplied name, forwarding every
 * read, write, seek, length and flush call to the inner stream. The proxy keeps no buffer or
 * cursor of its own, so all stream state lives in the wrapped object. Disposing the proxy also
 * disposes the inner stream, so the proxy takes ownership of it.
 */
namespace CourseEngine.Core.VFS
{
    #region Using Directives

    using System.IO;

    using Stream = System.IO.Stream;

    using System.Runtime.CompilerServices;

    #endregion

    public class VfsProxyStream : VfsStream
    {

        /// <summary>
        /// Stored as given; only Dispose guards against null, while every other member dereferences
        /// it directly.
        /// </summary>
        private System.IO.Stream _Stream = null; 

        private string _Name = null; 

        protected System.IO.Stream Stream
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _Stream; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VfsProxyStream(System.IO.Stream stream, string name) : base()
        {
           _Stream = stream;
           // Neither argument is checked, so a null name is returned unchanged by Name.
           _Name = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose( bool disposing )
        {
            // The inner stream is released only on an explicit Dispose; on the finalizer path
            // (disposing false) it is left alone, and the base cleanup runs in both cases.
            if (disposing)
                _Stream?.Dispose();
            base.Dispose(disposing);
        }

        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _Name ;
            }
        }

        public override bool CanRead
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Stream.CanRead; }
        }

        public override bool CanSeek
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Stream.CanSeek; }
        }

        public override bool CanWrite
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Stream.CanWrite; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Flush()
        {
            Stream.Flush();
        }

        public override long Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Stream.Length; }
        }

        /// <summary>
        /// Position and Seek both move the inner stream's cursor, so moves made through either the
        /// proxy or the inner stream show up in both.
        /// </summary>
        public override long Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Stream.Position; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Stream.Position = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Read(byte[] buffer, int offset, int count)
        {
            // May return fewer bytes than requested, and 0 at end of stream, exactly as the inner
            // stream does.
            return Stream.Read(buffer, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override long Seek(long offset, SeekOrigin origin)
        {
            return Stream.Seek(offset, origin);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetLength(long value)
        {
            Stream.SetLength(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Write(byte[] buffer, int offset, int count)
        {
            Stream.Write(buffer, offset, count);
        }
    }
}
