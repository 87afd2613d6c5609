using System;
using Android.Runtime;
using Akavache.Sqlite3;

namespace ValroNix.Droid
{
    /// <summary>
    /// Types and/or methods referenced by Monodroid.dll which needs to be preserved by the
    /// linker.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        /// <summary>
        /// The typeof reference keeps SQLitePersistentBlobCache from being linked away; running
        /// this constructor always throws.
        /// </summary>
        static LinkerPreserve() { throw new Exception(typeof(SQLitePersistentBlobCache).FullName); }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
    }
}
