/*
 * Abstract base for SQL commands built from a managed entity: it checks the entity's type, keeps
 * the entity, its runtime type and the entity manager, and exposes the dialect's parameter prefix
 * and block delimiters to subclasses that render their text through ToSqlString.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Mapping;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.SqlCommand
{
	public abstract class BaseCommand
	{
        public IManagedEntity EntityInstance { get; set; }

        public IEntityManager EntityManager { get; set; }

        public Type Type { get; set; }

		/// <summary>
		/// Rejects an instance unless at least one of its interfaces passes
		/// DbTypeUtils.IsEntityClass; the exception comes from ExceptionHelper.
		/// </summary>
		protected BaseCommand(IEntityManager entityManager, IManagedEntity entityInstance)
		{
			if (entityInstance.GetType().GetInterfaces().Count(item => DbTypeUtils.IsEntityClass(item)) <= 0)
			{
				throw ExceptionHelper.ThrowException("The class '{0}' does not implement the interface IManagedEntity", entityInstance.GetType().FullName);
			}

			this.EntityInstance = entityInstance;
            this.EntityManager = entityManager;
			this.Type = entityInstance.GetType();
		}

		public abstract string ToSqlString();


        /// <summary>
        /// Read from the manager's configuration on every access, so EntityManager must be set
        /// first.
        /// </summary>
        public string ParameterPrefix { get { return EntityManager.Configuration.Dialect.ParameterPrefix; } }
        public string OpenBlock { get { return EntityManager.Configuration.Dialect.OpenBlock; } }

        public string CloseBlock { get { return EntityManager.Configuration.Dialect.CloseBlock; } }


        public override string ToString()
        {
            try
            {
                return ToSqlString();
            }
            catch
            {
                throw;
            }
        }

    } /* End class*/

}
