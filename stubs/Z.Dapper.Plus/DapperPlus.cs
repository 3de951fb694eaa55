// Stand-in for Z.Dapper.Plus (bulk operations over Dapper): DapperPlusManager.AddLicense, the entity to
// table mapping and IDbConnection.BulkMerge, which inserts or updates each item by the table's key
// (MySQL/MariaDB's INSERT ... ON DUPLICATE KEY UPDATE), through Dapper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace Z.Dapper.Plus
{
    public static class DapperPlusManager
    {
        internal static readonly ConcurrentDictionary<Type, string> Tables = new ConcurrentDictionary<Type, string>();

        /// <summary>The licence given last; it is only kept.</summary>
        public static string LicenseName { get; private set; }

        public static string LicenseKey { get; private set; }

        public static void AddLicense(string licenseName, string licenseKey)
        {
            LicenseName = licenseName;
            LicenseKey = licenseKey;
        }

        public static DapperPlusEntityMapper<T> Entity<T>()
        {
            return new DapperPlusEntityMapper<T>();
        }
    }

    public class DapperPlusEntityMapper<T>
    {
        /// <summary>Maps T to the table; without a mapping T goes to the table of its class name.</summary>
        public DapperPlusEntityMapper<T> Table(string name)
        {
            DapperPlusManager.Tables[typeof(T)] = name;
            return this;
        }
    }

    public static class DapperPlusExtensions
    {
        /// <summary>
        /// Writes every item to T's table, one row each, its columns named as T's public properties:
        /// a row whose key is already in the table is updated, any other is inserted.
        /// </summary>
        public static void BulkMerge<T>(this IDbConnection connection, IEnumerable<T> items)
        {
            string table = DapperPlusManager.Tables.TryGetValue(typeof(T), out var name) ? name : typeof(T).Name;
            var columns = typeof(T).GetProperties().Where(p => p.CanRead).Select(p => p.Name).ToList();
            string sql = $"INSERT INTO `{table}` ({string.Join(", ", columns.Select(c => $"`{c}`"))}) " +
                $"VALUES ({string.Join(", ", columns.Select(c => "@" + c))}) " +
                $"ON DUPLICATE KEY UPDATE {string.Join(", ", columns.Select(c => $"`{c}` = VALUES(`{c}`)"))}";
            using (var transaction = connection.BeginTransaction())
            {
                connection.Execute(sql, items, transaction);
                transaction.Commit();
            }
        }
    }
}
