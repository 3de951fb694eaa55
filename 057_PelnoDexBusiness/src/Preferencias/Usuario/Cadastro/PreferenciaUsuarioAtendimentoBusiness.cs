/*
 * Reads a user's sales-service, register, voucher and sale-permission preferences within a
 * company. Most methods pass a fixed key to PreferenciaUsuarioBusiness.GetParametroConfig and turn
 * the stored value into a bool with ConvertibleUtils.ToBoolean. That key string is the only link
 * between a method and its stored setting, so changing it silently reads a different setting.
 * GetAtendimentoVendedor and GetEtiquetaPadrao instead treat the stored value as entity keys and
 * load the referenced seller or label.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Etiqueta;

namespace PelnoDex.Business.Preferencias.Usuario.Cadastro
{
    public static class PreferenciaUsuarioAtendimentoBusiness
    {
        /// <summary>
        /// The stored AtendimentoVendedor value is used as the key of a VendedorVO. The new
        /// instance only names the entity type and is replaced by the result of GetEntityByKeys.
        /// </summary>
        public static VendedorVO GetAtendimentoVendedor(EmpresaVO empresa, UsuarioVO usuario)
        {
            var prefTipoEntradaNotaVO = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "AtendimentoVendedor");

            VendedorVO vo = new VendedorVO();
            vo = EntityUtils.GetEntityByKeys<VendedorVO>(vo, prefTipoEntradaNotaVO);
            return vo;
        }

        /// <summary>
        /// Unlike its siblings, this key is built with nameof, so it is the method name with its Is
        /// prefix, IsOperadorPDV. Renaming the method changes which setting is read.
        /// </summary>
        public static bool IsOperadorPDV(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = $"{nameof(IsOperadorPDV)}";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        /// <summary>
        /// CancelarPreVenda is a separate key from CancelarVenda below, so the two permissions are
        /// read independently.
        /// </summary>
        public static bool IsCancelarPreVenda(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "CancelarPreVenda";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsMostrarDescontoMaximoPermitidoProduto(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "MostrarDescontoMaximoPermitidoProduto";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsGerarNfeNfceVenda(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "GerarNfeNfceVenda";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        /// <summary>
        /// EstornarVenda, ReabrirVenda and CancelarVenda are three distinct settings read by the
        /// next three methods; granting one grants none of the others.
        /// </summary>
        public static bool IsEstornarVenda(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "EstornarVenda";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsReabrirVenda(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "ReabrirVenda";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsCancelarVenda(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "CancelarVenda";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsVisualizarAtendimentoDeQualquerVendedor(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "VisualizarAtendimentoDeQualquerVendedor";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsAbrirNovoAtendimentoSequencia(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "AbrirNovoAtendimentoSequencia";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsAbrirAtendimentoNaAbaItens(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "AbrirAtendimentoNaAbaItens";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        /// <summary>
        /// The three register settings (open at login, close when logging in on a different day,
        /// close at logout) are read separately, and nothing here combines them.
        /// </summary>
        public static bool IsAbrirRegistradoraAoLogar(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "AbrirRegistradoraAoLogar";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsEncerrarRegistradoraAoLogarDiaDiferente(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "EncerrarRegistradoraAoLogarDiaDiferente";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsEncerrarRegistradoraAoDeslogar(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "EncerrarRegistradoraAoDeslogar";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        
        /// <summary>
        /// LancarValeManual and ReimprimirVale are separate keys, so manual voucher entry and
        /// voucher reprinting are granted independently.
        /// </summary>
        public static bool IsLancarValeManual(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "LancarValeManual";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsReimprimirVale(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "ReimprimirVale";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        /// <summary>
        /// This key is separate from AbrirAtendimentoNaAbaItens, so both can be true at once; this
        /// class does not choose between them.
        /// </summary>
        public static bool IsAbrirAtendimentoNaAbaInicio(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "AbrirAtendimentoNaAbaInicio";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsDefinirDataEmissaoImportacaoFaturamento(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "DefinirDataEmissaoImportacaoFaturamento";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsAlterarTabelaPreco(EmpresaVO empresa, UsuarioVO usuario)
        {
            var settingID = "AlterarTabelaPreco";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }
        public static bool IsEditarCondicionais(EmpresaVO empresa, UsuarioVO usuario)
        {
            // The key is PermitirEditarCondicionais, not the method name, so search for the
            // Permitir form when locating the stored setting.
            var settingID = $"PermitirEditarCondicionais";
            var preferenceValue = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, settingID);

            return ConvertibleUtils.ToBoolean(preferenceValue);
        }

        public static EtiquetaVO GetEtiquetaPadrao(EmpresaVO empresa, UsuarioVO usuario)
        {
            // Opens its own entity manager for PelnoDexEntity with a null DbConnectionInfo. The
            // using block disposes it after the other overload returns, so the label is read
            // before disposal.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
            {
                return GetEtiquetaPadrao(entityManager, empresa, usuario);
            }
        }

        public static EtiquetaVO GetEtiquetaPadrao(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario)
        {
            // The same entity manager is passed both here and to the label query below, so both
            // reads go through one manager.
            var prefTipoEntradaNotaVO = PreferenciaUsuarioBusiness.GetParametroConfig(empresa, usuario, "EtiquetaPadrao", em);


            EtiquetaVO entityInstance = new EtiquetaVO();
            // Only Id, Descricao and Path are requested. DetachedCriteria.NewFromKeys builds the
            // filter from the stored EtiquetaPadrao value as the label's keys.
            entityInstance = EntityUtils.GetEntityByCriteria<EtiquetaVO>(em, entityInstance, ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao, () => entityInstance.Path)
                                                                              , DetachedCriteria.NewFromKeys(entityInstance, prefTipoEntradaNotaVO));
            return entityInstance;
        }
    }
}
