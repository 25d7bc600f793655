/*
 * Wraps the SQLite database for the site. On first use it creates the file from the embedded
 * schema script. Every Execute, Scalar and Query call opens its own connection and disposes it
 * afterwards, so no transaction spans two calls. Arguments bind positionally as @p0, @p1 and so
 * on, with Guids stored as strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace Pulse.Data
{
    /// <summary>
    /// The SQLite database; created from Schema.sql when its file is missing.
    /// </summary>
    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            // |DataDirectory| in the connection string becomes the data folder plus one separator,
            // since DataDirectory trims any trailing slash.
            this.connectionString = connectionString.Replace("|DataDirectory|", DataDirectory + Path.DirectorySeparatorChar);
            FileName = new SqliteConnectionStringBuilder(this.connectionString).DataSource;
            // The schema runs only when the database file does not exist, so an existing file is
            // never migrated here.
            if (!System.IO.File.Exists(FileName))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
                using (var schema = new StreamReader(typeof(Database).Assembly.GetManifestResourceStream("Pulse.Data.Schema.sql")))
                {
                    // The whole embedded script runs as one command; opening the connection
                    // creates the file.
                    Execute(schema.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// The folder of the site's data (PULSE_DATA, else App_Data): the database and the mail folder Mail.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                // PULSE_DATA takes precedence, then the AppDomain's DataDirectory value, then the
                // application's base folder.
                var directory = Environment.GetEnvironmentVariable("PULSE_DATA") ?? AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                return directory.TrimEnd('/', '\\');
            }
        }

        public string FileName { get; private set; }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it.
        /// </summary>
        public SqliteConnection Open()
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        public int Execute(string sql, params object[] args)
        {
            using (var connection = Open())
            using (var command = createCommand(connection, sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql, params object[] args)
        {
            using (var connection = Open())
            using (var command = createCommand(connection, sql, args))
            {
                var value = command.ExecuteScalar();
                // A database NULL becomes null, so null means either no row or a NULL value.
                return value == DBNull.Value ? null : value;
            }
        }

        public List<T> Query<T>(string sql, Func<SqliteDataReader, T> map, params object[] args)
        {
            var rows = new List<T>();
            using (var connection = Open())
            using (var command = createCommand(connection, sql, args))
            using (var reader = command.ExecuteReader())
            {
                // map runs once per row while the reader sits on that row, so it must read values
                // rather than keep the reader.
                while (reader.Read())
                    rows.Add(map(reader));
            }
            return rows;
        }

        public string GetSetting(string name)
        {
            return (string)Scalar("SELECT Value FROM Setting WHERE Name = @p0", name);
        }

        public FeedRow GetFeed(Guid feedId, bool? x)
        {
            var rows = Query("SELECT FeedId, EntityTypeId FROM Feed WHERE FeedId = @p0", reader => new FeedRow { Id = new Guid((string)reader["FeedId"]), EntityTypeId = new Guid((string)reader["EntityTypeId"]) }, feedId);
            // An unknown feed id gives null.
            return rows.Count == 0 ? null : rows[0];
        }

        private static SqliteCommand createCommand(SqliteConnection connection, string sql, object[] args)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue("@p" + i, args[i] is Guid ? args[i].ToString() : args[i] ?? DBNull.Value);
            return command;
        }
    }
}
