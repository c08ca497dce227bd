namespace ZenreLia
{
    class Database2
    {
        public SQLite.SQLiteConnection Connection { get; set; }

        public Database2()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Create makes the file on first run; true stores DateTime as ticks.
            Connection = new SQLite.SQLiteConnection(DbConstants2.DatabasePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create, true);
            Connection.CreateTable<Model>();
        }
    }
}
