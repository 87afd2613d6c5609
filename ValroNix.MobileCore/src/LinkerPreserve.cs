/*
 * Marks a class Preserve whose static constructor names the SQLite blob cache type and throws if
 * it is ever run.
 */
using Akavache.Sqlite3;
using System;

namespace ValroNix.MobileCore
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve ()
        {
            throw new Exception (typeof (SQLitePersistentBlobCache).FullName);
        }
    }

    public class PreserveAttribute : Attribute
    {
    }
}
