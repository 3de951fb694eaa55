using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veltatec.Base.Logger;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Models;
using PelnoDex.Update.Database.Forms.Config;

namespace PelnoDex.Update.Database.Updaters
{
    /// <summary>
    /// Creates and updates the database from the entity mappings of UpdaterConfig.Assembly: it
    /// compares them with the live database (MariaDB's information_schema), scripts what differs
    /// per table, field and index, and runs those scripts. Views and foreign keys follow the tables.
    /// GenerateScripts must run before the other steps.
    /// </summary>
    public partial class DatabaseUpdater
    {
        private const string PRIMARY_KEY_NAME = "PRIMARY";

        /// <summary>
        /// When strict, InnoDB refuses to create or alter a table whose widest possible row passes
        /// its page limit, as some of the ERP's wide tables do; otherwise it checks the rows
        /// written. The scripts of the dictionaries begin with this (the form runs them on its own
        /// connections); the other statements run on a session that is not strict.
        /// </summary>
        private const string NOT_STRICT = "SET STATEMENT innodb_strict_mode = OFF FOR ";

        private readonly Configuration configuration;
        private readonly DatabaseUpdaterArgs args;
        private volatile bool isStopped;

        /// <summary>
        /// Column definition (e.g. "`Nome` VARCHAR(60) NOT NULL") by FieldDictKey, for ADD and MODIFY.
        /// </summary>
        private readonly Dictionary<string, string> columnDefinitions = new Dictionary<string, string>();

        /// <summary>
        /// Column list of each mapped index by IndexDictKey, e.g. "CPFCNPJ,IEPRODUTOR".
        /// </summary>
        private readonly Dictionary<string, string> indexColumns = new Dictionary<string, string>();

        public Logger UpdateLogger { get; }

        /// <summary>
        /// Raised when Update ends, whether it completed, failed or was stopped.
        /// </summary>
        public event Action OnComplete;

        /// <summary>
        /// True when the database has none of the mapped tables: this run installs it.
        /// </summary>
        public bool IsFirstRun { get; }

        /// <summary>
        /// Mapped tables by name, each with its CREATE TABLE script.
        /// </summary>
        public Dictionary<string, TableMetadata> DictionaryTableMetaData { get; } = new Dictionary<string, TableMetadata>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Mapped fields by table and FieldDictKey; VerificarBancoDeDados gives the Script of those
        /// that are missing or differ.
        /// </summary>
        public Dictionary<string, Dictionary<string, FieldMetadata>> DictionaryFieldMetaData { get; } = new Dictionary<string, Dictionary<string, FieldMetadata>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Mapped primary key, indexes, unique columns and checks by table and IndexDictKey.
        /// </summary>
        public Dictionary<string, Dictionary<string, IndexMetadata>> DictionaryIndexMetaData { get; } = new Dictionary<string, Dictionary<string, IndexMetadata>>(StringComparer.OrdinalIgnoreCase);

        public DatabaseUpdater(ILogWriter logWriter)
            : this(logWriter, new DatabaseUpdaterArgs())
        {
        }

        public DatabaseUpdater(ILogWriter logWriter, DatabaseUpdaterArgs args)
        {
            this.args = args;
            UpdateLogger = new Logger();
            UpdateLogger.AddLogWriter(logWriter);
            configuration = ConfigurationEnvironment.ConfigurationsByAssembly[UpdaterConfig.Assembly.GetName().Name];

            var tables = ReadNames("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE'");
            IsFirstRun = !Tables.Any(x => tables.Contains(x.Table.Name));
        }

        private IEnumerable<IMapping> Tables => configuration.TableMappings.Values.Where(x => !x.Table.IsView);

        private IEnumerable<IMapping> Views => configuration.TableMappings.Values.Where(x => x.Table.IsView);

        private string Quote(string name) => configuration.Dialect.GetColumnQuoted(name);

        #region Update

        /// <summary>
        /// The whole update in the background: scripts, pending tables, fields and indexes, views,
        /// catalogue rows and foreign keys. Errors go to UpdateLogger; OnComplete follows.
        /// </summary>
        public Task Update()
        {
            isStopped = false;
            return Task.Run(() =>
            {
                try
                {
                    GenerateScripts(true);
                    DropChecks();
                    DropForeignKeys();
                    DropAllInvalidIndex();
                    DropAllInvalidPrimayKeyAndUnique();
                    DropViews();

                    if (args.IsGenerateDataBulkScripts)
                    {
                        GetResourcesDataBulkScript();
                    }

                    var pending = VerificarBancoDeDados();
                    UpdateLogger.Log("ATUALIZANDO BANCO DE DADOS: " + pending.Rows.Count + " PENDENCIAS");
                    foreach (DataRow dataRow in pending.Rows)
                    {
                        if (isStopped)
                            return;

                        ExecuteLogged(GetScript((string)dataRow["Tipo"], (string)dataRow["Tabela"], (string)dataRow["Campo"]));
                    }

                    if (isStopped)
                        return;

                    CreateFunctions();
                    CreateViews();
                    ExecutePaginasMenus();
                    ExecuteRelatorios();
                    ExecuteParametros();
                    ExecuteRegimesFiscais();
                    ExecuteGeneralActions();
                    ExecuteResources();
                    ExecuteCorrecoes();
                    CreateForeignKeys();
                    RegistrarExecucaoDaAtualizacao();
                }
                catch (Exception ex)
                {
                    UpdateLogger.LogError(new LogItem { LogMessage = ex.Message, Error = ex.ToString() });
                }
                finally
                {
                    OnComplete?.Invoke();
                }
            });
        }

        /// <summary>
        /// Update ends after the step or script it is running.
        /// </summary>
        public void StopUpdate()
        {
            isStopped = true;
        }

        private string GetScript(string type, string table, string field)
        {
            switch (type)
            {
                case "Table":
                    return DictionaryTableMetaData[table].Script;
                case "Column":
                    return DictionaryFieldMetaData[table][(table + "|" + field).ToUpper()].Script;
                default:
                    return DictionaryIndexMetaData[table][(table + "|" + field).ToUpper()].Script;
            }
        }

        #endregion

        #region Scripts and verification

        /// <summary>
        /// Reads the mappings into the three dictionaries, with the create scripts of tables and
        /// indexes and the definitions of the fields.
        /// </summary>
        public void GenerateScripts(bool isLog)
        {
            if (isLog)
            {
                UpdateLogger.Log("GERANDO SCRIPTS");
            }

            DictionaryTableMetaData.Clear();
            DictionaryFieldMetaData.Clear();
            DictionaryIndexMetaData.Clear();

            // A table that several entities map (as the Safe's are) gets the columns of them all.
            foreach (var mapping in configuration.Mappings.Values.Where(x => !x.Table.IsView && !x.Table.IsNotDefinition && Tables.Contains(configuration.TableMappings[x.Table.Name.ToUpper()])))
            {
                var tableName = mapping.Table.Name;
                var fields = DictionaryFieldMetaData.TryGetValue(tableName, out var mapped) ? mapped : new Dictionary<string, FieldMetadata>();
                foreach (var column in Configuration.GetColumns(mapping.Type))
                {
                    var definition = column.Value.Column.GetColumnCreateScript(column.Value, null, column.Key).TrimEnd(',', '\n');
                    foreach (var field in column.Value.GetFieldMetadatList(tableName, column))
                    {
                        // The type as information_schema names it: DECIMAL(15,2) is DECIMAL.
                        field.FieldType = field.Column.GetColumnTypeScript().Split('(')[0];
                        field.FillFieldChave();
                        fields[field.FieldDictKey] = field;
                        columnDefinitions[field.FieldDictKey] = definition;
                    }
                }

                var definitions = fields.Keys.Select(x => columnDefinitions[x]).Distinct().ToList();
                var keys = GetKeyColumns(mapping.Type);
                if (keys != "")
                {
                    definitions.Add("PRIMARY KEY (" + keys + ")");
                }

                var table = new TableMetadata
                {
                    TableName = tableName,
                    Script = NOT_STRICT + "CREATE TABLE " + Quote(tableName) + " (\n  " + string.Join(",\n  ", definitions) + "\n)"
                };
                table.FillTableChave();
                DictionaryTableMetaData[tableName] = table;
                DictionaryFieldMetaData[tableName] = fields;
                DictionaryIndexMetaData[tableName] = GetIndexes(mapping, keys).ToDictionary(x => x.IndexDictKey);
            }
        }

        private static string GetKeyColumns(Type type)
        {
            return Configuration.GetKeysColumnNameListScript(type).TrimEnd(',');
        }

        private IEnumerable<IndexMetadata> GetIndexes(IMapping mapping, string keys)
        {
            var table = Quote(mapping.Table.Name);
            var indexes = new List<IndexMetadata>();
            if (keys != "")
            {
                // InnoDB clusters rows by the primary key and by no other index.
                indexes.Add(NewIndex(mapping, PRIMARY_KEY_NAME, true, true, keys, NOT_STRICT + "ALTER TABLE " + table + " ADD PRIMARY KEY (" + keys + ")"));
            }

            var fields = mapping.Indexes.Values.ToDictionary(x => x.Name, x => x.Fields.Split(','));
            var uniques = fields.Keys.Where(x => mapping.Indexes[x].IsUnique).ToList();
            if (mapping.IsIndexAllPrimitive)
            {
                foreach (var column in mapping.PrimitiveColumns.Values.Where(x => !x.IsPrimaryKey && !x.IsAppComputed))
                {
                    fields["IDX_INDEX_SINGLE_" + column.Name] = new[] { column.Name };
                }
            }

            foreach (var unique in mapping.Uniques)
            {
                fields["UQ_" + unique] = new[] { unique };
                uniques.Add("UQ_" + unique);
            }

            foreach (var index in fields)
            {
                var columns = string.Join(",", index.Value.Select(x => Quote(x.Trim())));
                var isUnique = uniques.Contains(index.Key);
                indexes.Add(NewIndex(mapping, index.Key, isUnique, false, columns,
                    NOT_STRICT + "CREATE " + (isUnique ? "UNIQUE " : "") + "INDEX " + Quote(index.Key) + " ON " + table + " (" + columns + ")"));
            }

            foreach (var check in mapping.Checks.Values)
            {
                indexes.Add(NewIndex(mapping, check.Name, false, false, "",
                    NOT_STRICT + "ALTER TABLE " + table + " ADD CONSTRAINT " + Quote(check.Name) + " CHECK (" + check.Body + ")"));
            }

            return indexes;
        }

        private IndexMetadata NewIndex(IMapping mapping, string name, bool isUnique, bool isPrimaryKey, string columns, string script)
        {
            var index = new IndexMetadata
            {
                TableName = mapping.Table.Name,
                IndexName = name,
                IsUnique = isUnique,
                IsPrimaryKey = isPrimaryKey,
                IsClustered = isPrimaryKey,
                Script = script
            };
            index.FillIndexChave();
            indexColumns[index.IndexDictKey] = configuration.Dialect.GetColumnUnquoted(columns).Replace(" ", "").ToUpper();
            return index;
        }

        /// <summary>
        /// Compares the mappings with the database. Each row is a pending table, field or index
        /// (Tipo, Tabela, Campo, IsAplicado, Log), tables first, then fields, then indexes; the
        /// Script of a pending field becomes its ADD or MODIFY.
        /// </summary>
        public DataTable VerificarBancoDeDados()
        {
            var tables = ReadNames("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE'");
            var fields = ReadFields();
            var indexes = ReadIndexes();

            var tableRows = new List<object[]>();
            var fieldRows = new List<object[]>();
            var indexRows = new List<object[]>();
            foreach (var table in DictionaryTableMetaData.Values)
            {
                var exists = tables.Contains(table.TableName);
                if (!exists)
                {
                    tableRows.Add(new object[] { "Table", table.TableName, "", false, "" });
                }
                else
                {
                    foreach (var field in DictionaryFieldMetaData[table.TableName].Values)
                    {
                        var isInDatabase = fields.TryGetValue(field.FieldDictKey, out var row);
                        if (!isInDatabase || GetDatabaseField(row, field).FieldChave != field.FieldChave)
                        {
                            field.Script = NOT_STRICT + "ALTER TABLE " + Quote(table.TableName) + (isInDatabase ? " MODIFY COLUMN " : " ADD COLUMN ") +
                                columnDefinitions[field.FieldDictKey];
                            fieldRows.Add(new object[] { "Column", table.TableName, field.FieldName, false, "" });
                        }
                    }
                }

                foreach (var index in DictionaryIndexMetaData[table.TableName].Values)
                {
                    // A new table gets its primary key in CREATE TABLE.
                    if (!exists && index.IsPrimaryKey)
                        continue;

                    if (!exists || !indexes.ContainsKey(index.IndexDictKey) || indexes[index.IndexDictKey].IndexChave != index.IndexChave)
                    {
                        indexRows.Add(new object[] { "Index", table.TableName, index.IndexName, false, "" });
                    }
                }
            }

            var dataTable = new DataTable();
            dataTable.Columns.Add("Tipo", typeof(string));
            dataTable.Columns.Add("Tabela", typeof(string));
            dataTable.Columns.Add("Campo", typeof(string));
            dataTable.Columns.Add("IsAplicado", typeof(bool));
            dataTable.Columns.Add("Log", typeof(string));
            foreach (var row in tableRows.Concat(fieldRows).Concat(indexRows))
            {
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }

        /// <summary>
        /// A column of the database in the terms of the mapped field it is compared with: lengths
        /// as ColumnAttribute.SizeForKey gives them, the default as the mapping would write it.
        /// </summary>
        private static FieldMetadata GetDatabaseField(DataRow row, FieldMetadata mapped)
        {
            var type = ((string)row["DATA_TYPE"]).ToUpper();
            var extra = Convert.ToString(row["EXTRA"]).ToUpper();
            int length;
            switch (type)
            {
                case "VARCHAR":
                case "CHAR":
                case "VARBINARY":
                    length = Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
                    break;
                case "DECIMAL":
                    length = Convert.ToInt32(row["NUMERIC_PRECISION"]);
                    break;
                case "INT":
                    length = 10;
                    break;
                case "BIGINT":
                    length = 19;
                    break;
                case "SMALLINT":
                    length = 2;
                    break;
                case "LONGTEXT":
                case "LONGBLOB":
                    length = -1;
                    break;
                default:
                    // TINYINT (boolean), DATETIME, TIME
                    length = 0;
                    break;
            }

            var field = new FieldMetadata
            {
                Column = mapped.Column,
                TableName = mapped.TableName,
                FieldName = (string)row["COLUMN_NAME"],
                FieldType = type,
                FieldLength = length,
                FieldDecimal = type == "DECIMAL" ? Convert.ToInt32(row["NUMERIC_SCALE"]) : 0,
                FieldIsIdentity = extra.Contains("AUTO_INCREMENT"),
                FieldIsNullable = (string)row["IS_NULLABLE"] == "YES",
                FieldIsComputed = extra.Contains("GENERATED"),
                FieldDefaultValue = GetDatabaseDefault(row["COLUMN_DEFAULT"] as string, mapped)
            };
            field.FillFieldChave();
            return field;
        }

        private static object GetDatabaseDefault(string value, FieldMetadata mapped)
        {
            if (value == null || value == "NULL")
                return null;

            // The server rewrites a default written as SQL (GETDATE() reads current_timestamp()).
            if (mapped.Column.IsDefaultLiteral)
                return mapped.FieldDefaultValue;

            if (value.StartsWith("'"))
                return value.Substring(1, value.Length - 2).Replace("''", "'");

            // 0.00 of a DECIMAL is the 0 that the mapping writes.
            if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
                return decimal.Parse(number.ToString("G29", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

            return value;
        }

        #endregion

        #region Indexes, keys and checks

        /// <summary>
        /// Drops the indexes of the mappings (IDX_ names) that the mapping no longer has or that
        /// differ from it; VerificarBancoDeDados then lists them to be created again. Other indexes,
        /// such as those of foreign keys, stay. Throws when an index can't be dropped.
        /// </summary>
        public void DropAllInvalidIndex()
        {
            DropInvalidIndexes(x => x.StartsWith("IDX_", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Drops the primary keys and the unique indexes (UQ_ names) that differ from the mappings.
        /// </summary>
        public void DropAllInvalidPrimayKeyAndUnique()
        {
            DropInvalidIndexes(x => x == PRIMARY_KEY_NAME || x.StartsWith("UQ_", StringComparison.OrdinalIgnoreCase));
        }

        private void DropInvalidIndexes(Func<string, bool> isOfKind)
        {
            UpdateLogger.Log("REMOVENDO INDICES INVALIDOS");
            foreach (var index in ReadIndexes().Values.Where(x => DictionaryIndexMetaData.ContainsKey(x.TableName) && isOfKind(x.IndexName)))
            {
                var mapped = DictionaryIndexMetaData[index.TableName];
                if (!mapped.ContainsKey(index.IndexDictKey) || mapped[index.IndexDictKey].IndexChave != index.IndexChave ||
                    indexColumns[index.IndexDictKey] != index.Script)
                {
                    Execute("ALTER TABLE " + Quote(index.TableName) + (index.IsPrimaryKey ? " DROP PRIMARY KEY" : " DROP INDEX " + Quote(index.IndexName)));
                }
            }
        }

        /// <summary>
        /// Drops the checks of mapped tables that the mapping no longer names. A check the mapping
        /// has stays: the server rewrites its body, so bodies are not compared.
        /// </summary>
        public void DropChecks()
        {
            UpdateLogger.Log("REMOVENDO CHECKS INVALIDOS");
            var checks = Query("SELECT TABLE_NAME, CONSTRAINT_NAME FROM information_schema.CHECK_CONSTRAINTS WHERE CONSTRAINT_SCHEMA = DATABASE()");
            foreach (DataRow row in checks.Rows)
            {
                var table = (string)row["TABLE_NAME"];
                var name = (string)row["CONSTRAINT_NAME"];
                if (DictionaryIndexMetaData.ContainsKey(table) && !DictionaryIndexMetaData[table].ContainsKey((table + "|" + name).ToUpper()))
                {
                    ExecuteLogged("ALTER TABLE " + Quote(table) + " DROP CONSTRAINT " + Quote(name));
                }
            }
        }

        public bool ExistsForeignKeys()
        {
            return ReadForeignKeys().Any();
        }

        public void DropForeignKeys()
        {
            UpdateLogger.Log("REMOVENDO CHAVES ESTRANGEIRAS");
            foreach (var foreignKey in ReadForeignKeys())
            {
                ExecuteLogged("ALTER TABLE " + Quote(foreignKey.Key) + " DROP FOREIGN KEY " + Quote(foreignKey.Value));
            }
        }

        /// <summary>
        /// A foreign key for each [BelongsTo] of a mapped table to another mapped table (not to a
        /// view), named FK_table_column, unless the database has it.
        /// </summary>
        public void CreateForeignKeys()
        {
            UpdateLogger.Log("CRIANDO CHAVES ESTRANGEIRAS");
            var existing = new HashSet<string>(ReadForeignKeys().Select(x => x.Value), StringComparer.OrdinalIgnoreCase);
            foreach (var mapping in Tables)
            {
                foreach (var belongsTo in mapping.ForeignKeys.Values.Where(x => !x.IsAppComputed))
                {
                    if (!configuration.TableMappings.TryGetValue(belongsTo.ForeignTableName.ToUpper(), out var foreign) || foreign.Table.IsView)
                        continue;

                    // A name longer than MariaDB's 64 characters keeps its start and a hash of the whole.
                    var name = "FK_" + mapping.Table.Name + "_" + belongsTo.Name;
                    if (name.Length > 64)
                    {
                        name = name.Substring(0, 55) + "_" + name.EncryptMd5().Substring(0, 8);
                    }
                    if (existing.Contains(name))
                        continue;

                    ExecuteLogged("ALTER TABLE " + Quote(mapping.Table.Name) + " ADD CONSTRAINT " + Quote(name) +
                        " FOREIGN KEY (" + belongsTo.GetColumnNameListScript().TrimEnd(',') + ") REFERENCES " + Quote(foreign.Table.Name) +
                        " (" + GetKeyColumns(foreign.Type) + ")");
                }
            }
        }

        /// <summary>
        /// MariaDB can't disable one foreign key (only a session can skip them all, and each
        /// step runs on its own connection): nothing to do.
        /// </summary>
        public void DisableForeignKeys()
        {
        }

        /// <summary>
        /// See DisableForeignKeys.
        /// </summary>
        public void EnableForeignKeys()
        {
        }

        #endregion

        #region Views

        public void DropViews()
        {
            UpdateLogger.Log("REMOVENDO VIEWS");
            foreach (var view in Views)
            {
                ExecuteLogged("DROP VIEW IF EXISTS " + Quote(view.Table.Name));
            }
        }

        /// <summary>
        /// Creates every mapped view from its SELECT (GetViewScript), then the view scripts the
        /// assembly carries (View.*.sql) that no mapping names. A view that reads another one
        /// waits for it: the ones that fail are tried again while the others succeed.
        /// </summary>
        public void CreateViews()
        {
            UpdateLogger.Log("CRIANDO VIEWS");
            var pending = Views.Select(x => new SqlSimpleScript { Script = GetViewScript(x), Message = x.Table.Name }).ToList();
            var assembly = UpdaterConfig.Assembly;
            var named = Views.Where(x => x.Table.Resource != null).Select(x => "." + x.Table.Resource).ToList();
            foreach (var resource in assembly.GetManifestResourceNames().Where(x => x.StartsWith(assembly.GetName().Name + ".View.") && !named.Any(x.EndsWith)))
            {
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                    pending.Add(new SqlSimpleScript { Script = reader.ReadToEnd(), Message = resource });
            }
            while (pending.Count > 0)
            {
                var errors = new List<KeyValuePair<SqlSimpleScript, Exception>>();
                foreach (var view in pending)
                {
                    try
                    {
                        Execute(view.Script);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(new KeyValuePair<SqlSimpleScript, Exception>(view, ex));
                    }
                }

                if (errors.Count == pending.Count)
                {
                    foreach (var error in errors)
                    {
                        UpdateLogger.LogError(new LogItem { LogMessage = error.Value.Message, Command = error.Key.Script, Error = error.Value.ToString() });
                    }
                    break;
                }

                pending = errors.Select(x => x.Key).ToList();
            }
        }

        /// <summary>
        /// The view's own script when its assembly carries one (its Table's Resource); else the
        /// plainest SELECT of a view: each of its mapped columns read from the table it names
        /// (the mapped class it derives from, else the table in its Description, else its own name
        /// with Tb for Vw), or from a table that table's [BelongsTo] joins; a column found in none
        /// of them reads NULL. A [BelongsTo] whose ForeignKey names no key of its entity gets no
        /// column from GetColumns, yet queries join on its Name: that column reads the source's
        /// column of the entity's first key.
        /// </summary>
        private string GetViewScript(IMapping view)
        {
            // A view whose script its assembly carries (the Table's Resource) is made by that script.
            string resource = view.Table.Resource == null ? null
                : view.Type.Assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + view.Table.Resource));
            if (resource != null)
            {
                using (var reader = new StreamReader(view.Type.Assembly.GetManifestResourceStream(resource)))
                    return reader.ReadToEnd();
            }

            var columns = Configuration.GetColumns(view.Type).Keys.ToList();
            var keyColumns = view.ForeignKeys.Values.Where(x => !x.IsAppComputed && !columns.Contains(x.Name))
                .ToDictionary(x => x.Name, x => Configuration.GetKeyColumns(x.Property.PropertyType)[0].Name);
            columns.AddRange(keyColumns.Keys);
            var source = GetViewSource(view);
            var select = new List<string>();
            var joins = new List<string>();
            if (source == null)
            {
                return "CREATE OR REPLACE VIEW " + Quote(view.Table.Name) + " AS SELECT " +
                    string.Join(", ", columns.Select(x => "NULL AS " + Quote(x))) + " FROM DUAL WHERE 1 = 0";
            }

            var sourceColumns = GetColumnNames(source);
            var foreigns = source.ForeignKeys.Values
                .Where(x => !x.IsAppComputed && sourceColumns.Contains(x.Name))
                .Select(x => configuration.TableMappings.TryGetValue(x.ForeignTableName.ToUpper(), out var foreign) && !foreign.Table.IsView &&
                    Configuration.GetKeyColumns(foreign.Type).Count == 1 ? new { BelongsTo = x, Mapping = foreign, Columns = GetColumnNames(foreign) } : null)
                .Where(x => x != null)
                .ToList();
            var aliases = new Dictionary<string, string>();
            foreach (var column in columns)
            {
                if (sourceColumns.Contains(column))
                {
                    select.Add("t0." + Quote(column) + " AS " + Quote(column));
                    continue;
                }

                if (keyColumns.TryGetValue(column, out var key) && sourceColumns.Contains(key))
                {
                    select.Add("t0." + Quote(key) + " AS " + Quote(column));
                    continue;
                }

                var foreign = foreigns.FirstOrDefault(x => x.Columns.Contains(column));
                if (foreign == null)
                {
                    select.Add("NULL AS " + Quote(column));
                    continue;
                }

                if (!aliases.ContainsKey(foreign.BelongsTo.Name))
                {
                    var alias = "t" + (aliases.Count + 1);
                    aliases.Add(foreign.BelongsTo.Name, alias);
                    joins.Add(" LEFT JOIN " + Quote(foreign.Mapping.Table.Name) + " " + alias + " ON " + alias + "." +
                        GetKeyColumns(foreign.Mapping.Type) + " = t0." + Quote(foreign.BelongsTo.Name));
                }
                select.Add(aliases[foreign.BelongsTo.Name] + "." + Quote(column) + " AS " + Quote(column));
            }

            return "CREATE OR REPLACE VIEW " + Quote(view.Table.Name) + " AS SELECT " + string.Join(", ", select) +
                " FROM " + Quote(source.Table.Name) + " t0" + string.Concat(joins);
        }

        private IMapping GetViewSource(IMapping view)
        {
            for (var type = view.Type.BaseType; type != null; type = type.BaseType)
            {
                if (configuration.TableMappings.Values.FirstOrDefault(x => x.Type == type) is IMapping mapping)
                    return mapping;
            }

            if (view.Table.Description != null && configuration.TableMappings.TryGetValue(view.Table.Description.ToUpper(), out var described) && !described.Table.IsView)
                return described;

            if (configuration.TableMappings.TryGetValue("TB" + view.Table.Name.Substring(2).ToUpper(), out var named) && !named.Table.IsView)
                return named;

            return null;
        }

        private static HashSet<string> GetColumnNames(IMapping mapping)
        {
            return new HashSet<string>(Configuration.GetColumns(mapping.Type).Keys, StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region Steps of SQL Server

        // The SQL Server updater kept these objects in T-SQL: triggers writing the data log and the
        // recycle bin, helper functions and procedures, SQL Agent jobs (log shrink, stock totals),
        // the transaction log (LDF) shrink and the ASP.NET membership schema. Their scripts are not
        // in the tree and none has a MariaDB form here: these steps do nothing.

        public void DropDeleteTriggers()
        {
        }

        public void DropInsertUpdateTriggers()
        {
        }

        public void CreateDeleteTriggers()
        {
        }

        public void CreateInsertUpdateTriggers()
        {
        }

        public void LimparLDF()
        {
        }

        public void DeletarJobLimparLDF()
        {
        }

        public void CreateJobLimparLDF()
        {
        }

        public void DeletarJobEstoque()
        {
        }

        public void DeletarJobMovimentacaoEstoque()
        {
        }

        public void DeletarJobMovimentacaoEstoqueHoje()
        {
        }

        public void CreateJobEstoque()
        {
        }

        public void DropHelperFunctions()
        {
        }

        public void DropHelperProcedures()
        {
        }

        public void CreateHelperFunctions()
        {
        }

        public void CreateHelperProcedures()
        {
        }

        public void DropFunctions()
        {
        }

        public void DropProcedures()
        {
        }

        /// <summary>
        /// The functions the ERP calls as dbo.F(...) (interest and fine), from the updater's script
        /// Functions.sql: on MariaDB they are functions of the database dbo, which it makes.
        /// </summary>
        public void CreateFunctions()
        {
            using (var reader = new StreamReader(typeof(DatabaseUpdater).Assembly.GetManifestResourceStream("PelnoDex.Update.Database.Updaters.Functions.Functions.sql")))
            {
                ExecuteLogged(reader.ReadToEnd());
            }
        }

        public void CreateProcedures()
        {
        }

        public void RegistrarAspNetNoBancoDeDados()
        {
        }

        // The data scripts of these steps (initial data, general actions, resources, the monthly
        // stock table and corrections) were resources of the updater; they are not in the tree.

        public void GetResourcesDataBulkScript()
        {
        }

        public void ExecuteGeneralActions()
        {
        }

        public void ExecuteResources()
        {
        }

        public void ExecuteProdutoEstoqueMensal()
        {
        }

        public void ExecuteCorrecoes()
        {
        }

        #endregion

        #region Database

        private HashSet<string> ReadNames(string sql)
        {
            return new HashSet<string>(Query(sql).Rows.Cast<DataRow>().Select(x => (string)x[0]), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The columns of the database by TABLE|COLUMN in upper case (the FieldDictKey of a mapped field).
        /// </summary>
        private Dictionary<string, DataRow> ReadFields()
        {
            var fields = Query("SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION, NUMERIC_SCALE, " +
                "IS_NULLABLE, COLUMN_DEFAULT, EXTRA FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()");
            return fields.Rows.Cast<DataRow>().ToDictionary(x => (x["TABLE_NAME"] + "|" + x["COLUMN_NAME"]).ToUpper());
        }

        /// <summary>
        /// The indexes and checks of the database by IndexDictKey; Script holds the column list.
        /// </summary>
        private Dictionary<string, IndexMetadata> ReadIndexes()
        {
            var indexes = new Dictionary<string, IndexMetadata>();
            var rows = Query("SELECT TABLE_NAME, INDEX_NAME, NON_UNIQUE, COLUMN_NAME FROM information_schema.STATISTICS " +
                "WHERE TABLE_SCHEMA = DATABASE() ORDER BY TABLE_NAME, INDEX_NAME, SEQ_IN_INDEX").Rows.Cast<DataRow>()
                .Select(x => new { Table = (string)x["TABLE_NAME"], Name = (string)x["INDEX_NAME"], IsUnique = Convert.ToInt32(x["NON_UNIQUE"]) == 0, Column = (string)x["COLUMN_NAME"] })
                .Concat(Query("SELECT TABLE_NAME, CONSTRAINT_NAME FROM information_schema.CHECK_CONSTRAINTS WHERE CONSTRAINT_SCHEMA = DATABASE()").Rows.Cast<DataRow>()
                .Select(x => new { Table = (string)x["TABLE_NAME"], Name = (string)x["CONSTRAINT_NAME"], IsUnique = false, Column = "" }));
            foreach (var row in rows)
            {
                var isPrimaryKey = row.Name == PRIMARY_KEY_NAME;
                var index = new IndexMetadata { TableName = row.Table, IndexName = row.Name, IsUnique = row.IsUnique, IsPrimaryKey = isPrimaryKey, IsClustered = isPrimaryKey };
                if (indexes.ContainsKey(index.IndexDictKey))
                {
                    indexes[index.IndexDictKey].Script += "," + row.Column.ToUpper();
                    continue;
                }

                index.Script = row.Column.ToUpper();
                index.FillIndexChave();
                indexes.Add(index.IndexDictKey, index);
            }

            return indexes;
        }

        /// <summary>
        /// The foreign keys of the mapped tables: table name and constraint name.
        /// </summary>
        private List<KeyValuePair<string, string>> ReadForeignKeys()
        {
            return Query("SELECT TABLE_NAME, CONSTRAINT_NAME FROM information_schema.TABLE_CONSTRAINTS " +
                "WHERE CONSTRAINT_SCHEMA = DATABASE() AND CONSTRAINT_TYPE = 'FOREIGN KEY'").Rows.Cast<DataRow>()
                .Select(x => new KeyValuePair<string, string>((string)x["TABLE_NAME"], (string)x["CONSTRAINT_NAME"]))
                .Where(x => DictionaryTableMetaData.ContainsKey(x.Key))
                .ToList();
        }

        private DataTable Query(string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(configuration))
            {
                return em.GetDataTable(sql);
            }
        }

        private void Execute(string sql)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(configuration))
            {
                em.OpenConnection();
                em.ExecuteStatement("SET SESSION innodb_strict_mode = OFF");
                em.ExecuteStatement(sql);
                em.CloseConnection();
            }
        }

        /// <summary>
        /// Runs one script; a failure goes to UpdateLogger and the update goes on.
        /// </summary>
        private void ExecuteLogged(string sql)
        {
            try
            {
                Execute(sql);
            }
            catch (Exception ex)
            {
                UpdateLogger.LogError(new LogItem { LogMessage = ex.Message, Command = sql, Error = ex.ToString() });
            }
        }

        #endregion
    }
}
