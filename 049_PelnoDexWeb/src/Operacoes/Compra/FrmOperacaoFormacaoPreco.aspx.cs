/*
 * Drives a price-formation page for a purchase operation. Page_Load copies the liberation,
 * operation and origin-operation keys from the request into hidden fields, fills the header, sets
 * both grids' prefilters and picks which price-formation tab strip items to hide. Every later
 * handler reads those hidden fields, so they carry the page's state from one request to the next.
 * Product and packaging handlers wrap a looked-up packaging in an empty formation entity and send
 * it to the client through DC_Parser. The calculation handlers deserialize the client's JSON,
 * rebuild a context, relate average cost, run a BC_FormacaoPreco step and return the result, while
 * Confirmar and the simplified save persist data and close the popup.
 */
using Veltatec.Business;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {


        #region Validação Response

        /// <summary>
        /// Builds a new localized validation message on every read, taking its text from the
        /// HasCalculoSemEstoqueDevolucao constant's Locale and binding it to that constant's Field.
        /// Confirmar passes only its Message to each InserirNovoPisCofinsIpi call.
        /// </summary>
        private ValidationFieldMessageReadOnly ValidationHasCalculo
        {
            get { return DomainConstantsFactory.Localize(RH_FiscalConstants.HasCalculoSemEstoqueDevolucao.Locale).AsValidationFieldMessageReadOnly(RH_FiscalConstants.HasCalculoSemEstoqueDevolucao.Field); }
        }

        #endregion

        /// <summary>
        /// Holds a complete JavaScript statement, the call plus its semicolon, so it can be used
        /// directly as listener script text.
        /// </summary>
        const string BlurGenericListenerPadrao = "calcularFormacaoPrecoPadrao();";

        /// <summary>
        /// Same form as the constant above, but it calls calcularFormacaoPrecoSimples instead.
        /// </summary>
        const string BlurGenericListenerSimples = "calcularFormacaoPrecoSimples();";

        #region Controles

        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroPedido;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFornecedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;
        /// <summary>
        /// Filled from the request in Page_Load. Its value is passed back in every popup close and
        /// ParseToExtJS call. FormacaoPrecoSimplificadaSalvarEditar checks whether it is empty to
        /// choose between finishing the process and closing the popup.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenLiberacaoKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenLiberacaoPreFilters;
        /// <summary>
        /// Holds the operation key from the request. It is shown as the order number, filters the
        /// formations grid, decides whether simplified formations exist, and is sent as
        /// OperacaoPrimaryKey in every localize key list below.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacaoPrimaryKey;
        /// <summary>
        /// Holds the origin-operation key from the request. It filters the header search and the
        /// products grid, and drives the tax update and the recalculation in Confirmar, which
        /// refuses a blank value.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacaoOrigemPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFaturarTodos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAtualizarPrecosCompra;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.ColumnLayout ColumnLayout4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        /// <summary>
        /// Receives the products grid's prefilter as JSON from SetPreFilterGridProdutos. It must
        /// describe the same filter that UnBindGridProdutos adds on each load.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        /// <summary>
        /// Page_Load enables every item of this button's menu on each load, so any disabled state
        /// set earlier does not survive a reload.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuFormarPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel18;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcLockedGridPanel gridProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFormacoesPreco;
        /// <summary>
        /// Receives the formations grid's prefilter as JSON from SetPreFilterGridFormacoesPreco. It
        /// is keyed on the operation key rather than the origin key, matching
        /// UnBindGridFormacaoPreco.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridFormacoesPrecoHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
        protected global::Ext.Net.Toolbar toolBarPesquisaFormacaoPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesFormacaoPreco;
        protected global::Ext.Net.Menu menuAcoesFormacaoPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuEditarFormacaoPrecoItem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuExcluirFormacaoPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel19;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcLockedGridPanel gridFormacoesPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowFormacaoPrecoSimplificada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
        protected global::Ext.Net.Toolbar Toolbar2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarFormacaoPrecoSimplificada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarFormacaoPrecoSimplificada;
        protected global::Ext.Net.TabPanel tabPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel11;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoValorSimplificadaAnterior;
        protected global::Ext.Net.CompositeField CompositeField84;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIpiPercentualSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIpiValorSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasValorSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteValorSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsStValorSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoSimplificadaAnterior;
        protected global::Ext.Net.CompositeField CompositeField80;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPercentualSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpValorSimplificadaAnterior;
        protected global::Ext.Net.CompositeField cmpPrecoVendaSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaSimplificadaAnterior;
        protected global::Ext.Net.CompositeField cmpPrecoVendaTabelaDoisSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaTabelaDoisSimplificadaAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
        protected global::Ext.Net.CompositeField CompositeField78;
        /// <summary>
        /// This field's Value, the description box's Text and cmbEmbalagensFormacaoSimplificada's
        /// Value build the stock-location error message that ChangeEmbalagemSimplificada throws.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemFormacaoSimplificada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemFormacaoSimplificadaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEmbalagensFormacaoSimplificada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFormacaoPrecoSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacaoItemSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEditarFormacaoPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoValorSimplificadaNovo;
        protected global::Ext.Net.CompositeField CompositeField83;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIpiPercentualSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIpiValorSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasValorSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteValorSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsStValorSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoSimplificadaNovo;
        protected global::Ext.Net.CompositeField CompositeField35;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPercentualSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpValorSimplificadaNovo;
        protected global::Ext.Net.CompositeField CompositeField77;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaSugeridoSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaSimplificadaNovo;
        protected global::Ext.Net.CompositeField cmpPrecoVendaTabelaDoisSimplificadaNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaTabelaDoisSimplificadaNovo;
        protected global::Ext.Net.CompositeField CompositeField79;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnCalcularValoresSimplificadaNovo;
        /// <summary>
        /// Its current text is the composite format template read by VendaPrecoSemCusto, and
        /// Page_Load then overwrites the text with the formatted monetary result.
        /// </summary>
        protected global::Ext.Net.DisplayField DisplayField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarFormacaoPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarFormacaoPreco;
        /// <summary>
        /// Page_Load hides different tab strip items here depending on whether the operation
        /// already has stored simplified price formations.
        /// </summary>
        protected global::Ext.Net.TabPanel tabPanelFormacaoPreco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelFormacaoPrecoAnterior;
        protected global::Ext.Net.ColumnLayout ColumnLayout2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlImpostoEntradaAnterior;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraAnterior;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteEntradaValorAnterior;
        protected global::Ext.Net.Image PImage1;
        protected global::Ext.Net.CompositeField CompositeField5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasEntradaValorAnterior;
        protected global::Ext.Net.Image PImage2;
        protected global::Ext.Net.CompositeField CompositeField6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoEntradaValorAnterior;
        protected global::Ext.Net.Image PImage3;
        protected global::Ext.Net.CompositeField CompositeField8;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField7;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsEntradaValorAnterior;
        protected global::Ext.Net.Image PImage4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsEntradaAnterior;
        protected global::Ext.Net.CompositeField CompositeField100;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsDesoneradoEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsDesoneradoEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField10;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField11;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPautaEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField38;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField37;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField9;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStEntradaValorAnterior;
        protected global::Ext.Net.Image PImage5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsStEntradaAnterior;
        protected global::Ext.Net.CompositeField CompositeField12;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiEntradaValorAnterior;
        protected global::Ext.Net.Image Image1;
        protected global::Ext.Net.CompositeField CompositeField14;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisEntradaValorAnterior;
        protected global::Ext.Net.Image PImage6;
        protected global::Ext.Net.CompositeField CompositeField13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsEntradaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsEntradaValorAnterior;
        protected global::Ext.Net.Image PImage7;
        protected global::Ext.Net.CompositeField CompositeField72;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteFaturamentoEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField91;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostosFaturamentoEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField92;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrosFaturamentoEntradaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField15;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::Ext.Net.CompositeField CompositeField25;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostoRendaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostoRendaValorAnterior;
        protected global::Ext.Net.Image PImage8;
        protected global::Ext.Net.CompositeField CompositeField26;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCsllPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCsllValorAnterior;
        protected global::Ext.Net.Image PImage9;
        protected global::Ext.Net.CompositeField CompositeField27;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCppPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCppValorAnterior;
        protected global::Ext.Net.Image PImage10;
        protected global::Ext.Net.CompositeField CompositeField17;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField16;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsSaidaValorAnterior;
        protected global::Ext.Net.Image PImage11;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsSaidaAnterior;
        protected global::Ext.Net.CompositeField CompositeField19;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField20;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPautaSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField39;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField18;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField36;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField21;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiSaidaValorAnterior;
        protected global::Ext.Net.CompositeField CompositeField23;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisSaidaValorAnterior;
        protected global::Ext.Net.Image PImage12;
        protected global::Ext.Net.CompositeField CompositeField22;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsSaidaPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsSaidaValorAnterior;
        protected global::Ext.Net.Image PImage13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected global::Ext.Net.CompositeField CompositeField28;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCustoFuncionalPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCustoFuncionalValorAnterior;
        protected global::Ext.Net.Image PImage14;
        protected global::Ext.Net.CompositeField CompositeField29;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoValorAnterior;
        protected global::Ext.Net.Image PImage15;
        protected global::Ext.Net.CompositeField CompositeField30;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroValorAnterior;
        protected global::Ext.Net.Image PImage16;
        protected global::Ext.Net.CompositeField CompositeField90;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroAtacadoPercentualAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroAtacadoValorAnterior;
        protected global::Ext.Net.Image Image19;
        protected global::Ext.Net.CompositeField CompositeField31;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaAnterior;
        protected global::Ext.Net.CompositeField CompositeField85;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQtdeMinimaPrecoAtacadoAnterior;
        protected global::Ext.Net.CompositeField CompositeField87;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoAtacadoAnterior;
        protected global::Ext.Net.CompositeField CompositeField24;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoEquilibrioFiscalAnterior;
        protected global::Ext.Net.CompositeField CompositeField32;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoEquilibrioAnterior;
        protected global::Ext.Net.CompositeField CompositeField34;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpAnterior;
        protected global::Ext.Net.CompositeField CompositeField81;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPrecoCompraAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelFormacaoPrecoNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlTabelaPreco;
        protected global::Ext.Net.ColumnLayout ColumnLayout5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel20;
        protected global::Ext.Net.CompositeField CompositeField86;
        /// <summary>
        /// Together with txtProdutoEmbalagemDescricao and cmbEmbalagens, this field supplies the
        /// values reported when ChangeEmbalagem turns a CoreExeption into a stock-location error.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        /// <summary>
        /// Page_Load sets Editable to true on every load. Its Value is the packaging reported in
        /// ChangeEmbalagem's error message.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEmbalagens;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel21;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraAtualDisplayNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoAtualDisplayNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel22;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaAtualDisplayNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEstoqueAtualDisplayNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlValores;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenIsValoresCalculadosNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacaoItemNovo;
        protected global::Ext.Net.ColumnLayout ColumnLayout3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlImpostoEntradaNovo;
        protected global::Ext.Net.CompositeField CompositeField40;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraNovo;
        protected global::Ext.Net.CompositeField CompositeField41;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteEntradaValorNovo;
        protected global::Ext.Net.Image Image2;
        protected global::Ext.Net.CompositeField CompositeField42;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasEntradaValorNovo;
        protected global::Ext.Net.Image Image3;
        protected global::Ext.Net.CompositeField CompositeField43;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoEntradaValorNovo;
        protected global::Ext.Net.Image Image4;
        protected global::Ext.Net.CompositeField CompositeField44;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField99;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsDesoneradoEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsDesoneradoEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField45;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsEntradaValorNovo;
        protected global::Ext.Net.Image Image5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsEntradaNovo;
        protected global::Ext.Net.CompositeField CompositeField46;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField47;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPautaEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField48;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField49;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField50;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStEntradaValorNovo;
        protected global::Ext.Net.Image Image6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsStEntradaNovo;
        protected global::Ext.Net.CompositeField CompositeField51;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiEntradaValorNovo;
        protected global::Ext.Net.Image Image7;
        protected global::Ext.Net.CompositeField CompositeField52;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisEntradaValorNovo;
        protected global::Ext.Net.Image Image8;
        protected global::Ext.Net.CompositeField CompositeField53;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsEntradaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsEntradaValorNovo;
        protected global::Ext.Net.Image Image9;
        protected global::Ext.Net.CompositeField CompositeField93;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteFaturamentoEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField94;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostosFaturamentoEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField95;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrosFaturamentoEntradaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField54;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        protected global::Ext.Net.CompositeField CompositeField55;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostoRendaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostoRendaValorNovo;
        protected global::Ext.Net.Image Image10;
        protected global::Ext.Net.CompositeField CompositeField56;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCsllPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCsllValorNovo;
        protected global::Ext.Net.Image Image11;
        protected global::Ext.Net.CompositeField CompositeField57;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCppPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCppValorNovo;
        protected global::Ext.Net.Image Image12;
        protected global::Ext.Net.CompositeField CompositeField58;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField59;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsSaidaValorNovo;
        protected global::Ext.Net.Image Image13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsSaidaNovo;
        protected global::Ext.Net.CompositeField CompositeField60;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField61;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPautaSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField62;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField63;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField64;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField65;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiSaidaValorNovo;
        protected global::Ext.Net.CompositeField CompositeField66;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisSaidaValorNovo;
        protected global::Ext.Net.Image Image14;
        protected global::Ext.Net.CompositeField CompositeField67;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsSaidaPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsSaidaValorNovo;
        protected global::Ext.Net.Image Image15;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
        protected global::Ext.Net.CompositeField CompositeField68;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCustoFuncionalPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCustoFuncionalValorNovo;
        protected global::Ext.Net.Image Image16;
        protected global::Ext.Net.CompositeField CompositeField69;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoValorNovo;
        protected global::Ext.Net.Image Image17;
        protected global::Ext.Net.CompositeField CompositeField70;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroValorNovo;
        protected global::Ext.Net.Image Image18;
        protected global::Ext.Net.CompositeField CompositeField33;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroAtacadoPercentualNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroAtacadoValorNovo;
        protected global::Ext.Net.Image Image20;
        protected global::Ext.Net.CompositeField CompositeField71;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaSugeridoNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaNovo;
        protected global::Ext.Net.CompositeField CompositeField88;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQtdeMinimaPrecoAtacadoNovo;
        protected global::Ext.Net.CompositeField CompositeField89;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoAtacadoSugeridoNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoAtacadoNovo;
        protected global::Ext.Net.CompositeField CompositeField73;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoEquilibrioFiscalNovo;
        protected global::Ext.Net.CompositeField CompositeField74;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoEquilibrioNovo;
        protected global::Ext.Net.CompositeField CompositeField75;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpNovo;
        protected global::Ext.Net.CompositeField CompositeField82;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPrecoCompraNovo;
        protected global::Ext.Net.CompositeField CompositeField76;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnCalcularValoresNovo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnManterPrecoAtual;
        protected global::Ext.Net.DisplayField DisplayField7;

        #endregion




        #region Métodos

        /// <summary>
        /// Evento Load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Redirect();


            // All keys below (liberation, operation, origin operation) are looked up by name in
            // this request's parameter collection.
            DataSourceRequest request = HttpContext.Current.GetBaseRequest().GetDataSourceRequest();

            // The key is copied before it is checked, so the hidden field holds whatever the
            // request carried, even an empty value.
            this.HiddenLiberacaoKey.Value = request.Parameters[LiberacaoKey];

            // Only a non-blank key is released. Any exception from LiberarChave is caught and
            // discarded, so the page keeps loading whether or not the release succeeded.
            if (!this.HiddenLiberacaoKey.ICheckNullOrWhiteSpace())
                try
                {
                    new CL_Liberacao().LiberarChave(request.Parameters[LiberacaoKey]);
                }
                catch
                { }


            Redirect();


            // From here on, the code reads these hidden fields rather than the request, so they
            // must be set before the header search and the prefilters.
            this.hiddenOperacaoOrigemPrimaryKey.Value = request.Parameters[OperacaoOrigemPrimaryKey];
            this.hiddenOperacaoPrimaryKey.Value = request.Parameters[OperacaoPrimaryKey];

            // A fresh request with a single EqualTo filter matching the faturamento key against
            // the origin-operation key limits the header search to that one origin operation.
            DataSourceRequest requestItens = new DataSourceRequest();
            Filter filterOperacao = new Filter(DomainConstantsFactory.Localize(LF_CompraConstants.Factory.FilterFaturamentoPrimaryKey.Locale), LF_CompraConstants.Factory.FilterFaturamentoPrimaryKey, Filter.OperatorsFilter.EqualTo, this.hiddenOperacaoOrigemPrimaryKey.Value);
            requestItens.Filters.Add(filterOperacao);

            // The header uses only the first entity of this result for both the code and the
            // supplier.
            ListReadOnlySimpleReturn listResult = new CL_FormacaoPreco().SearchColetivoInfo(requestItens);

            // First() throws InvalidOperationException when the search returns nothing, so the
            // page only loads if the origin key matches at least one record.
            this.txtCodigo.Value = listResult.Entities.First().PrimaryKey;
            // The order-number box shows the operation key itself, not a value from the search
            // result.
            this.txtNumeroPedido.Value = this.hiddenOperacaoPrimaryKey.Value;
            this.txtFornecedor.Value = listResult.Entities.First().FornecedorDescricao;

            // Both prefilters are built from the hidden keys assigned above, which is why these
            // calls come after those assignments.
            this.SetPreFilterGridProdutos();
            this.SetPreFilterGridFormacoesPreco();

            // These hidden fields receive the IDs of the Novo price controls as plain strings, not
            // the controls' values.
            this.hiddenPrecoCompraDisplay.Value = "txtPrecoCompraNovo";
            this.hiddenPrecoVendaDisplay.Value = "txtPrecoVendaNovo";
            this.hiddenTabelaDois.Value = "txtPrecoVendaTabelaDoisNovo";

            // HideTabStripItems(0, 0) is called when at least one simplified formation is stored
            // for the operation, and HideTabStripItems(1) when none is, so each case hides a
            // different set of tab strip items.
            if (SearchEntities<BS_OperacaoFormacaoPrecoSimplificado>(BS_OperacaoFormacaoPrecoSimplificado.Factory.OperacaoPrimaryKey, this.hiddenOperacaoPrimaryKey.Value).Any())
                this.tabPanelFormacaoPreco.HideTabStripItems(0, 0);
            else
                this.tabPanelFormacaoPreco.HideTabStripItems(1);

            // Each menu item is cast to ComponentBase by the foreach, so an item of another type
            // would make the loop throw InvalidCastException.
            foreach (ComponentBase item in btnAcoes.Menu.Items)
                item.Enable();

            // VendaPrecoSemCusto formats the field's current text with VendaPreco(). The result
            // gets Localize() and a space in front, goes through FormatarMonetario, and then
            // replaces the same text it was built from.
            this.DisplayField1.Text = StringFormattingConstants.FormatarMonetario(DomainConstantsFactory.Localize() + " " + VendaPrecoSemCusto());


            // The simplified window, its panel and each of its composite fields are localized one
            // by one. A control left out of this list keeps its unlocalized resources.
            this.windowFormacaoPrecoSimplificada.SetLocalizeResource();

            this.CompositeField78.SetLocalizeResource();
            this.pnlFormacaoPrecoSimplificadaNovo.SetLocalizeResource();
            this.CompositeField84.SetLocalizeResource();
            this.CompositeField80.SetLocalizeResource();
            this.cmpPrecoVendaSimplificadaAnterior.SetLocalizeResource();
            this.cmpPrecoVendaTabelaDoisSimplificadaAnterior.SetLocalizeResource();
            this.CompositeField83.SetLocalizeResource();
            this.CompositeField35.SetLocalizeResource();
            this.CompositeField77.SetLocalizeResource();
            this.cmpPrecoVendaTabelaDoisSimplificadaNovo.SetLocalizeResource();

            // The packaging combo is made editable on every load, not only the first.
            this.cmbEmbalagens.Editable = true;
        }

        /// <summary>
        /// Assembles one EqualTo filter on FilterOperacaoFormacaoPrecoPrimarykey against the
        /// origin-operation key and stores it as JSON. If UnBindGridProdutos changes its filter,
        /// this one must change with it.
        /// </summary>
        private void SetPreFilterGridProdutos()
        {
            this.gridProdutosHiddenPreFilters.Value = BSFilterFactory.Assemble(DomainConstantsFactory.Localize(LF_CompraConstants.Factory.FilterOperacaoFormacaoPrecoPrimarykey.Locale),
                                                    LF_CompraConstants.Factory.FilterOperacaoFormacaoPrecoPrimarykey,
                                                    Filter.OperatorsFilter.EqualTo,
                                                    this.hiddenOperacaoOrigemPrimaryKey.Value).ToJson();
        }

        /// <summary>
        /// Same pattern as SetPreFilterGridProdutos, but it filters FilterOperacaoItemPrimaryKey
        /// against the operation key, matching UnBindGridFormacaoPreco.
        /// </summary>
        private void SetPreFilterGridFormacoesPreco()
        {
            this.gridFormacoesPrecoHiddenPreFilters.Value = BSFilterFactory.Assemble(DomainConstantsFactory.Localize(LF_CompraConstants.Factory.FilterOperacaoItemPrimaryKey.Locale),
                                                    LF_CompraConstants.Factory.FilterOperacaoItemPrimaryKey,
                                                    Filter.OperatorsFilter.EqualTo,
                                                    this.hiddenOperacaoPrimaryKey.Value).ToJson();
        }

        #endregion

        #region Controls Events
        #endregion

        #region DirectMethod

        #region Confirmar

        /// <summary>
        /// Runs in a fixed order: entry taxation is updated for the flagged formation rows, the
        /// origin operation's values are recalculated, and the popup is closed with a key that
        /// depends on whether simplified formations exist.
        /// </summary>
        protected void Confirmar(object sender, GenericUpdateListenerArgs e)
        {
            // A blank origin key stops the method with a localized CoreExeption before anything is
            // read or written.
            if (ICheckNullOrWhiteSpace(this.hiddenOperacaoOrigemPrimaryKey.Value))
                throw new CoreExeption(DomainConstantsFactory.Localize("A chave da operação de origem não pode ser vazia.", false));

            // Loads every stored BS_OperacaoFormacaoPreco whose operation key equals the origin
            // key, converted with AsLong; the empty request adds no other filter.
            DataSourceRequest request = new DataSourceRequest();
            ListReadOnlySimpleReturn result = new CL_FormacaoPreco().SearchEntities<BS_OperacaoFormacaoPreco>(request, BS_OperacaoFormacaoPreco.Factory.OperacaoPrimaryKey, this.hiddenOperacaoOrigemPrimaryKey.Value.AsLong());

            if (result.Entities.Any())
            {
                // Only rows flagged AtualizarTributacaoEntrada receive new PIS/COFINS/IPI
                // taxation, and ToList materializes them before the loop. For example, three rows
                // of which one is flagged lead to exactly one InserirNovoPisCofinsIpi call.
                var listOperacaoFormacaoPreco = result.Entities.Where(x => x.AtualizarTributacaoEntrada).ToList();

                foreach (BS_OperacaoFormacaoPreco operacaoFormacaoPreco in listOperacaoFormacaoPreco)
                {
                    // The product is re-read by the primary key taken from the row's packaging, so
                    // the tax insert works with the stored product rather than the nested object.
                    BS_Produto produto = SearchEntity<BS_Produto>(BS_Produto.Factory.PrimaryKey, operacaoFormacaoPreco.ProdutoEmbalagem.Produto.PrimaryKey);

                    // Every insert receives the same localized validation message text from
                    // ValidationHasCalculo.
                    new BC_Tributacao().InserirNovoPisCofinsIpi(operacaoFormacaoPreco, produto, ValidationHasCalculo.Message);
                }
            }

            // The recalculation runs after all taxation inserts and also when no row matched,
            // using the origin key converted through ToObject<long>.
            new BC_Operacao().RecalcularValores(this.hiddenOperacaoOrigemPrimaryKey.ToObject<long>());




            // When simplified formations exist for the operation, OperacaoPrimaryKey in the close
            // parameters is the origin key, and the early return skips the second close.
            if (SearchEntities<BS_OperacaoFormacaoPrecoSimplificado>(BS_OperacaoFormacaoPrecoSimplificado.Factory.OperacaoPrimaryKey, this.hiddenOperacaoPrimaryKey.Value).Any())
            {
                Response.AddJavaScriptClosePopup(this.HiddenLiberacaoKey.Value, VendaKeys.OperacaoPrimaryKey + "=" + this.hiddenOperacaoOrigemPrimaryKey.Value, 1500);
                return;
            }

            // Without simplified formations, the close parameters carry the operation key instead.
            // Both paths pass the liberation key and the same 1500 value.
            Response.AddJavaScriptClosePopup(this.HiddenLiberacaoKey.Value, VendaKeys.OperacaoPrimaryKey + "=" + this.hiddenOperacaoPrimaryKey.Value, 1500);
        }


        #endregion

        /// <summary>
        /// Uses DisplayField1's current text as a composite format string, with VendaPreco() as
        /// argument {0}. For example, a text of "Venda: {0}" with VendaPreco() giving 12,50 yields
        /// "Venda: 12,50". A text without placeholders comes back unchanged, and unbalanced braces
        /// make string.Format throw FormatException.
        /// </summary>
        private string VendaPrecoSemCusto()
        {

            return string.Format(this.DisplayField1.Text, VendaPreco());


        }

        #region Unbind Grid

        protected void UnBindGridProdutos(DataSourceRequest request)
        {
            // requestItens is the same object as the incoming request, so the origin-key filter
            // added below also stays on the caller's request.
            DataSourceRequest requestItens = request;
            Filter filterOperacao = new Filter(DomainConstantsFactory.Localize(LF_CompraConstants.Factory.FilterOperacaoFormacaoPrecoPrimarykey.Locale), LF_CompraConstants.Factory.FilterOperacaoFormacaoPrecoPrimarykey, Filter.OperatorsFilter.EqualTo, this.hiddenOperacaoOrigemPrimaryKey.Value);
            requestItens.Filters.Add(filterOperacao);

            // SearchColetivoInfo is called with true here, unlike the header search in Page_Load,
            // which omits the flag.
            ListReadOnlySimpleReturn listResult = new CL_FormacaoPreco().SearchColetivoInfo(requestItens, true);

            this.gridProdutos.SetLocal();
            // Rows that DistinctEntityProduto treats as equal collapse into one. For example, two
            // rows for the same product give a single grid row. The grid is switched to local data
            // before the source is set.
            this.gridProdutos.SetSource(listResult.Entities.Distinct(new DistinctEntityProduto()));
        }

        /// <summary>
        /// Adds the operation-key filter to the incoming request, registers the same key in a
        /// FilterLocalizeObject, and loads rows through GetPrecoMedioCustoAtual with
        /// DescricaoPrincipal set. These rows are not deduplicated.
        /// </summary>
        protected void UnBindGridFormacaoPreco(DataSourceRequest request)
        {
            DataSourceRequest requestItens = request;
            Filter filterOperacaoItem = new Filter(DomainConstantsFactory.Localize(LF_CompraConstants.Factory.FilterOperacaoItemPrimaryKey.Locale), LF_CompraConstants.Factory.FilterOperacaoItemPrimaryKey, Filter.OperatorsFilter.EqualTo, this.hiddenOperacaoPrimaryKey.Value);
            requestItens.Filters.Add(filterOperacaoItem);

            #region FilterLocalizeObject

            // The localize object carries the operation key under the same constant as the filter,
            // so both inputs to GetPrecoMedioCustoAtual refer to one operation.
            FilterLocalizeObject filterLocalizeObject = new FilterLocalizeObject()
            .AddLocalizeObject(LF_CompraConstants.Factory.FilterOperacaoItemPrimaryKey, this.hiddenOperacaoPrimaryKey.Value);

            #endregion

            ListReadOnlySimpleReturn listResult = new CL_FormacaoPreco().GetPrecoMedioCustoAtual(filterLocalizeObject, requestItens, DescricaoPrincipal: true);

            this.gridFormacoesPreco.SetLocal();
            this.gridFormacoesPreco.SetSource(listResult.Entities);
        }

        #endregion

        #region AddNew

        /// <summary>
        /// Reads the product key from the grid record and prepares a delegator core. The core's
        /// GetProgramaBase lambda looks up the program by URLBase only when invoked and yields the
        /// first match or null.
        /// </summary>
        protected void AddNew(object sender, GenericUpdateListenerArgs e)
        {
            long Produto = e.Record.Value<long>(LF_CompraConstants.Factory.OperacaoFormacaoPrecoSaldo_Produto);

            DC_FormacaoPreco classDelegator = new DC_FormacaoPreco();
            BS_FormacaoPreco entity = new BS_FormacaoPreco();

            DC_Parser classParser = new DC_Parser();
            DC_Serializer classSerializer = new DC_Serializer();

            Core lCore = new Core()
            {
                GetProgramaBase = () =>
                {
                    return SearchEntities<BS_Programa>(BS_Programa.Factory.Path, URLBase).FirstOrDefault();
                },
                LastAccess = LastAccess,
                FilterPreSearh = null
            };

            classDelegator.SetCurrentCore(lCore);

            // The packaging is always the product's one with Quantidade 1, whichever packaging the
            // grid row came from.
            entity.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.Produto, Produto, BS_ProdutoEmbalagem.Factory.Quantidade, 1);

            // The last-sale time is stamped with the server's local DateTime.Now.
            entity.SetDataHoraUltimaVenda(DateTime.Now);

            // Sends the entity with no related object and no localize keys, unlike
            // FillWithProduto.
            classParser.ParseToExtJS(entity);
        }

        #endregion

        #region FillWithProduto

        /// <summary>
        /// Same setup as AddNew. The parse call also passes the packaging as a related object under
        /// its property name, together with URLBase, the liberation key and three localize keys.
        /// </summary>
        protected void FillWithProduto(object sender, GenericUpdateListenerArgs e)
        {
            long Produto = e.Record.Value<long>(LF_CompraConstants.Factory.OperacaoFormacaoPrecoSaldo_Produto);

            DC_FormacaoPreco classDelegator = new DC_FormacaoPreco();
            BS_FormacaoPreco entity = new BS_FormacaoPreco();

            DC_Parser classParser = new DC_Parser();
            DC_Serializer classSerializer = new DC_Serializer();

            Core lCore = new Core()
            {
                GetProgramaBase = () =>
                {
                    return SearchEntities<BS_Programa>(BS_Programa.Factory.Path, URLBase).FirstOrDefault();
                },
                LastAccess = LastAccess,
                FilterPreSearh = null
            };

            classDelegator.SetCurrentCore(lCore);

            entity.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.Produto, Produto, BS_ProdutoEmbalagem.Factory.Quantidade, 1);

            entity.SetDataHoraUltimaVenda(DateTime.Now);


            // The localize keys carry the operation key, the packaging's product key and the
            // origin key, so the client structure is built for this operation pair and product.
            classParser.ParseToExtJS(entity, entity.ProdutoEmbalagem
                                                , nameof(entity.ProdutoEmbalagem)
                                                , URLBase
                                                , this.HiddenLiberacaoKey.Value
                                                , new[]
                                                {
                                                    new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value }
                                                , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = entity.ProdutoEmbalagem.Produto.PrimaryKey }
                                                , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value }
                                                });
        }

        #endregion

        /// <summary>
        /// Recalculates a formation from the client's screen entity. If a packaging swap is flagged
        /// while stock control is on and a current entity was sent, it returns that current entity
        /// instead.
        /// </summary>
        public void CalculaValores(object sender, GenericUpdateListenerArgs e)
        {

            // The Atual payload is deserialized and kept only if the result is a BS_FormacaoPreco.
            // A null result fails the is test and leaves EntityAtual null. The payload is
            // deserialized twice, once for the test and once for the value.
            DC_Serializer serializer = new DC_Serializer();

            //Importante Verificar se o atual está vazio porque quando o estoque é ativo ele sempre envia o da operação Atual
            var EntityAtual = serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.Atual, false)]) is BS_FormacaoPreco ? serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.Atual, false)]) : null;
            // The OperacaoItem payload is the screen's entity. It seeds the context and later
            // supplies PrecoCompraDisplay.
            var EntityOperacaoItem = serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.OperacaoItem, false)]);


            // Each step takes the previous output: the context is rebuilt from the screen entity,
            // average cost is related, then CalculaValores produces the result. Reordering them
            // would calculate from an unrelated context.
            var Context = new BC_Operacao().RecriarContextoFormacaoPreco(EntityOperacaoItem);

            Context = new BC_FormacaoPreco().RelacionarPrecoMedioCustoPrecoMedioCustoItem(Context);

            var formacaoPreco = new BC_FormacaoPreco().CalculaValores(Context);

            // Right after the parser is created, the calculated result's PrecoCompraDisplay is
            // overwritten with the screen's value, so the purchase price typed on screen is what
            // the client gets back.
            DC_Parser parse = new DC_Parser();
            //Mantém o preco de Compra proveniente da tela
            formacaoPreco.PrecoCompraDisplay = EntityOperacaoItem.PrecoCompraDisplay;
            //Mudança na troca da embalagem
            if (Convert.ToBoolean(e.ExtraParamsPopup[nameof(this.hiddenTrocaItem)]))
            {
                // This branch is taken only when the hiddenTrocaItem popup value converts to true,
                // stock control is on, and EntityAtual is not blank. Convert.ToBoolean gives false
                // for null and throws FormatException for text other than true or false.
                if (recalculaEstoque)
                {
                    // A missing current entity skips the swap, so the normal calculated result is
                    // returned instead.
                    if (!EntityAtual.ICheckNullOrWhiteSpace())
                    {
                        formacaoPreco.MarkUpCorrigido = decimal.Zero;
                        //se não preenche com os dados da troca
                        EntityOperacaoItem = EntityAtual;


                        // GenerateStructureObject builds the popup structure from
                        // ObjectProperties, so pointing it at the current entity makes the client
                        // show that entity rather than the calculation.
                        serializer.ObjectProperties = EntityOperacaoItem;


                        // The early return also skips the margin step below, so a swapped response
                        // carries no recalculated margin.
                        parse.ParseToExtJS(structurePopup: serializer.GenerateStructureObject());
                        return;

                    }


                }
            }

            // The margin is derived from the calculated PrecoCusto. nameof passes the literal
            // "formacaoPreco" as the target name.
            Margem.SetMargemPrecoCusto(formacaoPreco.PrecoCusto, formacaoPreco, nameof(formacaoPreco));


            parse.ParseToExtJS(formacaoPreco);
        }



        /// <summary>
        /// Reads PreferenciasOperacao.ControlaEstoque on every access without caching, so a changed
        /// preference affects the very next calculation.
        /// </summary>
        private bool recalculaEstoque
        {
            get
            {
                return PreferenciasOperacao.ControlaEstoque;
            }
        }

        /// <summary>
        /// Follows CalculaValores step by step but calls CalculaImpostosSAIDA as the calculation.
        /// The purchase-price restore, the swap rule and the margin step are the same.
        /// </summary>
        public void CalculaImpostosFormacaoPrecoEntrada(object sender, GenericUpdateListenerArgs e)
        {

            DC_Serializer serializer = new DC_Serializer();

            //Importante Verificar se o atual está vazio porque quando o estoque é ativo ele sempre envia o da operação Atual
            var EntityAtual = serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.Atual, false)]) is BS_FormacaoPreco ? serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.Atual, false)]) : null;
            // As in CalculaValores, this screen entity both builds the context and provides
            // PrecoCompraDisplay for the result.
            var EntityOperacaoItem = serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.OperacaoItem, false)]);

            var Context = new BC_Operacao().RecriarContextoFormacaoPreco(EntityOperacaoItem);

            Context = new BC_FormacaoPreco().RelacionarPrecoMedioCustoPrecoMedioCustoItem(Context);

            // CalculaImpostosSAIDA receives the context only after average cost has been related
            // to it.
            var formacaoPreco = new BC_FormacaoPreco().CalculaImpostosSAIDA(Context);

            DC_Parser parse = new DC_Parser();
            //Mantém o preco de Compra proveniente da tela
            formacaoPreco.PrecoCompraDisplay = EntityOperacaoItem.PrecoCompraDisplay;
            //Mudança na troca da embalagem
            if (Convert.ToBoolean(e.ExtraParamsPopup[nameof(this.hiddenTrocaItem)]))
            {
                // The same three conditions as in CalculaValores decide whether EntityAtual's
                // structure replaces the calculated entity in the response.
                if (recalculaEstoque)
                {
                    if (!EntityAtual.ICheckNullOrWhiteSpace())
                    {
                        formacaoPreco.MarkUpCorrigido = decimal.Zero;
                        //se não preenche com os dados da troca
                        EntityOperacaoItem = EntityAtual;


                        serializer.ObjectProperties = EntityOperacaoItem;


                        parse.ParseToExtJS(structurePopup: serializer.GenerateStructureObject());
                        return;

                    }


                }
            }

            // Reached only when no swap happened. The margin then uses the PrecoCusto returned by
            // CalculaImpostosSAIDA.
            Margem.SetMargemPrecoCusto(formacaoPreco.PrecoCusto, formacaoPreco, nameof(formacaoPreco));

            parse.ParseToExtJS(formacaoPreco);
        }
        #endregion

        /// <summary>
        /// Recomputes the price table after one area of it changed. The area code selects which
        /// extra normalization or desoneração step runs, and a keep-current-price flag can replace
        /// the result with a fresh CalculaValores or with the current entity.
        /// </summary>
        public void AlterarTabelaValoresFormacaoPreco(object sender, GenericUpdateListenerArgs e)
        {
            try
            {


                // IsManterPrecoAtual starts from the manterPrecoAtual popup value, and the switch
                // below can only turn it on for the two faturamento areas.
                DC_Serializer serializer = new DC_Serializer();

                //Importante Verificar se o atual está vazio porque quando o estoque é ativo ele sempre envia o da operação Atual
                bool IsManterPrecoAtual = Convert.ToBoolean(e.ExtraParamsPopup[DomainConstantsFactory.Localize(nameof(this.manterPrecoAtual), false)]);
                // Unlike the other calculation handlers, Atual is deserialized here without a type
                // check, so EntityAtual holds whatever the serializer returns.
                var EntityAtual = serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.Atual, false)]);
                // The OperacaoItem key is built with LocalizeOld while every other key uses
                // Localize, so the client must send this payload under that older key.
                var EntityOperacaoItemNovo = serializer.DeserializeJsonStructure<BS_FormacaoPreco>(e.ExtraParamsPopup[DomainConstantsFactory.LocalizeOld(BS_FormacaoPreco.Factory.OperacaoItem, false)]);

                // A false HasLastAccess value clears the flag on the screen entity before the
                // context is built. A true value leaves the entity as deserialized.
                if (!Convert.ToBoolean(e.ExtraParamsPopup[DomainConstantsFactory.Localize("HasLastAccess", false)]))
                    EntityOperacaoItemNovo.SetHasLastAccess(false);

                // The override applies only while the flag is false. The area code is read with
                // Convert.ToByte, which throws OverflowException above 255 and FormatException for
                // non-numeric text. Any area other than the two below, including
                // ALTERADA_FORMACAO_PRECO, leaves the flag false.
                if (!IsManterPrecoAtual)
                    switch ((LF_CompraConstants.TabelaAreaAlterada)Convert.ToByte(e.ExtraParamsPopup[DomainConstantsFactory.Localize(LF_CompraConstants.Factory.TabelaAreaAlterada.Locale)]))
                    {
                        case LF_CompraConstants.TabelaAreaAlterada.ALTERADA_FATURAMENTO_SAIDA:
                            // Example: with the saída area and the chkManterPrecoAtualSaida value
                            // "True", IsManterPrecoAtual becomes true and the CalculaValores
                            // branch runs later.
                            IsManterPrecoAtual = Convert.ToBoolean(e.ExtraParamsPopup[DomainConstantsFactory.Localize(nameof(this.chkManterPrecoAtualSaida), false)]);
                            break;
                        case LF_CompraConstants.TabelaAreaAlterada.ALTERADA_FATURAMENTO_ENTRADA:
                            // The entry area reads its own checkbox, chkManterPrecoAtualEntrada,
                            // so each faturamento area keeps an independent choice.
                            IsManterPrecoAtual = Convert.ToBoolean(e.ExtraParamsPopup[DomainConstantsFactory.Localize(nameof(this.chkManterPrecoAtualEntrada), false)]);
                            break;
                    }

                // The context comes from the screen entity after the HasLastAccess adjustment, so
                // that adjustment takes part in every step below.
                var Context = new BC_Operacao().RecriarContextoFormacaoPreco(EntityOperacaoItemNovo);

                Context = new BC_FormacaoPreco().RelacionarPrecoMedioCustoPrecoMedioCustoItem(Context);
                // AlterarTabelaValores is the base result that the area branches below adjust.
                BS_FormacaoPreco formacaoPreco = new BC_FormacaoPreco().AlterarTabelaValores(Context);

                // Base table values from the current entity are applied right away, before any
                // area-specific step.
                formacaoPreco.SetValoresBaseTabelaPreco(EntityAtual);

                // Each area comparison re-reads and re-converts the same TabelaAreaAlterada popup
                // value, so all the checks agree on one area.
                if (LF_CompraConstants.TabelaAreaAlterada.ALTERADA_FORMACAO_PRECO ==
                    (LF_CompraConstants.TabelaAreaAlterada)Convert.ToByte(e.ExtraParamsPopup[DomainConstantsFactory.Localize(LF_CompraConstants.Factory.TabelaAreaAlterada.Locale)]))
                {

                    // The stored formation is read by the primary key sent from the popup,
                    // converted with Convert.ToInt64. Its PrecoCompraDisplay is the value later
                    // copied onto the result.
                    BS_FormacaoPreco formacaoPrecoTela = AbstractionFactoryExtensions.SearchEntity<BS_FormacaoPreco>(BS_FormacaoPreco.Factory.PrimaryKey, Convert.ToInt64(e.ExtraParamsPopup[DomainConstantsFactory.Localize(BS_FormacaoPreco.Factory.PrimaryKey)]));

                    // Overwriting the screen entity's display price here is what makes the final
                    // PrecoCompraDisplay assignment use the stored price for this area.
                    EntityOperacaoItemNovo.SetPrecoCompraDisplay(formacaoPrecoTela.PrecoCompraDisplay);




                    //Calcula Operação Desoneração Entrada somente Formação Preço
                    if (Convert.ToBoolean(e.ExtraParamsPopup[DomainConstantsFactory.Localize("IsAplicarDesoneracaoEntrada", false)]))
                        formacaoPreco = new BC_FormacaoPreco().AplicarDesoneracaoEntrada(formacaoPreco, true);

                    // The context is related again after the optional desoneração, and base table
                    // values are re-applied because formacaoPreco may have been replaced by
                    // AplicarDesoneracaoEntrada.
                    Context = new BC_FormacaoPreco().RelacionarPrecoMedioCustoPrecoMedioCustoItem(Context);
                    formacaoPreco.SetValoresBaseTabelaPreco(EntityAtual);

                }
                else if (LF_CompraConstants.TabelaAreaAlterada.ALTERADA_FATURAMENTO_ENTRADA ==
                   (LF_CompraConstants.TabelaAreaAlterada)Convert.ToByte(e.ExtraParamsPopup[DomainConstantsFactory.Localize(LF_CompraConstants.Factory.TabelaAreaAlterada.Locale)]))
                {
                    // For the entry area, the result is normalized with the entry preference.
                    // Desoneração values, when requested, come from ObterDesoneracao on the screen
                    // entity rather than from the result.
                    formacaoPreco = new BC_FormacaoPreco().NormalizarFaturamentoComPreferenciaEntrada(formacaoPreco);

                    //Calcula Operação Desoneração Entrada somente Faturamento
                    if (Convert.ToBoolean(e.ExtraParamsPopup[DomainConstantsFactory.Localize("IsAplicarDesoneracaoEntrada", false)]))
                        formacaoPreco.SetValoresDesoneracaoEntrada(formacaoPreco, ObterDesoneracao(EntityOperacaoItemNovo, true));
                }

                // In the formation area, normalization runs first. Then formacaoPreco is replaced
                // by CalculaValores(Context), so from here on the context decides the result.
                if (IsManterPrecoAtual)
                {
                    //Normaliza o Faturamento entrada com o saida para manter o valor atual na Formação Preço
                    if (LF_CompraConstants.TabelaAreaAlterada.ALTERADA_FORMACAO_PRECO ==
                      (LF_CompraConstants.TabelaAreaAlterada)Convert.ToByte(e.ExtraParamsPopup[DomainConstantsFactory.Localize(LF_CompraConstants.Factory.TabelaAreaAlterada.Locale)]))
                        formacaoPreco = new BC_FormacaoPreco().NormalizarFaturamentoComPreferenciaEntrada(formacaoPreco);

                    // CalculaValores receives the most recently related Context, which in the
                    // formation area is the one re-related after desoneração.
                    formacaoPreco = new BC_FormacaoPreco().CalculaValores(Context);
                }
                // The margin is set on the final result. Right after, PrecoCompraDisplay is copied
                // from the screen entity, which in the formation area already holds the stored
                // price.
                Margem.SetMargemPrecoCusto(formacaoPreco.PrecoCusto, formacaoPreco, nameof(formacaoPreco));


                //Mantém o preco de Compra proveniente da tela
                formacaoPreco.PrecoCompraDisplay = EntityOperacaoItemNovo.PrecoCompraDisplay;

                //Valores da entrada foram alterados no método CalculaDescontosComercial e estão sendo usados no método Calculos Valores.
                if (LF_CompraConstants.TabelaAreaAlterada.ALTERADA_FATURAMENTO_ENTRADA ==
                    (LF_CompraConstants.TabelaAreaAlterada)Convert.ToByte(e.ExtraParamsPopup[DomainConstantsFactory.Localize(LF_CompraConstants.Factory.TabelaAreaAlterada.Locale)]))
                    new BC_FormacaoPreco().AtualizarContextoCalculos(formacaoPreco, Context);

                DC_Parser parse = new DC_Parser();

                // Keeping the current price while stock control is on makes the handler answer
                // with EntityAtual's structure whenever EntityAtual is not blank.
                if (IsManterPrecoAtual && recalculaEstoque)
                {
                    // Traduzir runs whenever both conditions hold, even if the swap below does not
                    // happen.
                    var operacao = new BC_Operacao().Traduzir(Context.OperacaoItem.OperacaoOrigem);
                    // Without a current entity, the code falls through and the calculated
                    // formacaoPreco is sent.
                    if (!EntityAtual.ICheckNullOrWhiteSpace())
                    {
                        //se não preenche com os dados da troca
                        EntityOperacaoItemNovo = EntityAtual;

                        serializer.ObjectProperties = EntityOperacaoItemNovo;


                        parse.ParseToExtJS(structurePopup: serializer.GenerateStructureObject());
                        return;

                    }


                }

                // Default response: the calculated entity, with its margin and restored purchase
                // price.
                parse.ParseToExtJS(formacaoPreco);
            }
            catch (CoreExeption)
            {
                // Only CoreExeption is caught and rethrown as a stock-location error. Its message
                // uses the product description (through DomainClient.Format), the product key,
                // null and the packaging key, all taken from the popup parameters. Other exception
                // types pass through unchanged.
                throw new CoreExeption(DomainExceptionMessagesFactory.ErrorCheckingLocateStock(this.DomainClient.Format(e.ExtraParamsPopup[nameof(EC_ProdutoEmbalagem.Produto) + "." + nameof(EC_Produto.Descricao)]),
                                                                                     e.ExtraParamsPopup[nameof(EC_ProdutoEmbalagem.Produto) + "." + nameof(EC_Produto.PrimaryKey)],
                                                                                     null,
                                                                                     e.ExtraParamsPopup[nameof(EC_ProdutoEmbalagem.PrimaryKey)]).Message);
            }
        }

        /// <summary>
        /// Each read builds and returns a new instance, configured from a fresh request with
        /// LF_Estoque set to "False".
        /// </summary>
        Veltatec.Core.Writing.DataSourceParameters.DataSourceParser DataSourceParser
        {
            get
            {
                DataSourceRequest request = new DataSourceRequest();
                request.Parameters.Add(nameof(LF_Estoque), bool.FalseString);

                Veltatec.Core.Writing.DataSourceParameters.DataSourceParser dataSourceParser = new Veltatec.Core.Writing.DataSourceParameters.DataSourceParser();
                // Related entities are not loaded, and RecursiveChange is already true on every
                // instance this property returns.
                dataSourceParser.CarregarEntidadesRelacionamento = false;
                dataSourceParser.Source = request;
                dataSourceParser.RecursiveChange = true;

                return dataSourceParser;
            }
        }

        /// <summary>
        /// Loads the active packaging chosen on screen, wraps it in an empty formation entity and
        /// sends it with localize keys. InfoController may supply these keys; otherwise the three
        /// built here are used.
        /// </summary>
        public void ChangeEmbalagem(object sender, GenericUpdateListenerArgs e)
        {
            try
            {
                DataSourceRequest lDataSourceRequest = new DataSourceRequest();
                // LF_Estoque is "True" for this search, the opposite of the DataSourceParser
                // property, so the active-packaging lookup runs with the stock flag on.
                lDataSourceRequest.Parameters.Add(nameof(LF_Estoque), bool.TrueString);

                // The packaging key comes from the event parameters and is converted with AsLong.
                long primaryKey = e.Parameters[BS_ProdutoEmbalagem.Factory.PrimaryKey].AsLong();

                // The first active packaging returned by CL_Estoque is translated into an
                // EC_ProdutoEmbalagem, which becomes the entity's packaging.
                EC_ProdutoEmbalagem lEcProdutoEmbalagem = new CL_Estoque().SearchEntityAtivas<BS_ProdutoEmbalagem>(lDataSourceRequest, BS_ProdutoEmbalagem.Factory.PrimaryKey, primaryKey).Entities.FirstOrDefault().TranslateEntity();


                this.DataSourceParser.RecursiveChange = true;

                // The product key is taken from the packaging itself, not from the screen.
                long Produto = lEcProdutoEmbalagem.Produto.AsKeyObject();

                DC_FormacaoPreco lDcFormacaoPreco = new DC_FormacaoPreco();
                BS_FormacaoPreco lBsFormacaoPreco = new BS_FormacaoPreco();

                DC_Parser lDcParser = new DC_Parser();
                DC_Serializer lDcSerializer = new DC_Serializer();



                // The core comes from the session through GetCoreBase, unlike AddNew, which builds
                // its own Core.
                lDcFormacaoPreco.SetCurrentCore(lDcFormacaoPreco.GetCoreBase(Session));

                lBsFormacaoPreco.ProdutoEmbalagem = lEcProdutoEmbalagem;

                lBsFormacaoPreco.SetDataHoraUltimaVenda(DateTime.Now);

                LocalizeObject filter = new LocalizeObject();

                filter.Add(new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value });
                // The product key is sent as a string here, while the consignment handlers pass
                // the long directly.
                filter.Add(new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = Produto.ToString() });
                filter.Add(new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value });

                // GetLocalizeKeyObjects may supply the key list. When it returns null, the three
                // keys built above are used, which works because LocalizeObject can be assigned to
                // List<LocalizeKeyObject>.
                List<LocalizeKeyObject> localize = new InfoController(lDcFormacaoPreco.GetCoreBase(Session), filter).GetLocalizeKeyObjects();
                if (localize == null)
                    localize = filter;

                // ToArray copies whichever key list was chosen into the array form the parser
                // takes.
                lDcParser.ParseToExtJS(lBsFormacaoPreco, lBsFormacaoPreco.ProdutoEmbalagem
                                                                            , nameof(lBsFormacaoPreco.ProdutoEmbalagem)
                                                                            , URLBase
                                                                            , this.HiddenLiberacaoKey.Value
                                                                            , localize.ToArray());
            }
            catch (CoreExeption)
            {
                // The rethrown message uses the product and packaging currently on the page's
                // controls rather than the event parameters.
                throw new CoreExeption(DomainExceptionMessagesFactory.ErrorCheckingLocateStock(this.DomainClient.Format(this.txtProdutoEmbalagemDescricao.Text),
                                                                                     this.txtProdutoEmbalagem.Value,
                                                                                     null,
                                                                                     this.cmbEmbalagens.Value).Message);
            }
        }

        #region Preenchimento Display Produto
        /// <summary>
        /// Product and quantity come from the consignment popup parameters, so the packaging chosen
        /// is the product's one with that quantity instead of 1. For example, Quantidade 12 selects
        /// the product's 12-unit packaging.
        /// </summary>
        public void FillWithProdutoConsignacao(object sender, GenericUpdateListenerArgs e)
        {
            long Produto = e.ExtraParamsPopup[LF_CompraConstants.Factory.OperacaoFormacaoPrecoConsignacao_ProdutoPrimaryKey].AsKeyObject();
            long Quantidade = e.ExtraParamsPopup[LF_CompraConstants.Factory.OperacaoFormacaoPrecoConsignacao_Quantidade].AsKeyObject();

            DC_FormacaoPreco lDelegatorFormacaoPreco = new DC_FormacaoPreco();
            BS_FormacaoPreco lBsFormpa = new BS_FormacaoPreco();

            DC_Parser lDcParser = new DC_Parser();
            DC_Serializer lDcSerializer = new DC_Serializer();

            lDelegatorFormacaoPreco.SetCurrentCore(lDelegatorFormacaoPreco.GetCoreBase(HttpContext.Current.Session));

            // Both the product and the quantity must match for SearchEntity to find the packaging.
            lBsFormpa.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.Produto, Produto, BS_ProdutoEmbalagem.Factory.Quantidade, Quantidade);

            lBsFormpa.SetDataHoraUltimaVenda(DateTime.Now);

            // The three keys match FillWithProduto's, except that the product key is the long read
            // from the popup.
            lDcParser.ParseToExtJS(lBsFormpa, lBsFormpa.ProdutoEmbalagem
                                                                        , nameof(lBsFormpa.ProdutoEmbalagem)
                                                                        , URLBase
                                                                        , this.HiddenLiberacaoKey.Value
                                                                        , new[]
                                                                            {
                                                                                new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = Produto }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value }
                                                                            });
        }

        /// <summary>
        /// Looks the packaging up by primary key with a plain SearchEntity, without the active-only
        /// search or the LF_Estoque parameter that ChangeEmbalagem uses.
        /// </summary>
        public void ChangeEmbalagemConsignacao(object sender, GenericUpdateListenerArgs e)
        {
            long primaryKey = e.Parameters[BS_ProdutoEmbalagem.Factory.PrimaryKey].AsLong();

            // This single lookup supplies both the entity's packaging and, below, the product key.
            BS_ProdutoEmbalagem lBsProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.PrimaryKey, primaryKey);

            DC_FormacaoPreco lDelegatorFormacaoPreco = new DC_FormacaoPreco();
            BS_FormacaoPreco lBsFormpa = new BS_FormacaoPreco();

            DC_Parser lDcParser = new DC_Parser();
            DC_Serializer lDcSerializer = new DC_Serializer();

            lDelegatorFormacaoPreco.SetCurrentCore(lDelegatorFormacaoPreco.GetCoreBase(HttpContext.Current.Session));

            lBsFormpa.ProdutoEmbalagem = lBsProdutoEmbalagem;

            lBsFormpa.SetDataHoraUltimaVenda(DateTime.Now);

            // The product key is read from the loaded packaging, so it always matches the
            // packaging sent to the client.
            long Produto = lBsProdutoEmbalagem.Produto.AsKeyObject();

            lDcParser.ParseToExtJS(lBsFormpa, lBsFormpa.ProdutoEmbalagem
                                                                        , nameof(lBsFormpa.ProdutoEmbalagem)
                                                                        , URLBase
                                                                        , this.HiddenLiberacaoKey.Value
                                                                        , new[]
                                                                            {
                                                                                new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = Produto }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value }
                                                                            });
        }
        #endregion

        #region Formação Preço Simplificada

        /// <summary>
        /// Mirrors AddNew but builds a BS_FormacaoPrecoSimplificado. Again the packaging is the
        /// product's one with Quantidade 1, and no localize keys are sent.
        /// </summary>
        public void AddNewSimplificada(object sender, GenericUpdateListenerArgs e)
        {
            long Produto = e.Record.Value<long>(LF_CompraConstants.Factory.OperacaoFormacaoPrecoSaldo_Produto);

            DC_FormacaoPreco classDelegator = new DC_FormacaoPreco();
            BS_FormacaoPrecoSimplificado entity = new BS_FormacaoPrecoSimplificado();

            DC_Parser classParser = new DC_Parser();
            DC_Serializer classSerializer = new DC_Serializer();

            Core lCore = new Core()
            {
                GetProgramaBase = () =>
                {
                    return SearchEntities<BS_Programa>(BS_Programa.Factory.Path, URLBase).FirstOrDefault();
                },
                LastAccess = LastAccess,
                FilterPreSearh = null
            };

            classDelegator.SetCurrentCore(lCore);

            // As in AddNew, the unit packaging is chosen regardless of which packaging the grid
            // row came from.
            entity.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.Produto, Produto, BS_ProdutoEmbalagem.Factory.Quantidade, 1);

            entity.SetDataHoraUltimaVenda(DateTime.Now);

            classParser.ParseToExtJS(entity);
        }

        /// <summary>
        /// Mirrors FillWithProduto for the simplified entity, using the same related packaging,
        /// URLBase and liberation key.
        /// </summary>
        public void FillWithProdutoSimplificada(object sender, GenericUpdateListenerArgs e)
        {
            long Produto = e.Record.Value<long>(LF_CompraConstants.Factory.OperacaoFormacaoPrecoSaldo_Produto);

            DC_FormacaoPreco classDelegator = new DC_FormacaoPreco();
            BS_FormacaoPrecoSimplificado entity = new BS_FormacaoPrecoSimplificado();

            DC_Parser classParser = new DC_Parser();
            DC_Serializer classSerializer = new DC_Serializer();

            Core lCore = new Core()
            {
                GetProgramaBase = () =>
                {
                    return SearchEntities<BS_Programa>(BS_Programa.Factory.Path, URLBase).FirstOrDefault();
                },
                LastAccess = LastAccess,
                FilterPreSearh = null
            };

            classDelegator.SetCurrentCore(lCore);

            entity.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.Produto, Produto, BS_ProdutoEmbalagem.Factory.Quantidade, 1);

            entity.SetDataHoraUltimaVenda(DateTime.Now);


            // A fourth key, ImprimeEtiqueta with the LightSpeedPreffix, carries
            // PreferenciasOperacao.EmiteEtiqueta, so the preference reaches the client with the
            // structure.
            classParser.ParseToExtJS(entity, entity.ProdutoEmbalagem
                                                , nameof(entity.ProdutoEmbalagem)
                                                , URLBase
                                                , this.HiddenLiberacaoKey.Value
                                                , new[]
                                                {
                                                    new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value }
                                                , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = entity.ProdutoEmbalagem.Produto.PrimaryKey }
                                                , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value }
                                                , new LocalizeKeyObject() { LocalizeKey = DomainConstantsFactory.LightSpeedPreffix + BS_FormacaoPrecoSimplificado.Factory.ImprimeEtiqueta, SetValue = PreferenciasOperacao.EmiteEtiqueta }
                                                });
        }

        /// <summary>
        /// Mirrors ChangeEmbalagem with a BS_FormacaoPrecoSimplificado, using the same
        /// active-packaging search, the same session core and the same InfoController fallback.
        /// </summary>
        public void ChangeEmbalagemSimplificada(object sender, GenericUpdateListenerArgs e)
        {
            try
            {
                DataSourceRequest lDataSourceRequest = new DataSourceRequest();
                lDataSourceRequest.Parameters.Add(nameof(LF_Estoque), bool.TrueString);

                long primaryKey = e.Parameters[BS_ProdutoEmbalagem.Factory.PrimaryKey].AsLong();

                // The search runs with LF_Estoque "True", and the first result becomes the
                // entity's packaging.
                EC_ProdutoEmbalagem lEcProdutoEmbalagem = new CL_Estoque().SearchEntityAtivas<BS_ProdutoEmbalagem>(lDataSourceRequest, BS_ProdutoEmbalagem.Factory.PrimaryKey, primaryKey).Entities.FirstOrDefault().TranslateEntity();


                this.DataSourceParser.RecursiveChange = true;

                long Produto = lEcProdutoEmbalagem.Produto.AsKeyObject();

                DC_FormacaoPreco lDcFormacaoPreco = new DC_FormacaoPreco();
                BS_FormacaoPrecoSimplificado lBsFormacaoPreco = new BS_FormacaoPrecoSimplificado();

                DC_Parser lDcParser = new DC_Parser();
                DC_Serializer lDcSerializer = new DC_Serializer();



                lDcFormacaoPreco.SetCurrentCore(lDcFormacaoPreco.GetCoreBase(Session));

                lBsFormacaoPreco.ProdutoEmbalagem = lEcProdutoEmbalagem;

                lBsFormacaoPreco.SetDataHoraUltimaVenda(DateTime.Now);

                LocalizeObject filter = new LocalizeObject();

                // The operation, product and origin keys here are identical to ChangeEmbalagem's,
                // with the product sent as a string.
                filter.Add(new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value });
                filter.Add(new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = Produto.ToString() });
                filter.Add(new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value });

                // As in ChangeEmbalagem, a null key list from InfoController falls back to the
                // three keys just built.
                List<LocalizeKeyObject> localize = new InfoController(lDcFormacaoPreco.GetCoreBase(Session), filter).GetLocalizeKeyObjects();
                if (localize == null)
                    localize = filter;

                lDcParser.ParseToExtJS(lBsFormacaoPreco, lBsFormacaoPreco.ProdutoEmbalagem
                                                                            , nameof(lBsFormacaoPreco.ProdutoEmbalagem)
                                                                            , URLBase
                                                                            , this.HiddenLiberacaoKey.Value
                                                                            , localize.ToArray());
            }
            catch (CoreExeption)
            {
                // The error text is built from the simplified window's packaging fields, not the
                // full form's.
                throw new CoreExeption(DomainExceptionMessagesFactory.ErrorCheckingLocateStock(this.DomainClient.Format(this.txtProdutoEmbalagemFormacaoSimplificadaDescricao.Text),
                                                                                     this.txtProdutoEmbalagemFormacaoSimplificada.Value,
                                                                                     null,
                                                                                     this.cmbEmbalagensFormacaoSimplificada.Value).Message);
            }
        }

        /// <summary>
        /// Mirrors FillWithProdutoConsignacao for the simplified entity. The packaging is chosen by
        /// the product and quantity sent from the consignment popup.
        /// </summary>
        public void FillWithProdutoConsignacaoSimplificada(object sender, GenericUpdateListenerArgs e)
        {
            long Produto = e.ExtraParamsPopup[LF_CompraConstants.Factory.OperacaoFormacaoPrecoConsignacao_ProdutoPrimaryKey].AsKeyObject();
            long Quantidade = e.ExtraParamsPopup[LF_CompraConstants.Factory.OperacaoFormacaoPrecoConsignacao_Quantidade].AsKeyObject();

            DC_FormacaoPreco lDelegatorFormacaoPreco = new DC_FormacaoPreco();
            BS_FormacaoPrecoSimplificado lBsFormpa = new BS_FormacaoPrecoSimplificado();

            DC_Parser lDcParser = new DC_Parser();
            DC_Serializer lDcSerializer = new DC_Serializer();

            lDelegatorFormacaoPreco.SetCurrentCore(lDelegatorFormacaoPreco.GetCoreBase(HttpContext.Current.Session));

            // A packaging must exist with both the product and the given quantity. The
            // Quantidade-1 rule of the non-consignment handlers does not apply here.
            lBsFormpa.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.Produto, Produto, BS_ProdutoEmbalagem.Factory.Quantidade, Quantidade);

            lBsFormpa.SetDataHoraUltimaVenda(DateTime.Now);

            lDcParser.ParseToExtJS(lBsFormpa, lBsFormpa.ProdutoEmbalagem
                                                                        , nameof(lBsFormpa.ProdutoEmbalagem)
                                                                        , URLBase
                                                                        , this.HiddenLiberacaoKey.Value
                                                                        , new[]
                                                                            {
                                                                                new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = Produto }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value }
                                                                            });
        }

        /// <summary>
        /// Mirrors ChangeEmbalagemConsignacao for the simplified entity, with a plain primary-key
        /// packaging lookup and the product key read from that packaging.
        /// </summary>
        public void ChangeEmbalagemConsignacaoSimplificada(object sender, GenericUpdateListenerArgs e)
        {
            long primaryKey = e.Parameters[BS_ProdutoEmbalagem.Factory.PrimaryKey].AsLong();

            // This lookup does not pass through CL_Estoque, so it is not limited to active
            // packagings.
            BS_ProdutoEmbalagem lBsProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.PrimaryKey, primaryKey);

            DC_FormacaoPreco lDelegatorFormacaoPreco = new DC_FormacaoPreco();
            BS_FormacaoPrecoSimplificado lBsFormpa = new BS_FormacaoPrecoSimplificado();

            DC_Parser lDcParser = new DC_Parser();
            DC_Serializer lDcSerializer = new DC_Serializer();

            lDelegatorFormacaoPreco.SetCurrentCore(lDelegatorFormacaoPreco.GetCoreBase(HttpContext.Current.Session));

            lBsFormpa.ProdutoEmbalagem = lBsProdutoEmbalagem;

            lBsFormpa.SetDataHoraUltimaVenda(DateTime.Now);

            long Produto = lBsProdutoEmbalagem.Produto.AsKeyObject();

            lDcParser.ParseToExtJS(lBsFormpa, lBsFormpa.ProdutoEmbalagem
                                                                        , nameof(lBsFormpa.ProdutoEmbalagem)
                                                                        , URLBase
                                                                        , this.HiddenLiberacaoKey.Value
                                                                        , new[]
                                                                            {
                                                                                new LocalizeKeyObject() { LocalizeKey = OperacaoPrimaryKey, SetValue = this.hiddenOperacaoPrimaryKey.Value }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.ProdutoPrimaryKey, SetValue = Produto }
                                                                            , new LocalizeKeyObject() { LocalizeKey = RH_EstoqueConstants.Factory.OperacaoOrigemPrimaryKey, SetValue = this.hiddenOperacaoOrigemPrimaryKey.Value }
                                                                            });
        }

        #endregion
        /// <summary>
        /// Saves a simplified formation from the popup record. The packaging is resolved, the
        /// entity is registered under this page's program, linked to the operation and updated, and
        /// then the process is finished or the popup closed depending on the liberation key.
        /// </summary>
        protected void FormacaoPrecoSimplificadaSalvarEditar(object sender, GenericUpdateListenerArgs e)
        {
            // The operation key comes from ExtraParamsTo as an object and is used unconverted both
            // for the lookup and in the close parameters.
            object lOperacaoPrimaryKey = e.ExtraParamsTo[OperacaoPrimaryKey];

            DC_FormacaoPreco lDelegator = new DC_FormacaoPreco();

            lDelegator.SetCurrentCore(lDelegator.GetCoreBase(Session));

            // The liberation entity's ChaveString is used only on the finish path, when no
            // liberation key is held.
            BS_Liberacao lBusinessEntityLiberacao = e.ExtraParamsAsEntity<BS_Liberacao>();

            BS_FormacaoPrecoSimplificado lBusinessEntityPopup = e.RecordAsEntity<BS_FormacaoPrecoSimplificado>();

            // The packaging primary key is read from the record field with the LightSpeedPreffix,
            // and the loaded packaging replaces whatever the record conversion produced.
            lBusinessEntityPopup.ProdutoEmbalagem = SearchEntity<BS_ProdutoEmbalagem>(BS_ProdutoEmbalagem.Factory.PrimaryKey, e.Record.Value<long>(DomainConstantsFactory.LightSpeedPreffix + LF_CompraConstants.Factory.OperacaoFormacaoPrecoSimplificado_ProdutoEmbalagemPrimaryKey));

            // FirstOrDefault yields null when no operation has that key, and that value is passed
            // on to SetOperacao.
            BS_Operacao lBusinessEntityOperacao = SearchEntities<BS_Operacao>(BS_Operacao.Factory.PrimaryKey, lOperacaoPrimaryKey).FirstOrDefault();

            // A program row with exactly this path must exist. Otherwise FirstOrDefault returns
            // null and reading PrimaryKey throws NullReferenceException before anything is saved.
            long lCodigoPrograma = SearchEntities<BS_Programa>(BS_Programa.Factory.Path, @"/PelnoDex.Web.Web.Operacoes/Compra/FrmOperacaoFormacaoPreco.aspx").FirstOrDefault().PrimaryKey;

            // The program is registered and AddNewCentralAtendimento runs before the operation is
            // linked and UpdateEntity persists the entity, so the entity is saved with its
            // operation set.
            lDelegator.AddIntoPrograma(lCodigoPrograma);
            lDelegator.AddNewCentralAtendimento(lBusinessEntityPopup);

            lBusinessEntityPopup.SetOperacao(lBusinessEntityOperacao);
            lDelegator.UpdateEntity(lBusinessEntityPopup);

            // An empty liberation key disables the client's transaction and finishes the process
            // with the liberation entity's key. Otherwise the popup closes with OperacaoPrimaryKey
            // set to the operation key from ExtraParamsTo.
            if (this.HiddenLiberacaoKey.ICheckIsNullOrEmpty())
            {
                this.DomainClient.UseTransaction = false;

                Response.AddJavaScriptFinishProcess(lBusinessEntityLiberacao.ChaveString, 1500);
            }
            else
            {
                Response.AddJavaScriptClosePopup(this.HiddenLiberacaoKey.Value, OperacaoPrimaryKey + "=" + lOperacaoPrimaryKey, 1500);
            }
        }
    }
}
