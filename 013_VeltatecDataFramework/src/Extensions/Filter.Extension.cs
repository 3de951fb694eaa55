/*
 * Turns Filter definitions into criteria expressions and maintains the dictionaries that hold
 * them. The AddFilter and AddPreFilter methods build a Filter from a property lambda by resolving
 * its column mapping, its declaring path and an operation, and then store it under a name.
 * Pre-filters also receive a fixed value when they are inserted, while AddFilter sets none.
 * GetExpression later reads a Filter's column, operation and value array, converts the value
 * toward the property type, and emits a Restrictions expression tagged with the column's table
 * name.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Veltatec.Data.Framework.Extensions
{
    public static class FilterExtension
    {
        public static AbstractExpression GetExpression(this Filter filter) {
            try {
                string alias = filter.TableAlias;
                AbstractExpression curExpression = null;

                // Get returns null for an empty value array instead of throwing, so a filter with
                // no values reaches the checks below with a null value.
                object value = filter.Value.Get(0);
                Type propType = filter.Column.Property.PropertyType;

                bool convertible = false;

                // When the property's type is an entity class, the comparison targets that
                // entity's first key property. propType switches to the key's type and the value
                // is converted to it. For example, an entity keyed by int is compared against an
                // int.
                if (DbTypeUtils.IsEntityClass(filter.Column.Property)) {
                    propType = ManagedEntityUtils.GetFirstKeyProperty(filter.Column.Property.PropertyType).PropertyType;
                    value = ConvertUtils.ConvertType(value, propType);
                }

                // convertible decides whether any expression is built at all; when it stays false
                // the method returns null.
                convertible = ConvertUtils.CanConvertType(propType, value);

                // An IsNull filter type overrides the operation from its first value, which must
                // be a string: "false" selects IS_NULL and any other string selects IS_NOT_NULL.
                // It also forces convertible, since neither operation uses the value.
                if (filter.FilterConfig != null) {
                    if (filter.FilterConfig.FilterType == FilterTypeEnum.IsNull) {
                        if ((string)filter.Value[0] == "false") {
                            filter.Operation = OperatorEnum.IS_NULL;
                        } else {
                            filter.Operation = OperatorEnum.IS_NOT_NULL;
                        }
                        convertible = true;
                    }
                }

                if (convertible) {
                    // Converte o valor de filtro a partir do tipo de propriedade
                    try {
                        // A failed conversion is swallowed, so value keeps what it held before and
                        // the switch still runs with it. ConvertTypeFilter receives the whole
                        // value array, whose entries the range cases below read through Get.
                        value = ConvertUtils.ConvertType(value, propType);
                        ConvertUtils.ConvertTypeFilter(propType, filter.Value);
                    } catch {
                        // Ignora
                    }
                    // Each case copies the column's table name into TableName, tying the
                    // expression to that table as well as to the alias. An operation with no case
                    // here leaves curExpression null.
                    switch (filter.Operation) {
                        case OperatorEnum.EQUAL:
                            curExpression = Restrictions.Eq(alias, filter.Name, value);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.NOT_EQUAL:
                            // Se o valor do filtro for do tipo string, não é feita comparação de igualdade
                            if (filter.Value[0] is string) {
                                // The choice between Like and Eq tests the raw first entry of the
                                // array, not the converted value.
                                curExpression = Restrictions.Not(Restrictions.Like(alias, filter.Name, value));
                            } else {
                                curExpression = Restrictions.Not(Restrictions.Eq(alias, filter.Name, value));
                            }
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.GREATER:
                            curExpression = Restrictions.Gt(alias, filter.Name, value);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.LESS:
                            curExpression = Restrictions.Lt(alias, filter.Name, value);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.GREATER_EQUAL:
                            curExpression = Restrictions.Ge(alias, filter.Name, value);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.LESS_EQUAL:
                            curExpression = Restrictions.Le(alias, filter.Name, value);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.LIKE:
                            curExpression = Restrictions.Like(alias, filter.Name, value);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.LIKE_PREFIX:
                            // Convert.ToString turns a null value into an empty string. MatchMode
                            // sets where the text must occur: Start here, End and Anywhere in the
                            // next two cases.
                            curExpression = Restrictions.Like(alias, filter.Name, Convert.ToString(value), MatchMode.Start);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.LIKE_SUFIX:
                            curExpression = Restrictions.Like(alias, filter.Name, Convert.ToString(value), MatchMode.End);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.LIKE_ANY:
                            curExpression = Restrictions.Like(alias, filter.Name, Convert.ToString(value), MatchMode.Anywhere);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.IS_NULL:
                            curExpression = Restrictions.IsNull(alias, filter.Name);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.IS_NOT_NULL:
                            // Expressed as the negation of IsNull, so it shares the same null test
                            // with the IS_NULL case.
                            curExpression = Restrictions.Not(Restrictions.IsNull(alias, filter.Name));
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.GREATER_AND_LESS:
                            // An empty Conjunction stands in for a missing bound, so a null or
                            // absent entry leaves that side open. A one-element value array gives
                            // only the lower bound, because Get(1) returns null. The range cases
                            // read filter.Value directly, not the converted value.
                            AbstractExpression gtExpression = Restrictions.Conjunction();
                            if (filter.Value.Get(0) != null) {
                                gtExpression = Restrictions.Gt(alias, filter.Name, filter.Value.Get(0));
                            }

                            AbstractExpression ltExpression = Restrictions.Conjunction();
                            if (filter.Value.Get(1) != null) {
                                ltExpression = Restrictions.Lt(alias, filter.Name, filter.Value.Get(1));
                            }
                            curExpression = Restrictions.And(gtExpression, ltExpression);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        // Same pattern with an inclusive upper bound: Gt on entry 0 and Le on
                        // entry 1.
                        case OperatorEnum.GREATER_AND_LESS_EQUAL:
                            AbstractExpression gtExpEq = Restrictions.Conjunction();
                            if (filter.Value.Get(0) != null) {
                                gtExpEq = Restrictions.Gt(alias, filter.Name, filter.Value.Get(0));
                            }

                            AbstractExpression lteqExpEq = Restrictions.Conjunction();
                            if (filter.Value.Get(1) != null) {
                                lteqExpEq = Restrictions.Le(alias, filter.Name, filter.Value.Get(1));
                            }
                            curExpression = Restrictions.And(gtExpEq, lteqExpEq);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        // Inclusive lower bound and exclusive upper bound: Ge on entry 0 and Lt on
                        // entry 1.
                        case OperatorEnum.GREATER_EQUAL_AND_LESS:
                            AbstractExpression gteqExpEq = Restrictions.Conjunction();
                            if (filter.Value.Get(0) != null) {
                                gteqExpEq = Restrictions.Ge(alias, filter.Name, filter.Value.Get(0));
                            }

                            AbstractExpression ltExpEq = Restrictions.Conjunction();
                            if (filter.Value.Get(1) != null) {
                                ltExpEq = Restrictions.Lt(alias, filter.Name, filter.Value.Get(1));
                            }
                            curExpression = Restrictions.And(gteqExpEq, ltExpEq);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        // Both bounds are inclusive; for example, values {1, 10} give x >= 1 AND x
                        // <= 10, and a missing entry leaves that side open.
                        case OperatorEnum.GREATER_EQUAL_AND_LESS_EQUAL:
                            AbstractExpression gteqExp = Restrictions.Conjunction();
                            if (filter.Value.Get(0) != null) {
                                gteqExp = Restrictions.Ge(alias, filter.Name, filter.Value.Get(0));
                            }

                            AbstractExpression lteqExp = Restrictions.Conjunction();
                            if (filter.Value.Get(1) != null) {
                                lteqExp = Restrictions.Le(alias, filter.Name, filter.Value.Get(1));
                            }
                            curExpression = Restrictions.And(gteqExp, lteqExp);
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                        case OperatorEnum.NOT_GREATER_EQUAL_AND_LESS_EQUAL:
                            // Complement of the inclusive range: x < entry 0 OR x > entry 1. For
                            // example, {1, 10} matches 0 and 11 but not 5. Unlike the cases above,
                            // both entries are passed as they are, with no empty Conjunction for a
                            // null entry.
                            curExpression = Restrictions.Or(Restrictions.Lt(alias, filter.Name, filter.Value.Get(0)), Restrictions.Gt(alias, filter.Name, filter.Value.Get(1)));
                            curExpression.TableName = filter.Column.Table.Name;
                            break;
                    }
                }
                return curExpression;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Convenience overload that passes an empty title.
        /// </summary>
        public static void AddFilter(this Dictionary<string, Filter> filters, Expression<Func<object>> expression, JunctionEnum junction) {
            AddFilter(filters, "", expression, junction);
        }

        /// <summary>
        /// The filter is keyed by its own Name, and Dictionary.Add throws ArgumentException if that
        /// name is already present. The operation is derived from the property with
        /// MatchModeEnum.START, and no value is assigned here.
        /// </summary>
        public static void AddFilter(this Dictionary<string, Filter> filters, string filterTitle, Expression<Func<object>> expression, JunctionEnum junction) {
            try {
                ColumnAttribute mapInfo = ManagedEntityUtils.GetColumnAttribute(expression);
                string access_path = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                Filter filter = new Filter(filterTitle, ManagedEntityUtils.ParseDeclaringPath(access_path), mapInfo, FilterUtils.GetPropertyDefaultOperation(mapInfo.Property, MatchModeEnum.START), junction, MatchModeEnum.START);
                filters.Add(filter.Name, filter);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Same as the overload above, but the entry is keyed by the caller's filterName, so one
        /// column can be stored several times under different keys.
        /// </summary>
        public static void AddFilter(this Dictionary<string, Filter> filters, string filterTitle, Expression<Func<object>> expression, string filterName, JunctionEnum junction) {
            try {
                ColumnAttribute mapInfo = ManagedEntityUtils.GetColumnAttribute(expression);
                string access_path = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                Filter filter = new Filter(filterTitle, ManagedEntityUtils.ParseDeclaringPath(access_path), mapInfo, FilterUtils.GetPropertyDefaultOperation(mapInfo.Property, MatchModeEnum.START), junction, MatchModeEnum.START);
                filters.Add(filterName, filter);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Convenience overload that passes an empty title.
        /// </summary>
        public static void AddPreFilter(this Dictionary<string, Filter> preFilters, Expression<Func<object>> expression, object value, JunctionEnum junction) {
            AddPreFilter(preFilters, "", expression, value, junction);
        }

        /// <summary>
        /// Unlike AddFilter, a duplicate name is skipped silently. The first pre-filter added under
        /// a name keeps its value, and later calls with that name change nothing.
        /// </summary>
        public static void AddPreFilter(this Dictionary<string, Filter> preFilters, string filterTitle, Expression<Func<object>> expression, object value, JunctionEnum junction) {
            try {
                ColumnAttribute mapInfo = ManagedEntityUtils.GetColumnAttribute(expression);
                string access_path = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                Filter filter = new Filter(filterTitle, ManagedEntityUtils.ParseDeclaringPath(access_path), mapInfo, FilterUtils.GetPropertyDefaultOperation(mapInfo.Property, MatchModeEnum.START), junction, MatchModeEnum.START);

                if (!preFilters.ContainsKey(filter.Name)) {
                    // The value is wrapped as a one-element array, so GetExpression reads it as
                    // entry 0, and range operations get no upper bound from it.
                    filter.Value = new object[] { value };
                    preFilters.Add(filter.Name, filter);
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Takes the operation from the caller instead of deriving it from the property type;
        /// duplicates are skipped as above.
        /// </summary>
        public static void AddPreFilter(this Dictionary<string, Filter> preFilters, string filterTitle, Expression<Func<object>> expression, object value, OperatorEnum defaultOperation, JunctionEnum junction) {
            try {
                ColumnAttribute mapInfo = ManagedEntityUtils.GetColumnAttribute(expression);
                string access_path = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                Filter filter = new Filter(filterTitle, ManagedEntityUtils.ParseDeclaringPath(access_path), mapInfo, defaultOperation, junction, MatchModeEnum.START);

                if (!preFilters.ContainsKey(filter.Name)) {
                    filter.Value = new object[] { value };
                    preFilters.Add(filter.Name, filter);
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Both the duplicate check and the dictionary key use filterName instead of filter.Name.
        /// </summary>
        public static void AddPreFilter(this Dictionary<string, Filter> preFilters, string filterTitle, Expression<Func<object>> expression, object value, string filterName, OperatorEnum defaultOperation, JunctionEnum junction) {
            try {
                ColumnAttribute mapInfo = ManagedEntityUtils.GetColumnAttribute(expression);
                string access_path = ExpressionProcessor.GetFullQualifiedAccessPath(expression);
                Filter filter = new Filter(filterTitle, ManagedEntityUtils.ParseDeclaringPath(access_path), mapInfo, defaultOperation, junction, MatchModeEnum.START);

                if (!preFilters.ContainsKey(filterName)) {
                    filter.Value = new object[] { value };
                    preFilters.Add(filterName, filter);
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Remove pre-filter
        /// </summary>
        public static void RemovePreFilter(this Dictionary<string, Filter> preFilters, Expression<Func<object>> expression) {
            try {
                ColumnAttribute mapInfo = ManagedEntityUtils.GetColumnAttribute(expression);
                // Removes the entry keyed by the column attribute's Name; Dictionary.Remove
                // returns false and changes nothing when that key is absent.
                preFilters.Remove(mapInfo.Name);
            } catch {
                throw;
            }
        }
    }
}
