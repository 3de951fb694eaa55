/*
 * Reads a DataRow column by name, turning database nulls into C# null.
 */
using System;
using System.Data;

namespace Veltatec.Base.Utils {
    public static class DataRowUtils {
        public static object GetValue(this DataRow dataRow, string key)
        {
            var value = dataRow[key];
            return value == DBNull.Value ? null : value;
        }
    }
}
