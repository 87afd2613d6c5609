/*
 * Runs async SQLite work one operation at a time behind a single shared semaphore, and maps entity
 * class names to table names. Callers pass their work to ExecuteAsync. ExecuteAsync first asks
 * EnsureConnectionIsInitialized whether a connection is ready, then runs the work while holding
 * the lock, and releases the lock even when the work throws. The lock has one slot and is not
 * reentrant, so work passed to ExecuteAsync must not call ExecuteAsync or TableExistsAsync itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.Core.Utilities;
using SQLite;

namespace ValroNix.Core.Data.DataAccess.Common
{
    public abstract class BaseDataAccess
    {
        #region CONSTANTS

        // ReSharper disable once InconsistentNaming
        protected static readonly SemaphoreSlim LockerSlim = new SemaphoreSlim(1, 1);

        // application-ish prefix for Table names, classnames for this will use the string 
        public const string ClassTablePrefix = "Db";

        // DB Tablename prefix to use for an even deeper distinction.  Empty string for now.
        public const string DbTablePrefix = "";

        #endregion

        #region PROPERTIES

        internal SQLiteAsyncConnection Connection { get; set; }

        protected static SQLiteConnectionHelper SQLiteConnectionHelper { get; private set; } = new SQLiteConnectionHelper();

        #endregion

        #region METHODS

        /// <summary>
        /// Strips the class prefix ignoring case, so "DbDrug" and "DBDrug" both map to "Drug",
        /// while "Drug" stays as it is.
        /// </summary>
        public string GetMapping<T>()
        {
            var typeName = typeof(T).Name;
            if (typeName.StartsWith(ClassTablePrefix, StringComparison.OrdinalIgnoreCase))
            {
                typeName = typeName.Substring(ClassTablePrefix.Length);
            }
            typeName = typeName ?? "";
            return typeName;
        }

        /// <summary>
        /// Returns true only when sqlite_master lists a table with the mapped name. The name is
        /// bound as a parameter, and any scalar other than 1 counts as false.
        /// </summary>
        protected async Task<bool> TableExistsAsync<T>()
        {
            var tableName = GetMapping<T>();

            await LockerSlim.WaitAsync();
            try
            {
                // moderately efficient, per http://stackoverflow.com/questions/948730/check-if-a-table-exists-in-an-sqlite-database
                return 1 == await Connection.ExecuteScalarAsync<int>($"SELECT 1 FROM sqlite_master WHERE type='table' AND name=?", tableName);
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> doExecute)
        {
            // When no connection is ready this returns default(TResult), such as null, 0 or false,
            // without taking the lock.
            var connectionReady = await EnsureConnectionIsInitialized();

            if( !connectionReady )
                return default(TResult);

            await LockerSlim.WaitAsync();

            try
            {
                // Checked again under the lock, because Connection has a setter and may have
                // changed while this call waited.
                if ( Connection == null )
                    return default(TResult);

                var result = await doExecute();

                return result;
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task ExecuteAsync(Func<Task> doExecute)
        {
            var connectionReady = await EnsureConnectionIsInitialized();

            if( !connectionReady )
                return;

            await LockerSlim.WaitAsync();

            try
            {
                if ( Connection == null )
                    return;

                await doExecute();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public virtual async Task<bool> EnsureConnectionIsInitialized()
        {
            var result = await Task.FromResult(Connection != null);

            return result;
        }

        #endregion

    }
}
