/*
 * Opening a Database opens or creates the SQLite file at DbConstants.DatabasePath for reading and
 * writing, then ensures the Model table exists.
 */
using SQLite;

namespace ZenreLia
{
    public class Database
    {
        public SQLiteConnection Connection { get; set; }

        public Database()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The Create flag makes the file on first run instead of failing.
            Connection = new SQLiteConnection(DbConstants.DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
            /// Creates the table
            Connection.CreateTable<Model>();
        }

    }
}
