using System;
using System.IO;
using System.Linq;
using ValroNix.Core.Data.Interfaces;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(ValroNix.Droid.Data.SQLiteAsyncAndroid))]

namespace ValroNix.Droid.Data
{
	public class SQLiteAsyncAndroid : ISQLiteAsync
    {
        private static readonly Func<string, SQLiteAsyncConnection> _connectionFactory = path =>
	    {
	        // FullMutex serialises access to the one connection across threads.
	        const SQLiteOpenFlags flags =
	            SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create |
	            SQLiteOpenFlags.FullMutex;

	        var connection = new SQLiteAsyncConnection(path, flags, false);

	        // Set a busy handler to wait up to the number of milliseconds before
	        // telling the caller that the database is locked. See the following
	        // for more information about transaction mode:
	        //
	        // http://www.sqlite.org/lang_transaction.html.
	        //
	        // The need for a busy handler is described by the following article:
	        //
	        // http://stackoverflow.com/a/3272176/52749
	        //
            connection.ExecuteScalarAsync<string>("PRAGMA busy_timeout = 300");

	        return connection;
        };

	    public SQLiteAsyncConnection GetConnection(string dbName, bool skipBackup)
	    {
	        return _connectionFactory(GetDatabaseFilePath(dbName));
	    }

        /// <summary>
        /// Renames the newest file that matches dbPattern to dbName once, then deletes the other
        /// matches.
        /// </summary>
        public void MigrateMostRecentConnectionfile(string dbPattern, string dbName)
        {
            var destinationPath = GetDatabaseFilePath(dbName);

            // If the file has already been created and the destinationPath exists,
            // then return.

            if (File.Exists(destinationPath))
            {
                return;
            }

            // Get all files in the database folder 
            var files = GetDatabaseFolderFiles(dbPattern);

            // The most recent db file as the first result. Use this as the source
            // file for the migration.

            var latestFile = files.FirstOrDefault();

            if (latestFile == null)
            {
                return;
            }

            // MoveTo updates latestFile in place, and it is still the same object in files, so the
            // reference check below skips it.
            latestFile.MoveTo(destinationPath);

            try
            {
                // Cleanup old db files.

                foreach (var datafile in files)
                {
                    if (datafile == latestFile)
                        continue;

                    // Cleanup is best effort: a failed delete stops the loop, and the exception is
                    // swallowed.
                    datafile.Delete();
                }
            }
            catch (IOException)
            {
                // Ignore possible IOExceptions while trying to delete the other db files.
            }
            catch (Exception)
            {
                // Ignore any other failure while trying to delete the other db files.
            }
        }

        private static string GetDatabaseFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        private static FileInfo[] GetDatabaseFolderFiles(string dbPattern)
        {
	        var orderedFiles = new DirectoryInfo(GetDatabaseFolder())
		        .GetFiles(dbPattern, SearchOption.TopDirectoryOnly)
		        .OrderByDescending(f => f.LastWriteTimeUtc);
	        
            return orderedFiles.ToArray();
        }


        private static string GetDatabaseFilePath(string dbName)
        {
            return Path.Combine(GetDatabaseFolder(), dbName);
        }
    }
}
