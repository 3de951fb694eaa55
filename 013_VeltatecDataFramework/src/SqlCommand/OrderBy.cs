/*
 * Describes ORDER BY terms. OrderBy holds an access path and a direction, which the path
 * constructor sets to ascending. An expression is turned into its fully qualified access path by
 * ExpressionProcessor. An optional Field, which is not serialized, switches subquery columns to
 * their column alias and supplies the bare column name for ToSimpleString. OrderByDesc repeats the
 * factories with descending order. OrderByCollection joins terms after "ORDER BY " using the
 * universal dialect's column separator.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Veltatec.Data.Framework.SqlCommand {

    public class OrderBy {

        /// <summary>
        /// Leaves AccessPath null and Order at the enum's default value; Clone builds on this
        /// constructor.
        /// </summary>
        public OrderBy() {
        }

        public OrderBy(string accessPath) {
            AccessPath = accessPath;
            Order = OrderByEnum.ASC;
        }

        public OrderBy(Expression<Func<object>> orderByExpression)
            : this(ExpressionProcessor.GetFullQualifiedAccessPath(orderByExpression)) {
        }

        public string AccessPath {
            get;
            set;
        }


        public OrderByEnum Order {
            get;
            set;
        }

        /// <summary>
        /// Field is skipped by XML and JSON serialization and is not copied by Clone. A
        /// deserialized or cloned term therefore renders from AccessPath.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Field Field {
            get;
            set;
        }

        /// <summary>
        /// Example: AccessPath "Customer.Name" with DESC gives "Customer.Name DESC". A subquery
        /// column gives "&lt;column alias&gt; DESC", matching the alias under which the select list
        /// emits that subquery.
        /// </summary>
        public override string ToString() {
            if (Field != null && Field.ColumnAttribute != null && Field.ColumnAttribute.IsSubQuery) {
                return string.Format("{0} {1}", Field.GetColumnAlias(), Order);
            }
            return string.Format("{0} {1}", AccessPath, Order);

        }

        /// <summary>
        /// Needs Field to be set; with Field null this throws a NullReferenceException.
        /// </summary>
        public virtual string ToSimpleString() {
            return string.Format("{0} {1}", Field.ColumnName, Order);
        }

        #region Methods

        /// <summary>
        /// Copies only AccessPath and Order. Cloning an OrderByDesc yields a plain OrderBy that
        /// still holds DESC.
        /// </summary>
        public OrderBy Clone() {
            return (new OrderBy {
                AccessPath = AccessPath,
                Order = Order
            });
        }

        public static OrderBy New(string accessPath) {
            return new OrderBy(accessPath);
        }

        public static OrderBy New(Expression<Func<object>> orderByExpression) {
            return new OrderBy(orderByExpression);
        }

        /// <summary>
        /// T only names the entity of the ordered field.
        /// </summary>
        public static OrderBy New<T>(Expression<Func<object>> orderByExpression) {
            return New(orderByExpression);
        }

        /// <summary>
        /// One ascending term per path, in input order; an empty input gives an empty array.
        /// </summary>
        public static OrderBy[] NewArray(params string[] accessPaths) {
            OrderBy[] array = new OrderBy[accessPaths.Length];

            int i = 0;

            foreach (string accessPath in accessPaths) {
                array[i++] = New(accessPath);
            }

            return array;
        }

        public static OrderBy[] NewArray(params Expression<Func<object>>[] expressions) {
            OrderBy[] array = new OrderBy[expressions.Length];

            int i = 0;

            foreach (Expression<Func<object>> orderByExpression in expressions) {
                array[i++] = New(orderByExpression);
            }

            return array;
        }

        /// <summary>
        /// Returns the same array instance it was given, not a copy.
        /// </summary>
        public static OrderBy[] NewArray(params OrderBy[] orderByArray) {
            return orderByArray;
        }

        public static List<OrderBy> NewList(params OrderBy[] orderByArray) {
            return orderByArray.ToList();
        }

        public static List<OrderBy> NewList(params string[] accessPaths) {
            List<OrderBy> list = new List<OrderBy>();

            foreach (string accessPath in accessPaths) {
                list.Add(New(accessPath));
            }

            return list;
        }

        public static List<OrderBy> NewList(params Expression<Func<object>>[] expressions) {
            List<OrderBy> list = new List<OrderBy>();

            foreach (Expression<Func<object>> orderByExpression in expressions) {
                list.Add(New(orderByExpression));
            }

            return list;
        }

        #endregion
    }

    public class OrderByDesc : OrderBy {

        public OrderByDesc(string accessPath)
            : base(accessPath) {
            // The base constructor first sets ASC, and this line then overrides it.
            Order = OrderByEnum.DESC;
        }

        public OrderByDesc(Expression<Func<object>> orderByExpression)
            : base(orderByExpression) {
            Order = OrderByEnum.DESC;
        }

        #region Methods

        public static new OrderByDesc New(Expression<Func<object>> orderByExpression) {
            return new OrderByDesc(orderByExpression);
        }

        public static new OrderByDesc New(string accessPath) {
            return new OrderByDesc(accessPath);
        }

        /// <summary>
        /// Inside OrderByDesc, New resolves to OrderByDesc.New, so every term built here is
        /// descending even though the array is typed OrderBy[].
        /// </summary>
        public static new OrderBy[] NewArray(params string[] accessPaths) {
            OrderBy[] array = new OrderBy[accessPaths.Length];

            int i = 0;

            foreach (string accessPath in accessPaths) {
                array[i++] = New(accessPath);
            }

            return array;
        }

        public static new OrderBy[] NewArray(params Expression<Func<object>>[] expressions) {
            OrderBy[] array = new OrderBy[expressions.Length];

            int i = 0;

            foreach (Expression<Func<object>> orderByExpression in expressions) {
                array[i++] = New(orderByExpression);
            }

            return array;
        }

        public static new List<OrderBy> NewList(params string[] accessPaths) {
            List<OrderBy> list = new List<OrderBy>();

            foreach (string accessPath in accessPaths) {
                list.Add(New(accessPath));
            }

            return list;
        }

        public static new List<OrderBy> NewList(params Expression<Func<object>>[] expressions) {
            List<OrderBy> list = new List<OrderBy>();

            foreach (Expression<Func<object>> orderByExpression in expressions) {
                list.Add(New(orderByExpression));
            }

            return list;
        }
        #endregion
    }

    public class OrderByCollection : List<OrderBy> {

        /// <summary>
        /// Example: terms "A ASC" and "B DESC" with a ", " separator give "ORDER BY A ASC, B DESC".
        /// The index check leaves out the separator after the last term. An empty collection
        /// returns "" so callers can append the result unconditionally.
        /// </summary>
        public override string ToString() {
            if (Count > 0) {
                string str = "ORDER BY ";
                int i = 0;

                foreach (OrderBy orderBy in this) {
                    str += string.Format("{0}{1}", orderBy, i < Count - 1 ? ConfigurationEnvironment.UniversalDialect.ColumnSeparator : string.Empty);
                    i++;
                }

                return str;
            }

            return "";
        }

        /// <summary>
        /// Same joining as ToString, but every term must have its Field set because each one
        /// renders Field.ColumnName.
        /// </summary>
        public virtual string ToSimpleString() {
            if (Count > 0) {
                string str = "ORDER BY ";
                int i = 0;

                foreach (var orderBy in this) {
                    str += string.Format("{0}{1}", orderBy.ToSimpleString(), (i < Count - 1) ? ConfigurationEnvironment.UniversalDialect.ColumnSeparator : string.Empty);
                    i++;
                }

                return str;
            }

            return "";
        }
    }

    public static class OrderByDescList {

        /// <summary>
        /// Builds descending terms through OrderByDesc.New and returns them as a list typed as
        /// ICollection.
        /// </summary>
        public static ICollection<OrderByDesc> New(params Expression<Func<object>>[] expressions) {
            List<OrderByDesc> list = new List<OrderByDesc>();

            foreach (Expression<Func<object>> orderByExpression in expressions) {
                list.Add(OrderByDesc.New(orderByExpression));
            }

            return list;
        }

        public static OrderByDesc[] NewArray(params Expression<Func<object>>[] expressions) {
            return New(expressions).ToArray();
        }
    }

    public static class OrderByList {

        /// <summary>
        /// Ascending counterpart of OrderByDescList. NewArray copies this array again through
        /// ToArray.
        /// </summary>
        public static OrderBy[] New(params Expression<Func<object>>[] expressions) {
            OrderBy[] orderByArray = new OrderBy[expressions.Length];

            int i = 0;

            foreach (Expression<Func<object>> expression in expressions) {
                orderByArray[i++] = OrderBy.New(expression);
            }

            return orderByArray;
        }

        public static OrderBy[] NewArray(params Expression<Func<object>>[] expressions) {
            return New(expressions).ToArray();
        }
    }
}
