/*
 * Collects entity types that implement IManagedEntity from one or more assemblies, keeps string
 * settings, and on Configure builds the dialect and the mapping lookups for those types. The
 * expected order is: construct, call AddAssembly and SetProperty (at least the dialect), then
 * Configure; Configure first registers every type through MapResource, then runs DoMapping on each
 * mapping and indexes it by table and entity name. BuildMapper turns a mapping into a nested
 * ExpandoObject of access paths and relies on the entity-name index that Configure fills. The
 * static helpers find a type's mapping through ConfigurationEnvironment.ConfigurationsByAssembly,
 * keyed by assembly simple name. From that mapping they return key columns, fields, mapped
 * properties and foreign-key name maps.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;
using System.Dynamic;
using System.Data.Common;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Enum;

namespace Veltatec.Data.Framework.Cfg {
    /// <summary>
    /// One instance holds the settings and mappings for the assemblies added to it. The static
    /// members do not use this instance; they read whichever Configuration ConfigurationEnvironment
    /// holds for a type's assembly name.
    /// </summary>
    public class Configuration {
        /// <summary>
        /// Keys for SetProperty and GetProperty; DefineProperties seeds every key here except
        /// DATABASE_PROVIDER.
        /// </summary>
        public const string DATABASE_PROVIDER = "database.provider";
        public const string DATABASE_ISOLATION = "database.isolation";
        public const string DATABASE_DIALECT = "database.dialect";
        public const string DATABASE_DEFAULT_SCHEMA = "database.default_schema";
        public const string DATABASE_SHOW_SQL = "database.show_sql";
        public const string DATABASE_COMMAND_TIMEOUT = "database.command_timeout";

        public const string MD5_HASH_COLUMN_NAME = "MD5";
        public const string IDENTITY_COLUMN_NAME = "Identity";
        public const string TABLE_VERIFY_NAME = "TbSys_Verify";
        
        /// <summary>
        /// Values are raw strings: show_sql and command_timeout start as the text "false" and "0",
        /// and the other seeded keys start as null.
        /// </summary>
        IDictionary<string, string> properties;
        /// <summary>
        /// Grows with each AddAssembly call and is read only by Configure, which maps every entry.
        /// </summary>
        List<Type> resources;

        /// <summary>
        /// After construction all dictionaries and the resource list exist, so AddAssembly and
        /// SetProperty can be called before Configure.
        /// </summary>
        public Configuration() {
            InitAttributes();
        }

        public String Name { get; set; }
        public Assembly Assembly { get; set; }

        /// <summary>
        /// Assigned by Configure from the database.dialect property, so any value set before
        /// Configure is replaced.
        /// </summary>
        public Dialect.Dialect Dialect { get; set; }
        /// <summary>
        /// Kept if already non-null; otherwise Configure fills in the calling thread's current
        /// culture.
        /// </summary>
        public CultureInfo CultureInfo { get; set; }

        /// <summary>
        /// Mappings (by Type) and MappingsByFullName (by Type.FullName) are filled by MapResource.
        /// TableMappings (by upper-cased table name) and EntityNameMappings (by simple type name)
        /// are filled only by Configure, after DoMapping.
        /// </summary>
        public MappingDictionary<Type, IMapping> Mappings { get; set; }
        public Dictionary<string, IMapping> MappingsByFullName { get; set; }
        public IDictionary<string, IMapping> TableMappings { get; set; }
        public IDictionary<string, IMapping> EntityNameMappings { get; set; }

        public String User { get; set; }
        public String Password { get; set; }
        public String Database { get; set; }
        public String Server { get; set; }
        public String AdditionalParameter { get; set; }

        public DatabaseTypeEnum DatabaseType { get; set; }
        public DbProviderFactory DbProviderFactory { get; set; }
        public String Provider { get; set; }

        public bool IsMappingOnly { get; set; }
        public bool IsApplyMd5 { get; set; }
        public bool IsDoLog { get; set; }

        public Func<string> GetDbConnectionIdentity { get; set; }

        /// <summary>
        /// The connection-string template comes from the DatabaseType extension and is combined
        /// with the server, database, credentials, extra parameters and the identity delegate.
        /// </summary>
        public string GetConnectionString() {
            return DatabaseUtils.GetConnectionString(DatabaseType.ConnectionString(), Server, Database, User, Password, AdditionalParameter, GetDbConnectionIdentity);
        }

        /// <summary>
        /// The connection is built by DatabaseUtils from em alone; no property of this
        /// configuration is passed here.
        /// </summary>
        public DbConnection CreateConnection(EntityManager em) {
            return DatabaseUtils.CreateConnection(em);
        }

        /// <summary>
        /// Call once, after AddAssembly: a second call maps the same resources again and
        /// MappingsByFullName.Add throws on the repeated full names.
        /// </summary>
        public void Configure() {
            // The key always exists because DefineProperties seeds it, so this lookup cannot
            // throw; the seeded null value leads to the exception below.
            String dialectClass = properties[DATABASE_DIALECT];
            if(dialectClass != null) {
                // Assembly.CreateInstance looks the name up in the assembly of this object's
                // runtime type and uses a public parameterless constructor, so the setting must be
                // a full type name of a Dialect subclass found there.
                Dialect = (Dialect.Dialect)GetType().Assembly.CreateInstance(dialectClass);
            } else {
                throw ExceptionHelper.ThrowException("The property {0} is not setted.", DATABASE_DIALECT);
            }

            if(CultureInfo == null) {
                CultureInfo = CultureInfo.CurrentCulture;
            }

            // First pass: every resource gets a Mapping object before any DoMapping runs, so each
            // DoMapping below runs while all types are already present in Mappings.
            foreach(Type type in resources) {
                MapResource(type);
            }

            // Second pass: DoMapping fills the table and column data that the two indexes below
            // read, so the indexing must follow it.
            foreach(var tableMappings in Mappings) {
                tableMappings.Value.DoMapping(tableMappings.Value.Type);
                // Mappings flagged IsNotDefinition get no table index entry but are still indexed
                // by entity name.
                if(!tableMappings.Value.Table.IsNotDefinition) {
                    // Table names are upper-cased, so callers must upper-case a name before
                    // looking it up here; for example, table "Orders" is stored as "ORDERS".
                    Util.DictionaryUtils.AddUnique(TableMappings, tableMappings.Value.Table.Name.ToUpper(), tableMappings.Value);
                }
                // BuildMapper_ColumnAttribute resolves a BelongsTo target by its property type's
                // simple Name in this dictionary.
                Util.DictionaryUtils.AddUnique(EntityNameMappings, tableMappings.Value.Type.Name, tableMappings.Value);
            }

            // Runs after all entity mappings are indexed and opens an entity manager built from
            // this configuration, so it needs the Dialect chosen above.
            if(IsApplyMd5) {
                using(IEntityManager entityManager = new EntityManagerFactory().CreateEntityManager(this)) {
                    try {
                        entityManager.BeginTransaction();

                        // The dialect supplies the DDL for the verification table; it runs inside
                        // the transaction begun just above.
                        entityManager.ExecuteStatement(Dialect.GetVerifyTableScript());
                        // The system entity is registered the same way as the resources:
                        // MapResource, then DoMapping, then the two indexes.
                        IMapping sysTableVerifyIMapping = MapResource(typeof(SysTableVerifyVO));
                        sysTableVerifyIMapping.DoMapping(sysTableVerifyIMapping.Type);
                        if(!sysTableVerifyIMapping.Table.IsNotDefinition) {
                            Util.DictionaryUtils.AddUnique(TableMappings, sysTableVerifyIMapping.Table.Name.ToUpper(), sysTableVerifyIMapping);
                        }
                        Util.DictionaryUtils.AddUnique(EntityNameMappings, sysTableVerifyIMapping.Type.Name, sysTableVerifyIMapping);

                        entityManager.CommitTransaction();
                    } catch {
                        // Any exception from the script or the mapping steps is rolled back here
                        // and not rethrown, so Configure still returns normally.
                        entityManager.RollbackTransaction();
                    }
                }
            }
        }

        /// <summary>
        /// Gives every registered mapping a fresh Mapper, rooted at the entity's simple type name.
        /// Nested relations are resolved through EntityNameMappings, so Configure must have run
        /// first.
        /// </summary>
        void BuildMappers() {
            try {
                foreach(var mapping in Mappings) {
                    var nmapping = mapping.Value;
                    BuildMapper(nmapping, nmapping.Type.Name);
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Replaces mapping.Mapper with a new ExpandoObject holding one member per property. A
        /// plain column maps to its access path string; a BelongsTo property maps to a nested
        /// ExpandoObject of the related entity's members.
        /// </summary>
        void BuildMapper(IMapping mapping, string carryAccessPath) {
            mapping.Mapper = new ExpandoObject();

            foreach(var pair in mapping.ColumnNameToColumn) {
                var column = pair.Value;

                // A new set per top-level column keeps cycle detection local to that column's
                // branch; it starts with the root entity so that a relation back to the root stops
                // at once.
                HashSet<string> entitiesIncludedInPath = new HashSet<string>();
                entitiesIncludedInPath.Add(mapping.Type.Name);

                BuildMapper_ColumnAttribute(mapping.Mapper, column, carryAccessPath, entitiesIncludedInPath);
            }
        }

        /// <summary>
        /// Fills the nested object for a related entity by treating each of its columns like a
        /// top-level one, with the longer path and the set passed down.
        /// </summary>
        void BuildMapper_BelongsToAttribute(dynamic mapper, IMapping mapping, string carryAccessPath, HashSet<string> entitiesIncludedInPath) {
            foreach(var pair in mapping.ColumnNameToColumn) {
                var column = pair.Value;

                BuildMapper_ColumnAttribute(mapper, column, carryAccessPath, entitiesIncludedInPath);
            }
        }

        
        /// <summary>
        /// Adds one member to mapper. A plain column gets a string made of the carried path, the
        /// universal InternalAliasSeparator and the property name. A BelongsTo column gets a nested
        /// object and recurses into the related mapping.
        /// </summary>
        void BuildMapper_ColumnAttribute(dynamic mapper, ColumnAttribute columnAttribute, string carryAccessPath, HashSet<string> entitiesIncludedInPath) {
            try {
                if(columnAttribute is BelongsToAttribute) {
                    BelongsToAttribute foreignKey = (BelongsToAttribute)columnAttribute;

                    // Throws KeyNotFoundException if the related type was never indexed by
                    // Configure; the key is only the simple type name, not the full name.
                    IMapping subMapping = EntityNameMappings[foreignKey.Property.PropertyType.Name];

                    ExpandoObject foreignKeyMappper = new ExpandoObject();
                    var mappersProperty = (IDictionary<String, Object>)mapper;
                    // The nested object is added before the cycle check, so a relation that closes
                    // a cycle still appears as a member, only empty. ExpandoObject's dictionary
                    // Add throws if the name is already present.
                    mappersProperty.Add(foreignKey.Property.Name, foreignKeyMappper);

                    //verifica se a entidade ja foi incluida no relacionamento pois se foi deve abortar o loop senão entra em loop infinito!
                    if(entitiesIncludedInPath.Contains(subMapping.Type.Name)) {
                        return;
                    }

                    // Each branch gets its own copy, so sibling relations do not see each other's
                    // entities; the same entity can appear in two separate branches, but never
                    // twice in one chain.
                    HashSet<string> entitiesIncludedInPathForCarry = new HashSet<string>(entitiesIncludedInPath);
                    entitiesIncludedInPathForCarry.Add(subMapping.Type.Name);

                    // Example with separator S: root Order, property Customer, then Customer.Name
                    // yields the string "Order" S "Customer" S "Name" stored at
                    // mapper.Customer.Name.
                    BuildMapper_BelongsToAttribute(foreignKeyMappper, subMapping, carryAccessPath + Veltatec.Data.Framework.Dialect.Dialect.Universal.InternalAliasSeparator + foreignKey.Property.Name, entitiesIncludedInPathForCarry);
                } else {
                    var mappersProperty = (IDictionary<String, Object>)mapper;
                    // Example: for root Order and property Total, the member Total holds "Order"
                    // followed by the separator and "Total".
                    mappersProperty.Add(columnAttribute.Property.Name, carryAccessPath + Veltatec.Data.Framework.Dialect.Dialect.Universal.InternalAliasSeparator + columnAttribute.Property.Name);
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Called only from the constructor; it resets the resource list, the properties and all
        /// four mapping dictionaries.
        /// </summary>
        void InitAttributes() {
            resources = new List<Type>();
            DefineProperties();
            Mappings = new MappingDictionary<Type, IMapping>();
            MappingsByFullName = new Dictionary<string, IMapping>();
            TableMappings = new Dictionary<String, IMapping>();
            EntityNameMappings = new Dictionary<string, IMapping>();
        }

        /// <summary>
        /// The seeded keys are the only names GetProperty accepts until SetProperty stores another;
        /// DATABASE_PROVIDER is not among them.
        /// </summary>
        void DefineProperties() {
            properties = new Dictionary<String, String>();
            properties.Add(DATABASE_ISOLATION, null);
            properties.Add(DATABASE_DIALECT, null);
            properties.Add(DATABASE_DEFAULT_SCHEMA, null);
            properties.Add(DATABASE_SHOW_SQL, "false");
            properties.Add(DATABASE_COMMAND_TIMEOUT, "0");
        }

        /// <summary>
        /// The factory is created without this configuration as an argument.
        /// </summary>
        public IEntityManagerFactory BuildEntityManagerFactory() {
            return new EntityManagerFactory();
        }

        /// <summary>
        /// Carrega as entidades do assembly informado; a lista filtra por prefixo de namespace ou, com "$", por nome completo de tipo
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="nameSpaceNameList"></param>
        /// <returns></returns>
        public Configuration AddAssembly(Assembly assembly, HashSet<string> nameSpaceNameList = null) {

            // Keyed by full type name, so the entry for a type named both by an exact "$" entry
            // and by a prefix goes through AddUnique twice with the same key.
            Dictionary<string, Type> resourceDict;
            if(nameSpaceNameList != null) {
                // Built once per call and scanned in full for each prefix entry.
                Dictionary<string, Type> HASH = assembly.GetTypes().ToDictionary(x => x.FullName, x => x);

                resourceDict = new Dictionary<string, Type>();
                foreach(string X in nameSpaceNameList) {
                    // Empty entries are skipped rather than treated as a prefix that every
                    // namespace would match.
                    if(StringUtils.IsEmpty(X))
                        continue;

                    // An entry starting with "$" selects one exact type: typeName is derived from
                    // the entry by StringUtils.RightBut(X, 1) and passed to assembly.GetType.
                    if(X.StartsWith("$")) {
                        string typeName = StringUtils.RightBut(X, 1);
                        Type exact;
                        // An exact type name that the assembly does not define stops the whole
                        // call with a plain Exception; no types from this call are added to
                        // resources.
                        if((exact = assembly.GetType(typeName)) == null) {
                            throw new Exception("Tipo inexistente " + typeName);
                        }
                        Veltatec.Base.Utils.DictionaryUtils.AddUnique(resourceDict, typeName, exact);
                    } else {
                        foreach(var entry in HASH) {
                            Type entryValue = entry.Value;

                            // Matching is a plain string prefix test, so prefix "App.Model" also
                            // selects types in "App.Models". Types in the global namespace have a
                            // null Namespace and never match.
                            if(entryValue.Namespace != null && entryValue.Namespace.StartsWith(X)) {
                                Veltatec.Base.Utils.DictionaryUtils.AddUnique(resourceDict, entryValue.FullName, entryValue);
                            }
                        }
                    }
                }
            } else {
                // With no filter list, every type in the assembly is a candidate.
                resourceDict = assembly.GetTypes().ToDictionary(x => x.FullName, x => x);
            }

            // Keeps only concrete classes and structs whose interface list, inherited ones
            // included, contains IManagedEntity. The Where is lazy and runs during the foreach
            // below.
            var filteredResources = resourceDict
                .Where(pair => {
                    Type entity = pair.Value;
                    try {
                        return !entity.IsAbstract &&
                                !entity.IsInterface &&
                                entity.GetInterfaces().Contains(typeof(IManagedEntity));
                    } catch {
                        throw;
                    }
                });

            // Appends to the list kept from earlier calls; nothing is mapped until Configure.
            foreach(var resource in filteredResources) {
                resources.Add(resource.Value);
            }

            // The count covers earlier calls too, so this throws only when no call so far has
            // added any entity type.
            if(resources.Count == 0) {
                throw ExceptionHelper.ThrowException("No mapped classes found in assembly: {0}", assembly.FullName);
            }

            // Holds the assembly of the most recent call only.
            Assembly = assembly;

            return this;
        }

        /// <summary>
        /// Registers the type in both type-keyed dictionaries; MappingsByFullName.Add throws if the
        /// full name is already present.
        /// </summary>
        IMapping MapResource(Type type) {
            Mapping.Mapping mapping = new Mapping.Mapping(this, type);
            Mappings.Add(type, mapping);
            MappingsByFullName.Add(type.FullName, mapping);
            return mapping;
        }

        /// <summary>
        /// A Dictionary indexer set adds an absent key, so any name is stored here, including names
        /// DefineProperties did not seed; the catch wraps what the indexer throws, such as for a
        /// null name.
        /// </summary>
        public void SetProperty(string propertyName, string propertyValue) {
            try {
                properties[propertyName] = propertyValue;
            } catch(Exception expt) {
                throw ExceptionHelper.ThrowException(expt, "The configuration property '{0}' does not exists.", propertyName);
            }
        }

        /// <summary>
        /// Returns null for seeded keys that were never set, for example database.default_schema.
        /// </summary>
        public string GetProperty(String name) {
            if(!properties.ContainsKey(name))
                throw ExceptionHelper.ThrowException("The configuration property '{0}' does not exists.", name);

            return properties[name];
        }
        
        /// <summary>
        /// Only the exact, case-sensitive strings "ReadCommitted" and "ReadUncommitted" are
        /// recognised; anything else, including null or "Serializable", gives ReadCommitted.
        /// </summary>
        public static IsolationLevel GetIsolationLevel(string isolationLevel) {
            switch(isolationLevel) {
                case "ReadCommitted": return IsolationLevel.ReadCommitted;
                case "ReadUncommitted": return IsolationLevel.ReadUncommitted;
                default: return IsolationLevel.ReadCommitted;
            }
        }

        /// <summary>
        /// Uses the configuration that owns the column's mapping, keyed by the property's declared
        /// type, rather than the ConfigurationEnvironment lookup used by the methods below.
        /// </summary>
        public static IMapping GetMapping(BelongsToAttribute column) {
            return column.Mapping.Configuration.Mappings[column.Property.PropertyType];
        }

        /// <summary>
        /// Order is primary key column first (when present), then the composite key parts in
        /// SecondaryKeyColumns order; a type without keys gives an empty list.
        /// </summary>
        public static List<ColumnAttribute> GetKeyColumns(Type type) {
            List<ColumnAttribute> fkColumns = new List<ColumnAttribute>();
            if(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn != null)
                fkColumns.Add(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn.Column);
            fkColumns.AddRange(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].SecondaryKeyColumns.Values.Select(x => x.Column));

            return fkColumns;
        }

        /// <summary>
        /// Keyed by column name; Dictionary.Add throws if the primary key and a composite part
        /// share a column name.
        /// </summary>
        public static Dictionary<string, ColumnAttribute> GetKeyColumnsDictionary(Type type) {
            Dictionary<string, ColumnAttribute> fkColumns = new Dictionary<string, ColumnAttribute>();
            if(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn != null)
                fkColumns.Add(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn.Column.Name, ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn.Column);

            foreach(CompositeKeyPartAttribute compositeKeyColumn in ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].SecondaryKeyColumns.Values) {
                fkColumns.Add(compositeKeyColumn.Column.Name, compositeKeyColumn.Column);
            }
            return fkColumns;
        }

        /// <summary>
        /// Adds to the key columns every BelongsTo column that is not itself flagged as primary
        /// key.
        /// </summary>
        public static List<ColumnAttribute> GetKeyAndForeignKeyColumns(Type type) {
            List<ColumnAttribute> fkColumns = new List<ColumnAttribute>();
            if(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn != null)
                fkColumns.Add(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].PrimaryKeyColumn.Column);
            fkColumns.AddRange(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].SecondaryKeyColumns.Values.Select(x => x.Column));
            fkColumns.AddRange(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].ColumnNameToColumn.Values.Where(x => x is BelongsToAttribute && !x.IsPrimaryKey));

            return fkColumns;
        }

        /// <summary>
        /// GetField returns a dictionary with exactly one entry keyed by the column name, so First
        /// yields the mapped column name of the property.
        /// </summary>
        public static string GetFieldName(PropertyInfo propertyInfo) {
            try {
                return GetField(propertyInfo).Keys.First();
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Uses DeclaringType, so a property declared on a base class is looked up in the base
        /// class's mapping, which must be registered. The access path is built from the property
        /// type and the column.
        /// </summary>
        static FieldValueDictionary GetField(PropertyInfo propertyInfo) {
            try {
                FieldValueDictionary propertyDictionary = new FieldValueDictionary(FromEnum.Default);
                IMapping mapping = ConfigurationEnvironment.ConfigurationsByAssembly[propertyInfo.DeclaringType.Assembly.GetName().Name].Mappings[propertyInfo.DeclaringType];
                ColumnAttribute column = mapping.PropertyNameToColumn[propertyInfo.Name];

                propertyDictionary.AddUnique(column.Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(propertyInfo.PropertyType, column)) {
                    FieldValue = DbTypeUtils.GetSqlStringValue(null, null, DbType.Object),
                    Property = propertyInfo,
                    Column = column
                });

                return propertyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Same result shape as the PropertyInfo overload, but the item's access path is derived
        /// from the whole expression through ExpressionProcessor.
        /// </summary>
        public static FieldValueDictionary GetField(MemberExpression expression) {
            try {
                FieldValueDictionary propertyDictionary = new FieldValueDictionary(FromEnum.Default);
                PropertyInfo propertyInfo = ExpressionProcessor.FindMemberExpressionProperty(expression);
                IMapping mapping = ConfigurationEnvironment.ConfigurationsByAssembly[propertyInfo.DeclaringType.Assembly.GetName().Name].Mappings[propertyInfo.DeclaringType];
                ColumnAttribute column = mapping.PropertyNameToColumn[propertyInfo.Name];

                propertyDictionary.AddUnique(column.Name, new FieldValueItem(ExpressionProcessor.GetFullQualifiedAccessPath(expression)) {
                    FieldValue = DbTypeUtils.GetSqlStringValue(null, null, DbType.Object),
                    Property = propertyInfo,
                    Column = column
                });

                return propertyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// The column is found from the path, then looked up again by property name in the
        /// declaring type's mapping; the given path is stored unchanged.
        /// </summary>
        public static FieldValueDictionary GetField(string accessPath) {
            try {
                FieldValueDictionary propertyDictionary = new FieldValueDictionary(FromEnum.Default);
                PropertyInfo propertyInfo = ManagedEntityUtils.GetColumnAttribute(accessPath).Property;
                IMapping mapping = ConfigurationEnvironment.ConfigurationsByAssembly[propertyInfo.DeclaringType.Assembly.GetName().Name].Mappings[propertyInfo.DeclaringType];
                ColumnAttribute column = mapping.PropertyNameToColumn[propertyInfo.Name];

                propertyDictionary.AddUnique(column.Name, new FieldValueItem(accessPath) {
                    FieldValue = DbTypeUtils.GetSqlStringValue(null, null, DbType.Object),
                    Property = propertyInfo,
                    Column = column
                });

                return propertyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Each column adds its own entries to the shared dictionary, with the entity's simple type
        /// name as the root prefix.
        /// </summary>
        public static FieldDictionary GetFields(Type type) {
            try {
                IMapping mapping = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type];
                FieldDictionary fields = new FieldDictionary();
                foreach(ColumnAttribute column in mapping.ColumnNameToColumn.Values) {
                    column.GetField(fields, null, null, type.Name);
                }
                return fields;
            } catch {
                throw;
            }
        }
        
        /// <summary>
        /// Like GetFields, but collects column attributes and passes no prefix.
        /// </summary>
        public static ColumnAttributeDictionary GetColumns(Type type) {
            try {
                IMapping mapping = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type];
                ColumnAttributeDictionary columns = new ColumnAttributeDictionary();
                foreach(ColumnAttribute column in mapping.ColumnNameToColumn.Values) {
                    column.GetColumn(columns, null, null, null);
                }
                return columns;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Pega os nomes das propriedades do objeto ACESSIVEIS de acordo com o Value contido nas Columns das mesmas e adiciona na MappedPropertyDictionary com seu devido Value.
        /// </summary>
        /// <param name="columns"></param>
        /// <returns>Uma lista com o nome das propriedades do objeto ACESSIVEIS de acordo com o Value contido nas Columns das mesmas</returns>
        public static MappedPropertyDictionary GetProperties(IEnumerable<ColumnAttribute> columns, IManagedEntity entityInstance, string prefixName = null) {
            try {
                MappedPropertyDictionary mappedPropertyDictionary = new MappedPropertyDictionary();
                foreach(ColumnAttribute column in columns) {
                    // With no prefix, the runtime type name of entityInstance is used, so a
                    // derived entity gets its own name as prefix.
                    column.GetMappedProperty(mappedPropertyDictionary, entityInstance, prefixName ?? entityInstance.GetType().Name);
                }
                return mappedPropertyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Builds a throwaway instance of the property's type with Assembly.CreateInstance, which
        /// needs a public parameterless constructor; the cast fails if the type is not an
        /// IManagedEntity.
        /// </summary>
        public static MappedPropertyDictionary GetKeyProperties(PropertyInfo propertyInfo) {
            try {
                IManagedEntity entityCGenerico = (IManagedEntity)propertyInfo.PropertyType.Assembly.CreateInstance(propertyInfo.PropertyType.FullName);
                return GetKeyProperties(entityCGenerico);
            } catch {
                throw;
            }
        }

        public static MappedPropertyDictionary GetKeyProperties(PropertyInfo propertyInfo, string prefixNames) {
            try {
                IManagedEntity entityCGenerico = (IManagedEntity)propertyInfo.PropertyType.Assembly.CreateInstance(propertyInfo.PropertyType.FullName);
                return GetKeyProperties(entityCGenerico, prefixNames);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Same as the PropertyInfo overload, starting from the type itself.
        /// </summary>
        public static MappedPropertyDictionary GetKeyProperties(Type type) {
            try {
                IManagedEntity entityCGenerico = (IManagedEntity)type.Assembly.CreateInstance(type.FullName);
                return GetKeyProperties(entityCGenerico);
            } catch {
                throw;
            }
        }

        public static MappedPropertyDictionary GetKeyProperties(Type type, string prefixNames) {
            try {
                IManagedEntity entityCGenerico = (IManagedEntity)type.Assembly.CreateInstance(type.FullName);
                return GetKeyProperties(entityCGenerico, prefixNames);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Merges the incremental key first and the composite key parts second, both prefixed with
        /// the instance's simple type name.
        /// </summary>
        public static MappedPropertyDictionary GetKeyProperties(IManagedEntity entityInstance) {
            try {
                MappedPropertyDictionary mappedPropertyDictionary = new MappedPropertyDictionary();
                MappedPropertyDictionary.MergeDictionaries(mappedPropertyDictionary, GetIncrementalKeyProperty(entityInstance, entityInstance.GetType().Name));
                MappedPropertyDictionary.MergeDictionaries(mappedPropertyDictionary, GetCompositeKeysProperties(entityInstance, entityInstance.GetType().Name));
                return mappedPropertyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Same merge as above, with the caller's prefix in place of the type name.
        /// </summary>
        public static MappedPropertyDictionary GetKeyProperties(IManagedEntity entityInstance, string prefixNames) {
            try {
                MappedPropertyDictionary mappedPropertyDictionary = new MappedPropertyDictionary();
                MappedPropertyDictionary.MergeDictionaries(mappedPropertyDictionary, GetIncrementalKeyProperty(entityInstance, prefixNames));
                MappedPropertyDictionary.MergeDictionaries(mappedPropertyDictionary, GetCompositeKeysProperties(entityInstance, prefixNames));
                return mappedPropertyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// ManagedEntityUtils may return no incremental key attribute, in which case the result is
        /// empty.
        /// </summary>
        public static MappedPropertyDictionary GetIncrementalKeyProperty(IManagedEntity entityInstance) {
            try {
                MappedPropertyDictionary mappedPropertyKeyDictionary = new MappedPropertyDictionary();
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(ConfigurationEnvironment.ConfigurationsByAssembly[entityInstance.GetType().Assembly.GetName().Name].Mappings[entityInstance.GetType()]);
                if(incrementalKeyAttribute != null)
                    incrementalKeyAttribute.GetMappedProperty(mappedPropertyKeyDictionary, entityInstance, entityInstance.GetType().Name);
                return mappedPropertyKeyDictionary;
            } catch {
                throw;
            }
        }

        public static MappedPropertyDictionary GetIncrementalKeyProperty(IManagedEntity entityInstance, string prefixNames) {
            try {
                MappedPropertyDictionary mappedPropertyKeyDictionary = new MappedPropertyDictionary();
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(ConfigurationEnvironment.ConfigurationsByAssembly[entityInstance.GetType().Assembly.GetName().Name].Mappings[entityInstance.GetType()]);
                if(incrementalKeyAttribute != null)
                    incrementalKeyAttribute.GetMappedProperty(mappedPropertyKeyDictionary, entityInstance, prefixNames);
                return mappedPropertyKeyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// One entry set per composite key part; a type without composite parts gives an empty
        /// dictionary.
        /// </summary>
        public static MappedPropertyDictionary GetCompositeKeysProperties(IManagedEntity entityInstance) {
            try {
                MappedPropertyDictionary mappedPropertyKeyDictionary = new MappedPropertyDictionary();
                ICollection<CompositeKeyPartAttribute> compositeVoKeyAttributes = ConfigurationEnvironment.ConfigurationsByAssembly[entityInstance.GetType().Assembly.GetName().Name].Mappings[entityInstance.GetType()].SecondaryKeyColumns.Values;
                foreach(CompositeKeyPartAttribute compositeKeyPartAttribute in compositeVoKeyAttributes)
                    compositeKeyPartAttribute.GetMappedProperty(mappedPropertyKeyDictionary, entityInstance, entityInstance.GetType().Name);
                return mappedPropertyKeyDictionary;
            } catch {
                throw;
            }
        }

        public static MappedPropertyDictionary GetCompositeKeysProperties(IManagedEntity entityInstance, string prefixNames) {
            try {
                MappedPropertyDictionary mappedPropertyKeyDictionary = new MappedPropertyDictionary();
                ICollection<CompositeKeyPartAttribute> compositeVoKeyAttributes = ConfigurationEnvironment.ConfigurationsByAssembly[entityInstance.GetType().Assembly.GetName().Name].Mappings[entityInstance.GetType()].SecondaryKeyColumns.Values;
                foreach(CompositeKeyPartAttribute compositeKeyPartAttribute in compositeVoKeyAttributes)
                    compositeKeyPartAttribute.GetMappedProperty(mappedPropertyKeyDictionary, entityInstance, prefixNames);
                return mappedPropertyKeyDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Works on a new instance of the property's type, so field values reflect only what its
        /// constructor sets.
        /// </summary>
        public static FieldValueDictionary GetKeyFields(PropertyInfo propertyInfo) {
            try {
                IManagedEntity entityCGenerico = (IManagedEntity)propertyInfo.PropertyType.Assembly.CreateInstance(propertyInfo.PropertyType.FullName);
                return GetKeyFields(entityCGenerico);
            } catch {
                throw;
            }
        }

        public static FieldValueDictionary GetKeyFields(Type type) {
            try {
                IManagedEntity entityCGenerico = (IManagedEntity)type.Assembly.CreateInstance(type.FullName);
                return GetKeyFields(entityCGenerico);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Incremental key field first, then composite key fields; GetForeignKeys depends on this
        /// order through Keys.First.
        /// </summary>
        public static FieldValueDictionary GetKeyFields(IManagedEntity entityInstance) {
            try {
                FieldValueDictionary fieldValueDictionary = new FieldValueDictionary(FromEnum.Default);

                FieldValueDictionary.MergeFieldValueDictionaries(fieldValueDictionary, GetIncrementalKeyField(entityInstance));
                FieldValueDictionary.MergeFieldValueDictionaries(fieldValueDictionary, GetCompositeKeyFields(entityInstance));

                return fieldValueDictionary;
            } catch {
                throw;
            }
        }

        public static FieldValueDictionary GetIncrementalKeyField(IManagedEntity entityInstance) {
            try {
                FieldValueDictionary fieldValueDictionary = new FieldValueDictionary(FromEnum.Default);
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(ConfigurationEnvironment.ConfigurationsByAssembly[entityInstance.GetType().Assembly.GetName().Name].Mappings[entityInstance.GetType()]);

                if(incrementalKeyAttribute != null) {
                    incrementalKeyAttribute.GetFieldAndValue(fieldValueDictionary, entityInstance);
                }

                return fieldValueDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// The instance is created even when the type has no incremental key, so the public
        /// parameterless constructor is needed either way.
        /// </summary>
        public static FieldValueDictionary GetIncrementalKeyField(Type type) {
            try {
                FieldValueDictionary fieldValueDictionary = new FieldValueDictionary(FromEnum.Default);
                IManagedEntity entityInstance = (IManagedEntity)type.Assembly.CreateInstance(type.FullName);
                IncrementalKeyAttribute incrementalKeyAttribute = ManagedEntityUtils.GetIncrementalKeyAttribute(ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type]);
                if(incrementalKeyAttribute != null)
                    incrementalKeyAttribute.GetFieldAndValue(fieldValueDictionary, entityInstance);
                return fieldValueDictionary;
            } catch {
                throw;
            }
        }

        public static FieldValueDictionary GetCompositeKeyFields(IManagedEntity entityInstance) {
            try {
                FieldValueDictionary fieldValueDictionary = new FieldValueDictionary(FromEnum.Default);
                ICollection<CompositeKeyPartAttribute> compositeVoKeyAttributes = ConfigurationEnvironment.ConfigurationsByAssembly[entityInstance.GetType().Assembly.GetName().Name].Mappings[entityInstance.GetType()].SecondaryKeyColumns.Values;
                foreach(CompositeKeyPartAttribute compositeKeyPartAttribute in compositeVoKeyAttributes)
                    compositeKeyPartAttribute.GetFieldAndValue(fieldValueDictionary, entityInstance);

                return fieldValueDictionary;
            } catch {
                throw;
            }
        }

        public static FieldValueDictionary GetCompositeKeyFields(Type type) {
            try {
                FieldValueDictionary fieldValueDictionary = new FieldValueDictionary(FromEnum.Default);
                IManagedEntity entityInstance = (IManagedEntity)type.Assembly.CreateInstance(type.FullName);
                ICollection<CompositeKeyPartAttribute> compositeVoKeyAttributes = ConfigurationEnvironment.ConfigurationsByAssembly[type.Assembly.GetName().Name].Mappings[type].SecondaryKeyColumns.Values;
                foreach(CompositeKeyPartAttribute compositeKeyPartAttribute in compositeVoKeyAttributes)
                    compositeKeyPartAttribute.GetFieldAndValue(fieldValueDictionary, entityInstance);

                return fieldValueDictionary;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Fills foreignKeys with each key field of the referenced type mapped to itself, then
        /// renames the first. Example: referenced key "Id" and BelongsTo column name "CustomerId"
        /// yield "Id" mapped to "CustomerId".
        /// </summary>
        public static void GetForeignKeys(Dictionary<string, string> foreignKeys, PropertyInfo propertyInfo) {
            try {
                // Throws InvalidCastException if the property's column attribute is not a
                // BelongsToAttribute.
                BelongsToAttribute foreignKeyAttribute = (BelongsToAttribute)ManagedEntityUtils.GetColumnAttribute(propertyInfo);
                FieldValueDictionary keysFieldAndValue = GetKeyFields(propertyInfo.PropertyType);
                foreach(KeyValuePair<string, FieldValueItem> fieldAndValue in keysFieldAndValue) {
                    // Dictionary.Add throws if foreignKeys already holds a field of the same name.
                    foreignKeys.Add(fieldAndValue.Key, fieldAndValue.Key);
                }
                // Keys.First throws if no key fields were added; with an empty input dictionary,
                // the first key is the incremental key when the type has one.
                foreignKeys[foreignKeys.Keys.First()] = foreignKeyAttribute.Name;
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Same as the PropertyInfo overload, without renaming any entry.
        /// </summary>
        public static void GetForeignKeys(Dictionary<string, string> foreignKeys, Type type) {
            try {
                FieldValueDictionary keysFieldAndValue = GetKeyFields(type);
                foreach(KeyValuePair<string, FieldValueItem> fieldAndValue in keysFieldAndValue) {
                    foreignKeys.Add(fieldAndValue.Key, fieldAndValue.Key);
                }
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Each composite key part of the property's type adds its own entry to foreignKeys.
        /// </summary>
        public static void GetCompositeForeignKeys(Dictionary<string, string> foreignKeys, PropertyInfo propertyInfo) {
            try {
                ICollection<CompositeKeyPartAttribute> compositeVoKeyAttributes = ConfigurationEnvironment.ConfigurationsByAssembly[propertyInfo.PropertyType.Assembly.GetName().Name].Mappings[propertyInfo.PropertyType].SecondaryKeyColumns.Values;
                foreach(CompositeKeyPartAttribute compositeKeyPartAttribute in compositeVoKeyAttributes)
                    compositeKeyPartAttribute.GetForeignSecondaryKey(foreignKeys);
            } catch {
                throw;
            }
        }

        /// <summary>
        /// Joins the script of each key column in GetKeyColumns order, sharing one
        /// ColumnAttributeDictionary; the loop adds no separator itself and returns an empty string
        /// for a type without keys.
        /// </summary>
        public static string GetKeysColumnNameListScript(Type type) {
            string columns = "";
            List<ColumnAttribute> keyColumns = GetKeyColumns(type);
            ColumnAttributeDictionary columnDictionary = new ColumnAttributeDictionary();

            foreach(ColumnAttribute keyColumn in keyColumns) {
                string column = keyColumn.GetColumnNameListScript(columnDictionary, null);
                columns += column;
            }

            return columns;
        }
    }
}
