/*
 * Reads a user's saved grid layout for one page. The overload without an entity manager opens one
 * for PelnoDexEntity and disposes it after delegating. The other overload runs the lookup on a
 * manager supplied by the caller.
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
    public static class UsuarioGridConfigBusiness
    {
        public static UsuarioGridConfigVO GetGridConfig(UsuarioVO usuario, int pageId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return UsuarioGridConfigBusiness.GetGridConfig(em, usuario, pageId);
            }
        }

        public static UsuarioGridConfigVO GetGridConfig(IEntityManager em, UsuarioVO usuario, int pageId)
        {
            var usuarioFilterConfig = new UsuarioGridConfigVO();
            // Selects Page.Id, GridConfig, GridConfigMetaData and SortAccessPath from the row for
            // this user and page. pageId is compared as a double. If no row exists, callers should
            // be ready for a null result.
            usuarioFilterConfig = EntityUtils.GetEntityByCriteria(em, usuarioFilterConfig,
                ExpressionList.New(() => usuarioFilterConfig.Page.Id, () => usuarioFilterConfig.GridConfig, () => usuarioFilterConfig.GridConfigMetaData, () => usuarioFilterConfig.SortAccessPath),
                DetachedCriteria.New(() => usuarioFilterConfig.Usuario.Id == usuario.Id, () => usuarioFilterConfig.Page.Id == (double)pageId));

            return usuarioFilterConfig;
        }
    }
}
