/*
 * Runs the server side of an Ext.Net page that records an energy invoice (nota fiscal de energia)
 * and its consumption items. Page_Load binds each field to an entity column and wires the direct
 * events. btnIniciarNota_Click validates the header, creates the note through
 * NotaFiscalEnergiaBusiness and keeps its key in hiddenNotaPrimaryKey. Item handlers use
 * windowProduto to save or delete items in a transaction and write recalculated totals to the
 * summary fields. btnConfirmar_Click validates again, copies those totals back onto the note,
 * requires at least one item and saves it as Gerada. Only hidden fields and controls carry state
 * between requests.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Utils;
using System;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Energia
{
    /// <summary>
    /// Code-behind for the energy note page. ASP.NET assigns the protected control fields below
    /// from the page markup by matching ID, so renaming a field without renaming its markup control
    /// leaves it null at runtime.
    /// </summary>
    public class FrmNotaFiscalEnergiaOperacao : WPGenerica
    {
        protected Viewport Viewport1;
        /// <summary>
        /// Item form window. Include, edit and detail all show it. The Voltar and Cancelar handlers
        /// hide it and clear its fields, so every opening starts from an empty or freshly loaded
        /// form.
        /// </summary>
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarProduto;
        protected PButton btnCancelarProduto;
        protected PButton btnVoltarProduto;
        protected PCheckBox chkNaoRealizarCalculos;
        protected TableLayout TableLayout1;
        protected PPanel PPanel9;
        /// <summary>
        /// Key of the item being edited. When it is empty, btnConfirmarProduto_Click saves a new
        /// item. btnIncluirProduto_Click clears it, FillWindowProduto sets it from the selected
        /// row, and a successful save resets it to null.
        /// </summary>
        protected PHidden hiddenProdutoPrimaryKey;
        protected CompositeField CompositeField4;
        /// <summary>
        /// Product lookup for the item. Its SearchComplete event and its BtnAfterSearch button both
        /// lead to CarregarTributos, which fills the rest of the item form from the chosen product.
        /// </summary>
        protected PEntitySearchField txtProdutoEnergia;
        protected PTextBox txtProdutoEnergiaDescricao;
        protected DisplayField DisplayField5;
        protected PFormButton btnProdutoCarregarTributos;
        protected CompositeField CompositeField6;
        protected PEntitySearchField txtProdutoCfop;
        protected PTextBox txtProdutoCfopDescricao;
        protected CompositeField CompositeField12;
        protected PEntitySearchField txtProdutoUnidade;
        protected PTextBox txtProdutoUnidadeDescricao;
        protected DisplayField DisplayField3;
        protected CompositeField CompositeField18;
        protected PEntitySearchField txtContaContabilItem;
        protected PTextBox txtContaContabilItemDescricao;
        protected PTextBox txtProdutoNaturezaBaseCalculo;
        protected DisplayField DisplayField2;
        protected PTextBox txtProdutoQuantidade;
        protected DisplayField DisplayField4;
        protected PTextBox txtProdutoPreco;
        protected PTextBox txtProdutoDescontoPercentual;
        protected PTextBox txtProdutoDescontoValor;
        protected PTextBox txtProdutoPrecoLiquido;
        protected PPanel PPanel11;
        protected CompositeField CompositeField85;
        protected PEntitySearchField txtProdutoCstIcms;
        protected PTextBox txtProdutoCstIcmsDescricao;
        protected PTextBox txtProdutoIcmsPercentual;
        protected PTextBox txtProdutoBaseCalculoIcms;
        protected PTextBox txtProdutoIcmsValor;
        protected DisplayField DisplayField1;
        protected CompositeField CompositeField9;
        protected PEntitySearchField txtProdutoCstPis;
        protected PTextBox txtProdutoCstPisDescricao;
        protected PTextBox txtProdutoPisPercentual;
        protected PTextBox txtProdutoBaseCalculoPis;
        protected PTextBox txtProdutoPisValor;
        protected DisplayField DisplayField8;
        protected CompositeField CompositeField10;
        protected PEntitySearchField txtProdutoCstCofins;
        protected PTextBox txtProdutoCstCofinsDescricao;
        protected PTextBox txtProdutoCofinsPercentual;
        protected PTextBox txtProdutoBaseCalculoCofins;
        protected PTextBox txtProdutoCofinsValor;
        protected PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        /// <summary>
        /// Carries the note key from one direct event to the next, because a new page instance
        /// handles each request. It is set from the query string, after the note is started, or
        /// when the note is loaded. Item saves, deletes, grid filters and confirmation all rebuild
        /// the note from this value.
        /// </summary>
        protected PHidden hiddenNotaPrimaryKey;
        /// <summary>
        /// Together with the four fields that follow, holds the company id, person id, model id,
        /// series and number of the current note. All five are written next to hiddenNotaPrimaryKey
        /// whenever a note is started or loaded.
        /// </summary>
        protected PHidden hiddenEmpresa;
        protected PHidden hiddenPessoa;
        protected PHidden hiddenModelo;
        protected PHidden hiddenSerie;
        protected PHidden hiddenNumero;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerie;
        protected PTextBox txtNumero;
        protected PPanel PPanel5;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PTextBox txtUnidadeConsumidora;
        protected CompositeField CompositeField5;
        protected PEntitySearchField txtTipoLigacaoEnergia;
        protected PTextBox txtTipoLigacaoEnergiaDescricao;
        protected CompositeField CompositeField8;
        protected PEntitySearchField txtGrupoTensao;
        protected PTextBox txtGrupoTensaoDescricao;
        protected PPanel PPanel6;
        protected CompositeField CompositeField11;
        protected PEntitySearchField txtCodigoConsumo;
        protected PTextBox txtCodigoConsumoDescricao;
        protected CompositeField CompositeField7;
        protected PEntitySearchField txtContaContabil;
        protected PTextBox txtContaContabilDescricao;
        protected PDateBox txtDataEmissao;
        protected PDateBox txtDataLancamento;
        protected PPanel PPanel10;
        protected PButton btnIniciarNota;
        protected PPanel PPanel4;
        protected TabPanel tabPanel;
        protected PPanel pnlProdutos;
        protected PHidden gridProdutosHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Menu menuAcoes;
        protected PMenuItem btnIncluirProduto;
        protected PMenuItem btnEditarProduto;
        protected PMenuItem btnExcluirProduto;
        protected PMenuItem btnDetalharProduto;
        /// <summary>
        /// Lists the items of the current note. gridProdutos_FrmLoad sets up its columns and
        /// gridProdutos_PrepareGridFilters limits the rows to the note held in
        /// hiddenNotaPrimaryKey.
        /// </summary>
        protected UcGridPanel gridProduto;
        protected PPanel PPanel15;
        protected PTextArea txtObservacoes;
        protected PPanel PPanel7;
        protected TableLayout T3;
        protected PPanel PPanel1;
        /// <summary>
        /// The summary fields from here to txtTotal work in both directions. CalcularTotais writes
        /// them after each item save or delete. AtribuirTotais later reads them back as the note
        /// totals when the note is confirmed.
        /// </summary>
        protected PTextBox txtValorProdutos;
        protected PTextBox txtValorDesconto;
        protected PTextBox txtValorOutrasDespesas;
        protected PPanel PPanel14;
        protected PTextBox txtBaseIcms;
        protected PTextBox txtPercentualIcms;
        protected PTextBox txtValorIcms;
        protected PPanel PPanel17;
        protected PTextBox txtBaseCofins;
        protected PTextBox txtPercentualCofins;
        protected PTextBox txtValorCofins;
        protected PPanel PPanel18;
        protected PTextBox txtBasePis;
        protected PTextBox txtPercentualPis;
        protected PTextBox txtValorPis;
        protected PPanel PPanel8;
        protected PTextBox txtTotal;

        #region [ PROPRIEDADES ]

        /// <summary>
        /// Operacao Tipo
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Nota Fiscal Energia
        /// </summary>
        protected NotaFiscalEnergiaVO NotaFiscalEnergia { get; set; }

        /// <summary>
        /// Master da página
        /// </summary>
        public new WMGenericBase Master
        {
            // Casts the base master page to the expected type. If the page runs under a master
            // page that is not a WMGenericBase, this cast throws InvalidCastException.
            get { return (WMGenericBase)base.Master; }
        }

        #endregion

        #region [ MÉTODOS ]

        /// <summary>
        /// OnPreInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreInit(EventArgs e)
        {
            // Calls the base pre-init first and then turns on the locking grid view. PreInit runs
            // before the page's controls are initialised, so the setting is already in place when
            // gridProduto is built.
            base.OnPreInit(e);

            // Inicializa Grid com Locking
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Page Load
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Everything up to the IsPostBack check runs on every request, direct events included.
            // Event handlers, data-column bindings and pre-filters are not kept between requests,
            // so they must be attached again each time before the triggering event is dispatched.
            base.Page_Load(sender, e);

            // Verifica se veio da grid de produtos
            if (Request.QueryString["PrimaryKey"] != null)
            {
                // Descriptografa a PrimaryKey passada na QueryString
                this.hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Verifica se veio de detalhar
            if (Request.QueryString["Detalhar"] != null)
            {
                // Detail mode: item actions are disabled and Confirmar and Cancelar are swapped
                // for Voltar. Because this runs on every request and not only on the first load,
                // the restriction also holds while direct events are processed.
                btnIncluirProduto.Disabled = true;
                btnEditarProduto.Disabled = true;
                btnExcluirProduto.Disabled = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;
                // Appends the client script returned by GetDestroyParentControl to Voltar's click
                // handler. Leaving detail mode therefore happens in the browser and raises no
                // server event.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }

            // Starting the note is a server round trip. The handler validates the header fields
            // and creates the note before any item can be added.
            this.btnIniciarNota.DirectClick += btnIniciarNota_Click;

            // This instance serves only as an expression anchor. SetDataColumn reads each lambda
            // to learn which note column a field maps to. No values are read from this object and
            // it is never saved.
            NotaFiscalEnergiaVO NotaFiscalEnergiaInstance = new NotaFiscalEnergiaVO();

            // Passa os textbox para os componentes de pesquisa
            this.txtPessoa.SetDataColumn(() => NotaFiscalEnergiaInstance.Pessoa);
            // DefaultTextControl is the textbox that shows the description of the chosen record.
            // ConsultaUrl is the search page that the trigger button or special key opens.
            this.txtPessoa.DefaultTextControl = txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            // Both lookup events go to shared extension handlers, so clicking the trigger and
            // pressing the special key open the same search for every lookup on this page.
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The model lookup is bound like the others, but the user never chooses a model here.
            // The field is disabled further down, and the value comes from a preset or from a
            // loaded note.
            this.txtModelo.SetDataColumn(() => NotaFiscalEnergiaInstance.Modelo);
            this.txtModelo.DefaultTextControl = txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Pesquisa Entidade para TipoLigacaoEnergia
            this.txtTipoLigacaoEnergia.SetDataColumn(() => NotaFiscalEnergiaInstance.TipoLigacaoEnergia);
            this.txtTipoLigacaoEnergia.DefaultTextControl = txtTipoLigacaoEnergiaDescricao;
            this.txtTipoLigacaoEnergia.ConsultaUrl = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaTipoLigacao.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtTipoLigacaoEnergia.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoLigacaoEnergia.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Pesquisa Entidade para EnergiaGrupoTensao
            this.txtGrupoTensao.SetDataColumn(() => NotaFiscalEnergiaInstance.GrupoTensaoEnergia);
            this.txtGrupoTensao.DefaultTextControl = txtGrupoTensaoDescricao;
            this.txtGrupoTensao.ConsultaUrl = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaGrupoTensao.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtGrupoTensao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtGrupoTensao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Pesquisa Entidade para EnergiaCodigoConsumo
            this.txtCodigoConsumo.SetDataColumn(() => NotaFiscalEnergiaInstance.CodigoConsumoEnergia);
            this.txtCodigoConsumo.DefaultTextControl = txtCodigoConsumoDescricao;
            this.txtCodigoConsumo.ConsultaUrl = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaCodigoConsumo.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtCodigoConsumo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCodigoConsumo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Passa os textbox para os componentes de pesquisa
            this.txtSerie.SetDataColumn(() => NotaFiscalEnergiaInstance.Serie);
            // Plain text fields need only their column binding. They have no description control
            // and no search page.
            this.txtNumero.SetDataColumn(() => NotaFiscalEnergiaInstance.Numero);
            this.txtUnidadeConsumidora.SetDataColumn(() => NotaFiscalEnergiaInstance.UnidadeConsumidora);
            this.txtObservacoes.SetDataColumn(() => NotaFiscalEnergiaInstance.Observacoes);

            // A single CFOP instance anchors both CFOP lookups. Because of the IsEntrada
            // pre-filter with true, both the header search and the item search offer only CFOPs
            // flagged as entries.
            EfdCfopVO cfop = new EfdCfopVO();
            this.txtCfop.SetDataColumn(() => NotaFiscalEnergiaInstance.Cfop);
            this.txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            this.txtCfop.DefaultTextControl = txtCfopDescricao;
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The header accounting account is optional. ValidarInicioNota never checks it, and
            // btnIniciarNota_Click and btnConfirmar_Click pass whatever GetEntity returns, which
            // may be null.
            this.txtContaContabil.SetDataColumn(() => NotaFiscalEnergiaInstance.ContaContabil);
            this.txtContaContabil.DefaultTextControl = txtContaContabilDescricao;
            this.txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtContaContabil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtContaContabil.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtDataEmissao.SetDataColumn(() => NotaFiscalEnergiaInstance.DataEmissao);
            this.txtDataLancamento.SetDataColumn(() => NotaFiscalEnergiaInstance.DataLancamento);

            // Anchor for the item-window bindings. Like the note anchor, it only tells each field
            // which item column it represents.
            NotaFiscalEnergiaProdutoItemVO produtoEnergiaItens = new NotaFiscalEnergiaProdutoItemVO();
            this.txtProdutoEnergia.SetDataColumn(() => produtoEnergiaItens.EnergiaProduto);
            this.txtProdutoEnergia.DefaultTextControl = txtProdutoEnergiaDescricao;
            this.txtProdutoEnergia.ConsultaUrl = "~/Cadastros/NotaFiscal/Energia/Tabelas/FrmCad_EnergiaProduto.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtProdutoEnergia.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEnergia.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // When a product search completes, CarregarTributos fills the CFOP, unit, price and
            // the three tax codes and rates from the product. Its optional entity parameter is
            // what allows it to serve directly as the SearchComplete handler.
            this.txtProdutoEnergia.SearchComplete += CarregarTributos;

            // BtnAfterSearch points the lookup at btnProdutoCarregarTributos. Its click handler
            // runs the same CarregarTributos load, so the tax data can be fetched again on demand.
            this.txtProdutoEnergia.BtnAfterSearch = this.btnProdutoCarregarTributos;
            this.btnProdutoCarregarTributos.DirectClick += btnProdutoCarregarTributos_Click;

            // The item CFOP field is bound to the shared cfop anchor itself. All the other item
            // fields are bound to a member of produtoEnergiaItens.
            this.txtProdutoCfop.SetDataColumn(() => cfop);
            this.txtProdutoCfop.AddPreFilter(() => cfop.IsEntrada, true);
            this.txtProdutoCfop.DefaultTextControl = txtProdutoCfopDescricao;
            this.txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Quantity is the consumption figure. btnConfirmarProduto_Click rejects exactly zero,
            // and the grid shows this column under the header Consumo.
            this.txtProdutoQuantidade.SetDataColumn(() => produtoEnergiaItens.Quantidade);

            // Pesquisa Entidade para Unidade Produto
            this.txtProdutoUnidade.SetDataColumn(() => produtoEnergiaItens.ProdutoUnidade);
            this.txtProdutoUnidade.DefaultTextControl = txtProdutoUnidadeDescricao;
            this.txtProdutoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtProdutoUnidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoUnidade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Pesquisa Entidade para ContaContabil
            this.txtContaContabilItem.SetDataColumn(() => produtoEnergiaItens.ContaContabil);
            this.txtContaContabilItem.DefaultTextControl = txtContaContabilItemDescricao;
            this.txtContaContabilItem.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtContaContabilItem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtContaContabilItem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Price, net total and both discount fields are bound here. Their values are
            // recalculated in the browser through the blur handlers set up by
            // InitializeProdutoControlBlurEvents.
            this.txtProdutoPreco.SetDataColumn(() => produtoEnergiaItens.ValorUnitarioBruto);
            this.txtProdutoPrecoLiquido.SetDataColumn(() => produtoEnergiaItens.ValorTotalLiquido);
            this.txtProdutoDescontoPercentual.SetDataColumn(() => produtoEnergiaItens.DescontoPercentual);
            this.txtProdutoDescontoValor.SetDataColumn(() => produtoEnergiaItens.DescontoValor);

            // Pesquisa Entidade para CstIcms
            this.txtProdutoCstIcms.SetDataColumn(() => produtoEnergiaItens.CstIcms);
            this.txtProdutoCstIcms.DefaultTextControl = txtProdutoCstIcmsDescricao;
            this.txtProdutoCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtProdutoCstIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCstIcms.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Pesquisa Entidade para CstPis
            this.txtProdutoCstPis.SetDataColumn(() => produtoEnergiaItens.CstPis);
            this.txtProdutoCstPis.DefaultTextControl = txtProdutoCstPisDescricao;
            this.txtProdutoCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtProdutoCstPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCstPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Pesquisa Entidade para CstCofins
            this.txtProdutoCstCofins.SetDataColumn(() => produtoEnergiaItens.CstCofins);
            this.txtProdutoCstCofins.DefaultTextControl = txtProdutoCstCofinsDescricao;
            this.txtProdutoCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";

            // Adiciona o evento ao botão de pesquisa
            this.txtProdutoCstCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCstCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            //Atribui evento atualiza linha da grid
            gridProduto.PrepareGrid += gridProdutos_FrmLoad;
            this.gridProduto.HiddenPreFilters = gridProdutosHiddenPreFilters;
            this.gridProduto.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // multiplicar quantidade pelo preco
            InitializeProdutoControlBlurEvents();

            // Include and edit reach the server because both need to reset or fill the item window
            // before it is shown.
            this.btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            this.btnEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;
            this.btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
            this.btnCancelarProduto.DirectClick += btnCancelarProduto_Click;

            this.btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // Sends a raw client expression as a parameter. The browser evaluates confirmaExclusao
            // with the grid's client id and posts the result. btnExcluirProduto_Click converts
            // that result to bool and returns without doing anything when it is false.
            this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", gridProduto.ClientID), ParameterMode.Raw));

            // Detail and Voltar go to the server because FillWindowProduto and WindowProdutosBlock
            // change control state on the server side.
            this.btnDetalharProduto.DirectEvents.Click.Event += btnDetalharProduto_Click;
            this.btnVoltarProduto.DirectEvents.Click.Event += btnVoltarProduto_Click;

            // Runs on every request, so the model stays locked even after BlockEdit or
            // DisablePrimaryControls has set other header fields.
            this.txtModelo.Disabled = true;

            if (!this.IsPostBack)
            {
                // On the first load the second tab opens, which is the products tab according to
                // btnIniciarNota_Click and btnConfirmar_Click.
                this.tabPanel.ActiveIndex = 1;

                // Cancel is a purely client-side close. It reuses the same destroy-parent script
                // as Voltar in detail mode.
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // This check runs before OperacaoTipo is read from the query string further down,
                // so it sees the value the property has at this point in the request.
                if (OperacaoTipo == OperacaoTipoEnum.Incluir)
                {
                    // Presets the model lookup with the NotaFiscalModeloVO whose first key is 6,
                    // so a new note starts with that model already filled in and locked.
                    txtModelo.SearchEntity<NotaFiscalModeloVO>(EntityUtils.GetEntityByFirstKey<NotaFiscalModeloVO>(6));
                }

                // An existing key loads the note, its totals and its items. Without a key, only
                // the products panel is disabled, and it stays disabled until a note is started.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    // Passa Pk da nota
                    this.LoadNotaFiscal(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                }
                else
                {
                    //Desativa os paineis paineis
                    this.EnablePanels(false);
                }

                // Verifica se veio de detalhar
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The operation type arrives encrypted in the query string. It is decrypted
                    // and mapped to OperacaoTipoEnum by name. Only Detalhar locks the form, and
                    // only on the first load.
                    this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.BlockEdit(true);
                    }
                }
            }
        }

        /// <summary>
        /// Exibe os detalhes do item do produto
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        private void btnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The form is filled first and locked afterwards. If no row is selected,
                // FillWindowProduto throws before the lock, and the catch shows the message.
                FillWindowProduto();
                WindowProdutosBlock(true);
            }
            catch (Exception exp)
            {
                ControlUtils.ShowMessageBox(exp);
            }
        }

        /// <summary>
        /// Fecha a Adição de Item do produtos
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            // Hides the window, unlocks the form and clears the fields. Unlocking here means the
            // next include or edit does not inherit the read-only state of a detail view.
            windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Blocodos botõe de salvar do Produto
        /// </summary>
        /// <param name="value">Bloco</param>
        private void WindowProdutosBlock(Boolean value)
        {
            // True means a read-only view: confirm and cancel are hidden and the item fields are
            // disabled. False brings back the editable form.
            this.btnConfirmarProduto.Hidden = value;
            this.btnCancelarProduto.Hidden = value;
            // Voltar is the inverse of the other two buttons and is visible only in the read-only
            // view.
            this.btnVoltarProduto.Hidden = value ? false : true;

            //Produto
            this.txtProdutoEnergia.Disabled = value;
            // Every lookup, value and tax field follows the same flag, so a detail view cannot
            // change any of them before Voltar is pressed.
            this.txtProdutoCfop.Disabled = value;
            this.txtProdutoUnidade.Disabled = value;
            this.txtProdutoQuantidade.Disabled = value;
            this.txtProdutoPreco.Disabled = value;
            this.txtProdutoDescontoPercentual.Disabled = value;
            this.txtProdutoDescontoValor.Disabled = value;
            this.txtProdutoPrecoLiquido.Disabled = value;
            this.txtProdutoCstIcms.Disabled = value;
            this.txtProdutoIcmsPercentual.Disabled = value;
            this.txtProdutoBaseCalculoIcms.Disabled = value;
            this.txtProdutoIcmsValor.Disabled = value;
            this.txtProdutoCstPis.Disabled = value;
            this.txtProdutoPisPercentual.Disabled = value;
            this.txtProdutoBaseCalculoPis.Disabled = value;
            this.txtProdutoPisValor.Disabled = value;
            this.txtProdutoCstCofins.Disabled = value;
            this.txtProdutoCofinsPercentual.Disabled = value;
            this.txtProdutoBaseCalculoCofins.Disabled = value;
            this.txtProdutoCofinsValor.Disabled = value;
        }

        /// <summary>
        /// Bloqueia a tela de edição
        /// </summary>
        /// <param name="value">Valor</param>
        public void BlockEdit(Boolean value)
        {
            // Locks or unlocks the main note form, not the item window. Passing false also enables
            // the header fields and btnIniciarNota again.
            this.btnConfirmar.Disabled = value;
            //Dados para emissão
            this.txtPessoa.Disabled = value;
            this.txtModelo.Disabled = value;
            this.txtSerie.Disabled = value;
            this.txtNumero.Disabled = value;
            this.txtUnidadeConsumidora.Disabled = value;
            this.txtObservacoes.Disabled = value;
            this.txtCfop.Disabled = value;
            this.txtDataEmissao.Disabled = value;
            this.txtDataLancamento.Disabled = value;
            this.txtContaContabil.Disabled = value;
            this.txtTipoLigacaoEnergia.Disabled = value;
            this.txtGrupoTensao.Disabled = value;
            this.txtCodigoConsumo.Disabled = value;

            //Dados Principais
            this.btnIniciarNota.Disabled = value;

            //Dados produtos
            this.btnIncluirProduto.Disabled = value;
            this.btnEditarProduto.Disabled = value;
            this.btnExcluirProduto.Disabled = value;
        }

        /// <summary>
        /// Método que permite incluir um item
        /// </summary>
        /// <param name="sender">objeto</param>
        /// <param name="e">Evento</param>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            // Clears the form and the item key before showing the window, so the next confirm
            // saves a new item. The unlock undoes any read-only state that a detail view left
            // behind.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            WindowProdutosBlock(false);
            this.hiddenProdutoPrimaryKey.StatelessValue = "";
            this.windowProduto.Show();
        }

        /// <summary>
        /// Evento do click do Carregar Tributos
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        private void btnProdutoCarregarTributos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Runs the same load as a completed product search, for when the user wants the
                // product's tax data fetched again.
                CarregarTributos();
            }
            catch (Exception exp)
            {
                // Only the exception message is shown here. The detail and edit handlers pass the
                // whole exception to ShowMessageBox instead.
                ControlUtils.ShowMessageBox(exp.Message);
            }
        }

        /// <summary>
        /// Carrega os tributos do Produto
        /// </summary>
        /// <param name="entity"></param>
        private void CarregarTributos(IEntity entity = null)
        {
            try
            {
                // GetEntity loads only the listed columns of the selected product and its related
                // CFOP, unit and tax codes. Reading any other member of produto would give values
                // that were never loaded.
                EnergiaProdutoVO produtoVO = new EnergiaProdutoVO();
                EnergiaProdutoVO produto = txtProdutoEnergia.GetEntity<EnergiaProdutoVO>(ExpressionList.New(
                    () => produtoVO.Cfop.Id, () => produtoVO.Cfop.Descricao,
                    () => produtoVO.ProdutoUnidade.Id, () => produtoVO.ProdutoUnidade.Descricao, () => produtoVO.ProdutoUnidade.Sigla,
                    () => produtoVO.ValorUnitario,
                    () => produtoVO.CstIcms.Id, () => produtoVO.CstIcms.Descricao, () => produtoVO.AliquotaIcms,
                    () => produtoVO.CstPis.Id, () => produtoVO.CstPis.Descricao, () => produtoVO.AliquotaPis,
                    () => produtoVO.CstCofins.Id, () => produtoVO.CstCofins.Descricao, () => produtoVO.AliquotaCofins
                    ));

                // If no product is selected, produto is null and this first dereference throws.
                // The catch turns the error into a message box.
                txtProdutoCfop.SearchEntity<EfdCfopVO>(produto.Cfop);
                txtProdutoUnidade.SearchEntity<ProdutoUnidadeVO>(produto.ProdutoUnidade);
                txtProdutoPreco.SetTextValue(produto.ValorUnitario.ToDoublePTBR());

                txtProdutoCstIcms.SearchEntity<EfdCstIcmsVO>(produto.CstIcms);
                txtProdutoIcmsPercentual.SetTextValue(produto.AliquotaIcms);

                txtProdutoCstPis.SearchEntity<EfdCstPisVO>(produto.CstPis);
                txtProdutoPisPercentual.SetTextValue(produto.AliquotaPis);

                txtProdutoCstCofins.SearchEntity<EfdCstCofinsVO>(produto.CstCofins);
                txtProdutoCofinsPercentual.SetTextValue(produto.AliquotaCofins);
            }
            catch (Exception exp)
            {
                ControlUtils.ShowMessageBox(exp.Message);
            }
        }

        /// <summary>
        /// Valida se todos os campos essenciais para uma nota foram preenchidos
        /// </summary>
        /// <returns></returns>
        public Boolean ValidarNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out TipoLigacaoEnergiaVO tipoLigacaoEnergia, out GrupoTensaoEnergiaVO grupoTensaoEnergia, out CodigoConsumoEnergiaVO codigoConsumoEnergia,
            out EfdCfopVO cfop, out String serie, out String numero)
        {
            // Runs the header checks first, in the same order, and then adds the three
            // energy-specific lookups that are required only at confirmation.
            this.ValidarInicioNota(out pessoa, out modelo, out cfop, out serie, out numero);

            // Each missing lookup switches to the first tab, focuses the field and throws with a
            // message naming it. The first missing field stops the validation.
            tipoLigacaoEnergia = this.txtTipoLigacaoEnergia.GetEntity<TipoLigacaoEnergiaVO>();
            if (tipoLigacaoEnergia == null)
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtTipoLigacaoEnergia.Focus();
                throw new Exception("Selecione um Tipo de Ligação para a nota.");
            }

            grupoTensaoEnergia = this.txtGrupoTensao.GetEntity<GrupoTensaoEnergiaVO>();
            if (grupoTensaoEnergia == null)
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtGrupoTensao.Focus();
                throw new Exception("Selecione um Grupo Tensão para a nota.");
            }

            codigoConsumoEnergia = this.txtCodigoConsumo.GetEntity<CodigoConsumoEnergiaVO>();
            if (codigoConsumoEnergia == null)
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtCodigoConsumo.Focus();
                throw new Exception("Selecione um Codigo Consumo para a nota.");
            }

            // This method never returns false. Every failure is reported by throwing, so callers
            // depend on the exception rather than on the result.
            return true;
        }

        /// <summary>
        /// Valida se todos os campos essenciais para uma nota foram preenchidos
        /// </summary>
        /// <returns></returns>
        public Boolean ValidarInicioNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out String serie, out String numero)
        {
            // Checks run in this order: person, model, CFOP, series, number, consumer unit, issue
            // date and posting date. Only the first five values are returned through the out
            // parameters.
            pessoa = this.txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtPessoa.Focus();
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtModelo.Focus();
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = this.txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtCfop.Focus();
                throw new Exception("Selecione um CFOP para a nota.");
            }

            // Series and number are checked only for emptiness, as raw text. The number is
            // converted later, in btnIniciarNota_Click.
            serie = this.txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtSerie.Focus();
                throw new Exception("Insira a série da nota.");
            }

            numero = this.txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtNumero.Focus();
                throw new Exception("Insira o número da nota.");
            }

            // The consumer unit is required here but is not returned. Callers read
            // txtUnidadeConsumidora.Text directly.
            if (StringUtils.IsEmpty(txtUnidadeConsumidora.Text))
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtUnidadeConsumidora.Focus();
                throw new Exception("Insira a Unidade Consumidora da nota.");
            }

            // The two dates are checked as non-empty text only. Parsing happens later through
            // GetDateTime.
            if (StringUtils.IsEmpty(txtDataEmissao.Text))
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtDataEmissao.Focus();
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(txtDataLancamento.Text))
            {
                this.tabPanel.ActiveTabIndex = 0;
                this.txtDataLancamento.Focus();
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;
        }

        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The header is validated before anything reaches the business layer. A missing
                // field throws into the catch below, and no note is created.
                if (ValidarInicioNota(out var pessoa, out var modelo, out var cfop, out var serie, out var numero))
                {
                    this.NotaFiscalEnergia = NotaFiscalEnergiaBusiness.IniciarNotaEnergia(new NotaFiscalEnergiaArgs
                    {
                        Empresa = PageUtils.GetEmpresaLogada(this.Page),
                        Usuario = PageUtils.GetUsuarioLogado(this.Page),
                        Cfop = cfop,
                        UnidadeConsumidora = this.txtUnidadeConsumidora.Text,
                        CodigoConsumoEnergia = this.txtCodigoConsumo.GetEntity<CodigoConsumoEnergiaVO>(),
                        DataEmissao = this.txtDataEmissao.GetDateTime(),
                        DataLancamento = this.txtDataLancamento.GetDateTime(),
                        GrupoTensaoEnergia = this.txtGrupoTensao.GetEntity<GrupoTensaoEnergiaVO>(),
                        Modelo = modelo,
                        Numero = numero.ToDouble(),
                        Pessoa = pessoa,
                        Serie = serie,
                        TipoLigacaoEnergia = this.txtTipoLigacaoEnergia.GetEntity<TipoLigacaoEnergiaVO>(),
                        Observacoes = this.txtObservacoes.Text,
                        ContaContabil = this.txtContaContabil.GetEntity<ContaContabilVO>()
                    });

                    // Stores the new note's key and its identifying values, so later requests can
                    // rebuild the note without loading it again.
                    this.hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalEnergia.PrimaryKey;
                    this.hiddenEmpresa.StatelessValue = NotaFiscalEnergia.Empresa.Id;
                    this.hiddenPessoa.StatelessValue = NotaFiscalEnergia.Pessoa.Id;
                    this.hiddenModelo.StatelessValue = NotaFiscalEnergia.Modelo.Id;
                    this.hiddenSerie.StatelessValue = NotaFiscalEnergia.Serie;
                    this.hiddenNumero.StatelessValue = NotaFiscalEnergia.Numero;

                    // Locks the identifying fields, enables the products panel and switches to the
                    // products tab. Items can only be added after this step.
                    this.DisablePrimaryControls();
                    this.EnablePanels(true);
                    this.tabPanel.ActiveTabIndex = 1;
                }
            }
            catch (Exception exp)
            {
                ControlUtils.ShowMessageBox(exp.Message);
            }
        }

        /// <summary>
        /// Desativa os campos primarios
        /// </summary>
        private void DisablePrimaryControls()
        {
            // Person, model, series and number identify the note, so they are frozen once the note
            // exists. The confirm button is enabled at the same moment.
            this.btnIniciarNota.Disabled = true;
            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;
            this.btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Método que permite editar um item
        /// </summary>
        /// <param name="sender">objeto</param>
        /// <param name="e">Evento</param>
        public void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The form is unlocked before it is filled, the reverse of detail mode.
                // FillWindowProduto also shows the window.
                this.WindowProdutosBlock(false);
                this.FillWindowProduto();
            }
            catch (Exception exp)
            {
                ControlUtils.ShowMessageBox(exp);
            }
        }

        private void FillWindowProduto()
        {
            // The item to open is taken from the grid's row selection. A negative index means no
            // row is selected.
            RowSelectionModel sm = this.gridProduto.RowSelecionModel;

            // Without a selection, the window is hidden so it does not show stale data, and the
            // throw stops the caller before it continues.
            if (sm.SelectedIndex < 0)
            {
                this.windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }
            // The window is cleared before loading because some fields are filled conditionally. A
            // null account, for example, must leave the account field empty and not keep the
            // previous item's value.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

            NotaFiscalEnergiaProdutoItemVO notaFiscalItem = new NotaFiscalEnergiaProdutoItemVO();
            // Loads only the listed columns of the item whose keys match the selected record id.
            // Each field filled below reads one of these columns.
            notaFiscalItem = EntityUtils.GetEntityByCriteria(notaFiscalItem, ExpressionList.New(
                () => notaFiscalItem.EnergiaProduto.Id, () => notaFiscalItem.EnergiaProduto.Descricao, () => notaFiscalItem.Cfop.Id,
                () => notaFiscalItem.Cfop.Descricao, () => notaFiscalItem.NaturezaBaseCalculo, () => notaFiscalItem.Quantidade,
                () => notaFiscalItem.ProdutoUnidade.Id, () => notaFiscalItem.ProdutoUnidade.Descricao, () => notaFiscalItem.ProdutoUnidade.Sigla,
                () => notaFiscalItem.ContaContabil.Id, () => notaFiscalItem.ContaContabil.CodigoConta, () => notaFiscalItem.ContaContabil.NomeConta,
                () => notaFiscalItem.ValorUnitarioBruto, () => notaFiscalItem.ValorTotalLiquido, () => notaFiscalItem.DescontoValor,
                () => notaFiscalItem.DescontoPercentual, () => notaFiscalItem.CstIcms.Id, () => notaFiscalItem.CstIcms.Descricao,
                () => notaFiscalItem.IcmsPercentual, () => notaFiscalItem.BaseCalculoIcms, () => notaFiscalItem.IcmsValor,
                () => notaFiscalItem.CstPis.Id, () => notaFiscalItem.CstPis.Descricao, () => notaFiscalItem.BaseCalculoPis,
                () => notaFiscalItem.PisPercentual, () => notaFiscalItem.PisValor, () => notaFiscalItem.CstCofins.Id,
                () => notaFiscalItem.CstCofins.Descricao, () => notaFiscalItem.BaseCalculoCofins, () => notaFiscalItem.CofinsPercentual, () => notaFiscalItem.CofinsValor)
                , DetachedCriteria.NewFromKeys(notaFiscalItem, sm.SelectedRecordID));

            // Setting the item key makes the next confirm update this item instead of inserting a
            // new one.
            this.hiddenProdutoPrimaryKey.StatelessValue = notaFiscalItem.PrimaryKey;
            this.txtProdutoEnergia.SearchEntity<EnergiaProdutoVO>(notaFiscalItem.EnergiaProduto);
            this.txtProdutoCfop.SearchEntity<EfdCfopVO>(notaFiscalItem.Cfop);
            this.txtProdutoNaturezaBaseCalculo.SetTextValue(notaFiscalItem.NaturezaBaseCalculo);
            this.txtProdutoQuantidade.SetTextValue(notaFiscalItem.Quantidade);
            this.txtProdutoUnidade.SearchEntity<ProdutoUnidadeVO>(notaFiscalItem.ProdutoUnidade);

            // Verifica se há alguma entidade na ContaContabil (coluna nullable)
            if (notaFiscalItem.ContaContabil != null)
            {
                // Only a non-null account is searched into the field. Otherwise the field stays
                // empty from the clear above.
                this.txtContaContabilItem.SearchEntity<ContaContabilVO>(notaFiscalItem.ContaContabil);
            }

            this.txtProdutoPreco.SetTextValue(notaFiscalItem.ValorUnitarioBruto);
            this.txtProdutoPrecoLiquido.SetTextValue(notaFiscalItem.ValorTotalLiquido);
            this.txtProdutoDescontoValor.SetTextValue(notaFiscalItem.DescontoValor);
            this.txtProdutoDescontoPercentual.SetTextValue(notaFiscalItem.DescontoPercentual);

            this.txtProdutoCstIcms.SearchEntity<EfdCstIcmsVO>(notaFiscalItem.CstIcms);
            this.txtProdutoIcmsPercentual.SetTextValue(notaFiscalItem.IcmsPercentual);
            this.txtProdutoBaseCalculoIcms.SetTextValue(notaFiscalItem.BaseCalculoIcms);
            this.txtProdutoIcmsValor.SetTextValue(notaFiscalItem.IcmsValor);

            this.txtProdutoCstPis.SearchEntity<EfdCstPisVO>(notaFiscalItem.CstPis);
            this.txtProdutoBaseCalculoPis.SetTextValue(notaFiscalItem.BaseCalculoPis);
            this.txtProdutoPisPercentual.SetTextValue(notaFiscalItem.PisPercentual);
            this.txtProdutoPisValor.SetTextValue(notaFiscalItem.PisValor);

            this.txtProdutoCstCofins.SearchEntity<EfdCstCofinsVO>(notaFiscalItem.CstCofins);
            this.txtProdutoBaseCalculoCofins.SetTextValue(notaFiscalItem.BaseCalculoCofins);
            this.txtProdutoCofinsPercentual.SetTextValue(notaFiscalItem.CofinsPercentual);
            this.txtProdutoCofinsValor.SetTextValue(notaFiscalItem.CofinsValor);

            // The window opens only after every field has been filled.
            this.windowProduto.Show();
        }

        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Converts the client confirmation result posted with the click. A value that is
                // neither true nor false throws FormatException, which the outer catch reports.
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (confirmaExclusao == false)
                    return;

                // The delete and the total recalculation share one entity manager and one
                // transaction, so both are applied together or neither is.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Obtém a entidade selecionada do grid
                        var entity = this.gridProduto.GetSelectedEntity<NotaFiscalEnergiaProdutoItemVO>();
                        // The entity to delete is the one currently selected in the grid, so the
                        // delete depends on the row selection at the time of the click.
                        em.Delete(entity);

                        // Points the note object at the current key before the totals are
                        // recalculated for it.
                        this.NotaFiscalEnergia.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));

                        // Atualiza totais da nota
                        CalcularTotais(em, this.NotaFiscalEnergia);

                        // After the commit, the recalculated totals are on the note object and in
                        // the summary fields. This handler does not save the header, so those
                        // figures reach the database when btnConfirmar_Click copies them back from
                        // the fields.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure inside the transaction rolls it back and is rethrown, so the
                        // outer catch can report it.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Atualiza grid
                this.gridProduto.Reload();

                // Mensagem
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception exp)
            {
                // Errors from the delete path are shown with ShowApplicationError. The other
                // handlers use ShowMessageBox.
                ControlUtils.ShowApplicationError(exp.Message);
            }
        }

        /// <summary>
        /// Evento de confirmação do dialog
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento </param>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Validation happens before any database work: product, CFOP, quantity, unit,
                // price, net value and then the three tax codes. The first failure throws and
                // nothing is saved.
                EnergiaProdutoVO energiaProduto = this.txtProdutoEnergia.GetEntity<EnergiaProdutoVO>();

                if (energiaProduto == null)
                {
                    this.txtProdutoEnergia.Focus();
                    throw new Exception("Selecione um Produto");
                }

                // --- CFOP
                EfdCfopVO cfop = this.txtProdutoCfop.GetEntity<EfdCfopVO>();

                if (cfop == null)
                {
                    this.txtProdutoCfop.Focus();
                    throw new Exception("Selecione um CFOP.");
                }

                // Only an exact zero is rejected here. The price and net value checks below reject
                // anything less than or equal to zero.
                Decimal quantidade = this.txtProdutoQuantidade.Text.ToDecimalPTBR();
                if (quantidade == 0)
                {
                    this.txtProdutoQuantidade.Focus();
                    throw new Exception("O consumo deve ser maior que zero.");
                }

                ProdutoUnidadeVO unidade = this.txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>();
                if (unidade == null)
                {
                    this.txtProdutoUnidade.Focus();
                    throw new Exception("Selecione a Unidade do Produto.");
                }

                // The price is parsed from the field text with ToDecimalPTBR. The net value below
                // uses GetDecimalValue.
                decimal preco = this.txtProdutoPreco.Text.ToDecimalPTBR();
                if (preco <= 0)
                {
                    this.txtProdutoPreco.Focus();
                    throw new Exception("O preço do produto deve ser maior que zero.");
                }

                // The net total comes from the form, as the user typed it or as the browser
                // recalculated it. It is not derived from price and quantity on the server.
                decimal precoLiquido = this.txtProdutoPrecoLiquido.GetDecimalValue();
                if (precoLiquido <= 0)
                {
                    this.txtProdutoPrecoLiquido.Focus();
                    throw new Exception("O valor total liquido deve ser maior que zero.");
                }

                // --- CST ICMS
                EfdCstIcmsVO cstIcms = this.txtProdutoCstIcms.GetEntity<EfdCstIcmsVO>();

                // The three tax code checks throw without focusing the field, unlike the checks
                // above.
                if (cstIcms == null)
                    throw new Exception("Selecione um CST ICMS.");

                // --- CST PIS
                EfdCstPisVO cstPis = this.txtProdutoCstPis.GetEntity<EfdCstPisVO>();

                if (cstPis == null)
                    throw new Exception("Selecione um CST PIS.");


                // --- CST COFINS
                EfdCstCofinsVO cstCofins = this.txtProdutoCstCofins.GetEntity<EfdCstCofinsVO>();

                if (cstCofins == null)
                    throw new Exception("Selecione um CST COFINS.");

                // The item save, the total recalculation and the header total update share this
                // entity manager and its transaction.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The note is rebuilt from the hidden key and marked as loaded, so it acts
                        // as the existing record and the save below updates it.
                        this.NotaFiscalEnergia = new NotaFiscalEnergiaVO();
                        NotaFiscalEnergiaProdutoItemVO nfsItem = new NotaFiscalEnergiaProdutoItemVO();
                        this.NotaFiscalEnergia.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));
                        this.NotaFiscalEnergia.MakeLoaded();

                        nfsItem.NotaFiscalEnergia = this.NotaFiscalEnergia;
                        nfsItem.EnergiaProduto = energiaProduto;
                        nfsItem.Cfop = cfop;
                        // The item description is copied from the product at save time, so later
                        // changes to the product's description do not change saved items.
                        nfsItem.Descricao = energiaProduto.Descricao;
                        nfsItem.Quantidade = quantidade;
                        nfsItem.ProdutoUnidade = unidade;


                        var empresa = PageUtils.GetEmpresaLogada(this.Page);
                        ContaContabilVO contaContabil = new ContaContabilVO();
                        // Loads only the Id of the chosen account, inside the same entity manager.
                        // A null result means the field was left empty.
                        contaContabil = txtContaContabilItem.GetEntity<ContaContabilVO>(em, ExpressionList.NewArray(() => contaContabil.Id));
                        if (contaContabil == null)
                        {
                            // Fallback account: when none is chosen, the account is looked up from
                            // the company and the item CFOP within the same transaction.
                            nfsItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, empresa, nfsItem.Cfop);
                        }
                        else
                        {
                            nfsItem.ContaContabil = contaContabil;
                        }

                        nfsItem.NaturezaBaseCalculo = this.txtProdutoNaturezaBaseCalculo.Text;

                        nfsItem.ValorUnitarioBruto = preco;
                        // The gross total is worked out on the server. A price of 0.80 and a
                        // consumption of 150 give 120.00, whatever net value the form holds.
                        nfsItem.ValorTotalBruto = preco * quantidade;
                        nfsItem.ValorTotalLiquido = this.txtProdutoPrecoLiquido.GetDecimalValue();
                        // Discounts and all tax bases, rates and values are taken from the form as
                        // entered or as recalculated in the browser. None of them is recomputed on
                        // the server.
                        nfsItem.DescontoPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue();
                        nfsItem.DescontoValor = this.txtProdutoDescontoValor.GetDecimalValue();

                        nfsItem.CstIcms = cstIcms;
                        nfsItem.IcmsPercentual = this.txtProdutoIcmsPercentual.GetDecimalValue();
                        nfsItem.BaseCalculoIcms = this.txtProdutoBaseCalculoIcms.GetDecimalValue();
                        nfsItem.IcmsValor = this.txtProdutoIcmsValor.GetDecimalValue();

                        nfsItem.CstPis = cstPis;
                        nfsItem.BaseCalculoPis = this.txtProdutoBaseCalculoPis.GetDecimalValue();
                        nfsItem.PisPercentual = this.txtProdutoPisPercentual.GetDecimalValue();
                        nfsItem.PisValor = this.txtProdutoPisValor.GetDecimalValue();

                        nfsItem.CstCofins = cstCofins;
                        nfsItem.BaseCalculoCofins = this.txtProdutoBaseCalculoCofins.GetDecimalValue();
                        nfsItem.CofinsPercentual = this.txtProdutoCofinsPercentual.GetDecimalValue();
                        nfsItem.CofinsValor = this.txtProdutoCofinsValor.GetDecimalValue();

                        // Marks the item as persisted before the key check, for both new and
                        // edited items.
                        nfsItem.Persisted = true;

                        // This is what separates editing from inserting: with a key set and
                        // MakeLoaded called, the item carries the identity of the existing row.
                        // btnIncluirProduto_Click clears this key, so a new item has none.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            nfsItem.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue));
                            nfsItem.MakeLoaded();
                        }

                        // The item is saved before the totals are recalculated, so the total
                        // queries run on the same entity manager and include this item.
                        em.Save(nfsItem);

                        // Recalcula os totais
                        CalcularTotais(em, NotaFiscalEnergia);

                        // Only the twelve listed total columns of the note are written. The other
                        // header columns are left untouched by this save.
                        em.Save(this.NotaFiscalEnergia,
                            () => NotaFiscalEnergia.TotalProdutosValor,
                            () => NotaFiscalEnergia.DescontoValor,
                            () => NotaFiscalEnergia.TotalNotaValor,
                            () => NotaFiscalEnergia.BaseCalculoIcmsValor,
                            () => NotaFiscalEnergia.IcmsPercentual,
                            () => NotaFiscalEnergia.IcmsValor,
                            () => NotaFiscalEnergia.BaseCalculoPisValor,
                            () => NotaFiscalEnergia.PisPercentual,
                            () => NotaFiscalEnergia.PisValor,
                            () => NotaFiscalEnergia.BaseCalculoCofinsValor,
                            () => NotaFiscalEnergia.CofinsPercentual,
                            () => NotaFiscalEnergia.CofinsValor);

                        // After the commit, the grid reloads, the item key is cleared and the
                        // window closes. The window fields are cleared the next time it is opened.
                        em.CommitTransaction();
                        this.gridProduto.Reload();
                        this.hiddenProdutoPrimaryKey.StatelessValue = null;
                        this.windowProduto.Hide();
                    }
                    catch
                    {
                        // Rolls back the item save and the total update together, then rethrows so
                        // the user sees the message.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception exp)
            {
                ControlUtils.ShowMessageBox(exp.Message);
            }
        }

        /// <summary>
        /// Evento cancelar do Dialog
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento </param>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            // Hides the window and clears its fields without saving anything. The item key is left
            // alone because each include or edit sets it again before confirm.
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Carrega a nota fiscal
        /// </summary>
        /// <param name="primaryKey"></param>
        private void LoadNotaFiscal(String primaryKey)
        {
            // Loads only the listed header columns, including the related ids and descriptions
            // that the lookups need. Members not listed here are not available on the loaded note.
            NotaFiscalEnergiaVO notaFiscalEnergiaVO = new NotaFiscalEnergiaVO();
            this.NotaFiscalEnergia = EntityUtils.GetEntityByCriteria(notaFiscalEnergiaVO, ExpressionList.New(
                    () => notaFiscalEnergiaVO.Empresa.Id,
                    () => notaFiscalEnergiaVO.Modelo.Id, () => notaFiscalEnergiaVO.Modelo.Descricao,
                    () => notaFiscalEnergiaVO.Serie, () => notaFiscalEnergiaVO.Numero,
                    () => notaFiscalEnergiaVO.Pessoa.Id, () => notaFiscalEnergiaVO.Pessoa.NomeRazao,
                    () => notaFiscalEnergiaVO.TipoLigacaoEnergia.Id, () => notaFiscalEnergiaVO.TipoLigacaoEnergia.Descricao,
                    () => notaFiscalEnergiaVO.GrupoTensaoEnergia.Id, () => notaFiscalEnergiaVO.GrupoTensaoEnergia.Descricao,
                    () => notaFiscalEnergiaVO.CodigoConsumoEnergia.Id, () => notaFiscalEnergiaVO.CodigoConsumoEnergia.Descricao,
                    () => notaFiscalEnergiaVO.UnidadeConsumidora, () => notaFiscalEnergiaVO.Observacoes,
                    () => notaFiscalEnergiaVO.Cfop.Id, () => notaFiscalEnergiaVO.Cfop.Descricao,
                    () => notaFiscalEnergiaVO.ContaContabil.Id, () => notaFiscalEnergiaVO.ContaContabil.CodigoConta, () => notaFiscalEnergiaVO.ContaContabil.NomeConta,
                    () => notaFiscalEnergiaVO.DataEmissao, () => notaFiscalEnergiaVO.DataLancamento,
                    () => notaFiscalEnergiaVO.TotalProdutosValor, () => notaFiscalEnergiaVO.DescontoValor,
                    () => notaFiscalEnergiaVO.OutrasDespesasValor, () => notaFiscalEnergiaVO.BaseCalculoIcmsValor,
                    () => notaFiscalEnergiaVO.IcmsPercentual, () => notaFiscalEnergiaVO.IcmsValor,
                    () => notaFiscalEnergiaVO.BaseCalculoPisValor, () => notaFiscalEnergiaVO.PisPercentual,
                    () => notaFiscalEnergiaVO.PisValor, () => notaFiscalEnergiaVO.BaseCalculoCofinsValor,
                    () => notaFiscalEnergiaVO.CofinsPercentual, () => notaFiscalEnergiaVO.CofinsValor,
                    () => notaFiscalEnergiaVO.TotalNotaValor
                ), DetachedCriteria.NewFromKeys(notaFiscalEnergiaVO, primaryKey));

            // The key is written again from the loaded note, along with the identifying values,
            // the same way as after starting a note.
            this.hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalEnergia.PrimaryKey;
            this.hiddenEmpresa.StatelessValue = NotaFiscalEnergia.Empresa.Id;
            this.hiddenPessoa.StatelessValue = NotaFiscalEnergia.Pessoa.Id;
            this.hiddenModelo.StatelessValue = NotaFiscalEnergia.Modelo.Id;
            this.hiddenSerie.StatelessValue = NotaFiscalEnergia.Serie;
            this.hiddenNumero.StatelessValue = NotaFiscalEnergia.Numero;

            // Each lookup receives the loaded related entity so it can show both the id and the
            // description.
            this.txtNumero.SetTextValue(NotaFiscalEnergia.Numero);
            this.txtPessoa.SearchEntity<PessoaVO>(NotaFiscalEnergia.Pessoa);
            this.txtModelo.SearchEntity<NotaFiscalModeloVO>(NotaFiscalEnergia.Modelo);
            this.txtSerie.SetTextValue(NotaFiscalEnergia.Serie);
            this.txtTipoLigacaoEnergia.SearchEntity<TipoLigacaoEnergiaVO>(NotaFiscalEnergia.TipoLigacaoEnergia);
            this.txtGrupoTensao.SearchEntity<GrupoTensaoEnergiaVO>(NotaFiscalEnergia.GrupoTensaoEnergia);
            this.txtCodigoConsumo.SearchEntity<CodigoConsumoEnergiaVO>(NotaFiscalEnergia.CodigoConsumoEnergia);
            this.txtUnidadeConsumidora.SetTextValue(NotaFiscalEnergia.UnidadeConsumidora);
            this.txtObservacoes.SetTextValue(NotaFiscalEnergia.Observacoes);
            this.txtCfop.SearchEntity<EfdCfopVO>(NotaFiscalEnergia.Cfop);
            this.txtContaContabil.SearchEntity<ContaContabilVO>(NotaFiscalEnergia.ContaContabil);
            this.txtDataEmissao.SetValue(NotaFiscalEnergia.DataEmissao);
            this.txtDataLancamento.SetValue(NotaFiscalEnergia.DataLancamento);

            // An existing note keeps its identifying fields locked and enables the confirm button,
            // just as a note that has only just been started.
            this.DisablePrimaryControls();

            // The summary fields show the stored totals, including OutrasDespesasValor, which
            // CalcularTotais never recomputes.
            this.txtValorProdutos.SetTextValue(NotaFiscalEnergia.TotalProdutosValor);
            this.txtValorDesconto.SetTextValue(NotaFiscalEnergia.DescontoValor);
            this.txtValorOutrasDespesas.SetTextValue(NotaFiscalEnergia.OutrasDespesasValor);

            this.txtBaseIcms.SetTextValue(NotaFiscalEnergia.BaseCalculoIcmsValor);
            this.txtPercentualIcms.SetTextValue(NotaFiscalEnergia.IcmsPercentual);
            this.txtValorIcms.SetTextValue(NotaFiscalEnergia.IcmsValor);

            this.txtBasePis.SetTextValue(NotaFiscalEnergia.BaseCalculoPisValor);
            this.txtPercentualPis.SetTextValue(NotaFiscalEnergia.PisPercentual);
            this.txtValorPis.SetTextValue(NotaFiscalEnergia.PisValor);

            this.txtBaseCofins.SetTextValue(NotaFiscalEnergia.BaseCalculoCofinsValor);
            this.txtPercentualCofins.SetTextValue(NotaFiscalEnergia.CofinsPercentual);
            this.txtValorCofins.SetTextValue(NotaFiscalEnergia.CofinsValor);

            this.txtTotal.SetTextValue(NotaFiscalEnergia.TotalNotaValor);

            // The grid has AutoLoad off, so this reload is what shows the note's items on the
            // first load.
            this.gridProduto.Reload();
        }

        /// <summary>
        /// Seta se os paineis do corpo da nota vao ser ativos
        /// </summary>
        /// <param name="value">Bool</param>
        public void EnablePanels(Boolean value)
        {
            // Only the products panel follows this flag. It is disabled until a note exists.
            this.pnlProdutos.Disabled = value ? false : true;

        }

        /// <summary>
        /// Evento de confirmar a nota
        /// </summary>
        /// <param name="sender">Objeto</param>
        /// <param name="e">Evento</param>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Confirmation needs a note that has been started or loaded. Without a key there
                // is nothing to update.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Nota não Inicializada.");
                }

                //Valida nota e recupera as entidades da nota
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                TipoLigacaoEnergiaVO tipoLigacaoEnergia;
                GrupoTensaoEnergiaVO grupoTensaoEnergia;
                CodigoConsumoEnergiaVO codigoConsumoEnergia;
                EfdCfopVO cfop;
                String serie;
                String numero;
                // Validates every required header field again. A field changed after the note was
                // started must still be filled when the note is confirmed.
                this.ValidarNota(out pessoa, out modelo, out tipoLigacaoEnergia, out grupoTensaoEnergia,
                    out codigoConsumoEnergia, out cfop, out serie, out numero);

                //Recupera o objeto
                this.NotaFiscalEnergia = new NotaFiscalEnergiaVO();
                // The note is rebuilt from the key and marked as loaded, so the save below updates
                // the existing record.
                this.NotaFiscalEnergia.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                this.NotaFiscalEnergia.MakeLoaded();

                // Totals are taken from the summary fields, which CalcularTotais keeps current
                // after each item change or LoadNotaFiscal fills from the stored note.
                AtribuirTotais(NotaFiscalEnergia);

                // A note without items cannot be concluded. The products tab is opened so the user
                // can see the empty list.
                if (NotaFiscalEnergiaBusiness.GetProdutosCount(NotaFiscalEnergia) == 0)
                {
                    this.tabPanel.ActiveTabIndex = 1;
                    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                }

                //Atualiza os dados da nota vindo do campos, que precisam ser atualizados
                this.NotaFiscalEnergia.Pessoa = pessoa;
                // Editable header values from the form are copied onto the note. Series and number
                // stay as they were when the note was started.
                this.NotaFiscalEnergia.Modelo = modelo;
                this.NotaFiscalEnergia.UnidadeConsumidora = this.txtUnidadeConsumidora.Text;
                this.NotaFiscalEnergia.TipoLigacaoEnergia = tipoLigacaoEnergia;
                this.NotaFiscalEnergia.GrupoTensaoEnergia = grupoTensaoEnergia;
                this.NotaFiscalEnergia.CodigoConsumoEnergia = codigoConsumoEnergia;
                this.NotaFiscalEnergia.ContaContabil = this.txtContaContabil.GetEntity<ContaContabilVO>();
                // GetDateTime returns a nullable value, and ToDateTime converts it to the note's
                // date type. Both dates were already checked as non-empty.
                this.NotaFiscalEnergia.DataEmissao = this.txtDataEmissao.GetDateTime().ToDateTime();
                this.NotaFiscalEnergia.DataLancamento = this.txtDataLancamento.GetDateTime().ToDateTime();
                this.NotaFiscalEnergia.Cfop = cfop;
                this.NotaFiscalEnergia.Observacoes = this.txtObservacoes.Text;
                // Moving the state to Gerada is what marks the note as concluded.
                this.NotaFiscalEnergia.Estado = NotaFiscalEnergiaEstado.Gerada;

                // Saves only the listed columns in a single operation. OutrasDespesasValor is
                // included here, unlike the item save, so the value from the summary field is
                // stored.
                EntityUtils.SaveSingleOperation(this.NotaFiscalEnergia,
                    () => this.NotaFiscalEnergia.Pessoa,
                    () => this.NotaFiscalEnergia.Modelo,
                    () => this.NotaFiscalEnergia.UnidadeConsumidora,
                    () => this.NotaFiscalEnergia.TipoLigacaoEnergia,
                    () => this.NotaFiscalEnergia.GrupoTensaoEnergia,
                    () => this.NotaFiscalEnergia.CodigoConsumoEnergia,
                    () => this.NotaFiscalEnergia.ContaContabil,
                    () => this.NotaFiscalEnergia.DataEmissao,
                    () => this.NotaFiscalEnergia.DataLancamento,
                    () => this.NotaFiscalEnergia.Cfop,
                    () => this.NotaFiscalEnergia.Observacoes,
                    () => this.NotaFiscalEnergia.Estado,
                    () => this.NotaFiscalEnergia.TotalProdutosValor,
                    () => this.NotaFiscalEnergia.DescontoValor,
                    () => this.NotaFiscalEnergia.OutrasDespesasValor,
                    () => this.NotaFiscalEnergia.BaseCalculoIcmsValor,
                    () => this.NotaFiscalEnergia.IcmsPercentual,
                    () => this.NotaFiscalEnergia.IcmsValor,
                    () => this.NotaFiscalEnergia.BaseCalculoPisValor,
                    () => this.NotaFiscalEnergia.PisPercentual,
                    () => this.NotaFiscalEnergia.PisValor,
                    () => this.NotaFiscalEnergia.BaseCalculoCofinsValor,
                    () => this.NotaFiscalEnergia.CofinsPercentual,
                    () => this.NotaFiscalEnergia.CofinsValor,
                    () => this.NotaFiscalEnergia.TotalNotaValor);

                // After a successful save the user gets a message and the client runs the
                // destroy-parent script, closing the container that hosts the page.
                ControlUtils.ShowMessageBox("Nota de Energia concluída com sucesso.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception exp)
            {
                ControlUtils.ShowMessageBox(exp.Message);
            }
        }

        /// <summary>
        /// Calcula os totais dos items
        /// </summary>
        /// <param name="notaFiscalEnergia"></param>
        private void CalcularTotais(IEntityManager em, NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            // Each total comes from a business query on the same entity manager as the pending
            // item save or delete, so the figures include the change that has not been committed
            // yet.
            notaFiscalEnergia.TotalProdutosValor = NotaFiscalEnergiaBusiness.GetTotalProdutos(em, notaFiscalEnergia);
            notaFiscalEnergia.DescontoValor = NotaFiscalEnergiaBusiness.GetTotalDesconto(em, notaFiscalEnergia);
            notaFiscalEnergia.TotalNotaValor = NotaFiscalEnergiaBusiness.GetTotalProdutos(em, notaFiscalEnergia);

            notaFiscalEnergia.BaseCalculoIcmsValor = NotaFiscalEnergiaBusiness.GetTotalBaseIcms(em, notaFiscalEnergia);
            // The note percentages are averages over the items, not values derived from the note's
            // base and value totals.
            notaFiscalEnergia.IcmsPercentual = NotaFiscalEnergiaBusiness.GetMediaIcmsPercentual(em, notaFiscalEnergia);
            notaFiscalEnergia.IcmsValor = NotaFiscalEnergiaBusiness.GetTotalIcms(em, notaFiscalEnergia);

            notaFiscalEnergia.BaseCalculoPisValor = NotaFiscalEnergiaBusiness.GetTotalBasePis(em, notaFiscalEnergia);
            notaFiscalEnergia.PisPercentual = NotaFiscalEnergiaBusiness.GetMediaPisPercentual(em, notaFiscalEnergia);
            notaFiscalEnergia.PisValor = NotaFiscalEnergiaBusiness.GetTotalPis(em, notaFiscalEnergia);

            notaFiscalEnergia.BaseCalculoCofinsValor = NotaFiscalEnergiaBusiness.GetTotalBaseCofins(em, notaFiscalEnergia);
            notaFiscalEnergia.CofinsPercentual = NotaFiscalEnergiaBusiness.GetMediaCofinsPercentual(em, notaFiscalEnergia);
            notaFiscalEnergia.CofinsValor = NotaFiscalEnergiaBusiness.GetTotalCofins(em, notaFiscalEnergia);

            // Writes the recalculated figures to the summary fields, which AtribuirTotais reads
            // back on confirmation. OutrasDespesasValor is neither recalculated nor written here.
            this.txtValorDesconto.SetTextValue(notaFiscalEnergia.DescontoValor);
            this.txtValorProdutos.SetTextValue(notaFiscalEnergia.TotalProdutosValor);

            this.txtBaseIcms.SetTextValue(notaFiscalEnergia.BaseCalculoIcmsValor);
            this.txtPercentualIcms.SetTextValue(notaFiscalEnergia.IcmsPercentual);
            this.txtValorIcms.SetTextValue(notaFiscalEnergia.IcmsValor);

            this.txtBaseCofins.SetTextValue(notaFiscalEnergia.BaseCalculoCofinsValor);
            this.txtPercentualCofins.SetTextValue(notaFiscalEnergia.CofinsPercentual);
            this.txtValorCofins.SetTextValue(notaFiscalEnergia.CofinsValor);
            this.txtBasePis.SetTextValue(notaFiscalEnergia.BaseCalculoPisValor);
            this.txtPercentualPis.SetTextValue(notaFiscalEnergia.PisPercentual);
            this.txtValorPis.SetTextValue(notaFiscalEnergia.PisValor);

            this.txtTotal.SetTextValue(notaFiscalEnergia.TotalNotaValor);
        }

        /// <summary>
        /// Atribui à nota os totais exibidos nos campos
        /// </summary>
        /// <param name="notaFiscalEnergia"></param>
        private void AtribuirTotais(NotaFiscalEnergiaVO notaFiscalEnergia)
        {
            // Copies every summary field onto the note as a decimal, OutrasDespesasValor included.
            // Whatever the fields show at confirmation is what gets saved.
            notaFiscalEnergia.TotalProdutosValor = txtValorProdutos.GetDecimalValue(); ;
            notaFiscalEnergia.DescontoValor = txtValorDesconto.GetDecimalValue(); ;
            notaFiscalEnergia.OutrasDespesasValor = txtValorOutrasDespesas.GetDecimalValue(); ;

            notaFiscalEnergia.BaseCalculoIcmsValor = txtBaseIcms.GetDecimalValue(); ;
            notaFiscalEnergia.IcmsPercentual = txtPercentualIcms.GetDecimalValue(); ;
            notaFiscalEnergia.IcmsValor = txtValorIcms.GetDecimalValue(); ;

            notaFiscalEnergia.BaseCalculoPisValor = txtBasePis.GetDecimalValue(); ;
            notaFiscalEnergia.PisPercentual = txtPercentualPis.GetDecimalValue(); ;
            notaFiscalEnergia.PisValor = txtValorPis.GetDecimalValue(); ;

            notaFiscalEnergia.BaseCalculoCofinsValor = txtBaseCofins.GetDecimalValue(); ;
            notaFiscalEnergia.CofinsPercentual = txtPercentualCofins.GetDecimalValue(); ;
            notaFiscalEnergia.CofinsValor = txtValorCofins.GetDecimalValue(); ;

            notaFiscalEnergia.TotalNotaValor = txtTotal.GetDecimalValue(); ;
        }

        /// <summary>
        /// Inicializa o evento blur dos controles que estao no popup de produto
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            // These handlers are script calls that run in the browser when a field loses focus, so
            // the item calculations run without a server round trip.
            this.txtProdutoDescontoPercentual.Listeners.Blur.Handler = "calculaDesconto();";
            this.txtProdutoDescontoValor.Listeners.Blur.Handler = "calculaDescontoPercentual();";

            // Quantity, price and net total all trigger the same total calculation, whichever of
            // the three the user edits.
            this.txtProdutoQuantidade.Listeners.Blur.Handler = "calcularTotal();";
            this.txtProdutoPreco.Listeners.Blur.Handler = "calcularTotal();";
            this.txtProdutoPrecoLiquido.Listeners.Blur.Handler = "calcularTotal();";

            // Each tax keeps its own calculation, triggered by its base or its rate.
            this.txtProdutoIcmsPercentual.Listeners.Blur.Handler = "calcularValorIcms();";
            this.txtProdutoBaseCalculoIcms.Listeners.Blur.Handler = "calcularValorIcms();";

            this.txtProdutoBaseCalculoPis.Listeners.Blur.Handler = "calcularValorPis();";
            this.txtProdutoPisPercentual.Listeners.Blur.Handler = "calcularValorPis();";

            this.txtProdutoBaseCalculoCofins.Listeners.Blur.Handler = "calcularValorCofins();";
            this.txtProdutoCofinsPercentual.Listeners.Blur.Handler = "calcularValorCofins();";
        }

        private void gridProdutos_PrepareGridFilters()
        {
            // Anchor instance that lets the filter expressions name item columns through the
            // item's note.
            NotaFiscalEnergiaProdutoItemVO NotaFiscalItemProdutoInstance = new NotaFiscalEnergiaProdutoItemVO();

            // With no note key, no filter is added.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
            {
                // The note is rebuilt only from the key string. The filters below read its number,
                // series, model, person and company from that rebuilt object.
                this.NotaFiscalEnergia = new NotaFiscalEnergiaVO();
                this.NotaFiscalEnergia.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));

                // Items are filtered on five values of their note: number, series, model, person
                // and company.
                this.gridProduto.AddPreFilter(() => NotaFiscalItemProdutoInstance.NotaFiscalEnergia.Numero,
                    this.NotaFiscalEnergia.Numero, true);
                this.gridProduto.AddPreFilter(() => NotaFiscalItemProdutoInstance.NotaFiscalEnergia.Serie,
                    this.NotaFiscalEnergia.Serie, true);
                this.gridProduto.AddPreFilter(() => NotaFiscalItemProdutoInstance.NotaFiscalEnergia.Modelo.Id,
                    this.NotaFiscalEnergia.Modelo.Id, true);
                this.gridProduto.AddPreFilter(() => NotaFiscalItemProdutoInstance.NotaFiscalEnergia.Pessoa.Id,
                    this.NotaFiscalEnergia.Pessoa.Id, true);
                this.gridProduto.AddPreFilter(() => NotaFiscalItemProdutoInstance.NotaFiscalEnergia.Empresa.Id,
                    this.NotaFiscalEnergia.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Prepara configurações do grid de produtos
        /// </summary>
        /// <param name="args"></param>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            // Anchor instance for the search configuration, the entity type and the column
            // expressions.
            NotaFiscalEnergiaProdutoItemVO NotaFiscalItemProdutoInstance = new NotaFiscalEnergiaProdutoItemVO();

            #region Configurações do grid
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = NotaFiscalItemProdutoInstance;
            args.GridPanel.EntityType = NotaFiscalItemProdutoInstance.GetType();
            // The grid does not fetch data on its own. It loads only when Reload is called after
            // the note is loaded or an item is saved or deleted.
            args.GridPanel.StorePrimary.AutoLoad = false;

            //Desativa paginação do grid
            args.GridPanel.HasPagination = false;

            // define a ordenação pelo código
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => NotaFiscalItemProdutoInstance.Id);

            // Esconder o footer
            args.GridPanel.FooterToolBar.Visible = false;
            #endregion

            #region Cria coluna e adiciona ao gridsearchconfig

            // The first column shows the item id, the same column the grid is sorted by.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => NotaFiscalItemProdutoInstance.Id,
                new ColumnMetaData() { Sortable = true, Header = "Código", Width = 60, Renderer = new IntegerRenderer() },
                null);

            // Description and unit are read through the item's product, not from the item's own
            // Descricao and ProdutoUnidade.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => NotaFiscalItemProdutoInstance.EnergiaProduto.Descricao,
                new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 200, Renderer = new TextRenderer() },
                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => NotaFiscalItemProdutoInstance.EnergiaProduto.ProdutoUnidade.Descricao,
                new ColumnMetaData() { Sortable = true, Header = "Unidade", Width = 150, Renderer = new TextRenderer() }, null);

            // The consumption column is the only one that does not set Sortable.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => NotaFiscalItemProdutoInstance.Quantidade,
                new ColumnMetaData() { Alignment = Ext.Net.Alignment.Left, Header = "Consumo", Width = 100, Renderer = new DoubleRenderer() }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => NotaFiscalItemProdutoInstance.ValorUnitarioBruto,
                new ColumnMetaData() { Sortable = true, Header = "Valor Unitário", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Left }, null);

            // The total column shows ValorTotalLiquido, the net value entered in the form, not the
            // gross value computed on save.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => NotaFiscalItemProdutoInstance.ValorTotalLiquido,
                new ColumnMetaData() { Sortable = true, Header = "Valor Total", Width = 150, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Left }, null);
            #endregion
        }

        #endregion
    }
}
