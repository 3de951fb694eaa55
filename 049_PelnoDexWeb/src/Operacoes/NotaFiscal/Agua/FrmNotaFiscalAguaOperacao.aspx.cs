/*
 * Server side of an Ext.Net page that creates or opens a water fiscal note header, manages its
 * item lines in a modal window and then concludes the note. Page_Load binds each control to an
 * entity column and reattaches event handlers on every request. The first request either loads the
 * note named by the encrypted PrimaryKey query value or disables the item panel until
 * btnIniciarNota_Click creates a note. The note key is kept in hiddenNotaPrimaryKey, and handlers
 * rebuild NotaFiscalAgua from it. Item saves and deletes run in transactions, CalcularTotais
 * refreshes the totals, and btnConfirmar_Click marks the note Autorizada.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Delegates;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Cadastros.Produto;
using Ext.Net;
using PelnoDex.Business.Cadastros;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Agua
{
    /// <summary>
    /// The page shares state between requests only through the hidden controls; the entity
    /// properties below start empty on each request.
    /// </summary>
    public class FrmNotaFiscalAguaOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Variáveis de Controle na Página
        /// <summary>
        /// Each field in this region holds a server control declared in the page markup, matched by
        /// its ID, so renaming a field means renaming the control ID as well.
        /// </summary>
        protected Viewport Viewport1;
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkNaoRealizarCalculos;
        protected TableLayout TableLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        /// <summary>
        /// Item key for the product window: an empty value makes btnConfirmarProduto_Click build a
        /// new item, and a filled value makes it save over that existing item.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoPrimaryKey;
        protected CompositeField CompositeField4;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoAgua;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoAguaDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnProdutoCarregarTributos;
        protected DisplayField DisplayField5;
        protected CompositeField CompositeField6;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoCfop;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoCfopDescricao;
        protected CompositeField CompositeField12;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoUnidade;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoUnidadeDescricao;
        protected CompositeField CompositeField18;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaContabil;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaContabilDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoNaturezaBaseCalculo;
        protected DisplayField DisplayField6;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoQuantidade;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPreco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescontoValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoOutrasDespesasPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoOutrasDespesasValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPrecoLiquido;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel18;
        protected CompositeField CompositeField7;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoIcms;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoIcmsDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoBaseCalculoIcms;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoIcmsPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoIcmsValor;
        protected DisplayField DisplayField1;
        protected CompositeField CompositeField9;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoPis;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPisDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoBaseCalculoPis;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPisPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoPisValor;
        protected DisplayField DisplayField2;
        protected CompositeField CompositeField10;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoCofins;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoCofinsDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoBaseCalculoCofins;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoCofinsPercentual;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoCofinsValor;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        /// <summary>
        /// Key of the note being edited, kept across requests. Every handler that touches the note
        /// or its items reads it, and an empty value means no note has been started.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaPrimaryKey;
        /// <summary>
        /// This field and the four after it receive the Empresa, Pessoa, Modelo, Serie and Numero
        /// of the note whenever a note is started or loaded.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEmpresa;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPessoa;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenModelo;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenSerie;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNumero;
        protected ColumnLayout ColumnLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected CompositeField CompositeField3;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;
        protected CompositeField CompositeField11;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCodigoConsumo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoConsumoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissao;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataLancamento;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarNota;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected TabPanel tabPanel;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        /// <summary>
        /// Handed to gridProduto in Page_Load as its HiddenPreFilters holder.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected Toolbar toolBarPesquisa;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected Menu menuAcoes;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnDetalharProduto;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoes;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        protected TableLayout TableLayout2;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorProdutos;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorDesconto;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorOutrasDespesas;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblBaseCalculoIcms;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorIcms;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel11;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblBaseCalculoPis;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorPis;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblBaseCalculoCofins;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorCofins;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblValorTotal;
        #endregion

        /// <summary>
        /// An auto-property, so it holds a value only during the first request, when Page_Load sets
        /// it from the query string; on postbacks it keeps the enum default.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Not kept between requests: LoadNotaFiscal, btnIniciarNota_Click,
        /// btnConfirmarProduto_Click, btnConfirmar_Click and gridProdutos_PrepareGridFilters each
        /// assign it again for the current request.
        /// </summary>
        protected NotaFiscalAguaVO NotaFiscalAgua { get; set; }
        
        /// <summary>
        /// Grid setup runs in PreInit, the page stage before controls are created, and after the
        /// base class has finished its own PreInit work.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Runs on every request, including DirectEvent postbacks. Server-side event handlers are
        /// not kept between requests, so the bindings and handler wiring below must be repeated
        /// each time before the event fires.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key arrives encrypted in the query string and is stored already decrypted, so
            // later code such as LoadNotaFiscal and the save handlers can use it as is.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Only the presence of Detalhar counts, not its value. It gives a read-only view: item
            // actions are disabled, the save buttons are hidden and Voltar closes the parent
            // container.
            if (Request.QueryString["Detalhar"] != null)
            {

                btnIncluirProduto.Disabled = true;
                btnEditarProduto.Disabled = true;
                btnExcluirProduto.Disabled = true;

                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;

                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }

            btnIniciarNota.DirectClick += btnIniciarNota_Click;

            #region PMasterVO
            // pMasterEntity is never saved; it only supplies the property expressions that tell
            // each control which note column it edits.
            var pMasterEntity = new NotaFiscalAguaVO();

            // Each lookup field below follows the same pattern: a bound column, a text control
            // that shows the description of the chosen record, the registration page used for
            // searching, and the shared trigger-click and special-key handlers that open that
            // search.
            txtPessoa.SetDataColumn(() => pMasterEntity.Pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPessoa.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtModelo.SetDataColumn(() => pMasterEntity.Modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCodigoConsumo.SetDataColumn(() => pMasterEntity.CodigoConsumoAgua);
            txtCodigoConsumo.DefaultTextControl = txtCodigoConsumoDescricao;
            txtCodigoConsumo.ConsultaUrl = "~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaCodigoConsumo.aspx";
            txtCodigoConsumo.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCodigoConsumo.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSerie.SetDataColumn(() => pMasterEntity.Serie);
            txtNumero.SetDataColumn(() => pMasterEntity.Numero);
            txtObservacoes.SetDataColumn(() => pMasterEntity.Observacoes);
            txtNumeroCliente.SetDataColumn(() => pMasterEntity.NumeroCliente);

            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => pMasterEntity.Cfop);
            // The prefilter restricts the CFOP search to records whose IsEntrada is true;
            // txtProdutoCfop applies the same filter a few lines below.
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event +=PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCfop.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDataEmissao.SetDataColumn(() => pMasterEntity.DataEmissao);
            txtDataLancamento.SetDataColumn(() => pMasterEntity.DataLancamento);
            #endregion

            #region Informações do detalhe - PAguaProduto
            // Plays the same role as pMasterEntity, but for the controls in the product window.
            var produtoAguaItens = new NotaFiscalAguaProdutoItemVO();
            txtProdutoAgua.SetDataColumn(() => produtoAguaItens.AguaProduto);
            txtProdutoAgua.DefaultTextControl = txtProdutoAguaDescricao;
            txtProdutoAgua.ConsultaUrl = "~/Cadastros/NotaFiscal/Agua/Tabelas/FrmCad_AguaProduto.aspx";
            txtProdutoAgua.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoAgua.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Picking a product runs CarregarTributos, which copies that product's default CFOP,
            // unit, price, tax codes and rates into the window; the hidden button gives the search
            // a second path to the same method.
            txtProdutoAgua.SearchComplete += CarregarTributos;
            txtProdutoAgua.BtnAfterSearch = btnProdutoCarregarTributos;
            btnProdutoCarregarTributos.DirectClick += btnProdutoCarregarTributos_Click;

            // Unlike the other window fields, this one is bound to the cfop instance itself and
            // not to a property of produtoAguaItens.
            txtProdutoCfop.SetDataColumn(() => cfop);
            txtProdutoCfop.DefaultTextControl = txtProdutoCfopDescricao;
            txtProdutoCfop.AddPreFilter(() => cfop.IsEntrada, true);
            txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtProdutoCfop.DirectEvents.TriggerClick.Event +=PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCfop.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoQuantidade.SetDataColumn(() => produtoAguaItens.Quantidade);
            txtProdutoUnidade.SetDataColumn(() => produtoAguaItens.ProdutoUnidade);
            txtProdutoUnidade.DefaultTextControl = txtProdutoUnidadeDescricao;
            txtProdutoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtProdutoUnidade.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoUnidade.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoPreco.SetDataColumn(() => produtoAguaItens.ValorUnitarioBruto);
            txtProdutoPrecoLiquido.SetDataColumn(() => produtoAguaItens.ValorTotalLiquido);
            txtProdutoOutrasDespesasPercentual.SetDataColumn(() => produtoAguaItens.OutrasDespesasPercentual);
            txtProdutoOutrasDespesasValor.SetDataColumn(() => produtoAguaItens.OutrasDespesas);
            txtProdutoDescontoPercentual.SetDataColumn(() => produtoAguaItens.DescontoPercentual);
            txtProdutoDescontoValor.SetDataColumn(() => produtoAguaItens.DescontoValor);

            txtProdutoIcms.SetDataColumn(() => produtoAguaItens.CstIcms);
            txtProdutoIcms.DefaultTextControl = txtProdutoIcmsDescricao;
            txtProdutoIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtProdutoIcms.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoIcms.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoBaseCalculoIcms.SetDataColumn(() => produtoAguaItens.BaseCalculoIcms);
            txtProdutoIcmsPercentual.SetDataColumn(() => produtoAguaItens.IcmsPercentual);
            txtProdutoIcmsValor.SetDataColumn(() => produtoAguaItens.IcmsValor);

            txtProdutoPis.SetDataColumn(() => produtoAguaItens.CstPis);
            txtProdutoPis.DefaultTextControl = txtProdutoPisDescricao;
            txtProdutoPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtProdutoPis.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoPis.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoBaseCalculoPis.SetDataColumn(() => produtoAguaItens.BaseCalculoPis);
            txtProdutoPisPercentual.SetDataColumn(() => produtoAguaItens.PisPercentual);
            txtProdutoPisValor.SetDataColumn(() => produtoAguaItens.PisValor);

            txtProdutoCofins.SetDataColumn(() => produtoAguaItens.CstCofins);
            txtProdutoCofins.DefaultTextControl = txtProdutoCofinsDescricao;
            txtProdutoCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtProdutoCofins.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCofins.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtContaContabil.SetDataColumn(() => produtoAguaItens.ContaContabil);
            txtContaContabil.DefaultTextControl = txtContaContabilDescricao;
            txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            txtContaContabil.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtContaContabil.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            #endregion

            #region Registro - Detalhe - Tabs - PAguaProduto

            txtProdutoBaseCalculoCofins.SetDataColumn(() => produtoAguaItens.BaseCalculoCofins);
            txtProdutoCofinsPercentual.SetDataColumn(() => produtoAguaItens.CofinsPercentual);
            txtProdutoCofinsValor.SetDataColumn(() => produtoAguaItens.CofinsValor);

            // The grid reads its column setup from gridProdutos_FrmLoad and its note filters from
            // gridProdutos_PrepareGridFilters, and it shows only the items of the note held in
            // hiddenNotaPrimaryKey.
            gridProduto.PrepareGrid += gridProdutos_FrmLoad;
            gridProduto.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProduto.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            InitializeProdutoControlBlurEvents();

            btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            btnEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;
            btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
            btnCancelarProduto.DirectClick += btnCancelarProduto_Click;
            btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // In Raw mode the expression is run in the browser when the button is clicked, and its
            // result is posted as confirmaExclusao; btnExcluirProduto_Click stops when that result
            // converts to false.
            btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", gridProduto.ClientID), ParameterMode.Raw));
            btnDetalharProduto.DirectEvents.Click.Event += btnDetalharProduto_Click;
            btnVoltarProduto.DirectEvents.Click.Event += btnVoltarProduto_Click;
            #endregion

            // Only the first request sets the initial state; on postbacks the controls keep what
            // the browser sends back.
            if (!IsPostBack)
            {
                tabPanel.ActiveIndex = 0;

                // Cancel closes the container that opened this page; nothing is saved.
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // An existing note is loaded and its key fields locked. With no key, the items
                // panel stays disabled until btnIniciarNota_Click creates a note.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    LoadNotaFiscal(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The value is decrypted first and then matched to an OperacaoTipoEnum member
                    // by name. Detalhar locks the header and the item actions through BlockEdit,
                    // which adds to the Detalhar query flag handled above.
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        BlockEdit(true);
                    }
                }
            }
        }

        #region Métodos Window Produto
        /// <summary>
        /// Read-only view of the selected item: FillWindowProduto loads and shows it, then
        /// WindowProdutosBlock(true) disables the fields. If no row is selected, the thrown message
        /// is shown and the window stays hidden.
        /// </summary>
        private void btnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FillWindowProduto();
                WindowProdutosBlock(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Leaves the read-only view. It reenables the fields for the next use and clears every
        /// field so old values cannot carry over into a later insert.
        /// </summary>
        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Switches the product window between editing (false) and viewing (true): true hides
        /// Confirmar and Cancelar, shows Voltar and disables the item and tax fields.
        /// txtContaContabil and txtProdutoNaturezaBaseCalculo are not included in this list.
        /// </summary>
        private void WindowProdutosBlock(bool value)
        {
            btnConfirmarProduto.Hidden = value;
            btnCancelarProduto.Hidden = value;
            btnVoltarProduto.Hidden = !value;

            txtProdutoAgua.Disabled = value;
            txtProdutoCfop.Disabled = value;
            txtProdutoUnidade.Disabled = value;
            txtProdutoQuantidade.Disabled = value;
            txtProdutoPreco.Disabled = value;
            txtProdutoDescontoPercentual.Disabled = value;
            txtProdutoDescontoValor.Disabled = value;
            txtProdutoPrecoLiquido.Disabled = value;
            txtProdutoOutrasDespesasPercentual.Disabled = value;
            txtProdutoOutrasDespesasValor.Disabled = value;

            txtProdutoIcms.Disabled = value;
            txtProdutoBaseCalculoIcms.Disabled = value;
            txtProdutoIcmsPercentual.Disabled = value;
            txtProdutoIcmsValor.Disabled = value;

            txtProdutoPis.Disabled = value;
            txtProdutoBaseCalculoPis.Disabled = value;
            txtProdutoPisPercentual.Disabled = value;
            txtProdutoPisValor.Disabled = value;

            txtProdutoCofins.Disabled = value;
            txtProdutoBaseCalculoCofins.Disabled = value;
            txtProdutoCofinsPercentual.Disabled = value;
            txtProdutoCofinsValor.Disabled = value;

        }

        /// <summary>
        /// Locks or unlocks the whole page. It covers the note header fields, the start and confirm
        /// buttons and the three item menu actions, but not the detail action, so items can still
        /// be viewed when the page is locked.
        /// </summary>
        public void BlockEdit(bool value)
        {
            btnConfirmar.Disabled = value;
            txtPessoa.Disabled = value;
            txtModelo.Disabled = value;
            txtSerie.Disabled = value;
            txtNumero.Disabled = value;
            txtObservacoes.Disabled = value;
            txtNumeroCliente.Disabled = value;
            txtCfop.Disabled = value;
            txtDataEmissao.Disabled = value;
            txtDataLancamento.Disabled = value;
            txtCodigoConsumo.Disabled = value;
            btnIniciarNota.Disabled = value;

            btnIncluirProduto.Disabled = value;
            btnEditarProduto.Disabled = value;
            btnExcluirProduto.Disabled = value;

        }
        #endregion

        #region Eventos da WINDOW Produto
        /// <summary>
        /// Opens an empty window for a new item. Clearing hiddenProdutoPrimaryKey is what makes
        /// btnConfirmarProduto_Click build a new record, not overwrite the last item that was
        /// edited.
        /// </summary>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            WindowProdutosBlock(false);
            hiddenProdutoPrimaryKey.StatelessValue = "";
            windowProduto.Show();
        }

        /// <summary>
        /// Handler for the hidden button linked to the product search; it calls the same loader
        /// that runs when the search completes.
        /// </summary>
        private void btnProdutoCarregarTributos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                CarregarTributos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The entity argument exists only to match the SearchComplete handler signature and is not
        /// read; the product is taken back from txtProdutoAgua. Any failure, such as no product
        /// having been picked, is caught here and shown as a message.
        /// </summary>
        private void CarregarTributos(IEntity entity = null)
        {
            try
            {
                var produtoAgua = txtProdutoAgua.GetEntity<AguaProdutoVO>();

                // Each lookup is filled through FillEntity so that the field shows a loaded
                // record, not a bare reference.
                txtProdutoCfop.SearchEntity(EntityUtils.FillEntity(produtoAgua.Cfop));
                txtProdutoUnidade.SearchEntity(EntityUtils.FillEntity(produtoAgua.ProdutoUnidade));

                txtProdutoPreco.SetTextValue(produtoAgua.ValorUnitario.ToDoublePTBR());

                txtProdutoIcms.SearchEntity(EntityUtils.FillEntity(produtoAgua.CstIcms));
                txtProdutoIcmsPercentual.SetTextValue(produtoAgua.AliquotaIcms);

                txtProdutoPis.SearchEntity(EntityUtils.FillEntity(produtoAgua.CstPis));
                txtProdutoPisPercentual.SetTextValue(produtoAgua.AliquotaPis);

                txtProdutoCofins.SearchEntity(EntityUtils.FillEntity(produtoAgua.CstCofins));
                txtProdutoCofinsPercentual.SetTextValue(produtoAgua.AliquotaCofins);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        
        #endregion

        #region Métodos
        /// <summary>
        /// Checks the header before the note is concluded, stopping at the first gap with an
        /// exception whose message is shown to the user. It never returns false. The chosen
        /// entities and texts come back through the out parameters so the caller does not read the
        /// controls twice.
        /// </summary>
        public bool ValidarNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out CodigoConsumoAguaVO codigoConsumoAgua, out string serie, out string numero)
        {
            pessoa = txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }
            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }
            cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }
            codigoConsumoAgua = txtCodigoConsumo.GetEntity<CodigoConsumoAguaVO>();
            if (codigoConsumoAgua == null)
            {
                // This code-of-consumption check is the only one that ValidarInicioNota does not
                // make; a note can be started without it but cannot be concluded.
                throw new Exception("Selecione um Codigo Consumo para a nota.");
            }
            serie = txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }
            numero = txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }
            // The dates are only required to be non-empty here; they are converted later with
            // GetDateTime.
            if (StringUtils.IsEmpty(txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }
            if (StringUtils.IsEmpty(txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }
            return true;
        }

        /// <summary>
        /// Same checks as ValidarNota minus the code of consumption. It either returns true or
        /// throws, so the if that calls it in btnIniciarNota_Click always enters its body.
        /// </summary>
        public bool ValidarInicioNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out string serie, out string numero)
        {
            pessoa = txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }
            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }
            cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }
            serie = txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }
            numero = txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }
            if (StringUtils.IsEmpty(txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }
            if (StringUtils.IsEmpty(txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Starts a new note: it validates the header, lets NotaFiscalAguaBusiness.IniciarNotaAgua
        /// create it for the logged-in company and user, then stores its key so the item handlers
        /// can find it.
        /// </summary>
        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;

                string serie;
                string numero;
                if (ValidarInicioNota(out pessoa, out modelo, out cfop, out serie, out numero))
                {
                    NotaFiscalAgua = NotaFiscalAguaBusiness.IniciarNotaAgua(new NotaFiscalAguaArgs
                    {
                        Empresa = PageUtils.GetEmpresaLogada(this.Page),
                        Usuario = PageUtils.GetUsuarioLogado(this.Page),
                        Cfop = cfop,
                        CodigoConsumoAgua = txtCodigoConsumo.GetEntity<CodigoConsumoAguaVO>(),
                        DataEmissao = txtDataEmissao.GetDateTime(),
                        DataLancamento = txtDataLancamento.GetDateTime(),
                        Modelo = modelo,
                        Numero = numero.ToDouble(),
                        Pessoa = pessoa,
                        Serie = serie,
                        Observacoes = txtObservacoes.Text,
                        NumeroCliente = txtNumeroCliente.Text
                    });

                    // The hidden fields are written from the returned note, not from the form, so
                    // later requests see the values that were actually saved.
                    hiddenNotaPrimaryKey.StatelessValue = NotaFiscalAgua.PrimaryKey;
                    hiddenEmpresa.StatelessValue = NotaFiscalAgua.Empresa.Id;
                    hiddenPessoa.StatelessValue = NotaFiscalAgua.Pessoa.Id;
                    hiddenModelo.StatelessValue = NotaFiscalAgua.Modelo.Id;
                    hiddenSerie.StatelessValue = NotaFiscalAgua.Serie;
                    hiddenNumero.StatelessValue = NotaFiscalAgua.Numero;

                    // The header must not change once items can be attached, so the key fields are
                    // locked before the item panel is enabled.
                    DisablePrimaryControls();
                    EnablePanels(true);

                    tabPanel.ActiveTabIndex = 0;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Locks Pessoa, Modelo, Serie, Numero and the start button, and enables Confirmar. CFOP,
        /// code of consumption, dates, customer number and notes stay editable and are written when
        /// the note is concluded.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnIniciarNota.Disabled = true;
            txtPessoa.Disabled = true;
            txtModelo.Disabled = true;
            txtSerie.Disabled = true;
            txtNumero.Disabled = true;
            btnConfirmar.Disabled = false;
        }

        #region Eventos dos Produtos da NFÁgua
        /// <summary>
        /// Editing uses the same loader as the detail view, but unlocks the fields first. The item
        /// key stored by FillWindowProduto later makes btnConfirmarProduto_Click update that item.
        /// </summary>
        public void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                WindowProdutosBlock(false);
                FillWindowProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Loads the selected grid row into the product window. With no selection it hides the
        /// window and throws; the calling handler shows the message.
        /// </summary>
        private void FillWindowProduto()
        {
            var sm = gridProduto.RowSelecionModel;
            if (sm.SelectedIndex < 0)
            {
                windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }
            // The fields are cleared before loading so that no value from an earlier item is left
            // behind when a field of this item is empty.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            var pProdutoVO = new NotaFiscalAguaProdutoItemVO();
            // The row ID from the grid is enough for FillEntity to read the full item, and its key
            // is then stored for a later save.
            pProdutoVO = EntityUtils.FillEntity(pProdutoVO, sm.SelectedRecordID);
            hiddenProdutoPrimaryKey.StatelessValue = pProdutoVO.PrimaryKey;

            txtProdutoAgua.SearchEntity(EntityUtils.FillEntity(pProdutoVO.AguaProduto));
            txtProdutoCfop.SearchEntity(EntityUtils.FillEntity(pProdutoVO.Cfop));
            txtProdutoNaturezaBaseCalculo.SetTextValue(pProdutoVO.NaturezaBaseCalculo);

            txtProdutoQuantidade.SetTextValue(pProdutoVO.Quantidade);
            txtProdutoUnidade.SearchEntity(EntityUtils.FillEntity(pProdutoVO.ProdutoUnidade));
            // Conta contábil is optional on an item, so the lookup is filled only when one exists;
            // after the clear above it otherwise stays empty.
            if (pProdutoVO.ContaContabil != null)
            {
                txtContaContabil.SearchEntity(EntityUtils.FillEntity(pProdutoVO.ContaContabil));
            }

            txtProdutoPreco.SetTextValue(pProdutoVO.ValorUnitarioBruto);
            txtProdutoPrecoLiquido.SetTextValue(pProdutoVO.ValorTotalLiquido);
            txtProdutoOutrasDespesasValor.SetTextValue(pProdutoVO.OutrasDespesas);
            txtProdutoOutrasDespesasPercentual.SetTextValue(pProdutoVO.OutrasDespesasPercentual);

            txtProdutoDescontoValor.SetTextValue(pProdutoVO.DescontoValor);
            txtProdutoDescontoPercentual.SetTextValue(pProdutoVO.DescontoPercentual);

            txtProdutoIcms.SearchEntity(EntityUtils.FillEntity(pProdutoVO.CstIcms));
            txtProdutoIcmsPercentual.SetTextValue(pProdutoVO.IcmsPercentual);
            txtProdutoBaseCalculoIcms.SetTextValue(pProdutoVO.BaseCalculoIcms);
            txtProdutoIcmsValor.SetTextValue(pProdutoVO.IcmsValor);

            txtProdutoBaseCalculoPis.SetTextValue(pProdutoVO.BaseCalculoPis);
            txtProdutoPis.SearchEntity(EntityUtils.FillEntity(pProdutoVO.CstPis));
            txtProdutoPisPercentual.SetTextValue(pProdutoVO.PisPercentual);
            txtProdutoPisValor.SetTextValue(pProdutoVO.PisValor);

            txtProdutoBaseCalculoCofins.SetTextValue(pProdutoVO.BaseCalculoCofins);
            txtProdutoCofins.SearchEntity(EntityUtils.FillEntity(pProdutoVO.CstCofins));
            txtProdutoCofinsPercentual.SetTextValue(pProdutoVO.CofinsPercentual);
            txtProdutoCofinsValor.SetTextValue(pProdutoVO.CofinsValor);

            windowProduto.Show();
        }
        #endregion

        #region Eventos dos Produtos da NF
        /// <summary>
        /// Deletes the selected item after the browser-side confirmation, then recalculates and
        /// shows the totals. Errors go to ShowApplicationError, not to the message box the other
        /// handlers use.
        /// </summary>
        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The value comes from the browser expression registered in Page_Load;
                // Convert.ToBoolean accepts text such as "true" or "false".
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!confirmaExclusao) { return; }
                using (var iEntityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        // The delete runs in its own transaction; on any error it is rolled back
                        // and the exception is rethrown to the outer catch.
                        iEntityManager.BeginTransaction();
                        var pNfProdutoItensVO = gridProduto.GetSelectedEntity<NotaFiscalAguaProdutoItemVO>();

                        iEntityManager.Delete(pNfProdutoItensVO);
                        iEntityManager.CommitTransaction();
                    }
                    catch
                    {
                        iEntityManager.RollbackTransaction();
                        throw;
                    }
                }

                // SetPrimaryKey is called on the current NotaFiscalAgua instance with the stored
                // key before totals are recalculated. CalcularTotais then updates the labels and
                // the entity's total fields, but this handler does not save the note.
                NotaFiscalAgua.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                CalcularTotais(NotaFiscalAgua);

                gridProduto.Reload();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Validates the product window and saves one item, inserting or updating by
        /// hiddenProdutoPrimaryKey. It then recalculates the note totals and saves the note. Each
        /// check throws on the first error, whose message goes to the catch at the end.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var aguaProduto = txtProdutoAgua.GetEntity<AguaProdutoVO>();
                if (aguaProduto == null)
                {
                    throw new Exception("Selecione um Produto");
                }
                var cfop = txtProdutoCfop.GetEntity<EfdCfopVO>();
                if (cfop == null)
                {
                    throw new Exception("Selecione um CFOP.");
                }

                // Only a parsed value of exactly zero is rejected here.
                decimal quantidade = txtProdutoQuantidade.Text.ToDecimalPTBR();
                if (quantidade == 0)
                {
                    throw new Exception("A Quantidade deve ser maior que zero.");
                }

                var unidade = txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>();
                if (unidade == null)
                {
                    throw new Exception("Selecione a Unidade do Produto.");
                }

                decimal preco = txtProdutoPreco.Text.ToDecimalPTBR();
                if (preco == 0)
                {
                    throw new Exception("O preço do produto deve ser maior que zero.");
                }

                var cstIcms = txtProdutoIcms.GetEntity<EfdCstIcmsVO>();
                if (cstIcms == null)
                {
                    throw new Exception("Selecione um CST ICMS.");
                }

                // A zero rate is allowed only for a code whose IsTributada is false. For example,
                // a taxed CST with 0 is refused, a taxed CST with 18 passes, and a code that is
                // not taxed passes with 0. PIS and COFINS follow the same rule below.
                if (txtProdutoIcmsPercentual.GetDecimalValue() == 0 && cstIcms.IsTributada)
                {
                    throw new Exception("O CST ICMS é tributado, a alíquota do ICMS não pode ser 0.");
                }

                var cstPis = txtProdutoPis.GetEntity<EfdCstPisVO>();
                if (cstPis == null)
                {
                    throw new Exception("Selecione um CST PIS.");
                }

                if (txtProdutoPisPercentual.GetDecimalValue() == 0 && cstPis.IsTributada)
                {
                    throw new Exception("O CST PIS é tributado, a alíquota do PIS não pode ser 0.");
                }

                var cstCofins = txtProdutoCofins.GetEntity<EfdCstCofinsVO>();
                if (cstCofins == null)
                {
                    throw new Exception("Selecione um CST COFINS.");
                }

                if (txtProdutoCofinsPercentual.GetDecimalValue() == 0 && cstCofins.IsTributada)
                {
                    throw new Exception("O CST COFINS é tributado, a alíquota do COFINS não pode ser 0.");
                }

                using (var iEntityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        iEntityManager.BeginTransaction();
                        // The note is read again from its stored key so that the item is linked to
                        // the saved record, and the same instance is used afterwards for the
                        // totals.
                        NotaFiscalAgua = new NotaFiscalAguaVO();

                        var pNfAguaProdutoVO = new NotaFiscalAguaProdutoItemVO();
                        NotaFiscalAgua.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                        NotaFiscalAgua = EntityUtils.FillEntity(NotaFiscalAgua);
                        pNfAguaProdutoVO.NotaFiscalAgua = NotaFiscalAgua;
                        pNfAguaProdutoVO.AguaProduto = aguaProduto;
                        pNfAguaProdutoVO.Cfop = cfop;
                        pNfAguaProdutoVO.NaturezaBaseCalculo = txtProdutoNaturezaBaseCalculo.Text;
                        pNfAguaProdutoVO.Descricao = aguaProduto.Descricao;
                        pNfAguaProdutoVO.Quantidade = quantidade;
                        pNfAguaProdutoVO.ProdutoUnidade = unidade;

                        var empresa = PageUtils.GetEmpresaLogada(this.Page);
                        var contaContabil = new ContaContabilVO();
                        // When no account was chosen in the window, one is taken from
                        // TributacaoBusiness based on the company and the item's CFOP, inside the
                        // same transaction.
                        contaContabil = txtContaContabil.GetEntity<ContaContabilVO>(iEntityManager, () => contaContabil.Id);
                        if (contaContabil == null)
                        {
                            pNfAguaProdutoVO.ContaContabil = TributacaoBusiness.GetContaContabil(iEntityManager, empresa, pNfAguaProdutoVO.Cfop);
                        }
                        else
                        {
                            pNfAguaProdutoVO.ContaContabil = contaContabil;
                        }

                        pNfAguaProdutoVO.ValorUnitarioBruto = preco;
                        // The gross total is worked out on the server as price times quantity, for
                        // example 2,50 × 40 = 100,00. The net total and the tax fields below are
                        // taken as typed or as filled in by the browser-side blur scripts.
                        pNfAguaProdutoVO.ValorTotalBruto = preco * quantidade;
                        pNfAguaProdutoVO.ValorTotalLiquido = txtProdutoPrecoLiquido.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.OutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.OutrasDespesas = txtProdutoOutrasDespesasValor.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.DescontoPercentual = txtProdutoDescontoPercentual.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.DescontoValor = txtProdutoDescontoValor.Text.ToDecimalPTBR();

                        pNfAguaProdutoVO.CstIcms = cstIcms;
                        pNfAguaProdutoVO.IcmsPercentual = txtProdutoIcmsPercentual.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.BaseCalculoIcms = txtProdutoBaseCalculoIcms.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.IcmsValor = txtProdutoIcmsValor.Text.ToDecimalPTBR();

                        pNfAguaProdutoVO.CstPis = cstPis;
                        pNfAguaProdutoVO.BaseCalculoPis = txtProdutoBaseCalculoPis.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.PisPercentual = txtProdutoPisPercentual.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.PisValor = txtProdutoPisValor.Text.ToDecimalPTBR();

                        pNfAguaProdutoVO.CstCofins = cstCofins;
                        pNfAguaProdutoVO.BaseCalculoCofins = txtProdutoBaseCalculoCofins.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.CofinsPercentual = txtProdutoCofinsPercentual.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.CofinsValor = txtProdutoCofinsValor.Text.ToDecimalPTBR();
                        pNfAguaProdutoVO.Persisted = true;

                        // A stored item key marks this as an edit: the key is applied and
                        // MakeLoaded is called, so Save works on the existing item. With no key a
                        // new item is saved.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            pNfAguaProdutoVO.SetPrimaryKey(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue));
                            pNfAguaProdutoVO.MakeLoaded();
                        }

                        iEntityManager.Save(pNfAguaProdutoVO);
                        // Totals are recalculated only after the commit so that the business
                        // queries see the item that was just saved.
                        iEntityManager.CommitTransaction();

                        gridProduto.Reload();
                        CalcularTotais(NotaFiscalAgua);
                        // Saves the recalculated totals on the note with its own
                        // SaveSingleOperation, separately from the item transaction.
                        NotaFiscalAgua.SaveSingleOperation();

                        // The item key is cleared so that the next confirm cannot overwrite this
                        // item by mistake.
                        hiddenProdutoPrimaryKey.StatelessValue = null;
                        windowProduto.Hide();
                    }
                    catch
                    {
                        iEntityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception e2)
            {
                ControlUtils.ShowMessageBox(e2.Message);
            }
        }

        /// <summary>
        /// Closes the window without saving and clears its fields; hiddenProdutoPrimaryKey is reset
        /// later by btnIncluirProduto_Click or FillWindowProduto.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }
        #endregion

        #region Eventos da Nota

        /// <summary>
        /// Opens a stored note: it reads the note by key, mirrors its key parts into the hidden
        /// fields, fills the header, locks the key fields and shows the totals saved on the note.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            NotaFiscalAgua = new NotaFiscalAguaVO();
            NotaFiscalAgua = EntityUtils.FillEntity(NotaFiscalAgua, primaryKey);

            hiddenNotaPrimaryKey.StatelessValue = NotaFiscalAgua.PrimaryKey;
            hiddenEmpresa.StatelessValue = NotaFiscalAgua.Empresa.Id;
            hiddenPessoa.StatelessValue = NotaFiscalAgua.Pessoa.Id;
            hiddenModelo.StatelessValue = NotaFiscalAgua.Modelo.Id;
            hiddenSerie.StatelessValue = NotaFiscalAgua.Serie;
            hiddenNumero.StatelessValue = NotaFiscalAgua.Numero;

            // Numero and Serie are plain texts; the lookup fields are passed loaded entities so
            // they also show their descriptions.
            txtNumero.SetTextValue(NotaFiscalAgua.Numero);
            txtPessoa.SearchEntity(EntityUtils.FillEntity(NotaFiscalAgua.Pessoa));
            txtModelo.SearchEntity(EntityUtils.FillEntity(NotaFiscalAgua.Modelo));
            txtSerie.SetTextValue(NotaFiscalAgua.Serie);
            txtObservacoes.SetTextValue(NotaFiscalAgua.Observacoes);
            txtNumeroCliente.SetTextValue(NotaFiscalAgua.NumeroCliente);
            txtCfop.SearchEntity(EntityUtils.FillEntity(NotaFiscalAgua.Cfop));

            txtCodigoConsumo.SearchEntity(EntityUtils.FillEntity(NotaFiscalAgua.CodigoConsumoAgua));
            txtDataEmissao.SetValue(NotaFiscalAgua.DataEmissao);
            txtDataLancamento.SetValue(NotaFiscalAgua.DataLancamento);

            DisablePrimaryControls();

            // These labels show the totals saved on the note; only the PIS and COFINS bases are
            // summed again by NotaFiscalAguaBusiness, because the note has no saved field for
            // them.
            lblBaseCalculoIcms.SetTextValue(NotaFiscalAgua.BaseCalculoIcmsValor);
            lblValorIcms.SetTextValue(NotaFiscalAgua.IcmsValor);
            lblValorProdutos.SetTextValue(NotaFiscalAgua.TotalProdutosValor);
            lblValorDesconto.SetTextValue(NotaFiscalAgua.DescontoValor);
            lblValorOutrasDespesas.SetTextValue(NotaFiscalAgua.OutrasDespesasValor);

            lblBaseCalculoPis.SetTextValue(NotaFiscalAguaBusiness.GetTotalBasePis(NotaFiscalAgua));
            lblValorPis.SetTextValue(NotaFiscalAgua.PisValor);

            lblBaseCalculoCofins.SetTextValue(NotaFiscalAguaBusiness.GetTotalBaseCofins(NotaFiscalAgua));
            lblValorCofins.SetTextValue(NotaFiscalAgua.CofinsValor);

            lblValorTotal.SetTextValue(NotaFiscalAgua.TotalNotaValor);

            // Loads the item rows now that the note key is set.
            gridProduto.Reload();
        }

        /// <summary>
        /// Only the products panel is switched; true enables it and false disables it.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Concludes the note: it needs a started note and a valid header, reads the note again,
        /// recalculates totals, requires at least one item, copies the header values, sets
        /// Autorizada, saves and closes the page.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Nota não Inicializada.");
                }
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                CodigoConsumoAguaVO codigoConsumoAgua;

                EfdCfopVO cfop;

                string serie;
                string numero;

                ValidarNota(out pessoa, out modelo, out cfop, out codigoConsumoAgua, out serie, out numero);

                NotaFiscalAgua = new NotaFiscalAguaVO();
                NotaFiscalAgua.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                NotaFiscalAgua = EntityUtils.FillEntity(NotaFiscalAgua);
                // Totals are recalculated before the item count check, but they are saved only
                // when the note passes that check and reaches SaveSingleOperation.
                CalcularTotais(NotaFiscalAgua);

                if (NotaFiscalAguaBusiness.GetProdutosCount(NotaFiscalAgua) == 0)
                {
                    // With no items, the first tab is brought forward before the error is shown.
                    tabPanel.ActiveTabIndex = 0;
                    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                }


                NotaFiscalAgua.Pessoa = pessoa;
                NotaFiscalAgua.Modelo = modelo;
                // GetDateTime is converted with ToDateTime here; the emptiness of both dates was
                // already checked by ValidarNota.
                NotaFiscalAgua.DataEmissao = txtDataEmissao.GetDateTime().ToDateTime();
                NotaFiscalAgua.DataLancamento = txtDataLancamento.GetDateTime().ToDateTime();
                // Empresa and Operacao are read again from their references so that the note is
                // saved with loaded related records.
                NotaFiscalAgua.Empresa = EntityUtils.FillEntity(NotaFiscalAgua.Empresa);
                NotaFiscalAgua.Operacao = EntityUtils.FillEntity(NotaFiscalAgua.Operacao);

                NotaFiscalAgua.CodigoConsumoAgua = codigoConsumoAgua;
                NotaFiscalAgua.Cfop = cfop;
                NotaFiscalAgua.Observacoes = txtObservacoes.Text;
                NotaFiscalAgua.NumeroCliente = txtNumeroCliente.Text;
                NotaFiscalAgua.Estado = NotaFiscalAguaEstado.Autorizada;
                NotaFiscalAgua.SaveSingleOperation();
                ControlUtils.ShowMessageBox("Nota de Água concluída com sucesso.");
                // The parent container is closed only after the save and the message, as the last
                // step of this handler.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception e2)
            {
                ControlUtils.ShowMessageBox(e2.Message);
            }
        }

        /// <summary>
        /// Limits the grid to items of the current note by matching the five parts of its identity:
        /// Numero, Serie, Modelo, Pessoa and Empresa. With no stored key no filter is added.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            var pNfProduto = new NotaFiscalAguaProdutoItemVO();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                NotaFiscalAgua = new NotaFiscalAguaVO();
                // Only SetPrimaryKey runs before the reads below, without FillEntity, so the five
                // filter values are whatever SetPrimaryKey sets from the stored key.
                NotaFiscalAgua.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                gridProduto.AddPreFilter(() => pNfProduto.NotaFiscalAgua.Numero, NotaFiscalAgua.Numero, true);
                gridProduto.AddPreFilter(() => pNfProduto.NotaFiscalAgua.Serie, NotaFiscalAgua.Serie, true);
                gridProduto.AddPreFilter(() => pNfProduto.NotaFiscalAgua.Modelo.Id, NotaFiscalAgua.Modelo.Id, true);
                gridProduto.AddPreFilter(() => pNfProduto.NotaFiscalAgua.Pessoa.Id, NotaFiscalAgua.Pessoa.Id, true);
                gridProduto.AddPreFilter(() => pNfProduto.NotaFiscalAgua.Empresa.Id, NotaFiscalAgua.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Sets up the item grid: the entity type, ordering by Id, no pagination, a hidden footer
        /// and six read-only columns.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var pNFProdutoVO = new NotaFiscalAguaProdutoItemVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = pNFProdutoVO;
            args.GridPanel.EntityType = pNFProdutoVO.GetType();
            // AutoLoad is off, so rows appear through the Reload calls in this class after a note
            // is loaded or an item is saved or deleted.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => pNFProdutoVO.Id);

            args.GridPanel.FooterToolBar.Visible = false;
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pNFProdutoVO.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 60,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pNFProdutoVO.AguaProduto.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 200,
                Renderer = new TextRenderer()
            });

            // This column shows the unit of the linked AguaProduto record, not the ProdutoUnidade
            // stored on the item itself.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pNFProdutoVO.AguaProduto.ProdutoUnidade.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Unidade",
                Width = 150,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pNFProdutoVO.Quantidade, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Left,
                Header = "Quantidade",
                Width = 100,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pNFProdutoVO.ValorUnitarioBruto, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor Unitário",
                Width = 100,
                Renderer = new DecimalFlexRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => pNFProdutoVO.ValorTotalLiquido, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Valor Total",
                Width = 150,
                Renderer = new DoubleRenderer()
            });
        }

        /// <summary>
        /// Writes the note totals onto the given entity and onto the summary labels. Each total
        /// comes from a NotaFiscalAguaBusiness query over the note's items, so it must run after
        /// item changes are committed. It does not save the note.
        /// </summary>
        private void CalcularTotais(NotaFiscalAguaVO notaFiscalAgua)
        {
            notaFiscalAgua.BaseCalculoIcmsValor = NotaFiscalAguaBusiness.GetTotalBaseIcms(notaFiscalAgua);
            notaFiscalAgua.IcmsValor = NotaFiscalAguaBusiness.GetTotalIcms(notaFiscalAgua);

            notaFiscalAgua.PisValor = NotaFiscalAguaBusiness.GetTotalPis(notaFiscalAgua);

            notaFiscalAgua.CofinsValor = NotaFiscalAguaBusiness.GetTotalCofins(notaFiscalAgua);

            notaFiscalAgua.TotalProdutosValor = NotaFiscalAguaBusiness.GetTotalProdutos(notaFiscalAgua);
            notaFiscalAgua.DescontoValor = NotaFiscalAguaBusiness.GetTotalDesconto(notaFiscalAgua);
            notaFiscalAgua.OutrasDespesasValor = NotaFiscalAguaBusiness.GetTotalOutrasDespesas(notaFiscalAgua);

            // The note total is products plus other expenses minus discount, for example 1000,00 +
            // 50,00 − 30,00 = 1020,00. Taxes are not added to it.
            notaFiscalAgua.TotalNotaValor = notaFiscalAgua.TotalProdutosValor + notaFiscalAgua.OutrasDespesasValor - notaFiscalAgua.DescontoValor;

            lblBaseCalculoIcms.SetTextValue(notaFiscalAgua.BaseCalculoIcmsValor);
            lblValorIcms.SetTextValue(notaFiscalAgua.IcmsValor);

            lblValorProdutos.SetTextValue(notaFiscalAgua.TotalProdutosValor);
            lblValorDesconto.SetTextValue(notaFiscalAgua.DescontoValor);
            lblValorOutrasDespesas.SetTextValue(notaFiscalAgua.OutrasDespesasValor);

            // The PIS and COFINS bases are shown on the labels only; they are not stored on the
            // entity here.
            lblBaseCalculoPis.SetTextValue(NotaFiscalAguaBusiness.GetTotalBasePis(notaFiscalAgua));
            lblValorPis.SetTextValue(notaFiscalAgua.PisValor);

            lblBaseCalculoCofins.SetTextValue(NotaFiscalAguaBusiness.GetTotalBaseCofins(notaFiscalAgua));
            lblValorCofins.SetTextValue(notaFiscalAgua.CofinsValor);

            lblValorTotal.SetTextValue(notaFiscalAgua.TotalNotaValor);
        }

        /// <summary>
        /// Sets browser-side blur scripts for the product window; the server only assigns the
        /// script text. Each percentage and value pair calls a different script per field, while
        /// quantity, price and net value share calcularTotal. Assigning a handler replaces any
        /// handler set earlier on that listener.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            txtProdutoDescontoPercentual.Listeners.Blur.Handler = "calculaDesconto();";
            txtProdutoDescontoValor.Listeners.Blur.Handler = "calculaDescontoPercentual();";

            txtProdutoOutrasDespesasPercentual.Listeners.Blur.Handler = "calculaOutrasDespesas();";
            txtProdutoOutrasDespesasValor.Listeners.Blur.Handler = "calculaOutrasDespesasPercentual();";

            txtProdutoQuantidade.Listeners.Blur.Handler = "calcularTotal();";
            txtProdutoPreco.Listeners.Blur.Handler = "calcularTotal();";
            txtProdutoPrecoLiquido.Listeners.Blur.Handler = "calcularTotal();";

            txtProdutoIcmsPercentual.Listeners.Blur.Handler = "calcularValorIcms();";
            txtProdutoBaseCalculoIcms.Listeners.Blur.Handler = "calcularValorIcms();";

            txtProdutoBaseCalculoPis.Listeners.Blur.Handler = "calcularValorPis();";
            txtProdutoPisPercentual.Listeners.Blur.Handler = "calcularValorPis();";

            txtProdutoBaseCalculoCofins.Listeners.Blur.Handler = "calcularValorCofins();";
            txtProdutoCofinsPercentual.Listeners.Blur.Handler = "calcularValorCofins();";
        }
        #endregion

        /// <summary>
        /// Hides the base Master with the page's own master type; the cast throws
        /// InvalidCastException if the page runs under a master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }

}
