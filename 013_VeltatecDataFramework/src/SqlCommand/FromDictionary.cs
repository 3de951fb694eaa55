using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Args;

namespace Veltatec.Data.Framework.SqlCommand
{
    /// <summary>
    /// Class for map access paths to table aliases.
    /// </summary>
    public class FromDictionary : Dictionary<string, Join>
    {
        // 65 = A , 90 = Z
        // 1  = A                        
        private const int ALFABET_START_ASCII = 65;
        /// <summary>
        /// Letters map in a base-26 scheme with no zero digit: 1 is A, 26 is Z, 27 is AA, 28 is AB.
        /// </summary>
        private const string ALFABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Sequence of number to compose a alias name. 
        /// Controls the alphabetic sequence of table alias. 
        /// </summary>
        private int aliasSeed;

        public QueryableCommand Query { get; private set; }

        /// <summary>
        /// The main table for query definition.
        /// </summary>
        public TableAlias MainTableAlias { get; private set; }

        /// <summary>
        /// Map for access then by table alias.
        /// </summary>
        public Dictionary<string, TableAlias> AliasToTableAlias { get; private set; }

        /// <summary>
        ///  Map for access then by table alias.
        /// </summary>
        public Dictionary<string, string> AliasToTableName { get; private set; }

        /// <summary>
        /// Map for gets then by access path a table alias (map the objects indirections paths to table alias)
        /// </summary>
        public Dictionary<string, string> AccessPathKeyToAlias { get; private set; }

        /// <summary>
        /// Map for gets then by table name a table alias.
        /// </summary>
        public Dictionary<string, string> TableNameToAlias { get; private set; }

        /// <summary>
        ///  Map for access then by access path a table alias.
        /// </summary>
        public Dictionary<string, string> AccessPathToAlias { get; private set; }

        private string AliasPrefix { get { return Query.AliasPrefix; } }

        public FromDictionary(Type mainTableType, QueryableCommand query)
        {            
            // Starts at 1 because GetAliasName gives an empty name for 0 or less.
            aliasSeed = 1;
            Query = query;

            MainTableAlias = new TableAlias() { Type = mainTableType };
            // The main table takes the first alias, so joined tables start from the second letter.
            MainTableAlias.Alias = NextAlias;

            AliasToTableAlias = new Dictionary<string, TableAlias>();
            AliasToTableAlias.AddUnique(MainTableAlias.Alias, MainTableAlias);

            AliasToTableName = new Dictionary<string, string>();
            AliasToTableName.AddUnique(MainTableAlias.Alias, mainTableType.Name);

            TableNameToAlias = new Dictionary<string, string>();
            TableNameToAlias.AddUnique(MainTableAlias.TableName, MainTableAlias.Alias);
            
            AccessPathKeyToAlias = new Dictionary<string, string>();
            // The main table is keyed by its type name, which is the root that access paths are
            // resolved from.
            AccessPathKeyToAlias.AddUnique(mainTableType.Name, MainTableAlias.Alias);

            AccessPathToAlias = new Dictionary<string, string>();
            AccessPathToAlias.AddUnique(mainTableType.Name, MainTableAlias.Alias);
        }


        /// <summary>
        /// Add valor if is not exist actually in the dictionary.
        /// </summary>
        /// <param name="key">Access path of the join</param>
        /// <param name="value">Join for the access path</param>
        public void AddUnique (string key, Join value)
		{
			if (!ContainsKey (key)) {
                base.Add (key, value);
			}
		}

        public void AddOverride(string key, Join value)
        {
            if (!ContainsKey(key))
            {
                base.Add(key, value);
            }
            else
            {
                base[key] = value;
            }
        }

        public TableAlias Add(BelongsToAttribute column, QueryCommandArgs commandArgs)
        {
            // The parent tree node has to have a TableAlias already, so joins must be added parent
            // first.
            TableAlias leftTable = commandArgs.AttributesTree.Parent.TableAlias;

            // create table alias
            TableAlias rightTable = new TableAlias() { Type = column.Property.PropertyType, Property = column.Property };
            commandArgs.AttributesTree.TableAlias = rightTable;

            // Revisiting an access path reuses its alias, so rebuilding a join does not use up a
            // new letter.
            if (ContainsKey(commandArgs.AccessPath))
                rightTable.Alias = this[commandArgs.AccessPath].RightTable.Alias;
            else
                rightTable.Alias = NextAlias;

            Join join;
            // A nullable reference becomes a LEFT join, and so does any table joined under a table
            // that is itself left-joined; otherwise inner joins would drop rows that the outer
            // left join kept.
            if (column.IsNullable)
                join = new LeftJoin() { LeftTable = leftTable, RightTable = rightTable };

            else if (ContainsKey(AliasToTableName[leftTable.Alias]) && this[AliasToTableName[leftTable.Alias]] is LeftJoin)
                join = new LeftJoin() { LeftTable = leftTable, RightTable = rightTable };
            else
                join = new InnerJoin() { LeftTable = leftTable, RightTable = rightTable };
            join.OnClause = GetJoinOnClause(leftTable, rightTable);

            // These maps are overridden so they follow the latest join, but AliasToTableAlias
            // keeps the first TableAlias for an alias.
            AddOverride(commandArgs.AccessPath, join);           
            AliasToTableName.AddOverride(rightTable.Alias, commandArgs.AccessPath);
            AccessPathKeyToAlias.AddOverride(commandArgs.AccessPath, rightTable.Alias);
            AccessPathToAlias.AddOverride(commandArgs.AccessPath, rightTable.Alias);
            TableNameToAlias.AddOverride(rightTable.TableName, rightTable.Alias);
            AliasToTableAlias.AddUnique(rightTable.Alias, rightTable);
            return rightTable;
        }
        
        public DetachedCriteria GetJoinOnClause(TableAlias leftTableAlias, TableAlias rightTableAlias)
        {
            Dictionary<string, string> foreignKeys = new Dictionary<string, string>();
            // This local is not used; the foreign keys come from the static
            // Configuration.GetForeignKeys.
            Configuration configuration = ConfigurationEnvironment.ConfigurationsByAssembly[MainTableAlias.Type.Assembly.GetName().Name];
            
            Configuration.GetForeignKeys(foreignKeys, rightTableAlias.Property);

            DetachedCriteria onClause = new DetachedCriteria();
            onClause.Conjunction = Restrictions.Conjunction();

            foreach (KeyValuePair<string, string> item in foreignKeys)
            {
                // Each foreign key pair gives rightAlias.key = leftAlias.value, and the pairs are
                // joined with AND.
                AbstractExpression criteria = Restrictions.EqProperty(
                    rightTableAlias.Alias, item.Key, 
                    leftTableAlias.Alias, item.Value);
                onClause.Conjunction.Add(criteria);
            }

            return onClause;
        }
                

        /// <summary>
        /// Generate a new sequential alias
        /// </summary>
        public string NextAlias { get
            {
                // Each read moves the sequence on, so reading this property in a debugger or
                // logging it uses up an alias.
                return GetNextAlias();
            }
        }


        private string GetNextAlias()
        {
            string alias = GetAliasName(aliasSeed);
            aliasSeed++;
            return alias;
        }

        private string GetAliasName(int seed)
        {
            // At first, the seed has been initialized with 1. 
            // Than the number convertion need be zerobased for matching the alfabet position
            var n = seed;
            string aliasName = string.Empty;
            Configuration configuration = ConfigurationEnvironment.ConfigurationsByAssembly[MainTableAlias.Type.Assembly.GetName().Name];
            while (n > 0)
            {
                // Subtracting 1 makes the digit zero-based: n=28 gives d=1 (B), then n=1 gives d=0
                // (A), so "AB".
                int d = (n - 1) % ALFABET.Length; // 0 = A
                aliasName = Convert.ToChar(ALFABET_START_ASCII + d).ToString() + aliasName;
                n = (n - d) / ALFABET.Length;
            }
            // The prefix comes before the letters and the result is quoted by the dialect, so the
            // stored aliases are already quoted.
            return configuration.Dialect.GetTableAliasQuoted(AliasPrefix + aliasName);
        }

        public static string GetAliasFromColumnName(string fullColumnName)
        {
            // Returns the text before the first separator; the separator is read as a regex
            // pattern.
            return Regex.Split(fullColumnName, Dialect.Dialect.Universal.InternalAliasSeparator).Take(1).First();   
        }

        public string FindAlias(string accessPath) {           

            accessPath = ManagedEntityUtils.ParseDeclaringPath(accessPath);
            string aliasFound = AccessPathKeyToAlias.Get(accessPath);

            // Walks up one parent path at a time until some ancestor has an alias or the path runs
            // out.
            while(aliasFound == null)
            {
                accessPath = ManagedEntityUtils.ParseDeclaringPath(accessPath);
                if(string.IsNullOrEmpty(accessPath))
                    break;
                aliasFound = AccessPathKeyToAlias.Get(accessPath);
            }            

            if (aliasFound != null)
            {
                return aliasFound;
            }

            throw new Exception("Alias not found.");
        }
    }
}
