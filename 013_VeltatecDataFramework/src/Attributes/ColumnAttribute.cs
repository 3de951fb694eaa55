/*
 * Marks an entity property as a database column and holds its schema metadata: names, type, size,
 * nullability, default, key and computed flags. FillAttribute fills a missing Name and Table, and
 * MapAttribute then registers the column in the mapping's lookup dictionaries, stores Property,
 * infers nullability and normalizes decimal scale and precision. The size getters, DML helpers,
 * query helpers and DDL script builders all read Property and Mapping, so they work only after
 * MapAttribute has run. The DML helpers put each property value into a FieldValueDictionary,
 * either as a parameter or as an inline SQL literal. The DDL helpers share a caller-supplied
 * keyColumns dictionary so that each column name is emitted once across several calls.
 */
namespace Veltatec.Data.Framework.Attributes
{
#region Using Directives

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Args;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Models;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Serialization;

#endregion

  /// <summary>
  /// Allowed once per property, and inherited by overriding properties in derived entities.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public class ColumnAttribute : BaseAttribute
  {
    #region Constructors

    /// <summary>
    /// Defaults: DbType.Object leaves the SQL type to the property type, because
    /// GetColumnTypeScript only special-cases AnsiString and Binary. Precision defaults to 15, and
    /// the date-part and serializable flags are on.
    /// </summary>
    public ColumnAttribute()
    {
      IsUnique = false;
      IsPrimaryKey = false;
      DbType = DbType.Object;
      Precision = 15;
      IsOnlyDatePart = true;
      IsSerializable = true;
    }

    /// <summary>
    /// Chains to the default constructor first, so all defaults still apply and only Name is
    /// overridden.
    /// </summary>
    public ColumnAttribute(string name)
      : this()
    {
      Name = name;
    }

    #endregion Constructors

    #region Members

    #region ColumnName

    /// <summary>
    /// Optional physical name; when null or empty the ColumnName getter falls back to Name.
    /// </summary>
    private string columnName;

    /// <summary>
    /// With [Column("Code")] and no ColumnName set, this returns "Code". Query and field helpers
    /// copy this into Field.ColumnName, while dictionaries are keyed by Name.
    /// </summary>
    public string ColumnName
    {
      get { return string.IsNullOrEmpty(columnName) ? Name : columnName; }
      set { columnName = value; }
    }

    #endregion ColumnName

    #region Name

    /// <summary>
    /// Logical name used as the key in the mapping dictionaries and field/value clauses, and as the
    /// default ParameterName. FillAttribute copies the property name here when it is null.
    /// </summary>
    public string Name { get; set; }

    #endregion

    #region IsSubQuery

    /// <summary>
    /// Read only by QueryAddField, where it lets an app-computed column still join the query as a
    /// subquery field.
    /// </summary>
    public bool IsSubQuery { get; set; }

    #endregion

    #region SubQueryFuncName

    public string SubQueryFuncName { get; set; }

    #endregion

    #region Mapping

    public IMapping Mapping { get; set; }

    #endregion

    #region ParameterName

    /// <summary>
    /// MapAttribute fills this from Name when it is empty. Insert and update prefix it with "@" to
    /// name the DbParameter.
    /// </summary>
    public string ParameterName { get; set; }

    #endregion

    #region Table

    public TableAttribute Table { get; set; }

    #endregion

    #region Property

    /// <summary>
    /// Assigned in MapAttribute. Every getter or method that reads Property.PropertyType throws a
    /// NullReferenceException if called before mapping.
    /// </summary>
    public PropertyInfo Property { get; set; }

    #endregion

    #region Length

    /// <summary>
    /// Zero means unspecified, and the string size getters and type script then use 60 characters.
    /// </summary>
    public int Length { get; set; }

    #endregion

    #region Precision

    /// <summary>
    /// MapAttribute adds one to this for computed decimal columns on tables that are not views.
    /// </summary>
    public int Precision { get; set; }

    #endregion

    #region Scale

    /// <summary>
    /// Raised to at least 2 for decimals by MapAttribute and by each type-script method; Single and
    /// Double keep whatever is set.
    /// </summary>
    public int Scale { get; set; }

    #endregion

    #region Header

    public string Header { get; set; }

    #endregion

    #region IsUnique

    public bool IsUnique { get; set; }

    #endregion

    #region UniqueAllowsNull

    public bool UniqueAllowsNull { get; set; }

    #endregion

    #region DbType

    public DbType DbType { get; set; }

    #endregion

    #region Default

    /// <summary>
    /// Column default used by GetColumnCreateScript unless a ColumnReference supplies its own.
    /// Inline insert and update also pass it to GetSqlStringValue.
    /// </summary>
    private object _default;

    public object Default
    {
      get { return _default; }
      set { _default = value; }
    }

    #endregion

    #region IsOnlyDatePart

    public bool IsOnlyDatePart { get; set; }

    #endregion

    #region IsClass

    /// <summary>
    /// Unwraps the property type with GetPureType and asks DbTypeUtils whether it is an entity
    /// class, so it needs Property to be set.
    /// </summary>
    public bool IsClass
    {
      get
      {
        return Veltatec.Data.Framework.Util.DbTypeUtils.IsEntityClass(Veltatec.Base.Utils.TypeUtils.GetPureType(Property.PropertyType));
      }
    }

    #endregion

    #region Description

    public string Description { get; set; }

    #endregion

    #region IsDeprecated

    private bool isDeprecated;

    /// <summary>
    /// Setting this also sets IsNullable to true. Setting it back to false leaves the nullability
    /// as it is.
    /// </summary>
    public bool IsDeprecated
    {
      get { return isDeprecated; }
      set
      {
        isDeprecated = value;
        IsNullable = true;
      }
    }

    #endregion

    #region Computed

    /// <summary>
    /// SQL expression for a database-computed column. A non-empty value makes IsDbComputed true,
    /// selects the computed-column script on create, and changes SizeForKey for decimals.
    /// </summary>
    public string Computed { get; set; }

    #endregion

    #region IsDefaultLiteral

    public bool IsDefaultLiteral { get; set; }

    #endregion

    #region IsPrimaryKey

    public bool IsPrimaryKey { get; set; }

    #endregion

    #region IsNullable

    private bool? _isNullable;

    /// <summary>
    /// IsComputed takes precedence over any stored value: a computed column always reports
    /// nullable.
    /// </summary>
    public bool IsNullable
    {
      get
      {
        if (IsComputed)
          return true;

        // Not nullable when nothing has assigned nullability; MapAttribute infers it for
        // Nullable<T> properties when it is still unset.
        return _isNullable ?? false;
      }
      set
      {
        // Storing any value, including false, makes _isNullable.HasValue true, so MapAttribute
        // will no longer infer nullability from Nullable<T>.
        _isNullable = value;
      }
    }

    #endregion

    #region IsIncrementalKey

    public bool IsIncrementalKey { get; set; }

    #endregion

    #region IsComputed

    /// <summary>
    /// This flag is separate from Computed. Insert and update skip columns flagged here, and the
    /// alter script uses it, while the create script and IsDbComputed look only at the Computed
    /// string.
    /// </summary>
    public bool IsComputed { get; set; }

    #endregion

    #region IsAppComputed

    /// <summary>
    /// A value the database does not store. Insert, update, GetField and the ordinary query path
    /// all skip it. GetColumn still includes it when Computed holds an expression.
    /// </summary>
    public bool IsAppComputed { get; set; }

    #endregion

    #region IsAlphaNumeric

    public bool IsAlphaNumeric { get; set; }

    #endregion

    #region IsMax

    /// <summary>
    /// Makes strings and binaries use MAX in the type script, and makes SizeForKey return -1 for
    /// strings.
    /// </summary>
    public bool IsMax { get; set; }

    #endregion

    #region Identity

    /// <summary>
    /// Either this flag or an IncrementalKey whose GenerationMethod is Identity makes
    /// GetIdentityScript emit the dialect's identity clause.
    /// </summary>
    public bool Identity { get; set; }

    #endregion

    #region Serialization
    public bool IsSerializable { get; set; }
    #endregion

    #region IsUnicode

    public bool IsUnicode { get; set; }

    #endregion

    #region IncrementalKey

    public IncrementalKeyAttribute IncrementalKey { get; set; }

    #endregion

    #region GetHeader

    /// <summary>
    /// Only a null Header falls back to Name; an empty Header is returned as is, unlike the
    /// empty-string fallback in ColumnName.
    /// </summary>
    public string GetHeader
    {
      get
      {
        if (Header == null)
        {
          return Name;
        }

        return Header;
      }
    }

    #endregion

    #region Size

    /// <summary>
    /// Storage size by type. TimeSpan is checked before DbType, so a TimeSpan gives 5 even with
    /// AnsiString. AnsiString gives int.MaxValue. Floating types give Precision + 2, so 17 with the
    /// default 15. Strings give Length or 60. Char, Object and other unlisted codes fall through to
    /// 0.
    /// </summary>
    public int Size
    {
      get
      {
        Type propertyType = Veltatec.Base.Utils.TypeUtils.GetPureType(Property.PropertyType);
        if (propertyType == typeof(TimeSpan))
          return 5;
        else if (this.DbType == DbType.AnsiString)
          return int.MaxValue;
        else
          switch (Type.GetTypeCode(propertyType))
          {
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
              return Precision + 2;
            case TypeCode.SByte:
              return 1;
            case TypeCode.Int16:
              return 2;
            case TypeCode.Int32:
              return 4;
            case TypeCode.Int64:
              return 8;
            case TypeCode.Byte:
              return 1;
            case TypeCode.UInt16:
              return 2;
            case TypeCode.UInt32:
              return 4;
            case TypeCode.UInt64:
              return 8;

            case TypeCode.String:
              return Length != 0 ? Length : 60;
            case TypeCode.Boolean:
              return 1;
            case TypeCode.DateTime:
              return 8;
          }
        return 0;
      }
    }

    #endregion

    #region SizeForKey

    /// <summary>
    /// Length reported as FieldMetadata.FieldLength. It gives -1 for AnsiString, MAX strings and
    /// Object types, and 0 for TimeSpan, Boolean and DateTime. Decimals give Precision, or 16
    /// whenever Computed is non-empty. Int32 and Int64 return 10 and 19 here, not the 4 and 8 that
    /// Size returns.
    /// </summary>
    public int SizeForKey
    {
      get
      {
        Type propertyType = Veltatec.Base.Utils.TypeUtils.GetPureType(Property.PropertyType);
        if (propertyType == typeof(TimeSpan))
          return 0;
        else if (this.DbType == DbType.AnsiString)
          return -1;
        else
          switch (Type.GetTypeCode(propertyType))
          {
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
              if (!StringUtils.IsEmpty(this.Computed))
                return 16;
              return Precision;
            case TypeCode.SByte:
              return 1;
            case TypeCode.Int16:
              return 2;
            case TypeCode.Int32:
              return 10;
            case TypeCode.Int64:
              return 19;
            case TypeCode.Byte:
              return 1;
            case TypeCode.UInt16:
              return 2;
            case TypeCode.UInt32:
              return 4;
            case TypeCode.UInt64:
              return 8;
            case TypeCode.String:
              if (IsMax)
                return -1;

              return Length != 0 ? Length : 60;
            case TypeCode.Boolean:
              return 0;
            case TypeCode.DateTime:
              return 0;
            case TypeCode.Object:
              return -1;
          }
        return 0;
      }
    }

    #endregion

    #region ScaleForKey

    /// <summary>
    /// Only Single, Double and Decimal report Scale; every other type code, listed or not, yields
    /// 0.
    /// </summary>
    public int ScaleForKey
    {
      get
      {
        Type propertyType = Veltatec.Base.Utils.TypeUtils.GetPureType(Property.PropertyType);
        switch (Type.GetTypeCode(propertyType))
        {
          case TypeCode.Single:
          case TypeCode.Double:
          case TypeCode.Decimal:
            return Scale;
          case TypeCode.Boolean:
          case TypeCode.Char:
          case TypeCode.SByte:
          case TypeCode.Byte:
          case TypeCode.Int16:
          case TypeCode.UInt16:
          case TypeCode.Int32:
          case TypeCode.UInt32:
          case TypeCode.Int64:
          case TypeCode.UInt64:
          case TypeCode.DateTime:
          case TypeCode.Object:
          case TypeCode.String:
            return 0;
        }
        return 0;
      }
    }

    #endregion

    #region StringMaxSize

    /// <summary>
    /// Like Size, but TimeSpan gives 8, DateTime gives 10, floating types give Precision without
    /// the +2, and AnsiString gives Length or 60 instead of int.MaxValue.
    /// </summary>
    public int StringMaxSize
    {
      get
      {
        Type propertyType = Veltatec.Base.Utils.TypeUtils.GetPureType(Property.PropertyType);
        if (propertyType == typeof(TimeSpan))
          return 8;
        else if (this.DbType == DbType.AnsiString)
          return Length != 0 ? Length : 60;
        else
          switch (Type.GetTypeCode(propertyType))
          {
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
              return Precision;
            case TypeCode.SByte:
              return 1;
            case TypeCode.Int16:
              return 2;
            case TypeCode.Int32:
              return 4;
            case TypeCode.Int64:
              return 8;
            case TypeCode.Byte:
              return 1;
            case TypeCode.UInt16:
              return 2;
            case TypeCode.UInt32:
              return 4;
            case TypeCode.UInt64:
              return 8;
            case TypeCode.String:
              return Length != 0 ? Length : 60;
            case TypeCode.Boolean:
              return 1;
            case TypeCode.DateTime:
              return 10;
          }
        return 0;
      }
    }

    #endregion

    #endregion
    #region Methods

    #region ToString
    /// <summary>
    /// Formats Name, the table's name and the runtime type name. Table must be non-null, or this
    /// throws.
    /// </summary>
    public override string ToString()
    {
      return Name + ", " + Table.Name + " [" + this.GetType()?.ToString() + "]";
    }
    #endregion ToString

    #region FillAttribute

    /// <summary>
    ///   Completes default behaviors for a ColumnAttribute.
    /// </summary>
    public override void FillAttribute(IMapping mapping, PropertyInfo property)
    {
      // Fills only values that are still null, so a name passed to the constructor or an
      // explicitly set Table is kept.
      if (Name == null)
        Name = property.Name;
      
      if (Table == null)
        Table = mapping.Table;
    }
    #endregion

    #region MapAttribute

    /// <summary>
    ///   Configures a ColumnAttribute using its mapping in a dictionary for quicker reflection access and some special
    ///   behaviors for specific cases (e.g. Nullable support when IsNullable is not specified explicitly).
    /// </summary>
    public override void MapAttribute(IMapping mapping, PropertyInfo property)
    {
      // Registers the property and this attribute under both the property name and the column
      // Name. Lookups can then resolve from either side without reflection.
      this.Mapping = mapping;
      mapping.PropertyNameToProperty.AddUnique(property.Name, property);
      mapping.PropertyNameToColumn.AddUnique(property.Name, this);
      mapping.ColumnNameToProperty.AddUnique(Name, property);
      mapping.ColumnNameToColumn.AddUnique(Name, this);
      // Internal stuff
      Property = property;
      // Nullable<T> properties become nullable only when nothing was assigned.
      if (!_isNullable.HasValue)
      {
        // Nullable.GetUnderlyingType is non-null only for Nullable<T>. An int? property becomes
        // nullable, while a string property stays not nullable unless it is set explicitly.
        if (Nullable.GetUnderlyingType(Property.PropertyType) != null)
        {
          _isNullable = true;
        }
      }

      // Reapplies the deprecated rule in case IsNullable was assigned false after IsDeprecated
      // during attribute initialization.
      if (IsDeprecated)
      {
        IsNullable = true;
      }

      if (string.IsNullOrEmpty(ParameterName))
      {
        ParameterName = Name;
      }

      // Adds Name to the mapping's Uniques list.
      if (IsUnique)
      {
        mapping.Uniques.Add(Name);
      }
      // GetPureType unwraps the property type, so decimal? properties also get the decimal
      // adjustments below.
      Type propertyType = Veltatec.Base.Utils.TypeUtils.GetPureType(Property.PropertyType);
      if (propertyType == typeof(Decimal))
      {
        // Scale 0 becomes 2, while Scale 4 stays 4.
        if (Scale < 2)
        {
          Scale = 2;
        }
        // A computed decimal on a real table gets one extra digit: the default precision 15
        // becomes 16.
        if (!StringUtils.IsEmpty(this.Computed) && !mapping.Table.IsView)
        {
          Precision = Precision + 1;
        }
      }
    }

    /// <summary>
    /// Builds the key as prefixNames + the dialect's internal alias separator + the property name,
    /// and maps it to a PropertyNode holding this property.
    /// </summary>
    public virtual void GetMappedProperty(MappedPropertyDictionary mappedProperties, IManagedEntity entityInstance, string prefixNames)
    {
      try
      {
        string path = prefixNames + this.Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name;
        var propertyNode = new PropertyNode()
        {
          Child = this.Property,
          MemberAccessPath = path,
        };
        mappedProperties.AddUnique(path, propertyNode);
      }
      catch
      {
        throw;
      }
    }

    public virtual void GetForeignKeys(Dictionary<string, string> foreignKeys)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Adds an entry whose key and value are both this column's Name.
    /// </summary>
    public virtual void GetForeignSecondaryKey(Dictionary<string,string> foreignKeys)
    {
      foreignKeys.AddUnique(this.Name, this.Name);
    }

    /// <summary>
    /// Records the raw property value under Name, with its direct access path, even for computed
    /// columns; nothing is converted or parameterized here.
    /// </summary>
    public virtual void GetFieldAndValue(FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
    {
      try
      {
        object fieldValue = Property.GetValue(entityInstance, null);
        fieldsValuesClause.AddUnique(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
        {
          FieldValue = fieldValue,
          Property = this.Property,
          Column = this,
        });

      }
      catch
      {
        throw;
      }
    }

    public virtual void InsertAddField(InsertCommand insertCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
    {
      try
      {
        if (!IsComputed && !IsAppComputed)
        {
          object fieldValue = Property.GetValue(entityInstance, null);
          object finalFieldValue;
          if (insertCommand.Parameters != null)
          {
            DbParameter parameter = insertCommand.EntityManager.CreateParameter(string.Format("@{0}", ParameterName), DbTypeUtils.ReturnDbType(Property.PropertyType), fieldValue, this);
            if (entityInstance.IsBelongsTo)
            {
              finalFieldValue = parameter;
            }
            else
            {
              finalFieldValue = parameter.ParameterName;
              insertCommand.Parameters.AddUnique(Name, parameter);
            }
          }
          else
          {
            if (entityInstance.IsBelongsTo)
            {
              if (fieldValue == null)
              {
                finalFieldValue = null;
              }
              else
              {
                finalFieldValue = DbTypeUtils.GetSqlStringValue(fieldValue, Default, DbType);
              }
            }
            else
            {
              finalFieldValue = DbTypeUtils.GetSqlStringValue(fieldValue, Default, DbType);
            }
          }

          fieldsValuesClause.AddUnique(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
          {
            FieldValue = finalFieldValue,
            Property = this.Property,
            Column = this
          });
          CheckConsistence(entityInstance);
        }
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Same flow as InsertAddField, with two differences: the parameter is always added to
    /// Parameters, even for belongs-to entities, and in inline mode a null value stays null for
    /// every entity.
    /// </summary>
    public virtual void UpdateAddField(UpdateCommand updateCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
    {
      try
      {
        if (!IsComputed && !IsAppComputed)
        {
          object fieldValue = Property.GetValue(entityInstance, null);
          object finalFieldValue;
          if (updateCommand.Parameters != null)
          {
            DbParameter parameter = updateCommand.EntityManager.CreateParameter(string.Format("@{0}", ParameterName), DbTypeUtils.ReturnDbType(Property.PropertyType), fieldValue, this);
            updateCommand.Parameters.AddUnique(Name, parameter);
            if (entityInstance.IsBelongsTo)
            {
              finalFieldValue = parameter;
            }
            else
            {
              finalFieldValue = parameter.ParameterName;
            }
          }
          else
          {
            if (fieldValue == null)
            {
              finalFieldValue = null;
            }
            else
            {
              finalFieldValue = DbTypeUtils.GetSqlStringValue(fieldValue, Default, DbType);
            }
          }

          fieldsValuesClause.AddUnique(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
          {
            FieldValue = finalFieldValue,
            Property = this.Property,
            Column = this
          });
          CheckConsistence(entityInstance);
        }
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Records the raw value under Name for every column, whatever its computed flags, with no
    /// parameter or literal conversion.
    /// </summary>
    public virtual void DeleteAddField(DeleteCommand deleteCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
    {
      object fieldValue = Property.GetValue(entityInstance, null);
      fieldsValuesClause.AddUnique(Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this))
      {
        FieldValue = fieldValue,
        Property = this.Property,
        Column = this
      });
    }
    #endregion

    #region QueryAddField

    /// <summary>
    /// Adds the column to a query and returns whether it did. Stored columns take the first branch.
    /// App-computed columns are added only as subquery fields; any other app-computed column
    /// returns false.
    /// </summary>
    public virtual bool QueryAddField(QueryCommandArgs commandArgs)
    {
      if(!IsAppComputed)
      {
        var tableAlias = commandArgs.AttributesTree.TableAlias;
        var field = new Field()
        {
          TableAlias = tableAlias,
          ColumnAttribute = this,
          Name = this.Name,
          ColumnName = this.ColumnName
        };
        if(commandArgs.IsAddSelectFieldCollection)
        {
          // Adding to the select list is optional, but the access path and the AttributesTree
          // entry are registered either way, so the column can still be resolved by path.
          commandArgs.Command.SelectFieldsCollection.AddUnique(field.GetKey(), field);
        }
        var columnKey = new ColumnKey()
        {
           Column = this,
           FullColumnAlias = field.GetKey(),
           QueryCommandArgs = commandArgs
        };
        // The access path comes from the ColumnKey, which is built from the field key and the
        // command args.
        field.AccessPath = columnKey.AccessPath;
        commandArgs.Command.AccessPathsEnvolved
          .AddUnique(columnKey.AccessPath, this);
        commandArgs.AttributesTree
         .AddUnique(Name, columnKey);
        return true;
      }
      else if(this.IsSubQuery)
      {
        var field = new Field()
        {
          IsSubQuery = true,
          TableAlias = commandArgs.AttributesTree.TableAlias,
          ColumnAttribute = this,
          Name = this.Name,
          ColumnName = this.ColumnName
        };
        if(commandArgs.IsAddSelectFieldCollection)
        {
          commandArgs.Command.SelectFieldsCollection.AddUnique(field.GetKey(), field);
        }
        var columnKey = new ColumnKey()
        {
          Column = this,
          FullColumnAlias = field.GetKey(),
          QueryCommandArgs = commandArgs
        };
        commandArgs.Command.AccessPathsEnvolved
          .AddUnique(columnKey.AccessPath, this);
        field.AccessPath = columnKey.AccessPath;
        commandArgs.AttributesTree
         .AddUnique(Name, columnKey);
        return true;
      }
      return false;
    }
    #endregion

    #region QuerySelectAddField

    /// <summary>
    /// Plain select uses the same logic; this is virtual so that derived attributes can change only
    /// the select case.
    /// </summary>
    public virtual bool QuerySelectAddField(QueryCommandArgs commandArgs)
    {
     return QueryAddField(commandArgs);
    }
    #endregion

    #region GetColumn

    /// <summary>
    /// App-computed columns are skipped unless they carry a Computed expression. With a parent
    /// BelongsTo whose ForeignKey equals this Name, the reference points to the parent attribute
    /// and is keyed by its Name. Otherwise it points to this column and takes the parent's
    /// nullability.
    /// </summary>
    public virtual void GetColumn(ColumnAttributeDictionary columns, string name = null, ColumnAttribute column = null, BelongsToAttribute fatherColumn = null)
    {
      if (!IsAppComputed || !StringUtils.IsEmpty(Computed))
      {
        ColumnReference columnReference  = new ColumnReference();
        if (fatherColumn != null)
        {
          if (fatherColumn.ForeignKey == Name)
          {
            columnReference.Column = fatherColumn;
          }
          else
          {
            columnReference.Column = this;
            columnReference.IsNullable = fatherColumn.IsNullable;
          }
        }
        else
        {
          columnReference.Column = this;
        }

        columns.AddUnique(columnReference.Column.Name, columnReference);
      }
    }

    #endregion GetColumn
    #region GetField

    /// <summary>
    /// Defaults the field name to Name. A fatherColumn replaces this as the field's
    /// ColumnAttribute, and AccessPath appends the alias separator and the property name to
    /// accessPathPart.
    /// </summary>
    public virtual void GetField(FieldDictionary fields, string name = null, ColumnAttribute fatherColumn = null, string accessPathPart = "")
    {
      if (!IsAppComputed)
      {
        name = name ?? Name;
        var field = new Field()
        {
          ColumnAttribute = fatherColumn ?? this,
          Name = name,
          ColumnName = this.ColumnName,
          AccessPath = accessPathPart + this.Mapping.Configuration.Dialect.InternalAliasSeparator + Property.Name
        };
        fields.AddUnique(name, field);
      }
    }

    public void CheckConsistence(IManagedEntity entityInstance)
    {
    }

    #endregion GetField
    #region ContainsAttribute

    /// <summary>
    /// True when the alias built by Field.GetFieldAliasName from this column, its Table and the
    /// query's table aliases is a key in fieldsCollection.
    /// </summary>
    public virtual bool ContainsAttribute(QueryCommand queryCommand, FieldDictionary fieldsCollection)
    {
      if (!fieldsCollection.ContainsKey(Field.GetFieldAliasName(this, this.Table, queryCommand.TableAliases)))
        return false;
      return true;
    }
    #endregion ContainsAttribute

    #region GetColumnCreateScript

    /// <summary>
    /// Returns "" when name is already in keyColumns, otherwise one column line ending in ",\n",
    /// and records the name. The type and the computed form come from this, while null, default and
    /// identity come from foreingKeyColumn when it is given. A ColumnReference overrides both
    /// nullability and default. For example, a non-nullable string "Code" with Length 0 gives the
    /// quoted name, the dialect's VARCHAR(60) and " NOT NULL".
    /// </summary>
    public virtual string GetColumnCreateScript(ColumnReference columnReference, ColumnAttributeDictionary keyColumns = null, string name = null, ColumnAttribute foreingKeyColumn = null)
    {
      name = name ?? Name;
      keyColumns = keyColumns ?? new ColumnAttributeDictionary();
      ColumnAttribute column = foreingKeyColumn ?? this;
      object _default = Default;
      bool isNullable = IsNullable;
      if (columnReference != null)
      {
        isNullable = columnReference.IsNullable;
        _default = columnReference.Default;
      }
      string script = "";
      if (!keyColumns.ContainsKey(name))
      {
        if (!StringUtils.IsEmpty(this.Computed))
        {
          //Computed column
          script = this.Mapping.Configuration.Dialect.GetComputedColumnScript(this.Mapping.Configuration.Dialect.GetColumnQuoted(name), GetColumnTypeScript(), this.Computed) + ",\n";
        }
        else
        {
          script = string.Format("{0} {1}{2}{3}{4},\n", this.Mapping.Configuration.Dialect.GetColumnQuoted(name), GetColumnTypeScript(), column.GetNullScript(isNullable), column.GetColumnCreateDefaultScript(_default), column.GetIdentityScript());
        }
        keyColumns.AddUnique(name, this);
      }
      return script;
    }

    /// <summary>
    /// Both results start with a space so they can be appended directly after the type.
    /// </summary>
    protected string GetNullScript(bool isNullable)
    {
      if (isNullable)
        return " NULL";
      return " NOT NULL";
    }

    /// <summary>
    /// The null-conditional means a missing IncrementalKey simply fails the first test.
    /// </summary>
    protected virtual string GetIdentityScript()
    {
      if (IncrementalKey?.GenerationMethod == IdGenerationMethodEnum.Identity || this.Identity)
        return this.Mapping.Configuration.Dialect.IdentityScript;
      return "";
    }
    #endregion GetColumnCreateScript

    #region GetColumnNameListScript

    /// <summary>
    /// Returns the quoted name followed by a comma, or "" when name is already in keyColumns,
    /// recording each new name.
    /// </summary>
    public virtual string GetColumnNameListScript(ColumnAttributeDictionary keyColumns = null, string name = null)
    {
      if (name == null) name = Name;
      if (keyColumns == null) keyColumns = new ColumnAttributeDictionary();
      string script = "";
      if (!keyColumns.ContainsKey(name))
      {
        script = string.Format("{0},", this.Mapping.Configuration.Dialect.GetColumnQuoted(name));
        keyColumns.AddUnique(name, this);
      }
      return script;
    }
    #endregion GetColumnNameListScript
    #region GetColumnDefaultScript

    /// <summary>
    /// Null gives "". Non-literal defaults are rendered as SQL values with DbType.Object. Literal
    /// defaults go through the dialect's GetDefaultLiteral on their string form. A null result
    /// after conversion also yields "".
    /// </summary>
    protected string GetColumnCreateDefaultScript(object _default)
    {
      if (_default == null)
        return "";
      else
      {
        if (!IsDefaultLiteral)
        {
          _default = DbTypeUtils.GetSqlStringValue(_default, null, DbType.Object);
        }
        else
        {
          _default = this.Mapping.Configuration.Dialect.GetDefaultLiteral(Convert.ToString(_default));
        }
        if (_default != null)
        {
          return string.Format(" DEFAULT {0}", _default);
        }
      }
      return "";
    }

    #endregion GetColumnDefaultScript
    #region GetColumnTypeScript

    /// <summary>
    /// Checks run in order: AnsiString always gives VARCHAR(MAX) and ignores Length, Binary gives
    /// VARBINARY with Length or MAX, and TimeSpan gives TIME. Only after these does the type code
    /// decide. Nullable&lt;T&gt; is unwrapped here with Nullable.GetUnderlyingType.
    /// </summary>
    public string GetColumnTypeScript()
    {
      Type propertyType = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
      string columnType;
      if (DbType.Equals(DbType.AnsiString))
      {
        columnType = "VARCHAR(MAX)";
      }
      else if (DbType.Equals(DbType.Binary))
      {
        columnType = string.Format("VARBINARY({0})", IsMax ? "MAX" : Convert.ToString(Length));
      }
      else if (propertyType == typeof(TimeSpan))
      {
        columnType = "TIME";
      }
      else
        switch (Type.GetTypeCode(propertyType))
        {
          case TypeCode.Boolean:
            columnType = "BIT";
            break;
          case TypeCode.DateTime:
            columnType = "DATETIME";
            break;
          case TypeCode.Decimal:
            // This changes the stored Scale: with Precision 15 and Scale 0 the result is
            // NUMERIC(15,2), and Scale stays 2 for later calls.
            if(Scale < 2)
            {
              Scale = 2;
            }
            if (Precision > 0)
            {
              columnType = string.Format("NUMERIC({0},{1})", Precision, Scale);
            }
            else
              columnType = string.Format("NUMERIC(15,{0})", this.Scale);
            break;
          case TypeCode.Single:
          case TypeCode.Double:
            // A precision of zero or less falls back to 15. Single and Double get no scale floor
            // here.
            if (Precision > 0)
            {
              columnType = string.Format("NUMERIC({0},{1})", Precision, Scale);
            }
            else
              columnType = string.Format("NUMERIC(15,{0})", this.Scale);
            break;
          // Unsigned types share the signed SQL type of the same width.
          case TypeCode.Int16:
          case TypeCode.UInt16:
            columnType = "SMALLINT";
            break;
          case TypeCode.Int32:
          case TypeCode.UInt32:
            columnType = "INT";
            break;
          case TypeCode.Int64:
          case TypeCode.UInt64:
            columnType = "BIGINT";
            break;
          case TypeCode.String:
            // Length 0 becomes 60, unless IsMax selects MAX.
            int size = Length == 0 ? 60 : Length;
            if (IsUnicode)
            {
              columnType = string.Format("NVARCHAR({0})", IsMax ? "MAX" : Convert.ToString(size));
            }
            else
              columnType = string.Format("VARCHAR({0})", IsMax ? "MAX" : Convert.ToString(size));
            break;
          case TypeCode.Char:
            columnType = IsUnicode ? "NVARCHAR(1)" : "VARCHAR(1)";
            break;
          // Byte, SByte, Object and any other unlisted type code throw.
          default:
            throw new Exception("Unsuported property type.");
        }

      // The dialect gets the final say over the generic type name.
      return this.Mapping.Configuration.Dialect.GetColumnType(columnType);
    }

    /// <summary>
    /// Returns only the bare type name, without length or precision, for metadata. It still raises
    /// a decimal Scale to 2 as a side effect, and maps a unicode Char to NCHAR.
    /// </summary>
    public string GetColumnOnlyType()
    {
      Type propertyType = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
      string columnType;
      if (DbType.Equals(DbType.AnsiString))
      {
         columnType = "VARCHAR";
      }
      else if (DbType.Equals(DbType.Binary))
      {
         columnType = "VARBINARY";
      }
      else if (propertyType == typeof(TimeSpan))
      {
         columnType = "TIME";
      }
      else
        switch (Type.GetTypeCode(propertyType))
        {
          case TypeCode.Boolean:
             columnType = "BIT";
            break;
          case TypeCode.DateTime:
             columnType = "DATETIME";
            break;
          case TypeCode.Decimal:
            if (Scale < 2)
            {
              Scale = 2;
            }
            if (Precision > 0)
            {
               columnType = "NUMERIC";
            }
            else
               columnType = "NUMERIC";
            break;
          case TypeCode.Single:
          case TypeCode.Double:
            if (Precision > 0)
            {
               columnType = "NUMERIC";
            }
            else
               columnType = "NUMERIC";
            break;
          case TypeCode.Int16:
          case TypeCode.UInt16:
             columnType = "SMALLINT";
            break;
          case TypeCode.Int32:
          case TypeCode.UInt32:
             columnType = "INT";
            break;
          case TypeCode.Int64:
          case TypeCode.UInt64:
             columnType = "BIGINT";
            break;
          case TypeCode.String:
            if (IsUnicode)
            {
               columnType = "NVARCHAR";
            }
            else
               columnType = "VARCHAR";
            break;
          case TypeCode.Char:
             columnType = IsUnicode ? "NCHAR" : "VARCHAR";
            break;
          default:
            throw new Exception("Unsuported property type.");
        }

      return columnType;
    }

    /// <summary>
    /// Same mapping as GetColumnOnlyType, except that a unicode Char gives NVARCHAR instead of
    /// NCHAR.
    /// </summary>
    public string GetColumnTypeForSchemaInfo()
    {
      Type propertyType = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
      string columnType;
      if (DbType.Equals(DbType.AnsiString))
      {
        columnType = "VARCHAR";
      }
      else if (DbType.Equals(DbType.Binary))
      {
        columnType = "VARBINARY";
      }
      else if (propertyType == typeof(TimeSpan))
      {
        columnType = "TIME";
      }
      else
        switch (Type.GetTypeCode(propertyType))
        {
          case TypeCode.Boolean:
            columnType = "BIT";
            break;
          case TypeCode.DateTime:
            columnType = "DATETIME";
            break;
          case TypeCode.Decimal:
            if (Scale < 2)
            {
              Scale = 2;
            }
            if (Precision > 0)
            {
              columnType = "NUMERIC";
            }
            else
              columnType = "NUMERIC";
            break;
          case TypeCode.Single:
          case TypeCode.Double:
            if (Precision > 0)
            {
              columnType = "NUMERIC";
            }
            else
              columnType = "NUMERIC";
            break;
          case TypeCode.Int16:
          case TypeCode.UInt16:
            columnType = "SMALLINT";
            break;
          case TypeCode.Int32:
          case TypeCode.UInt32:
            columnType = "INT";
            break;
          case TypeCode.Int64:
          case TypeCode.UInt64:
            columnType = "BIGINT";
            break;
          case TypeCode.String:
            if (IsUnicode)
            {
              columnType = "NVARCHAR";
            }
            else
              columnType = "VARCHAR";
            break;
          case TypeCode.Char:
            columnType = IsUnicode ? "NVARCHAR" : "VARCHAR";
            break;
          default:
            throw new Exception("Unsuported property type.");
        }

      return columnType;
    }

    #endregion GetColumnTypeScript
    #region GetColumnAlterScript

    /// <summary>
    /// Unlike the create script, this emits no default or identity. Columns flagged IsComputed but
    /// not IsAppComputed are written as "name AS expression" with the raw Computed text.
    /// </summary>
    public virtual string GetColumnAlterScript(ColumnReference columnReference, ColumnAttributeDictionary keyColumns = null, string name = null, ColumnAttribute foreingKeyColumn = null)
    {
      if (name == null) name = Name;
      if (keyColumns == null) keyColumns = new ColumnAttributeDictionary();
      ColumnAttribute column = foreingKeyColumn ?? this;
      bool isNullable = IsNullable;
      if (columnReference != null)
      {
        isNullable = columnReference.IsNullable;
      }
      string script = "";
      if (!keyColumns.ContainsKey(name))
      {
        if(IsComputed && !IsAppComputed)
          script = string.Format("{0} AS {1},\n", this.Mapping.Configuration.Dialect.GetColumnQuoted(name), Computed);
        else
        {
          script = string.Format("{0} {1}{2},\n", this.Mapping.Configuration.Dialect.GetColumnQuoted(name), GetColumnTypeScript(), column.GetNullScript(isNullable));
        }
        keyColumns.AddUnique(name, this);
      }
      return script;
    }

    /// <summary>
    /// Returns a one-element list. Object initializers run in order, so GetColumnOnlyType can raise
    /// a decimal Scale to 2 before ScaleForKey reads it for FieldDecimal. FieldName falls back to
    /// Name when columnName is null.
    /// </summary>
    public virtual List<FieldMetadata> GetFieldMetadatList(string tableName, string columnName, bool isNullable, object defaultValue)
    {
      try
      {
        var fieldMetadatList = new List<FieldMetadata>();

        FieldMetadata fieldMetadata = new FieldMetadata()
        {
          Column = this,
          TableName = tableName,
          FieldName = columnName ?? this.Name,
          FieldType = this.GetColumnOnlyType(),
          FieldLength = this.SizeForKey,
          FieldDecimal = this.ScaleForKey,
          FieldIsIdentity = this.Identity || this.IncrementalKey?.GenerationMethod == IdGenerationMethodEnum.Identity,
          FieldIsNullable = isNullable,
          FieldIsComputed = IsDbComputed(),
          FieldDefaultValue = defaultValue
        };

        // Called only after every field is set, since it works on the filled metadata.
        fieldMetadata.FillFieldChave();
        fieldMetadatList.Add(fieldMetadata);
        return fieldMetadatList;
      }
      catch
      {
        throw;
      }
    }

    #endregion GetColumnAlterScript
    #region IsDbComputed

    /// <summary>
    /// True only for a non-empty Computed expression; the IsComputed flag plays no part here.
    /// </summary>
    public bool IsDbComputed()
    {
      if(!StringUtils.IsEmpty(this.Computed))
      {
        return true;
      }
      return false;
    }
    #endregion IsDbComputed
    #endregion Methods
  }
}
