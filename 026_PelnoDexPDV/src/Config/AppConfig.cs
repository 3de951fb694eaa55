/*
 * AppConfig groups the point-of-sale terminal's settings into nested static classes, one per area:
 * fiscal texts, TEF, scale, sales, pre-sale, restaurant, finance, NFC-e and order integrations.
 * Nearly every property is recomputed on each read from one of three PreferencesHelper objects
 * (GetEmpresaPreferences, GetGlobalPreferences or GetSinglePreferences). Along the way it applies
 * defaults, clamps and dependencies between flags, and keeps no copy of its own. Ambiente holds
 * the mutable session state: the logged operator and seller, the cached price table, and the
 * IsModoIntervencao and IsModoInoperante flags that many sibling classes check before enabling a
 * feature. Preferences and FormPreferences read and write an ini file beside the assembly, used
 * for the font name and the terminal serial number.
 */
using ACBrFramework.BAL;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.NFe.Model.Enums;
using Veltatec.Win.UI.Enums;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Epharma.Model;
using PelnoDex.PDV.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelnoDex.PDV.Business.Operacoes.Financeiro;

namespace PelnoDex.PDV.Config
{
    #region --- AppConfig ---
    /// <summary>
    /// AppConfig has no members of its own; callers reach settings through the nested classes, for
    /// example AppConfig.Venda.DescontoMaximo. All state kept in Ambiente, Main and the settable
    /// flags is static and process-wide, so every form in the process shares one operator, one
    /// seller and one price table.
    /// </summary>
    public static class AppConfig
    {
        #region Public
        #region DocumentoFiscal
        /// <summary>
        /// Texts come from the company preferences. Each one is passed through FormatString and
        /// then trimmed on every access, so a value stored with surrounding spaces comes back
        /// without them.
        /// </summary>
        public static class DocumentoFiscal
        {
            #region --- Public Properties ---
            public static string MensagemPromocional => PreferencesHelper.GetEmpresaPreferences().NfceMensagemPromocional.FormatString().Trim();
            public static string MensagemProcon => PreferencesHelper.GetEmpresaPreferences().NfceMensagemProcon.FormatString().Trim();
            public static string MensagemPadrao => PreferencesHelper.GetEmpresaPreferences().NfceMensagemPadrao.FormatString().Trim();
            #endregion
        }
        #endregion

        #region AtendimentoGourmet
        /// <summary>
        /// Company-level gourmet service settings. ContemMensagemSaida is built on MensagemSaida,
        /// so it sees the trimmed text rather than the raw stored value.
        /// </summary>
        public static class AtendimentoGourmet
        {
            #region --- Public Properties ---
            public static bool IsBloquearAtendimentoConsumidor => PreferencesHelper.GetEmpresaPreferences().GourmetBloquearAtendimentoConsumidor;
            public static string MensagemSaida => PreferencesHelper.GetEmpresaPreferences().GourmetMensagemSaida.FormatString().Trim();
            /// <summary>
            /// A stored exit message made only of spaces trims to an empty string, so this returns
            /// false and callers treat the message as absent.
            /// </summary>
            public static bool ContemMensagemSaida => !string.IsNullOrEmpty(MensagemSaida);
            public static bool IsLancarItensIndividualmente => PreferencesHelper.GetEmpresaPreferences().GourmetLancarItensIndividualmente;
            #endregion
        }
        #endregion

        #region NaoFiscal
        /// <summary>
        /// The gap between non-fiscal receipts is the only setting here, and it comes from
        /// GetSinglePreferences rather than from the global or company objects.
        /// </summary>
        public static class NaoFiscal
        {
            #region --- Public Properties ---
            /// <summary>
            /// Returned exactly as stored; no lower or upper bound is applied.
            /// </summary>
            public static int LinhasEntreCupons => PreferencesHelper.GetSinglePreferences().EcfLinhasEntreCupons;
            #endregion
        }
        #endregion

        #region Tef
        /// <summary>
        /// Terminal-wide TEF settings from the global preferences. Tipo is converted from the
        /// stored name with EnumUtils.GetEnumByName on each read, and the enable flags and CliSiTef
        /// options are derived from it. Changing the stored type therefore changes all of them at
        /// the next access.
        /// </summary>
        public static class Tef
        {
            #region --- Public Properties ---
            /// <summary>
            /// Enabled means any type other than TEFTipo.NenhumTEF. IsHabilitaCliSiTef narrows this
            /// further to the CliSiTef type.
            /// </summary>
            public static bool IsHabilita => Tipo != TEFTipo.NenhumTEF;
            public static bool IsHabilitaCliSiTef => IsHabilita && Tipo == TEFTipo.CliSiTef;
            public static TEFTipo Tipo => EnumUtils.GetEnumByName<TEFTipo>(PreferencesHelper.GetGlobalPreferences().TefTipo);
            /// <summary>
            /// A null stored count falls back to two copies. Any non-null value, including zero, is
            /// returned as stored.
            /// </summary>
            public static int NumeroVias => PreferencesHelper.GetGlobalPreferences().TefNumeroVias ?? 2;

            /// <summary>
            /// The four connection values below are returned as stored whatever the TEF type. Only
            /// the three option flags after them are tied to CliSiTef.
            /// </summary>
            public static string CliSiTefIpServidor => PreferencesHelper.GetGlobalPreferences().TefCliSiTefIpServidor;
            public static string CliSiTefCodigoLoja => PreferencesHelper.GetGlobalPreferences().TefCliSiTefCodigoLoja;
            public static string CliSiTefNumeroTerminal => PreferencesHelper.GetGlobalPreferences().TefCliSiTefNumeroTerminal;
            public static string CliSiTefPortaPinPad => PreferencesHelper.GetGlobalPreferences().TefCliSiTefPortaPinPad;
            /// <summary>
            /// These three CliSiTef options are forced to false whenever Tipo is another type. A
            /// leftover stored true therefore has no effect once the TEF type is switched.
            /// </summary>
            public static bool CliSiTefQrCodeNaTela => IsCliSiTef ? PreferencesHelper.GetGlobalPreferences().TefCliSiTefQrCodeNaTela : false;
            public static bool CliSiTefColetarCpfPinPad => IsCliSiTef ? PreferencesHelper.GetGlobalPreferences().TefCliSiTefColetarCpfPinPad : false;
            public static bool CliSiTefVerificarPinPad => IsCliSiTef ? PreferencesHelper.GetGlobalPreferences().TefCliSiTefVerificarPinPad : false;

            /// <summary>
            /// Kept private. It checks only the type, while IsHabilitaCliSiTef also checks
            /// IsHabilita; for CliSiTef both give the same answer.
            /// </summary>
            private static bool IsCliSiTef => Tipo == TEFTipo.CliSiTef;

            /// <summary>
            /// A plain in-memory flag with no preference behind it. Nothing in this class assigns
            /// it, and it starts false at each process start.
            /// </summary>
            public static bool IsModuloChecado { get; set; }
            #endregion
        }
        #endregion

        #region Balanca
        /// <summary>
        /// Scale settings from the global preferences. A scale counts as enabled purely because a
        /// non-empty model name is stored, so clearing BalancaModelo switches the whole feature
        /// off.
        /// </summary>
        public static class Balanca
        {
            #region --- Public Properties ---
            public static bool IsHabilita => !string.IsNullOrEmpty(PreferencesHelper.GetGlobalPreferences().BalancaModelo);
            /// <summary>
            /// The stored model name is converted to ModeloBal on each read. Callers should test
            /// IsHabilita first, since an empty name is what marks the scale as disabled.
            /// </summary>
            public static ModeloBal Modelo => EnumUtils.GetEnumByName<ModeloBal>(PreferencesHelper.GetGlobalPreferences().BalancaModelo);
            public static string Porta => PreferencesHelper.GetGlobalPreferences().BalancaPorta;
            /// <summary>
            /// Returned as stored, with no default when the preference is unset.
            /// </summary>
            public static int VelocidadePorta => PreferencesHelper.GetGlobalPreferences().BalancaVelocidadePorta;
            public static bool IsObterPesoAutomaticamente => GetIsObterPesoAutomaticamente();
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Automatic weighing is reported only while the scale is enabled. With no model stored
            /// it returns false even if BalancaObterPesoAutomaticamente is true.
            /// </summary>
            private static bool GetIsObterPesoAutomaticamente()
            {
                if (!IsHabilita) return false;
                return PreferencesHelper.GetGlobalPreferences().BalancaObterPesoAutomaticamente;
            }
            #endregion
        }
        #endregion

        #region LeitorSerial
        /// <summary>
        /// Serial reader settings, all read directly from the global preferences with no defaults,
        /// clamps or dependencies between them.
        /// </summary>
        public static class LeitorSerial
        {
            #region --- Public Properties ---
            public static bool IsHabilita => PreferencesHelper.GetGlobalPreferences().LeitorSerialHabilita;
            public static string Porta => PreferencesHelper.GetGlobalPreferences().LeitorSerialPorta;
            public static int VelocidadePorta => PreferencesHelper.GetGlobalPreferences().LeitorSerialVelocidadePorta;
            public static bool ValidarEan => PreferencesHelper.GetGlobalPreferences().LeitorSerialValidarEan;
            #endregion
        }
        #endregion

        #region Biometria
        public static class Biometria
        {
            #region --- Public Properties ---
            public static bool IsHabilita => PreferencesHelper.GetGlobalPreferences().BiometriaHabilita;
            #endregion
        }
        #endregion

        #region Epharma
        /// <summary>
        /// The settings come from two sources. Environment, URLs and FTP values come from the
        /// global preferences, while the pharmacy code, credentials and the client and plan ids
        /// come from the company preferences. Parametros is runtime state rather than a preference.
        /// </summary>
        public static class Epharma
        {
            #region --- Public Properties ---
            public static bool IsHabilita => PreferencesHelper.GetGlobalPreferences().EpharmaHabilita;
            public static SistemaEpharmaAmbiente Ambiente => PreferencesHelper.GetGlobalPreferences().EpharmaAmbiente;
            public static string CodigoFarmacia => PreferencesHelper.GetEmpresaPreferences().EpharmaCodigoFarmacia;
            public static string Login => PreferencesHelper.GetEmpresaPreferences().EpharmaLogin;
            public static string Senha => PreferencesHelper.GetEmpresaPreferences().EpharmaSenha;
            public static string UrlHomologacao => PreferencesHelper.GetGlobalPreferences().EpharmaUrlHomologacao;
            public static string UrlProducao => PreferencesHelper.GetGlobalPreferences().EpharmaUrlProducao;
            public static string FtpImagens => PreferencesHelper.GetGlobalPreferences().EpharmaFtpImagens;
            public static string FtpLogin => PreferencesHelper.GetGlobalPreferences().EpharmaFtpLogin;
            public static string FtpSenha => PreferencesHelper.GetGlobalPreferences().EpharmaFtpSenha;
            /// <summary>
            /// Both ids are nullable and are returned as stored; no fallback is applied when they
            /// are missing.
            /// </summary>
            public static double? ClienteId => PreferencesHelper.GetEmpresaPreferences().EpharmaClienteId;
            public static double? PlanoId => PreferencesHelper.GetEmpresaPreferences().EpharmaPlanoId;
            /// <summary>
            /// Assigned from outside this class. IsInicializado is true exactly while this holds a
            /// non-null value, and assigning null makes it false again.
            /// </summary>
            public static InicializacaoRetorno Parametros { get; set; }
            public static bool IsInicializado => Parametros != null;
            #endregion
        }
        #endregion

        #region Venda
        /// <summary>
        /// Sales settings read from all three preference sources. The discount limit and tax
        /// options come from the company, most flags come from the global object, and a few come
        /// from GetSinglePreferences (printing after payment, miscellaneous products, NFC-e after
        /// card or Pix). Several values depend on other flags or on
        /// AppConfig.Ambiente.IsModoIntervencao; the private getters below hold those rules.
        /// </summary>
        public static class Venda
        {
            #region --- Public Properties ---
            /// <summary>
            /// Returned as stored from the company preferences; no range check happens here.
            /// </summary>
            public static decimal DescontoMaximo => PreferencesHelper.GetEmpresaPreferences().DescontoMaximo;
            public static bool IsExcluirIcmsDaBaseCalculoPisCofins => PreferencesHelper.GetEmpresaPreferences().VendaExcluirIcmsDaBaseCalculoPisCofins;
            public static decimal AproveitamentoIcmsStPercentual => PreferencesHelper.GetEmpresaPreferences().VendaAproveitamentoIcmsStPercentual;

            public static bool IsDescontoPorProduto => PreferencesHelper.GetGlobalPreferences().VendaDescontoPorProduto;
            public static bool IsDescontoGeral => PreferencesHelper.GetGlobalPreferences().VendaDescontoGeral;
            public static bool IsImprimirDemonstrativoDescontos => PreferencesHelper.GetGlobalPreferences().VendaImprimirDemonstrativoDescontos;

            public static bool IsAcrescimoGeral => PreferencesHelper.GetGlobalPreferences().VendaAcrescimoGeral;

            public static bool IsVendaComCartaoSimplificada => PreferencesHelper.GetGlobalPreferences().VendaComCartaoSimplificada;

            /// <summary>
            /// Derived from the F9 stock-column setting rather than read directly; the rule is in
            /// GetIsPermiteVenderProdutoComEstoqueInsuficiente.
            /// </summary>
            public static bool IsPermiteVenderProdutoComEstoqueInsuficiente => GetIsPermiteVenderProdutoComEstoqueInsuficiente();

            public static bool IsPermiteTrocoValePagamentoDinheiro => PreferencesHelper.GetGlobalPreferences().VendaPermiteTrocoValePagamentoDinheiro;
            public static bool IsPermiteTrocoPagamentoCartaoPos => PreferencesHelper.GetGlobalPreferences().VendaPermiteTrocoPagamentoCartaoPos;
            public static bool IsPermitePagamentoComCreditoClienteConsumidor => PreferencesHelper.GetGlobalPreferences().VendaPermitePagamentoComCreditoClienteConsumidor;

            /// <summary>
            /// The supervisor-password flags in this group are plain global booleans; none of them
            /// depends on another setting.
            /// </summary>
            public static bool IsRequerSenhaSupervisorAoInformarQtdeItem => PreferencesHelper.GetGlobalPreferences().VendaRequerSenhaSupervisorAoInformarQtdeItem;
            public static bool IsRequerSenhaSupervisorAoCancelar => PreferencesHelper.GetGlobalPreferences().VendaRequerSenhaSupervisorAoCancelar;
            public static bool IsRequerSenhaSupervisorAoCancelarItem => PreferencesHelper.GetGlobalPreferences().VendaRequerSenhaSupervisorAoCancelarItem;
            public static bool IsRequerNrAutorizacaoPagamentoCartaoPos => PreferencesHelper.GetGlobalPreferences().VendaRequerNrAutorizacaoPagamentoCartaoPos;
            public static bool IsValidarCnpjRedeCartao => PreferencesHelper.GetGlobalPreferences().VendaValidarCnpjRedeCartao;

            public static bool IsMostrarProdutoComEstoqueInsuficienteF9 => PreferencesHelper.GetGlobalPreferences().VendaMostrarProdutoComEstoqueInsuficienteF9;

            public static bool IsHabilitarConsultaF9 => PreferencesHelper.GetGlobalPreferences().VendaHabilitarConsultaF9;
            public static bool IsRequerSenhaSupervisorAoConsultarF9 => PreferencesHelper.GetGlobalPreferences().VendaRequerSenhaSupervisorAoConsultarF9;
            public static bool IsMostrarProdutoCodigoF9 => PreferencesHelper.GetGlobalPreferences().VendaMostrarProdutoCodigoF9;
            /// <summary>
            /// Goes through a private getter so that
            /// GetIsPermiteVenderProdutoComEstoqueInsuficiente reads the same stock-column flag.
            /// </summary>
            public static bool IsMostrarProdutoEstoqueAtualF9 => GetIsMostrarProdutoEstoqueAtualF9();
            public static bool IsMostrarProdutoPrecoCustoF9 => PreferencesHelper.GetGlobalPreferences().VendaMostrarProdutoPrecoCustoF9;
            public static bool IsConsultarProdutoPorReferenciaF9 => PreferencesHelper.GetGlobalPreferences().VendaConsultarProdutoPorReferenciaF9;
            public static bool IsConsultarProdutoPorLocalizacaoF9 => PreferencesHelper.GetGlobalPreferences().VendaConsultarProdutoPorLocalizacaoF9;
            public static bool IsConsultarProdutoPorMarcaF9 => PreferencesHelper.GetGlobalPreferences().VendaConsultarProdutoPorMarcaF9;

            public static bool IsImprimirDplVenda => PreferencesHelper.GetGlobalPreferences().VendaImprimirDplVenda;
            public static bool IsImprimirProdutosDplVenda => PreferencesHelper.GetGlobalPreferences().VendaImprimirProdutosDplVenda;
            public static bool IsImprimirTitulosAbertosDplVenda => PreferencesHelper.GetGlobalPreferences().VendaImprimirTitulosAbertosDplVenda;
            public static bool IsImprimirTitulosAbertosTotalDplVenda => PreferencesHelper.GetGlobalPreferences().VendaImprimirTitulosAbertosTotalDplVenda;

            public static bool IsRequerSenhaSupervisorCodigoOuEanNaoLocalizado => PreferencesHelper.GetGlobalPreferences().VendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado;
            public static bool IsRequerSenhaSupervisorReimpressoesVenda => PreferencesHelper.GetGlobalPreferences().VendaRequerSenhaSupervisorReimpressoesVenda;

            public static bool IsPermiteAlterarVendedor => PreferencesHelper.GetGlobalPreferences().VendaPermiteAlterarVendedor;
            public static bool IsIdentificarVendedor => PreferencesHelper.GetGlobalPreferences().VendaIdentificarVendedor;
            /// <summary>
            /// Only meaningful when IsIdentificarVendedor is on; see
            /// GetIsIdentificarVendedorNaAberturaVenda.
            /// </summary>
            public static bool IsIdentificarVendedorNaAberturaVenda => GetIsIdentificarVendedorNaAberturaVenda();
            public static bool IsIdentificarComprador => PreferencesHelper.GetGlobalPreferences().VendaIdentificarComprador;
            public static bool IsIdentificarConsumidor => PreferencesHelper.GetGlobalPreferences().VendaIdentificarConsumidor;
            /// <summary>
            /// CPF on the receipt is offered only when consumer identification is on. Otherwise
            /// this is false regardless of VendaCpfNaNota.
            /// </summary>
            public static bool IsCpfNaNota => IsIdentificarConsumidor ? PreferencesHelper.GetGlobalPreferences().VendaCpfNaNota : false;

            public static bool IsIdentificarCanalVenda => PreferencesHelper.GetGlobalPreferences().VendaIdentificarCanalVenda;
            public static bool IsIdentificarCanalVendaNaAberturaVenda => GetIsIdentificarCanalVendaNaAberturaVenda();

            public static bool IsMostrarPainelImpressoes => PreferencesHelper.GetGlobalPreferences().VendaMostrarPainelImpressoes;
            public static bool IsMostrarPainelImpressoesDocsFiscaisPrimeiro => PreferencesHelper.GetGlobalPreferences().VendaMostrarPainelImpressoesDocsFiscaisPrimeiro;
            /// <summary>
            /// True only for a positive global default price table. A company-level default does
            /// not enable it, even though TabelaPrecoPadraoId can still return that company value.
            /// </summary>
            public static bool IsHabilitaTabelaPreco => GetIsHabilitaTabelaPreco();
            /// <summary>
            /// These two come from GetSinglePreferences, unlike the surrounding global flags.
            /// </summary>
            public static bool IsImprimirVendaAposPagamentos => PreferencesHelper.GetSinglePreferences().VendaImprimirAposPagamentos;
            public static bool IsRequerSenhaSupervisorLancarProdutosDiversos => PreferencesHelper.GetSinglePreferences().VendaRequerSenhaSupervisorLancarProdutosDiversos;
            public static bool IsHabilitaChamadaSenha => PreferencesHelper.GetGlobalPreferences().VendaHabilitaChamadaSenha;

            public static bool IsPermitirCancelamentoSomenteUltimaVenda => PreferencesHelper.GetGlobalPreferences().VendaPermitirCancelamentoSomenteUltimaVenda;
            public static bool IsPermitirCancelamentoPagamento => PreferencesHelper.GetGlobalPreferences().VendaPermitirCancelamentoPagamento;

            public static bool IsMostrarTrocoUltimaVenda => PreferencesHelper.GetGlobalPreferences().VendaMostrarTrocoUltimaVenda;
            /// <summary>
            /// Backed by clamps: negative seconds become 0, and zero or negative delivery-control
            /// copies become 1.
            /// </summary>
            public static int QtdeSegundosFecharTelaTroco => GetQtdeSegundosFecharTelaTroco();
            public static int QtdeSegundosFecharTelaPainelImpressoes => GetQtdeSegundosFecharTelaPainelImpressoes();
            public static int VendaQtdeViasControleEntrega => GetQtdeViasControleEntrega();
            /// <summary>
            /// Always yields an id because the fallback chain ends in 1.
            /// AppConfig.Ambiente.TabelaPreco loads its table from this value.
            /// </summary>
            public static double TabelaPrecoPadraoId => GetTabelaPrecoPadraoId();
            /// <summary>
            /// Both ids are null in intervention mode and whenever the stored value is zero.
            /// </summary>
            public static int? PontoVendaPadraoId => GetPontoVendaPadraoId();
            public static double? ProdutoDiversoId => GetProdutoDiversoId();

            public static bool IsGerarNfceAposPagamentosCartao => PreferencesHelper.GetSinglePreferences().VendaGerarNfceAposPagamentosCartao;
            public static bool IsGerarNfceAposPagamentosPix => PreferencesHelper.GetSinglePreferences().VendaGerarNfceAposPagamentosPix;
            /// <summary>
            /// Returned as stored from the global preferences, already typed as the enum.
            /// </summary>
            public static CampoPrioridadePesquisaProdutoEnum CampoPrioridadePesquisaProduto => PreferencesHelper.GetGlobalPreferences().VendaCampoPrioridadePesquisaProduto;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Null is treated as 0, so an unset preference and a stored id of zero both report
            /// false. Example: 3 gives true, null gives false.
            /// </summary>
            private static bool GetIsHabilitaTabelaPreco()
            {
                return (PreferencesHelper.GetGlobalPreferences().VendaTabelaPrecoPadrao ?? 0) > 0;
            }
            private static double GetTabelaPrecoPadraoId()
            {
                // Fallback chain: the global default price table, then the company's
                // TabelaPrecoPadraoId, then 1. Example: global null and company 4 gives 4; both
                // null gives 1; global 2 gives 2 whatever the company holds.
                return PreferencesHelper.GetGlobalPreferences().VendaTabelaPrecoPadrao ?? PreferencesHelper.GetEmpresaPreferences().TabelaPrecoPadraoId ?? 1;
            }
            private static int? GetPontoVendaPadraoId()
            {
                // In intervention mode no default point of sale is applied, whatever is stored.
                int? pontoVendaPadraoId = AppConfig.Ambiente.IsModoIntervencao ? null : PreferencesHelper.GetGlobalPreferences().VendaPontoVendaPadrao;
                // GetValueOrDefault maps null to 0, so a stored 0 and a missing value both return
                // null. Example: 7 gives 7, 0 gives null.
                return pontoVendaPadraoId.GetValueOrDefault() != 0 ? pontoVendaPadraoId : null;
            }
            private static double? GetProdutoDiversoId()
            {
                // Same rule as GetPontoVendaPadraoId, but read from GetSinglePreferences. The int?
                // result widens to double? on return.
                int? produtoDiversoId = AppConfig.Ambiente.IsModoIntervencao ? null : PreferencesHelper.GetSinglePreferences().VendaProdutosDiversos;
                return produtoDiversoId.GetValueOrDefault() != 0 ? produtoDiversoId : null;
            }
            private static bool GetIsIdentificarVendedorNaAberturaVenda()
            {
                // Asking for the seller when a sale opens applies only when seller identification
                // is enabled at all.
                return IsIdentificarVendedor ? PreferencesHelper.GetGlobalPreferences().VendaIdentificarVendedorNaAberturaVenda : false;
            }
            private static bool GetIsIdentificarCanalVendaNaAberturaVenda()
            {
                // The same dependency applies to the sales channel: false whenever
                // IsIdentificarCanalVenda is off.
                return IsIdentificarCanalVenda ? PreferencesHelper.GetGlobalPreferences().VendaIdentificarCanalVendaNaAberturaVenda : false;
            }
            private static int GetQtdeSegundosFecharTelaTroco()
            {
                // A null setting means 0 seconds, and a negative value is raised to 0, so callers
                // never receive a negative timeout. Example: -5 gives 0, 15 gives 15.
                int seconds = PreferencesHelper.GetGlobalPreferences().VendaQtdeSegundosFecharTelaTroco ?? 0;
                if (seconds < 0)
                {
                    seconds = 0;
                }
                return seconds;
            }
            private static int GetQtdeSegundosFecharTelaPainelImpressoes()
            {
                // Same clamp as GetQtdeSegundosFecharTelaTroco, applied to the print panel
                // timeout.
                int seconds = PreferencesHelper.GetGlobalPreferences().VendaQtdeSegundosFecharTelaPainelImpressoes ?? 0;
                if (seconds < 0)
                {
                    seconds = 0;
                }
                return seconds;
            }
            private static int GetQtdeViasControleEntrega()
            {
                // Null defaults to one copy, and zero or negative counts are raised to 1, so at
                // least one delivery-control copy is always requested. Example: 0 gives 1, 3 gives
                // 3.
                int qtde = PreferencesHelper.GetGlobalPreferences().VendaQtdeViasControleEntrega ?? 1;
                if (qtde <= 0)
                {
                    qtde = 1;
                }
                return qtde;
            }
            private static bool GetIsMostrarProdutoEstoqueAtualF9()
            {
                return PreferencesHelper.GetGlobalPreferences().VendaMostrarProdutoEstoqueAtualF9;
            }
            private static bool GetIsPermiteVenderProdutoComEstoqueInsuficiente()
            {
                // When the current-stock column is hidden in the F9 lookup, selling with
                // insufficient stock is always allowed. Only when the column is shown does
                // VendaPermiteItemComEstoqueInsuficiente decide. Example: column hidden and
                // preference false gives true.
                if (!GetIsMostrarProdutoEstoqueAtualF9())
                {
                    return true;
                }
                return PreferencesHelper.GetGlobalPreferences().VendaPermiteItemComEstoqueInsuficiente;
            }
            #endregion
        }
        #endregion

        #region PreVenda
        /// <summary>
        /// Pre-sale settings. Only IsHabilita checks intervention mode; the individual permission
        /// and password flags below are read as stored and do not test IsHabilita themselves.
        /// </summary>
        public static class PreVenda
        {
            #region --- Public Properties ---
            public static bool IsHabilita => GetIsHabilita();
            public static bool IsUsarFaturamento => PreferencesHelper.GetGlobalPreferences().PreVendaUsarFaturamento;
            public static bool IsPermiteAlterarFaturamento => PreferencesHelper.GetGlobalPreferences().PreVendaPermiteAlterarFaturamento;
            public static bool IsRequerSenhaSupervisorAoAlterarFaturamento => PreferencesHelper.GetGlobalPreferences().PreVendaRequerSenhaSupervisorAoAlterarFaturamento;
            public static bool IsPermiteAlterarItem => PreferencesHelper.GetGlobalPreferences().PreVendaPermiteAlterarItem;
            public static bool IsRequerSenhaSupervisorAoAlterarItem => PreferencesHelper.GetGlobalPreferences().PreVendaRequerSenhaSupervisorAoAlterarItem;
            public static bool IsPermiteAlterarVendedor => PreferencesHelper.GetGlobalPreferences().PreVendaPermiteAlterarVendedor;
            public static bool IsRequerSenhaSupervisorAoAlterarVendedor => PreferencesHelper.GetGlobalPreferences().PreVendaRequerSenhaSupervisorAoAlterarVendedor;
            public static bool IsPermiteMesclar => PreferencesHelper.GetGlobalPreferences().PreVendaPermiteMesclar;
            public static bool IsRequerSenhaSupervisorAoMesclar => PreferencesHelper.GetGlobalPreferences().PreVendaRequerSenhaSupervisorAoMesclar;
            public static bool IsPermiteRetornarBalcao => PreferencesHelper.GetGlobalPreferences().PreVendaPermiteRetornarBalcao;
            public static bool IsRequerSenhaSupervisorAoRetornarBalcao => PreferencesHelper.GetGlobalPreferences().PreVendaRequerSenhaSupervisorAoRetornarBalcao;
            public static bool IsPermiteEmitir => PreferencesHelper.GetGlobalPreferences().PreVendaPermiteEmitir;
            public static bool IsMostrarFormaPagamentoNoGrid => PreferencesHelper.GetGlobalPreferences().PreVendaMostrarFormaPagamentoNoGrid;
            public static bool IsIdentificarComprador => PreferencesHelper.GetGlobalPreferences().PreVendaIdentificarComprador;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Intervention mode overrides the stored flag and disables pre-sale entirely.
            /// </summary>
            private static bool GetIsHabilita()
            {
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    return false;
                }
                return PreferencesHelper.GetGlobalPreferences().PreVendaHabilita;
            }
            #endregion
        }
        #endregion

        #region Abastecimento
        /// <summary>
        /// Fuel-dispensing settings. Like pre-sale, only IsHabilita consults intervention mode; the
        /// remaining flags are plain global booleans.
        /// </summary>
        public static class Abastecimento
        {
            #region --- Public Properties ---
            public static bool IsHabilita => GetHabilita();
            public static bool IsAbastecimentoAutomatizado => PreferencesHelper.GetGlobalPreferences().AbastecimentoAutomatizado;
            public static bool IsAbastecimentoLocal => PreferencesHelper.GetGlobalPreferences().AbastecimentoLocal;
            public static bool IsRequerSenhaVendedorNaConclusao => PreferencesHelper.GetGlobalPreferences().AbastecimentoRequerSenhaVendedorNaConclusao;
            public static bool IsRequerSenhaVendedorAoLancarItem => PreferencesHelper.GetGlobalPreferences().AbastecimentoRequerSenhaVendedorAoLancarItem;
            public static bool IsCalculaPrecoTotalItem => PreferencesHelper.GetGlobalPreferences().AbastecimentoArredonda;
            public static bool IsPermiteAterarEncerrante => PreferencesHelper.GetGlobalPreferences().AbastecimentoPermiteAterarEncerrante;
            public static bool IsRequerSenhaSupervisorAoAlterarEncerrante => PreferencesHelper.GetGlobalPreferences().AbastecimentoRequerSenhaSuperAlterarEncerrante;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Intervention mode disables the module regardless of AbastecimentoHabilita.
            /// </summary>
            private static bool GetHabilita()
            {
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    return false;
                }
                return PreferencesHelper.GetGlobalPreferences().AbastecimentoHabilita;
            }
            #endregion
        }
        #endregion

        #region Restaurante
        /// <summary>
        /// Restaurant settings. IsHabilita follows the intervention-mode rule. The four charges
        /// combine a company value with a global fallback, and the counts and timers map null to 0.
        /// </summary>
        public static class Restaurante
        {
            #region --- Public Properties ---
            public static bool IsHabilita => GetIsHabilita();
            public static bool IsMostrarConsultaTouchScreenF9 => PreferencesHelper.GetGlobalPreferences().RestauranteMostrarConsultaTouchScreenF9;
            public static bool IsRequerSenhaVendedorEfetuarPedido => PreferencesHelper.GetGlobalPreferences().RestauranteRequerSenhaVendedorEfetuarPedido;
            /// <summary>
            /// The three ids are nullable and returned as stored, with no fallback.
            /// </summary>
            public static int? GrupoObrigatorioId => PreferencesHelper.GetGlobalPreferences().RestauranteGrupoObrigatorio;
            public static double? ProdutoRefeicaoId => PreferencesHelper.GetGlobalPreferences().RestauranteProdutoRefeicao;
            public static double? ProdutoSobremesaId => PreferencesHelper.GetGlobalPreferences().RestauranteProdutoSobremesa;
            public static bool IsSolicitarSeDesejaImprimirComanda => PreferencesHelper.GetGlobalPreferences().RestauranteSolicitarSeDesejaImprimirComanda;
            public static bool IsImpressaoComandaPeloGestor => PreferencesHelper.GetGlobalPreferences().RestauranteImpressaoComandaPeloGestor;
            public static bool IsImprimirComandaAtendimento => PreferencesHelper.GetGlobalPreferences().RestauranteImprimirComandaAtendimento;
            public static bool IsEnviarPedidoAutomaticamenteAtendimento => PreferencesHelper.GetGlobalPreferences().RestauranteEnviarPedidoAutomaticamenteAtendimento;
            public static bool IsImprimirComandaVendaFastFood => PreferencesHelper.GetGlobalPreferences().RestauranteImprimirComandaVendaFastFood;
            /// <summary>
            /// Printing the ticket number requires both that the order ticket is printed by the
            /// gestor and that its own flag is set.
            /// </summary>
            public static bool IsImprimirSenhaComanda => IsImpressaoComandaPeloGestor && PreferencesHelper.GetGlobalPreferences().RestauranteImprimirSenhaComanda;
            public static bool IsNaoMostrarFotoGrupoEProdutoNoGrid => PreferencesHelper.GetGlobalPreferences().RestauranteNaoMostrarFotoGrupoEProdutoNoGrid;
            public static bool IsNaoMostrarValorTotalNoGridComandas => PreferencesHelper.GetGlobalPreferences().RestauranteNaoMostrarValorTotalNoGridComandas;
            public static bool IsNaoMostrarQuantidadeAoEfetuarPedido => PreferencesHelper.GetGlobalPreferences().RestauranteNaoInformarQuantidadeAoEfetuarPedido;
            public static bool IsAutoFinaliarAtendimentoExpress => PreferencesHelper.GetGlobalPreferences().RestauranteAutoFinaliarAtendimentoExpress;
            public static bool IsLocalizarComandaEntrarTelaVenda => PreferencesHelper.GetGlobalPreferences().RestauranteLocalizarComandaEntrarTelaVenda;

            public static decimal TaxaGarcom => GetTaxaGarcom();
            public static decimal CouvertArtistico => GetCouvertArtistico();
            public static decimal TaxaEntregaPercentual => GetTaxaEntregaPercentual();
            public static decimal TaxaEntregaValor => GetTaxaEntregaValor();

            /// <summary>
            /// Null becomes 0 for the refresh time and both grid sizes. No lower or upper bound is
            /// applied, so callers must handle 0.
            /// </summary>
            public static int TempoAtualizarComandas => PreferencesHelper.GetGlobalPreferences().RestauranteTempoAtualizarComandas ?? 0;
            public static int QuantidadeComandasGrid => PreferencesHelper.GetGlobalPreferences().RestauranteQuantidadeComandasGrid ?? 0;
            public static int QuantidadeProdutosGrid => PreferencesHelper.GetGlobalPreferences().RestauranteQuantidadeProdutosGrid ?? 0;
            /// <summary>
            /// True when any of the four charges is positive. Negative stored values do not count
            /// as a charge.
            /// </summary>
            public static bool ContemTaxa => TaxaGarcom > 0 || CouvertArtistico > 0 || TaxaEntregaPercentual > 0 || TaxaEntregaValor > 0;
            #endregion
            #region --- Private Methods ---
            private static bool GetIsHabilita()
            {
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    return false;
                }
                return PreferencesHelper.GetGlobalPreferences().RestauranteHabilita;
            }
            /// <summary>
            /// The company's gourmet charge takes precedence; the global restaurant charge is used
            /// only when the company value is exactly 0. Example: company 0 and global 10 gives 10;
            /// company 8 gives 8 whatever the global holds.
            /// </summary>
            private static decimal GetTaxaGarcom()
            {
                decimal value = PreferencesHelper.GetEmpresaPreferences().GourmetTaxaServicoGarcom;
                return value == 0 ? PreferencesHelper.GetGlobalPreferences().RestauranteTaxaGarcom : value;
            }
            private static decimal GetCouvertArtistico()
            {
                // Same company-first rule, for the artistic cover charge.
                decimal value = PreferencesHelper.GetEmpresaPreferences().GourmetCouvertArtistico;
                return value == 0 ? PreferencesHelper.GetGlobalPreferences().RestauranteCouvertArtistico : value;
            }
            private static decimal GetTaxaEntregaPercentual()
            {
                // Same company-first rule; the percentage falls back to the global
                // RestauranteTaxaEntrega.
                decimal value = PreferencesHelper.GetEmpresaPreferences().GourmetTaxaEntregaPercentual;
                return value == 0 ? PreferencesHelper.GetGlobalPreferences().RestauranteTaxaEntrega : value;
            }
            private static decimal GetTaxaEntregaValor()
            {
                // Same company-first rule, for the fixed delivery fee.
                decimal value = PreferencesHelper.GetEmpresaPreferences().GourmetTaxaEntregaValor;
                return value == 0 ? PreferencesHelper.GetGlobalPreferences().RestauranteTaxaEntregaValor : value;
            }
            #endregion
        }
        #endregion

        #region Financeiro
        /// <summary>
        /// Finance settings, mostly global. IsManterVencimentoOriginalDplRefatura and
        /// IsNaoEstornarPix come from the company preferences instead.
        /// </summary>
        public static class Financeiro
        {
            #region --- Public Properties ---
            /// <summary>
            /// Inverts the stored negative flag, so an unset (false) preference means the cheque
            /// rules apply.
            /// </summary>
            public static bool IsAplicaRegrasEmCheque => !PreferencesHelper.GetGlobalPreferences().FinanceiroNaoAplicarRegrasEmCheque;
            public static bool IsNaoImprimirMovRegistradoraConferenciaCega => PreferencesHelper.GetGlobalPreferences().FinanceiroNaoImprimirMovRegistradoraConferenciaCega;
            public static decimal LimiteMinimoEfetuarSangria => PreferencesHelper.GetGlobalPreferences().FinanceiroLimiteMinimoEfetuarSangria;
            /// <summary>
            /// Null copy counts default to 1. A stored 0 is returned as is, unlike the clamped
            /// counts in Venda.
            /// </summary>
            public static int QtdeViasSangriaSuprimento => PreferencesHelper.GetGlobalPreferences().FinanceiroQtdeViasSangriaSuprimento ?? 1;
            public static int QtdeViasReciboBaixaDpl => PreferencesHelper.GetGlobalPreferences().FinanceiroQtdeViasReciboBaixaDpl ?? 1;
            public static bool IsConfirmarImpressaoRecibo => PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoConfirmarImpressaoRecibo;
            public static bool IsImprimirTotaisVendaMovRegistradora => PreferencesHelper.GetGlobalPreferences().FinanceiroImprimirTotaisVendaMovRegistradora;
            public static bool IsImprimirAbastecimentoPorFrentistaMovRegistradora => PreferencesHelper.GetGlobalPreferences().FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora;
            public static bool IsImprimirAbastecimentoPorFrentistaMovRegistradoraTotais => PreferencesHelper.GetGlobalPreferences().FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais;
            public static bool IsPermitirVisualizacaoMovRegistradora => PreferencesHelper.GetGlobalPreferences().FinanceiroPermitirVisualizacaoMovRegistradora;
            public static bool IsManterVencimentoOriginalDplRefatura => PreferencesHelper.GetEmpresaPreferences().ManterVencimentoOriginalDplRefatura;
            public static bool IsPermitirVisualizacaoRecibo => PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoPermitirVisualizacaoRecibo;
            public static bool IsNaoEstornarPix => PreferencesHelper.GetEmpresaPreferences().FinanceiroNaoEstornarPix;
            #endregion
            #region --- Public Methods ---
            /// <summary>
            /// Checks whether a register id appears in the global semicolon-separated list. With no
            /// list at all (null preferences or an empty string), every register counts as
            /// authorized.
            /// </summary>
            public static bool IsRegistradoraAutorizada(double id)
            {
                SistemaGlobalOperPreferencesVO preferences = PreferencesHelper.GetGlobalPreferences();
                if (preferences == null || string.IsNullOrEmpty(preferences.FinanceiroRegistradorasAutorizadas))
                {
                    return true;
                }
                // The list is split on ';' with no further trimming of the pieces, and empty
                // pieces remain in the array.
                string[] registradorasAutorizadas = preferences.FinanceiroRegistradorasAutorizadas.FormatString().Split(';');
                // The id is compared as text by exact match. Example: list "1;5;12" with id 5
                // gives true, because 5.0 prints as "5"; id 2 gives false. An entry stored with a
                // surrounding space would not match.
                return registradorasAutorizadas.Contains(id.ToString());
            }
            #endregion
        }
        #endregion

        #region Recebimento
        /// <summary>
        /// Settings for receiving payments. Only IsHabilita consults intervention mode; the other
        /// flags are plain global booleans.
        /// </summary>
        public static class Recebimento
        {
            #region --- Public Properties ---
            public static bool IsHabilita => GetHabilita();
            public static bool IsImprimirTitulosAbertosAposBaixa => PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoImprimirTitulosAbertosAposBaixa;
            public static bool IsImprimirDplRefatura => PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoImprimirDplRefatura;
            public static bool IsIncluirDplRefaturaMovimentacaoRegistradora => PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora;
            public static bool IsRequerSenhaSupervisorNaBaixaDpl => PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoRequerSenhaSupervisorNaBaixaDpl;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Intervention mode disables receipts regardless of the stored flag.
            /// </summary>
            private static bool GetHabilita()
            {
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    return false;
                }
                return PreferencesHelper.GetGlobalPreferences().FinanceiroRecebimentoHabilita;
            }
            #endregion
        }
        #endregion

        #region GavetaDinheiro
        /// <summary>
        /// Cash drawer settings from the global preferences. Comando is the only derived value.
        /// </summary>
        public static class GavetaDinheiro
        {
            #region --- Public Properties ---
            public static GavetaDinheiroTipoImpressoraEnum TipoImpressora => PreferencesHelper.GetGlobalPreferences().GavetaDinheiroTipoImpressora;
            public static GavetaDinheiroTipoComunicacaoEnum TipoComunicacao => PreferencesHelper.GetGlobalPreferences().GavetaDinheiroTipoComunicacao;
            public static string Porta => PreferencesHelper.GetGlobalPreferences().GavetaDinheiroPorta;
            public static string Comando => GetComando();
            public static bool IsComandarAbertura => PreferencesHelper.GetGlobalPreferences().GavetaDinheiroComandarAbertura;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// The stored command is trimmed. If it is empty after trimming, the built-in default
            /// string below is used, so callers always get a non-empty command.
            /// </summary>
            private static string GetComando()
            {
                string comando = PreferencesHelper.GetGlobalPreferences().GavetaDinheiroComando.FormatString().Trim();
                if (string.IsNullOrEmpty(comando))
                {
                    comando = "27,118,140";
                }
                return comando;
            }
            #endregion
        }
        #endregion

        #region Nfce
        /// <summary>
        /// NFC-e settings plus the live status of the tax authority service. Environment, PL
        /// version and certificate path have fallback logic in the private getters; the rest are
        /// read as stored.
        /// </summary>
        public static class Nfce
        {
            #region --- Public Properties ---
            /// <summary>
            /// These three are runtime status values, not preferences. Nothing in this class
            /// assigns them, and they keep their last assigned values for the life of the process.
            /// </summary>
            public static bool IsOnlineServicoSefaz { get; set; }
            public static int cStatusServicoSefaz { get; set; }
            public static string xMotivoServicoSefaz { get; set; }
            public static string Serie => PreferencesHelper.GetGlobalPreferences().NfceSerie;
            public static TipoAmbiente AmbienteNFe => GetAmbienteNFe();
            public static PacoteLiberacao PacoteLiberacao => GetPacoteLiberacaoNFe();
            public static string CertificadoDigital => GetCertificadoDigital();
            /// <summary>
            /// The PIN always comes from the global preferences, even when CertificadoDigital falls
            /// back to the company's certificate path.
            /// </summary>
            public static string CertificadoDigitalPin => PreferencesHelper.GetGlobalPreferences().NfceCertificadoDigitalPin;
            /// <summary>
            /// Token and CSC come from the company preferences, unlike most NFC-e values here.
            /// </summary>
            public static string Token => PreferencesHelper.GetEmpresaPreferences().NfceToken;
            public static string Csc => PreferencesHelper.GetEmpresaPreferences().NfceCsc;
            public static decimal LimiteMaxSemIdentificacao => PreferencesHelper.GetGlobalPreferences().NfceLimiteMaxSemIdentificacao;
            public static bool IsSolicitarIdentificacaoConsumidorQuandoAtingirLimiteMax => PreferencesHelper.GetGlobalPreferences().NfceSolicitarIdentificacaoConsumidorNoLimiteMax;
            public static bool IsSolicitarSeDesejaImprimirDanfe => PreferencesHelper.GetGlobalPreferences().NfceSolicitarSeDesejaImprimirDanfe;
            public static bool IsImprimirDetalheUmaLinhaDanfe => PreferencesHelper.GetGlobalPreferences().NfceImprimirDetalheUmaLinhaDanfe;
            public static bool IsImprimirDetalheUmaLinhaConcatenadaDanfe => PreferencesHelper.GetGlobalPreferences().NfceImprimirDetalheUmaLinhaConcatenadaDanfe;
            public static bool IsPermiteEmissaoForaUf => PreferencesHelper.GetGlobalPreferences().NfcePermiteEmissaoForaUf;
            public static bool IsPermiteEmissaoCnpj => PreferencesHelper.GetGlobalPreferences().NfcePermiteEmissaoCnpj;
            public static bool IsGerarOperacaoEntregaDomicilio => PreferencesHelper.GetGlobalPreferences().NfceGerarOperacaoEntregaDomicilio;
            public static bool IsGravarLog => PreferencesHelper.GetGlobalPreferences().NfceGravarLog;
            public static bool IsValidarXml => PreferencesHelper.GetGlobalPreferences().NfceValidarXml;
            public static bool IsMostrarMotivoRejeicaoSefaz => PreferencesHelper.GetGlobalPreferences().NfceMostrarMotivoRejeicaoSefaz;
            public static bool IsRequerResponsavelTecnico => PreferencesHelper.GetGlobalPreferences().NfceRequerResponsavelTecnico;
            public static bool IsChecarPendencias => PreferencesHelper.GetGlobalPreferences().NfceChecarPendencias;
            /// <summary>
            /// Zero unless pendency checking is on and the stored day count lies in range; see
            /// GetQtdeDiasBloqueioAntesEncerrarMes.
            /// </summary>
            public static int QtdeDiasBloqueioAntesEncerrarMes => GetQtdeDiasBloqueioAntesEncerrarMes();
            public static string Impressora => PreferencesHelper.GetGlobalPreferences().NfceImpressora;
            public static bool IsImpressoraFormularioContinuo => PreferencesHelper.GetGlobalPreferences().NfceImpressoraFormularioContinuo;
            #endregion
            #region --- Public Methods ---
            /// <summary>
            /// Reduces a sale to whether it is a service order. A null sale counts as not a service
            /// order, so the global flag then decides.
            /// </summary>
            public static bool IsCadastrarAtualizarClienteIdentificacao(VendaVO venda)
            {
                return IsCadastrarAtualizarClienteIdentificacao(venda != null ? venda.Tipo == VendaTipoEnum.OrdemServico : false);
            }
            public static bool IsCadastrarAtualizarClienteIdentificacao(bool isOrdemServico)
            {
                // Service orders never register or update the customer from the identification,
                // whatever the global flag says.
                if (isOrdemServico)
                {
                    return false;
                }
                return PreferencesHelper.GetGlobalPreferences().NfceCadastrarAtualizarClienteIdentificacao;
            }
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// NfceAmbiente holds an enum name. Missing preferences or an empty name give Producao.
            /// A name that GetEnumByName cannot convert is logged through LogHelper.GravarLogTask
            /// and also gives Producao, so bad configuration never throws here.
            /// </summary>
            private static TipoAmbiente GetAmbienteNFe()
            {
                SistemaEmpresaParametroVO preferences = PreferencesHelper.GetEmpresaPreferences();
                if (preferences == null || string.IsNullOrEmpty(preferences.NfceAmbiente))
                {
                    return TipoAmbiente.Producao;
                }
                try
                {
                    return EnumUtils.GetEnumByName<TipoAmbiente>(preferences.NfceAmbiente);
                }
                catch (Exception ex)
                {
                    LogHelper.GravarLogTask("GetAmbienteNFe", "Falha ao carregar Ambiente da NF-e:" + StringUtils.NewLine() + ex.Message, SistemaLogTipoEnum.ExceptionLog);
                    return TipoAmbiente.Producao;
                }
            }
            private static PacoteLiberacao GetPacoteLiberacaoNFe()
            {
                // Built first because it supplies every fallback. Enum.GetValues returns members
                // sorted by underlying value, so the last element is the highest-valued
                // PacoteLiberacao.
                ArrayList list = Veltatec.Base.Utils.CollectionUtils.ToArrayList(Enum.GetValues(typeof(PacoteLiberacao)));
                SistemaEmpresaParametroVO preferences = PreferencesHelper.GetEmpresaPreferences();
                if (preferences == null || string.IsNullOrEmpty(preferences.NfcePacoteLiberacao))
                {
                    // Missing preferences or an empty name select the highest-valued member.
                    return (PacoteLiberacao)list[list.Count - 1];
                }
                PacoteLiberacao pacoteLiberacao;
                try
                {
                    pacoteLiberacao = EnumUtils.GetEnumByName<PacoteLiberacao>(preferences.NfcePacoteLiberacao);
                }
                catch (Exception ex)
                {
                    // A name that cannot be converted is logged and replaced by the highest-valued
                    // member instead of propagating the exception.
                    LogHelper.GravarLogTask("GetPacoteLiberacaoNFe", "Falha ao carregar PL da NF-e:" + StringUtils.NewLine() + ex.Message, SistemaLogTipoEnum.ExceptionLog);
                    return (PacoteLiberacao)list[list.Count - 1];
                }
                // Versions below PL_007 are logged and replaced by the highest-valued member. The
                // result is therefore either a parsed value not below PL_007 or that highest
                // member.
                if (pacoteLiberacao < Veltatec.NFe.Model.Enums.PacoteLiberacao.PL_007)
                {
                    LogHelper.GravarLogTask("GetPacoteLiberacaoNFe", "Versão (" + EnumUtils.Description(pacoteLiberacao) + ") da PL da NF-e inválida no Sistema Gestor.", SistemaLogTipoEnum.ExceptionLog);
                    return (PacoteLiberacao)list[list.Count - 1];
                }
                return pacoteLiberacao;
            }
            private static string GetCertificadoDigital()
            {
                // The global path wins only when it has an extension and names an existing file.
                string certificadoDigital = PreferencesHelper.GetGlobalPreferences().NfceCertificadoDigital;
                if (!string.IsNullOrEmpty(certificadoDigital))
                {
                    FileInfo info = new FileInfo(certificadoDigital);
                    if (!string.IsNullOrEmpty(info.Extension) && info.Exists)
                    {
                        return certificadoDigital;
                    }
                }
                // Otherwise a non-empty company path is returned without any existence check. If
                // that is also empty, the global value comes back as it was, which may be null or
                // a path to a missing file.
                SistemaEmpresaParametroVO preferences = PreferencesHelper.GetEmpresaPreferences();
                if (string.IsNullOrEmpty(preferences?.NfceCertificadoDigital))
                {
                    return certificadoDigital;
                }
                return preferences.NfceCertificadoDigital;
            }
            private static int GetQtdeDiasBloqueioAntesEncerrarMes()
            {
                // Disabled entirely, returning 0, when pendency checking is off.
                if (!IsChecarPendencias) return 0;
                int days = PreferencesHelper.GetGlobalPreferences().NfceQtdeDiasBloqueioAntesEncerrarMes;
                // Only 2 through 27 are kept; 1 or less and 28 or more become 0. Example: 5 gives
                // 5, 1 gives 0, 30 gives 0.
                if (days <= 1 || days >= 28)
                {
                    days = 0;
                }
                return days;
            }
            #endregion
        }
        #endregion

        #region Nfe
        /// <summary>
        /// Only three NF-e settings, all read directly from the global preferences with no
        /// defaults.
        /// </summary>
        public static class Nfe
        {
            #region --- Public Properties ---
            public static bool Habilita => PreferencesHelper.GetGlobalPreferences().NfeHabilita;
            public static string Impressora => PreferencesHelper.GetGlobalPreferences().NfeImpressora;
            public static bool IsPermiteEmissaoForaUf => PreferencesHelper.GetGlobalPreferences().NfePermiteEmissaoForaUf;
            #endregion
        }
        #endregion

        #region Sistema
        /// <summary>
        /// System settings. Only IsTelaCheia consults intervention mode; theme and cupom position
        /// are converted to enums on each read.
        /// </summary>
        public static class Sistema
        {
            #region --- Public Properties ---
            public static bool IsTelaCheia => GetIsTelaCheia();
            public static bool IsPesquisaTextoLivre => PreferencesHelper.GetGlobalPreferences().SistemaConsultaTextoLivre;
            /// <summary>
            /// With no schedule, ?.Length yields null and the comparison is false; an empty array
            /// is also false.
            /// </summary>
            public static bool HasHorarioAgendamentoRecebimentoDados => PreferencesHelper.GetGlobalPreferences().SistemaRecebimentoDadosHoras?.Length > 0;
            /// <summary>
            /// A null theme name is read as "Default" before conversion to ColorThemeEnum.
            /// </summary>
            public static ColorThemeEnum Tema => EnumUtils.GetEnumByName<ColorThemeEnum>(PreferencesHelper.GetGlobalPreferences().SistemaTema ?? "Default");
            public static string WebServiceUrl => PreferencesHelper.GetGlobalPreferences().SistemaWebServiceUrl;
            /// <summary>
            /// Unlike Tema, the stored value is converted by value rather than by name, through
            /// GetEnumByValue.
            /// </summary>
            public static SistemaPosicaoCupomNaTelaEnum PosicaoCupomNaTela => PreferencesHelper.GetGlobalPreferences().SistemaPosicaoCupomNaTela.GetEnumByValue<SistemaPosicaoCupomNaTelaEnum>();
            public static string Fonte => PreferencesHelper.GetGlobalPreferences().SistemaFonte;
            #endregion
            #region --- Private Methods ---
            private static bool GetIsTelaCheia()
            {
                // Full screen is suppressed in intervention mode regardless of SistemaTelaCheia.
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    return false;
                }
                return PreferencesHelper.GetGlobalPreferences().SistemaTelaCheia;
            }
            #endregion
        }
        #endregion

        #region Empresa
        /// <summary>
        /// Company identity from the company preferences. Only Cnpj and Fantasia tolerate missing
        /// company preferences, returning an empty string; the other properties dereference the
        /// object directly.
        /// </summary>
        public static class Empresa
        {
            #region --- Public Properties ---
            /// <summary>
            /// Id.Value throws InvalidOperationException when the company record has no id.
            /// </summary>
            public static double Id => PreferencesHelper.GetEmpresaPreferences().Id.Value;
            public static string Cnpj => GetCnpj();
            public static string Razao => PreferencesHelper.GetEmpresaPreferences().Razao;
            public static string Fantasia => GetFantasia();
            public static string Ie => PreferencesHelper.GetEmpresaPreferences().Ie;
            public static string Im => PreferencesHelper.GetEmpresaPreferences().Im;
            public static string Endereco => PreferencesHelper.GetEmpresaPreferences().Endereco;
            public static string Cep => PreferencesHelper.GetEmpresaPreferences().Cep;
            public static string Numero => PreferencesHelper.GetEmpresaPreferences().Numero;
            public static string Complemento => PreferencesHelper.GetEmpresaPreferences().Complemento;
            public static string Bairro => PreferencesHelper.GetEmpresaPreferences().Bairro;
            public static int? MunicipioId => PreferencesHelper.GetEmpresaPreferences().MunicipioId;
            public static string MunicipioNome => PreferencesHelper.GetEmpresaPreferences().MunicipioNome;
            public static string Uf => PreferencesHelper.GetEmpresaPreferences().Uf;
            public static string Fone => PreferencesHelper.GetEmpresaPreferences().Fone;
            public static int Crt => PreferencesHelper.GetEmpresaPreferences().Crt;
            #endregion
            #region --- Private Methods ---
            private static string GetCnpj()
            {
                // Empty rather than null when no company preferences are loaded.
                return ContemEmpresa ? PreferencesHelper.GetEmpresaPreferences().Cnpj : string.Empty;
            }
            private static string GetFantasia()
            {
                if (!ContemEmpresa)
                {
                    return string.Empty;
                }
                // In intervention mode the trade name is replaced by the fixed text "Empresa".
                return AppConfig.Ambiente.IsModoIntervencao ? "Empresa" : PreferencesHelper.GetEmpresaPreferences().Fantasia;
            }
            /// <summary>
            /// Shared by GetCnpj and GetFantasia. It calls GetEmpresaPreferences once for the test,
            /// and the callers call it again for the value.
            /// </summary>
            private static bool ContemEmpresa => PreferencesHelper.GetEmpresaPreferences() != null;
            #endregion
        }
        #endregion

        #region Scanntech
        /// <summary>
        /// Settings for this integration: an enable flag and a register id that only has meaning
        /// while enabled.
        /// </summary>
        public static class Scanntech 
        {
            #region  Public
            public static bool IsHabilita => PreferencesHelper.GetGlobalPreferences().ScanntechHabilita;
            public static int? CaixaId => GetCaixaId();
            #endregion
            #region Private
            private static int? GetCaixaId()
            {
                // The register id is exposed only while the integration is enabled; otherwise it
                // is null even if one is stored.
                return IsHabilita ? PreferencesHelper.GetGlobalPreferences().ScanntechCaixaId : null;
            }
            #endregion
        }
        #endregion

        #region ZeDelivery
        /// <summary>
        /// Delivery-order integration settings: polling interval, auto-accept and printing.
        /// IsPodeConsultarPedidos ties polling to an open register session through
        /// AppConfig.Ambiente.ContemAbertura.
        /// </summary>
        public static class ZeDelivery
        {
            #region --- Public Properties ---
            public static bool IsHabilita => PreferencesHelper.GetGlobalPreferences().ZeDeliveryHabilita;
            public static bool IsAceiteAutomatico => GetIsAceiteAutomatico();
            public static int TempoAtualizarPedidos => GetTempoAtualizarPedidos();
            /// <summary>
            /// The null-conditional makes missing company preferences give null instead of
            /// throwing.
            /// </summary>
            public static double? ClienteId => PreferencesHelper.GetEmpresaPreferences()?.VendaClienteZeDeliveryId;
            public static string Impressora => PreferencesHelper.GetGlobalPreferences().ZeDeliveryImpressora;
            /// <summary>
            /// Null copy counts default to 1; a stored 0 is returned as is.
            /// </summary>
            public static int QuantidadeViasPedido => PreferencesHelper.GetGlobalPreferences().ZeDeliveryQtdeViasPedido ?? 1;
            /// <summary>
            /// In-memory flag with no preference behind it; it starts false and nothing in this
            /// class sets it.
            /// </summary>
            public static bool IsModuloChecado { get; set; }
            /// <summary>
            /// ContemAbertura itself requires a valid operator, so polling stays off until an
            /// operator with register, treasury and seller is loaded.
            /// </summary>
            public static bool IsPodeConsultarPedidos => IsHabilita && AppConfig.Ambiente.ContemAbertura;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Auto-accept needs both its flag and a positive refresh interval.
            /// GetTempoAtualizarPedidos returns 0 only for a null or negative setting, so any other
            /// stored value keeps auto-accept available.
            /// </summary>
            private static bool GetIsAceiteAutomatico() => PreferencesHelper.GetGlobalPreferences().ZeDeliveryAceiteAutomatico && TempoAtualizarPedidos > 0;
            private static int GetTempoAtualizarPedidos()
            {
                int? time = PreferencesHelper.GetGlobalPreferences().ZeDeliveryTempoAtualizarPedidos;
                // A null or negative interval disables polling by returning 0.
                if (!time.HasValue || time < 0)
                {
                    return 0;
                }
                // Values from 0 to 4 are raised to 10, while larger values pass through. Example:
                // null gives 0, -1 gives 0, 0 gives 10, 3 gives 10, 30 gives 30.
                if (time < 5)
                {
                    time = 10;
                }
                return time.Value;
            }
            #endregion
        }
        #endregion

        #region VipCommerce
        /// <summary>
        /// Same polling rules as ZeDelivery, with its own enable flag and interval. The properties
        /// are read independently of ZeDelivery's.
        /// </summary>
        public static class VipCommerce
        {
            #region --- Public Properties ---
            public static bool IsHabilita => PreferencesHelper.GetGlobalPreferences().VipCommerceHabilita;
            public static int TempoAtualizarPedidos => GetTempoAtualizarPedidos();
            public static double? ClienteId => PreferencesHelper.GetEmpresaPreferences()?.VendaClienteZeDeliveryId;
            public static bool IsModuloChecado { get; set; }
            public static bool IsPodeConsultarPedidos => IsHabilita && AppConfig.Ambiente.ContemAbertura;
            #endregion
            #region --- Private Methods ---
            /// <summary>
            /// Identical clamp to ZeDelivery.GetTempoAtualizarPedidos: null or negative gives 0, 0
            /// to 4 gives 10, and anything else passes through.
            /// </summary>
            private static int GetTempoAtualizarPedidos()
            {
                int? time = PreferencesHelper.GetGlobalPreferences().VipCommerceTempoAtualizarPedidos;
                if (!time.HasValue || time < 0)
                {
                    return 0;
                }
                if (time < 5)
                {
                    time = 10;
                }
                return time.Value;
            }
            #endregion
        }
        #endregion

        #region Main
        /// <summary>
        /// Visibility flags for the main-screen tabs. They are plain in-memory values that start
        /// false, with no preference behind them.
        /// </summary>
        public static class Main
        {
            #region --- Public Properties ---
            public static bool IsMostrarTabAbastecimento { get; set; }
            public static bool IsMostrarTabRecebimento { get; set; }
            public static bool IsMostrarTabAtendimentoGourmet { get; set; }
            public static bool IsMostrarTabZeDelivery { get; set; }
            public static bool IsMostrarTabVipCommerce { get; set; }
            public static bool IsMostrarTabPreVenda { get; set; }
            public static bool IsMostrarTabPagamento { get; set; }
            public static bool IsMostrarTabMenuAdm { get; set; }
            #endregion
        }
        #endregion

        #region Ambiente
        /// <summary>
        /// Session state for the running terminal. CarregarAmbiente stores the operator and seller.
        /// Every read of Operador validates it, and AtualizarOperador and AtualizarVendedor reload
        /// them through VendedorBusiness. The price table and serial number are loaded lazily and
        /// cached. A failed operator check switches the whole session into inoperante mode.
        /// </summary>
        public static class Ambiente
        {
            #region --- Private Fields ---
            /// <summary>
            /// Cached serial number; empty until the first non-empty read from the ini file.
            /// </summary>
            private static string numeroSerie;
            /// <summary>
            /// Identity captured by CarregarAmbiente and refreshed by the Atualizar methods. The
            /// ids and names feed the error messages and UsuarioLogadoNome.
            /// </summary>
            private static double operadorLogadoId;
            private static string operadorLogadoNome;
            private static double? vendedorLogadoId;
            private static string vendedorLogadoNome;
            /// <summary>
            /// Set only by CarregarAmbiente; IsVendedorLogado also requires a loaded seller.
            /// </summary>
            private static bool isVendedorLogado;
            /// <summary>
            /// Cache behind TabelaPreco, replaced by CarregarTabelaPreco and cleared by
            /// AtualizarTabelaPrecoPadrao.
            /// </summary>
            private static TabelaPrecoVO tabelaPreco;
            /// <summary>
            /// Raw operator. Public access goes through Operador so that validation runs first.
            /// </summary>
            private static OperadorVO operador;
            private static VendedorVO vendedor;
            #endregion

            #region --- Public Fields ---
            public const string Modelo = "2";
            public const string Serie = "D";
            /// <summary>
            /// Defaults to ApplicationType.Safe until assigned. IsSistemaGestorSafe and
            /// IsSistemaGestorZenteBex compare against it.
            /// </summary>
            public static ApplicationType SistemaGestor { get; set; } = ApplicationType.Safe;
            #endregion

            #region --- Public Properties ---
            /// <summary>
            /// Read lazily from the ini file through FormPreferences.GetNumeroSerie; see
            /// GetNumeroSerie.
            /// </summary>
            public static string NumeroSerie => GetNumeroSerie();
            /// <summary>
            /// Recomputed on every read as today's local date at midnight, so it changes when the
            /// clock passes midnight during a session.
            /// </summary>
            public static DateTime DataMovimento => DateTime.Now.Date;
            /// <summary>
            /// Plain settable value that starts at 0; nothing in this class assigns it.
            /// </summary>
            public static int CasasDecimaisPrecoUnitario { get; set; }
            /// <summary>
            /// Taken from the global preference SistemaEmpresa. It is separate from
            /// AppConfig.Empresa.Id, which comes from the company preferences.
            /// </summary>
            public static double EmpresaId => PreferencesHelper.GetGlobalPreferences().SistemaEmpresa;
            /// <summary>
            /// These three go through Operador, so each read validates first. TesourariaId also
            /// throws if the treasury has no Id.
            /// </summary>
            public static double OperadorId => Operador.Id;
            public static double RegistradoraId => Operador.Registradora.Id;
            public static double TesourariaId => Operador.Tesouraria.Id.Value;
            public static double ClienteConsumidorId => GetClienteConsumidorId();
            /// <summary>
            /// Loaded on first use and cached; see GetTabelaPreco.
            /// </summary>
            public static TabelaPrecoVO TabelaPreco => GetTabelaPreco();
            public static OperadorVO Operador => GetOperador();
            /// <summary>
            /// Returns the seller stored by CarregarAmbiente or AtualizarVendedor, which may be
            /// null.
            /// </summary>
            public static VendedorVO Vendedor => vendedor;
            /// <summary>
            /// The seller identified when the session opened, who opens the sales.
            /// </summary>
            public static VendedorVO VendedorIdentificadoNaAberturaDeVenda => vendedor;
            /// <summary>
            /// A terminal of a food-service house: one with table service enabled.
            /// </summary>
            public static bool IsTerminalParaFoodService => Restaurante.IsHabilita;
            /// <summary>
            /// Reads through Operador, so the same validation and exceptions apply as for
            /// RegistradoraId.
            /// </summary>
            public static FinanceiroRegistradoraVO Registradora => Operador.Registradora;
            /// <summary>
            /// IsOperadorValido is tested first. The business call therefore runs only with an
            /// operator that has seller, register and treasury, and the Operador read inside it
            /// cannot fail validation.
            /// </summary>
            public static bool ContemAbertura => IsOperadorValido && FinanceiroRegistradoraMovimentoBusiness.ContemAbertura(Operador);
            /// <summary>
            /// Requires both the flag passed to CarregarAmbiente and a loaded seller.
            /// </summary>
            public static bool IsVendedorLogado => isVendedorLogado && Vendedor != null;
            public static bool IsOnline { get; set; }
            /// <summary>
            /// Set from outside this class. When true, validation and the Atualizar methods are
            /// skipped, and several sibling classes switch their features off.
            /// </summary>
            public static bool IsModoIntervencao { get; set; }
            /// <summary>
            /// Set by EntrarModoInoperante together with ModoInoperanteMotivo. Once true,
            /// ValidarOperador and the Atualizar methods return early; nothing in this class resets
            /// it.
            /// </summary>
            public static bool IsModoInoperante { get; set; }
            public static bool IsNaoFiscal { get; set; }
            public static string ModoInoperanteMotivo { get; set; }
            /// <summary>
            /// Shows the seller's name when a seller is logged in, otherwise the operator's.
            /// </summary>
            public static string UsuarioLogadoNome => IsVendedorLogado ? vendedorLogadoNome : operadorLogadoNome;
            /// <summary>
            /// Both compare against SistemaGestor, so at most one of them is true at a time.
            /// </summary>
            public static bool IsSistemaGestorSafe => SistemaGestor == ApplicationType.Safe;
            public static bool IsSistemaGestorZenteBex => SistemaGestor == ApplicationType.PelnoDex;
            #endregion

            #region --- Private Methods ---
            private static double GetClienteConsumidorId()
            {
                // Throws when company preferences are missing or carry no consumer client id,
                // instead of returning a default.
                var empresa = PreferencesHelper.GetEmpresaPreferences();
                double? clienteConsumidorId = empresa?.VendaClienteConsumidorId;
                if (!clienteConsumidorId.HasValue)
                {
                    throw new InvalidOperationException("Cliente consumidor padrão inválido.");
                }
                return clienteConsumidorId.Value;
            }
            private static OperadorVO GetOperador()
            {
                // Every read of Operador validates first, so callers get an exception for an
                // incomplete operator. In intervention or inoperante mode the stored value,
                // possibly null, comes back unchecked.
                ValidarOperador();
                return operador;
            }
            private static TabelaPrecoVO GetTabelaPreco()
            {
                // The table is fetched by AppConfig.Venda.TabelaPrecoPadraoId on first use and
                // kept afterwards.
                if (tabelaPreco == null) tabelaPreco = TabelaPrecoBusines.GetTabelaPrecoById(AppConfig.Venda.TabelaPrecoPadraoId);
                // A failed lookup caches nothing and throws an exception naming the id, so the
                // next read tries again.
                if (tabelaPreco == null) throw new InvalidOperationException($"Tabela de preço padrão '{AppConfig.Venda.TabelaPrecoPadraoId}' inválida.");
                return tabelaPreco;
            }
            private static string GetNumeroSerie()
            {
                // A non-empty value is cached after the first read. While it is empty, each access
                // reads the Terminal/NumeroSerie ini entry again.
                if (string.IsNullOrEmpty(numeroSerie))
                {
                    numeroSerie = AppConfig.FormPreferences.GetNumeroSerie();
                }
                return numeroSerie;
            }
            /// <summary>
            /// Returns the exception instead of throwing it, so callers can write throw
            /// EntrarModoInoperante(...). The inoperante flag and reason are set before the throw
            /// happens.
            /// </summary>
            internal static InvalidOperationException EntrarModoInoperante(string msg)
            {
                IsModoInoperante = true;
                ModoInoperanteMotivo = msg;
                return new InvalidOperationException(msg);
            }
            #endregion

            #region --- Public Methods ---
            #region IsOperadorValido
            /// <summary>
            /// Non-throwing check of the same three links that ValidarOperador requires. It ignores
            /// the mode flags and reads the field directly, so it never triggers inoperante mode.
            /// </summary>
            public static bool IsOperadorValido
            {
                get
                {
                    return operador?.Vendedor != null
                        && operador.Registradora != null
                        && operador.Tesouraria != null;
                }
            }
            #endregion

            #region ValidarOperador
            private static void ValidarOperador()
            {
                // In either mode the operator is not checked at all.
                if (IsModoIntervencao || IsModoInoperante)
                {
                    return;
                }
                // Checks run in order: operator present, then register, treasury and default
                // seller. The first missing link throws through EntrarModoInoperante. Because that
                // sets IsModoInoperante, the first failure also disables later validation and the
                // Atualizar methods.
                if (operador == null)
                {
                    throw EntrarModoInoperante($"Operador '{operadorLogadoId}' ({operadorLogadoNome}) inválido.");
                }
                if (operador.Registradora == null)
                {
                    throw EntrarModoInoperante($"Operador '{operadorLogadoId}' ({operadorLogadoNome}) com registradora inválida.");
                }
                if (operador.Tesouraria == null)
                {
                    throw EntrarModoInoperante($"Operador '{operadorLogadoId}' ({operadorLogadoNome}) com tesouraria inválida.");
                }
                if (operador.Vendedor == null)
                {
                    throw EntrarModoInoperante($"Operador '{operadorLogadoId}' ({operadorLogadoNome}) com vendedor padrão inválido.");
                }
            }
            #endregion
            #region AtualizarOperador
            public static void AtualizarOperador(bool isAtualizaAmbiente)
            {
                // Does nothing in intervention or inoperante mode, or when the caller passes
                // false.
                if (IsModoIntervencao || IsModoInoperante || !isAtualizaAmbiente)
                {
                    return;
                }
                // operadorVO is only the template that the lambdas in the ExpressionList refer to.
                // It names the operator's Nome and Senha and the Descricao of its register, seller
                // and treasury.
                OperadorVO operadorVO = new OperadorVO();
                // The reload uses Operador.Id, which validates the currently stored operator
                // first. An already invalid operator therefore throws here before anything is
                // fetched.
                operador = VendedorBusiness.GetOperadorById(Operador.Id, ExpressionList.New(() => operadorVO.Nome, () => operadorVO.Senha, () => operadorVO.Registradora.Descricao, () => operadorVO.Vendedor.Descricao, () => operadorVO.Tesouraria.Descricao));
                // The field has already been replaced at this point. A reload that returns null or
                // an incomplete operator stays stored and puts the session into inoperante mode.
                ValidarOperador();
                // The logged id and name are updated only after validation passes.
                operadorLogadoId = Operador.Id;
                operadorLogadoNome = Operador.DefaultText;
            }
            #endregion

            #region AtualizarVendedor
            public static void AtualizarVendedor(bool isAtualizaAmbiente)
            {
                if (IsModoIntervencao || IsModoInoperante || !isAtualizaAmbiente)
                {
                    return;
                }
                // Reloads only when a seller id was captured; with none, the call does nothing.
                if (vendedorLogadoId.HasValue)
                {
                    // The field is overwritten before the null check. An unknown id leaves
                    // Vendedor null and throws a plain InvalidOperationException, which, unlike
                    // operator failures, does not enter inoperante mode.
                    vendedor = VendedorBusiness.GetVendedorById(vendedorLogadoId.Value);
                    if (vendedor == null)
                    {
                        throw new InvalidOperationException($"Vendedor '{vendedorLogadoId}' ({vendedorLogadoNome}) inválido.");
                    }
                    vendedorLogadoId = vendedor.Id;
                    vendedorLogadoNome = vendedor.DefaultText;
                }
            }
            #endregion
            #region AtualizarEmpresaPreferences
            public static void AtualizarEmpresaPreferences()
            {
                // Passes straight through to PreferencesHelper. The price table cached in
                // tabelaPreco is not cleared by this call.
                PreferencesHelper.AtualizarEmpresaPreferences();
            }
            #endregion

            #region CarregarAmbiente
            /// <summary>
            /// Stores the session identity without validating it; validation happens on the first
            /// Operador read. pOperador must not be null because its Id is read. pVendedor may be
            /// null, leaving the seller id and name null so that AtualizarVendedor does nothing.
            /// </summary>
            public static void CarregarAmbiente(OperadorVO pOperador, VendedorVO pVendedor, bool pIsVendedorLado)
            {
                operador = pOperador;
                operadorLogadoId = pOperador.Id;
                operadorLogadoNome = pOperador.DefaultText;

                vendedor = pVendedor;
                vendedorLogadoId = pVendedor?.Id;
                vendedorLogadoNome = pVendedor?.DefaultText;
                isVendedorLogado = pIsVendedorLado;
            }
            #endregion

            #region CarregarTabelaPreco
            public static void CarregarTabelaPreco(TabelaPrecoVO pTabelaPreco)
            {
                // Replaces the cached table. Passing null makes the next TabelaPreco read reload
                // it by TabelaPrecoPadraoId.
                tabelaPreco = pTabelaPreco;
            }
            #endregion

            /// <summary>
            /// Clears the cache so the default table is reloaded on next use, for example after the
            /// default id has changed.
            /// </summary>
            public static void AtualizarTabelaPrecoPadrao() => CarregarTabelaPreco(null);
            #endregion
        }
        #endregion

        #region Preferences
        /// <summary>
        /// Ini-backed user preferences. The font name is kept under section "Sistema", key "Fonte",
        /// and cached in memory.
        /// </summary>
        public static class Preferences
        {
            #region --- Private Constants ---
            private const string SISTEMA_SECTION = "Sistema";

            private const string FONT_NAME_SECTION = "Fonte";
            #endregion

            #region --- Private Fields ---
            /// <summary>
            /// Cache for FontName. An empty value forces a new ini read on the next get.
            /// </summary>
            private static string fontName;
            #endregion

            #region --- Public Properties ---
            public static string FontName { get => GetFontName(); set => SetFontName(value); }
            #endregion

            #region --- Private Methods ---
            private static string GetFontName()
            {
                if (string.IsNullOrEmpty(fontName))
                {
                    // First read pulls the Sistema/Fonte entry with "Roboto" as the default passed
                    // to FormPreferences.
                    fontName = AppConfig.FormPreferences.ReadValue<string>(SISTEMA_SECTION, FONT_NAME_SECTION, "Roboto");
                }
                // If the read still yields an empty string, "Ubuntu" is used instead. A non-empty
                // result stays cached until SetFontName changes it.
                if (string.IsNullOrEmpty(fontName))
                {
                    fontName = "Ubuntu";
                }
                return fontName;
            }
            private static void SetFontName(string value)
            {
                // Updates the cache before writing. WriteValue swallows write failures, so the
                // cache can hold a value the file lacks. Setting null or empty makes the next read
                // go back to the ini file.
                fontName = value;
                AppConfig.FormPreferences.WriteValue(SISTEMA_SECTION, FONT_NAME_SECTION, value);
            }
            #endregion
        }
        #endregion

        #region FormPreferences
        /// <summary>
        /// Typed access to the ini file. Sections are either explicit names or a control's type
        /// name. Reads never throw, since any failure yields the default, and writes swallow their
        /// errors.
        /// </summary>
        public static class FormPreferences
        {
            #region --- Public Methods ---
            private static string GetIniFileName()
            {
                // Uses the name of the assembly containing this code. Example: an assembly named
                // PDV with base folder C:\App\ gives C:\App\PDV.ini.
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                string executablePath = AppDomain.CurrentDomain.BaseDirectory;
                // The ini path is built from the application's base folder, so changes to the
                // process's working directory do not move it.
                return Path.Combine(executablePath, assemblyName + ".ini");
            }
            public static T ReadValue<T>(Control control, string name, T defaultValue)
            {
                // The section is the runtime type name of the control, so a subclass gets its own
                // section rather than sharing its base class's.
                return ReadValue<T>(control.GetType().Name, name, defaultValue);
            }
            /// <summary>
            /// Reads text and converts it to T. Nullable types are unwrapped, enums go through
            /// EnumUtils.GetEnumByName, and bool, decimal, double and integer types use Convert.
            /// Anything else receives the raw string. Any exception, including a failed conversion
            /// or cast, returns defaultValue.
            /// </summary>
            public static T ReadValue<T>(string section, string name, T defaultValue)
            {
                try
                {
                    object value;
                    Type type = typeof(T);
                    // Unwrapping lets int? and bool? share the plain branches. A boxed int unboxes
                    // to int? at the final cast.
                    type = Nullable.GetUnderlyingType(type) ?? type;
                    if (type.IsEnum)
                    {
                        return EnumUtils.GetEnumByName<T>(Read(section, name, defaultValue));
                    }
                    switch (Type.GetTypeCode(type))
                    {
                        case TypeCode.Boolean:
                            value = Convert.ToBoolean(Read(section, name, defaultValue));
                            break;
                        case TypeCode.Decimal:
                            value = Convert.ToDecimal(Read(section, name, defaultValue));
                            break;
                        case TypeCode.Double:
                            value = Convert.ToDouble(Read(section, name, defaultValue));
                            break;
                        case TypeCode.Int16:
                        case TypeCode.Int32:
                            value = Convert.ToInt32(Read(section, name, defaultValue));
                            break;
                        case TypeCode.Int64:
                            value = Convert.ToInt64(Read(section, name, defaultValue));
                            break;
                        // Strings pass through unchanged. For any unlisted type the final cast
                        // from string fails, and the catch returns defaultValue.
                        default:
                            value = Read(section, name, defaultValue);
                            break;
                    }
                    return (T)value;
                }
                catch
                {
                    return defaultValue;
                }
            }
            private static string Read(string section, string name, object defaultValue)
            {
                try
                {
                    // The default is passed as text together with the ini path. If the call
                    // throws, the default's text is returned, so callers always receive a string.
                    return IniFileUtils.ReadValue(section, name, Convert.ToString(defaultValue), GetIniFileName());
                }
                catch
                {
                    return Convert.ToString(defaultValue);
                }
            }
            public static void WriteValue(string section, string name, object value)
            {
                try
                {
                    // Serializes the value with Convert.ToString and writes it. Failures are
                    // ignored silently, so callers cannot tell whether the value was stored.
                    IniFileUtils.WriteValue(section, name, Convert.ToString(value), GetIniFileName());
                }
                catch { }
            }
            public static void WriteValue(Control control, string name, object value)
            {
                // Uses the control's type name as the section, matching ReadValue(Control, ...).
                WriteValue(control.GetType().Name, name, Convert.ToString(value));
            }
            #endregion

            #region --- Internal Methods ---
            internal static string GetNumeroSerie()
            {
                // The terminal serial number lives under section Terminal, key NumeroSerie, with
                // an empty default. AppConfig.Ambiente.NumeroSerie caches the result.
                return Read("Terminal", "NumeroSerie", string.Empty);
            }
            internal static void SetNumeroSerie(string value)
            {
                // Writes the same entry. The copy cached by Ambiente.NumeroSerie is not updated
                // once it is non-empty.
                WriteValue("Terminal", "NumeroSerie", value);
            }
            #endregion
        }
        #endregion
        #endregion
    }
    #endregion
}
