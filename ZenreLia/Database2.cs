using SQLite;

namespace ZenreLia
{
    public class Database2
    {
        public SQLiteConnection Connection { get; set; }

        public Database2()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Create makes the file on first run; true stores DateTime as ticks.
            Connection = new SQLiteConnection(DbConstants2.DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
            /// Creates the table
            Connection.CreateTable<Model>();
        }

    }
}
