/*
 * Caches SQLite async connections per database name in a static dictionary shared by every
 * instance, opening new ones through a platform service resolved once. GetConnection returns the
 * cached connection when present, otherwise opens, caches and returns one, or logs and returns
 * null if opening throws. Disposing any instance clears that shared cache for all instances.
 */
using ValroNix.Core.Data.Interfaces;
using SQLite;
using System;
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace ValroNix.Core.Utilities
{
    public class SQLiteConnectionHelper : IDisposable
    {
        /// <summary>
        /// Resolved once in the static constructor, before any instance method can run.
        /// </summary>
        private static readonly ISQLiteAsync _sqliteAsync;
        private static readonly ConcurrentDictionary<string, SQLiteAsyncConnection> _cachedConnections;

        private bool _disposed;

        static SQLiteConnectionHelper()
        {
            _cachedConnections = new ConcurrentDictionary<string, SQLiteAsyncConnection>();
            _sqliteAsync = DependencyService.Get<ISQLiteAsync>();
        }

        /// <summary>
        /// Callers must handle null, which is returned when the platform call throws; skipBackup is
        /// only passed through.
        /// </summary>
        public SQLiteAsyncConnection GetConnection(string dbName, bool skipBackup = true)
        {
            if (_cachedConnections.ContainsKey(dbName))
            {
                return _cachedConnections[dbName];
            }

            SQLiteAsyncConnection conn;
            try
            {
                conn = _sqliteAsync.GetConnection(dbName, skipBackup);
            }
            catch (Exception ex)
            {
                ErrorLogger.ReportError(ex, @"SQLiteConnectionHelper.cs", "GetConnection", "Cannot get connection for db " + dbName);
                return null;
            }
			

			// If another caller cached this name first, that cached connection is returned and
			// the connection opened here is left uncached.
			if (!_cachedConnections.TryAdd(dbName, conn))
			{
				return _cachedConnections.GetOrAdd(dbName, conn);
			}

			return conn;
		}


        public bool CachedConnectionFound(string dbName)
        {
            return _cachedConnections.ContainsKey(dbName);
        }

        /// <summary>
        /// Delegates directly to the platform service without touching the connection cache.
        /// </summary>
        public void MigrateMostRecentConnectionfile(string dbPattern, string dbName)
        {
            _sqliteAsync.MigrateMostRecentConnectionfile(dbPattern, dbName);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The dictionary is static, so this empties the cache seen by every other instance
                // too, and later GetConnection calls open fresh connections.
                _cachedConnections.Clear();
            }

            _disposed = true;
        }
    }

}
