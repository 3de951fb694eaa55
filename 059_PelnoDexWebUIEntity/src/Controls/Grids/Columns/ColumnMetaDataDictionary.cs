/*
 * Stores column metadata under generated keys. The expression overload works out the access path,
 * records it and the expression on the column, and passes the path as the key to the string
 * overload. The string overload stores the column under the next running index and remembers the
 * given key in a private map.
 */
using Veltatec.Data.Framework.Criteria;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Web.UI.Entity.Controls.Grids.Columns
{
    public class ColumnMetaDataDictionary : Dictionary<string, ColumnMetaData>
    {
        private Dictionary<string, string> indexToKey = new Dictionary<string, string>();
        private int currentIndex = 0;

        /// <summary>
        /// Expression and AccessPath are written onto the column before the containment check, so
        /// they are set even when nothing is added.
        /// </summary>
        public void Add(Expression<System.Func<object>> expression, ColumnMetaData value)
        {
            string fullpath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

            value.Expression = expression;
            value.AccessPath = fullpath;

            if (!this.ContainsKey(fullpath))
                this.Add(fullpath, value);
        }
        /// <summary>
        /// The first call stores under "0", the second under "1" and so on. The caller's key goes
        /// only into indexToKey, and the index string is returned so the column can be found again.
        /// </summary>
        public string Add(string key, ColumnMetaData value)
        {
            string ok = Convert.ToString(currentIndex++);

            value.Key = ok;

            base.Add(ok, value);

            indexToKey.Add(ok, key);

            return ok;
        }
    }
}
