using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Mapping
{
    /// <summary>
    /// Mapping entity.
    /// </summary>
    public class Mapping : IMapping
    {
        /// <summary>
        /// Separator used to get the mapped property name from the column name.
        /// The concatenation of the entity name plus the separator plus the column name becomes the property full name.
        /// </summary>
        public const string MAPPED_PROPERTY_SEPARATOR = ".";


        /// <summary>
        /// The mapped entity type.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Store a reference of the configuration instance.
        /// </summary>
        public Configuration Configuration { get; set; }

        /// <summary>
        /// Mapps the table attributes.
        /// </summary>
        public TableAttribute Table { get; set; }

        public object Mapper { get; set; }

        public IncrementalKeyAttribute PrimaryKeyColumn { get; set; }

        public IDictionary<string, CompositeKeyPartAttribute> SecondaryKeyColumns { get; set; }

        public IDictionary<string, PropertyInfo> PropertyNameToProperty { get; set; }
        public IDictionary<string, ColumnAttribute> PropertyNameToColumn { get; set; }
        public IDictionary<string, PropertyInfo> ColumnNameToProperty { get; set; }
        public IDictionary<string, ColumnAttribute> ColumnNameToColumn { get; set; }
        /// <summary>
        /// Store only the columns mapped property, without the primary key.
        /// </summary>
        public IDictionary<string, ColumnAttribute> OnlyColumnProperties { get; set; }
        /// <summary>
        /// Store a reference of all primitive columns mapped on the entity.
        /// </summary>
        public IDictionary<string, ColumnAttribute> PrimitiveColumns { get; set; }
        /// <summary>
        /// Stores a reference of the entity's foreignkeys cache.
        /// </summary>
        public IDictionary<string, BelongsToAttribute> ForeignKeys { get; set; }


        /// <summary>
        /// Store a reference of the entity's indexes.
        /// </summary>
        public IDictionary<string, IndexAttribute> Indexes { get; set; }

        /// <summary>
        /// Store a reference of the entity's checks.
        /// </summary>
        public IDictionary<string, CheckAttribute> Checks { get; set; }

        /// <summary>
        /// Store a reference of the entity's uniques.
        /// </summary>
        public IList<string> Uniques { get; set; }

        /// <summary>
        /// Indicate if the index is auto generated for all properties on this entity.
        /// </summary>
        public bool IsIndexAllPrimitive { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">The configuration object to use.</param>
        public Mapping(Configuration configuration)
        {
            this.Configuration = configuration;

            #region Initializations
            this.SecondaryKeyColumns = new Dictionary<string, CompositeKeyPartAttribute>();

            this.ColumnNameToColumn = new Dictionary<string, ColumnAttribute>();
            this.PropertyNameToProperty = new Dictionary<string, PropertyInfo>();
            this.PropertyNameToColumn = new Dictionary<string, ColumnAttribute>();
            this.ColumnNameToProperty = new Dictionary<string, PropertyInfo>();

            this.OnlyColumnProperties = new Dictionary<string, ColumnAttribute>();
            this.PrimitiveColumns = new Dictionary<string, ColumnAttribute>();
            this.ForeignKeys = new Dictionary<string, BelongsToAttribute>();

            this.Indexes = new Dictionary<string, IndexAttribute>();
            this.Checks = new Dictionary<string, CheckAttribute>();
            this.Uniques = new List<string>();
            #endregion

        }

        public Mapping(Configuration configuration, Type classParam)
            : this(configuration)
        {
            this.AnalyzeClass(classParam);
        }

        /// <summary>
        /// Every public property is analyzed, and a class with no mapped column is rejected.
        /// SetOnlyColumns must run after all properties are analyzed because it reads the full
        /// column map.
        /// </summary>
        public void DoMapping(Type classParam)
        {
            try
            {
                foreach (PropertyInfo property in classParam.GetProperties())
                {
                    this.AnalyzeProperty(this, property);
                }

                this.SetOnlyColumns();

                if (!(ColumnNameToProperty.Count > 0))
                {
                    throw ExceptionHelper.ThrowException("The class '{0}' has no columns mapping.", classParam.Name);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Analyze the attributes of the class level (TableAttribute and NamedIndexAttribute).
        /// </summary>
        /// <param name="classType">The class that will be analyzed.</param>
        private void AnalyzeClass(Type classType)
        {
            try
            {
                foreach (Attribute attribute in classType.GetCustomAttributes(true))
                {
                    if (attribute is TableAttribute)
                    {
                        // When several table attributes are found, the last one read wins.
                        TableAttribute tableAttribute = (TableAttribute)attribute; //Overwrite the created attribute.
                        this.Table = tableAttribute;
                    }
                    else if (attribute is NamedIndexAttribute)
                    {
                        // Dictionary Add throws when two named indexes or checks share a name.
                        this.Indexes.Add((attribute as NamedIndexAttribute).Name, attribute as NamedIndexAttribute);
                    }
                    else if (attribute is IndexAllPrimitiveAttribute)
                    {
                        this.IsIndexAllPrimitive = true;
                    }
                    else if (attribute is CheckAttribute)
                    {
                        this.Checks.Add((attribute as CheckAttribute).Name, attribute as CheckAttribute);
                    }
                }

                this.Type = classType;

                // An entity without a table attribute maps to a table named after the class, in
                // the dialect's default schema.
                if (this.Table == null)
                {
                    this.Table = new TableAttribute();
                }
                this.Table.Type = classType;
                if (this.Table.Name == null)
                {
                    this.Table.Name = classType.Name;
                }

                if (this.Table.Schema == null)
                {
                    this.Table.Schema = Configuration.Dialect.DefaultSchema();
                }
            }
            catch
            {
                throw;
            }
        }

        private void AnalyzeProperty(IMapping mapping, PropertyInfo property)
        {
            try
            {
                this.AnalyzeColumns(mapping, property);
                this.AnalyzeKeys(mapping, property);
                this.AnalyzeIndexes(mapping, property);

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Call once only: Add throws on a duplicate column name if this is run again.
        /// </summary>
        public void SetOnlyColumns()
        {
            foreach (ColumnAttribute column in this.ColumnNameToColumn.Values)
            {
                if (!column.IsPrimaryKey)
                    this.OnlyColumnProperties.Add(column.Name, column);
            }
        }

        /// <summary>
        /// Used to get all the custom attributes of a property.
        /// </summary>
        public void AnalyzeColumns(IMapping mapping, PropertyInfo property)
        {
            try
            {
                foreach (ColumnAttribute column in property.GetCustomAttributes(typeof(ColumnAttribute), true))
                {
                    column.FillAttribute(mapping, property);
                    column.MapAttribute(mapping, property);
                    if (column is BelongsToAttribute)
                    {
                        // Foreign key columns and primitive columns are kept in separate maps.
                        DictionaryUtils.AddUnique(this.ForeignKeys, column.Name, (column as BelongsToAttribute));
                    }
                    else
                    {
                        DictionaryUtils.AddUnique(this.PrimitiveColumns, column.Name, column);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Handles non-column attributes such as keys; column attributes were already handled in
        /// AnalyzeColumns.
        /// </summary>
        public void AnalyzeKeys(IMapping mapping, PropertyInfo property)
        {
            foreach (BaseAttribute attribute in property.GetCustomAttributes(true).Where(x => !(x is ColumnAttribute) && (x is BaseAttribute)))
            {
                attribute.FillAttribute(mapping, property);
                attribute.MapAttribute(mapping, property);
            }
        }

        public void AnalyzeIndexes(IMapping mapping, PropertyInfo property)
        {
            foreach (IndexAttribute attribute in property.GetCustomAttributes(typeof(IndexAttribute), true))
            {
                // Needs the column map filled by AnalyzeColumns for this property, which runs
                // first; an index on an unmapped property throws here.
                ColumnAttribute columnAttribute = PropertyNameToColumn[property.Name];
                attribute.Fields = attribute.Fields ?? columnAttribute.Name;
                // The generated name is built from the fields, for example "A,B" becomes
                // IDX_INDEX_SINGLE_A_B, so two identical index attributes give the same name and
                // the second Add throws.
                attribute.Name = "IDX_INDEX_SINGLE_" + attribute.Fields.Replace(",", "_");
                this.Indexes.Add(attribute.Name, attribute);
            }
        }
        public override string ToString()
        {
            return Type.FullName;
        }
    }
}
