/*
 * Turns LINQ expression trees over mapped entities into the framework's AbstractExpression
 * restrictions, and turns member-access chains into access-path strings built from type and member
 * names. ProcessExpression is the recursive dispatcher: binary nodes are split into AND/OR
 * branches or comparisons, and comparisons become property-to-property restrictions, value
 * restrictions, IS NULL tests or entity key expansions. Bare booleans, negations and registered
 * marker calls are handled apart from binary nodes. Three static dictionaries hold the shared
 * state; the custom-call table is filled by the static constructor and can be extended through
 * RegisterCustomMethodCall, with keys built by Signature. The access-path helpers walk a member
 * chain inward to a field, evaluate that field with FindValue, and prefix its runtime type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Static class whose tables live for the whole process, so every caller shares one custom-call
    /// registry and every translation uses the same operator tables.
    /// </summary>
    public static class ExpressionProcessor
    {

        /// <summary>
        /// Builders for a member compared with an evaluated value; they receive the left
        /// MemberExpression and the already converted right value. The key set also acts as a gate:
        /// ProcessSimpleExpression and ProcessEntityExpression throw for any node type missing
        /// here, so AndAlso or Add never reach a builder.
        /// </summary>
        private static readonly IDictionary<ExpressionType, Func<MemberExpression, object, AbstractExpression>> _simpleExpressionCreators = new Dictionary<ExpressionType, Func<MemberExpression, object, AbstractExpression>>
        {
            { ExpressionType.Equal,              Eq },
            { ExpressionType.GreaterThan,        Gt },
            { ExpressionType.GreaterThanOrEqual, Ge },
            { ExpressionType.LessThan,           Lt },
            { ExpressionType.LessThanOrEqual,    Le },
            { ExpressionType.NotEqual,           Ne }
        };

        /// <summary>
        /// Builders for a property compared with another property, taking the two mapped field
        /// names. Only Lt and Le exist on the identifier side, so GreaterThan and
        /// GreaterThanOrEqual swap the operands: a &gt; b is built as IdentifierLt(b, a) and a
        /// &gt;= b as IdentifierLe(b, a). NotEqual wraps an IdentifierEq in Not.
        /// </summary>
        private static readonly IDictionary<ExpressionType, Func<string, string, AbstractExpression>> _propertyExpressionCreators = new Dictionary
            <ExpressionType, Func<string, string, AbstractExpression>>
        {
            { ExpressionType.Equal, (x, y) => IdentifierRestrictions.IdentifierEq(x, y) }
            ,
            {
                ExpressionType.GreaterThan, (x, y) => IdentifierRestrictions.IdentifierLt(y, x)
            },
            {
                ExpressionType.GreaterThanOrEqual, (x, y) => IdentifierRestrictions.IdentifierLe(y, x)
            },
            { ExpressionType.LessThan, (x, y) => IdentifierRestrictions.IdentifierLt(x, y) }
            ,
            {
                ExpressionType.LessThanOrEqual, (x, y) => IdentifierRestrictions.IdentifierLe(x, y)
            },
            {
                ExpressionType.NotEqual, (x, y) => IdentifierRestrictions.Not(IdentifierRestrictions.IdentifierEq(x, y))
            }
        };

        /// <summary>
        /// Maps a method signature string from Signature to the builder for that marker method.
        /// Dictionary.Add in RegisterCustomMethodCall throws on a second registration with the same
        /// key, so each signature can be registered once.
        /// </summary>
        private static readonly IDictionary<string, Func<MethodCallExpression, AbstractExpression>>
            _customMethodCallProcessors = new Dictionary<string, Func<MethodCallExpression, AbstractExpression>>();

        /// <summary>
        /// The markers of RestrictionExtensions, each with the builder of its restriction.
        /// </summary>
        static ExpressionProcessor()
        {
            // None of these lambdas is ever run; only the MethodCallExpression in each body is
            // read to get the MethodInfo. The null arguments and their casts exist only to make
            // the compiler pick the wanted overload. Generic methods are keyed by type and name
            // alone, so the registration through In<object> also serves In<int> or In<string>.
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNull(null), RestrictionExtensions.ProcessIsNull);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsLike((object)null, (object)null), RestrictionExtensions.ProcessIsLike);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsLike(null, (string)null), RestrictionExtensions.ProcessIsLike);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsLike(null, (string)null, MatchMode.Exact), RestrictionExtensions.ProcessIsLikeMatchMode);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsLike(null, (object)null, MatchMode.Exact), RestrictionExtensions.ProcessIsLikeMatchMode);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsLike<object>(null, null, MatchMode.Exact), RestrictionExtensions.ProcessIsLikeMatchMode);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsLike(null, null, MatchMode.Exact, null), RestrictionExtensions.ProcessIsLikeMatchModeEscapeChar);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNotLike((object)null, (object)null), RestrictionExtensions.ProcessIsNotLike);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNotLike(null, (string)null), RestrictionExtensions.ProcessIsNotLike);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNotLike(null, (string)null, MatchMode.Exact), RestrictionExtensions.ProcessIsNotLikeMatchMode);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNotLike(null, (object)null, MatchMode.Exact), RestrictionExtensions.ProcessIsNotLikeMatchMode);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNotLike<object>(null, null, MatchMode.Exact), RestrictionExtensions.ProcessIsNotLikeMatchMode);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsNotLike(null, null, MatchMode.Exact, null), RestrictionExtensions.ProcessIsNotLikeMatchModeEscapeChar);
            RegisterCustomMethodCall(() => RestrictionExtensions.In<object>(null), RestrictionExtensions.ProcessIn);
            RegisterCustomMethodCall(() => RestrictionExtensions.NotIn<object>(null), RestrictionExtensions.ProcessNotIn);
            RegisterCustomMethodCall(() => RestrictionExtensions.InSubSelect<object>(null, null), RestrictionExtensions.ProcessInSubSelect);
            RegisterCustomMethodCall(() => RestrictionExtensions.NotInSubSelect<object>(null, null), RestrictionExtensions.ProcessNotInSubSelect);
            RegisterCustomMethodCall(() => RestrictionExtensions.IsValueInSubSelect(null, null), RestrictionExtensions.ProcessIsValueInSubSelect);
            RegisterCustomMethodCall(() => RestrictionExtensions.Between<object>(null, null, null), RestrictionExtensions.ProcessBetween);
            RegisterCustomMethodCall(() => RestrictionExtensions.CompareDateTime(null), RestrictionExtensions.ProcessCompareDateTime);
            RegisterCustomMethodCall(() => RestrictionExtensions.EqProperty(null, (object)null, (object)null, null, (object)null, (object)null), RestrictionExtensions.ProcessEqProperty);
            RegisterCustomMethodCall(() => RestrictionExtensions.EqProperty(null, (object)null, (object)null, null, (string)null, (object)null), RestrictionExtensions.ProcessEqPropertyDynamic);
            RegisterCustomMethodCall(() => RestrictionExtensions.EqProperty(null, (object)null, (string)null, null, (string)null, (object)null), RestrictionExtensions.ProcessEqPropertyDynamicAccessPath);
            RegisterCustomMethodCall(() => RestrictionExtensions.EqProperty(null, (string)null, (string)null, null, (string)null, (string)null), RestrictionExtensions.ProcessEqPropertyAccessPath);
            RegisterCustomMethodCall(() => RestrictionExtensions.EqProperty(null, (object)null, null, (object)null), RestrictionExtensions.ProcessEqProperty);
            RegisterCustomMethodCall(() => RestrictionExtensions.EqProperty(null, (object)null, (object)null, (object)null), RestrictionExtensions.ProcessEqDynamic);
            RegisterCustomMethodCall(() => RestrictionExtensions.GtProperty(null, null), RestrictionExtensions.ProcessGtProperty);
            RegisterCustomMethodCall(() => RestrictionExtensions.GeProperty(null, null), RestrictionExtensions.ProcessGeProperty);
            RegisterCustomMethodCall(() => RestrictionExtensions.LtProperty(null, null), RestrictionExtensions.ProcessLtProperty);
            RegisterCustomMethodCall(() => RestrictionExtensions.LeProperty(null, null), RestrictionExtensions.ProcessLeProperty);
        }

        /// <summary>
        /// Builds column = value for the member's mapping. Configuration.GetField is read through
        /// First(), so only its first entry is used, and an empty result throws
        /// InvalidOperationException.
        /// </summary>
        private static AbstractExpression Eq(MemberExpression expression, object value)
        {
            var firstProperyMap
                = Configuration.GetField(expression).First();

            var result
                = Restrictions.Eq(firstProperyMap.Value.Alias, firstProperyMap.Value.Name, value);

            // Alias and AccessPath are copied onto the restriction so that later stages know which
            // joined entity the column belongs to; Restrictions.Eq only receives the alias and the
            // column name.
            result.Alias = firstProperyMap.Value.Alias;

            result.AccessPath = firstProperyMap.Value.AccessPath;

            return result;
        }

        /// <summary>
        /// Builds NOT (column = value). The alias and access path are set on the outer Not node,
        /// which is the node handed back to the caller.
        /// </summary>
        private static AbstractExpression Ne(MemberExpression expression, object value)
        {
            var firstProperyMap
                = Configuration.GetField(expression).First();

            AbstractExpression result
                = Restrictions.Not(Restrictions.Eq(firstProperyMap.Value.Alias, firstProperyMap.Value.Name, value));

            result.Alias = firstProperyMap.Value.Alias;

            result.AccessPath = firstProperyMap.Value.AccessPath;

            return result;
        }

        /// <summary>
        /// Builds column &gt; value from the first mapping entry of the member, tagged with its
        /// alias and access path in the same way as Eq.
        /// </summary>
        private static AbstractExpression Gt(MemberExpression expression, object value)
        {

            var firstProperyMap
                = Configuration.GetField(expression).First();

            var result
                = Restrictions.Gt(firstProperyMap.Value.Alias, firstProperyMap.Value.Name, value);

            result.Alias = firstProperyMap.Value.Alias;

            result.AccessPath = firstProperyMap.Value.AccessPath;

            return result;
        }

        /// <summary>
        /// Builds column &gt;= value from the first mapping entry, tagged with its alias and access
        /// path.
        /// </summary>
        private static AbstractExpression Ge(MemberExpression expression, object value)
        {
            var firstProperyMap
                = Configuration.GetField(expression).First();

            var result
                = Restrictions.Ge(firstProperyMap.Value.Alias, firstProperyMap.Value.Name, value);

            result.Alias = firstProperyMap.Value.Alias;

            result.AccessPath = firstProperyMap.Value.AccessPath;

            return result;
        }

        /// <summary>
        /// Builds column &lt; value from the first mapping entry, tagged with its alias and access
        /// path.
        /// </summary>
        private static AbstractExpression Lt(MemberExpression expression, object value)
        {
            var firstProperyMap
                = Configuration.GetField(expression).First();

            var result
                = Restrictions.Lt(firstProperyMap.Value.Alias, firstProperyMap.Value.Name, value);

            result.Alias = firstProperyMap.Value.Alias;

            result.AccessPath = firstProperyMap.Value.AccessPath;
            return result;
        }

        /// <summary>
        /// Builds column &lt;= value from the first mapping entry, tagged with its alias and access
        /// path.
        /// </summary>
        private static AbstractExpression Le(MemberExpression expression, object value)
        {
            var firstProperyMap
                = Configuration.GetField(expression).First();

            var result
                = Restrictions.Le(firstProperyMap.Value.Alias, firstProperyMap.Value.Name, value);

            result.Alias = firstProperyMap.Value.Alias;

            result.AccessPath = firstProperyMap.Value.AccessPath;
            return result;
        }

        /// <summary>
        /// Public so that callers can add their own marker methods beyond those registered in the
        /// static constructor. The lambda body must be a method call, or the cast throws
        /// InvalidCastException. Registering a signature that is already present throws from
        /// Dictionary.Add.
        /// </summary>
        public static void RegisterCustomMethodCall(Expression<Func<bool>> function,
            Func<MethodCallExpression, AbstractExpression> functionProcessor)
        {
            var value = (MethodCallExpression) function.Body;

            var signature = Signature(value.Method);

            _customMethodCallProcessors.Add(signature, functionProcessor);
        }

        /// <summary>
        /// Returns true only for a member read directly off a lambda parameter, such as p.Name,
        /// optionally wrapped in a Convert. ProcessBinaryExpression uses it on the right side to
        /// tell p.Start &lt; p.End, a property comparison, from p.Start &lt; limit, a value
        /// comparison. A read off a captured variable returns false, so the right side is then
        /// evaluated as a value.
        /// </summary>
        private static bool IsMemberExpression(Expression expression)
        {
			if (expression is MemberExpression)
			{
				var memberExpression = (MemberExpression) expression;

                // A static member has no owner expression, so it is never a parameter member.
                if (memberExpression.Expression == null) return false;
                else if (memberExpression.Expression.NodeType == ExpressionType.Parameter)
				{
                    return true;
				}
				else if (memberExpression.NodeType == ExpressionType.MemberAccess)
				{
					return false;
				}
				else
				{
					return false;
				}

			}
			else if (expression is UnaryExpression)
			{
                // if this is a unary convert, extract its member
                var unaryExpression
                    = (UnaryExpression)expression;

                // Only Convert is unwrapped; Not, Negate or any other unary operator throws
                // instead of returning false.
                if (unaryExpression.NodeType != ExpressionType.Convert)
                    throw new Exception("Cannot interpret member from " + expression);

                return IsMemberExpression(unaryExpression.Operand);
            }
			else
			{
				return false;
			}
        }

        /// <summary>
        /// True only for a closed Nullable&lt;T&gt; such as int?; plain value types and reference
        /// types give false.
        /// </summary>
        private static bool IsNullableOfT(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }


        /// <summary>
        /// Resolves the PropertyInfo behind the body of a lambda such as () =&gt; p.Age. A member
        /// counts as direct when its owner is a member access, call, new, parameter, constant or
        /// convert node. A member whose owner is of any other kind falls through to the final
        /// throw, because a MemberExpression matches none of the later branches. A static member
        /// has a null owner, so reading its NodeType throws NullReferenceException. Casting a
        /// field's MemberInfo to PropertyInfo throws InvalidCastException.
        /// </summary>
        public static PropertyInfo FindMemberExpressionProperty(Expression<Func<object>> expressionFunc)
        {
            var expression
                = expressionFunc.Body;

            if (expression is MemberExpression)
            {
                var memberExpression
                    = (MemberExpression)expression;

                if (!(memberExpression.Expression.NodeType != ExpressionType.MemberAccess
                    && memberExpression.Expression.NodeType != ExpressionType.Call
                    && memberExpression.Expression.NodeType != ExpressionType.New
                    && memberExpression.Expression.NodeType != ExpressionType.Parameter
                    && memberExpression.Expression.NodeType != ExpressionType.Constant)
                    || memberExpression.Expression.NodeType == ExpressionType.Convert)
                {
                    // this is a property of type Type or type Nullable<Type>

                    if (IsNullableOfT(memberExpression.Member.DeclaringType))
                    {
                        // For p.Age.Value the owner p.Age is passed back in, so the mapped Age
                        // property is returned instead of Nullable's Value.
                        if (memberExpression.Member.Name == "Value") // handles use of Nullable<int>.Value inside expression - a complete hack AFAICS
                            return FindMemberExpressionProperty(memberExpression.Expression);
                    }

                    return (PropertyInfo)memberExpression.Member;
                }  
            }

            if (expression is UnaryExpression)
            {
                // if this is a unary convert, extract its member
                var unaryExpression
                    = (UnaryExpression)expression;

                if (unaryExpression.NodeType != ExpressionType.Convert)
                    throw new Exception("Cannot interpret member from " + expression);

                // A Convert, as produced by boxing to object in the lambda, is peeled off and its
                // operand resolved with the Expression overload.
                return FindMemberExpressionProperty(unaryExpression.Operand);
            }
            
            if (expression is MethodCallExpression)
            {
                // if this is indexer method get_Item, return the base object
                var methodCallExpression = (MethodCallExpression)expression;
                // For an indexer read such as p.Tags[0], the collection p.Tags is resolved. For
                // Enumerable.First(p.Items), the method is static, so the source sits in
                // Arguments[0] rather than in Object. Any other method call throws.
                if (methodCallExpression.Method.Name == "get_Item")
                    return FindMemberExpressionProperty(methodCallExpression.Object);
                if (methodCallExpression.Method.Name == "First")
                    return FindMemberExpressionProperty(methodCallExpression.Arguments[0]);

                throw new Exception("Unrecognised method call in epression " + expression);
            }
            
            throw new Exception("Could not determine member from " + expression);
        }


        /// <summary>
        /// Same resolution as the lambda overload, used by ProcessMemberExpression. Here a direct
        /// member must be owned by a member access, call, parameter or constant node; New and
        /// Convert owners are not accepted in this overload.
        /// </summary>
        public static PropertyInfo FindMemberExpressionProperty(Expression expression)
        {
            if (expression is MemberExpression)
            {
                var memberExpression
                    = (MemberExpression)expression;

                if (!(memberExpression.Expression.NodeType != ExpressionType.MemberAccess
                    && memberExpression.Expression.NodeType != ExpressionType.Call
                    && memberExpression.Expression.NodeType != ExpressionType.Parameter)
                    || memberExpression.Expression.NodeType == ExpressionType.Constant)
                {
                    // this is a property of type Type or type Nullable<Type>

                    if (IsNullableOfT(memberExpression.Member.DeclaringType))
                    {
                        if (memberExpression.Member.Name == "Value") // handles use of Nullable<int>.Value inside expression - a complete hack AFAICS
                            return FindMemberExpressionProperty(memberExpression.Expression);
                    }
                    return (PropertyInfo)memberExpression.Member;
                }
            }

            if (expression is UnaryExpression)
            {
                // if this is a unary convert, extract its member
                var unaryExpression
                    = (UnaryExpression)expression;

                if (unaryExpression.NodeType != ExpressionType.Convert)
                    throw new Exception("Cannot interpret member from " + expression);

                return FindMemberExpressionProperty(unaryExpression.Operand);
            }

            if (expression is MethodCallExpression)
            {
                // if this is indexer method get_Item, return the base object
                var methodCallExpression = (MethodCallExpression)expression;
                if (methodCallExpression.Method.Name == "get_Item")
                    return FindMemberExpressionProperty(methodCallExpression.Object);
                if (methodCallExpression.Method.Name == "First")
                    return FindMemberExpressionProperty(methodCallExpression.Arguments[0]);

                throw new Exception("Unrecognised method call in epression " + expression);
            }

            throw new Exception("Could not determine member from " + expression);
        }

        /// <summary>
        /// Like the Expression overload of FindMemberExpressionProperty, but the direct case
        /// returns the MemberInfo without a cast, so fields are accepted there. The Nullable,
        /// Convert and method-call paths still go through FindMemberExpressionProperty, which
        /// demands a property.
        /// </summary>
        public static MemberInfo FindMemberExpression(Expression expression)
        {
            if (expression is MemberExpression)
            {
                var memberExpression
                    = (MemberExpression)expression;

                if (!(memberExpression.Expression.NodeType != ExpressionType.MemberAccess
                    && memberExpression.Expression.NodeType != ExpressionType.Call
                    && memberExpression.Expression.NodeType != ExpressionType.Parameter)
                    || memberExpression.Expression.NodeType == ExpressionType.Constant)
                {
                    // this is a property of type Type or type Nullable<Type>

                    if (IsNullableOfT(memberExpression.Member.DeclaringType))
                    {
                        if (memberExpression.Member.Name == "Value") // handles use of Nullable<int>.Value inside expression - a complete hack AFAICS
                            return FindMemberExpressionProperty(memberExpression.Expression);
                    }

                    return memberExpression.Member;
                }
            }

            if (expression is UnaryExpression)
            {
                // if this is a unary convert, extract its member
                var unaryExpression
                    = (UnaryExpression)expression;

                if (unaryExpression.NodeType != ExpressionType.Convert)
                    throw new Exception("Cannot interpret member from " + expression);

                return FindMemberExpressionProperty(unaryExpression.Operand);
            }
            if (expression is MethodCallExpression)
            {
                // if this is indexer method get_Item, return the base object
                var methodCallExpression
                    = (MethodCallExpression)expression;
                if (methodCallExpression.Method.Name == "get_Item")
                    return FindMemberExpressionProperty(methodCallExpression.Object);
                if (methodCallExpression.Method.Name == "First")
                    return FindMemberExpressionProperty(methodCallExpression.Arguments[0]);
                throw new Exception("Unrecognised method call in epression " + expression);
            }
            throw new Exception("Could not determine member from " + expression);
        }

        /// <summary>
        /// Gives the static CLR type that ConvertType will convert the right-hand value to. For
        /// (object)p.Age the Convert is peeled, so int? is returned rather than object. Any method
        /// call gives typeof(Type) whatever it returns, and ConvertType then throws unless the
        /// value is null or already a Type.
        /// </summary>
        public static Type FindMemberType(Expression expression)
        {
            if (expression is MemberExpression)
            {
                var memberExpression
                    = (MemberExpression) expression;
                return memberExpression.Type;
            }

            if (expression is UnaryExpression)
            {
                // if this is a unary convert, extract its member
                var unaryExpression
                    = (UnaryExpression) expression;

                if (unaryExpression.NodeType != ExpressionType.Convert)
                    throw new Exception("Cannot interpret member from " + expression);

                return FindMemberType(unaryExpression.Operand);
            }

            if (expression is MethodCallExpression)
            {
                return typeof(Type);

            }

            throw new Exception("Could not determine member type from " + expression);
        }

        /// <summary>
        /// Evaluates a sub-tree by wrapping it in a parameterless lambda, compiling it and invoking
        /// it, which reads captured locals and constants. A tree that still uses the lambda's
        /// parameter, such as p.Address.City, cannot compile without it and ends in the exception
        /// below. Every call compiles a new delegate.
        /// </summary>
        public static object FindValue(this Expression expression)
        {
            try
            {
                var getterLambda
                    = Expression.Lambda(expression);

                var getter
                    = getterLambda.Compile();

                return getter.DynamicInvoke();
            }
            catch
            {
                // Any failure, in compiling or in the invoked code, is replaced by a plain
                // Exception whose message includes the expression text; the original exception is
                // not kept as inner exception.
                throw new Exception("Falha ao avaliar expressão dinâmica.\n" + expression);
            }
        }
        /// <summary>
        /// Same as the Expression overload, but the typed lambda is compiled and invoked directly,
        /// so there is no extra wrapping lambda. Failures are reported the same way.
        /// </summary>
        public static object FindValue(Expression<Func<object>> expression)
        {
            try
            {
               
                var getter
                    = expression.Compile();

                return getter();
            }
            catch
            {
                throw new Exception("Falha ao avaliar expressão dinâmica.\n" + expression);
            }
        }



        /// <summary>
        /// Brings an evaluated value to a member's type. Worked cases: 1 with an int? target is
        /// returned as is when the target already accepts it. 3 with a MyEnum? target becomes
        /// MyEnum through the Nullable unwrap and Enum.ToObject. 5 with a ushort target goes
        /// through Convert.ChangeType. 2.5 with a decimal target goes through Convert.ToDecimal.
        /// Other targets, such as a string for a DateTime member, reach the throw. Entities pass
        /// unchanged because they are already instances of the member type.
        /// </summary>
        public static object ConvertType(object value, Type type)
        {
            // null arguments are ok
            if (value == null || type.IsInstanceOfType(value))
                return value;

            // if this is a nullable<whatever> expression - get the base
            if (IsNullableOfT(type))
                type = Nullable.GetUnderlyingType(type);

            // special case for enums
            if (type.IsEnum)
                return System.Enum.ToObject(type, value);

            // special case for primitive types - helps with types like ushort
            if (type.IsPrimitive)
                return Convert.ChangeType(value, type);

            // special case for decimals as this is not a primitive type
            if (type == typeof(decimal))
                return Convert.ToDecimal(value);

            throw new Exception("Cannot convert '"+(value!=null ? value.ToString() : "null") + "' to " + type);
        }

        /// <summary>
        /// SQL cannot bind a parameter to an unknown value, so null comparisons become IS NULL (for
        /// Equal) or NOT IS NULL (for NotEqual). The alias goes into the IsNull call and the access
        /// path is set on the result. Any other operator, such as p.Age &gt; null, leaves result
        /// null and reaches the throw.
        /// </summary>
        private static AbstractExpression ProcessSimpleNullExpression(
            KeyValuePair<string, FieldValueItem> field,
            ExpressionType expressionType)
        {
            var alias = field.Value.Alias;
            var propertyName = field.Value.Name;
            AbstractExpression result = null;


            if (expressionType == ExpressionType.Equal)
            {
                result = Restrictions.IsNull(alias, propertyName);
            }
            if (expressionType == ExpressionType.NotEqual)
            {
                result = Restrictions.Not(Restrictions.IsNull(alias, propertyName));
            }

            if (result != null)
            {
                result.AccessPath = field.Value.AccessPath;
                return result;
            }

            throw new Exception("Cannot supply null Value to operator " + expressionType);
        }

        /// <summary>
        /// Visual Basic compiles string = and &lt; as CompareString(a, b, flag) compared with 0.
        /// The outer operator is reused with a and b as operands, so CompareString(a, b, false)
        /// &lt; 0 becomes a &lt; b and = 0 becomes a = b; the third argument is not read.
        /// </summary>
        private static AbstractExpression ProcessVisualBasicStringComparison(BinaryExpression be)
        {
            /* Here we need to decode a VB string comparision expression.
                * 
                * It comes in the general form:
                * VisualBasic.CompilerServices.Operators.CompareString(m =&gt; m.Lastname, "Smith", false) == 0
                * 
                * So we need to extract the args from that expression, and send them through the right process method 
                */
            var left
                = (MethodCallExpression)be.Left;

            // As in ProcessBinaryExpression, the choice between property comparison and value
            // comparison depends on whether the second operand is a direct parameter member.
            if (IsMemberExpression(left.Arguments[1]))
            {
                return ProcessMemberExpression(left.Arguments[0], left.Arguments[1], be.NodeType);
            }

            return ProcessSimpleExpression(left.Arguments[0], left.Arguments[1], be.NodeType);

        }

        /// <summary>
        /// A Convert on the left, as in (int)p.Status == 1 for an enum member, is peeled.
        /// FindMemberType then reports the enum type, and ConvertType turns 1 into the matching
        /// enum value before the restriction is built.
        /// </summary>
        private static AbstractExpression ProcessSimpleExpression(BinaryExpression be)
        {
            // handle VB-style string comparison
            if (be.Left.NodeType == ExpressionType.Call
                && ((MethodCallExpression)be.Left).Method.Name == "CompareString")
            {
                return ProcessVisualBasicStringComparison(be);
            }

            if (be.Left.NodeType == ExpressionType.Convert)
            {
                return ProcessSimpleExpression(((UnaryExpression)be.Left).Operand, be.Right, be.NodeType);
            }

            return ProcessSimpleExpression(be.Left, be.Right, be.NodeType);
        }

        /// <summary>
        /// The order of steps: reject unsupported operators, take the member type, hand
        /// entity-typed right sides to ProcessEntityExpression, evaluate the right side, convert
        /// it, and only then require a MemberExpression on the left. Because of this order, an
        /// evaluation failure on the right is reported before a wrong left side.
        /// </summary>
        private static AbstractExpression ProcessSimpleExpression(Expression left, Expression right, ExpressionType nodeType)
        {
            if (!_simpleExpressionCreators.ContainsKey(nodeType))
                throw new Exception("Unhandled simple expression type: " + nodeType);

            var propertyType = FindMemberType(left);

            // Entity values are decided by the right side's static type, so the comparison becomes
            // key columns rather than one parameter.
            if (DbTypeUtils.IsEntityClass(right.Type))
            {
                return ProcessEntityExpression(left, right, nodeType);
            }

            var valueAtRightSide = FindValue(right);

            valueAtRightSide
                = ConvertType(valueAtRightSide, propertyType);

            if (!(left is MemberExpression))
            {
                throw new Exception("The left expression must be a MemberExpression.");
            }

            if (valueAtRightSide == null)
            {
                // Criteria is written to handle null as a special case - you can't parameterise a variable in SQL to an unknown Value - you 
                // need to use IS NULL or IS NOT NULL

                // A null Value can occur if something like this is used:
                // p => p.Surname == p.Lastname
                // if p.Lastname is a field with a nullable Type

                // A null Value can also be supplied explicitly by the caller, but this usage is not encouraged.
                // Caller should use p => p.Surname == null or p => p.Surname.IsNull() instead.
                
                var keyPairValuesFields = Configuration.GetField((MemberExpression)left).First();
                // A null right-hand value goes to IS NULL handling, never to the creator table,
                // because no builder there is given a null parameter.
                return ProcessSimpleNullExpression(keyPairValuesFields, nodeType);
            }

            // Now build the Restriction
            var func
                = _simpleExpressionCreators[nodeType];

            // The builder receives the left member and the converted value; for p.Age >= 18 this
            // is Ge with the Age mapping and 18.
            var result
                = func((MemberExpression)left, valueAtRightSide);

            return result;
        }

        /// <summary>
        /// Expands p.Customer == someCustomer into one comparison per key part of the value, all
        /// joined in a Conjunction. Worked case: key parts A = 7 and B = 3, a BelongsTo link whose
        /// ForeignKey is A and whose own column is X, gives X = 7 AND B = 3. Without a BelongsTo
        /// every part uses the link's own column name. With NotEqual each part becomes its own NOT
        /// (=) inside the same conjunction. An entity with no key fields yields an empty
        /// conjunction.
        /// </summary>
        private static AbstractExpression ProcessEntityExpression(Expression left, Expression right, ExpressionType nodeType)
        {
            if (!_simpleExpressionCreators.ContainsKey(nodeType))
            {
                throw new Exception("Unhandled simple expression type: " + nodeType);
            }

            var propertyType = FindMemberType(left);

            var valueAtRightSide = FindValue(right);

            valueAtRightSide
                = ConvertType(valueAtRightSide, propertyType);


            // The cast throws InvalidCastException when the value of an entity-class type does not
            // implement IManagedEntity.
            var entity
                = (IManagedEntity)valueAtRightSide;

            var dictionary
                = Configuration.GetKeyFields(entity);

            Conjunction conjunction
                = Restrictions.Conjunction();

            if (!(left is MemberExpression))
            {
                throw new Exception("The left expression must be a MemberExpression.");
            }
            
            var field
                = Configuration.GetField((MemberExpression)left).First();

            var belongsTo
                = field.Value.Column as Attributes.BelongsToAttribute;

            foreach (var column in dictionary)
            {
                // As BelongsToAttribute stores them, the key part named by ForeignKey is in the
                // link's own column and the other parts are in columns of their own names.
                var name = belongsTo == null || column.Key == belongsTo.ForeignKey ? field.Value.Name : column.Key;

                conjunction.Add(CreateFieldExpression(field, name, nodeType, column.Value.FieldValue));
            }

            return conjunction;
        }

        /// <summary>
        /// Builds one key-part comparison on the link's alias with the chosen column name, tagged
        /// with the link's alias and access path. The default branch covers Equal; callers have
        /// already rejected node types outside _simpleExpressionCreators.
        /// </summary>
        private static AbstractExpression CreateFieldExpression(KeyValuePair<string, FieldValueItem> field, string name,
            ExpressionType nodeType, object value)
        {
            AbstractExpression result;

            switch (nodeType)
            {
                case ExpressionType.GreaterThan:
                    result = Restrictions.Gt(field.Value.Alias, name, value);
                    break;
                case ExpressionType.GreaterThanOrEqual:
                    result = Restrictions.Ge(field.Value.Alias, name, value);
                    break;
                case ExpressionType.LessThan:
                    result = Restrictions.Lt(field.Value.Alias, name, value);
                    break;
                case ExpressionType.LessThanOrEqual:
                    result = Restrictions.Le(field.Value.Alias, name, value);
                    break;
                case ExpressionType.NotEqual:
                    result = Restrictions.Not(Restrictions.Eq(field.Value.Alias, name, value));
                    break;
                default:
                    result = Restrictions.Eq(field.Value.Alias, name, value);
                    break;
            }

            result.Alias = field.Value.Alias;

            result.AccessPath = field.Value.AccessPath;

            return result;
        }

        /// <summary>
        /// Comparison of two parameter members, such as p.Start &lt; p.End.
        /// </summary>
        private static AbstractExpression ProcessMemberExpression(BinaryExpression be)
        {
            return ProcessMemberExpression(be.Left, be.Right, be.NodeType);
        }

        /// <summary>
        /// Both sides are resolved to PropertyInfo before the operator check, so an unresolvable
        /// member is reported before an unhandled operator. The restriction is built from
        /// Configuration.GetFieldName of each property, with no alias or access path set here.
        /// </summary>
        private static AbstractExpression ProcessMemberExpression(Expression left, Expression right,
            ExpressionType nodeType)
        {
            var leftProperty = FindMemberExpressionProperty(left);
            var rightProperty = FindMemberExpressionProperty(right);

            if (!_propertyExpressionCreators.ContainsKey(nodeType))
                throw new Exception("Unhandled property expression type: " + nodeType);

            var func
                = _propertyExpressionCreators[nodeType];

            var result 
                = func(Configuration.GetFieldName(leftProperty), Configuration.GetFieldName(rightProperty));

            return result;
        }

        /// <summary>
        /// Both operands are translated recursively, left first, so a chain a &amp;&amp; b
        /// &amp;&amp; c nests as And(And(a, b), c) following the tree's shape.
        /// </summary>
        private static AbstractExpression ProcessAndExpression(BinaryExpression expression)
        {
            return Restrictions.And(ProcessExpression(expression.Left), ProcessExpression(expression.Right));
        }

        /// <summary>
        /// Translates both operands recursively and joins them with Or, keeping the tree's nesting.
        /// </summary>
        private static AbstractExpression ProcessOrExpression(BinaryExpression expression)
        {
            return Restrictions.Or(ProcessExpression(expression.Left), ProcessExpression(expression.Right));
        }

        /// <summary>
        /// Only short-circuit &amp;&amp; and || are split; bitwise &amp; and |, arithmetic and
        /// coalesce reach the default branch and throw. For comparisons the left side is always
        /// treated as the mapped member and the right side decides the path.
        /// </summary>
        private static AbstractExpression ProcessBinaryExpression(BinaryExpression expression)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.AndAlso:
                    return ProcessAndExpression(expression);



                case ExpressionType.OrElse:
                    return ProcessOrExpression(expression);


                case ExpressionType.Equal:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.NotEqual:
                    if (IsMemberExpression(expression.Right))
                        return ProcessMemberExpression(expression);
                    return ProcessSimpleExpression(expression);
                    
                default:
                    throw new Exception("Unhandled binary expression: "
                        + expression.NodeType + ", " + expression.ToString());
            }
        }

        /// <summary>
        /// Builds the registry key. A non-generic method gets its declaring type's full name, a
        /// colon and MethodInfo.ToString(), which includes the return type and parameter types, so
        /// overloads of IsLike get distinct keys. A generic method gets only its type and name, so
        /// any closed instantiation matches its registration.
        /// </summary>
        private static string Signature(MethodInfo methodInfo)
        {
            if (methodInfo.IsGenericMethod)
            {
                return methodInfo.DeclaringType.FullName + ":" + methodInfo.Name;
            }

            return methodInfo.DeclaringType.FullName + ":" + methodInfo;
        }

        /// <summary>
        /// Looks up the builder for a marker method call and hands it the whole call node. Any
        /// method without a registration, such as p.Name.StartsWith("a"), throws with its signature
        /// in the message.
        /// </summary>
        private static AbstractExpression ProcessCustomMethodCall(MethodCallExpression methodCallExpression)
        {
            var signature
                = Signature(methodCallExpression.Method);

            if (!_customMethodCallProcessors.ContainsKey(signature))
            {
                throw new Exception("Unrecognised method call: "
                    + signature);
            }

            var processor = _customMethodCallProcessors[signature];

            var restriction
                = processor(methodCallExpression);

            return restriction;
        }

        /// <summary>
        /// Handles bodies that are not binary: a bare member becomes column = true, and a negated
        /// parameter member becomes column = false. A negation of anything else becomes Not of its
        /// translation. Any other unary node is dropped and its operand translated. A method call
        /// must be a registered marker. The member branches use only the alias and column name from
        /// the first mapping entry.
        /// </summary>
        private static AbstractExpression ProcessBooleanExpression(Expression expression)
        {
            // if it's just a member expression (e.g. p => p.IsDeleted)
            // then assume it's true (e.g. p => p.IsDeleted == true)
            if (expression is MemberExpression)
            {
                var keyPairFieldValues 
                    = Configuration.GetField((MemberExpression)expression).First();

                var restriction
                    = Restrictions.Eq(keyPairFieldValues.Value.Alias, keyPairFieldValues.Value.Name, true);

                return restriction;
            }

            // if it's a unary expression which only contains a member expression (e.g. p => !p.IsDeleted)
            // then assume it's false (e.g. p => p.IsDeleted == false)
            if (expression is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)expression;

                if (unaryExpression.NodeType == ExpressionType.Not)
                {
                    if (IsMemberExpression(unaryExpression.Operand))
                    {
                        var keyFieldPairValues = 
                            Configuration.GetField((MemberExpression)unaryExpression.Operand).First();

                        var restriction
                            = Restrictions.Eq(keyFieldPairValues.Value.Alias, keyFieldPairValues.Value.Name
                                , false);

                        return restriction;
                    }
                    else
                    {
                        return Restrictions.Not(ProcessExpression(unaryExpression.Operand));
                    }
                }
                // Non-Not unary nodes, typically the Convert to object in a Func<object> lambda
                // body, are translated through their operand, so () => (object)p.IsActive behaves
                // like () => p.IsActive.
                return ProcessExpression(unaryExpression.Operand);
            }

            if (expression is MethodCallExpression)
            {
                var methodCallExpression = (MethodCallExpression)expression;

                return ProcessCustomMethodCall(methodCallExpression);
            }

            throw new Exception("Could not determine member type from " + 
                expression.NodeType + ", " + expression+ ", " + expression.GetType());
        }

        /// <summary>
        /// Central recursion point used by the And/Or and Not handling: binary nodes go to the
        /// comparison and logic path, everything else to the boolean and method-call path.
        /// </summary>
        public static AbstractExpression ProcessExpression(Expression expression)
        {
            if (expression is BinaryExpression)
                return ProcessBinaryExpression((BinaryExpression)expression);

            return ProcessBooleanExpression(expression);
        }

        /// <summary>
        /// Only the body is translated; the lambda's parameters are not read, and members are
        /// recognised by their node shape alone.
        /// </summary>
        private static AbstractExpression ProcessLambdaExpression(LambdaExpression expression)
        {
            return ProcessExpression(expression.Body);
        }

        /// <summary>
        /// Entry point for predicates over an entity type, such as p =&gt; p.Age &gt; 18 &amp;&amp;
        /// p.Active.
        /// </summary>
        public static AbstractExpression ProcessExpression<T>(Expression<Func<T, bool>> expression)
        {
            return ProcessLambdaExpression(expression);
        }

        /// <summary>
        /// Entry point for parameterless predicates; members here are reads off captured objects.
        /// </summary>
        public static AbstractExpression ProcessExpression(Expression<Func<bool>> expression)
        {
            return ProcessLambdaExpression(expression);
        }
        /// <summary>
        /// For an object-typed lambda the bool body is wrapped in a Convert, which
        /// ProcessBooleanExpression peels before translating.
        /// </summary>
        public static AbstractExpression ProcessExpression(Expression<Func<object>> expression)
        {
            return ProcessLambdaExpression(expression);
        }

        /// <summary>
        /// Extension form of the Func&lt;bool&gt; entry point, translating the same way.
        /// </summary>
        public static AbstractExpression ToAbstractExpression(this Expression<Func<bool>> expression)
        {
            return ProcessLambdaExpression(expression);
        }

        /// <summary>
        /// Returns one restriction per lambda in input order; they are not combined, so the caller
        /// decides between And and Or. A null array throws when enumerated.
        /// </summary>
        public static IEnumerable<AbstractExpression> ProcessExpressions(this Expression<Func<bool>>[] expressions)
        {
            var result = new List<AbstractExpression>();

            foreach (var expression in expressions)
            {
                result.Add(ProcessLambdaExpression(expression));
            }

            return result;
        }
        

        /// <summary>
        /// Walks the chain from the outer member inward, prefixing each member name with
        /// InternalAliasSeparator, and stops at the first FieldInfo, whose name is left out. For ()
        /// =&gt; order.Customer.Name, with order a captured local, the result is Customer,
        /// separator, Name. A chain that ends at a parameter or constant instead of a field fails
        /// the cast to MemberExpression.
        /// </summary>
        public static string GetFullQualifiedMemberString(this MemberExpression expression)
        {
            var result = expression.Member.Name;
            expression = (MemberExpression)expression.Expression;

            while (!(expression.Member is FieldInfo))
            {
                result = expression.Member.Name + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + result;
                expression = (MemberExpression)expression.Expression;
            }
            return result;
        }

        /// <summary>
        /// Builds a path that starts with the runtime type name of the object at the root of the
        /// chain. Worked case: () =&gt; order.Customer.Name with order holding an Order gives
        /// Order, separator, Customer, separator, Name. Since GetType is used, a subclass or proxy
        /// value contributes its own type name. The body may be the member itself or a Convert
        /// around it; any other shape fails the cast.
        /// </summary>
        public static string GetFullQualifiedAccessPath(this Expression<Func<object>> expression)
        {
            MemberExpression expressionInternal;

            if (expression.Body is MemberExpression)
                expressionInternal = (MemberExpression)expression.Body;

            else
            {
                expressionInternal = (MemberExpression)((UnaryExpression)expression.Body).Operand;
            }

            var result
                = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + expressionInternal.Member.Name;


            // A property read off the entity itself (() => Id in its own DefaultTextExpressions)
            // starts at that constant: the entity is its root. Read off another object (a page's
            // () => Operacao), it is the value itself, as below.
            if (expressionInternal.Expression is ConstantExpression root && expressionInternal.Member is PropertyInfo && root.Value is IManagedEntity)
            {
                // For () => Id inside an Order the result is Order followed by the separator and
                // Id.
                return root.Value.GetType().Name + result;
            }

            // When the member is the captured variable itself, as in () => order, only the
            // runtime type name of its value is returned, e.g. Order. A null value makes GetType
            // throw.
            if (expressionInternal.Expression.NodeType == ExpressionType.Constant
                    || expressionInternal.Member.MemberType == MemberTypes.Field)
            {
                var instance = FindValue(expressionInternal);
                return instance.GetType().Name;
            }

            // Past the two early returns the owner is a member in its own right; each non-field
            // member is prefixed until the captured field, whose value supplies the leading type
            // name.
            expressionInternal
                = (MemberExpression)expressionInternal.Expression;

            while (!(expressionInternal.Member is FieldInfo))
            {
                result = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + expressionInternal.Member.Name + result;
                expressionInternal = (MemberExpression)expressionInternal.Expression;
            }

            var resultInstance = FindValue(expressionInternal);

            result = resultInstance.GetType().Name + result;
            return result;
        }
        /// <summary>
        /// Materialises the sequence once and reuses the array overload, so the order of paths
        /// follows the input order.
        /// </summary>
        public static string[] GetFullQualifiedAccessPaths(this IEnumerable<Expression<Func<object>> >expressions)
        {
            return GetFullQualifiedAccessPaths(expressions.ToArray());
        }
        /// <summary>
        /// Each path lands at the index of its lambda; a failure on any element throws and no
        /// partial array is returned.
        /// </summary>
        public static string[] GetFullQualifiedAccessPaths(this Expression<Func<object>>[] expressions)
        {
            var result = new string[expressions.Length];
            var index = 0;
            foreach (var expression in expressions)
            {
                result[index] = GetFullQualifiedAccessPath(expression);
                index++;
            }
            return result;
        }
        /// <summary>
        /// Same paths as GetFullQualifiedAccessPaths, but collected in a HashSet, so duplicates
        /// collapse and no order is guaranteed.
        /// </summary>
        public static HashSet<string> GetAccessPaths(this Expression<Func<object>>[] expressions)
        {
            var result = new HashSet<string>();
            foreach (var expression in expressions)
            {
                result.Add(GetFullQualifiedAccessPath(expression));
            }
            return result;
        }

        /// <summary>
        /// Variant for a bare member chain. A property whose declared type is an interface does not
        /// add its name, but the walk still passes through it. For o.Header.Status with Header
        /// typed as an interface, the result is the type of o, separator, Status. When the chain
        /// reaches a constant owner, the constant's runtime type name becomes the root and the walk
        /// stops early.
        /// </summary>
        public static string GetFullQualifiedAccessPath(this MemberExpression memberExpression)
        {
            try
            {
                var result
                    = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name;

                memberExpression
                    = (MemberExpression)memberExpression.Expression;

                while (!(memberExpression.Member is FieldInfo))
                {
                    if (memberExpression.Member is PropertyInfo
                        && !((PropertyInfo) memberExpression.Member).PropertyType.IsInterface)
                    {
                        result = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name + result;
                    }
                    // A path read off the entity itself (this.Operacao.Id in a subquery of the
                    // entity's own) starts at a constant: the entity is its root.
                    if (memberExpression.Expression is ConstantExpression root)
                    {
                        return root.Value.GetType().Name + result;
                    }
                    memberExpression = (MemberExpression)memberExpression.Expression;
                }

                // The loop ends at a field, normally the captured variable, whose evaluated value
                // names the root type; a null value makes GetType throw.
                var instance = FindValue(memberExpression);

                result = instance.GetType().Name + result;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Variant for a Convert-wrapped member, such as a boxed value-type property. There is no
        /// interface skipping and no constant-root check: every non-field member adds its name
        /// before the field's runtime type name.
        /// </summary>
        public static string GetFullQualifiedAccessPath(this UnaryExpression expression)
        {
            var memberExpression
                = (MemberExpression)expression.Operand;

            var result
                = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name;

            memberExpression = (MemberExpression)memberExpression.Expression;

            while (!(memberExpression.Member is FieldInfo))
            {
                result = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name + result;
                memberExpression = (MemberExpression)memberExpression.Expression;
            }

            var instance = FindValue(memberExpression);

            result = instance.GetType().Name + result;
            return result;
        }

        /// <summary>
        /// Like GetFullQualifiedAccessPath but leaves out the final member, naming the object that
        /// declares it. Worked cases: () =&gt; order.Customer.Name gives Order, separator,
        /// Customer. () =&gt; order.Id gives just Order, because the loop never runs when the owner
        /// is already the captured field.
        /// </summary>
        public static string GetFullQualifiedDeclarator(this Expression<Func<object>> expression)
        {
            MemberExpression memberExpression;
            if (expression.Body is MemberExpression)
                memberExpression = (MemberExpression)expression.Body;
            else
                memberExpression = (MemberExpression)((UnaryExpression)expression.Body).Operand;
            
            var result = "";

            memberExpression = (MemberExpression)memberExpression.Expression;

            while (!(memberExpression.Member is FieldInfo))
            {
                result = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name + result;
                memberExpression = (MemberExpression)memberExpression.Expression;
            }

            var result2 = FindValue(memberExpression);

            result = result2.GetType().Name + result;
            return result;
        }

        /// <summary>
        /// Declarator of a bare member chain: root type name plus the owner members, without the
        /// final member's name.
        /// </summary>
        public static string GetFullQualifiedDeclarator(this MemberExpression memberExpression)
        {
            var result = "";

            memberExpression = (MemberExpression)memberExpression.Expression;

            while (!(memberExpression.Member is FieldInfo))
            {
                result = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name + result;
                memberExpression = (MemberExpression)memberExpression.Expression;
            }

            var instance = FindValue(memberExpression);

            result = instance.GetType().Name + result;
            return result;
        }

        /// <summary>
        /// Declarator of a Convert-wrapped member; the operand must be a MemberExpression or the
        /// cast throws.
        /// </summary>
        public static string GetFullQualifiedDeclarator(this UnaryExpression expression)
        {
            var memberExpression = (MemberExpression)expression.Operand;

            var result = "";

            memberExpression = (MemberExpression)memberExpression.Expression;

            while (!(memberExpression.Member is FieldInfo))
            {
                result = ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + memberExpression.Member.Name + result;
                memberExpression = (MemberExpression)memberExpression.Expression;
            }

            var instance = FindValue(memberExpression);

            result = instance.GetType().Name + result;
            return result;
        }

        /// <summary>
        /// Expects a body that is a method call whose first argument is an array initializer, as
        /// produced by a params call; any other shape throws InvalidCastException. Each element,
        /// unwrapped from its boxing Convert when present, becomes one access path through the
        /// MemberExpression overload, in element order.
        /// </summary>
        public static List<string> GetAccessPathListArray(this Expression<Func<object>> fieldsExpression)
        {
            try
            {
                var fields = new List<string>();
                var arrayInit = (NewArrayExpression)((MethodCallExpression)fieldsExpression.Body).Arguments[0];
                foreach (var exp in arrayInit.Expressions)
                {
                    MemberExpression memberExp;
                    if (exp is UnaryExpression)
                        memberExp = (MemberExpression)((UnaryExpression)exp).Operand;
                    else
                        memberExp = (MemberExpression)exp;
                    fields.Add(GetFullQualifiedAccessPath(memberExp));
                }
                return fields;
            }
            catch { throw; }
        }

        /// <summary>
        /// Same steps and result as GetAccessPathListArray: one access path per element of the
        /// array passed as the call's first argument, in element order.
        /// </summary>
        public static List<string> GetAccessPathList(this Expression<Func<object>> fieldsExpression)
        {
            try
            {
                var fields = new List<string>();
                var arrayInit = (NewArrayExpression)((MethodCallExpression)fieldsExpression.Body).Arguments[0];
                foreach (var exp in arrayInit.Expressions)
                {
                    MemberExpression memberExp;
                    if (exp is UnaryExpression)
                        memberExp = (MemberExpression)((UnaryExpression)exp).Operand;
                    else
                        memberExp = (MemberExpression)exp;
                    fields.Add(GetFullQualifiedAccessPath(memberExp));
                }
                return fields;
            }
            catch { throw; }
        }

        /// <summary>
        /// Unwraps any unary body, not only Convert, and casts what remains; a body that is neither
        /// a member nor a unary node around one throws InvalidCastException.
        /// </summary>
        public static MemberExpression GetMemberExpression(this LambdaExpression lambdaExpression)
        {
            MemberExpression memberExpression;

            if (lambdaExpression.Body is UnaryExpression unaryExpression)
            {
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambdaExpression.Body;
            }
            return memberExpression;
        }

        /// <summary>
        /// Same unwrapping for a bare expression: a member is returned as is, otherwise the node
        /// must be unary with a member operand.
        /// </summary>
        public static MemberExpression GetMemberExpression(this Expression expression)
        {
            MemberExpression memberExpression;
            if (expression is MemberExpression)
                memberExpression = (MemberExpression)expression;
            else
                memberExpression = (MemberExpression)((UnaryExpression)expression).Operand;
            return memberExpression;
        }
        /// <summary>
        /// Works only when the member is a property; a field gives an InvalidCastException.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(this LambdaExpression lambdaExpression)
        {
            return (PropertyInfo)(((MemberExpression)lambdaExpression.GetMemberExpression()).Member);
        }
    }
}
