using System;
using System.IO;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenreLia.Tests
{
    // One start of the app through the host, as a phone with its own settings file and device id.
    public sealed class Session : IDisposable
    {
        public readonly Host.Host Host = new Host.Host();
        public readonly string Device;
        public readonly string Folder;
        private readonly StringWriter output = new StringWriter();

        // A new phone agrees to the About text and takes its first daily reward.
        public Session(bool firstOpen = true, string device = null, string folder = null)
        {
            Device = device ?? "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            Console.SetOut(output);
            Host.Start(Device);
            if (firstOpen)
                Line("1", "1");
        }

        // Types the lines and returns what was printed since the last call.
        public string Line(params string[] lines)
        {
            foreach (string line in lines)
                Host.Line(line);
            string text = output.ToString();
            output.GetStringBuilder().Clear();
            return text;
        }

        // The game server's database typed into Settings and saved.
        public string Connect() => Line("type Entry_ip 127.0.0.1", "type Entry_username mta", "type Entry_database mta", "type Entry_port 3306",
            "type Entry_password mta", "type Entry_Serverip_Port 127.0.0.1:22003", "type Entry_Token demo-token", "click btn_showstats");

        public static object Game(string sql, object value = null) => Query("server=127.0.0.1;user=mta;password=mta;database=mta", sql, value);

        public static object Backend(string sql, object value = null) => Query("server=127.0.0.1;user=ZenreLia;password=YOUR_DB_PASSWORD;database=ZenreLia", sql, value);

        private static object Query(string connection, string sql, object value)
        {
            using var conn = new MySqlConnection(connection);
            conn.Open();
            using var cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@value", value);
            return cmd.ExecuteScalar();
        }

        public void Dispose()
        {
            Host.Stop();
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
    }
}
