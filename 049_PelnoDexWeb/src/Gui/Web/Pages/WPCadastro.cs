/*
 * Abstract page base that fills a SearchConfig from an entity instance. It sets the title from the
 * entity's table description, the operation URL, the entity itself, and an auto-expand column
 * taken from a property expression.
 */
using Veltatec.Data.Framework.Util;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Gui.Web.Pages
{
	using System;
    using System.Linq.Expressions;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Web.UI.Entity.Controls.Grids;

    public abstract class WPCadastro : WPGenerica
    {
        protected void SetConfigureProperties(SearchConfig configure, PelnoDexEntity entityInstance, string cadOperacaoUrl, Expression<Func<object>> expression)
        {
            // entityInstance and its TableAttribute must both be non-null, or this line throws
            // NullReferenceException.
            configure.Title = entityInstance.TableAttribute.Description;
            configure.UrlCadastroOperacao = cadOperacaoUrl;
            configure.EntityInstance = entityInstance;
            configure.AutoExpandColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        /// <summary>
        /// Overload for grids without an auto-expand column expression; it forwards null as the
        /// expression.
        /// </summary>
        protected void SetConfigureProperties(SearchConfig configure, PelnoDexEntity entityInstance, string cadOperacaoUrl)
        {
            SetConfigureProperties(configure, entityInstance, cadOperacaoUrl, null);
        }
    }
}
