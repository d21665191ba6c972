/*
 * Implements IDBConnectionFactory with a GetConnection that throws NotSupportedException for any
 * database name, so no SQLite connection is ever opened.
 */
using SQLite;
using System;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockDBConnectionFactory : IDBConnectionFactory
    {
        public SQLiteConnectionWithLock GetConnection(string dbName)
        {
            throw new NotSupportedException();
        }
    }
}
