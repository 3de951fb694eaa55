/*
 * Collects ORDER BY terms and renders them as SQL text. OrderBase keeps a list of field names in
 * insertion order and writes each one as "field OP", separated by commas; its two subclasses
 * supply ASC or DESC. OrderBy holds one list of each kind and puts all ascending terms before all
 * descending ones, whatever order they were added in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelnoDex.PDV.Web.Data
{
    internal abstract class OrderBase
    {
        protected IList<string> order;

        protected OrderBase()
        {
            order = new List<string>();
        }

        protected virtual string Op { get; set; }

        public int Count => order?.Count ?? 0;

        /// <summary>
        /// A field that is already present keeps its original position, since the assignment writes
        /// back the same value, so adding a name twice does not duplicate it. The same field can
        /// still appear in both the ascending and the descending list.
        /// </summary>
        public void Add(string field)
        {
            if (order.Contains(field))
            {
                var i = order.IndexOf(field);
                order[i] = field;
            }
            else
            {
                order.Add(field);
            }
        }

        /// <summary>
        /// With fields A and B and Op ASC, the loop builds "A ASC,B ASC," and then drops the
        /// trailing comma. An empty list returns object.ToString's type name, so callers check
        /// Count first.
        /// </summary>
        public override string ToString()
        {
            if (Count == 0)
            {
                return base.ToString();
            }

            var s = new StringBuilder();
            foreach (var w in order)
            {
                s.Append(w).Append(" ").Append(Op).Append(',');
            }

            if (s.Length > 0)
            {
                s.Remove(s.Length - 1, 1);
            }

            return s.ToString();
        }
    }

    internal class OrderByAsc : OrderBase
    {
        protected override string Op => "ASC";
    }

    internal class OrderByDesc : OrderBase
    {
        protected override string Op => "DESC";
    }

    public sealed class OrderBy
    {
        internal OrderByAsc OrderByAsc { get; }

        internal OrderByDesc OrderByDesc { get; }

        public int Count => (OrderByAsc?.Count ?? 0) + (OrderByDesc?.Count ?? 0);

        public OrderBy()
        {
            OrderByAsc = new OrderByAsc();
            OrderByDesc = new OrderByDesc();
        }

        /// <summary>
        /// Returns an empty string when neither list has terms. For example, ascending A plus
        /// descending B gives "A ASC, B DESC".
        /// </summary>
        public override string ToString()
        {
            var join = string.Empty;
            if (OrderByAsc?.Count > 0 && OrderByDesc?.Count > 0)
            {
                join = OrderByAsc + ", " + OrderByDesc;
            }
            else if (OrderByAsc?.Count > 0)
            {
                join = OrderByAsc.ToString();
            }
            else if (OrderByDesc?.Count > 0)
            {
                join = OrderByDesc.ToString();
            }

            return join;
        }
    }
}
