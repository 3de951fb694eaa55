/*
 * Exposes user options for stock, pricing, supplier invoices and NF-e as booleans. Each method
 * reads one fixed key through PreferenciaUsuarioBusiness.GetParametroConfig for the company and
 * user, then converts the stored value with ConvertibleUtils.ToBoolean. The first settings come in
 * pairs: an overload without an entity manager opens a PelnoDex one in a using block, delegates to
 * the overload that takes an IEntityManager, and disposes the manager afterwards. The settings
 * after those pairs exist only in the form without a manager. No state is kept between calls.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using EU = Veltatec.Base.Utils.ConvertibleUtils;

namespace PelnoDex.Business.Preferencias.Usuario.Cadastro
{
    /// <summary>
    /// Every member is static and reads preferences on demand. Callers that need several flags get
    /// one lookup per flag.
    /// </summary>
    public static class PreferenciaUsuarioEstoqueBusiness
    {

        #region GetPreferencias

        /// <summary>
        /// Each call opens and disposes its own entity manager. A caller checking several settings
        /// in one operation can pass a shared manager to the IEntityManager overload instead of
        /// opening one per setting.
        /// </summary>
        public static bool IsPrecoCompraConsultaProduto(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsPrecoCompraConsultaProduto(em, empresa, usuario);
            }
        }

        /// <summary>
        /// The key is the method name without the Is prefix. Every key in this class follows that
        /// pattern, which helps when matching a method to its stored preference.
        /// </summary>
        public static bool IsPrecoCompraConsultaProduto(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "PrecoCompraConsultaProduto";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        /// <summary>
        /// This method has no Is prefix, but like the others it returns the converted flag, and its
        /// key is exactly the method name.
        /// </summary>
        public static bool RealizaConferenciaCega(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return RealizaConferenciaCega(em, empresa, usuario);
            }
        }

        /// <summary>
        /// This is a separate key from RealizaConferenciaCegaPorQuantidade. The two flags are read
        /// independently, so the code does not make one imply the other.
        /// </summary>
        public static bool RealizaConferenciaCega(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "RealizaConferenciaCega";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool RealizaConferenciaCegaPorQuantidade(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return RealizaConferenciaCegaPorQuantidade(em, empresa, usuario);
            }
        }

        /// <summary>
        /// The IEntityManager form lets this check run inside the same session as the other checks
        /// a caller performs.
        /// </summary>
        public static bool RealizaConferenciaCegaPorQuantidade(IEntityManager em, EmpresaVO empresa,
            UsuarioVO usuario)
        {
            const string key = "RealizaConferenciaCegaPorQuantidade";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsDuplicarFichaTecnica(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsDuplicarFichaTecnica(em, empresa, usuario);
            }
        }

        /// <summary>
        /// Reads DuplicarFichaTecnica in the caller's session and returns the converted flag.
        /// </summary>
        public static bool IsDuplicarFichaTecnica(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "DuplicarFichaTecnica";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsAjustarEstoque(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsAjustarEstoque(em, empresa, usuario);
            }
        }

        /// <summary>
        /// Reads AjustarEstoque with the caller's manager. The overload above differs only in that
        /// it opens and disposes a manager of its own.
        /// </summary>
        public static bool IsAjustarEstoque(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "AjustarEstoque";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsFormarPreco(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsFormarPreco(em, empresa, usuario);
            }
        }

        /// <summary>
        /// FormarPreco is its own key. The more specific supplier-invoice pricing options below are
        /// read separately and are not combined with it here.
        /// </summary>
        public static bool IsFormarPreco(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "FormarPreco";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsSupervisorBalanco(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsSupervisorBalanco(em, empresa, usuario);
            }
        }

        /// <summary>
        /// Reads SupervisorBalanco and returns the converted flag, with no other check against the
        /// user.
        /// </summary>
        public static bool IsSupervisorBalanco(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "SupervisorBalanco";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsFormarPrecoNotaFiscalFornecedorContinuamente(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsFormarPrecoNotaFiscalFornecedorContinuamente(em, empresa, usuario);
            }
        }

        /// <summary>
        /// This is one of three supplier-invoice options, each stored under its own full-length
        /// key. A mistyped key string here would read a different preference without any
        /// compile-time error.
        /// </summary>
        public static bool IsFormarPrecoNotaFiscalFornecedorContinuamente(IEntityManager em, EmpresaVO empresa,
            UsuarioVO usuario)
        {
            const string key = "FormarPrecoNotaFiscalFornecedorContinuamente";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(EmpresaVO empresa,
            UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(em, empresa, usuario);
            }
        }

        /// <summary>
        /// Reads the option about using the taxable unit when pricing from a supplier invoice,
        /// through the caller's manager.
        /// </summary>
        public static bool IsFormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel(IEntityManager em,
            EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "FormarPrecoNotaFiscalFornecedorUsarUnidadeTributavel";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        public static bool IsFaturarTodosPrecosCompraNotaFiscalFornecedor(EmpresaVO empresa, UsuarioVO usuario)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return IsFaturarTodosPrecosCompraNotaFiscalFornecedor(em, empresa, usuario);
            }
        }

        /// <summary>
        /// This is the last paired setting. A new setting that must run in a caller's session
        /// should follow this pair's shape: a wrapper that opens a manager, plus an IEntityManager
        /// overload.
        /// </summary>
        public static bool IsFaturarTodosPrecosCompraNotaFiscalFornecedor(IEntityManager em, EmpresaVO empresa,
            UsuarioVO usuario)
        {
            const string key = "FaturarTodosPrecosCompraNotaFiscalFornecedor";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key, em);
            return EU.ToBoolean(parametro);
        }

        /// <summary>
        /// From here to the end of the class, each method has only this form. None of them accepts
        /// a caller's IEntityManager, and each calls the three-argument GetParametroConfig.
        /// </summary>
        public static bool IsCancelarNfe(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "CancelarNfe";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        public static bool IsCartaCorrecaoNfe(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "CartaCorrecaoNfe";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        /// <summary>
        /// The NF-e options (cancel, correction letter, return, referenced note, voiding a number
        /// or a range) are each a separate key. Granting one says nothing about the others.
        /// </summary>
        public static bool IsDevolucaoNfe(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "DevolucaoNfe";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        public static bool IsGerarNfeReferenciada(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "GerarNfeReferenciada";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        public static bool IsInutilizarNfe(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "InutilizarNfe";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        /// <summary>
        /// InutilizarFaixaNfe is checked apart from InutilizarNfe, so the code does not tie
        /// permission for a range to permission for a single number.
        /// </summary>
        public static bool IsInutilizarFaixaNfe(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "InutilizarFaixaNfe";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        public static bool IsDetalharHistoricoFormacaoPreco(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "DetalharHistoricoFormacaoPreco";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        public static bool IsGerarLogProdutoEmFalta(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "GerarLogProdutoEmFalta";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        /// <summary>
        /// The key keeps the uppercase NF and must match the stored preference exactly as written.
        /// </summary>
        public static bool IsFormacaoPrecoNFFornecedorTabulacaoCustoFuncional(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "FormacaoPrecoNFFornecedorTabulacaoCustoFuncional";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        /// <summary>
        /// This is the last setting in the class. It reads UtilizarEtiquetaInstantanea the same way
        /// as the methods above.
        /// </summary>
        public static bool IsUtilizarEtiquetaInstantanea(EmpresaVO empresa, UsuarioVO usuario)
        {
            const string key = "UtilizarEtiquetaInstantanea";
            var parametro = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, key);
            return EU.ToBoolean(parametro);
        }

        #endregion
    }
}
