using System;
using System.IO;
using SQLite;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Opens the named database file in the app's data folder, creating it if needed.
    /// </summary>
    public class DBConnectionFactory : IDBConnectionFactory
    {
        public SQLiteConnectionWithLock GetConnection(string dbName)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            return new SQLiteConnectionWithLock(new SQLiteConnectionString(path));
        }
    }
}
