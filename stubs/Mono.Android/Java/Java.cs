// Stand-in for the Java base types of Mono.Android: every platform object is a Java.Lang.Object.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        static long _lastHandle;

        public Object()
        {
        }

        /// <summary>
        /// Both arguments are ignored, and Handle still gets a fresh counter value. The real
        /// constructor wraps the Java object behind the given handle.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        /// <summary>The Java peer's handle: set while the object lives, zero once it is disposed.</summary>
        public IntPtr Handle { get; private set; } = new IntPtr(System.Threading.Interlocked.Increment(ref _lastHandle));

        /// <summary>An array handed to Java as one object (a value callback's result).</summary>
        public static implicit operator Object(Object[] value) => value == null ? null : new ObjectArray(value);

        public void Dispose()
        {
            Dispose(true);
            Handle = IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        /// <summary>
        /// Writes to the .NET debug output, whereas the real call prints the Java stack trace to
        /// standard error.
        /// </summary>
        public void PrintStackTrace() => System.Diagnostics.Debug.WriteLine(this);
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    sealed class ObjectArray : Object
    {
        public ObjectArray(Object[] items)
        {
            Items = items;
        }

        public Object[] Items { get; }

        public override string ToString() => string.Join(", ", (object[])Items);
    }

    public interface ICharSequence
    {
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String() : this("")
        {
        }

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }
}

namespace Java.IO
{
    /// <summary>A path on the device's disk.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            // GetFullPath also folds "." and ".." segments, which Java's getAbsolutePath keeps.
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// <summary>Names the app's Resource class, so the platform can map resource ids to names.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}
