/*
 * Drives a web form that creates and edits a service invoice header and its item lines, with
 * per-item tax calculation and invoice totals. Page_Load binds every control to entity columns,
 * wires search fields, grid and button handlers, and rebuilds the TributacaoArgs working set from
 * the item window's fields on each request. A header must first be started with
 * btnIniciarNota_Click, which stores its key parts in hidden fields; item handlers, grid filters
 * and totals all read the key back from hiddenNotaPrimaryKey. Items are saved or deleted in their
 * own transaction, after which CalcularTotais re-aggregates the header from the stored items.
 * btnConfirmar_Click finally validates, recomputes totals and marks the header as generated.
 */
#region Referências
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Propria;
using System;
using System.Data;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
#endregion

namespace PelnoDex.Web.Operacoes.NotaFiscal.Servico
{
    /// <summary>
    /// Code-behind page; every handler below is a server round trip, so instance state other than
    /// the hidden fields is rebuilt on each request.
    /// </summary>
    public class FrmNotaFiscalServicoPropriaOperacao : WPGenerica
    {
        protected Viewport Viewport1;
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarProduto;
        protected PButton btnCancelarProduto;
        protected PButton btnVoltarProduto;
        protected ColumnLayout ColumnLayout3;
        protected PPanel PPanel13;
        /// <summary>
        /// Holds the key of the item open in windowProduto; empty means the confirm button inserts
        /// a new item, a value means it saves that existing item.
        /// </summary>
        protected PHidden hiddenProdutoPrimaryKey;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtProdutoServicoPropria;
        protected PTextBox txtProdutoServicoPropriaDescricao;
        protected PFormButton btnProdutoCarregarTributos;
        protected CompositeField CompositeField6;
        protected PEntitySearchField txtProdutoCfop;
        protected PTextBox txtProdutoCfopDescricao;
        protected PTextBox txtProdutoQuantidade;
        protected PTextBox txtProdutoPreco;
        protected PTextBox txtProdutoDescontoPercentual;
        protected PTextBox txtProdutoDescontoValor;
        protected PTextBox txtProdutoPrecoLiquido;
        protected DisplayField DisplayField4;
        protected DisplayField DisplayField5;
        protected PTextBox txtProdutoOutrasDespesasPercentual;
        protected PTextBox txtProdutoOutrasDespesasValor;
        protected PPanel PPanel14;
        protected CompositeField CompositeField7;
        protected PEntitySearchField txtProdutoIssqn;
        protected PTextBox txtProdutoIssqnDescricao;
        protected PTextBox txtProdutoBaseCalculoIssqn;
        protected PTextBox txtProdutoIssqnPercentual;
        protected PTextBox txtProdutoIssqnValor;
        protected DisplayField DisplayField1;
        protected CompositeField CompositeField9;
        protected PEntitySearchField txtProdutoPis;
        protected PTextBox txtProdutoPisDescricao;
        protected PTextBox txtProdutoBaseCalculoPis;
        protected PTextBox txtProdutoPisPercentual;
        protected PTextBox txtProdutoPisValor;
        protected DisplayField DisplayField2;
        protected CompositeField CompositeField10;
        protected PEntitySearchField txtProdutoCofins;
        protected PTextBox txtProdutoCofinsDescricao;
        protected PTextBox txtProdutoBaseCalculoCofins;
        protected PTextBox txtProdutoCofinsPercentual;
        protected PTextBox txtProdutoCofinsValor;
        protected PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerie;
        /// <summary>
        /// Key of the invoice header between requests; most handlers check it for emptiness to
        /// decide whether a header has been started or loaded.
        /// </summary>
        protected PHidden hiddenNotaPrimaryKey;
        /// <summary>
        /// The five hidden fields here receive the header's company, person, model, series and
        /// number each time a header is started or loaded.
        /// </summary>
        protected PHidden hiddenEmpresa;
        protected PHidden hiddenPessoa;
        protected PHidden hiddenModelo;
        protected PHidden hiddenSerie;
        protected PHidden hiddenNumero;
        protected PPanel PPanel5;
        protected PTextBox txtNumero;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PPanel PPanel6;
        protected PDateBox txtDataEmissao;
        protected PDateBox txtDataLancamento;
        protected DisplayField DisplayField3;
        protected PPanel PPanel17;
        protected PButton btnIniciarNota;
        protected PPanel PPanel4;
        protected TabPanel tabPanel;
        protected PPanel pnlProdutos;
        /// <summary>
        /// Hidden store the grid uses for its pre-filters, set up through
        /// gridProduto.HiddenPreFilters in Page_Load.
        /// </summary>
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
        protected UcGridPanel gridProduto;
        protected PPanel PPanel15;
        protected PTextBox txtNumeroCliente;
        protected PTextArea txtObservacoes;
        protected PPanel PPanel7;
        protected ColumnLayout ColumnLayout2;
        protected PPanel PPanel8;
        protected PTextBox txtBaseCalculo;
        protected PTextBox txtValorIssqn;
        protected PPanel PPanel9;
        protected PTextBox txtValorProdutos;
        protected PTextBox txtValorDesconto;
        protected PPanel PPanel10;
        protected PTextBox txtValorPis;
        protected PTextBox txtValorCofins;
        protected PPanel PPanel11;
        protected PTextBox txtValorOutrasDespesas;
        protected PTextBox txtTotal;
        protected PPanel pnlTotal;
        protected PLabel lblTotal;

        /// <summary>
        /// Set only from the decrypted OperacaoTipo query value on the first load; the Detalhar
        /// value locks the form through BlockEdit.
        /// </summary>
        public Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// Scratch values for the item window's price and tax arithmetic, recreated in every
        /// Page_Load from the current field contents and then updated by the blur handlers.
        /// </summary>
        protected TributacaoArgs TributacaoArgs { get; set; }
        /// <summary>
        /// Header entity used by the handlers; each handler builds or loads a fresh instance from
        /// hiddenNotaPrimaryKey before using it.
        /// </summary>
        protected NotaFiscalServicoPropriaVO NotaFiscalServicoPropria { get; set; }

        protected override void Page_Load(object sender, System.EventArgs e)
        {
            // Base setup runs first so that everything below works on a page the base class has
            // already prepared.
            base.Page_Load(sender, e);

            // The header key arrives encrypted in the query string and is kept decrypted in the
            // hidden field, where later requests read it.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenNotaPrimaryKey.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Detail mode disables item editing and swaps Confirm and Cancel for a Back button
            // whose client handler destroys the parent control, i.e. closes the hosting container.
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

            // Handlers are attached on every request, not only the first, because server-side
            // event subscriptions do not persist between requests.
            btnIniciarNota.DirectClick += btnIniciarNota_Click;
            // Used only as a target for the column lambdas below, so SetDataColumn can map each
            // control to a header property path.
            var instance = new NotaFiscalServicoPropriaVO();

            //BINDINGS

            //cabecalho
            this.txtPessoa.SetDataColumn(() => instance.Pessoa);
            // The pattern repeated for each search field: bind the entity column, name the text
            // box that shows its description, set the lookup page, and route trigger clicks and
            // special keys to the shared lookup handlers.
            this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtModelo.SetDataColumn(() => instance.Modelo);
            this.txtModelo.DefaultTextControl = this.txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            this.txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Series, number and observations are plain text fields, so only their column binding
            // is needed.
            this.txtSerie.SetDataColumn(() => instance.Serie);

            this.txtNumero.SetDataColumn(() => instance.Numero);
            this.txtObservacoes.SetDataColumn(() => instance.Observacoes);

            EfdCfopVO cfop = new EfdCfopVO();

            this.txtCfop.SetDataColumn(() => instance.Cfop);
            this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtDataEmissao.SetDataColumn(() => instance.DataEmissao);
            this.txtDataLancamento.SetDataColumn(() => instance.DataLancamento);

            //itens
            var produtoServicoPropriaItens = new NotaFiscalServicoPropriaItemVO();

            this.txtProdutoServicoPropria.SetDataColumn(() => produtoServicoPropriaItens.Servico);
            this.txtProdutoServicoPropria.DefaultTextControl = this.txtProdutoServicoPropriaDescricao;
            this.txtProdutoServicoPropria.ConsultaUrl = "~/Cadastros/NotaFiscal/Servico/Tabelas/FrmCad_Servico.aspx";
            this.txtProdutoServicoPropria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoServicoPropria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Both the end of a service search and the follow-up button reload the CFOP, price,
            // CST codes and rates that the chosen service carries.
            this.txtProdutoServicoPropria.SearchComplete += CarregarTributos;
            this.txtProdutoServicoPropria.BtnAfterSearch = this.btnProdutoCarregarTributos;
            this.btnProdutoCarregarTributos.DirectClick += btnProdutoCarregarTributos_Click;

            this.txtProdutoCfop.SetDataColumn(() => cfop);
            this.txtProdutoCfop.DefaultTextControl = this.txtProdutoCfopDescricao;
            this.txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtProdutoQuantidade.SetDataColumn(() => produtoServicoPropriaItens.Quantidade);

            this.txtProdutoPreco.SetDataColumn(() => produtoServicoPropriaItens.ValorUnitarioBruto);
            this.txtProdutoPrecoLiquido.SetDataColumn(() => produtoServicoPropriaItens.ValorTotalLiquido);

            this.txtProdutoOutrasDespesasValor.SetDataColumn(() => produtoServicoPropriaItens.OutrasDespesas);
            this.txtProdutoDescontoPercentual.SetDataColumn(() => produtoServicoPropriaItens.DescontoPercentual);
            this.txtProdutoOutrasDespesasPercentual.SetDataColumn(() => produtoServicoPropriaItens.OutrasDespesas);
            this.txtProdutoDescontoValor.SetDataColumn(() => produtoServicoPropriaItens.DescontoValor);

            this.txtProdutoIssqn.SetDataColumn(() => produtoServicoPropriaItens.CstIssqn);
            this.txtProdutoIssqn.DefaultTextControl = this.txtProdutoIssqnDescricao;
            this.txtProdutoIssqn.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ISSQN.aspx";
            this.txtProdutoIssqn.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoIssqn.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProdutoBaseCalculoIssqn.SetDataColumn(() => produtoServicoPropriaItens.BaseCalculoIssqn);
            this.txtProdutoIssqnPercentual.SetDataColumn(() => produtoServicoPropriaItens.IssqnPercentual);
            this.txtProdutoIssqnValor.SetDataColumn(() => produtoServicoPropriaItens.IssqnValor);

            this.txtProdutoPis.SetDataColumn(() => produtoServicoPropriaItens.CstPis);
            this.txtProdutoPis.DefaultTextControl = this.txtProdutoPisDescricao;
            this.txtProdutoPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            this.txtProdutoPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProdutoBaseCalculoPis.SetDataColumn(() => produtoServicoPropriaItens.BaseCalculoPis);
            this.txtProdutoPisPercentual.SetDataColumn(() => produtoServicoPropriaItens.PisPercentual);
            this.txtProdutoPisValor.SetDataColumn(() => produtoServicoPropriaItens.PisValor);

            this.txtProdutoCofins.SetDataColumn(() => produtoServicoPropriaItens.CstCofins);
            this.txtProdutoCofins.DefaultTextControl = this.txtProdutoCofinsDescricao;
            this.txtProdutoCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            this.txtProdutoCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.txtProdutoBaseCalculoCofins.SetDataColumn(() => produtoServicoPropriaItens.BaseCalculoCofins);
            this.txtProdutoCofinsPercentual.SetDataColumn(() => produtoServicoPropriaItens.CofinsPercentual);
            this.txtProdutoCofinsValor.SetDataColumn(() => produtoServicoPropriaItens.CofinsValor);

            //grid produtos
            this.gridProduto.PrepareGrid += gridProdutos_FrmLoad;
            // AutoLoad is turned off in gridProdutos_FrmLoad, so this grid only fills when code
            // calls Reload, and its filters come from gridProdutos_PrepareGridFilters.
            this.gridProduto.HiddenPreFilters = gridProdutosHiddenPreFilters;
            this.gridProduto.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // Snapshot of the item window's numbers as they stand in this request; calculaDesconto
            // and calculaOutrasDespesas use its Quantidade and PrecoInicial without re-reading
            // those fields.
            this.TributacaoArgs = new TributacaoArgs
            {
                PrecoInicial = txtProdutoPreco.GetDecimalValue(),
                Quantidade = txtProdutoQuantidade.GetDecimalValue(),
                PrecoOutrasDespesasValor = txtProdutoOutrasDespesasValor.GetDecimalValue(),
                PrecoOutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.GetDecimalValue(),
                PrecoDescontosValor = txtProdutoDescontoValor.GetDecimalValue(),
                PrecoDescontosPercentual = txtProdutoDescontoPercentual.GetDecimalValue(),
                PrecoBaseCalculoIssqn = txtProdutoBaseCalculoIssqn.GetDecimalValue(),
                PrecoIssqnPercentual = txtProdutoIssqnPercentual.GetDecimalValue(),
                PrecoIssqnValor = txtProdutoIssqnValor.GetDecimalValue(),
                PrecoPisPercentual = txtProdutoPisPercentual.GetDecimalValue(),
                PrecoPisValor = txtProdutoPisValor.GetDecimalValue(),
                PrecoCofinsPercentual = txtProdutoCofinsPercentual.GetDecimalValue(),
                PrecoCofinsValor = txtProdutoCofinsValor.GetDecimalValue(),
                TotalLiquido = txtProdutoPrecoLiquido.GetDecimalValue()
            };

            // Each numeric item field gets a server-side blur handler so totals and taxes are
            // recomputed as the user leaves the field.
            this.InitializeProdutoControlBlurEvents();

            this.btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            this.btnEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;
            this.btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
            this.btnCancelarProduto.DirectClick += btnCancelarProduto_Click;

            this.btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // The client evaluates confirmaExclusao with the grid's client id before posting, and
            // its result reaches btnExcluirProduto_Click as the confirmaExclusao extra parameter.
            this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", this.gridProduto.ClientID)));

            this.btnDetalharProduto.DirectEvents.Click.Event += btnDetalharProduto_Click;

            //BOTOES
            this.btnVoltarProduto.DirectEvents.Click.Event += btnVoltarProduto_Click;

            // First request only: choose the tab, load or block the header, and apply the
            // operation type; postbacks keep the state the controls already hold.
            if (!this.IsPostBack)
            {
                this.tabPanel.ActiveIndex = 0;
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // With a key the existing header is loaded; without one the items panel stays
                // disabled until btnIniciarNota_Click creates the header.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
                {

                    this.LoadNotaFiscal(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));
                }
                else
                {
                    this.EnablePanels(false);
                }

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The operation type is decrypted and parsed by enum name; only Detalhar
                    // changes the form here.
                    this.OperacaoTipo = EnumUtils.GetEnumByName<Gui.Enumeradores.OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    if (this.OperacaoTipo == Gui.Enumeradores.OperacaoTipoEnum.Detalhar)
                    {
                        this.BlockEdit(true);
                    }
                }
            }


        }

        private void btnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Reuses the edit loader, which throws when no grid row is selected; the window is
                // then switched to read-only.
                fillWindowProduto();

                WindowProdutosBlock(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            // Hides the window, restores its editable state so the next open starts unlocked, and
            // clears every field in it.
            windowProduto.Hide();

            WindowProdutosBlock(false);

            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// True puts the item window in read-only detail mode, hiding Confirm and Cancel and
        /// showing Back; false does the reverse and re-enables all item inputs.
        /// </summary>
        private void WindowProdutosBlock(bool value)
        {
            this.btnConfirmarProduto.Hidden = value;
            this.btnCancelarProduto.Hidden = value;
            this.btnVoltarProduto.Hidden = !value;

            this.txtProdutoServicoPropria.Disabled = value;
            this.txtProdutoCfop.Disabled = value;
            this.txtProdutoQuantidade.Disabled = value;
            this.txtProdutoPreco.Disabled = value;
            this.txtProdutoPrecoLiquido.Disabled = value;
            this.txtProdutoOutrasDespesasValor.Disabled = value;
            this.txtProdutoOutrasDespesasPercentual.Disabled = value;
            this.txtProdutoDescontoValor.Disabled = value;

            this.txtProdutoBaseCalculoIssqn.Disabled = value;
            this.txtProdutoIssqn.Disabled = value;
            this.txtProdutoIssqnPercentual.Disabled = value;
            this.txtProdutoIssqnValor.Disabled = value;

            this.txtProdutoBaseCalculoPis.Disabled = value;
            this.txtProdutoPis.Disabled = value;
            this.txtProdutoPisPercentual.Disabled = value;
            this.txtProdutoPisValor.Disabled = value;

            this.txtProdutoBaseCalculoCofins.Disabled = value;
            this.txtProdutoCofins.Disabled = value;
            this.txtProdutoCofinsPercentual.Disabled = value;
            this.txtProdutoCofinsValor.Disabled = value;

            this.txtProdutoDescontoPercentual.Disabled = value;
        }

        /// <summary>
        /// Locks or unlocks the header fields, the start and confirm buttons and the item actions
        /// in one call; used for the Detalhar operation type.
        /// </summary>
        public void BlockEdit(bool value)
        {
            btnConfirmar.Disabled = value;
            txtPessoa.Disabled = value;
            txtModelo.Disabled = value;
            txtSerie.Disabled = value;
            txtNumero.Disabled = value;
            txtObservacoes.Disabled = value;
            txtCfop.Disabled = value;
            txtDataEmissao.Disabled = value;
            txtDataLancamento.Disabled = value;
            btnIniciarNota.Disabled = value;

            this.btnIncluirProduto.Disabled = value;
            this.btnEditarProduto.Disabled = value;
            this.btnExcluirProduto.Disabled = value;
        }

        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            // Clearing the fields and emptying hiddenProdutoPrimaryKey makes the next confirm
            // insert a new item instead of overwriting the last edited one.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            this.WindowProdutosBlock(false);
            this.hiddenProdutoPrimaryKey.StatelessValue = string.Empty;
            windowProduto.Show();

        }

        private void btnProdutoCarregarTributos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.CarregarTributos();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// The optional entity parameter lets this method serve as the SearchComplete handler; the
        /// value is not used, since the service is read back from the search field.
        /// </summary>
        private void CarregarTributos(Veltatec.Domain.Contracts.Contracts.IEntity entity = null)
        {
            try
            {
                // With no service chosen the member accesses below throw, and the catch shows the
                // exception's message instead of failing the request.
                var servico = this.txtProdutoServicoPropria.GetEntity<ServicoVO>();

                this.txtProdutoCfop.SearchEntity<EfdCfopVO>(EntityUtils.FillEntity<EfdCfopVO>(servico.Cfop));
                // The price is written as a PT-BR formatted string; rates are copied as they are
                // stored on the service, and no tax values are recalculated until a blur or the
                // confirm button.
                txtProdutoPreco.SetTextValue(servico.ValorUnitario.ToDoublePTBR());

                // Each CST is looked up by filling a full entity from the service's reference, so
                // the search field also shows its description.
                this.txtProdutoIssqn.SearchEntity(EntityUtils.FillEntity<EfdCstIssqnVO>(servico.CstIssqn));
                txtProdutoIssqnPercentual.SetTextValue(servico.AliquotaIssqn);

                this.txtProdutoPis.SearchEntity(EntityUtils.FillEntity<EfdCstPisVO>(servico.CstPis));
                txtProdutoPisPercentual.SetTextValue(servico.AliquotaPis);

                this.txtProdutoCofins.SearchEntity(EntityUtils.FillEntity<EfdCstCofinsVO>(servico.CstCofins));
                txtProdutoCofinsPercentual.SetTextValue(servico.AliquotaCofins);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Reads and checks the header fields in a fixed order and throws on the first missing one
        /// with a message for the user; the out values are only complete when it returns true.
        /// </summary>
        public bool ValidarNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out string serie, out string numero)
        {
            pessoa = this.txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = this.txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            serie = this.txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }

            numero = this.txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;
        }

        /// <summary>
        /// Same checks and order as ValidarNota, applied before a header exists; it either returns
        /// true or throws.
        /// </summary>
        public bool ValidarInicioNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out string serie, out string numero)
        {
            pessoa = this.txtPessoa.GetEntity<PessoaVO>();
            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>();
            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = this.txtCfop.GetEntity<EfdCfopVO>();
            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            serie = this.txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }

            numero = this.txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            return true;

        }

        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;
                string serie;
                string numero;
                // Validation throws on failure, so the creation below only runs with every header
                // field filled.
                if (ValidarInicioNota(out pessoa, out modelo, out cfop, out serie, out numero))
                {
                    // The business layer creates the header from the logged company and user plus
                    // the form fields; the number text is converted to double for it.
                    NotaFiscalServicoPropria = NotaFiscalServicoPropriaBusiness.IniciarNotaServicoPropria(new NotaFiscalServicoPropriaArgs
                    {
                        Empresa = PageUtils.GetEmpresaLogada(this.Page),
                        Usuario = PageUtils.GetUsuarioLogado(this.Page),
                        Cfop = cfop,
                        DataEmissao = this.txtDataEmissao.GetDateTime(),
                        DataLancamento = this.txtDataLancamento.GetDateTime(),
                        Modelo = modelo,
                        Numero = ConvertibleUtils.ToDouble(numero),
                        Pessoa = pessoa,
                        Serie = serie,
                        Observacoes = this.txtObservacoes.Text
                    });

                    // The new header's key and key parts go into hidden fields, the only place
                    // later requests find which header they are working on.
                    this.hiddenNotaPrimaryKey.StatelessValue = NotaFiscalServicoPropria.PrimaryKey;
                    this.hiddenEmpresa.StatelessValue = NotaFiscalServicoPropria.Empresa.Id;
                    this.hiddenPessoa.StatelessValue = NotaFiscalServicoPropria.Pessoa.Id;
                    this.hiddenModelo.StatelessValue = NotaFiscalServicoPropria.Modelo.Id;
                    this.hiddenSerie.StatelessValue = NotaFiscalServicoPropria.Serie;
                    this.hiddenNumero.StatelessValue = NotaFiscalServicoPropria.Numero;

                    // Locks the key fields, enables the items panel and brings the first tab
                    // forward so items can be added.
                    this.DisablePrimaryControls();
                    this.EnablePanels(true);
                    this.tabPanel.ActiveTabIndex = 0;
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Locks the fields that identify the header (person, model, series, number) and the start
        /// button, while CFOP, dates and observations stay editable and Confirm becomes available.
        /// </summary>
        private void DisablePrimaryControls()
        {
            this.btnIniciarNota.Disabled = true;
            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;
            this.btnConfirmar.Disabled = false;
        }

        public void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Unlocks the window before filling it, in case a detail view left it read-only.
                this.WindowProdutosBlock(false);

                fillWindowProduto();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception);
            }
        }

        private void fillWindowProduto()
        {
            // A negative SelectedIndex means no row is selected; the window is hidden and the
            // exception becomes the user's message in the caller.
            var rowSelectionModel = this.gridProduto.RowSelecionModel;
            if (rowSelectionModel.SelectedIndex < 0)
            {
                windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            NotaFiscalServicoPropriaItemVO propriaItensByOrdemServico = new NotaFiscalServicoPropriaItemVO();

            // The item is loaded by the selected row's record id, and every referenced entity is
            // filled separately below so each search field shows its description.
            propriaItensByOrdemServico = EntityUtils.FillEntity<NotaFiscalServicoPropriaItemVO>(propriaItensByOrdemServico, rowSelectionModel.SelectedRecordID);

            // Keeping the item key here makes the next confirm save this item instead of inserting
            // a new one.
            this.hiddenProdutoPrimaryKey.StatelessValue = propriaItensByOrdemServico.PrimaryKey;
            this.txtProdutoServicoPropria.SearchEntity<ServicoVO>(EntityUtils.FillEntity<ServicoVO>(propriaItensByOrdemServico.Servico));
            this.txtProdutoCfop.SearchEntity<EfdCfopVO>(EntityUtils.FillEntity<EfdCfopVO>(propriaItensByOrdemServico.Cfop));

            this.txtProdutoQuantidade.SetTextValue(propriaItensByOrdemServico.Quantidade);
            this.txtProdutoPreco.SetTextValue(propriaItensByOrdemServico.ValorUnitarioBruto);
            this.txtProdutoPrecoLiquido.SetTextValue(propriaItensByOrdemServico.ValorTotalLiquido);
            this.txtProdutoOutrasDespesasValor.SetTextValue(propriaItensByOrdemServico.OutrasDespesas);
            // The discount percentage field receives the stored DescontoPercentual, which is
            // the field that btnConfirmarProduto_Click saves it from.
            this.txtProdutoDescontoPercentual.SetTextValue(propriaItensByOrdemServico.DescontoPercentual);
            this.txtProdutoDescontoValor.SetTextValue(propriaItensByOrdemServico.DescontoValor);

            this.txtProdutoBaseCalculoIssqn.SetTextValue(propriaItensByOrdemServico.BaseCalculoIssqn);
            this.txtProdutoIssqn.SearchEntity<EfdCstIssqnVO>(EntityUtils.FillEntity<EfdCstIssqnVO>(propriaItensByOrdemServico.CstIssqn));
            this.txtProdutoIssqnPercentual.SetTextValue(propriaItensByOrdemServico.IssqnPercentual);
            this.txtProdutoIssqnValor.SetTextValue(propriaItensByOrdemServico.IssqnValor);

            this.txtProdutoBaseCalculoPis.SetTextValue(propriaItensByOrdemServico.BaseCalculoPis);
            this.txtProdutoPis.SearchEntity<EfdCstPisVO>(EntityUtils.FillEntity<EfdCstPisVO>(propriaItensByOrdemServico.CstPis));
            this.txtProdutoPisPercentual.SetTextValue(propriaItensByOrdemServico.PisPercentual);
            this.txtProdutoPisValor.SetTextValue(propriaItensByOrdemServico.PisValor);

            this.txtProdutoBaseCalculoCofins.SetTextValue(propriaItensByOrdemServico.BaseCalculoCofins);
            this.txtProdutoCofins.SearchEntity<EfdCstCofinsVO>(EntityUtils.FillEntity<EfdCstCofinsVO>(propriaItensByOrdemServico.CstCofins));
            this.txtProdutoCofinsPercentual.SetTextValue(propriaItensByOrdemServico.CofinsPercentual);
            this.txtProdutoCofinsValor.SetTextValue(propriaItensByOrdemServico.CofinsValor);

            windowProduto.Show();
        }

        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The parameter carries the result of the client-side confirmation; a false answer
                // ends the handler without touching the data.
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirmaExclusao)
                {
                    return;
                }

                // The delete runs in its own transaction; any failure rolls back and rethrows,
                // reaching the outer catch as an application error.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        NotaFiscalServicoPropriaItemVO produtoServicoPropriaItens = this.gridProduto.GetSelectedEntity<NotaFiscalServicoPropriaItemVO>();
                        entityManager.Delete(produtoServicoPropriaItens);
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // The key is set again on the header before the totals are computed. The header
                // is created here because the page property does not survive between requests.
                this.NotaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();
                this.NotaFiscalServicoPropria.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));

                // Totals are re-aggregated after the commit, so the deleted item is no longer
                // counted; here they only refresh the totals shown on screen.
                CalcularTotais(NotaFiscalServicoPropria);

                this.gridProduto.Reload();

                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Checks run in order and the first failure throws with a message for the user;
                // nothing is written until all pass.
                var servicoPropria = this.txtProdutoServicoPropria.GetEntity<ServicoVO>();

                if (servicoPropria == null)
                {
                    throw new Exception("Selecione um Produto");
                }

                EfdCfopVO cfop = this.txtProdutoCfop.GetEntity<EfdCfopVO>();
                if (cfop == null)
                {
                    throw new Exception("Selecione um CFOP.");
                }

                decimal quantidade = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoQuantidade.Text);
                // Quantity and price are parsed with PT-BR formatting, so "1,5" reads as one and a
                // half; a value of zero is rejected.
                if (quantidade == 0)
                {
                    throw new Exception("A Quantidade deve ser maior que zero.");
                }

                decimal preco = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPreco.Text);
                if (preco == 0)
                {
                    throw new Exception("O preço do produto deve ser maior que zero.");
                }

                var cstISSQN = this.txtProdutoIssqn.GetEntity<EfdCstIssqnVO>();
                if (cstISSQN == null)
                {
                    throw new Exception("Selecione um CST ISSQN.");
                }

                // A zero rate is only accepted when the chosen CST is not taxed; the same rule
                // follows for PIS and COFINS.
                if (this.txtProdutoIssqnPercentual.GetDecimalValue() == 0 && cstISSQN.IsTributada)
                {
                    throw new Exception("O CST ISSQN é tributado, a alíquota do ISSQN não pode ser 0.");
                }

                var cstPis = this.txtProdutoPis.GetEntity<EfdCstPisVO>();
                if (cstPis == null)
                {
                    throw new Exception("Selecione um CST PIS.");
                }

                if (this.txtProdutoPisPercentual.GetDecimalValue() == 0 && cstPis.IsTributada)
                {
                    throw new Exception("O CST PIS é tributado, a alíquota do PIS não pode ser 0.");
                }

                var cstCofins = this.txtProdutoCofins.GetEntity<EfdCstCofinsVO>();
                if (cstCofins == null)
                {
                    throw new Exception("Selecione um CST COFINS.");
                }

                if (this.txtProdutoCofinsPercentual.GetDecimalValue() == 0 && cstCofins.IsTributada)
                {
                    throw new Exception("O CST COFINS é tributado, a alíquota do COFINS não pode ser 0.");
                }

                // Recomputes net value, tax bases and tax values from the current fields before
                // they are read, so the saved item matches the arithmetic and not stale typed
                // values.
                this.calculaValorTotal();

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        this.NotaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();
                        var produtoServicoPropriaItens = new NotaFiscalServicoPropriaItemVO();

                        // The header is loaded by the key in the hidden field so the item can
                        // point to it, and so it can be saved again with new totals after the
                        // commit.
                        this.NotaFiscalServicoPropria.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));
                        NotaFiscalServicoPropria = EntityUtils.FillEntity<NotaFiscalServicoPropriaVO>(NotaFiscalServicoPropria);

                        produtoServicoPropriaItens.NotaFiscalServicoPropria = NotaFiscalServicoPropria;
                        produtoServicoPropriaItens.Servico = servicoPropria;

                        produtoServicoPropriaItens.Cfop = cfop;
                        produtoServicoPropriaItens.Descricao = servicoPropria.Descricao;

                        produtoServicoPropriaItens.Quantidade = quantidade;

                        produtoServicoPropriaItens.ValorUnitarioBruto = preco;
                        // Gross total is quantity times unit price, e.g. 2 × 50,00 = 100,00; the
                        // net total is read from the field calculaValorTotal just filled.
                        produtoServicoPropriaItens.ValorTotalBruto = quantidade * preco;
                        produtoServicoPropriaItens.ValorTotalLiquido = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPrecoLiquido.Text);
                        produtoServicoPropriaItens.OutrasDespesas = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoOutrasDespesasValor.Text);

                        // This item's DescontoPercentual is filled from the discount
                        // percentage field. fillWindowProduto writes it back to that same field,
                        // so the two stay consistent with each other.
                        produtoServicoPropriaItens.DescontoPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoDescontoPercentual.Text);

                        produtoServicoPropriaItens.DescontoValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoDescontoValor.Text);
                        produtoServicoPropriaItens.CstIssqn = cstISSQN;
                        produtoServicoPropriaItens.BaseCalculoIssqn = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoBaseCalculoIssqn.Text);
                        produtoServicoPropriaItens.IssqnPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoIssqnPercentual.Text);
                        produtoServicoPropriaItens.IssqnValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoIssqnValor.Text);
                        produtoServicoPropriaItens.CstPis = cstPis;
                        produtoServicoPropriaItens.BaseCalculoPis = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoBaseCalculoPis.Text);
                        produtoServicoPropriaItens.PisPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPisPercentual.Text);
                        produtoServicoPropriaItens.PisValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPisValor.Text);
                        produtoServicoPropriaItens.CstCofins = cstCofins;
                        produtoServicoPropriaItens.BaseCalculoCofins = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoBaseCalculoCofins.Text);
                        produtoServicoPropriaItens.CofinsPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoCofinsPercentual.Text);
                        produtoServicoPropriaItens.CofinsValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoCofinsValor.Text);

                        // With a key in hiddenProdutoPrimaryKey (set by fillWindowProduto on edit)
                        // the item takes that key and is marked loaded before saving; with an
                        // empty key (set by btnIncluirProduto) neither happens.
                        produtoServicoPropriaItens.Persisted = true;
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            produtoServicoPropriaItens.SetPrimaryKey(FormaterUtils.FormatString(this.hiddenProdutoPrimaryKey.StatelessValue));
                            produtoServicoPropriaItens.MakeLoaded();
                        }

                        em.Save(produtoServicoPropriaItens);

                        em.CommitTransaction();

                        // After the commit the grid is reloaded, totals are re-aggregated
                        // including this item and the header is saved with them; the item key is
                        // then cleared so the window starts fresh next time.
                        this.gridProduto.Reload();
                        CalcularTotais(NotaFiscalServicoPropria);
                        EntityUtils.SaveSingleOperation(this.NotaFiscalServicoPropria);
                        this.hiddenProdutoPrimaryKey.StatelessValue = null;
                        this.windowProduto.Hide();
                    }
                    catch
                    {
                        // Rolls back and rethrows; the outer catch turns the exception into a
                        // message box.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            // Hides the window and clears its fields without saving; hiddenProdutoPrimaryKey is
            // left as it is.
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        private void LoadNotaFiscal(string primaryKey)
        {
            this.NotaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();
            // Loads the whole header by key and copies its key parts into the hidden fields that
            // the grid filters and item handlers read in later requests.
            this.NotaFiscalServicoPropria = EntityUtils.FillEntity<NotaFiscalServicoPropriaVO>(this.NotaFiscalServicoPropria, primaryKey);

            hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalServicoPropria.PrimaryKey;
            hiddenEmpresa.StatelessValue = this.NotaFiscalServicoPropria.Empresa.Id;
            hiddenPessoa.StatelessValue = this.NotaFiscalServicoPropria.Pessoa.Id;
            hiddenModelo.StatelessValue = this.NotaFiscalServicoPropria.Modelo.Id;
            hiddenSerie.StatelessValue = this.NotaFiscalServicoPropria.Serie;
            hiddenNumero.StatelessValue = this.NotaFiscalServicoPropria.Numero;
            this.txtNumero.SetTextValue(this.NotaFiscalServicoPropria.Numero);

            // Referenced entities are filled before being placed in the search fields so their
            // descriptions show too.
            this.txtPessoa.SearchEntity<PessoaVO>(EntityUtils.FillEntity<PessoaVO>(this.NotaFiscalServicoPropria.Pessoa));
            this.txtModelo.SearchEntity<NotaFiscalModeloVO>(EntityUtils.FillEntity<NotaFiscalModeloVO>(this.NotaFiscalServicoPropria.Modelo));
            this.txtSerie.SetTextValue(this.NotaFiscalServicoPropria.Serie);
            this.txtObservacoes.SetTextValue(NotaFiscalServicoPropria.Observacoes);

            this.txtCfop.SearchEntity<EfdCfopVO>(EntityUtils.FillEntity<EfdCfopVO>(NotaFiscalServicoPropria.Cfop));
            this.txtDataEmissao.SetValue(this.NotaFiscalServicoPropria.DataEmissao);
            this.txtDataLancamento.SetValue(this.NotaFiscalServicoPropria.DataLancamento);

            // A loaded header already exists, so its identifying fields are locked just as after
            // starting a new one.
            this.DisablePrimaryControls();

            //valores
            this.txtBaseCalculo.SetTextValue(this.NotaFiscalServicoPropria.TotalNotaValor);
            this.txtValorIssqn.SetTextValue(this.NotaFiscalServicoPropria.IssqnValor);
            this.txtValorProdutos.SetTextValue(this.NotaFiscalServicoPropria.TotalProdutosValor);
            this.txtValorDesconto.SetTextValue(this.NotaFiscalServicoPropria.DescontoValor);
            this.txtValorOutrasDespesas.SetTextValue(this.NotaFiscalServicoPropria.OutrasDespesasValor);
            this.txtValorPis.SetTextValue(this.NotaFiscalServicoPropria.PisValor);
            this.txtValorCofins.SetTextValue(this.NotaFiscalServicoPropria.CofinsValor);
            this.txtTotal.SetTextValue(this.NotaFiscalServicoPropria.TotalNotaValor);
            this.lblTotal.Text = this.NotaFiscalServicoPropria.TotalNotaValor.ToString();

            // Needed because the grid does not load by itself; this reload runs the pre-filters
            // built from the hidden key.
            this.gridProduto.Reload();
        }


        /// <summary>
        /// Only the items panel is toggled; true enables it, false disables it.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Runs before each grid load; with no header key no filter is added, otherwise items are
        /// restricted to the header's number, series, model, person and company.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            var instance = new NotaFiscalServicoPropriaItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                // The header is not read from the database here; only the key is set and its parts
                // are read back for the filters.
                this.NotaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();
                this.NotaFiscalServicoPropria.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                this.gridProduto.AddPreFilter(() => instance.NotaFiscalServicoPropria.Numero, this.NotaFiscalServicoPropria.Numero);
                this.gridProduto.AddPreFilter(() => instance.NotaFiscalServicoPropria.Serie, this.NotaFiscalServicoPropria.Serie);
                this.gridProduto.AddPreFilter(() => instance.NotaFiscalServicoPropria.Modelo.Id, this.NotaFiscalServicoPropria.Modelo.Id);
                this.gridProduto.AddPreFilter(() => instance.NotaFiscalServicoPropria.Pessoa.Id, this.NotaFiscalServicoPropria.Pessoa.Id);
                this.gridProduto.AddPreFilter(() => instance.NotaFiscalServicoPropria.Empresa.Id, this.NotaFiscalServicoPropria.Empresa.Id);
            }
        }

        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Confirming requires a started or loaded header; an empty key stops here with a
                // message.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Nota não Inicializada.");
                }

                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;
                string serie;
                string numero;
                this.ValidarNota(out pessoa, out modelo, out cfop, out serie, out numero);

                this.NotaFiscalServicoPropria = new NotaFiscalServicoPropriaVO();
                this.NotaFiscalServicoPropria.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                // The header is reloaded from storage so totals and the item count reflect the
                // saved items, not screen values.
                this.NotaFiscalServicoPropria = EntityUtils.FillEntity<NotaFiscalServicoPropriaVO>(this.NotaFiscalServicoPropria);

                CalcularTotais(this.NotaFiscalServicoPropria);

                // An invoice without items cannot be confirmed; the first tab is brought forward
                // so the user sees the empty item list.
                if (NotaFiscalServicoPropriaBusiness.GetProdutosCount(this.NotaFiscalServicoPropria) == 0)
                {
                    this.tabPanel.ActiveTabIndex = 0;
                    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                }

                // The editable header fields are taken from the form, company and operation are
                // filled from their references, and the state moves to Gerada before saving.
                this.NotaFiscalServicoPropria.Pessoa = pessoa;
                this.NotaFiscalServicoPropria.Modelo = modelo;
                this.NotaFiscalServicoPropria.Empresa = EntityUtils.FillEntity<EmpresaVO>(this.NotaFiscalServicoPropria.Empresa);
                this.NotaFiscalServicoPropria.Operacao = EntityUtils.FillEntity<OperacaoVO>(this.NotaFiscalServicoPropria.Operacao);
                this.NotaFiscalServicoPropria.Cfop = cfop;
                this.NotaFiscalServicoPropria.Observacoes = txtObservacoes.Text;
                this.NotaFiscalServicoPropria.Estado = PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalServicoPropriaEstado.Gerada;
                this.NotaFiscalServicoPropria.DataEmissao = ConvertibleUtils.ToDateTime(this.txtDataEmissao.GetDateTime());
                this.NotaFiscalServicoPropria.DataLancamento = ConvertibleUtils.ToDateTime(this.txtDataLancamento.GetDateTime());

                EntityUtils.SaveSingleOperation(this.NotaFiscalServicoPropria);

                ControlUtils.ShowMessageBox("Nota de Serviço Propria concluída com sucesso.");
                // After the success message, the hosting container is destroyed on the client.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Grid setup: no title, no paging and no footer, ordered by item Id, loaded only when
        /// Reload is called.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var instance = new NotaFiscalServicoPropriaItemVO();

            //GRID CONFIG
            args.GridPanel.SearchConfig.Title = string.Empty;
            args.GridPanel.SearchConfig.EntityInstance = instance;
            args.GridPanel.EntityType = instance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => instance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            //COLUNAS
            //produtos
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Servico.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 35, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.Quantidade, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Header = "Quantidade", Width = 20, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.ValorUnitarioBruto, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor Unitário", Width = 15, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.IssqnPercentual, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Aliq. Issqn", Width = 15, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.IssqnValor, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor. Issqn", Width = 15, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.PisPercentual, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Aliq. Pis", Width = 15, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.PisValor, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor Pis", Width = 15, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.CofinsPercentual, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Aliq. Cofins", Width = 15, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.CofinsValor, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor Cofins", Width = 15, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => instance.ValorTotalLiquido, new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Valor Total", Width = 15, Renderer = new DoubleRenderer() });
        }

        /// <summary>
        /// Each total is aggregated by the business layer for this header, so the call must come
        /// after item changes are committed; the results are set on the entity and shown on screen,
        /// but this method does not save.
        /// </summary>
        private void CalcularTotais(NotaFiscalServicoPropriaVO notaFiscalServicoPropria)
        {
            notaFiscalServicoPropria.IssqnValor = NotaFiscalServicoPropriaBusiness.GetTotalIssqn(notaFiscalServicoPropria);
            notaFiscalServicoPropria.PisValor = NotaFiscalServicoPropriaBusiness.GetTotalPis(notaFiscalServicoPropria);
            notaFiscalServicoPropria.CofinsValor = NotaFiscalServicoPropriaBusiness.GetTotalCofins(notaFiscalServicoPropria);
            notaFiscalServicoPropria.TotalProdutosValor = NotaFiscalServicoPropriaBusiness.GetTotalProdutos(notaFiscalServicoPropria);
            notaFiscalServicoPropria.DescontoValor = NotaFiscalServicoPropriaBusiness.GetTotalDesconto(notaFiscalServicoPropria);
            notaFiscalServicoPropria.OutrasDespesasValor = NotaFiscalServicoPropriaBusiness.GetTotalOutrasDespesas(notaFiscalServicoPropria);

            // Invoice total is products plus other expenses minus discount; e.g. 200,00 + 15,00 −
            // 20,00 = 195,00, and the taxes are not added.
            notaFiscalServicoPropria.TotalNotaValor = notaFiscalServicoPropria.TotalProdutosValor + notaFiscalServicoPropria.OutrasDespesasValor - notaFiscalServicoPropria.DescontoValor;

            this.txtBaseCalculo.SetTextValue(notaFiscalServicoPropria.TotalNotaValor);
            this.txtValorIssqn.SetTextValue(notaFiscalServicoPropria.IssqnValor);
            this.txtValorProdutos.SetTextValue(notaFiscalServicoPropria.TotalProdutosValor);
            this.txtValorDesconto.SetTextValue(notaFiscalServicoPropria.DescontoValor);
            this.txtValorOutrasDespesas.SetTextValue(notaFiscalServicoPropria.OutrasDespesasValor);
            this.txtValorPis.SetTextValue(notaFiscalServicoPropria.PisValor);
            this.txtValorCofins.SetTextValue(notaFiscalServicoPropria.CofinsValor);
            this.txtTotal.SetTextValue(notaFiscalServicoPropria.TotalNotaValor);

            // The label gets the decimal's default ToString, unlike the text boxes, which go
            // through SetTextValue.
            this.lblTotal.Text = notaFiscalServicoPropria.TotalNotaValor.ToString();
        }

        #region logica calculo impostos

        /// <summary>
        /// Percentage fields recompute their value and then the net total; value fields recompute
        /// the net total; base and rate fields recompute only the taxes.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            this.txtProdutoDescontoPercentual.AddBlur(this.txtProdutoDescontoPercentual_Blur);
            this.txtProdutoDescontoValor.AddBlur(this.txtProdutoDescontoValor_Blur);

            this.txtProdutoOutrasDespesasPercentual.AddBlur(this.txtProdutoOutrasDespesasPercentual_Blur);
            this.txtProdutoOutrasDespesasValor.AddBlur(this.txtProdutoOutrasDespesasValor_Blur);

            this.txtProdutoQuantidade.AddBlur(this.txtProdutoQuantidade_Blur);
            this.txtProdutoPreco.AddBlur(this.txtProdutoPreco_Blur);
            this.txtProdutoPrecoLiquido.AddBlur(this.txtProdutoPrecoLiquido_Blur);

            this.txtProdutoBaseCalculoIssqn.AddBlur(this.txtProdutoBaseCalculoIssqn_Blur);
            this.txtProdutoIssqnPercentual.AddBlur(this.txtProdutoIssqnPercentual_Blur);

            this.txtProdutoBaseCalculoPis.AddBlur(this.txtProdutoBaseCalculoPis_Blur);
            this.txtProdutoPisPercentual.AddBlur(this.txtProdutoPisPercentual_Blur);

            this.txtProdutoBaseCalculoCofins.AddBlur(this.txtProdutoBaseCalculoCofins_Blur);
            this.txtProdutoCofinsPercentual.AddBlur(this.txtProdutoCofinsPercentual_Blur);
        }

        /// <summary>
        /// Recomputes the item's net value from quantity, price, discount value and other expenses,
        /// sets the tax bases from it, and then the taxes.
        /// </summary>
        private void calculaValorTotal()
        {
            this.TributacaoArgs.Quantidade = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoQuantidade.Text);
            this.TributacaoArgs.PrecoOutrasDespesasValor = this.txtProdutoOutrasDespesasValor.GetDecimalValue();
            this.TributacaoArgs.PrecoDescontosValor = this.txtProdutoDescontoValor.GetDecimalValue();
            this.TributacaoArgs.PrecoInicial = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPreco.Text);

            // Net = quantity × price − discount + other expenses; e.g. 2 × 50,00 − 10,00 + 5,00 =
            // 95,00.
            this.TributacaoArgs.TotalLiquido = (this.TributacaoArgs.Quantidade * this.TributacaoArgs.PrecoInicial) - this.TributacaoArgs.PrecoDescontosValor + this.TributacaoArgs.PrecoOutrasDespesasValor;

            this.txtProdutoPrecoLiquido.SetTextValue(this.TributacaoArgs.TotalLiquido);

            // Each tax base is the full net value when the chosen CST is taxed and zero otherwise.
            // A CST that is not selected yet is treated as not taxed.
            var cstIssqn = this.txtProdutoIssqn.GetEntity<EfdCstIssqnVO>();
            var cstPis = this.txtProdutoPis.GetEntity<EfdCstPisVO>();
            var cstCofins = this.txtProdutoCofins.GetEntity<EfdCstCofinsVO>();
            this.txtProdutoBaseCalculoIssqn.SetTextValue(cstIssqn != null && cstIssqn.IsTributada ? this.TributacaoArgs.TotalLiquido : 0);
            this.txtProdutoBaseCalculoPis.SetTextValue(cstPis != null && cstPis.IsTributada ? this.TributacaoArgs.TotalLiquido : 0);
            this.txtProdutoBaseCalculoCofins.SetTextValue(cstCofins != null && cstCofins.IsTributada ? this.TributacaoArgs.TotalLiquido : 0);

            this.calculaImpostos();
        }

        /// <summary>
        /// Turns the discount percentage into a value over the gross amount, e.g. 10 % of 2 × 50,00
        /// gives 10,00; quantity and price come from TributacaoArgs, not re-read from the fields.
        /// </summary>
        private void calculaDesconto()
        {
            this.TributacaoArgs.PrecoDescontosPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue();

            this.TributacaoArgs.PrecoDescontosValor = (this.TributacaoArgs.PrecoDescontosPercentual / 100) * (this.TributacaoArgs.Quantidade * this.TributacaoArgs.PrecoInicial);

            this.txtProdutoDescontoValor.SetTextValue(this.TributacaoArgs.PrecoDescontosValor);
        }

        /// <summary>
        /// Same arithmetic as calculaDesconto for other expenses, e.g. 5 % of 100,00 gives 5,00.
        /// </summary>
        private void calculaOutrasDespesas()
        {
            this.TributacaoArgs.PrecoOutrasDespesasPercentual = this.txtProdutoOutrasDespesasPercentual.GetDecimalValue();
            this.TributacaoArgs.PrecoOutrasDespesasValor = (this.TributacaoArgs.PrecoOutrasDespesasPercentual / 100) * (this.TributacaoArgs.Quantidade * this.TributacaoArgs.PrecoInicial);

            this.txtProdutoOutrasDespesasValor.SetTextValue(this.TributacaoArgs.PrecoOutrasDespesasValor);
        }

        /// <summary>
        /// Each tax is rate / 100 × base, e.g. ISSQN 5 % of 95,00 = 4,75; a zero base, as set for a
        /// non-taxed CST, gives zero tax.
        /// </summary>
        private void calculaImpostos()
        {
            this.TributacaoArgs.PrecoIssqnPercentual = this.txtProdutoIssqnPercentual.GetDecimalValue();
            this.TributacaoArgs.PrecoBaseCalculoIssqn = this.txtProdutoBaseCalculoIssqn.GetDecimalValue();
            this.TributacaoArgs.PrecoIssqnValor = (this.TributacaoArgs.PrecoIssqnPercentual / 100) * this.TributacaoArgs.PrecoBaseCalculoIssqn;
            this.txtProdutoIssqnValor.SetTextValue(this.TributacaoArgs.PrecoIssqnValor);

            this.TributacaoArgs.PrecoPisPercentual = this.txtProdutoPisPercentual.GetDecimalValue();
            // PIS and COFINS read their bases from the fields directly, so a base the user typed
            // over is honoured.
            this.TributacaoArgs.PrecoPisValor = (this.TributacaoArgs.PrecoPisPercentual / 100) * this.txtProdutoBaseCalculoPis.GetDecimalValue();
            this.txtProdutoPisValor.SetTextValue(this.TributacaoArgs.PrecoPisValor);

            this.TributacaoArgs.PrecoCofinsPercentual = this.txtProdutoCofinsPercentual.GetDecimalValue();
            this.TributacaoArgs.PrecoCofinsValor = (this.TributacaoArgs.PrecoCofinsPercentual / 100) * this.txtProdutoBaseCalculoCofins.GetDecimalValue();
            this.txtProdutoCofinsValor.SetTextValue(this.TributacaoArgs.PrecoCofinsValor);
        }

        /// <summary>
        /// Quantity and price both affect the gross amount, so either one recomputes the whole net
        /// value and the taxes.
        /// </summary>
        private void txtProdutoQuantidade_Blur(object sender, EventArgs e)
        {
            this.calculaValorTotal();
        }

        private void txtProdutoPreco_Blur(object sender, EventArgs e)
        {
            this.calculaValorTotal();
        }

        /// <summary>
        /// The discount value must be derived from the percentage first, because calculaValorTotal
        /// reads the discount value field.
        /// </summary>
        private void txtProdutoDescontoPercentual_Blur(object sender, EventArgs e)
        {
            this.calculaDesconto();
            this.calculaValorTotal();
        }

        /// <summary>
        /// A typed discount value is used as it is; the percentage field is not updated to match
        /// it.
        /// </summary>
        private void txtProdutoDescontoValor_Blur(object sender, EventArgs e)
        {
            this.calculaValorTotal();
        }

        private void txtProdutoPrecoLiquido_Blur(object sender, EventArgs e)
        {
            // Only the bases are reset here, from the TotalLiquido of the last calculation, so the
            // net value the user typed is not used and the taxes are not recomputed on this blur.
            // A CST that is not selected yet is treated as not taxed.
            var cstIssqn = this.txtProdutoIssqn.GetEntity<EfdCstIssqnVO>();
            // A CST that is not taxed gets a zero base, which calculaImpostos would turn into zero
            // tax.
            var cstPis = this.txtProdutoPis.GetEntity<EfdCstPisVO>();
            var cstCofins = this.txtProdutoCofins.GetEntity<EfdCstCofinsVO>();
            this.txtProdutoBaseCalculoIssqn.SetTextValue(cstIssqn != null && cstIssqn.IsTributada ? this.TributacaoArgs.TotalLiquido : 0);
            this.txtProdutoBaseCalculoPis.SetTextValue(cstPis != null && cstPis.IsTributada ? this.TributacaoArgs.TotalLiquido : 0);
            this.txtProdutoBaseCalculoCofins.SetTextValue(cstCofins != null && cstCofins.IsTributada ? this.TributacaoArgs.TotalLiquido : 0);
        }

        /// <summary>
        /// The other-expenses value is derived from the percentage first, since calculaValorTotal
        /// reads only the value field.
        /// </summary>
        private void txtProdutoOutrasDespesasPercentual_Blur(object sender, EventArgs e)
        {
            this.calculaOutrasDespesas();
            this.calculaValorTotal();
        }

        private void txtProdutoOutrasDespesasValor_Blur(object sender, EventArgs e)
        {
            this.calculaValorTotal();

        }

        /// <summary>
        /// Changing a base or a rate only affects taxes, so the net value is left as it is.
        /// </summary>
        private void txtProdutoBaseCalculoIssqn_Blur(object sender, EventArgs e)
        {
            this.calculaImpostos();
        }

        private void txtProdutoIssqnPercentual_Blur(object sender, EventArgs e)
        {
            this.calculaImpostos();
        }

        private void txtProdutoBaseCalculoPis_Blur(object sender, EventArgs e)
        {
            this.calculaImpostos();
        }

        private void txtProdutoPisPercentual_Blur(object sender, EventArgs e)
        {
            this.calculaImpostos();
        }

        private void txtProdutoBaseCalculoCofins_Blur(object sender, EventArgs e)
        {
            this.calculaImpostos();
        }

        private void txtProdutoCofinsPercentual_Blur(object sender, EventArgs e)
        {
            this.calculaImpostos();
        }
        #endregion

        /// <summary>
        /// Typed access to the master page, hiding the base Master property with a cast to
        /// WMGenericBase.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master => (Gui.Master.Pages.WMGenericBase)base.Master;
    }
}
