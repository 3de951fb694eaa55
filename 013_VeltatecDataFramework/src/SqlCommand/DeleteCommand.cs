/*
 * Builds and runs a SQL DELETE for one managed entity. The static Delete factory fills in the
 * statement text and, by default, a conjunction of equality restrictions on the entity's key
 * fields; Where replaces that criteria, and the typed WhereAnd and WhereOr overloads let calls
 * chain. ToSqlString joins the DELETE clause, the WHERE keyword and the rendered criteria. Execute
 * sends that text, may re-verify the table, and turns reference-constraint errors into
 * ForeignKeyViolationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;

namespace Veltatec.Data.Framework.SqlCommand
{
	public class DeleteCommand : FilterableCommand
	{
		/// <summary>
		/// Holds the text pieces that ToSqlString joins in order: the DELETE keyword and the table
		/// name.
		/// </summary>
		private List<string> DeleteClause { get; set; }

		public DeleteCommand(IEntityManager entityManager, IManagedEntity entityInstance)
			: base(entityManager, entityInstance, true)
		{
			this.DeleteClause = new List<string>();
		}

		public static DeleteCommand Delete(IEntityManager entityManager, IManagedEntity entityInstance)
		{
			try
			{
				DeleteCommand deleteCommand = new DeleteCommand(entityManager, entityInstance);
				IMapping mapping = entityManager.Configuration.Mappings[entityInstance.GetType()];
				//Se a tabela alvo de esta classe for uma View, e não tiver acesso de escrita, dispara exception
				if (mapping.Table.IsView && !mapping.Table.AllowWrite)
					throw ExceptionHelper.ThrowException("The entity '{0}' is for Query only.", entityInstance.GetType().FullName);
				// No alias follows the table name here; ResolveCriteriaAliases likewise resolves
				// children with a null alias.
				deleteCommand.DeleteClause.Add("DELETE FROM");
				deleteCommand.DeleteClause.Add(string.Format(" {0}", mapping.Table.Name));
				deleteCommand.WhereClause.Add(" WHERE ");


				// Each key field becomes an equality restriction on the entity's table, and the
				// restrictions are ANDed together; for key Id with value 5 on table Customer the
				// statement reads DELETE FROM Customer WHERE, followed by the criteria's rendering
				// of Id = 5.
				FieldValueDictionary keyFields = deleteCommand.GetKeyFields(entityInstance, false);
				foreach (var item in keyFields)
				{
					// The conjunction is created lazily, on the first key field.
					if (deleteCommand.WhereCriteria.Conjunction == null) deleteCommand.WhereCriteria.Conjunction = new Conjunction();
					SimpleExpression expression = Restrictions.Eq(entityInstance.TableAttribute.Name, item.Value.Name, item.Value.FieldValue);
					expression.EntityManager = entityManager;
					deleteCommand.WhereCriteria.Conjunction.Add(expression);
				}
				return deleteCommand;
			}
			catch
			{
				throw;
			}
		}

		public override void InitFields(IMapping mapping, bool generatePk)
		{
            try
            {
            }
            catch
            {
                throw;
            }
		}

		/// <summary>
		/// Discards whatever criteria Delete built from the key fields, and a null argument leaves
		/// an empty criteria. The WHERE list is cleared and refilled so the keyword appears once
		/// however often this is called.
		/// </summary>
		public DeleteCommand Where(DetachedCriteria criteria)
		{
			try
			{
                if (criteria != null)
                {
                    criteria.SetEntityManager(this.EntityManager);
                    this.WhereCriteria = ResolveCriteriaAliases(criteria);
                }
                else
                {
                    this.WhereCriteria = new DetachedCriteria();
                }
                this.WhereClause.Clear();
				this.WhereClause.Add(" WHERE ");  
				return this;
			}
			catch
			{
				throw;
			}
		}

        /// <summary>
        /// Gives every direct child of the conjunction and of the disjunction this command's entity
        /// manager before resolving it; the string cast selects the overload that takes an alias.
        /// </summary>
        public override DetachedCriteria ResolveCriteriaAliases(DetachedCriteria criteria)
        {
            if (criteria.Conjunction != null)
            {
                foreach (var child in criteria.Conjunction.Criteria)
                {
                    child.EntityManager = EntityManager;
                    child.ResolveCriteriaAliases((string)null);
                }
            }

            if (criteria.Disjunction != null)
            {
                foreach (var child in criteria.Disjunction.Criteria)
                {
                    child.EntityManager = EntityManager;
                    child.ResolveCriteriaAliases((string)null);                    
                }
            }

            return criteria;
        }

		/// <summary>
		/// Hides the base method only to return DeleteCommand for chaining; the cast through object
		/// succeeds only when the base returns this same instance.
		/// </summary>
		public new DeleteCommand WhereAnd(params Expression<Func<bool>>[] expressions)
		{
			return (DeleteCommand)(object)base.WhereAnd(expressions);
		}


		public new DeleteCommand WhereOr(params Expression<Func<bool>>[] expressions)
		{
			return (DeleteCommand)(object)base.WhereOr(expressions);
		}

		public new DeleteCommand WhereOr(params AbstractExpression[] expressions)
		{
			return (DeleteCommand)(object)base.WhereOr(expressions);
		}

		public new DeleteCommand WhereAnd(params AbstractExpression[] expressions)
		{
			return (DeleteCommand)(object)base.WhereAnd(expressions);
		}

		/// <summary>
		/// Field handling is passed to the attribute's DeleteAddField, which receives this command
		/// and the target collection.
		/// </summary>
		protected override void HandleField(ColumnAttribute attribute, IManagedEntity entityInstance, bool generatePk)
		{
			attribute.DeleteAddField(this, this.FieldValueCollection, entityInstance);
		}

		protected override void HandlePrimaryKeyField(FieldValueDictionary fieldsValuesClause, IncrementalKeyAttribute attribute, IManagedEntity entityInstance, bool generatePk)
		{
			attribute.DeleteAddField(this, fieldsValuesClause, entityInstance);
		}

		protected override void HandleSecondaryKeyField(FieldValueDictionary fieldsValuesClause, CompositeKeyPartAttribute attribute, IManagedEntity entityInstance, bool generatePk)
		{
			attribute.DeleteAddField(this, fieldsValuesClause, entityInstance);
		}

		/// <summary>
		/// Returns the result of DataModule.ExecuteStatement. When IsApplyMd5 is set and the
		/// mapping has a column named Identity, the table is verified again after the delete.
		/// </summary>
		public int Execute()
		{
            try
            {
                var mapping = EntityManager.Configuration.Mappings[Type];
                
                var lines = DataModule.ExecuteStatement(EntityManager, ToSqlString());
                
                if (EntityManager.Configuration.IsApplyMd5 && mapping.ColumnNameToColumn.ContainsKey("Identity"))
                {
                    EntityManager.ExecuteTableVerify(EntityInstance, true);
                }
                return lines;
            }
            catch (Exception ex)
            {
                // A driver message containing " REFERENCE " is treated as a foreign key violation
                // and wrapped with the table's description and name; any other error is rethrown
                // unchanged.
                if (ex.Message.Contains(" REFERENCE "))
                {
                    throw new ForeignKeyViolationException(EntityInstance, ex, string.Format("A referência deste registro está sendo utilizada em outra tabela. Tabela: {0}({1})", EntityInstance.TableAttribute.Description, EntityInstance.TableAttribute.Name));
                }

                throw;
            }
		} /* End method */

        

		/// <summary>
		/// A DELETE has no field list, so this contributes no text.
		/// </summary>
		public override string GetFieldsValues()
		{
			return "";
		}

		public override string ToSqlString()
		{
            try
            {
                // Order matters: DELETE FROM and the table, then the WHERE keyword, then the
                // criteria SQL.
                return this.ClauseListToString(DeleteClause) + ClauseListToString(WhereClause) + WhereCriteria.ToSqlString();
            }
            catch
            {
                throw;
            }
		}

	} /* End class DeleteCommand */
}
