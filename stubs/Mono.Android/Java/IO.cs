// Stand-in for Java.IO's byte streams over real files: FileInputStream reads a file (a missing one throws
// FileNotFoundException), FileOutputStream writes to a file descriptor (such as the one a print job
// hands its adapter); Read gives -1 at the end, as Java does.
using System.IO;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>An open file, as the platform hands it out.</summary>
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }
    }

    public abstract class InputStream : Java.Lang.Object
    {
        readonly Stream _stream;

        internal InputStream(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>Reads up to b.Length bytes; -1 at the end of the stream.</summary>
        public int Read(byte[] b)
        {
            var read = Call(() => _stream.Read(b, 0, b.Length));
            return read == 0 && b.Length > 0 ? -1 : read;
        }

        public void Close() => _stream.Dispose();

        internal static T Call<T>(System.Func<T> io)
        {
            try
            {
                return io();
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message);
            }
            catch (System.ObjectDisposedException)
            {
                throw new IOException("Stream Closed");
            }
        }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        readonly Stream _stream;

        internal OutputStream(Stream stream)
        {
            _stream = stream;
        }

        public void Write(byte[] buffer, int offset, int count) => InputStream.Call(() =>
        {
            _stream.Write(buffer, offset, count);
            return 0;
        });

        public void Close() => _stream.Dispose();
    }

    public class FileInputStream : InputStream
    {
        public FileInputStream(string name) : base(Open(name))
        {
        }

        static Stream Open(string name) => System.IO.File.Exists(name)
            ? new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
            : throw new FileNotFoundException(name + " (No such file or directory)");
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(FileDescriptor fdObj) : base(fdObj.Stream)
        {
        }
    }
}
