/*
 * Builds a SQL Server connection through System.Data.SqlClient from a server, a database and SQL
 * login credentials, throwing if any of the four required arguments is null or empty.
 */
using System;

namespace Veltatec.Util.Lib.Data
{
    public class SqlModule : DbModuleManager
    {
        public string ServerName { get; }

        public string DatabaseName { get; }

        public string Username { get; }

        public string Password { get; }

        public SqlModule(string serverName, string databaseName, string username, string password, string parameters = "")
        {
            // Valida os parametros enviados
            if (string.IsNullOrEmpty(serverName))
            {
                throw new Exception("É necessário informar o servidor de banco de dados.");
            }

            if (string.IsNullOrEmpty(databaseName))
            {
                throw new Exception("É necessário informar o banco de dados.");
            }

            if (string.IsNullOrEmpty(username))
            {
                throw new Exception("É necessário informar o usuário de banco de dados.");
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new Exception("É necessário informar a senha do usuário de banco de dados.");
            }

            ServerName = serverName;
            DatabaseName = databaseName;
            Username = username;
            Password = password;

            // parameters is appended verbatim as extra keywords, for example "Encrypt=true;", and
            // the default empty string leaves only a trailing separator. Persist Security
            // Info=true keeps the password in the connection's ConnectionString even after it
            // opens.
            CreateConnection($"Data Source={ServerName}; Initial Catalog={DatabaseName}; Persist Security Info=true; User Id={Username}; Password={Password}; {parameters}",
                "System.Data.SqlClient");
        }
    }
}
