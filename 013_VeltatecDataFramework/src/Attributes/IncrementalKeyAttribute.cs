/*
 * Marks a property as the entity's generated primary key. FillAttribute finds the property's
 * mapped column, flags it as primary, incremental and not nullable, and links the column back to
 * this attribute. MapAttribute then sets this attribute as the mapping's PrimaryKeyColumn. On
 * insert, when the caller asks for key generation and the entity's FirstKey is null, the key value
 * comes from GenerationMethod. Otherwise, and for updates, deletes and value reads, the work goes
 * to the column.
 */
using System;
using System.Reflection;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Util;
namespace Veltatec.Data.Framework.Attributes
{
	

	/// <summary>
	/// Tag specifying that this property is the entity's incremental primary key
	/// </summary>
	[System.AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class IncrementalKeyAttribute : BaseAttribute
	{
		/// <summary>
		/// If never set, this is Max, the enum's first member and value 0.
		/// </summary>
		public virtual IdGenerationMethodEnum GenerationMethod { get; set; }
		public ColumnAttribute Column { get; set; }

		public override void FillAttribute(IMapping mapping, PropertyInfo property)
		{
			base.FillAttribute(mapping, property);

			if (!mapping.PropertyNameToColumn.ContainsKey(property.Name))
                throw ExceptionHelper.ThrowException(ExceptionHelper.MESSAGE_MAPPING_NO_COLUMN_ATTRIBUTE, property.Name, property.DeclaringType.Name); 

			// As with any key attribute, the column must already be mapped under the property's
			// name, or the mapping exception above is thrown.
			Column = mapping.PropertyNameToColumn[property.Name];
			Column.IsPrimaryKey = true;
			Column.IsIncrementalKey = true;
			Column.IsNullable = false;
			// The back-link makes the generation settings reachable from the column itself.
			Column.IncrementalKey = this;
		}

		/// <summary>
		/// Adds the mapping column to mapping
		/// </summary>
		/// <param name="mapping">Entity Mapping where the properties are going to be added</param>
		public override void MapAttribute (IMapping mapping, PropertyInfo property)
		{
			try
			{
				base.MapAttribute(mapping, property);
				// The mapping holds a single PrimaryKeyColumn, so each later call replaces the
				// value set by an earlier one.
				mapping.PrimaryKeyColumn = this;
			}
			catch
			{
				throw;
			}
		}

		public void GetMappedProperty (MappedPropertyDictionary mappedProperties, IManagedEntity entityInstance, string prefixNames)
		{
			try
			{
				this.Column.GetMappedProperty (mappedProperties, entityInstance, prefixNames);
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
				this.Column.GetFieldAndValue(fieldsValuesClause, entityInstance);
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
				// Generation happens only when both conditions hold. For example, generatePk true
				// with FirstKey null and method Max adds a subselect. generatePk false, or a
				// FirstKey that already has a value, goes through the column's normal insert path
				// instead.
				if (generatePk && entityInstance.FirstKey == null)
				{
					switch (this.GenerationMethod)
					{
						case IdGenerationMethodEnum.Max:
							// The field is keyed by column name through AddUnique. Its value is
							// the subselect from GetMaxIdCommandSubSelect, built with the
							// command's entity manager and the entity.
							fieldsValuesClause.AddUnique(this.Column.Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this.Column))
							{
								FieldValue = IdGenerationMethod.GetMaxIdCommandSubSelect(insertCommand.EntityManager, entityInstance),
								Property = this.Column.Property,
								Column = this.Column,
							});
							break;

						// Identity adds no key field at this point.
						case IdGenerationMethodEnum.Identity:
							break;

						// Every method other than Max and Identity also gets the Max subselect,
						// built the same way.
						default:
							fieldsValuesClause.AddUnique(this.Column.Name, new FieldValueItem(ManagedEntityUtils.GetDirectAccessPath(entityInstance, this.Column))
							{
								FieldValue = IdGenerationMethod.GetMaxIdCommandSubSelect(insertCommand.EntityManager, entityInstance),
								Property = this.Column.Property,
								Column = this.Column,
							});
							break;

					}
				}
				else
				{
					this.Column.InsertAddField(insertCommand, fieldsValuesClause, entityInstance);
				}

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
				this.Column.UpdateAddField(updateCommand, fieldsValuesClause, entityInstance);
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
				this.Column.DeleteAddField(deleteCommand, fieldsValuesClause, entityInstance);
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
