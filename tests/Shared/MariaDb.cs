using System;
using MySql.Data.MySqlClient;

namespace Tests.Shared
{
    /// <summary>
    /// The local MariaDB that scripts/mariadb.sh starts; DB_USER and DB_PASSWORD override the user.
    /// </summary>
    public static class MariaDb
    {
        public const string Server = "127.0.0.1";

        public static string User => Environment.GetEnvironmentVariable("DB_USER") ?? "pelnodex";

        public static string Password => Environment.GetEnvironmentVariable("DB_PASSWORD") ?? "pelnodex";

        /// <summary>
        /// Drops and creates the database, then runs the given statements in it.
        /// </summary>
        public static void Recreate(string database, params string[] statements)
        {
            using (var connection = new MySqlConnection($"Server={Server};Uid={User};Pwd={Password};SslMode=None"))
            {
                connection.Open();
                Run(connection, $"DROP DATABASE IF EXISTS `{database}`; CREATE DATABASE `{database}`; USE `{database}`;");
                foreach (var statement in statements)
                    Run(connection, statement);
            }
        }

        private static void Run(MySqlConnection connection, string sql)
        {
            using (var command = new MySqlCommand(sql, connection))
                command.ExecuteNonQuery();
        }
    }
}
