/*
 * Declares the server-side control fields and two script-text constants of a page class deriving
 * from WPGenerica; no methods appear here, only references that page code uses to read and set
 * controls. The class is marked Obsolete with its error flag set to true, so any other code that
 * names this type fails to compile, and the message points to the same-named class in
 * PelnoDex.Web.Operacoes.FormacaoPreco. That namespace is imported above, yet inside this
 * namespace the simple name still binds to the local class, because C# searches the enclosing
 * namespace before using directives.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Domain;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Business.Cadastros;
using PelnoDex.Web.Operacoes.FormacaoPreco;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    [Obsolete("PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorFormacaoPreco is deprecated, please use PelnoDex.Web.Operacoes.FormacaoPreco.FrmNotaFiscalFornecedorFormacaoPreco instead.", true)]
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        /// <summary>
        /// Script text that calls a client function with no arguments. As a const, its value is
        /// copied into each reading site at compile time, so editing it affects only code
        /// recompiled against it. If the text is run as script, the browser page must define
        /// calcularFormacaoPrecoPadrao, or the call fails in the browser rather than on the server.
        /// </summary>
        const string BlurGenericListenerPadrao = "calcularFormacaoPrecoPadrao();";
        /// <summary>
        /// Same shape as the constant above; the two strings differ only in the Padrao or Simples
        /// suffix of the function name. A typo in either shows up only as a browser script error,
        /// never at compile time.
        /// </summary>
        const string BlurGenericListenerSimples = "calcularFormacaoPrecoSimples();";

        /// <summary>
        /// An Ext.Net Viewport takes the whole browser window as its area and lays its items out
        /// again when the window is resized. Ext allows one viewport per page, so adding a second
        /// would compete with this one for the document body.
        /// </summary>
        protected Viewport Viewport1;
        protected PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PButton btnCancelar;
        /// <summary>
        /// An Ext.Net ColumnLayout places child panels left to right. Each child gets either a
        /// fixed width or a columnWidth fraction of the remaining space; fractions that add up to
        /// more than one push the columns past the row.
        /// </summary>
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        /// <summary>
        /// CompositeField is the Ext.Net container that shows several child fields side by side on
        /// one form row. The order of these declarations has no effect on layout; ASP.NET binds
        /// each field by control ID, not by its position in this list.
        /// </summary>
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PTextBox txtModeloDescricao;
        /// <summary>
        /// Holding the hidden controls as fields lets server code read or set their values during a
        /// request without searching the control tree. In ASP.NET a protected field stays null when
        /// no control with a matching ID exists, and the first access to it then throws
        /// NullReferenceException.
        /// </summary>
        protected PHidden HiddenLiberacaoKey;
        protected PHidden HiddenLiberacaoPreFilters;
        protected PHidden hiddenNotaPrimaryKey;
        protected PHidden hiddenEmpresa;
        protected PHidden hiddenPessoa;
        protected PHidden hiddenModelo;
        protected PHidden hiddenSerie;
        protected PHidden hiddenNumero;
        protected PPanel PPanel4;
        protected PPanel PPanel14;
        protected CompositeField CompositeField96;
        /// <summary>
        /// The faturamento boxes come in Percentual and Valor pairs for frete, impostos and outros.
        /// Each box of a pair is a separate field, so code that writes one box leaves its partner
        /// unchanged unless it sets both.
        /// </summary>
        protected PTextBox txtFreteFaturamentoPercentual;
        protected PTextBox txtFreteFaturamentoValor;
        protected CompositeField CompositeField97;
        protected PTextBox txtImpostosFaturamentoPercentual;
        protected PTextBox txtImpostosFaturamentoValor;
        protected CompositeField CompositeField98;
        protected PTextBox txtOutrosFaturamentoPercentual;
        protected PTextBox txtOutrosFaturamentoValor;
        protected PPanel PPanel9;
        protected PButton btnFaturarTodos;
        protected PButton btnAtualizarPrecosCompra;
        protected PPanel PPanel1;
        protected ColumnLayout ColumnLayout4;
        protected PPanel pnlProdutos;
        protected PHidden gridProdutosHiddenPreFilters;
        /// <summary>
        /// A BorderLayout splits its container into named regions around a center region that Ext
        /// requires. Ext reports a client error at render time if no item takes the center, so that
        /// item must stay when items are moved.
        /// </summary>
        protected BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Menu menuAcoes;
        protected PPanel PPanel18;
        /// <summary>
        /// gridProdutos and gridFormacoesPreco are both UcLockedGridPanel. Each is declared after a
        /// hidden field whose name is the grid's prefix plus HiddenPreFilters, so renaming a grid
        /// without its hidden field breaks that name correspondence.
        /// </summary>
        protected UcLockedGridPanel gridProdutos;
        protected PPanel pnlFormacoesPreco;
        protected PHidden gridFormacoesPrecoHiddenPreFilters;
        protected BorderLayout BorderLayout2;
        protected PPanel PPanel17;
        protected Toolbar toolBarPesquisaFormacaoPreco;
        protected PButton btnAcoesFormacaoPreco;
        protected Menu menuAcoesFormacaoPreco;
        /// <summary>
        /// These two are the only menu items this class holds as fields. They are therefore the
        /// only entries of menuAcoesFormacaoPreco that server code can enable, hide or relabel
        /// directly through a field.
        /// </summary>
        protected PMenuItem menuEditarFormacaoPrecoItem;
        protected PMenuItem menuExcluirFormacaoPreco;
        protected PPanel PPanel19;
        protected UcLockedGridPanel gridFormacoesPreco;
        /// <summary>
        /// windowFormacaoPrecoSimplificada and windowProduto are the two PWindow fields. Each group
        /// declares its own cancel button, btnCancelarFormacaoPrecoSimplificada and
        /// btnCancelarFormacaoPreco, and both are distinct from btnCancelar in the page toolbar.
        /// </summary>
        protected PWindow windowFormacaoPrecoSimplificada;
        protected PPanel PPanel10;
        protected Toolbar Toolbar2;
        protected PButton btnConfirmarFormacaoPrecoSimplificada;
        protected PButton btnCancelarFormacaoPrecoSimplificada;
        /// <summary>
        /// An Ext TabPanel shows one child panel at a time. By default Ext renders a tab's items
        /// only when that tab is first shown, so client script that reaches into an unopened tab
        /// may find its fields not yet created.
        /// </summary>
        protected TabPanel tabPanel1;
        protected PPanel PPanel11;
        /// <summary>
        /// Each SimplificadaAnterior box below has a SimplificadaNovo box with the same base name
        /// further down, apart from PrecoCusto and MarkUpPercentual. Those two appear in this class
        /// only with the Anterior suffix.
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
        /// cmpPrecoVendaSimplificadaAnterior, cmpPrecoVendaTabelaDoisSimplificadaAnterior and
        /// cmpPrecoVendaTabelaDoisSimplificadaNovo are the only composites named with cmp rather
        /// than a number. They are therefore the only composites this class addresses through a
        /// readable field name.
        /// </summary>
        protected CompositeField cmpPrecoVendaSimplificadaAnterior;
        protected PTextBox txtPrecoVendaSimplificadaAnterior;
        protected CompositeField cmpPrecoVendaTabelaDoisSimplificadaAnterior;
        protected PTextBox txtPrecoVendaTabelaDoisSimplificadaAnterior;
        protected PPanel PPanel15;
        protected PPanel PPanel13;
        protected CompositeField CompositeField78;
        protected PEntitySearchField txtProdutoEmbalagemFormacaoSimplificada;
        protected PTextBox txtProdutoEmbalagemFormacaoSimplificadaDescricao;
        protected PComboBox cmbEmbalagensFormacaoSimplificada;
        protected PPanel pnlFormacaoPrecoSimplificadaNovo;
        /// <summary>
        /// hiddenNotaFiscalFornecedorItemSimplificadaNovo and hiddenNotaFiscalFornecedorItemNovo
        /// differ only by Simplificada and belong to the two separate groups of window fields. Code
        /// must read the one that matches the window it handles.
        /// </summary>
        protected PHidden hiddenNotaFiscalFornecedorItemSimplificadaNovo;
        protected PHidden hiddenEditarFormacaoPreco;
        protected PTextBox txtPrecoCompraSimplificadaNovo;
        protected PTextBox txtDescontoValorSimplificadaNovo;
        protected CompositeField CompositeField83;
        protected PTextBox txtIpiPercentualSimplificadaNovo;
        protected PTextBox txtIpiValorSimplificadaNovo;
        protected PTextBox txtOutrasDespesasValorSimplificadaNovo;
        protected PTextBox txtFreteValorSimplificadaNovo;
        protected PTextBox txtIcmsStValorSimplificadaNovo;
        protected CompositeField CompositeField35;
        protected PTextBox txtMarkUpValorSimplificadaNovo;
        protected CompositeField CompositeField77;
        protected PTextBox txtPrecoVendaSimplificadaNovo;
        protected CompositeField cmpPrecoVendaTabelaDoisSimplificadaNovo;
        protected PTextBox txtPrecoVendaTabelaDoisSimplificadaNovo;
        protected CompositeField CompositeField79;
        /// <summary>
        /// btnCalcularValoresSimplificadaNovo, btnCalcularValoresNovo and btnManterPrecoAtual are
        /// the only PFormButton fields. The three btnDescricao buttons are PImageButton, and every
        /// other button is PButton, so code that handles buttons by type must treat these kinds
        /// separately.
        /// </summary>
        protected PFormButton btnCalcularValoresSimplificadaNovo;
        protected DisplayField DisplayField1;
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnCancelarFormacaoPreco;
        protected TabPanel tabPanelFormacaoPreco;
        protected PPanel panelFormacaoPrecoAnterior;
        protected ColumnLayout ColumnLayout2;
        protected PPanel pnlImpostoEntradaAnterior;
        protected CompositeField CompositeField3;
        protected PTextBox txtPrecoCompraAnterior;
        protected CompositeField CompositeField4;
        protected PTextBox txtFreteEntradaPercentualAnterior;
        protected PTextBox txtFreteEntradaValorAnterior;
        /// <summary>
        /// Written as Ext.Net.Image because System.Drawing is also imported and declares its own
        /// Image type. The bare name Image would be ambiguous between the two and would not
        /// compile, so every image field here needs the same qualification.
        /// </summary>
        protected Ext.Net.Image PImage1;
        protected CompositeField CompositeField5;
        protected PTextBox txtOutrasDespesasEntradaPercentualAnterior;
        protected PTextBox txtOutrasDespesasEntradaValorAnterior;
        protected Ext.Net.Image PImage2;
        protected CompositeField CompositeField6;
        protected PTextBox txtDescontoEntradaPercentualAnterior;
        protected PTextBox txtDescontoEntradaValorAnterior;
        protected Ext.Net.Image PImage3;
        protected CompositeField CompositeField8;
        protected PTextBox txtAliquotaReducaoIcmsEntradaPercentualAnterior;
        protected PTextBox txtAliquotaReducaoIcmsEntradaValorAnterior;
        protected CompositeField CompositeField7;
        protected PTextBox txtAliquotaIcmsEntradaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsEntradaValorAnterior;
        protected Ext.Net.Image PImage4;
        /// <summary>
        /// This is one of the three PImageButton fields, all in the Anterior groups, and each is
        /// declared right after an ICMS composite and its image. No Novo group declares a matching
        /// button field.
        /// </summary>
        protected PImageButton btnDescricaoIcmsEntradaAnterior;
        protected CompositeField CompositeField100;
        protected PTextBox txtIcmsDesoneradoEntradaPercentualAnterior;
        protected PTextBox txtIcmsDesoneradoEntradaValorAnterior;
        protected CompositeField CompositeField10;
        protected PTextBox txtMvaEntradaPercentualAnterior;
        protected PTextBox txtMvaEntradaValorAnterior;
        protected CompositeField CompositeField11;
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
        protected Ext.Net.Image PImage5;
        protected PImageButton btnDescricaoIcmsStEntradaAnterior;
        protected CompositeField CompositeField12;
        protected PTextBox txtAliquotaIpiEntradaPercentualAnterior;
        protected PTextBox txtAliquotaIpiEntradaValorAnterior;
        protected Ext.Net.Image Image1;
        protected CompositeField CompositeField14;
        protected PTextBox txtAliquotaPisEntradaPercentualAnterior;
        protected PTextBox txtAliquotaPisEntradaValorAnterior;
        protected Ext.Net.Image PImage6;
        protected CompositeField CompositeField13;
        protected PTextBox txtAliquotaCofinsEntradaPercentualAnterior;
        protected PTextBox txtAliquotaCofinsEntradaValorAnterior;
        protected Ext.Net.Image PImage7;
        protected CompositeField CompositeField72;
        protected PTextBox txtFreteFaturamentoEntradaValorAnterior;
        protected CompositeField CompositeField91;
        protected PTextBox txtImpostosFaturamentoEntradaValorAnterior;
        protected CompositeField CompositeField92;
        protected PTextBox txtOutrosFaturamentoEntradaValorAnterior;
        protected CompositeField CompositeField15;
        protected PTextBox txtPrecoCustoAnterior;
        protected PPanel PPanel5;
        protected CompositeField CompositeField101;
        /// <summary>
        /// From here the Anterior saida group pairs each tax as Percentual and Valor boxes, except
        /// Pauta, which has only a Valor box. The same holds for the entrada Pauta box above.
        /// </summary>
        protected PTextBox txtAliquotaSimplesSaidaPercentualAnterior;
        protected PTextBox txtAliquotaSimplesSaidaValorAnterior;
        protected CompositeField CompositeField25;
        protected PTextBox txtImpostoRendaPercentualAnterior;
        protected PTextBox txtImpostoRendaValorAnterior;
        protected Ext.Net.Image PImage8;
        protected CompositeField CompositeField26;
        protected PTextBox txtAliquotaCsllPercentualAnterior;
        protected PTextBox txtAliquotaCsllValorAnterior;
        protected Ext.Net.Image PImage9;
        protected CompositeField CompositeField27;
        protected PTextBox txtAliquotaCppPercentualAnterior;
        protected PTextBox txtAliquotaCppValorAnterior;
        protected Ext.Net.Image PImage10;
        protected CompositeField CompositeField17;
        protected PTextBox txtAliquotaReducaoIcmsSaidaPercentualAnterior;
        protected PTextBox txtAliquotaReducaoIcmsSaidaValorAnterior;
        protected CompositeField CompositeField16;
        protected PTextBox txtAliquotaIcmsSaidaPercentualAnterior;
        protected PTextBox txtAliquotaIcmsSaidaValorAnterior;
        protected Ext.Net.Image PImage11;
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
        protected Ext.Net.Image PImage12;
        protected CompositeField CompositeField22;
        protected PTextBox txtAliquotaCofinsSaidaPercentualAnterior;
        protected PTextBox txtAliquotaCofinsSaidaValorAnterior;
        protected Ext.Net.Image PImage13;
        protected PPanel PPanel6;
        protected CompositeField CompositeField28;
        protected PTextBox txtCustoFuncionalPercentualAnterior;
        protected PTextBox txtCustoFuncionalValorAnterior;
        protected Ext.Net.Image PImage14;
        protected CompositeField CompositeField29;
        protected PTextBox txtComissaoPercentualAnterior;
        protected PTextBox txtComissaoValorAnterior;
        protected Ext.Net.Image PImage15;
        protected CompositeField CompositeField30;
        protected PTextBox txtLucroPercentualAnterior;
        protected PTextBox txtLucroValorAnterior;
        protected Ext.Net.Image PImage16;
        protected CompositeField CompositeField90;
        protected PTextBox txtLucroAtacadoPercentualAnterior;
        protected PTextBox txtLucroAtacadoValorAnterior;
        protected Ext.Net.Image Image19;
        protected CompositeField CompositeField31;
        protected PTextBox txtPrecoVendaAnterior;
        protected CompositeField CompositeField85;
        /// <summary>
        /// The atacado quantity box is declared without a Valor or Percentual partner. Its
        /// counterpart txtQtdeMinimaPrecoAtacadoNovo appears later in the PPanel8 group.
        /// </summary>
        protected PTextBox txtQtdeMinimaPrecoAtacadoAnterior;
        protected CompositeField CompositeField87;
        protected PTextBox txtPrecoAtacadoAnterior;
        protected CompositeField CompositeField24;
        protected PTextBox txtPrecoEquilibrioFiscalAnterior;
        protected CompositeField CompositeField32;
        protected PTextBox txtPrecoEquilibrioAnterior;
        protected CompositeField CompositeField34;
        protected PTextBox txtMarkUpAnterior;
        protected CompositeField CompositeField81;
        protected PTextBox txtMarkUpPrecoCompraAnterior;
        /// <summary>
        /// panelFormacaoPrecoNovo is declared right after the last Anterior field, so every field
        /// between here and the end belongs to the Novo side of the window.
        /// </summary>
        protected PPanel panelFormacaoPrecoNovo;
        protected PPanel pnlTabelaPreco;
        protected ColumnLayout ColumnLayout5;
        protected PPanel PPanel20;
        protected CompositeField CompositeField86;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PComboBox cmbEmbalagens;
        protected PPanel PPanel21;
        protected PTextBox txtPrecoCompraAtualDisplayNovo;
        protected PTextBox txtPrecoCustoAtualDisplayNovo;
        protected PPanel PPanel22;
        protected PTextBox txtPrecoVendaAtualDisplayNovo;
        protected PTextBox txtEstoqueAtualDisplayNovo;
        protected PPanel pnlValores;
        /// <summary>
        /// hiddenIsValoresCalculadosNovo and hiddenNotaFiscalFornecedorItemNovo are the hidden
        /// fields declared in the pnlValores group. Like the other hidden fields, server code reads
        /// their values directly through these references.
        /// </summary>
        protected PHidden hiddenIsValoresCalculadosNovo;
        protected PHidden hiddenNotaFiscalFornecedorItemNovo;
        protected ColumnLayout ColumnLayout3;
        protected PPanel pnlImpostoEntradaNovo;
        protected CompositeField CompositeField40;
        protected CompositeField CompositeField41;
        protected Ext.Net.Image Image2;
        protected CompositeField CompositeField42;
        protected Ext.Net.Image Image3;
        protected CompositeField CompositeField43;
        protected Ext.Net.Image Image4;
        protected CompositeField CompositeField44;
        protected CompositeField CompositeField99;
        protected CompositeField CompositeField45;
        protected Ext.Net.Image Image5;
        protected CompositeField CompositeField46;
        protected CompositeField CompositeField47;
        protected CompositeField CompositeField48;
        protected CompositeField CompositeField49;
        /// <summary>
        /// Within the composites of pnlImpostoEntradaNovo, this value box is the only text box the
        /// class holds as a field. Code here reaches no other entrada Novo input through a field.
        /// </summary>
        protected PTextBox txtAliquotaIcmsStCreditoEntradaValorNovo;
        protected CompositeField CompositeField50;
        protected Ext.Net.Image Image6;
        protected CompositeField CompositeField51;
        protected Ext.Net.Image Image7;
        protected CompositeField CompositeField52;
        protected Ext.Net.Image Image8;
        protected CompositeField CompositeField53;
        protected Ext.Net.Image Image9;
        protected CompositeField CompositeField93;
        protected CompositeField CompositeField94;
        protected CompositeField CompositeField95;
        protected CompositeField CompositeField54;
        protected PPanel PPanel7;
        protected CompositeField CompositeField102;
        protected CompositeField CompositeField55;
        protected Ext.Net.Image Image10;
        protected CompositeField CompositeField56;
        protected Ext.Net.Image Image11;
        protected CompositeField CompositeField57;
        protected Ext.Net.Image Image12;
        protected CompositeField CompositeField58;
        protected CompositeField CompositeField59;
        protected Ext.Net.Image Image13;
        protected CompositeField CompositeField60;
        /// <summary>
        /// In the PPanel7 saida group, the text boxes held as fields are this one and the
        /// ReducaoIcmsSt, IcmsSt and IcmsStCredito value boxes that follow. All four are Valor
        /// boxes; no Percentual box of this group is declared.
        /// </summary>
        protected PTextBox txtMvaSaidaValorNovo;
        protected CompositeField CompositeField61;
        protected CompositeField CompositeField62;
        protected PTextBox txtAliquotaReducaoIcmsStSaidaValorNovo;
        protected CompositeField CompositeField63;
        protected PTextBox txtAliquotaIcmsStSaidaValorNovo;
        protected CompositeField CompositeField64;
        protected PTextBox txtAliquotaIcmsStCreditoSaidaValorNovo;
        protected CompositeField CompositeField65;
        protected CompositeField CompositeField66;
        protected Ext.Net.Image Image14;
        protected CompositeField CompositeField67;
        protected Ext.Net.Image Image15;
        /// <summary>
        /// An Ext DisplayField renders read-only text and does not submit a value. Anything shown
        /// in these fields is for the user to see and is not read back from a form post.
        /// </summary>
        protected DisplayField DisplayField2;
        protected DisplayField DisplayField3;
        protected DisplayField DisplayField4;
        protected DisplayField DisplayField5;
        protected DisplayField DisplayField6;
        /// <summary>
        /// txtProdutoQtdNota, txtProdutoQtdEmbalagemNovo and txtProdutoDataVencimentoNovo follow
        /// the display fields. Of these, only the last is a PDateBox; the other two are PTextBox
        /// like most inputs here.
        /// </summary>
        protected PTextBox txtProdutoQtdNota;
        protected PTextBox txtProdutoQtdEmbalagemNovo;
        protected PDateBox txtProdutoDataVencimentoNovo;
        protected PPanel PPanel8;
        protected CompositeField CompositeField68;
        protected Ext.Net.Image Image16;
        protected CompositeField CompositeField69;
        protected Ext.Net.Image Image17;
        protected CompositeField CompositeField70;
        protected Ext.Net.Image Image18;
        protected CompositeField CompositeField33;
        protected Ext.Net.Image Image20;
        protected CompositeField CompositeField71;
        /// <summary>
        /// txtPrecoVendaSugeridoNovo and txtQtdeMinimaPrecoAtacadoNovo are the only text boxes
        /// declared in the PPanel8 group. The composites around them are declared without inner
        /// field references.
        /// </summary>
        protected PTextBox txtPrecoVendaSugeridoNovo;
        protected CompositeField CompositeField88;
        protected PTextBox txtQtdeMinimaPrecoAtacadoNovo;
        protected CompositeField CompositeField89;
        protected CompositeField CompositeField73;
        protected CompositeField CompositeField74;
        protected CompositeField CompositeField75;
        protected CompositeField CompositeField82;
        protected CompositeField CompositeField76;
        /// <summary>
        /// btnCalcularValoresNovo and btnManterPrecoAtual close the Novo group. Both are
        /// PFormButton, matching btnCalcularValoresSimplificadaNovo in the simplified window.
        /// </summary>
        protected PFormButton btnCalcularValoresNovo;
        protected PFormButton btnManterPrecoAtual;
        protected DisplayField DisplayField7;
    }
}
