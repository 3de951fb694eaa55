/*
 * Turns per-user settings for the comanda area into typed values for a given company and user.
 * Each method reads one fixed key through PreferenciaUsuarioBusiness.GetParametroConfig. Most
 * convert the stored value to a bool with ConvertibleUtils.ToBoolean, while the printer methods
 * use it as the key of an ImpressoraComandaVO to load. Methods that take an IEntityManager pass it
 * on so the lookup runs in the caller's session. The printer overload without one opens a PelnoDex
 * entity manager and disposes it when the inner call returns.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Utils;
using EU = Veltatec.Base.Utils.ConvertibleUtils;

namespace PelnoDex.Business.Preferencias.Usuario.Cadastro
{
    public static class PreferenciaUsuarioComandaBusiness
    {
        /// <summary>
        /// Convenience overload. The entity manager it creates lives only for this call, so the
        /// returned entity is handed back after that manager has been disposed.
        /// </summary>
        public static ImpressoraComandaVO GetImpressoraPadraoComanda(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetImpressoraPadraoComanda(em,empresa, usuario);
            }
        }

        public static ImpressoraComandaVO GetImpressoraPadraoComanda(IEntityManager em, EmpresaVO empresa,
            UsuarioVO usuario)
        {
            // The value stored under this key is used as the printer's key, not as a flag.
            const string key = "ImpressoraPadraoComanda";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);

            var impressoraPadrao = new ImpressoraComandaVO();

            // The empty instance is both the root for the column lambdas and the template for the
            // key criteria, and it is then replaced by the query result. Only Id, Descricao and
            // Caminho are requested.
            impressoraPadrao = EntityUtils.GetEntityByCriteria<ImpressoraComandaVO>(em, impressoraPadrao, ExpressionList.New(
                () => impressoraPadrao.Id,
                () => impressoraPadrao.Descricao,
                () => impressoraPadrao.Caminho)
                , DetachedCriteria.NewFromKeys<ImpressoraComandaVO>(impressoraPadrao, parametro));

            return impressoraPadrao;
        }

        /// <summary>
        /// Unlike the other methods here, this one takes no entity manager and calls the
        /// three-argument GetParametroConfig.
        /// </summary>
        public static bool IsDuplicarProdutoAdicionalCategoria(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "DuplicarProdutoAdicionalCategoria";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        public static bool IsPermitidoIdentificarCliente(IEntityManager em,EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "IdentificarCliente";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key,em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsPermitidoAcessarMapaComanda(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            // The key read here is AcessarMapaMesa, so look for that name in the stored
            // preferences.
            const string key = "AcessarMapaMesa";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsPermitidoAcessarValidacaoIngressos(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "AcessarValidacaoIngresso";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsGourmetHabilitarVendaRapida(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "GourmetHabilitarVendaRapida";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }
    }
}
