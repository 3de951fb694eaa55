/*
 * Maps a database type to its dialect class. Firebird and FirebirdEmbedded share one class, and
 * any other type throws a plain Exception with the type in the message.
 */
using System;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.PDV.Database
{
    public static class DatabaseDialectFactory
    {
        public static IDatabaseDialect CreateDatabaseDialect(DatabaseTypeEnum databaseType)
        {
            if (databaseType == DatabaseTypeEnum.Firebird || databaseType == DatabaseTypeEnum.FirebirdEmbedded)
            {
                // Constructing this dialect registers the shared configuration as a side effect.
                return new FirebirdDatabaseDialect();
            }
            else if (databaseType == DatabaseTypeEnum.Postgres)
            {
                return new PostgresDatabaseDialect();
            }
            else if (databaseType == DatabaseTypeEnum.MySql)
            {
                return new MySqlDatabaseDialect();
            }
            else
            {
                throw new Exception(string.Format("Dialeto de banco de dados '{0}' não suportado.", databaseType));
            }            
        }
    }
}
