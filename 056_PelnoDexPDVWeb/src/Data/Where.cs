/*
 * Builds SQL WHERE text from criteria collected through fluent calls. Each criterion is stored as
 * a PropValue (field, operator, value) in one of two Junctions held by Where. The Conjunction
 * joins its items with AND, and the Disjunction joins its items with OR. Nothing is rendered until
 * ToString. At that point Junction turns each value into a SQL literal, and Where combines the two
 * groups, falling back to 1=1 when neither has criteria. WhereExtension provides the entry points:
 * it resolves expressions to column names with GetMemberName and appends each criterion to the
 * right group.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Data.Extensions;

namespace PelnoDex.PDV.Web.Data
{
    /// <summary>
    /// One pending comparison. Value stays a raw object and becomes SQL text only when the owning
    /// Junction renders; this class's own ToString shows the value unquoted.
    /// </summary>
    internal class PropValue
    {
        public string Op { get; }
        public string Field { get; }
        public object Value { get; }

        public PropValue(string op, string field, object value)
        {
            Op = op;
            Field = field;
            Value = value;
        }

        public override string ToString()
        {
            return $"{Field} {Op} {Value}";
        }
    }
    
    /// <summary>
    /// An ordered list of criteria joined by the separator a subclass supplies through Op. Items
    /// render in insertion order, and duplicates are kept.
    /// </summary>
    internal abstract class Junction
    {

        protected virtual string Op { get; set; }

        protected readonly IList<PropValue> criteria = new List<PropValue>();

        public int Count
        {
            get => criteria?.Count ?? 0;
        }

        public IList<PropValue> Criteria => criteria;

        protected Junction()
        {
        }
        
        public void Add(string field, string op, object value)
        {
            // The field text is stored as given, so it may also be an expression such as CAST(col
            // AS DATE).
            criteria.Add(new PropValue(op, field, value));
        }
        
        /// <summary>
        /// Null and DBNull become the NULL literal; an equality on a null value renders as
        /// "Field IS NULL".
        /// </summary>
        private object ConvertToSqlValue(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";

            // Enums become their underlying integer, so a member with value 2 renders as 2, not as
            // its name.
            if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureUtils.EN_US);

            if (value is Guid)
                return string.Format(CultureUtils.EN_US, "'{0}'", value);

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.DateTime:
                    return ToSqlValue((DateTime)value);
                case TypeCode.Boolean:
                    // Booleans become 1 or 0.
                    return Convert.ToInt16(value);
                case TypeCode.String:
                    // Single quotes are doubled, so it's becomes 'it''s'. A string holding NULL is
                    // quoted, so it is not taken for the null literal.
                    return string.Format(CultureUtils.EN_US, "'{0}'", value.ToString().Replace("'", "''"));
            }

            // Other types, such as numbers, are returned as is and formatted by AppendFormat with
            // the en-US culture.
            return value;
        }

        public override string ToString()
        {
            // Where renders only junctions that have criteria, so this branch is not reached
            // through Where.
            if (Count == 0)
                return base.ToString();

            var sb = new System.Text.StringBuilder($"(");

            for (var i = 0; i < criteria.Count; i++)
            {
                var propValue = criteria[i];
                var value = ConvertToSqlValue(propValue.Value);
                // An equality on a null value switches to IS, so ("Obs", "=", null) renders as Obs
                // IS NULL. Every other operator is kept as stored.
                var op = propValue.Op == "=" && "NULL".Equals(value) ? "IS" : propValue.Op;
                // For example, Codigo = 5 and Ativo = true render as (Codigo = 5 AND Ativo = 1).
                sb.AppendFormat(CultureUtils.EN_US, "{0} {1} {2}", propValue.Field, op, value);
                // The separator is added only between items, never after the last one.
                if (i + 1 < criteria.Count)
                    sb.Append(Op);
            }

            sb.Append(")");

            return sb.ToString();
        }

        internal static string ToSqlValue(DateTime dateTime)
        {
            // Any nonzero time of day keeps hours, minutes and seconds in the pattern yyyy.MM.dd
            // HH:mm:ss; midnight values use yyyy.MM.dd alone. Both forms are quoted, and
            // sub-second parts are dropped.
            if (dateTime.TimeOfDay.Ticks > 0)
                return string.Format(CultureUtils.EN_US, "'{0:yyyy.MM.dd HH:mm:ss}'", dateTime);
            return string.Format(CultureUtils.EN_US, "'{0:yyyy.MM.dd}'", dateTime);
        }
    }

    internal class Conjunction : Junction
    {
        /// <summary>
        /// The spaces around the keyword belong to the separator, because items are appended
        /// without padding.
        /// </summary>
        protected override string Op => " AND ";

        public Conjunction()
        {
        }
    }

    internal class Disjunction : Junction
    {
        protected override string Op => " OR ";

        public Disjunction()
        {
        }
    }

    /// <summary>
    /// Use:
    /// new Where()... = Conjunction Only
    /// new Where().Or()... = Disjunction Only
    /// new Where().And()... + new Where().Or()... = (Conjunction AND Disjunction)
    /// </summary>
    public sealed class Where
    {
        /// <summary>
        /// Both groups are created in the constructor and never replaced, so the extension methods
        /// can append to them directly.
        /// </summary>
        internal Conjunction Conjunction { get; }
        internal Disjunction Disjunction { get; }

        public int Count
        {
            get => (Conjunction?.Count ?? 0) + (Disjunction?.Count ?? 0);
        }

        public Where()
        {
            Conjunction = new Conjunction();
            Disjunction = new Disjunction();
        }

        public override string ToString()
        {
            // With only AND items the result is (A = 1 AND B = 2), and with only OR items it is (B
            // = 2 OR C = 3). With both it is ((A = 1) AND (B = 2 OR C = 3)). With none it is 1=1,
            // so the text can always follow WHERE.
            var whereClause = "1=1";

            if (Conjunction?.Count > 0 && Disjunction?.Count > 0)
            {
                whereClause = $"({Conjunction} AND {Disjunction})";
            }
            else if (Conjunction?.Count > 0)
            {
                whereClause = Conjunction.ToString();
            }
            else if (Disjunction?.Count > 0)
            {
                whereClause = Disjunction.ToString();
            }

            return whereClause;
        }
    }

    /// <summary>
    /// Use: new Where() + And/AndGt/AndGe/AndLe/AndLike + Or = (... AND .. OR)
    /// </summary>
    public static class WhereExtension
    {
        public static Where New()
        {
            return new Where();
        }
        
        public static Where New(string field, object value)
        {
            // The New overloads start a Where and place any given pairs as equality criteria in
            // the Conjunction.
            var @where = New();
            @where.Conjunction.Add(field, "=", value);
            return @where;
        }

        public static Where New((string, object) keyValuePair)
        {
            var @where = New();
            @where.Conjunction.Add(keyValuePair.Item1, "=", keyValuePair.Item2);
            return @where;
        }

        public static Where New(params (string, object)[] tuples)
        {
            var @where = New();
            var key = String.Empty;
            // Each pair adds one equality criterion, in array order; an empty array yields a Where
            // that renders as 1=1.
            foreach (var (item1, item2) in tuples)
            {
                key = item1;
                var value = item2;
                @where.Conjunction.Add(key, "=", value);   
            }
            return @where;
        }
        
        public static Where And(this Where where, string field, object value)
        {
            where.Conjunction.Add(field, "=", value);
            return where;
        }

        /// <summary>
        /// The expression overloads reduce the expression to a column name with GetMemberName and
        /// then reuse the string overloads, so an unsupported expression throws before anything is
        /// added.
        /// </summary>
        public static Where And<T>(this Where where, Expression<Func<T>> expression, T value)
        {
            where.And(expression.GetMemberName(), value);
            return where;
        }

        public static Where And<T, TProp>(this Where where, Expression<Func<T, TProp>> expression, TProp value)
            where T : IEntity
        {
            where.And(expression.GetMemberName(), value);
            return where;
        }

        public static Where And<T>(this Where where, params (Expression<Func<T, object>> expression, object value)[] expressions) where T : IEntity
        {
            // TProp is object in the inner call, so a value-type property reaches GetMemberName
            // wrapped in a Convert node, which GetMemberName unwraps.
            foreach (var (expression, value) in expressions)
            {
                where.And(expression, value);
            }

            return where;
        }

        public static Where And(this Where where, (Expression<Func<object>> expression, object value) tuple)
        {
            var expression = tuple.expression;
            var value = tuple.value;
            where.And(expression.GetMemberName(), value);
            return where;
        }

        /// <summary>
        /// And [Field1] = [Field1 value] AND [Field2] = [Field2 value]
        /// </summary>
        /// <param name="tuples">
        /// Two object [Field1], [Field1 value] that will generate: [Field1] = [Field1 value] AND [Field2] = [Field2 value] 
        /// </param>
        public static Where And(this Where where, params (Expression<Func<object>> expression, object value)[] tuples)
        {
            // Criteria are added one at a time; if a later expression throws, the earlier ones
            // stay in the Conjunction.
            foreach (var tuple in tuples)
            {
                where.And(tuple);
            }
            return where;
        }

        public static Where Or(this Where where, string field, object value)
        {
            where.Disjunction.Add(field, "=", value);
            return where;
        }
        
        public static Where Or<T>(this Where where, Expression<Func<T>> expression, T value)
        {
            where.Or(expression.GetMemberName(), value);
            return where;
        }

        public static Where Or<T, TProp>(this Where where, Expression<Func<T, TProp>> expression, TProp value)
            where T : IEntity
        {
            where.Or(expression.GetMemberName(), value);
            return where;
        }

        public static Where Or<T>(this Where where, params (Expression<Func<T, object>> expression, object value)[] expressions) where T : IEntity
        {
            foreach (var (expression, value) in expressions)
            {
                where.Or(expression, value);
            }

            return where;
        }

        /// <summary>
        /// This overload is private, so closure tuples for Or come in only through the public
        /// params overload below.
        /// </summary>
        private static Where Or(this Where where, (Expression<Func<object>> expression, object value) tuple)
        {
            var expression = tuple.expression;
            where.Or(expression.GetMemberName(), tuple.value);
            return where;
        }

        public static Where Or(this Where where, params (Expression<Func<object>> expression, object value)[] tuples)
        {
            foreach (var tuple in tuples)
            {
                where.Or(tuple);
            }
            
            return where;
        }

        public static Where AndGt(this Where where, string field, object value)
        {
            where.Conjunction.Add(field, ">", value);
            return where;
        }

        public static Where AndGt<T, TProp>(this Where where, Expression<Func<T, TProp>> expression, TProp value)
            where T : IEntity
        {
            where.AndGt(expression.GetMemberName(), value);
            return where;
        }

        public static Where AndGt<T>(this Where where, params (Expression<Func<T, object>> expression, object value)[] expressions) where T : IEntity
        {
            foreach (var (expression, value) in expressions)
            {
                where.AndGt(expression, value);
            }
            
            return where;
        }

        private static Where AndGt(this Where where, (Expression<Func<object>> expression, object value) tuple)
        {
            
            var expression = tuple.expression;
            where.AndGt(expression.GetMemberName(), tuple.value);
            return where;
        }
        
        public static Where AndGt(this Where where, params (Expression<Func<object>> expression, object value)[] tuples)
        {
            foreach (var tuple in tuples)
            {
                where.AndGt(tuple);
            }

            return where;
        }

        public static Where AndGe(this Where where, string field, object value)
        {
            where.Conjunction.Add(field, ">=", value);
            return where;
        }

        public static Where AndGe<T, TProp>(this Where where, Expression<Func<T, TProp>> expression, TProp value)
            where T : IEntity
        {
            where.AndGe(expression.GetMemberName(), value);
            return where;
        }

        public static Where AndLe(this Where where, string field, object value)
        {
            where.Conjunction.Add(field, "<=", value);
            return where;
        }

        public static Where AndLe<T, TProp>(this Where where, Expression<Func<T, TProp>> expression, TProp value)
            where T : IEntity
        {
            where.AndLe(expression.GetMemberName(), value);
            return where;
        }

        public static Where AndIsLike(this Where where, string field, string value)
        {
            where.Conjunction.Add(field, "LIKE", value);
            return where;
        }

        public static Where AndIsLike<T>(this Where where, Expression<Func<T, string>> expression, string value)
            where T : IEntity
        {
            where.AndIsLike(expression.GetMemberName(), value);
            return where;
        }
    }
}
