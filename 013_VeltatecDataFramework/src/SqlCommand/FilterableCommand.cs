/*
 * Adds WHERE conditions to field-based commands. Conditions arrive as lambda expressions, which
 * ExpressionProcessor turns into AbstractExpression criteria, as ready-made criteria, or as a
 * whole DetachedCriteria. Each criterion receives the command's EntityManager and is added to the
 * AND group (Conjunction) or OR group (Disjunction) of WhereCriteria. Every Where method also
 * resets WhereClause to the single " WHERE " keyword.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.SqlCommand
{
	public abstract class FilterableCommand : FieldBasedCommand
	{
        /// <summary>
        /// Maps access paths to table aliases and is used by ResolveCriteriaAliases. The
        /// constructor does not create it, so it stays null until assigned.
        /// </summary>
        public FromDictionary TableAliases { get; set; }

        /// <summary>
        /// Cleared and refilled by every Where method, so it holds one " WHERE " entry no matter
        /// how many conditions were added.
        /// </summary>
        protected List<string> WhereClause { get; set; }

        public DetachedCriteria WhereCriteria { get; set; }

        /// <summary>
        /// Starts with an empty WHERE list and a new DetachedCriteria, so conditions accumulate
        /// from the first Where call on.
        /// </summary>
        protected FilterableCommand(IEntityManager entityManager, IManagedEntity entityInstance, bool isParameterized = true) : base(entityManager, entityInstance, isParameterized)
        {
            WhereClause = new List<string>();
            WhereCriteria = new DetachedCriteria();
        }

        /// <summary>
        /// Repeated calls append to the same Conjunction group, so conditions accumulate rather
        /// than replace one another. A null or empty argument throws the exception built by
        /// ExceptionHelper.
        /// </summary>
        protected virtual FilterableCommand WhereAnd(params Expression<Func<bool>>[] expressions)
        {
            try
            {
                if (expressions == null || expressions.Length == 0)
                    throw ExceptionHelper.ThrowException("The argument given is null or empty.");

                foreach (Expression<Func<bool>> expression in expressions)
                {
                    // Each lambda, such as () => x.Id == 5, is converted into a criterion, which
                    // gets the EntityManager before it is stored.
                    AbstractExpression criteria = ExpressionProcessor.ProcessExpression(expression);
                    criteria.EntityManager = EntityManager;
                    WhereCriteria.Conjunction.Add(criteria);
                }

                WhereClause.Clear();
                WhereClause.Add(" WHERE ");

                return this;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Works like the expression form of WhereAnd, but appends to the Disjunction group.
        /// </summary>
        protected virtual FilterableCommand WhereOr(params Expression<Func<bool>>[] expressions)
        {
            try
            {
                if (expressions == null || expressions.Length == 0)
                    throw ExceptionHelper.ThrowException("The argument given is null or empty.");

                foreach (Expression<Func<bool>> expression in expressions)
                {
                    AbstractExpression criteria = ExpressionProcessor.ProcessExpression(expression);
                    criteria.EntityManager = EntityManager;
                    WhereCriteria.Disjunction.Add(criteria);
                }

                WhereClause.Clear();
                WhereClause.Add(" WHERE ");

                return this;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Criteria already built are added as given, except that their EntityManager is
        /// overwritten with this command's.
        /// </summary>
        protected virtual FilterableCommand WhereAnd(params AbstractExpression[] abstractExpressions)
        {
            try
            {
                if (abstractExpressions == null || abstractExpressions.Length == 0)
                    throw ExceptionHelper.ThrowException("The argument given is null or empty.");

                foreach (AbstractExpression expression in abstractExpressions)
                {
                    expression.EntityManager = EntityManager;
                    WhereCriteria.Conjunction.Add(expression);
                }

                WhereClause.Clear();
                WhereClause.Add(" WHERE ");

                return this;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Appends prebuilt criteria to the Disjunction group, after overwriting their
        /// EntityManager.
        /// </summary>
        protected virtual FilterableCommand WhereOr(params AbstractExpression[] criterias)
        {
            try
            {
                if (criterias == null || criterias.Length == 0)
                    throw ExceptionHelper.ThrowException("The argument given is null or empty.");

                foreach (AbstractExpression expression in criterias)
                {
                    expression.EntityManager = EntityManager;
                    WhereCriteria.Disjunction.Add(expression);
                }

                WhereClause.Clear();
                WhereClause.Add(" WHERE ");

                return this;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Receive a DetachedCriteria object as where condition, replacing the existing where criteria when it is not null.
        /// </summary>
        /// <param name="criteria">DetachedCriteria object as where condition</param>
        /// <returns>Chaining object (FilterableCommand)</returns>
        public virtual FilterableCommand Where(DetachedCriteria criteria)
        {
            try
            {
                // A non-null criteria replaces WhereCriteria entirely, discarding conditions added
                // by WhereAnd or WhereOr. A null one keeps the current criteria but still resets
                // WhereClause.
                if (criteria != null)
                    WhereCriteria = ResolveCriteriaAliases(criteria);

                WhereClause.Clear();
                WhereClause.Add(" WHERE ");

                return this;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Walks the Conjunction and Disjunction criteria lists, setting each expression's
        /// EntityManager and translating its alias. The same object is changed in place and
        /// returned.
        /// </summary>
        public virtual DetachedCriteria ResolveCriteriaAliases(DetachedCriteria criteria)
        {
            if (criteria.Conjunction != null)
            {
                foreach (AbstractExpression expression in criteria.Conjunction.Criteria)
                {
                    expression.EntityManager = EntityManager;
                    ResolveCriteriaAliases(expression);
                }
            }

            if (criteria.Disjunction != null)
            {
                foreach (AbstractExpression expression in criteria.Disjunction.Criteria)
                {
                    expression.EntityManager = EntityManager;
                    ResolveCriteriaAliases(expression);
                }
            }

            return criteria;
        }

        public virtual void ResolveCriteriaAliases(AbstractExpression expression)
        {
            // A non-empty Alias is treated as an access-path key and replaced by the table alias
            // TableAliases holds for that path. A path missing from AccessPathKeyToAlias makes the
            // dictionary lookup throw.
            if (!string.IsNullOrEmpty(expression.Alias))
            {
                expression.Alias = TableAliases.AccessPathKeyToAlias[expression.Alias];
            }
        }


    }
}
