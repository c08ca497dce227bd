using SQLite;

namespace ZenreLia
{
    public class Database2
    {
        public SQLiteConnection Connection { get; }

        public Database2()
        {
            Connection = new SQLiteConnection(DbConstants2.DatabasePath);
            /// Creates the table
            Connection.CreateTable<Model>();
        }

    }
}
