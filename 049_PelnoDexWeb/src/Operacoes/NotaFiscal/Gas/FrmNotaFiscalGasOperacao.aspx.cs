/*
 * Server side of an Ext.Net page that creates, edits and views a gas invoice (NotaFiscalGasVO) and
 * its product items. The header is either validated and started through
 * NotaFiscalGasBusiness.IniciarNotaGas or loaded from an encrypted PrimaryKey query value. Either
 * way the invoice key lands in hiddenNotaPrimaryKey, and later handlers rebuild the invoice from
 * it on each request. Items are added, edited, viewed and deleted through windowProduto and
 * gridProduto; each save or delete runs in its own entity-manager transaction and is followed by a
 * grid reload and a recalculation of the invoice totals shown in the labels. Confirming the
 * invoice writes the header back from the form, requires at least one item, marks it Gerada and
 * closes the containing window.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq.Expressions;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Gas {
    // ReSharper disable once ClassNeverInstantiated.Global
    public class FrmNotaFiscalGasOperacao : WPGenerica {
        /// <summary>
        /// Control fields are bound from the page markup by matching control IDs; renaming one here
        /// without renaming the markup ID leaves it null at run time.
        /// </summary>
        protected Ext.Net.Viewport Viewport1;
        /// <summary>
        /// Item editor window used for adding, editing and read-only viewing. WindowProdutosBlock
        /// switches between the editable and the view layout, and hiddenProdutoPrimaryKey tells the
        /// confirm handler whether to insert or update.
        /// </summary>
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Ext.Net.Toolbar WindowToolbar;
        protected PButton btnConfirmarProduto;
        protected PButton btnCancelarProduto;
        protected PButton btnVoltarProduto;
        protected PCheckBox chkNaoRealizarCalculos;
        protected Ext.Net.TableLayout TableLayout1;
        protected PPanel PPanel1;
        /// <summary>
        /// Primary key of the item open in windowProduto. Empty or null means a new item and the
        /// confirm handler inserts; a value makes it save onto that row. FillWindowProduto sets it;
        /// btnIncluirProduto_Click and a successful confirm clear it.
        /// </summary>
        protected PHidden hiddenProdutoPrimaryKey;
        protected Ext.Net.CompositeField CompositeField4;
        protected PEntitySearchField txtProdutoGas;
        protected PTextBox txtProdutoGasDescricao;
        protected PFormButton btnProdutoCarregarTributos;
        protected Ext.Net.DisplayField DisplayField5;
        protected Ext.Net.CompositeField CompositeField6;
        protected PEntitySearchField txtProdutoCfop;
        protected PTextBox txtProdutoCfopDescricao;
        protected Ext.Net.CompositeField CompositeField12;
        protected PEntitySearchField txtProdutoUnidade;
        protected PTextBox txtProdutoUnidadeDescricao;
        protected Ext.Net.CompositeField CompositeField18;
        protected PEntitySearchField txtContaContabil;
        protected PTextBox txtContaContabilDescricao;
        protected PTextBox txtProdutoNaturezaBaseCalculo;
        protected Ext.Net.DisplayField DisplayField6;
        protected PTextBox txtProdutoQuantidade;
        protected PTextBox txtProdutoPreco;
        protected PTextBox txtProdutoDescontoPercentual;
        protected PTextBox txtProdutoDescontoValor;
        protected PTextBox txtProdutoOutrasDespesasPercentual;
        protected PTextBox txtProdutoOutrasDespesasValor;
        protected PTextBox txtProdutoPrecoLiquido;
        protected PPanel PPanel18;
        protected Ext.Net.CompositeField CompositeField7;
        protected PEntitySearchField txtProdutoIcms;
        protected PTextBox txtProdutoIcmsDescricao;
        protected PTextBox txtProdutoBaseCalculoIcms;
        protected PTextBox txtProdutoIcmsPercentual;
        protected PTextBox txtProdutoIcmsValor;
        protected Ext.Net.DisplayField DisplayField1;
        protected Ext.Net.CompositeField CompositeField9;
        protected PEntitySearchField txtProdutoPis;
        protected PTextBox txtProdutoPisDescricao;
        protected PTextBox txtProdutoBaseCalculoPis;
        protected PTextBox txtProdutoPisPercentual;
        protected PTextBox txtProdutoPisValor;
        protected Ext.Net.DisplayField DisplayField2;
        protected Ext.Net.CompositeField CompositeField10;
        protected PEntitySearchField txtProdutoCofins;
        protected PTextBox txtProdutoCofinsDescricao;
        protected PTextBox txtProdutoBaseCalculoCofins;
        protected PTextBox txtProdutoCofinsPercentual;
        protected PTextBox txtProdutoCofinsValor;
        protected PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        /// <summary>
        /// Decrypted invoice primary key and the state shared between requests. Empty means no
        /// invoice has been started or loaded yet. Item saving, deletion, grid filtering and final
        /// confirmation all rebuild the invoice from this value.
        /// </summary>
        protected PHidden hiddenNotaPrimaryKey;
        /// <summary>
        /// This field and the four below it receive the invoice's company, person, model, series
        /// and number whenever an invoice is started or loaded.
        /// </summary>
        protected PHidden hiddenEmpresa;
        protected PHidden hiddenPessoa;
        protected PHidden hiddenModelo;
        protected PHidden hiddenSerie;
        protected PHidden hiddenNumero;
        protected Ext.Net.ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerie;
        protected PPanel PPanel5;
        protected PTextBox txtNumero;
        protected Ext.Net.CompositeField CompositeField3;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected Ext.Net.CompositeField CompositeField11;
        protected PEntitySearchField txtCodigoConsumo;
        protected PTextBox txtCodigoConsumoDescricao;
        protected PPanel PPanel6;
        protected PTextBox txtNumeroCliente;
        protected PDateBox txtDataEmissao;
        protected PDateBox txtDataLancamento;
        protected PPanel PPanel17;
        protected PButton btnIniciarNota;
        protected PPanel PPanel4;
        protected Ext.Net.TabPanel tabPanel;
        protected PPanel pnlProdutos;
        /// <summary>
        /// Handed to gridProduto as its HiddenPreFilters holder in Page_Load.
        /// </summary>
        protected PHidden gridProdutosHiddenPreFilters;
        protected Ext.Net.BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Ext.Net.Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Ext.Net.Menu menuAcoes;
        protected PMenuItem btnIncluirProduto;
        protected PMenuItem btnEditarProduto;
        protected PMenuItem btnExcluirProduto;
        protected PMenuItem btnDetalharProduto;
        protected UcGridPanel gridProduto;
        protected PPanel PPanel15;
        protected PTextArea txtObservacoes;
        protected PPanel PPanel7;
        protected Ext.Net.TableLayout TableLayout2;
        protected PPanel PPanel9;
        protected PDynamicLabel lblValorProdutos;
        protected PDynamicLabel lblValorDesconto;
        protected PDynamicLabel lblValorOutrasDespesas;
        protected PPanel PPanel8;
        protected PDynamicLabel lblBaseCalculoIcms;
        protected PDynamicLabel lblValorIcms;
        protected PPanel PPanel11;
        protected PDynamicLabel lblBaseCalculoPis;
        protected PDynamicLabel lblValorPis;
        protected PPanel PPanel10;
        protected PDynamicLabel lblBaseCalculoCofins;
        protected PDynamicLabel lblValorCofins;
        protected PPanel pnlTotal;
        protected PDynamicLabel lblValorTotal;

        /// <summary>
        /// Parsed from the encrypted OperacaoTipo query value on the first load only; Detalhar
        /// locks the form through BlockEdit. The value is not restored on postbacks.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// The invoice being worked on. The page object does not carry it between requests, so
        /// handlers that need it assign it again from hiddenNotaPrimaryKey before use.
        /// </summary>
        protected NotaFiscalGasVO NotaFiscalGas { get; set; }

        /// <summary>
        /// UcGridPanel.SetLockingGridView is given the request context in PreInit, the earliest
        /// page stage, ahead of Page_Load where gridProduto is configured.
        /// </summary>
        protected override void OnPreInit(EventArgs e) {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Runs on every request, Ext.Net direct events included. It re-reads the query string,
        /// binds each field to its entity property and re-attaches all server handlers, because
        /// handlers added in code do not survive between requests. Only after the IsPostBack check
        /// does it do first-load work: it chooses the tab, loads an existing invoice or disables
        /// the items panel, and applies the Detalhar mode.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e) {
            base.Page_Load(sender, e);

            // The key travels encrypted in the URL and is stored decrypted; every later use reads
            // the decrypted form from the hidden field.
            if (Request.QueryString["PrimaryKey"] != null) {
                hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // A Detalhar value in the query string gives a view-only layout. Item changes are
            // disabled, confirm and cancel are hidden, and Voltar is shown with a client handler
            // that destroys the parent control, closing the host window.
            if (Request.QueryString["Detalhar"] != null) {
                btnIncluirProduto.Disabled      = true;
                btnEditarProduto.Disabled       = true;
                btnExcluirProduto.Disabled      = true;
                btnConfirmar.Hidden             = true;
                btnCancelar.Hidden              = true;
                btnVoltar.Hidden                = false;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }

            btnIniciarNota.DirectClick += btnIniciarNota_Click;

            // These VO instances are never saved. SetDataColumn takes lambdas on them only to
            // identify which entity property each control maps to.
            var entityInstance = new NotaFiscalGasVO();
            txtPessoa.SetDataColumn(() => entityInstance.Pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl        = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPessoa.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtModelo.SetDataColumn(() => entityInstance.Modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl        = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCodigoConsumo.SetDataColumn(() => entityInstance.CodigoConsumoGas);
            txtCodigoConsumo.DefaultTextControl = txtCodigoConsumoDescricao;
            txtCodigoConsumo.ConsultaUrl        = "~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasCodigoConsumo.aspx";
            txtCodigoConsumo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCodigoConsumo.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSerie.SetDataColumn(() => entityInstance.Serie);
            txtNumero.SetDataColumn(() => entityInstance.Numero);
            txtObservacoes.SetDataColumn(() => entityInstance.Observacoes);
            txtNumeroCliente.SetDataColumn(() => entityInstance.NumeroCliente);

            // One CFOP instance serves both the header field and the item field, and both lookups
            // are limited by a prefilter on IsEntrada.
            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => cfop);
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true, false);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl        = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCfop.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDataEmissao.SetDataColumn(() => entityInstance.DataEmissao);
            txtDataLancamento.SetDataColumn(() => entityInstance.DataLancamento);

            // Item fields in windowProduto are bound to properties of NotaFiscalGasProdutoItemVO,
            // the type that btnConfirmarProduto_Click saves.
            var produtoGasItens = new NotaFiscalGasProdutoItemVO();

            txtProdutoGas.SetDataColumn(() => produtoGasItens.GasProduto);
            txtProdutoGas.DefaultTextControl = txtProdutoGasDescricao;
            txtProdutoGas.ConsultaUrl        = "~/Cadastros/NotaFiscal/Gas/Tabelas/FrmCad_GasProduto.aspx";
            txtProdutoGas.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoGas.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Picking a gas product fires CarregarTributos, which pre-fills CFOP, unit, price, CST
            // codes and rates from the product record.
            txtProdutoGas.SearchComplete += CarregarTributos;

            // Links the tax-loading button to the product search field; its click runs the same
            // CarregarTributos load on demand.
            txtProdutoGas.BtnAfterSearch = btnProdutoCarregarTributos;
            btnProdutoCarregarTributos.DirectClick += btnProdutoCarregarTributos_Click;

            txtProdutoCfop.SetDataColumn(() => cfop);
            txtProdutoCfop.AddPreFilter(() => cfop.IsEntrada, true, false);
            txtProdutoCfop.DefaultTextControl = txtProdutoCfopDescricao;
            txtProdutoCfop.ConsultaUrl        = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCfop.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoQuantidade.SetDataColumn(() => produtoGasItens.Quantidade);

            txtProdutoUnidade.SetDataColumn(() => produtoGasItens.ProdutoUnidade);
            txtProdutoUnidade.DefaultTextControl = txtProdutoUnidadeDescricao;
            txtProdutoUnidade.ConsultaUrl        = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtProdutoUnidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoUnidade.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtContaContabil.SetDataColumn(() => produtoGasItens.ContaContabil);
            txtContaContabil.DefaultTextControl = txtContaContabilDescricao;
            txtContaContabil.ConsultaUrl        = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            txtContaContabil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtContaContabil.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoPreco.SetDataColumn(() => produtoGasItens.ValorUnitarioBruto);
            txtProdutoPrecoLiquido.SetDataColumn(() => produtoGasItens.ValorTotalLiquido);

            txtProdutoOutrasDespesasPercentual.SetDataColumn(() => produtoGasItens.OutrasDespesasPercentual);
            txtProdutoOutrasDespesasValor.SetDataColumn(() => produtoGasItens.OutrasDespesas);

            txtProdutoDescontoPercentual.SetDataColumn(() => produtoGasItens.DescontoPercentual);
            txtProdutoDescontoValor.SetDataColumn(() => produtoGasItens.DescontoValor);

            txtProdutoIcms.SetDataColumn(() => produtoGasItens.CstIcms);
            txtProdutoIcms.DefaultTextControl = txtProdutoIcmsDescricao;
            txtProdutoIcms.ConsultaUrl        = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtProdutoIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoIcms.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtProdutoBaseCalculoIcms.SetDataColumn(() => produtoGasItens.BaseCalculoIcms);
            txtProdutoIcmsPercentual.SetDataColumn(() => produtoGasItens.IcmsPercentual);
            txtProdutoIcmsValor.SetDataColumn(() => produtoGasItens.IcmsValor);

            txtProdutoPis.SetDataColumn(() => produtoGasItens.CstPis);
            txtProdutoPis.DefaultTextControl = txtProdutoPisDescricao;
            txtProdutoPis.ConsultaUrl        = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtProdutoPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoPis.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtProdutoBaseCalculoPis.SetDataColumn(() => produtoGasItens.BaseCalculoPis);
            txtProdutoPisPercentual.SetDataColumn(() => produtoGasItens.PisPercentual);
            txtProdutoPisValor.SetDataColumn(() => produtoGasItens.PisValor);

            txtProdutoCofins.SetDataColumn(() => produtoGasItens.CstCofins);
            txtProdutoCofins.DefaultTextControl = txtProdutoCofinsDescricao;
            txtProdutoCofins.ConsultaUrl        = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtProdutoCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCofins.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtProdutoBaseCalculoCofins.SetDataColumn(() => produtoGasItens.BaseCalculoCofins);
            txtProdutoCofinsPercentual.SetDataColumn(() => produtoGasItens.CofinsPercentual);
            txtProdutoCofinsValor.SetDataColumn(() => produtoGasItens.CofinsValor);

            // PrepareGrid defines the columns and load options; PrepareGridFilters restricts the
            // rows to the current invoice.
            gridProduto.PrepareGrid += gridProdutos_FrmLoad;
            gridProduto.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProduto.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // Blur handlers are set on every request so the client-side recalculation stays
            // attached after postbacks.
            InitializeProdutoControlBlurEvents();

            btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            btnEditarProduto.DirectEvents.Click.Event  += btnEditarProduto_Click;
            btnConfirmarProduto.DirectClick            += btnConfirmarProduto_Click;
            btnCancelarProduto.DirectClick             += btnCancelarProduto_Click;

            btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // The raw-mode parameter is a JavaScript expression that the browser evaluates when
            // Excluir is clicked. Its result, the user's answer to confirmaExclusao for this grid,
            // is posted back as the confirmaExclusao value that btnExcluirProduto_Click reads.
            btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", $"confirmaExclusao('{gridProduto.ClientID}')", Ext.Net.ParameterMode.Raw));

            btnDetalharProduto.DirectEvents.Click.Event += btnDetalharProduto_Click;

            btnVoltarProduto.DirectEvents.Click.Event += btnVoltarProduto_Click;

            // Everything below runs on the initial load only, so a postback never reloads the
            // stored invoice over values the user has edited.
            if (IsPostBack) return;
            tabPanel.ActiveIndex = 0;
            btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

            // With a key, the stored invoice is loaded and its identity fields are locked. Without
            // one, the items panel stays disabled until btnIniciarNota_Click starts a new invoice.
            if (!StringUtils.IsEmpty(hiddenNotaPrimaryKey.StatelessValue.FormatString())) {
                LoadNotaFiscal(hiddenNotaPrimaryKey.StatelessValue.FormatString());
            } else {
                EnablePanels(false);
            }

            // View mode can arrive as the plain Detalhar flag handled above or as this encrypted
            // OperacaoTipo value; only the latter also locks the header fields through BlockEdit.
            if (Request.QueryString["OperacaoTipo"] != null) {
                OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                if (OperacaoTipo == OperacaoTipoEnum.Detalhar) {
                    BlockEdit(true);
                }
            }
        }      

        /// <summary>
        /// Shows the selected item read-only. FillWindowProduto throws when no row is selected, so
        /// the lock is applied only after a successful fill, and the error goes to a message box.
        /// </summary>
        private void btnDetalharProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                FillWindowProduto();
                WindowProdutosBlock(true);
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Leaves view mode. It hides the window, re-enables the fields for the next add or edit,
        /// and clears every field in the container.
        /// </summary>
        private void btnVoltarProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Passing true gives the view layout: confirm and cancel are hidden, Voltar is shown, and
        /// all item value and tax controls are disabled. Passing false reverses this. The method
        /// does not change txtContaContabil or txtProdutoNaturezaBaseCalculo.
        /// </summary>
        private void WindowProdutosBlock(bool value) {
            btnConfirmarProduto.Hidden          = value;
            btnCancelarProduto.Hidden           = value;
            btnVoltarProduto.Hidden             = !value;

            txtProdutoGas.Disabled                    = value;
            txtProdutoCfop.Disabled                   = value;
            txtProdutoUnidade.Disabled                = value;
            txtProdutoQuantidade.Disabled             = value;
            txtProdutoPreco.Disabled                  = value;
            txtProdutoDescontoPercentual.Disabled     = value;
            txtProdutoDescontoValor.Disabled          = value;
            txtProdutoPrecoLiquido.Disabled           = value;
            txtProdutoOutrasDespesasPercentual.Disabled = value;
            txtProdutoOutrasDespesasValor.Disabled    = value;
            txtProdutoIcms.Disabled                   = value;
            txtProdutoBaseCalculoIcms.Disabled        = value;
            txtProdutoIcmsPercentual.Disabled         = value;
            txtProdutoIcmsValor.Disabled              = value;
            txtProdutoPis.Disabled                    = value;
            txtProdutoBaseCalculoPis.Disabled         = value;
            txtProdutoPisPercentual.Disabled          = value;
            txtProdutoPisValor.Disabled               = value;
            txtProdutoCofins.Disabled                 = value;
            txtProdutoBaseCalculoCofins.Disabled      = value;
            txtProdutoCofinsPercentual.Disabled       = value;
            txtProdutoCofinsValor.Disabled            = value;
        }

        /// <summary>
        /// Locks or unlocks, together, the header fields, the start and confirm buttons, and the
        /// item include, edit and delete actions. btnDetalharProduto is not touched, so viewing an
        /// item stays possible while the form is locked.
        /// </summary>
        public void BlockEdit(bool value) {
            btnConfirmar.Disabled                = value;
            txtPessoa.Disabled                   = value;
            txtModelo.Disabled                   = value;
            txtSerie.Disabled                    = value;
            txtNumero.Disabled                   = value;
            txtObservacoes.Disabled              = value;
            txtNumeroCliente.Disabled            = value;
            txtCfop.Disabled                     = value;
            txtDataEmissao.Disabled              = value;
            txtDataLancamento.Disabled           = value;
            txtCodigoConsumo.Disabled            = value;
            btnIniciarNota.Disabled              = value;

            btnIncluirProduto.Disabled           = value;
            btnEditarProduto.Disabled            = value;
            btnExcluirProduto.Disabled           = value;
        }

        /// <summary>
        /// Opens an empty editor for a new item. Clearing hiddenProdutoPrimaryKey makes
        /// btnConfirmarProduto_Click insert a row instead of saving onto the last edited item.
        /// </summary>
        private void btnIncluirProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            WindowProdutosBlock(false);
            hiddenProdutoPrimaryKey.StatelessValue = "";
            windowProduto.Show();
        }

        /// <summary>
        /// Manual trigger for the same tax load that a product search runs; errors surface as a
        /// message box.
        /// </summary>
        private void btnProdutoCarregarTributos_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                CarregarTributos();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The entity parameter only lets the method fit the SearchComplete event and is ignored;
        /// the product is always read from txtProdutoGas. The method's own try/catch turns a
        /// missing product or a failed lookup into a message instead of an error reaching the
        /// caller.
        /// </summary>
        private void CarregarTributos(Veltatec.Domain.Contracts.Contracts.IEntity entity = null) {
            try {
                var produto = txtProdutoGas.GetEntity<GasProdutoVO>();

                // Each reference is loaded in full with FillEntity before it is pushed into its
                // search field. Only codes, unit price and rates are set here; the bases and tax
                // values are not.
                txtProdutoCfop.SearchEntity(EntityUtils.FillEntity(produto.Cfop));
                txtProdutoUnidade.SearchEntity(EntityUtils.FillEntity(produto.ProdutoUnidade));

                txtProdutoPreco.SetTextValue(produto.ValorUnitario.ToDoublePTBR(), false);

                txtProdutoIcms.SearchEntity(EntityUtils.FillEntity(produto.CstIcms));

                txtProdutoIcmsPercentual.SetTextValue(produto.AliquotaIcms, false);

                txtProdutoPis.SearchEntity(EntityUtils.FillEntity(produto.CstPis));

                txtProdutoPisPercentual.SetTextValue(produto.AliquotaPis, false);

                txtProdutoCofins.SearchEntity(EntityUtils.FillEntity(produto.CstCofins));

                txtProdutoCofinsPercentual.SetTextValue(produto.AliquotaCofins, false);
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Checks the full header before final confirmation and returns the selected entities
        /// through out parameters. Each check throws with a user-facing message at the first gap,
        /// in the order pessoa, modelo, código de consumo, CFOP, série, número, then the two dates.
        /// The method therefore never returns false, and callers rely on the exception.
        /// </summary>
        public bool ValidarNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out CodigoConsumoGasVO codigoConsumoGas, out String serie, out String numero) {
            pessoa = txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null) {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null) {
                throw new Exception("Selecione um modelo para a nota.");
            }

            codigoConsumoGas = txtCodigoConsumo.GetEntity<CodigoConsumoGasVO>();
            if (codigoConsumoGas == null) {
                throw new Exception("Selecione um Codigo Consumo para a nota.");
            }

            cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null) {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            // Série and número are checked only for emptiness here.
            serie = txtSerie.Text;
            if (StringUtils.IsEmpty(serie)) {
                throw new Exception("Insira a série da nota.");
            }

            numero = txtNumero.Text;
            if (StringUtils.IsEmpty(numero)) {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(txtDataEmissao.Text)) {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(txtDataLancamento.Text)) {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;
        }

        /// <summary>
        /// Same checks as ValidarNota except the consumption code, which is not required to start
        /// an invoice. btnIniciarNota_Click reads that field directly and passes whatever it holds,
        /// possibly null.
        /// </summary>
        public bool ValidarInicioNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out String serie, out String numero) {
            pessoa = txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null) {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null) {
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null) {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            serie = txtSerie.Text;
            if (StringUtils.IsEmpty(serie)) {
                throw new Exception("Insira a série da nota.");
            }

            numero = txtNumero.Text;
            if (StringUtils.IsEmpty(numero)) {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(txtDataEmissao.Text)) {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(txtDataLancamento.Text)) {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;
        }

        /// <summary>
        /// Creates the invoice header in the business layer, then copies its key and identifying
        /// IDs into the hidden fields. From then on the identity fields are locked, confirm is
        /// enabled and the items panel opens. A validation or business error stops before the
        /// hidden fields are written and is shown as a message.
        /// </summary>
        private void btnIniciarNota_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                if (ValidarInicioNota(out var pessoa, out var modelo, out var cfop, out var serie, out var numero)) {
                    NotaFiscalGas = NotaFiscalGasBusiness.IniciarNotaGas(new NotaFiscalGasArgs {
                        Empresa              = PageUtils.GetEmpresaLogada(Page),
                        Usuario              = PageUtils.GetUsuarioLogado(Page),
                        Cfop                 = cfop,
                        CodigoConsumoGas     = txtCodigoConsumo.GetEntity<CodigoConsumoGasVO>(),
                        DataEmissao          = txtDataEmissao.GetDateTime(),
                        DataLancamento       = txtDataLancamento.GetDateTime(),
                        Modelo               = modelo,
                        Numero               = numero.ToDouble(),
                        Pessoa               = pessoa,
                        Serie                = serie,
                        Observacoes          = txtObservacoes.Text,
                        NumeroCliente        = txtNumeroCliente.Text,
                    });

                    // Writing the key here is what makes every later item operation and the grid
                    // filter target this invoice.
                    hiddenNotaPrimaryKey.StatelessValue = NotaFiscalGas.PrimaryKey;
                    hiddenEmpresa.StatelessValue        = NotaFiscalGas.Empresa.Id;
                    hiddenPessoa.StatelessValue         = NotaFiscalGas.Pessoa.Id;
                    hiddenModelo.StatelessValue         = NotaFiscalGas.Modelo.Id;
                    hiddenSerie.StatelessValue          = NotaFiscalGas.Serie;
                    hiddenNumero.StatelessValue         = NotaFiscalGas.Numero;

                    DisablePrimaryControls();
                    EnablePanels(true);
                    tabPanel.ActiveTabIndex = 0;
                }
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }

        }

        /// <summary>
        /// Locks the fields that identify the invoice (pessoa, modelo, série, número) and the start
        /// button, and enables final confirmation. CFOP, consumption code, dates and notes stay
        /// editable, and btnConfirmar_Click writes them back later.
        /// </summary>
        private void DisablePrimaryControls() {
            btnIniciarNota.Disabled   = true;
            txtPessoa.Disabled        = true;
            txtModelo.Disabled        = true;
            txtSerie.Disabled         = true;
            txtNumero.Disabled        = true;

            btnConfirmar.Disabled     = false;
        }

        /// <summary>
        /// Unlocks the window first and then fills it from the selected row. The item key that the
        /// fill stores turns the later confirm into an update.
        /// </summary>
        public void btnEditarProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                WindowProdutosBlock(false);
                FillWindowProduto();
            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Loads the grid's selected item from the database and copies it into windowProduto. With
        /// no selection (SelectedIndex below zero) it hides the window and throws, and both callers
        /// turn that into a message box. Fields are cleared before the fill so no value from a
        /// previous item is left behind.
        /// </summary>
        private void FillWindowProduto() {
            var griSelectionModel = gridProduto.RowSelecionModel;
            if (griSelectionModel.SelectedIndex < 0) {
                windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

            var vo = new NotaFiscalGasProdutoItemVO();
            // The selected row's record ID is the item key. Storing it in hiddenProdutoPrimaryKey
            // makes the next confirm save onto this row.
            vo = EntityUtils.FillEntity(vo, griSelectionModel.SelectedRecordID);
            hiddenProdutoPrimaryKey.StatelessValue = vo.PrimaryKey;

            txtProdutoGas.SearchEntity(EntityUtils.FillEntity(vo.GasProduto));
            txtProdutoCfop.SearchEntity(EntityUtils.FillEntity(vo.Cfop));
            txtProdutoNaturezaBaseCalculo.SetTextValue(vo.NaturezaBaseCalculo, false);
            txtProdutoQuantidade.SetTextValue(vo.Quantidade, false);
            txtProdutoUnidade.SearchEntity(EntityUtils.FillEntity(vo.ProdutoUnidade));

            // The accounting account is optional on an item, so the search field stays empty when
            // none is stored.
            if (vo.ContaContabil != null) {
                txtContaContabil.SearchEntity(EntityUtils.FillEntity(vo.ContaContabil));
            }
            txtProdutoPreco.SetTextValue(vo.ValorUnitarioBruto, false);
            txtProdutoPrecoLiquido.SetTextValue(vo.ValorTotalLiquido, false);

            txtProdutoOutrasDespesasValor.SetTextValue(vo.OutrasDespesas, false);
            txtProdutoOutrasDespesasPercentual.SetTextValue(vo.OutrasDespesasPercentual, false);

            txtProdutoDescontoValor.SetTextValue(vo.DescontoValor, false);
            txtProdutoDescontoPercentual.SetTextValue(vo.DescontoPercentual, false);
            txtProdutoIcms.SearchEntity(EntityUtils.FillEntity(vo.CstIcms));
            txtProdutoIcmsPercentual.SetTextValue(vo.IcmsPercentual, false);
            txtProdutoBaseCalculoIcms.SetTextValue(vo.BaseCalculoIcms, false);
            txtProdutoIcmsValor.SetTextValue(vo.IcmsValor, false);
            txtProdutoBaseCalculoPis.SetTextValue(vo.BaseCalculoPis, false);
            txtProdutoPis.SearchEntity(EntityUtils.FillEntity(vo.CstPis));
            txtProdutoPisPercentual.SetTextValue(vo.PisPercentual, false);
            txtProdutoPisValor.SetTextValue(vo.PisValor, false);
            txtProdutoBaseCalculoCofins.SetTextValue(vo.BaseCalculoCofins, false);
            txtProdutoCofins.SearchEntity(EntityUtils.FillEntity(vo.CstCofins));
            txtProdutoCofinsPercentual.SetTextValue(vo.CofinsPercentual, false);
            txtProdutoCofinsValor.SetTextValue(vo.CofinsValor, false);

            windowProduto.Show();
        }

        /// <summary>
        /// Deletes the selected item in its own transaction, then recalculates the totals and
        /// reloads the grid. Nothing happens if the user declined the client-side confirmation. Any
        /// error rolls back and is shown as an application error.
        /// </summary>
        private void btnExcluirProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                //pega evento do confirm clientside de exclusão
                var confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                // A declined confirmation returns quietly, with no message.
                if (!confirmaExclusao) return;

                // Any failure inside the transaction is rolled back and rethrown so the outer
                // catch can report it.
                using (var trans =
                    Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity))) {
                    try {
                        trans.BeginTransaction();

                        // The item to delete is the grid's selected row, read inside the
                        // transaction.
                        var notaFiscalGasProdutoItemGas = gridProduto.GetSelectedEntity<NotaFiscalGasProdutoItemVO>();

                        trans.Delete(notaFiscalGasProdutoItemGas);

                        trans.CommitTransaction();
                    } catch {
                        trans.RollbackTransaction();
                        throw;
                    }
                }

                // Totals are recomputed only after the delete has committed. In this handler they
                // only refresh the labels; no save of the invoice follows.
                ManagedEntityUtils.SetPrimaryKey(this.NotaFiscalGas, hiddenNotaPrimaryKey.StatelessValue.FormatString());
                CalcularTotais(this.NotaFiscalGas);

                gridProduto.Reload();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");

            } catch (Exception ex) {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Validates the item form, then inserts or updates one NotaFiscalGasProdutoItemVO inside a
        /// transaction. Required are a product, a CFOP, a non-zero quantity, a unit, a non-zero
        /// price and the three CST codes; a tributada CST also needs a non-zero rate. After the
        /// commit the grid reloads, the invoice totals are recomputed and saved, the item key is
        /// cleared and the window closes.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                var gasProduto = txtProdutoGas.GetEntity<GasProdutoVO>();

                if (gasProduto == null) {
                    throw new Exception("Selecione um Produto");
                }

                var produtoCfop = txtProdutoCfop.GetEntity<EfdCfopVO>();
                if (produtoCfop == null) {
                    throw new Exception("Selecione um CFOP.");
                }

                // Quantity and price are parsed with ToDecimalPTBR; a zero value stops the save
                // with a message.
                var quantidade = txtProdutoQuantidade.Text.ToDecimalPTBR();
                if (quantidade == decimal.Zero) {
                    throw new Exception("A Quantidade deve ser maior que zero.");
                }

                var produtoUnidade = txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>();
                if (produtoUnidade == null) {
                    throw new Exception("Selecione a Unidade do Produto.");
                }

                var valorUnitario = txtProdutoPreco.Text.ToDecimalPTBR();
                if (valorUnitario == decimal.Zero) {
                    throw new Exception("O preço do produto deve ser maior que zero.");
                }

                var cstIcms = txtProdutoIcms.GetEntity<EfdCstIcmsVO>();
                if (cstIcms == null) {
                    throw new Exception("Selecione um CST ICMS.");
                }

                // A zero rate is allowed only when the chosen CST is not tributada. For example, a
                // CST with IsTributada true and an ICMS rate of 0 is refused, while the same rate
                // with a non-tributada CST passes. The PIS and COFINS checks below follow the same
                // rule.
                if (txtProdutoIcmsPercentual.GetDecimalValue() == decimal.Zero && cstIcms.IsTributada) {
                    throw new Exception("O CST ICMS é tributado, a alíquota do ICMS não pode ser 0.");
                }

                var cstPis = txtProdutoPis.GetEntity<EfdCstPisVO>();
                if (cstPis == null) {
                    throw new Exception("Selecione um CST PIS.");
                }

                if (txtProdutoPisPercentual.GetDecimalValue() == decimal.Zero && cstPis.IsTributada) {
                    throw new Exception("O CST PIS é tributado, a alíquota do PIS não pode ser 0.");
                }

                var cstCofins = txtProdutoCofins.GetEntity<EfdCstCofinsVO>();
                if (cstCofins == null) {
                    throw new Exception("Selecione um CST COFINS.");
                }

                if (txtProdutoCofinsPercentual.GetDecimalValue() == decimal.Zero && cstCofins.IsTributada) {
                    throw new Exception("O CST COFINS é tributado, a alíquota do COFINS não pode ser 0.");
                }

                // Item and invoice work share one entity manager. A failure anywhere in the block
                // rolls back and rethrows to the catch that shows the message box.
                using (var trans =
                    Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity))) {
                    try {
                        trans.BeginTransaction();

                        // The parent invoice is rebuilt from the hidden key and loaded with
                        // FillEntity, so the item references the stored header.
                        NotaFiscalGas = new NotaFiscalGasVO();
                        var itens = new NotaFiscalGasProdutoItemVO();
                        ManagedEntityUtils.SetPrimaryKey(this.NotaFiscalGas, hiddenNotaPrimaryKey.StatelessValue.FormatString());
                        this.NotaFiscalGas = EntityUtils.FillEntity(this.NotaFiscalGas);
                        itens.NotaFiscalGas = this.NotaFiscalGas;
                        itens.GasProduto = gasProduto;
                        itens.Cfop = produtoCfop;
                        itens.NaturezaBaseCalculo = txtProdutoNaturezaBaseCalculo.Text;
                        itens.Descricao = gasProduto.Descricao;
                        itens.Quantidade = quantidade;
                        itens.ProdutoUnidade = produtoUnidade;

                        var empresa = PageUtils.GetEmpresaLogada(Page);

                        // The account lookup runs on the open transaction. When no account is
                        // chosen, TributacaoBusiness.GetContaContabil picks one from the company
                        // and the item's CFOP.
                        var contaContabil = new ContaContabilVO();
                        contaContabil = txtContaContabil.GetEntity<ContaContabilVO>(trans, () => contaContabil.Id);

                        if (contaContabil == null) {
                            itens.ContaContabil = TributacaoBusiness.GetContaContabil(trans, empresa, itens.Cfop);
                        } else {
                            itens.ContaContabil = contaContabil;
                        }

                        itens.ValorUnitarioBruto = valorUnitario;
                        // Gross total is unit price times quantity, for example 12,50 × 4 = 50,00.
                        // The net total, discount, other expenses, bases and tax values are taken
                        // from the fields as they stand and are not recalculated on the server.
                        itens.ValorTotalBruto = valorUnitario * quantidade;
                        itens.ValorTotalLiquido =txtProdutoPrecoLiquido.Text.ToDecimalPTBR();

                        itens.OutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.Text.ToDecimalPTBR();
                        itens.OutrasDespesas = txtProdutoOutrasDespesasValor.Text.ToDecimalPTBR();

                        itens.DescontoPercentual = txtProdutoDescontoPercentual.Text.ToDecimalPTBR();
                        itens.DescontoValor = txtProdutoDescontoValor.Text.ToDecimalPTBR();

                        itens.CstIcms = cstIcms;
                        itens.IcmsPercentual = txtProdutoIcmsPercentual.Text.ToDecimalPTBR();
                        itens.BaseCalculoIcms = txtProdutoBaseCalculoIcms.Text.ToDecimalPTBR();
                        itens.IcmsValor = txtProdutoIcmsValor.Text.ToDecimalPTBR();

                        itens.CstPis = cstPis;
                        itens.BaseCalculoPis = txtProdutoBaseCalculoPis.Text.ToDecimalPTBR();
                        itens.PisPercentual = txtProdutoPisPercentual.Text.ToDecimalPTBR();
                        itens.PisValor = txtProdutoPisValor.Text.ToDecimalPTBR();

                        itens.CstCofins = cstCofins;
                        itens.BaseCalculoCofins = txtProdutoBaseCalculoCofins.Text.ToDecimalPTBR();
                        itens.CofinsPercentual = txtProdutoCofinsPercentual.Text.ToDecimalPTBR();
                        itens.CofinsValor = txtProdutoCofinsValor.Text.ToDecimalPTBR();
                        
                        itens.Persisted = true;

                        // With a key from FillWindowProduto, the item gets that primary key and
                        // MakeLoaded before saving, so it targets the edited row. Without a key, a
                        // new item is saved.
                        if (!StringUtils.IsEmpty(hiddenProdutoPrimaryKey.StatelessValue.FormatString())) {
                            ManagedEntityUtils.SetPrimaryKey(itens, hiddenProdutoPrimaryKey.StatelessValue.FormatString());
                            itens.MakeLoaded();
                        }

                        trans.Save(itens);
                        trans.CommitTransaction();

                        // Totals are recalculated and the invoice is saved only after the item
                        // commit; the grid reload shows the changed row.
                        gridProduto.Reload();
                        CalcularTotais(this.NotaFiscalGas);
                        EntityUtils.SaveSingleOperation(NotaFiscalGas);

                        // Clearing the key keeps the next confirm from saving onto this item
                        // again.
                        hiddenProdutoPrimaryKey.StatelessValue = null;

                        windowProduto.Hide();

                    } catch {
                        trans.RollbackTransaction();
                        throw;
                    }
                }

            }
            catch(Exception ex){ 
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Closes the editor without saving and clears its fields. hiddenProdutoPrimaryKey is left
        /// unchanged; btnIncluirProduto_Click or FillWindowProduto sets it again before the next
        /// confirm.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, Ext.Net.DirectEventArgs e) {
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Loads an existing invoice on the first request. It fills the hidden fields, the header
        /// controls and the total labels from stored values, locks the identity fields and reloads
        /// the item grid.
        /// </summary>
        private void LoadNotaFiscal(String primaryKey) {
            NotaFiscalGas = new NotaFiscalGasVO();
            NotaFiscalGas = EntityUtils.FillEntity(NotaFiscalGas, primaryKey);

            hiddenNotaPrimaryKey.StatelessValue = NotaFiscalGas.PrimaryKey;
            hiddenEmpresa.StatelessValue        = NotaFiscalGas.Empresa.Id;
            hiddenPessoa.StatelessValue         = NotaFiscalGas.Pessoa.Id;
            hiddenModelo.StatelessValue         = NotaFiscalGas.Modelo.Id;
            hiddenSerie.StatelessValue          = NotaFiscalGas.Serie;
            hiddenNumero.StatelessValue         = NotaFiscalGas.Numero;

            txtNumero.SetTextValue(NotaFiscalGas.Numero, false);
            txtPessoa.SearchEntity(EntityUtils.FillEntity(NotaFiscalGas.Pessoa));
            txtModelo.SearchEntity(EntityUtils.FillEntity(NotaFiscalGas.Modelo));
            txtSerie.SetTextValue(NotaFiscalGas.Serie, false);
            txtObservacoes.SetTextValue(NotaFiscalGas.Observacoes);
            txtNumeroCliente.SetTextValue(NotaFiscalGas.NumeroCliente, false);
            txtCfop.SearchEntity(EntityUtils.FillEntity(NotaFiscalGas.Cfop));
            txtCodigoConsumo.SearchEntity(EntityUtils.FillEntity(NotaFiscalGas.CodigoConsumoGas));

            txtDataEmissao.SetValue(NotaFiscalGas.DataEmissao);
            txtDataLancamento.SetValue(NotaFiscalGas.DataLancamento);

            DisablePrimaryControls();

            // Labels show the totals as stored on the invoice, except the PIS and COFINS bases,
            // which come from business calls. They are not recomputed until an item is saved or
            // deleted or the invoice is confirmed.
            lblBaseCalculoIcms.SetTextValue(NotaFiscalGas.BaseCalculoIcmsValor);
            lblValorIcms.SetTextValue(NotaFiscalGas.IcmsValor);
            lblValorProdutos.SetTextValue(NotaFiscalGas.TotalProdutosValor);
            lblValorDesconto.SetTextValue(NotaFiscalGas.DescontoValor);
            lblValorOutrasDespesas.SetTextValue(NotaFiscalGas.OutrasDespesasValor);
            lblBaseCalculoPis.SetTextValue(NotaFiscalGasBusiness.GetTotalBasePis(NotaFiscalGas));
            lblValorPis.SetTextValue(NotaFiscalGas.PisValor);
            lblBaseCalculoCofins.SetTextValue(NotaFiscalGasBusiness.GetTotalBaseCofins(NotaFiscalGas));
            lblValorCofins.SetTextValue(NotaFiscalGas.CofinsValor);
            lblValorTotal.SetTextValue(NotaFiscalGas.TotalNotaValor);

            gridProduto.Reload();
        }

        /// <summary>
        /// Enables or disables only the items panel; header fields are handled by BlockEdit and
        /// DisablePrimaryControls.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlProdutos.Disabled = !value;
        }
        
        /// <summary>
        /// Final step. It requires a started invoice, a valid header and at least one item. It then
        /// writes the header fields from the form onto the freshly loaded invoice, sets Estado to
        /// Gerada, saves and closes the host window. Any exception is shown in a message box.
        /// </summary>
        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e) {
            try {
                // An empty key means no invoice was started or loaded, so there is nothing to
                // confirm.
                if (StringUtils.IsEmpty(hiddenNotaPrimaryKey.StatelessValue.FormatString())) {
                    throw new Exception("Nota não Inicializada.");
                }

                ValidarNota(out var pessoa, out var modelo, out var cfop, out var codigoConsumoGas, out var serie, out var numero);

                // The invoice is reloaded from the database and its totals are recomputed before
                // the item check, so the saved totals match the current items.
                NotaFiscalGas = new NotaFiscalGasVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalGas, hiddenNotaPrimaryKey.StatelessValue.FormatString());
                NotaFiscalGas = EntityUtils.FillEntity(NotaFiscalGas);
                CalcularTotais(NotaFiscalGas);

                // The first tab is activated before throwing, so the error appears with that tab
                // in view.
                if (NotaFiscalGasBusiness.GetProdutosCount(NotaFiscalGas) == 0) {
                    tabPanel.ActiveTabIndex = 0;

                    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                }

                // Pessoa and modelo are taken from the form even though their fields are locked
                // after start; série and número are validated but not written back.
                NotaFiscalGas.Pessoa            = pessoa;
                NotaFiscalGas.Modelo            = modelo;
                // Empresa and Operacao are reloaded from the stored invoice's own references
                // rather than taken from the form.
                NotaFiscalGas.Empresa           = EntityUtils.FillEntity(NotaFiscalGas.Empresa);
                NotaFiscalGas.Operacao          = EntityUtils.FillEntity(NotaFiscalGas.Operacao);
                NotaFiscalGas.DataEmissao       = txtDataEmissao.GetDateTime().ToDateTime();
                NotaFiscalGas.DataLancamento    = txtDataLancamento.GetDateTime().ToDateTime();
                NotaFiscalGas.Cfop              = cfop;
                NotaFiscalGas.CodigoConsumoGas  = codigoConsumoGas;      
                NotaFiscalGas.Observacoes       = txtObservacoes.Text;
                NotaFiscalGas.NumeroCliente     = txtNumeroCliente.Text;
                // SaveSingleOperation then persists the header fields, the recomputed totals and
                // the Gerada state together.
                NotaFiscalGas.Estado            = NotaFiscalGasEstado.Gerada;

                EntityUtils.SaveSingleOperation(NotaFiscalGas);
                ControlUtils.ShowMessageBox("Nota de Gás concluída com sucesso.");

                // Runs the same parent-destroying client script that Cancelar and Voltar use,
                // closing the window that hosts this page.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());

            } catch (Exception ex) {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Runs when gridProduto prepares its filters. With an invoice key present, it restricts
        /// items to those whose parent matches the invoice's número, série, modelo, pessoa and
        /// empresa. Without a key, no filter is added.
        /// </summary>
        private void gridProdutos_PrepareGridFilters() {
            var entityInstance = new NotaFiscalGasProdutoItemVO();

            if (!StringUtils.IsEmpty(hiddenNotaPrimaryKey.StatelessValue.FormatString())) {
                NotaFiscalGas = new NotaFiscalGasVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalGas, hiddenNotaPrimaryKey.StatelessValue.FormatString());

                // The filter values are read from a VO that only had its primary key set from the
                // hidden field; no FillEntity load happens here.
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalGas.Numero, NotaFiscalGas.Numero, true);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalGas.Serie, NotaFiscalGas.Serie, true);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalGas.Modelo.Id, NotaFiscalGas.Modelo.Id, true);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalGas.Pessoa.Id, NotaFiscalGas.Pessoa.Id, true);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalGas.Empresa.Id, NotaFiscalGas.Empresa.Id, true);

            }
        }

        /// <summary>
        /// Configures gridProduto for item rows: no automatic load, no paging, no footer, and rows
        /// ordered by Id. With AutoLoad off, rows appear only when the code calls
        /// gridProduto.Reload, which happens after loading an invoice and after saving or deleting
        /// an item.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args) {
            var entityInstance = new NotaFiscalGasProdutoItemVO();

            args.GridPanel.SearchConfig.Title              = "";
            args.GridPanel.SearchConfig.EntityInstance     = entityInstance;
            args.GridPanel.EntityType                      = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad           = false;
            args.GridPanel.HasPagination                   = false;
            args.GridPanel.SearchConfig.Order              = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible           = false;

            // The grid has six columns: código, product description, unit, quantity, unit price
            // and net total. The unit column reads the gas product's unit, not the item's own
            // ProdutoUnidade.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData {
                Sortable = true, Header = "Código", Width = 60, Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.GasProduto.Descricao, new ColumnMetaData {
                Sortable = true, Header = "Descrição", Width = 200, Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.GasProduto.ProdutoUnidade.Descricao, new ColumnMetaData {
                Sortable = true, Header = "Unidade", Width = 150, Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Quantidade", Width = 100, Renderer = new DoubleRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData {
                Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor Unitário", Width = 100, Renderer = new DecimalFlexRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData {
                Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor Total", Width = 150, Renderer = new DoubleRenderer()
            });

        }

        /// <summary>
        /// Fills the invoice's total fields from NotaFiscalGasBusiness sums and mirrors them into
        /// the labels. It does not save anything; callers that persist the totals call
        /// SaveSingleOperation afterwards.
        /// </summary>
        private void CalcularTotais(NotaFiscalGasVO notaFiscalGas) {
            notaFiscalGas.BaseCalculoIcmsValor = NotaFiscalGasBusiness.GetTotalBaseIcms(notaFiscalGas);
            notaFiscalGas.IcmsValor = NotaFiscalGasBusiness.GetTotalIcms(notaFiscalGas);
            notaFiscalGas.PisValor = NotaFiscalGasBusiness.GetTotalPis(notaFiscalGas);
            notaFiscalGas.CofinsValor = NotaFiscalGasBusiness.GetTotalCofins(notaFiscalGas);
            notaFiscalGas.TotalProdutosValor = NotaFiscalGasBusiness.GetTotalProdutos(notaFiscalGas);
            notaFiscalGas.DescontoValor = NotaFiscalGasBusiness.GetTotalDesconto(notaFiscalGas);
            notaFiscalGas.OutrasDespesasValor = NotaFiscalGasBusiness.GetTotalOutrasDespesas(notaFiscalGas);
            // Example: products 1000,00, other expenses 50,00 and discount 100,00 give 1000 + 50 −
            // 100 = 950,00. Tax values do not enter the invoice total.
            notaFiscalGas.TotalNotaValor = notaFiscalGas.TotalProdutosValor + notaFiscalGas.OutrasDespesasValor -notaFiscalGas.DescontoValor;

            lblBaseCalculoIcms.SetTextValue(notaFiscalGas.BaseCalculoIcmsValor);
            lblValorIcms.SetTextValue(notaFiscalGas.IcmsValor);
            lblValorProdutos.SetTextValue(notaFiscalGas.TotalProdutosValor);
            lblValorDesconto.SetTextValue(notaFiscalGas.DescontoValor);
            lblValorOutrasDespesas.SetTextValue(notaFiscalGas.OutrasDespesasValor);
            // PIS and COFINS bases are shown in the labels but are not stored on the invoice by
            // this method.
            lblBaseCalculoPis.SetTextValue(NotaFiscalGasBusiness.GetTotalBasePis(notaFiscalGas));
            lblValorPis.SetTextValue(notaFiscalGas.PisValor);
            lblBaseCalculoCofins.SetTextValue(NotaFiscalGasBusiness.GetTotalBaseCofins(notaFiscalGas));
            lblValorCofins.SetTextValue(notaFiscalGas.CofinsValor);
            lblValorTotal.SetTextValue(notaFiscalGas.TotalNotaValor);
        }

        /// <summary>
        /// Wires client-side recalculation on blur. Each percentage field recalculates its value
        /// and each value field its percentage; quantity, price and net price call calcularTotal;
        /// each tax base or rate recalculates that tax. The named JavaScript functions must exist
        /// in the page, and the server takes their results as the fields hold them.
        /// </summary>
        private void InitializeProdutoControlBlurEvents() {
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

        /// <summary>
        /// Typed access to the master page; the cast throws InvalidCastException if the page runs
        /// under any other master type.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
