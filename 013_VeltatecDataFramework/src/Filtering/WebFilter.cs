/*
 * Describes query filters and turns sets of them into DetachedCriteria trees. A Filter carries a
 * column, an operator, a junction and a value array. Each criteria builder calls GetExpression on
 * every filter and places the result in a Conjunction or Disjunction from Restrictions, either by
 * each filter's own Junction or by nesting whole filter groups as AND or OR sets. The FilterConfig
 * types and the string-keyed dictionaries carry per-filter display and default settings. The
 * static name helpers derive control names from a filter's unique name. Members marked JsonIgnore
 * and XmlIgnore, including the values, are left out of JSON and XML serialization.
 */
namespace Veltatec.Data.Framework.Filtering
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Cfg;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Extensions;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Base.Utils;
    using System.Collections;

    using Newtonsoft.Json;
    using System.Xml.Serialization;

    /// <summary>
    /// Wraps one default value string; with no parameterless constructor, every instance is created
    /// holding whatever value the caller passes.
    /// </summary>
    public class FilterDefaultConfig
    {
        public FilterDefaultConfig(string defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// String-keyed map of FilterConfig entries; it adds nothing to Dictionary beyond giving the
    /// collection its own type.
    /// </summary>
    public class FilterConfigJsonCollection : Dictionary<string, FilterConfig>
    {
        public FilterConfigJsonCollection()
        {
        }
    }

    /// <summary>
    /// String-keyed map of FilterDefaultConfig entries, shaped exactly like
    /// FilterConfigPerfilJsonCollection; the separate type keeps the two collections from being
    /// mixed up where a specific type is expected.
    /// </summary>
    public class FilterConfigDefaultJsonCollection : Dictionary<string, FilterDefaultConfig>
    {
        public FilterConfigDefaultJsonCollection()
        {

        }
    }

    public class FilterConfigPerfilJsonCollection : Dictionary<string, FilterDefaultConfig>
    {
        public FilterConfigPerfilJsonCollection()
        {

        }
    }

    /// <summary>
    /// Per-filter settings such as the Config kind, filter type, title and the two FilterAll flags;
    /// it travels as Filter.FilterConfig, which, unlike most of Filter's extra data, is not marked
    /// to be ignored in JSON or XML.
    /// </summary>
    [Serializable()]
    public class FilterConfig
    {
        public FilterConfigEnum Config { get; set; }
        public FilterTypeEnum FilterType { get; set; }
        public string Title { get; set; }
        public bool IsConsiderOnFilterAll { get; set; }
        public bool IsAddOnFilterAll { get; set; }

        public FilterConfig()
        {

        }

        public FilterConfig(FilterConfigEnum config)
            : this()
        {
            this.Config = config;
        }

        /// <summary>
        /// Chains through the single-argument constructor, so Config is assigned first and Title
        /// after it.
        /// </summary>
        public FilterConfig(FilterConfigEnum config, string title)
            : this(config)
        {
            this.Title = title;
        }
    }


    [Serializable()]
    public class Filter
    {
        /// <summary>
        /// Backing field for Name; while it is null, Name falls back to the column's name.
        /// </summary>
        protected string name;

        /// <summary>
        /// The filter values are stored here; the JSON, XML and binary serialization markers all
        /// exclude the field, and Value is excluded too, so a serialized filter carries no values.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore, NonSerialized]
        public object[] value;

        public string CustomName { get; set; }

        public bool IsAtLeastOne { get; set; }

        public bool Required { get; set; }

        public string AccessPath { get; set; }

        public string FilterKey { get; set; }

        /// <summary>
        /// Column is not serialized, but Name is, so a filter whose name came only from its column
        /// loses that name unless Name was set explicitly.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public ColumnAttribute Column { get; set; }

        public JunctionEnum Junction { get; set; }

        public OperatorEnum Operation { get; set; }

        /// <summary>
        /// Example: with no name set and Column.Name "Price", this returns "Price"; after Name =
        /// "Total" it returns "Total"; setting it back to null restores the column fallback, and
        /// with no Column either it returns null.
        /// </summary>
        public string Name
        {
            get
            {
                return name ?? Column?.Name;
            }
            set
            {
                this.name = value;
            }
        }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public object[] InitialValue { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public string Header { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public bool Hidden { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public Type FilterType { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public string TableAlias { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public object Control { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public bool IsCustom { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public bool IsRaw { get; set; }

        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public object RawValue { get; set; }

        public FilterConfig FilterConfig { get; set; }

        /// <summary>
        /// Plain pass-through to the value field, so reads and writes here and on the field always
        /// see the same array.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute, XmlIgnore]
        public object[] Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        public Filter()
        {
        }

        /// <summary>
        /// Every other parameterized constructor chains into this one. An operation of DEFAULT is
        /// replaced by the column property's default operation for the given matchMode, which is
        /// START unless stated, so column must be non-null in that case because column.Property is
        /// dereferenced. Value is left unset here.
        /// </summary>
        public Filter(string filterTitle, ColumnAttribute column, OperatorEnum operation, JunctionEnum junction, MatchModeEnum matchMode = MatchModeEnum.START)
        {
            Column = column;
            Header = filterTitle;
            Junction = junction;

            if (operation == OperatorEnum.DEFAULT)
            {
                Operation = column.Property.GetPropertyDefaultOperation(matchMode);
            }
            else
            {
                Operation = operation;
            }
        }

        /// <summary>
        /// Wraps the single value in a one-element array; a null value gives an array holding one
        /// null, not a null array.
        /// </summary>
        public Filter(string filterTitle, ColumnAttribute column, OperatorEnum operation, JunctionEnum junction, object value, MatchModeEnum matchMode = MatchModeEnum.START)
            : this(filterTitle, column, operation, junction, matchMode)
        {
            Value = new object[] { value };
        }

        /// <summary>
        /// Adds the table alias on top of the core constructor; Value stays unset.
        /// </summary>
        public Filter(string filterTitle, string propertyAlias, ColumnAttribute column, OperatorEnum operation, JunctionEnum junction, MatchModeEnum matchMode = MatchModeEnum.START)
            : this(filterTitle, column, operation, junction, matchMode)
        {
            TableAlias = propertyAlias;
        }

        /// <summary>
        /// A filter joined to the others with AND.
        /// </summary>
        public Filter(string filterTitle, string propertyAlias, ColumnAttribute column, OperatorEnum operation)
            : this(filterTitle, propertyAlias, column, operation, JunctionEnum.AND)
        {
        }


        /// <summary>
        /// Same as the alias overload, with the single value wrapped in a one-element array.
        /// </summary>
        public Filter(string filterTitle, string propertyAlias, ColumnAttribute column, OperatorEnum operation, JunctionEnum junction, object value, MatchModeEnum matchMode = MatchModeEnum.START)
            : this(filterTitle, propertyAlias, column, operation, junction, matchMode)
        {
            Value = new object[] { value };
        }

        /// <summary>
        /// The alias and the column both come from the same lambda, through
        /// ExpressionProcessor.GetFullQualifiedDeclarator and GetColumnAttribute. The title
        /// defaults to an empty string, so Header and ToString return "" rather than null.
        /// </summary>
        public Filter(Expression<Func<object>> expression, OperatorEnum operation, JunctionEnum junction, object value = null, string filterTitle = "", MatchModeEnum matchMode = MatchModeEnum.START)
            : this(filterTitle, ExpressionProcessor.GetFullQualifiedDeclarator(expression), expression.GetColumnAttribute(), operation, junction, matchMode)
        {
            Value = new object[] { value };
        }

        /// <summary>
        /// The alias comes from ManagedEntityUtils.ParseDeclaringPath and the column from
        /// GetColumnAttribute on the same path string. The path is used only to derive these two
        /// values.
        /// </summary>
        public Filter(string accessPath, OperatorEnum operation, JunctionEnum junction, object value = null, string filterTitle = "", MatchModeEnum matchMode = MatchModeEnum.START)
            : this(filterTitle, ManagedEntityUtils.ParseDeclaringPath(accessPath), accessPath.GetColumnAttribute(), operation, junction, matchMode)
        {
            Value = new object[] { value };
        }

        /// <summary>
        /// Takes the caller's array as the value, without wrapping it; passing null leaves Value
        /// null.
        /// </summary>
        public Filter(string filterTitle, string propertyAlias, ColumnAttribute column, OperatorEnum operation, JunctionEnum junction, object[] value, MatchModeEnum matchMode = MatchModeEnum.START)
            : this(filterTitle, propertyAlias, column, operation, junction, matchMode)
        {
            Value = value;
        }

        /// <summary>
        /// Header is the display text; filters built with the parameterless constructor return null
        /// here.
        /// </summary>
        public override string ToString()
        {
            return this.Header;
        }

        #region filters from sets and set collections
        /// <summary>
        /// Routes each filter by its own Junction. AND filters go into one conjunction and OR
        /// filters into one disjunction, while any other junction value adds nothing. Example: two
        /// AND filters and one OR filter give a criteria whose Conjunction holds two expressions
        /// and whose Disjunction holds one. How the two sides combine is up to DetachedCriteria.
        /// </summary>
        public static DetachedCriteria GetDefaultCriteria(Dictionary<string, Filter> filters)
        {
            try
            {
                DetachedCriteria criteria = new DetachedCriteria();
                Conjunction conjunction = Restrictions.Conjunction();
                Disjunction disjunction = Restrictions.Disjunction();

                int totalQtdConjunction = 0;
                int totalQtdDisjunction = 0;

                foreach (var item in filters.Values)
                {
                    switch (item.Junction)
                    {
                        case JunctionEnum.AND:
                            conjunction.Add(item.GetExpression());
                            totalQtdConjunction++;
                            break;
                        case JunctionEnum.OR:
                            disjunction.Add(item.GetExpression());
                            totalQtdDisjunction++;
                            break;
                    }
                }

                // Each side is attached only when it received at least one filter, so a side with
                // no filters keeps whatever DetachedCriteria starts with.
                if (totalQtdConjunction > 0)
                    criteria.Conjunction = conjunction;

                if (totalQtdDisjunction > 0)
                    criteria.Disjunction = disjunction;

                // When no filter was routed, for example with an empty dictionary, an empty
                // conjunction is still attached, so the result has a Conjunction in every case.
                if (totalQtdConjunction + totalQtdDisjunction <= 0)
                    criteria.Conjunction = conjunction;

                return criteria;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same routing as the dictionary overload, but it follows list order; a filter listed
        /// twice adds its expression twice.
        /// </summary>
        public static DetachedCriteria GetDefaultCriteria(List<Filter> filters)
        {
            try
            {
                DetachedCriteria criteria = new DetachedCriteria();
                Conjunction conjunction = Restrictions.Conjunction();
                Disjunction disjunction = Restrictions.Disjunction();

                int totalQtdConjunction = 0;
                int totalQtdDisjunction = 0;

                foreach (var item in filters)
                {
                    switch (item.Junction)
                    {
                        case JunctionEnum.AND:
                            conjunction.Add(item.GetExpression());
                            totalQtdConjunction++;
                            break;
                        case JunctionEnum.OR:
                            disjunction.Add(item.GetExpression());
                            totalQtdDisjunction++;
                            break;
                    }
                }

                if (totalQtdConjunction > 0)
                    criteria.Conjunction = conjunction;

                if (totalQtdDisjunction > 0)
                    criteria.Disjunction = disjunction;

                if (totalQtdConjunction + totalQtdDisjunction <= 0)
                    criteria.Conjunction = conjunction;

                return criteria;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Funciona somente com filtros simples, para consumir guia de filtros NSpring recomenda-se usar GetDefaultCriteria.
        /// </summary>
        public static IList<AbstractExpression> GetConjunctionCriteria(Dictionary<string, Filter> filters)
        {
            try
            {
                Conjunction c = Restrictions.Conjunction();

                if (filters != null)
                    foreach (var item in filters.Values)
                    {
                        c.Add(item.GetExpression());
                    }

                return c.Criteria;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Funciona somente com filtros simples, para consumir guia de filtros NSpring recomenda-se usar GetDefaultCriteria.
        /// </summary>
        public static IList<AbstractExpression> GetDisjunctionCriteria(Dictionary<string, Filter> filters)
        {
            try
            {
                Disjunction c = Restrictions.Disjunction();

                if (filters != null)
                    foreach (var item in filters.Values)
                    {
                        c.Add(item.GetExpression());
                    }

                return c.Criteria;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Funciona somente com filtros simples, para consumir guia de filtros NSpring recomenda-se usar GetDefaultCriteria.
        /// </summary>
        public static DetachedCriteria GetCriteriaDisjunctionBased(Dictionary<string, Dictionary<string, Filter>> filterSetCollection)
        {
            DetachedCriteria criteria = new DetachedCriteria();
            return GetCriteriaDisjunctionBased(criteria, filterSetCollection);
        }

        /// <summary>
        /// Builds AND groups joined by OR, inside the criteria's conjunction. Example: groups A =
        /// {a1, a2} and B = {b1} add (a1 AND a2) OR (b1) as one member of the conjunction, next to
        /// whatever the conjunction already held.
        /// </summary>
        public static DetachedCriteria GetCriteriaDisjunctionBased(DetachedCriteria criteria, Dictionary<string, Dictionary<string, Filter>> filterSetCollection)
        {
            // Any disjunction already on the criteria is reused, so OR filters placed there
            // earlier, for example by GetDefaultCriteria, become alternatives alongside the
            // groups.
            Disjunction disjFilters = criteria.Disjunction ?? Restrictions.Disjunction();
            criteria.Conjunction = criteria.Conjunction ?? Restrictions.Conjunction();
            // The disjunction is moved into the conjunction and cleared from the criteria before
            // it is filled; the groups are added afterwards through the disjFilters reference.
            criteria.Conjunction.Add(disjFilters);
            criteria.Disjunction = null;

            foreach (var filterGroup in filterSetCollection)
            {
                Conjunction c = Restrictions.Conjunction();
                foreach (var filter in filterGroup.Value.Values)
                {
                    c.Add(filter.GetExpression());
                }
                disjFilters.Add(c);
            }

            return criteria;
        }

        public static DetachedCriteria GetCriteriaConjunctionBased(Dictionary<string, Dictionary<string, Filter>> filterSetCollection)
        {
            DetachedCriteria criteria = new DetachedCriteria();
            return GetCriteriaConjunctionBased(criteria, filterSetCollection);
        }

        /// <summary>
        /// Builds OR groups joined by AND. Example: groups A = {a1, a2} and B = {b1} add (a1 OR a2)
        /// and (b1) as separate members of the criteria's conjunction. An existing Disjunction on
        /// the criteria is left untouched.
        /// </summary>
        public static DetachedCriteria GetCriteriaConjunctionBased(DetachedCriteria criteria, Dictionary<string, Dictionary<string, Filter>> filterSetCollection)
        {
            criteria.Conjunction = criteria.Conjunction ?? Restrictions.Conjunction();

            foreach (var filterGroup in filterSetCollection)
            {
                Disjunction c = Restrictions.Disjunction();
                foreach (var filter in filterGroup.Value.Values)
                {
                    c.Add(filter.GetExpression());
                }
                criteria.Conjunction.Add(c);
            }

            return criteria;
        }
        public static DetachedCriteria GetCriteriaConjunctionBasedOnly(Dictionary<string, Dictionary<string, Filter>> filterSetCollection)
        {
            DetachedCriteria criteria = new DetachedCriteria();
            return GetCriteriaConjunctionBasedOnly(criteria, filterSetCollection);
        }
        /// <summary>
        /// Like GetCriteriaConjunctionBased, but each group is itself a conjunction, so every
        /// filter in every group is ANDed. Example: A = {a1, a2} and B = {b1} give (a1 AND a2) AND
        /// (b1).
        /// </summary>
        public static DetachedCriteria GetCriteriaConjunctionBasedOnly(DetachedCriteria criteria, Dictionary<string, Dictionary<string, Filter>> filterSetCollection)
        {
            criteria.Conjunction = criteria.Conjunction ?? Restrictions.Conjunction();

            foreach (var filterGroup in filterSetCollection)
            {
                Conjunction c = Restrictions.Conjunction();
                foreach (var filter in filterGroup.Value.Values)
                {
                    c.Add(filter.GetExpression());
                }
                criteria.Conjunction.Add(c);
            }

            return criteria;
        }
        #endregion

        #region components selectors

        /// <summary>
        /// Control names are the filter's unique name, the dialect's internal alias separator, then
        /// a fixed suffix. Example: "Status" becomes "Status", the separator, then
        /// "CompositeField". The three helpers differ only in the suffix.
        /// </summary>
        public static string GetCompositeFieldName(string filterUniqueName)
        {
            return filterUniqueName + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "CompositeField";
        }
        public static string GetDefaultTextControlName(string filterUniqueName)
        {
            return filterUniqueName + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "DefaultTextControl";
        }
        public static string GetEntitySearchFieldName(string filterUniqueName)
        {
            return filterUniqueName + ConfigurationEnvironment.UniversalDialect.InternalAliasSeparator + "EntitySearchField";
        }
        #endregion
    }
}
