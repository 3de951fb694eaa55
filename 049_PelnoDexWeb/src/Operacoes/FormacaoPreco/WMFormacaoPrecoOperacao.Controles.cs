/*
 * Declares the Ext.Net and project controls of the WMFormacaoPrecoOperacao page class as fields,
 * for the class's other partial files to use. There is a products grid, a GridFormacoesPreco grid
 * and three PWindow dialogs: a simplified one, a full one with a tab panel, and a clone one. No
 * field except the first script string has an initializer. Every control field therefore stays
 * null until something outside these declarations assigns it. Most controls come in mirrored sets
 * whose names end in Anterior and in Novo, and each line of figures pairs a Percentual box with a
 * Valor box under one CompositeField.
 */
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Master.Pages;
using Image = Ext.Net.Image;
using Menu = Ext.Net.Menu;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// A readonly instance string holding one client-side JavaScript call statement, ending in
        /// a semicolon so it can stand as a complete handler body. It is private, so only members
        /// of this class, including its other partial files, can read it, and it cannot be
        /// reassigned after construction.
        /// </summary>
        private readonly string BlurGenericListenerPadrao = "calcularFormacaoPrecoPadrao();";

        #region Controles
        #region Controles Gerais

        /// <summary>
        /// Viewport1 is the only Viewport-typed field here.
        /// </summary>
        protected Viewport Viewport1;
        /// <summary>
        /// One of the public fields in this declaration, along with HiddenOperacaoPrimaryKey, both
        /// grids and the three txtProduto fields further down. Renaming one or changing its type
        /// can therefore affect code beyond this class and its subclasses.
        /// </summary>
        public Ext.Net.ColumnLayout HeaderColumnLayout;
        protected PMenuItem menuFormarPreco;
        #endregion Controles Gerais
        #region ContentPlaceHolder
        /// <summary>
        /// Typed as ContentPlaceHolder rather than an Ext.Net container; the region label above it
        /// reuses that type name.
        /// </summary>
        protected ContentPlaceHolder contentHeaderColumns;
        protected PPanel PPanel2;

        protected Toolbar Toolbar1;

        protected PButton btnConfirmar;
        protected PButton btnCancelar;

        /// <summary>
        /// This pair of hidden fields holds a key and pre-filter values named after Liberacao. The
        /// same HiddenPreFilters suffix recurs for each grid below, one hidden field per grid.
        /// </summary>
        protected PHidden HiddenLiberacaoKey;
        protected PHidden HiddenLiberacaoPreFilters;

        /// <summary>
        /// Public, unlike the other hidden fields in this group, so it can be read or set from
        /// outside the class hierarchy.
        /// </summary>
        public PHidden HiddenOperacaoPrimaryKey;

        protected PPanel PPanel9;

        protected PButton btnFaturarTodos;
        protected ColumnLayout ColumnLayout4;
        protected PPanel pnlProdutos;
        /// <summary>
        /// Pre-filter hidden field for the products panel, declared just before that panel's layout
        /// and toolbar. gridFormacoesPrecoHiddenPreFilters plays the same role for the second grid.
        /// </summary>
        protected PHidden gridProdutosHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        /// <summary>
        /// Menu here is the alias for Ext.Net.Menu. System.Web.UI.WebControls, also imported,
        /// defines its own Menu, so the unqualified name would otherwise be ambiguous and fail to
        /// compile.
        /// </summary>
        protected Menu menuAcoes;
        /// <summary>
        /// Sits in the products toolbar next to btnAcoes rather than inside menuAcoes, so it is a
        /// separate button, not a menu entry.
        /// </summary>
        protected PButton btnAtualizarPrecosCompra;

        protected PPanel PPanel1;
        protected PPanel PPanel18;
        /// <summary>
        /// UcLockedGridPanel, not a plain Ext.Net grid. It is public so other code can reach the
        /// products grid directly.
        /// </summary>
        public UcLockedGridPanel GridProdutos;
        protected PPanel pnlFormacoesPreco;
        protected PHidden gridFormacoesPrecoHiddenPreFilters;
        protected BorderLayout BorderLayout2;
        protected PPanel PPanel17;
        protected Toolbar toolBarPesquisaFormacaoPreco;
        /// <summary>
        /// The second grid repeats the products layout: a panel, a pre-filter hidden field, a
        /// BorderLayout, a toolbar and an actions button with its own menu. Here the menu has three
        /// declared items: edit, delete and print.
        /// </summary>
        protected PButton btnAcoesFormacaoPreco;
        protected Menu menuAcoesFormacaoPreco;
        protected PMenuItem menuEditarFormacaoPrecoItem;
        protected PMenuItem menuExcluirFormacaoPreco;
        protected PMenuItem menuImprimir;
        protected PPanel PPanel19;
        /// <summary>
        /// Public, like GridProdutos; both grids share the UcLockedGridPanel type.
        /// </summary>
        public UcLockedGridPanel GridFormacoesPreco;

        /// <summary>
        /// Starts the simplified window's controls. Its figures use the suffixes
        /// SimplificadaAnterior and SimplificadaNovo and cover fewer lines than the full window
        /// declared later.
        /// </summary>
        protected PWindow windowFormacaoPrecoSimplificada;
        protected PPanel PPanel10;
        protected Toolbar Toolbar2;
        protected PButton btnConfirmarFormacaoPrecoSimplificada;
        protected PButton btnCancelarFormacaoPrecoSimplificada;
        protected PPanel PPanel11;
        /// <summary>
        /// The simplified Anterior set has single boxes for purchase price, discount, other
        /// expenses, freight, ICMS ST, cost and sale prices. Only IPI and MarkUp get a Percentual
        /// and Valor pair.
        /// </summary>
        protected PTextBox txtPrecoCompraSimplificadaAnterior;
        protected PTextBox txtDescontoValorSimplificadaAnterior;
        protected CompositeField CompositeField84;
        protected PTextBox txtIpiPercentualSimplificadaAnterior;
        protected PTextBox txtIpiValorSimplificadaAnterior;
        protected PTextBox txtOutrasDespesasValorSimplificadaAnterior;
        protected PTextBox txtFreteValorSimplificadaAnterior;
        protected PTextBox txtIcmsStValorSimplificadaAnterior;
        protected PTextBox txtPrecoCustoSimplificadaAnterior;
        protected CompositeField CompositeField80;
        protected PTextBox txtMarkUpPercentualSimplificadaAnterior;
        protected PTextBox txtMarkUpValorSimplificadaAnterior;
        /// <summary>
        /// Unlike most CompositeField fields, which carry only a number, the sale-price groups are
        /// named after the box they hold. That suggests code refers to the group itself.
        /// </summary>
        protected CompositeField cmpPrecoVendaSimplificadaAnterior;
        protected PTextBox txtPrecoVendaSimplificadaAnterior;
        protected CompositeField cmpPrecoVendaTabelaDoisSimplificadaAnterior;
        protected PTextBox txtPrecoVendaTabelaDoisSimplificadaAnterior;
        protected PPanel PPanel15;

        /// <summary>
        /// Written with the full Ext.Net namespace here, while other CompositeField fields use the
        /// short name.
        /// </summary>
        protected Ext.Net.CompositeField CompositeField78;
        /// <summary>
        /// An entity search box, a description text box and an embalagens combo form one
        /// product-and-package picker. The same trio appears again as txtProdutoEmbalagem,
        /// txtProdutoEmbalagemDescricao and cmbEmbalagens for the full window.
        /// </summary>
        protected PEntitySearchField txtProdutoEmbalagemFormacaoSimplificada;
        protected PTextBox txtProdutoEmbalagemFormacaoSimplificadaDescricao;
        protected PComboBox cmbEmbalagensFormacaoSimplificada;

        protected PPanel PPanel13;
        protected PPanel pnlFormacaoPrecoSimplificadaNovo;
        /// <summary>
        /// Two hidden fields carry state for the simplified Novo panel. hiddenEditarFormacaoPreco
        /// has no Simplificada suffix, so a search on that suffix will miss it.
        /// </summary>
        protected PHidden hiddenItemOrigemSimplificadaNovo;
        protected PHidden hiddenEditarFormacaoPreco;
        protected PTextBox txtPrecoCompraSimplificadaNovo;
        protected PTextBox txtDescontoValorSimplificadaNovo;
        protected CompositeField CompositeField83;
        protected PTextBox txtIpiPercentualSimplificadaNovo;
        protected PTextBox txtIpiValorSimplificadaNovo;
        protected PTextBox txtOutrasDespesasValorSimplificadaNovo;
        protected PTextBox txtFreteValorSimplificadaNovo;
        protected PTextBox txtIcmsStValorSimplificadaNovo;
        protected PTextBox txtPrecoCustoSimplificadaNovo;
        protected CompositeField CompositeField35;
        protected PTextBox txtMarkUpPercentualSimplificadaNovo;
        protected PTextBox txtMarkUpValorSimplificadaNovo;
        protected CompositeField CompositeField77;
        /// <summary>
        /// Only the Novo side has a Sugerido sale-price box next to the sale-price box. The
        /// Anterior simplified set has txtPrecoVendaSimplificadaAnterior alone.
        /// </summary>
        protected PTextBox txtPrecoVendaSugeridoSimplificadaNovo;
        protected PTextBox txtPrecoVendaSimplificadaNovo;

        protected CompositeField cmpPrecoVendaTabelaDoisSimplificadaNovo;
        protected PTextBox txtPrecoVendaTabelaDoisSimplificadaNovo;

        protected CompositeField CompositeField79;
        /// <summary>
        /// A PFormButton inside the form, separate from the PButton confirm and cancel pair on the
        /// window toolbar above.
        /// </summary>
        protected PFormButton btnCalcularValoresSimplificadaNovo;
        protected DisplayField DisplayField1;
        /// <summary>
        /// Starts the full window. Its toolbar confirm and cancel buttons and tabPanelFormacaoPreco
        /// are declared next, followed by panelFormacaoPrecoAnterior and, much later,
        /// panelFormacaoPrecoNovo.
        /// </summary>
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarFormacaoPreco;
        protected PButton btnCancelarFormacaoPreco;
        protected TabPanel tabPanelFormacaoPreco;
        protected PPanel panelFormacaoPrecoAnterior;
        protected ColumnLayout ColumnLayout2;
        /// <summary>
        /// Entrada lines of the Anterior set begin here: purchase price, freight, other expenses,
        /// discount, ICMS reduction, ICMS desonerado, ICMS, MVA, pauta, ICMS ST reduction, credit
        /// and rate, FCP ST, IPI, PIS and COFINS. Most lines pair a Percentual and a Valor box.
        /// </summary>
        protected PPanel pnlImpostoEntradaAnterior;
        protected CompositeField CompositeField3;
        protected PTextBox txtPrecoCompraAnterior;
        protected CompositeField CompositeField4;
        protected PTextBox txtFreteEntradaPercentualAnterior;
        protected PTextBox txtFreteEntradaValorAnterior;
        /// <summary>
        /// Image is the alias for Ext.Net.Image, needed because System.Web.UI.WebControls also
        /// defines an Image class. The same applies to every unqualified Image field below.
        /// </summary>
        protected Image PImage1;
        protected CompositeField CompositeField5;
        protected PTextBox txtOutrasDespesasEntradaPercentualAnterior;
        protected PTextBox txtOutrasDespesasEntradaValorAnterior;
        protected Image PImage2;
        protected CompositeField CompositeField6;
        protected PTextBox txtDescontoEntradaPercentualAnterior;
        protected PTextBox txtDescontoEntradaValorAnterior;
        protected Image PImage3;
        protected CompositeField CompositeField8;
        protected PTextBox txtAliquotaReducaoIcmsEntradaPercentualAnterior;
        protected PTextBox txtAliquotaReducaoIcmsEntradaValorAnterior;
        protected CompositeField CompositeField100;
        protected PTextBox txtIcmsDesoneradoEntradaPercentualAnterior;
        protected PTextBox txtIcmsDesoneradoEntradaValorAnterior;
        protected CompositeField CompositeField7;
        protected PTextBox txtAliquotaIcmsEntradaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsEntradaValorAnterior;
        protected Image PImage4;
        /// <summary>
        /// A PImageButton sits beside three rate lines in each set: ICMS Entrada, ICMS ST Entrada
        /// and ICMS Saida. The Novo set repeats them as btnDescricaoIcmsEntradaNovo,
        /// btnDescricaoIcmsStEntradaNovo and btnDescricaoIcmsSaidaNovo.
        /// </summary>
        protected PImageButton btnDescricaoIcmsEntradaAnterior;
        protected CompositeField CompositeField10;
        protected PTextBox txtMvaEntradaPercentualAnterior;
        protected PTextBox txtMvaEntradaValorAnterior;
        protected CompositeField CompositeField11;
        /// <summary>
        /// Pauta has only a Valor box and no Percentual. FCP ST and the three Faturamento lines
        /// below follow the same single-value pattern.
        /// </summary>
        protected PTextBox txtPautaEntradaValorAnterior;
        protected CompositeField CompositeField38;
        protected PTextBox txtAliquotaReducaoIcmsStEntradaPercentualAnterior;
        protected PTextBox txtAliquotaReducaoIcmsStEntradaValorAnterior;
        protected CompositeField CompositeField37;
        protected PTextBox txtAliquotaIcmsStCreditoEntradaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsStCreditoEntradaValorAnterior;
        protected CompositeField CompositeField9;
        protected PTextBox txtAliquotaIcmsStEntradaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsStEntradaValorAnterior;
        protected Image PImage5;
        protected PImageButton btnDescricaoIcmsStEntradaAnterior;
        protected CompositeField CompositeField150;
        protected PTextBox txtFcpStEntradaValorAnterior;
        protected CompositeField CompositeField12;
        protected PTextBox txtAliquotaIpiEntradaPercentualAnterior;
        protected PTextBox txtAliquotaIpiEntradaValorAnterior;
        protected Image Image1;
        protected CompositeField CompositeField14;
        protected PTextBox txtAliquotaPisEntradaPercentualAnterior;
        protected PTextBox txtAliquotaPisEntradaValorAnterior;
        protected Image PImage6;
        protected CompositeField CompositeField13;
        protected PTextBox txtAliquotaCofinsEntradaPercentualAnterior;
        protected PTextBox txtAliquotaCofinsEntradaValorAnterior;
        protected Image PImage7;
        protected CompositeField CompositeField72;
        protected PTextBox txtFreteFaturamentoEntradaValorAnterior;
        protected CompositeField CompositeField91;
        protected PTextBox txtImpostosFaturamentoEntradaValorAnterior;
        protected CompositeField CompositeField92;
        protected PTextBox txtOutrosFaturamentoEntradaValorAnterior;
        protected CompositeField CompositeField15;
        /// <summary>
        /// The effective purchase price and the cost price share one CompositeField, so they are
        /// laid out as one row.
        /// </summary>
        protected PTextBox txtPrecoEfetivoDeCompraAnterior;
        protected PTextBox txtPrecoCustoAnterior;
        /// <summary>
        /// PPanel5 opens the Saida lines of the Anterior set: Simples, income tax, CSLL, CPP, ICMS
        /// reduction, ICMS, MVA, pauta, ICMS ST reduction, rate and credit, IPI, PIS and COFINS.
        /// </summary>
        protected PPanel PPanel5;
        protected CompositeField CompositeField101;
        protected PTextBox txtAliquotaSimplesSaidaPercentualAnterior;
        protected PTextBox txtAliquotaSimplesSaidaValorAnterior;
        protected CompositeField CompositeField25;
        protected PTextBox txtImpostoRendaPercentualAnterior;
        protected PTextBox txtImpostoRendaValorAnterior;
        protected Image PImage8;
        protected CompositeField CompositeField26;
        protected PTextBox txtAliquotaCsllPercentualAnterior;
        protected PTextBox txtAliquotaCsllValorAnterior;
        protected Image PImage9;
        protected CompositeField CompositeField27;
        protected PTextBox txtAliquotaCppPercentualAnterior;
        protected PTextBox txtAliquotaCppValorAnterior;
        protected Image PImage10;
        protected CompositeField CompositeField17;
        protected PTextBox txtAliquotaReducaoIcmsSaidaPercentualAnterior;
        protected PTextBox txtAliquotaReducaoIcmsSaidaValorAnterior;
        protected CompositeField CompositeField16;
        protected PTextBox txtAliquotaIcmsSaidaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsSaidaValorAnterior;
        protected Image PImage11;
        protected PImageButton btnDescricaoIcmsSaidaAnterior;
        protected CompositeField CompositeField19;
        protected PTextBox txtMvaSaidaPercentualAnterior;
        protected PTextBox txtMvaSaidaValorAnterior;
        protected CompositeField CompositeField20;
        protected PTextBox txtPautaSaidaValorAnterior;
        protected CompositeField CompositeField39;
        protected PTextBox txtAliquotaReducaoIcmsStSaidaPercentualAnterior;
        protected PTextBox txtAliquotaReducaoIcmsStSaidaValorAnterior;
        protected CompositeField CompositeField18;
        protected PTextBox txtAliquotaIcmsStSaidaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsStSaidaValorAnterior;
        protected CompositeField CompositeField36;
        protected PTextBox txtAliquotaIcmsStCreditoSaidaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsStCreditoSaidaValorAnterior;
        protected CompositeField CompositeField21;
        protected PTextBox txtAliquotaIpiSaidaPercentualAnterior;
        protected PTextBox txtAliquotaIpiSaidaValorAnterior;
        protected CompositeField CompositeField23;
        protected PTextBox txtAliquotaPisSaidaPercentualAnterior;
        protected PTextBox txtAliquotaPisSaidaValorAnterior;
        protected Image PImage12;
        protected CompositeField CompositeField22;
        protected PTextBox txtAliquotaCofinsSaidaPercentualAnterior;
        protected PTextBox txtAliquotaCofinsSaidaValorAnterior;
        protected Image PImage13;
        /// <summary>
        /// PPanel6 holds the lines after the taxes: custo funcional, comissao, lucro and lucro
        /// atacado, each a Percentual and Valor pair with an image.
        /// </summary>
        protected PPanel PPanel6;
        protected CompositeField CompositeField28;
        protected PTextBox txtCustoFuncionalPercentualAnterior;
        protected PTextBox txtCustoFuncionalValorAnterior;
        protected Image PImage14;
        protected CompositeField CompositeField29;
        protected PTextBox txtComissaoPercentualAnterior;
        protected PTextBox txtComissaoValorAnterior;
        protected Image PImage15;
        protected CompositeField CompositeField30;
        protected PTextBox txtLucroPercentualAnterior;
        protected PTextBox txtLucroValorAnterior;
        protected Image PImage16;
        protected CompositeField CompositeField90;
        protected PTextBox txtLucroAtacadoPercentualAnterior;
        protected PTextBox txtLucroAtacadoValorAnterior;
        protected Image Image19;
        protected CompositeField CompositeField31;
        /// <summary>
        /// A DisplayField shares the sale-price row with txtPrecoVendaAnterior; the same layout
        /// repeats for the atacado price row below.
        /// </summary>
        protected DisplayField DisplayField8;
        protected PTextBox txtPrecoVendaAnterior;

        protected CompositeField CompositeField85;
        /// <summary>
        /// The minimum quantity for the atacado price sits in its own CompositeField, separate from
        /// the atacado price row that follows.
        /// </summary>
        protected PTextBox txtQtdeMinimaPrecoAtacadoAnterior;
        protected CompositeField CompositeField87;
        protected DisplayField DisplayField9;
        protected PTextBox txtPrecoAtacadoAnterior;
        protected CompositeField CompositeField24;
        /// <summary>
        /// The Anterior set ends with single-value rows for two equilibrium prices and two markups,
        /// one of them based on purchase price.
        /// </summary>
        protected PTextBox txtPrecoEquilibrioFiscalAnterior;
        protected CompositeField CompositeField32;
        protected PTextBox txtPrecoEquilibrioAnterior;
        protected CompositeField CompositeField34;
        protected PTextBox txtMarkUpAnterior;
        protected CompositeField CompositeField81;
        protected PTextBox txtMarkUpPrecoCompraAnterior;
        /// <summary>
        /// Declared after the whole Anterior set; the Novo controls that follow repeat that set,
        /// plus extra boxes for suggested prices, current values and tax rules.
        /// </summary>
        protected PPanel panelFormacaoPrecoNovo;

        protected PPanel pnlTabelaPreco;
        protected ColumnLayout ColumnLayout5;
        protected PPanel PPanel20;

        protected CompositeField CompositeField86;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PComboBox cmbEmbalagens;

        protected PPanel PPanel21;

        /// <summary>
        /// Read-out boxes for current purchase, cost and sale prices and current stock, all with
        /// the suffix AtualDisplayNovo and kept apart from the editable Novo figures.
        /// </summary>
        protected PTextBox txtPrecoCompraAtualDisplayNovo;
        protected PTextBox txtPrecoCustoAtualDisplayNovo;

        protected PPanel PPanel22;
        protected PTextBox txtPrecoVendaAtualDisplayNovo;
        protected PTextBox txtEstoqueAtualDisplayNovo;
        protected PPanel pnlValores;
        /// <summary>
        /// Hidden flag named for whether the Novo values have been calculated. hiddenItemOrigemNovo
        /// mirrors hiddenItemOrigemSimplificadaNovo in the simplified window.
        /// </summary>
        protected PHidden hiddenIsValoresCalculadosNovo;
        protected PHidden hiddenItemOrigemNovo;
        protected ColumnLayout ColumnLayout3;
        /// <summary>
        /// The Novo Entrada lines mirror the Anterior ones in the same order. Their CompositeField
        /// numbers follow no shared scheme, for example CompositeField40 here against
        /// CompositeField3, so pair controls by name, not by number.
        /// </summary>
        protected PPanel pnlImpostoEntradaNovo;
        protected CompositeField CompositeField40;
        protected PTextBox txtPrecoCompraNovo;
        protected CompositeField CompositeField41;
        protected PTextBox txtFreteEntradaPercentualNovo;
        protected PTextBox txtFreteEntradaValorNovo;
        protected Image Image2;
        protected CompositeField CompositeField42;
        protected PTextBox txtOutrasDespesasEntradaPercentualNovo;
        protected PTextBox txtOutrasDespesasEntradaValorNovo;
        protected Image Image3;
        protected CompositeField CompositeField43;
        protected PTextBox txtDescontoEntradaPercentualNovo;
        protected PTextBox txtDescontoEntradaValorNovo;
        protected Image Image4;
        protected CompositeField CompositeField44;
        protected PTextBox txtAliquotaReducaoIcmsEntradaPercentualNovo;
        protected PTextBox txtAliquotaReducaoIcmsEntradaValorNovo;
        protected CompositeField CompositeField99;
        protected PTextBox txtIcmsDesoneradoEntradaPercentualNovo;
        protected PTextBox txtIcmsDesoneradoEntradaValorNovo;
        protected CompositeField CompositeField45;
        protected PTextBox txtAliquotaIcmsEntradaPercentualNovo;
        protected PTextBox txtAliquotaIcmsEntradaValorNovo;
        protected Image Image5;
        protected PImageButton btnDescricaoIcmsEntradaNovo;
        protected CompositeField CompositeField46;
        protected PTextBox txtMvaEntradaPercentualNovo;
        protected PTextBox txtMvaEntradaValorNovo;
        protected CompositeField CompositeField47;
        protected PTextBox txtPautaEntradaValorNovo;
        protected CompositeField CompositeField48;
        protected PTextBox txtAliquotaReducaoIcmsStEntradaPercentualNovo;
        protected PTextBox txtAliquotaReducaoIcmsStEntradaValorNovo;
        protected CompositeField CompositeField49;
        protected PTextBox txtAliquotaIcmsStCreditoEntradaPercentualNovo;
        protected PTextBox txtAliquotaIcmsStCreditoEntradaValorNovo;
        protected CompositeField CompositeField50;
        protected PTextBox txtAliquotaIcmsStEntradaPercentualNovo;
        protected PTextBox txtAliquotaIcmsStEntradaValorNovo;
        protected Image Image6;
        protected PImageButton btnDescricaoIcmsStEntradaNovo;
        protected CompositeField CompositeField200;
        protected PTextBox txtFcpStEntradaValorNovo;
        protected CompositeField CompositeField51;
        protected PTextBox txtAliquotaIpiEntradaPercentualNovo;
        protected PTextBox txtAliquotaIpiEntradaValorNovo;
        protected Image Image7;
        protected CompositeField CompositeField52;
        protected PTextBox txtAliquotaPisEntradaPercentualNovo;
        protected PTextBox txtAliquotaPisEntradaValorNovo;
        protected Image Image8;
        protected CompositeField CompositeField53;
        protected PTextBox txtAliquotaCofinsEntradaPercentualNovo;
        protected PTextBox txtAliquotaCofinsEntradaValorNovo;
        protected Image Image9;
        protected CompositeField CompositeField93;
        protected PTextBox txtFreteFaturamentoEntradaValorNovo;
        protected CompositeField CompositeField94;
        protected PTextBox txtImpostosFaturamentoEntradaValorNovo;
        protected CompositeField CompositeField95;
        protected PTextBox txtOutrosFaturamentoEntradaValorNovo;
        protected CompositeField CompositeField54;
        /// <summary>
        /// The Novo effective purchase price has no Novo suffix, unlike its Anterior counterpart
        /// txtPrecoEfetivoDeCompraAnterior.
        /// </summary>
        protected PTextBox txtPrecoEfetivoDeCompra;
        protected PTextBox txtPrecoCustoNovo;
        /// <summary>
        /// PPanel7 opens the Novo Saida lines, in the same order as PPanel5 in the Anterior set.
        /// </summary>
        protected PPanel PPanel7;
        protected CompositeField CompositeField102;
        protected PTextBox txtAliquotaSimplesSaidaPercentualNovo;
        protected PTextBox txtAliquotaSimplesSaidaValorNovo;
        protected CompositeField CompositeField55;
        protected PTextBox txtImpostoRendaPercentualNovo;
        protected PTextBox txtImpostoRendaValorNovo;
        protected Image Image10;
        protected CompositeField CompositeField56;
        protected PTextBox txtAliquotaCsllPercentualNovo;
        protected PTextBox txtAliquotaCsllValorNovo;
        protected Image Image11;
        protected CompositeField CompositeField57;
        protected PTextBox txtAliquotaCppPercentualNovo;
        protected PTextBox txtAliquotaCppValorNovo;
        protected Image Image12;
        protected CompositeField CompositeField58;
        protected PTextBox txtAliquotaReducaoIcmsSaidaPercentualNovo;
        protected PTextBox txtAliquotaReducaoIcmsSaidaValorNovo;
        protected CompositeField CompositeField59;
        protected PTextBox txtAliquotaIcmsSaidaPercentualNovo;
        protected PTextBox txtAliquotaIcmsSaidaValorNovo;
        protected Image Image13;
        protected PImageButton btnDescricaoIcmsSaidaNovo;
        protected CompositeField CompositeField60;
        protected PTextBox txtMvaSaidaPercentualNovo;
        protected PTextBox txtMvaSaidaValorNovo;
        protected CompositeField CompositeField61;
        protected PTextBox txtPautaSaidaValorNovo;
        protected CompositeField CompositeField62;
        protected PTextBox txtAliquotaReducaoIcmsStSaidaPercentualNovo;
        protected PTextBox txtAliquotaReducaoIcmsStSaidaValorNovo;
        protected CompositeField CompositeField63;
        protected PTextBox txtAliquotaIcmsStSaidaPercentualNovo;
        protected PTextBox txtAliquotaIcmsStSaidaValorNovo;
        protected CompositeField CompositeField64;
        protected PTextBox txtAliquotaIcmsStCreditoSaidaPercentualNovo;
        protected PTextBox txtAliquotaIcmsStCreditoSaidaValorNovo;
        protected CompositeField CompositeField65;
        protected PTextBox txtAliquotaIpiSaidaPercentualNovo;
        protected PTextBox txtAliquotaIpiSaidaValorNovo;
        protected CompositeField CompositeField66;
        protected PTextBox txtAliquotaPisSaidaPercentualNovo;
        protected PTextBox txtAliquotaPisSaidaValorNovo;
        protected Image Image14;
        protected CompositeField CompositeField67;
        protected PTextBox txtAliquotaCofinsSaidaPercentualNovo;
        protected PTextBox txtAliquotaCofinsSaidaValorNovo;
        protected Image Image15;
        /// <summary>
        /// Four DisplayField fields are declared together here with no CompositeField of their own.
        /// </summary>
        protected DisplayField DisplayField2;
        protected DisplayField DisplayField3;
        protected DisplayField DisplayField4;
        protected DisplayField DisplayField5;

        protected CompositeField CompositeField115;
        /// <summary>
        /// The tax-rule search box, its description box and an update button exist only on the Novo
        /// side; the Anterior set has no RegraTributaria controls.
        /// </summary>
        protected PEntitySearchField txtRegraTributaria;
        protected PTextBox txtRegraTributariaDescricao;
        protected PSmallButton btnRegraTributariaAtualizar;

        /// <summary>
        /// Three public product fields: a quantity, a package quantity and a PDateBox. They are the
        /// only date control and the only public inputs in the Novo set.
        /// </summary>
        public PTextBox txtProdutoQtdNota;
        public PTextBox txtProdutoQtdEmbalagemNovo;
        public PDateBox txtProdutoDataVencimentoNovo;

        /// <summary>
        /// PPanel8 holds the Novo cost and profit lines, mirroring PPanel6.
        /// </summary>
        protected PPanel PPanel8;
        protected CompositeField CompositeField68;
        protected PTextBox txtCustoFuncionalPercentualNovo;
        protected PTextBox txtCustoFuncionalValorNovo;
        protected Image Image16;
        protected CompositeField CompositeField69;
        protected PTextBox txtComissaoPercentualNovo;
        protected PTextBox txtComissaoValorNovo;
        protected Image Image17;
        protected CompositeField CompositeField70;
        protected PTextBox txtLucroPercentualNovo;
        protected PTextBox txtLucroValorNovo;
        protected Image Image18;
        protected CompositeField CompositeField33;
        protected PTextBox txtLucroAtacadoPercentualNovo;
        protected PTextBox txtLucroAtacadoValorNovo;
        protected Image Image20;
        protected CompositeField CompositeField71;
        /// <summary>
        /// The suggested sale price is paired with the editable sale price in one CompositeField.
        /// txtPrecoAtacadoSugeridoNovo pairs the same way with txtPrecoAtacadoNovo.
        /// </summary>
        protected PTextBox txtPrecoVendaSugeridoNovo;
        protected PTextBox txtPrecoVendaNovo;

        protected CompositeField CompositeField88;
        protected PTextBox txtQtdeMinimaPrecoAtacadoNovo;
        protected CompositeField CompositeField89;
        protected PTextBox txtPrecoAtacadoSugeridoNovo;
        protected PTextBox txtPrecoAtacadoNovo;
        protected CompositeField CompositeField73;
        /// <summary>
        /// Equilibrium and markup rows mirror the Anterior ones one for one.
        /// </summary>
        protected PTextBox txtPrecoEquilibrioFiscalNovo;
        protected CompositeField CompositeField74;
        protected PTextBox txtPrecoEquilibrioNovo;
        protected CompositeField CompositeField75;
        protected PTextBox txtMarkUpNovo;
        protected CompositeField CompositeField82;
        protected PTextBox txtMarkUpPrecoCompraNovo;
        protected CompositeField CompositeField76;
        /// <summary>
        /// Two form buttons share CompositeField76: one named for calculating the Novo values and
        /// one named for keeping the current price.
        /// </summary>
        protected PFormButton btnCalcularValoresNovo;
        protected PFormButton btnManterPrecoAtual;
        protected DisplayField DisplayField7;


        /// <summary>
        /// Starts the clone controls: a form button in its own CompositeField, then a separate
        /// PWindow with a toolbar, confirm and cancel buttons and a content panel.
        /// </summary>
        protected CompositeField cfClonarFormacaoPreco;
        protected PFormButton btnClonarFormacaoPreco;
        protected PWindow windowClonaFormacaoPreco;
        protected PPanel pnlClonaFormacaoPreco;
        protected Toolbar Toolbar3;
        protected PButton btnConfirmarCloneFormacaoPreco;
        protected PButton btnCancelarCloneFormacaoPreco;
        protected PPanel pnlClonaFormacaoPrecoContent;
        /// <summary>
        /// The last field declared, a hidden field named for the tables used in cloning, inside the
        /// clone window's controls.
        /// </summary>
        protected PHidden hiddenTabelasClonagem;
        #endregion
        #endregion
    }
}
