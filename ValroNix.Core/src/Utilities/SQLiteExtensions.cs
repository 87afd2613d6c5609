using System.Threading.Tasks;
using SQLite;

namespace ValroNix.Core.Utilities
{
    public static class SQLiteExtensions
    {
        /// <summary>
        /// Creates the table of T when it is missing; an existing table keeps its rows and gains any
        /// new columns.
        /// </summary>
        public static Task<CreateTableResult> CreateTableIfNotExistsAsync<T>(this SQLiteAsyncConnection connection) where T : new()
        {
            return connection.CreateTableAsync<T>();
        }
    }
}
