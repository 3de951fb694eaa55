/*
 * Marks a property as one part of a multi-column key. FillAttribute finds the column already
 * mapped for the property and marks it as primary key and not nullable. MapAttribute then files
 * this part in the mapping's SecondaryKeyColumns under the column's name. Every other method
 * forwards to that column, so all of them dereference Column and need FillAttribute to have run
 * first.
 */
using System.Collections.Generic;
using System.Reflection;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.SqlCommand;
namespace Veltatec.Data.Framework.Attributes
{
[System.AttributeUsage (System.AttributeTargets.Property, AllowMultiple = false)]
    public class CompositeKeyPartAttribute : BaseAttribute
    {
        public ColumnAttribute Column { get; set; }

        /// <summary>
        /// Base filling runs first. The column is looked up by property name, so a column attribute
        /// must already be in the mapping under that name when this runs.
        /// </summary>
        public override void FillAttribute (IMapping mapping, PropertyInfo property)
        {
            base.FillAttribute (mapping, property);

            // With no such column, the exception built from MESSAGE_MAPPING_NO_COLUMN_ATTRIBUTE is
            // thrown, naming the property and its declaring type.
            if (!mapping.PropertyNameToColumn.ContainsKey(property.Name))
                throw ExceptionHelper.ThrowException(ExceptionHelper.MESSAGE_MAPPING_NO_COLUMN_ATTRIBUTE, property.Name, property.DeclaringType.Name); 

            Column = mapping.PropertyNameToColumn[property.Name];
            // A key part is set to primary key and not nullable here, whatever the column
            // attribute declared before.
            Column.IsPrimaryKey = true;
            Column.IsNullable = false;
        }

        public override void MapAttribute (IMapping mapping, PropertyInfo property)
        {
            try
            {
                base.MapAttribute(mapping, property);
                // The key here is the column name, not the property name. Column.Name needs
                // Column, which only FillAttribute assigns.
                mapping.SecondaryKeyColumns.Add(Column.Name, this);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This method and the four below pass their arguments straight to the column's method of
        /// the same name, so a key part behaves like its column when reading, inserting, updating
        /// and deleting.
        /// </summary>
        public void GetMappedProperty (MappedPropertyDictionary mappedProperties, IManagedEntity entityInstance, string prefixNames)
        {
            try
            {
                Column.GetMappedProperty(mappedProperties, entityInstance, prefixNames);
            }
            catch
            {
                throw;
            }
        }

        public void GetForeignSecondaryKey(Dictionary<string, string> foreignKeys)
        {
            try
            {
                Column.GetForeignSecondaryKey(foreignKeys);
            }
            catch
            {
                throw;
            }
        }

        public void GetFieldAndValue (FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
        {
            try
            {
                Column.GetFieldAndValue(fieldsValuesClause, entityInstance);
            }
            catch
            {
                throw;
            }
        }
        
        public void InsertAddField (InsertCommand insertCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance, bool generatePk)
        {
            try
            {
                Column.InsertAddField(insertCommand, fieldsValuesClause, entityInstance);
            }
            catch
            {
                throw;
            }
        }

        public virtual void UpdateAddField (UpdateCommand updateCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
        {
            try
            {
                Column.UpdateAddField(updateCommand, fieldsValuesClause, entityInstance);
            }
            catch
            {
                throw;
            }
        }
        
        public virtual void DeleteAddField (DeleteCommand deleteCommand, FieldValueDictionary fieldsValuesClause, IManagedEntity entityInstance)
        {
            try
            {
                Column.DeleteAddField(deleteCommand, fieldsValuesClause, entityInstance);
            }
            catch
            {
                throw;
            }
        }

        public void QueryAddField (QueryCommand command, IManagedEntity entityInstance, FieldDictionary fieldsCollection)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }   
    }
}
