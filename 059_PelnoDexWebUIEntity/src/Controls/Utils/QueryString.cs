/*
 * Collects URL query parameters keyed by name and renders them as a query string. Pairs live in a
 * dictionary keyed by QueryString.Key. ToString joins them as key=value with "&" and prefixes "?",
 * or "&" when extending a URL that already has parameters. Keys and values are appended as they
 * stand, with no URL encoding, so callers pass already-encoded text.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Dynamic;
using System.Web;

namespace PelnoDex.Web.UI.Entity.Controls.Utils
{
    /// <summary>
    /// Create instances through New. The parameterless constructor leaves Dictionary null, so Add,
    /// the indexer and ToString would throw.
    /// </summary>
    public class QueryStringArray
    {
        public Dictionary<string, QueryString> Dictionary { get; set; }

        public static QueryStringArray New(List<QueryString> queryStringParams)
        {
            var q = new QueryStringArray();
            // Throws ArgumentException when two entries share a key, and ArgumentNullException
            // when a key is null.
            q.Dictionary = queryStringParams.ToDictionary(x => x.Key);
            return q;
        }

        public static QueryStringArray New(IEnumerable<QueryString> queryStringParams)
        {
            return New(queryStringParams.ToList());
        }

        public static QueryStringArray New(params QueryString[] queryStringParams)
        {
            return New(queryStringParams.ToList());
        }

        public static QueryStringArray New(string key, string value)
        {
            return New(QueryString.New(key, value));
        }

        public QueryStringArray Appended(params QueryString[] queryStringParams)
        {
            // Returns a new instance and leaves this one unchanged. It throws if an appended key
            // already exists, and the QueryString objects themselves are shared with the new
            // instance.
            return New(Dictionary.Values.Concat(queryStringParams));
        }

        public void Add(QueryString queryString)
        {
            // Add throws on a duplicate key. Use the indexer to replace a value.
            Dictionary.Add(queryString.Key, queryString);
        }

        public void Add(string key, string value)
        {
            Dictionary.Add(key, QueryString.New(key, value));
        }

        public string this[string key]
        {
            // Throws KeyNotFoundException for an unknown key. The setter adds or replaces.
            get { return Dictionary[key].Value; }
            set { Dictionary[key] = QueryString.New(key, value); }
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// For a=1 and b=2, the loop builds "&amp;a=1&amp;b=2". Removing the first character gives
        /// "a=1&amp;b=2", which becomes "?a=1&amp;b=2", or "&amp;a=1&amp;b=2" when continuar is
        /// true. An empty dictionary yields "" with no prefix. Pair order follows the dictionary's
        /// enumeration order.
        /// </summary>
        public string ToString(bool continuar = false)
        {
            StringBuilder query = new StringBuilder();

            if (Dictionary.Count > 0)
            {
                foreach (var item in Dictionary)
                {
                    query.Append("&");
                    query.Append(item.Key);
                    query.Append("=");
                    query.Append(item.Value.Value);
                }

                query.Remove(0, 1);

                if (continuar)
                {
                    query.Insert(0, "&");
                }
                else
                {
                    query.Insert(0, "?");
                }
            }

            return query.ToString();
        }

        /// <summary>
        /// Plain concatenation: pass continuar true when url already contains "?", so that a second
        /// "?" is not added.
        /// </summary>
        public string Url(string url, bool continuar = false)
        {
            return url + ToString(continuar);
        }

    }

    /// <summary>
    /// A single name/value pair. Key is what QueryStringArray uses as the dictionary key.
    /// </summary>
    public class QueryString
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public static QueryString New(string key, string value)
        {
            return new QueryString { Key = key, Value = value };
        }
    }
}
