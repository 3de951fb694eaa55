/*
 * Reads a user's saved filter settings for one page. The overload without an entity manager opens
 * one for PelnoDexEntity, delegates to the other overload, and disposes the manager when the
 * lookup returns. Callers that already hold a manager can pass it in directly and so reuse its
 * session.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Data;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Business.Sistema
{
    public static class UsuarioFiltroConfigBusiness
    {
        public static UsuarioFiltroConfigVO GetFilterConfig(UsuarioVO usuario, int pageId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return UsuarioFiltroConfigBusiness.GetFilterConfig(em, usuario, pageId);
            }
        }

        public static UsuarioFiltroConfigVO GetFilterConfig(IEntityManager em, UsuarioVO usuario, int pageId)
        {
            var usuarioFilterConfig = new UsuarioFiltroConfigVO();
            // Selects only FilterConfig and FilterDefaultConfig from the row matching this user
            // and page. pageId is cast to double for the comparison with Page.Id. Callers should
            // expect null when no row matches, as the favorites lookups do.
            usuarioFilterConfig = EntityUtils.GetEntityByCriteria(em, usuarioFilterConfig,
                ExpressionList.New(() => usuarioFilterConfig.FilterConfig, () => usuarioFilterConfig.FilterDefaultConfig),
                DetachedCriteria.New(() => usuarioFilterConfig.Usuario.Id == usuario.Id, () => usuarioFilterConfig.Page.Id == (double)pageId));

            return usuarioFilterConfig;
        }
    }
}
