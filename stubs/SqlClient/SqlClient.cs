// Stand-in for SQL Server (System.Data.SqlClient): the members the program calls, handing each
// T-SQL command on to PostgreSQL through Npgsql after TSql.ToPostgres has rewritten it.
using System.Collections.Generic;
using System.Globalization;
using Npgsql;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal readonly NpgsqlConnection Pg;
        internal readonly string Database;
        // Table and column names of the database, lower case to the case they were created with.
        internal Dictionary<string, string> Names = new Dictionary<string, string>();

        /// <summary>Reads Server ("host" or "host,port") and database; the PostgreSQL user and
        /// password come from PGUSER/PGPASSWORD or local trust.</summary>
        public SqlConnection(string connectionString)
        {
            var pg = new NpgsqlConnectionStringBuilder();
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant(), value = part.Substring(eq + 1).Trim();
                // Only the server and database keys are read; User ID, Password, Integrated
                // Security and the rest are passed over, whereas SqlClient uses them and throws
                // ArgumentException on a keyword it does not know.
                if (key == "server" || key == "data source")
                {
                    // Only "host" or "host,port" is understood; a named instance such as
                    // "host\instance" or a "tcp:" prefix, which SqlClient accepts, ends up here as
                    // part of the host name.
                    string[] hostPort = value.Split(',');
                    pg.Host = hostPort[0];
                    if (hostPort.Length > 1) pg.Port = int.Parse(hostPort[1]);
                }
                else if (key == "database" || key == "initial catalog") pg.Database = Database = value;
            }
            pg.Username = Environment.GetEnvironmentVariable("PGUSER") ?? Environment.UserName;
            pg.Password = Environment.GetEnvironmentVariable("PGPASSWORD");
            Pg = new NpgsqlConnection(pg.ConnectionString);
        }

        public void Open()
        {
            Pg.Open();
            // Dates are sent as DateTime.ToString() text, so PostgreSQL reads them in the same order.
            string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLowerInvariant();
            string order = pattern.StartsWith("d") ? "DMY" : pattern.StartsWith("y") ? "YMD" : "MDY";
            using (var set = new NpgsqlCommand("SET DateStyle = 'ISO, " + order + "'", Pg)) set.ExecuteNonQuery();
            LoadNames();
        }

        internal void LoadNames()
        {
            var names = new Dictionary<string, string>();
            using (var cmd = new NpgsqlCommand("SELECT table_name, column_name FROM information_schema.columns WHERE table_schema = current_schema()", Pg))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    names[reader.GetString(0).ToLowerInvariant()] = reader.GetString(0);
                    names[reader.GetString(1).ToLowerInvariant()] = reader.GetString(1);
                }
            Names = names;
        }

        public void Close() => Pg.Close();

        public void Dispose() => Pg.Dispose();
    }

    public sealed class SqlCommand
    {
        private readonly string text;
        private readonly SqlConnection connection;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            text = cmdText;
            this.connection = connection;
        }

        private NpgsqlCommand Build(string method)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new InvalidOperationException(method + ": CommandText property has not been initialized");
            return new NpgsqlCommand(TSql.ToPostgres(text, connection.Database, connection.Names), connection.Pg);
        }

        public int ExecuteNonQuery()
        {
            using (var cmd = Build("ExecuteNonQuery"))
            {
                int rows = cmd.ExecuteNonQuery();
                if (TSql.ChangesSchema(text)) connection.LoadNames();
                return rows;
            }
        }

        public SqlDataReader ExecuteReader() => new SqlDataReader(Build("ExecuteReader").ExecuteReader());
    }

    public sealed class SqlDataReader : IDisposable
    {
        private readonly NpgsqlDataReader reader;

        internal SqlDataReader(NpgsqlDataReader reader) => this.reader = reader;

        public int FieldCount => reader.FieldCount;
        public object this[int i] => reader[i];
        public object this[string name] => reader[name];
        public bool Read() => reader.Read();
        public string GetName(int i) => reader.GetName(i);
        public object GetValue(int i) => reader.GetValue(i);
        public bool IsDBNull(int i) => reader.IsDBNull(i);
        public int GetOrdinal(string name) => reader.GetOrdinal(name);
        public T GetFieldValue<T>(int i) => reader.GetFieldValue<T>(i);
        public void Close() => reader.Close();
        public void Dispose() => reader.Dispose();
    }
}
