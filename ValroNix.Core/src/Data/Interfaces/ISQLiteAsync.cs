using SQLite;

namespace ValroNix.Core.Data.Interfaces
{
    // Reference on how to create a Shared Service with Dependency Services
    // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/dependency-service/shared-interface-implementation

    public interface ISQLiteAsync
    {
        /// <summary>
        /// dbName can be a formatted name such as UserData_7.db3.
        /// </summary>
        SQLiteAsyncConnection GetConnection(string dbName, bool skipBackup);
        /// <summary>
        /// Takes a wildcard pattern, as in LegacyUserDbNamePattern, and a plain file name.
        /// </summary>
        void MigrateMostRecentConnectionfile(string dbPattern, string dbName);
    }
}
