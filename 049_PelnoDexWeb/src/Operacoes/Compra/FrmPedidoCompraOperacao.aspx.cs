/*
 * Runs a purchase order page: the user picks a supplier and the emission and forecast dates,
 * starts the order, then adds, edits and removes normal and bonus items in pop-up windows, applies
 * an order-wide discount, and finally moves the order to EmEspera. The encrypted order key held in
 * HiddenPedidoCompra is the state carried between requests, and most handlers decrypt it and
 * rebuild PedidoCompra from it rather than trusting the property. Page_Load wires every control on
 * each request. On the first request with a key it loads the header and totals, and it locks the
 * screen when the order is not Aberto or the operation is Detalhar. Without a key the tabs stay
 * locked until btnIniciarPedidoCompra creates the order. Item confirmations save the item in their
 * own transaction and then call SavePedidoCompra to recompute and store the order totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using Parameter = Ext.Net.Parameter;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Compra;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Web.Gui;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmPedidoCompraOperacao : WPGenerica
    {

        #region Propriedades

        /// <summary>
        /// Hides the base Master with a typed version. The explicit cast throws
        /// InvalidCastException if the page is ever hosted by a master page that is not a
        /// WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        /// <summary>
        /// Holds the order only for the current request. Handlers reassign it often, usually as a
        /// key-only object rebuilt from HiddenPedidoCompra, so a value set in one request is not
        /// there in the next.
        /// </summary>
        protected PedidoCompraVO PedidoCompra { get; set; }

        /// <summary>
        /// Read from the item window quantity field in Page_Load on every request, together with
        /// the price, freight and discount values below.
        /// </summary>
        protected decimal Quantidade { get; set; }

        /// <summary>
        /// Gross unit price typed in the item window, captured in Page_Load before any event
        /// handler runs.
        /// </summary>
        protected decimal PrecoInicial { get; set; }

        /// <summary>
        /// Item discount percent as typed in the item window when the request arrived.
        /// </summary>
        protected decimal DescontosPercentual { get; set; }

        /// <summary>
        /// Item discount value as typed in the item window when the request arrived.
        /// </summary>
        protected decimal DescontosValor { get; set; }

        /// <summary>
        /// Item freight percent as typed in the item window when the request arrived.
        /// </summary>
        protected decimal FretePercentual { get; set; }

        /// <summary>
        /// Item freight value as typed in the item window when the request arrived.
        /// </summary>
        protected decimal FreteValor { get; set; }

        /// <summary>
        /// Total item quantity. It is written by CalcularTotaisNormal or CalcularTotaisBonificado
        /// just before being printed to lblQtdItens, so it reflects whichever of the two ran last.
        /// </summary>
        private decimal QtdItens { get; set; }

        /// <summary>
        /// Count of products in the order. Like QtdItens, it is overwritten by whichever totals
        /// method ran last before being printed to lblQtdProdutos.
        /// </summary>
        private decimal QtdProdutos { get; set; }

        /// <summary>
        /// Parsed from the OperacaoTipo query string on every load. Detalhar locks the controls,
        /// skips the forecast-days blur handler and is forwarded to the billing page.
        /// </summary>
        protected OperacaoTipoEnum OperacaoTipo { get; set; }

        #endregion
        #region Eventos

        /// <summary>
        /// Runs before Page_Load, so the supplier-products grid is bound to its toolbar search
        /// button before the grid events are wired later in Page_Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Grid na aba fornecedores.
            gridProdutosFornecedor.SetButtonPesquisar(toolBarProdutosFornecedor);
        }

        /// <summary>
        /// Rebuilds all control wiring on every request, postbacks included, because the event
        /// subscriptions made here live only as long as the page instance. The first-load block
        /// near the end is the only part that reads the order from the database.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {

            base.Page_Load(sender, e);

            // Local order object used only to carry the key from the query string and to give the
            // date fields something to bind their columns to. It is separate from the PedidoCompra
            // property.
            PedidoCompraVO pedidoCompra = new PedidoCompraVO();

            // Without a PrimaryKey in the query string the hidden field stays unset, the
            // first-load block treats the page as a new order and locks the menu.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                // The query string value is kept still encrypted, because every later handler
                // expects the hidden field to hold the encrypted form and decrypts it itself.
                HiddenPedidoCompra.StatelessValue = Request.QueryString["PrimaryKey"];
                // Only the decrypted key is set here. No columns are loaded, so fields other than
                // the key stay at their defaults until LoadPedidoCompra runs.
                pedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
            }

            // Converts the OperacaoTipo query value to an integer and maps it onto
            // OperacaoTipoEnum. Later branches compare it with Detalhar.
            OperacaoTipo = EnumUtils.GetEnumByValue<OperacaoTipoEnum>(ConvertibleUtils.ToInteger(Request.QueryString["OperacaoTipo"]));

            //Eventos.
            btnIniciarPedidoCompra.DirectClick += btnIniciarPedidoCompra_Click;

            // Configura campo para pesquisa de fornecedor.
            FornecedorVW fornecedor = new FornecedorVW();
            // Binds the supplier lookup to the FornecedorVW view, so searches and the consultation
            // window return rows of that view.
            txtFornecedor.SetDataColumn(() => fornecedor);
            // The description text box shown next to the code is filled by the lookup when a
            // supplier is found.
            txtFornecedor.DefaultTextControl = this.txtFornecedorDescricao;
            // Consultation page opened by the trigger button or a special key on the supplier
            // field.
            txtFornecedor.ConsultaUrl = "~/Consultas/Fornecedor/FrmCad_FornecedorConsulta.aspx";
            // Pre-filter applied to every supplier search, so rows marked Inativo cannot be
            // picked.
            txtFornecedor.AddPreFilter(() => fornecedor.Inativo == false);
            // Shared handlers open the consultation window on trigger click and on special keys;
            // the same pair is wired to every lookup field on this page.
            txtFornecedor.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtFornecedor.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // When a supplier search completes, txtFornecedor_SearchComplete reloads the
            // supplier-products grid, whose pre-filter is built from the selected supplier.
            txtFornecedor.AddSearchComplete(fornecedor, this.txtFornecedor_SearchComplete);


            // The date fields bind to the order's own date columns, which gives them the type and
            // format of those properties.
            txtDataEmissao.SetDataColumn(() => pedidoCompra.DataEmissao);
            txtDataPrevisao.SetDataColumn(() => pedidoCompra.DataPrevisao);
            // After the forecast date, focus moves to the start button so the header can be filled
            // and submitted from the keyboard.
            txtDataPrevisao.NextComponentFocus = this.btnIniciarPedidoCompra;


            // Subscribes the normal-item grid buttons and the item window buttons; it must run on
            // every request for those direct events to reach their handlers.
            ConfigurePedidoCompraGrid();


            // The local order was just constructed and is never null here, so the operator pair
            // only switches to the logged company when the order carries no company. That company
            // drives both the reference preference and the stock pre-filter below.
            EmpresaVO empresa = pedidoCompra?.Empresa ?? PageUtils.GetEmpresaLogada(((Page)this));
            // One shared instance is used in the expressions of both the normal and the bonus
            // package lookups below.
            ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();

            // Company preference read once here; when true, both product lookups also show and
            // search by the package reference.
            Boolean utilizaReferenciaBusca = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresa);

            // The normal-item product lookup searches stock rows rather than packages directly, so
            // each result is tied to one company's stock.
            txtProdutoEstoque.SetDataColumn(() => produtoEstoque);
            // Columns shown in the lookup results: package id, EAN, brand description and current
            // stock. The reference is appended below only when the preference is on.
            txtProdutoEstoque.ExpressionList = new List<Expression<Func<object>>>
            {
                () => produtoEstoque.ProdutoEmbalagem.Id,
                () => produtoEstoque.ProdutoEmbalagem.Ean,
                () => produtoEstoque.ProdutoEmbalagem.Produto.Marca.Descricao,
                () => produtoEstoque.EstoqueAtual
            };

            // Reference search switches to a template that also shows the reference and brand, and
            // extends the search criteria with the package reference.
            if (utilizaReferenciaBusca)
            {
                txtProdutoEstoque.Template = RepositoryUtils.Template.ProdutoEstoqueReferenciaMarca;
                txtProdutoEstoque.ExpressionList.Add(() => produtoEstoque.ProdutoEmbalagem.Referencia);

                //Adiciona referência nos critérios de pesquisa do campo.
                txtProdutoEstoque.AlterCriteriaGeneric = (entityManager, entidade, criteria, criterion, parameterName) =>
                {
                    // The business helper adds the package reference to the criteria built by the
                    // field, so typed text can match a reference as well as the default columns.
                    ProdutoBusiness.ProdutoEmbalagemContainer_CriteriaAddReferencia(entityManager, entidade, criteria, criterion, parameterName);
                };
            }

            // The value typed in the field is resolved by package id first; the next line also
            // allows an EAN to identify the row.
            txtProdutoEstoque.AddUniqueKeyExpression(() => produtoEstoque.ProdutoEmbalagem.Id);
            txtProdutoEstoque.AddUniqueKeyExpression(() => produtoEstoque.ProdutoEmbalagem.Ean);
            // Restricts stock rows to the company chosen above, so a package shows its stock for
            // that company only.
            txtProdutoEstoque.AddPreFilter(() => produtoEstoque.Empresa.Id, empresa.Id);
            // Description text box filled with the package description when a row is found.
            txtProdutoEstoque.DefaultTextControl = txtProdutoEmbalagemDescricao;
            // Consultation page for the normal-item lookup; Page_Load later appends the supplier
            // id to its query string when a supplier is filled in.
            txtProdutoEstoque.ConsultaUrl = "~/Cadastros/Produto/FrmCad_ProdutoEmbalagemFornecedor.aspx";
            txtProdutoEstoque.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEstoque.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Pixel width of the consultation window opened from this field.
            txtProdutoEstoque.WindowWidth = 900;
            // After a stock row is found, CarregarValores fills price, unit, quantity, reference,
            // last-invoice data and stock in the item window.
            txtProdutoEstoque.AddSearchComplete(produtoEstoque, this.CarregarValores);


            // Shared instance used as the binding target for both unit lookups, normal and bonus.
            ProdutoUnidadeVO produtoUnidade = new ProdutoUnidadeVO();


            // Unit lookup in the normal item window; ValidarProduto rejects confirmation while it
            // is empty.
            txtProdutoUnidade.SetDataColumn(() => produtoUnidade);
            txtProdutoUnidade.DefaultTextControl = txtProdutoUnidadeDescricao;
            txtProdutoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtProdutoUnidade.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoUnidade.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // PrepareGrid sets columns and store options; the filters delegate below adds the
            // order-key pre-filters each time the grid builds its query.
            gridPedidoItens.PrepareGrid += this.gridPedidoItens_PrepareGrid;
            // Hidden field where the grid keeps its pre-filters on the client between requests.
            gridPedidoItens.HiddenPreFilters = gridPedidoItensHiddenPreFilters;
            // Pre-filters depend on HiddenPedidoCompra, so without a started order the grid gets
            // no order filter.
            gridPedidoItens.PrepareGridFilters += this.gridPedidoItens_PrepareGridFilters;
            // Registers the item window blur recalculations and the two header discount field
            // blurs.
            InitializeProdutoControlBlurEvents();

            // Same wiring as ConfigurePedidoCompraGrid for the bonus tab buttons and bonus item
            // window.
            ConfigurePedidoCompraGridBonificado();

            // The bonus package lookup uses the same expression set as the normal one but has no
            // company pre-filter and no supplier query string.
            txtProdutoBonificadoEmbalagem.SetDataColumn(() => produtoEstoque);
            txtProdutoBonificadoEmbalagem.ExpressionList = new List<Expression<Func<object>>>
            {
                () => produtoEstoque.ProdutoEmbalagem.Id,
                () => produtoEstoque.ProdutoEmbalagem.Ean,
                () => produtoEstoque.ProdutoEmbalagem.Produto.Marca.Descricao,
                () => produtoEstoque.EstoqueAtual
            };

            if (utilizaReferenciaBusca)
            {
                txtProdutoBonificadoEmbalagem.Template = RepositoryUtils.Template.ProdutoEstoqueReferencia;
                txtProdutoBonificadoEmbalagem.ExpressionList.Add(() => produtoEstoque.ProdutoEmbalagem.Referencia);

                //Adiciona referência nos critérios de pesquisa do campo.
                txtProdutoBonificadoEmbalagem.AlterCriteriaGeneric = (entityManager, entidade, criteria, criterion, parameterName) =>
                {
                    ProdutoBusiness.ProdutoEmbalagemContainer_CriteriaAddReferencia(entityManager, entidade, criteria, criterion, parameterName);
                };
            }

            // As in the normal lookup, a package id or an EAN typed in the field identifies the
            // row.
            txtProdutoBonificadoEmbalagem.AddUniqueKeyExpression(() => produtoEstoque.ProdutoEmbalagem.Id);
            txtProdutoBonificadoEmbalagem.AddUniqueKeyExpression(() => produtoEstoque.ProdutoEmbalagem.Ean);
            txtProdutoBonificadoEmbalagem.DefaultTextControl = this.txtProdutoBonificadoEmbalagemDescricao;
            txtProdutoBonificadoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/FrmCad_ProdutoEmbalagemFornecedor.aspx";
            txtProdutoBonificadoEmbalagem.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoBonificadoEmbalagem.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Search completion calls CarregarValoresBonificado directly; the button assigned
            // below calls the same method after a search.
            txtProdutoBonificadoEmbalagem.SearchComplete += CarregarValoresBonificado;
            // Button clicked by the field after a search, so values are reloaded through
            // btnProdutoBonificadoEmbalagemCarregarValores_Click.
            txtProdutoBonificadoEmbalagem.BtnAfterSearch = this.btnProdutoBonificadoEmbalagemCarregarValores;
            // That click handler only wraps CarregarValoresBonificado in its own message handling.
            btnProdutoBonificadoEmbalagemCarregarValores.DirectClick += btnProdutoBonificadoEmbalagemCarregarValores_Click;

            // Unit lookup in the bonus window, bound to the same shared unit instance as the
            // normal window.
            txtProdutoBonificadoUnidade.SetDataColumn(() => produtoUnidade);
            txtProdutoBonificadoUnidade.DefaultTextControl = this.txtProdutoBonificadoUnidadeDescricao;
            txtProdutoBonificadoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtProdutoBonificadoUnidade.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoBonificadoUnidade.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Grid of bonus items, configured the same way as the normal item grid but reading the
            // bonus item view.
            gridPedidoItensBonificados.PrepareGrid += this.gridPedidoItensBonificados_PrepareGrid;
            gridPedidoItensBonificados.HiddenPreFilters = gridPedidoItensBonificadosHiddenPreFilters;
            gridPedidoItensBonificados.PrepareGridFilters += this.gridPedidoItensBonificados_PrepareGridFilters;
            InitializeProdutoBonificadoControlBlurEvents();

            // The bottom labels are shared between tabs: activating the bonus tab prints bonus
            // totals, and leaving it prints normal totals again.
            pnlProdutosBonificados.DirectEvents.Activate.Event += pnlProdutosBonificados_Activate;
            pnlProdutosBonificados.DirectEvents.Deactivate.Event += pnlProdutosBonificados_Deactivate;

            // The billing tab loads its page only when activated, so the order's net total is read
            // at that moment.
            pnlFaturamento.DirectEvents.Activate.Event += pnlFaturamento_Activate;

            //Desconto.
            PrecoInicial = this.txtProdutoPreco.GetDecimalValue();
            // These values are read from the posted fields on each request, before any blur or
            // click handler changes them.
            Quantidade = this.txtProdutoQuantidade.GetDecimalValue();
            FretePercentual = this.txtProdutoFretePercentual.GetDecimalValue();
            FreteValor = this.txtProdutoFreteValor.GetDecimalValue();
            DescontosValor = this.txtProdutoDescontoValor.GetDecimalValue();
            DescontosPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue();
            // The header discount button spreads txtDescontoPercentual over all normal items.
            btnAplicarDescontoPedidoCompra.DirectClick += btnAplicarDescontoPedidoCompra_Click;

            //Dias de previsão ao perder o foco.
            if (OperacaoTipo != OperacaoTipoEnum.Detalhar)
            {
                // In Detalhar mode the days field gets no blur handler, so leaving it never
                // rewrites the forecast date.
                txtDiasPrevisao.AddBlur(this.txtDiasPrevisao_Blur);
            }

            //Aba itens conferidos.
            gridItensConferidos.PrepareGrid += gridItensConferidos_PrepareGrid;
            // Conferred-items grid pre-filters also need the order key; see
            // gridItensConferidos_PrepareGridFilters.
            gridItensConferidos.HiddenPreFilters = gridItensConferidosHiddenPreFilters;
            gridItensConferidos.PrepareGridFilters += gridItensConferidos_PrepareGridFilters;

            //Aba produtos do fornecedor.
            gridProdutosFornecedor.PrepareGrid += this.gridProdutosFornecedor_FrmLoad;
            // Supplier-products grid; its pre-filters come from the selected supplier and from the
            // order's or logged company.
            gridProdutosFornecedor.HiddenPreFilters = gridProdutosFornecedorHiddenPreFilters;
            gridProdutosFornecedor.PrepareGridFilters += gridProdutosFornecedor_PrepareGridFilters;

            //On load.
            if (!IsPostBack)
            {
                // On the first request an existing order is opened when the query string supplied
                // a key; otherwise the page starts empty.
                if (HiddenPedidoCompra.StatelessValue != null)
                {
                    // Fills PedidoCompra, the header fields, the totals labels and both item grids
                    // from the database.
                    LoadPedidoCompra();

                    // The header discount fields are derived from the stored item discounts. For
                    // example, a total final discount of 50 over 1000 of net product value gives
                    // 50 in the value field and 50 × 100 / 1000 = 5 in the percent field.
                    decimal totalDescontoFinalNormais = PedidoCompraBusiness.GetTotalDescontoFinalNormais(PedidoCompra);
                    txtDescontoValor.SetTextValue(totalDescontoFinalNormais);
                    decimal valorTotal = PedidoCompraBusiness.GetValorTotalLiquidoProdutoNormais(PedidoCompra);
                    // With no net value the percent field is left as it was, avoiding a division
                    // by zero.
                    if (valorTotal > 0)
                    {
                        txtDescontoPercentual.SetTextValue(totalDescontoFinalNormais * 100 / valorTotal);
                    }

                    //Bloqueia controles quando estado diferente de aberto.
                    if (PedidoCompra.Estado != PedidoCompraEstadoEnum.Aberto)
                    {
                        // Orders past the Aberto state are read-only: menu, tabs, header fields
                        // and discount panel are locked.
                        BloquearControles(true);
                    }

                    //Bloqueia controles quando operação é detalhar.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        // Detalhar locks the same controls even for an Aberto order.
                        BloquearControles(true);
                    }

                    // An existing order cannot be started again, so the start button stays
                    // disabled in every branch above.
                    btnIniciarPedidoCompra.Disabled = true;

                    // Conferred items exist only for a stored order, so this grid loads only on
                    // this first-load path.
                    gridItensConferidos.Reload();
                }
                else
                {
                    // New order: tabs and action buttons stay hidden until
                    // btnIniciarPedidoCompra_Click calls BloquearControles(false).
                    BloquearMenu();
                }
            }

            // Runs on every request. Once a supplier code is typed, the product consultation page
            // receives it in its query string; the code text is converted to an integer first.
            if (!StringUtils.IsEmpty(txtFornecedor.Text))
            {
                // Produces a suffix such as "&Fornecedor=12" for supplier code 12, appended to the
                // consultation URL.
                txtProdutoEstoque.ExtraQueryString = $"&Fornecedor={ConvertibleUtils.ToInteger(txtFornecedor.Text)}";
            }

            //Botões.
            txtProdutoPrecoLiquido.SetNextFocusComponent(this.btnConfirmarProduto);
            // Net price is the last field of each item window, so focus jumps to that window's
            // confirm button.
            txtProdutoBonificadoPrecoLiquido.SetNextFocusComponent(this.btnConfirmarProdutoBonificado);
        }

        /// <summary>
        /// Triger que busca o fornecedor para carregar a grid do fornecedor.
        /// </summary>
        /// <param name="obj"></param>
        private void txtFornecedor_SearchComplete(IEntity obj)
        {
            // Exceptions are shown as a message box rather than thrown back to the client.
            try
            {
                // The reload is a client-side call, so it is only issued during an Ext.NET ajax
                // request, such as the direct event that completes the search.
                if (ExtNet.IsAjaxRequest)
                {
                    // Reloading runs gridProdutosFornecedor_PrepareGridFilters again, which now
                    // reads the newly selected supplier.
                    gridProdutosFornecedor.Reload();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Sets the forecast date to the emission date plus the typed number of days. For example,
        /// emission on the 10th with 15 days gives the 25th. Without an emission date nothing
        /// changes.
        /// </summary>
        private void txtDiasPrevisao_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                DateTime? dataEmissao = this.txtDataEmissao.GetDateTime();
                if (dataEmissao == null)
                {
                    return;
                }

                Int32 qtdDiasPrevisao = this.txtDiasPrevisao.GetIntegerValue();
                DateTime dataProxima = ConvertibleUtils.ToDateTime(dataEmissao).AddDays(qtdDiasPrevisao);

                this.txtDataPrevisao.SetTextValue(dataProxima);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Desativa os controlles principais.
        /// </summary>
        private void DisablePrimaryControls()
        {
            //Botões.
            btnIniciarPedidoCompra.Disabled = true;
            // Unlike the start button, the confirm button is enabled here so the newly started
            // order can later be finalized.
            btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Bloquear o menu.
        /// </summary>
        private void BloquearMenu()
        {
            //Abas.
            tabPanel.Disabled = true;

            //Menu.
            btnAcoes.Hide();
            // Hiding rather than disabling removes the buttons from the layout;
            // BloquearControles(false) shows them again.
            btnConfirmar.Hide();
            btnAcoesBonificados.Hide();
            btnAplicarDescontoPedidoCompra.Hide();

            //ToolBar.
            toolBarProdutos.Hide();
            // Toolbars of both item tabs are hidden, so items cannot be added while locked.
            toolBarProdutosBonificados.Hide();

            //Realiza DoLayout.
            pnlProdutos.DoLayout();
            // Both panels are laid out again so the space of the hidden toolbars is reclaimed.
            pnlProdutosBonificados.DoLayout();
        }

        /// <summary>
        /// Bloquear os estados dos controles.
        /// </summary>
        /// <param name="value"></param>
        private void BloquearControles(Boolean value)
        {
            //Pane desconto.
            ControlUtils.HabilitaTodosOsCamposNoContainer(this.pnlDesconto, !value);

            // true locks through BloquearMenu plus the header fields; false reverses only the menu
            // part and leaves the header fields as they are.
            if (value)
            {

                //Bloqueia menu.
                BloquearMenu();

                //Campos controles.
                txtFornecedor.Disabled = true;
                // The header fields stay disabled here; nothing in the false branch enables them
                // again.
                txtDataEmissao.Disabled = true;
                txtDataPrevisao.Disabled = true;
                txtDiasPrevisao.Disabled = true;

                //Botões.
                btnIniciarPedidoCompra.Disabled = true;
            }
            else
            {

                //Abas.
                tabPanel.Disabled = false;

                //Menu.
                btnAcoes.Show();
                // Shows the same buttons that BloquearMenu hides, keeping the two methods
                // symmetric.
                btnAcoesBonificados.Show();
                btnConfirmar.Show();
                btnAplicarDescontoPedidoCompra.Show();

                //ToolBar.
                toolBarProdutos.Show();
                // Toolbars come back so items can be added and edited.
                toolBarProdutosBonificados.Show();

                //Realiza DoLayout.
                pnlProdutos.DoLayout();
                // Layout is recomputed after the toolbars reappear, mirroring BloquearMenu.
                pnlProdutosBonificados.DoLayout();
            }

        }
        /// <summary>
        /// Pane faturamento.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pnlFaturamento_Activate(object sender, DirectEventArgs e)
        {
            // The key comes from the hidden field at activation time, so the tab works only after
            // the order has been started or loaded.
            String primaryKeyPedidoCompra = EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue));

            //Carrega pedido de compra.
            PedidoCompraVO pedidoCompra = new PedidoCompraVO();
            // Only the operation link and the net total are read, because those are the two values
            // passed to the billing page.
            pedidoCompra = EntityUtils.GetEntityByCriteria<PedidoCompraVO>(
                pedidoCompra,
                ExpressionList.New(
                () => pedidoCompra.Operacao,
                () => pedidoCompra.ValorTotalLiquido),
                DetachedCriteria.NewFromKeys<PedidoCompraVO>(pedidoCompra, primaryKeyPedidoCompra));

            //Configura url.
            QueryStringArray queryStringArray = QueryStringArray.New
            (
                QueryString.New("Operacao", EncryptUtils.Encrypt(pedidoCompra.Operacao.PrimaryKey)),
                QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(pedidoCompra.ValorTotalLiquido)))
            );

            //Se operação for detalhar então passar parametro para que os controles sejam desativados na tela de financeiro.
            if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
            {
                // Detalhar is forwarded as its integer value so the billing page can disable its
                // own controls.
                queryStringArray.Add(QueryString.New("TipoOperacaoFinanceira", FormaterUtils.FormatString(ConvertibleUtils.ToInteger(OperacaoTipo))));
            }

            // Carrega a página.
            pnlFaturamento.ClearContent();
            // Old content is cleared first, so each activation reloads the billing page with the
            // current net total instead of keeping the previous one.
            ControlUtils.LoadPage(pnlFaturamento, "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagar.aspx", queryStringArray);
        }

        /// <summary>
        /// Inicia o pedido de compra.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void btnIniciarPedidoCompra_Click(object sender, DirectEventArgs e)
        {
            // Any failure, including the validation exceptions, ends up in the message box below.
            try
            {
                FornecedorVO fornecedor;
                // ValidarPedidoCompra never returns false; it throws on missing data, so this
                // branch is taken whenever it returns.
                if (ValidarPedidoCompra(out fornecedor))
                {
                    //Chama a business para iniciar o pedido de compra.
                    PedidoCompra = PedidoCompraBusiness.IniciarPedidoCompra(new PedidoCompraArgs
                    {
                        Empresa = PageUtils.GetEmpresaLogada(this),
                        Usuario = PageUtils.GetUsuarioLogado(this),
                        Fornecedor = fornecedor,
                        DataEmissao = ConvertibleUtils.ToDateTime(txtDataEmissao.GetDateTime()),
                        DataPrevisao = ConvertibleUtils.ToDateTime(txtDataPrevisao.GetDateTime())
                    });

                    //Carrega as chaves primarias nos campos ocultos.
                    HiddenPedidoCompra.StatelessValue = EncryptUtils.Encrypt(PedidoCompra.PrimaryKey);
                    // Company and supplier ids are kept in plain form, while the order key is
                    // stored encrypted like the query string value.
                    HiddenEmpresa.StatelessValue = PedidoCompra.Empresa.Id;
                    HiddenFornecedor.StatelessValue = PedidoCompra.Fornecedor.Id;

                    //Sobrepõe o setvalue.
                    DisablePrimaryControls();
                    // Order matters: DisablePrimaryControls disables the start button and enables
                    // confirm, then BloquearControles(false) reveals tabs, menus and toolbars.
                    BloquearControles(false);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Carrega o pedido de compra.
        /// </summary>
        private void LoadPedidoCompra()
        {
            //Carrega pedido de compra.
            PedidoCompraVO pedidoCompra = new PedidoCompraVO();
            // Only the fields shown in the header and the state are fetched. Totals are computed
            // separately by CalcularTotaisNormal.
            pedidoCompra = EntityUtils.GetEntityByCriteria<PedidoCompraVO>(
                pedidoCompra,
                ExpressionList.New(
                () => pedidoCompra.Id,
                () => pedidoCompra.Empresa.Id,
                () => pedidoCompra.Fornecedor.Id,
                () => pedidoCompra.Fornecedor.Pessoa.Id,
                () => pedidoCompra.Fornecedor.Pessoa.NomeRazao,
                () => pedidoCompra.DataEmissao,
                () => pedidoCompra.DataPrevisao,
                () => pedidoCompra.Estado),
                DetachedCriteria.NewFromKeys<PedidoCompraVO>(pedidoCompra, EncryptUtils.Decrypt((string)HiddenPedidoCompra.StatelessValue)));

            // The loaded object becomes the request's PedidoCompra; CalcularTotaisNormal below
            // writes computed totals into it without saving them.
            PedidoCompra = pedidoCompra;
            // Company and supplier ids are refreshed from the stored order so the hidden fields
            // match what was loaded.
            HiddenEmpresa.StatelessValue = PedidoCompra.Empresa.Id;
            HiddenFornecedor.StatelessValue = PedidoCompra.Fornecedor.Id;

            //Carrega campos.
            txtCodigo.SetTextValue(PedidoCompra.Id);
            // SearchEntity fills the supplier code and description from the loaded supplier and
            // its person name.
            txtFornecedor.SearchEntity(PedidoCompra.Fornecedor);
            txtDataEmissao.SetTextValue(PedidoCompra.DataEmissao);
            txtDataPrevisao.SetTextValue(PedidoCompra.DataPrevisao);
            // Days field is the whole-day difference between the dates. For example, emission on
            // the 1st and forecast on the 31st give 30.
            txtDiasPrevisao.SetTextValue((ConvertibleUtils.ToDateTime(PedidoCompra.DataPrevisao) - ConvertibleUtils.ToDateTime(PedidoCompra.DataEmissao)).Days);

            //Calcula totais.
            CalcularTotaisNormal(PedidoCompra);

            //Reload grid produtos.
            gridPedidoItens.Reload();
            // Both grids are reloaded because their stores do not load automatically.
            gridPedidoItensBonificados.Reload();
        }

        /// <summary>
        /// Salva o pedido de compra.
        /// </summary>
        private void SavePedidoCompra(bool save = true)
        {
            // Reloads the order by key on top of the current PedidoCompra, then replaces its
            // supplier with the one currently in the field.
            PedidoCompra = EntityUtils.GetEntityByKeys<PedidoCompraVO>(PedidoCompra, EncryptUtils.Decrypt((string)HiddenPedidoCompra.StatelessValue));
            // The supplier typed on screen wins over the stored one, so saving after an item
            // change also saves a supplier edit.
            PedidoCompra.Fornecedor = txtFornecedor.GetEntity<FornecedorVO>();

            //Calcula os totais.
            CalcularTotaisNormal(PedidoCompra);

            //Salva pedido.
            if (save)
            {
                // With save set to false only the totals and labels are refreshed; every call in
                // this page uses the default true.
                EntityUtils.SaveSingleOperation(PedidoCompra);
            }
        }

        /// <summary>
        /// Calcula os totais da venda normal.
        /// </summary>
        private void CalcularTotaisNormal(PedidoCompraVO pedidoCompra)
        {
            //Totais.
            pedidoCompra.ValorTotalBruto = PedidoCompraBusiness.GetValorTotalBrutoNormal(pedidoCompra);
            // Gross, net and discount totals come from the normal items; bonus items are summed
            // separately in CalcularTotaisBonificado.
            pedidoCompra.ValorTotalLiquido = PedidoCompraBusiness.GetValorTotalLiquidoNormal(pedidoCompra);
            pedidoCompra.DescontoProdutoValor = PedidoCompraBusiness.GetTotalDescontoNormal(pedidoCompra);
            // A gross total that is not positive forces the percent to zero instead of calling
            // GetPercentualValue.
            if (pedidoCompra.ValorTotalBruto > 0)
            {
                // The percent is rounded to two decimal places before it is stored and printed.
                pedidoCompra.DescontoProdutoPercentual = MathUtils.RoundD(
                    FinancialsUtils.GetPercentualValue(pedidoCompra.ValorTotalBruto, pedidoCompra.DescontoProdutoValor), 2);
            }
            else
            {
                // Empty orders therefore show 0 for the discount percent.
                pedidoCompra.DescontoProdutoPercentual = 0;
            }

            //Quantidade de produtos.
            QtdProdutos = PedidoCompraBusiness.GetCountProdutosNormal(pedidoCompra);

            //Quantidade de itens dos produtos.
            QtdItens = PedidoCompraBusiness.GetCountQuantidadeItemsNormal(pedidoCompra);

            //Imprime desconto.
            lblDescontoValor.Text = FormaterUtils.FormatDecimal(pedidoCompra.DescontoProdutoValor);
            lblDescontoPercentual.Text = FormaterUtils.FormatDecimal(pedidoCompra.DescontoProdutoPercentual);

            //Imprime quantidade total de itens.
            lblQtdItens.Text = FormaterUtils.FormatDecimal(QtdItens);

            //Imprime quantidade total de produtos.
            lblQtdProdutos.Text = FormaterUtils.FormatDecimal(QtdProdutos);

            //Imprime total liquido.
            lblTotal.Text = FormaterUtils.FormatDecimal(pedidoCompra.ValorTotalLiquido);
        }

        /// <summary>
        /// Calcula os totais da venda bonificada.
        /// </summary>
        private void CalcularTotaisBonificado()
        {
            // A key-only order is enough, since each business call below only needs the order
            // identity.
            PedidoCompraVO pedidoCompra = new PedidoCompraVO();
            // Unlike CalcularTotaisNormal, nothing is written to an order here; only the shared
            // labels change.
            pedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt((string)HiddenPedidoCompra.StatelessValue));

            //Total.
            Decimal valorTotal = PedidoCompraBusiness.GetValorTotalLiquidoBonificados(pedidoCompra);

            //Desconto.
            Decimal desconto = PedidoCompraBusiness.GetTotalDescontoBonificados(pedidoCompra);

            //Quantidade de produtos.
            QtdProdutos = PedidoCompraBusiness.GetCountProdutosBonificados(pedidoCompra);

            //Quantidade de itens dos produtos.
            QtdItens = PedidoCompraBusiness.GetCountQuantidadeItemsBonificados(pedidoCompra);

            //Imprime desconto.
            lblDescontoValor.Text = FormaterUtils.FormatDecimal(desconto);
            // The bonus view always prints a zero discount percent; only the discount value comes
            // from the bonus items.
            lblDescontoPercentual.Text = FormaterUtils.FormatDecimal(0);

            //Imprime quantidade total de itens.
            lblQtdItens.Text = FormaterUtils.FormatDecimal(QtdItens);

            //Imprime quantidade total de produtos.
            lblQtdProdutos.Text = FormaterUtils.FormatDecimal(QtdProdutos);

            //Imprime total liquido.
            lblTotal.Text = FormaterUtils.FormatDecimal(valorTotal);
        }

        /// <summary>
        /// Calcula os totais da venda bonificada ao ativar a aba.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void pnlProdutosBonificados_Activate(object sender, DirectEventArgs e)
        {
            //Calcula os totais da venda bonificada.
            CalcularTotaisBonificado();
        }

        /// <summary>
        /// Calcula os totais da venda normal ao desativar a aba.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void pnlProdutosBonificados_Deactivate(object sender, DirectEventArgs e)
        {
            //Calcula os totais da venda normal.
            CalcularTotaisNormal(PedidoCompra);
        }

        /// <summary>
        /// Shared by the start and confirm buttons. It returns the supplier through the out
        /// parameter and reports missing data by throwing, so callers never see false.
        /// </summary>
        public bool ValidarPedidoCompra(out FornecedorVO fornecedor)
        {
            // The fresh instance only supplies DefaultTextExpressions for the lookup; it is
            // replaced by the result on the next line.
            fornecedor = new FornecedorVO();

            //Fornecedor.
            fornecedor = txtFornecedor.GetEntity<FornecedorVO>(fornecedor.DefaultTextExpressions);
            // An empty or unknown supplier code makes the lookup return null.
            if (fornecedor == null)
            {
                throw new Exception("Selecione uma fornecedor para o pedido de compra.");
            }

            //Data de emissação.
            if (this.txtDataEmissao.Text.IsEmpty())
            {
                throw new Exception("Insira a Data de Emissão do pedido de compra.");
            }

            //Data de previsão.
            if (this.txtDataPrevisao.Text.IsEmpty())
            {
                throw new Exception("Insira a Data de Lançamento do pedido de compra.");
            }

            // Reached only when supplier, emission date and forecast date are all present.
            return true;
        }

        /// <summary>
        /// Finaliza o pedido de compra.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            // Every failure, including the validation and empty-order checks, becomes a message
            // box and the page stays open.
            try
            {
                //Verifica se o pedido foi iniciado.
                if (FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue).IsEmpty())
                {
                    // Without a stored key there is no order to finalize.
                    throw new Exception("Pedido de compra não iniciado.");
                }

                // The returned supplier is assigned to the order below, so a supplier changed on
                // screen is saved here.
                FornecedorVO fornecedor;
                ValidarPedidoCompra(out fornecedor);
                PedidoCompra = new PedidoCompraVO();
                PedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                // FillEntity loads the order's default text columns onto the key-only object
                // before the state change.
                PedidoCompra = EntityUtils.FillEntity(PedidoCompra, PedidoCompra.DefaultTextExpressions);

                //Valida se existem produtos no pedido.
                if (PedidoCompraBusiness.GetCountProdutos(PedidoCompra) == 0)
                {
                    // GetCountProdutos returns zero for an order with no items, so an empty order
                    // cannot leave the Aberto state.
                    throw new Exception("Não é possível concluir um pedido de compra sem produtos.");
                }

                //Fornecedor.
                PedidoCompra.Fornecedor = fornecedor;

                //Data de emissação.
                PedidoCompra.DataEmissao = ConvertibleUtils.ToDateTime(this.txtDataEmissao.GetDateTime());

                //Data de previsão.
                PedidoCompra.DataPrevisao = ConvertibleUtils.ToDateTime(this.txtDataPrevisao.GetDateTime());

                //Estado.
                PedidoCompra.Estado = PedidoCompraEstadoEnum.EmEspera;

                //Salva pedido com estado finalizado.
                EntityUtils.SaveSingleOperation(
                    PedidoCompra,
                    () => PedidoCompra.Fornecedor,
                    () => PedidoCompra.DataEmissao,
                    () => PedidoCompra.DataPrevisao,
                    () => PedidoCompra.Estado);

                //Exibe mensagem de sucesso.
                ControlUtils.ShowMessageBox("Pedido de compra concluído com sucesso.");

                //Descarrega página.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Desconto
        /// <summary>
        /// Aplica desconto na venda com base no percentual.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAplicarDescontoPedidoCompra_Click(object sender, DirectEventArgs e)
        {
            // AplicarDescontoPedidoCompra already shows its own errors; this wrapper catches
            // anything thrown outside that method's try.
            try
            {
                // Reloads the order, rewrites every normal item and saves the recomputed totals.
                AplicarDescontoPedidoCompra();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Aplica o desconto da venda.
        /// </summary>
        private void AplicarDescontoPedidoCompra()
        {
            // LoadPedidoCompra runs first so PedidoCompra holds the Id and company id used by the
            // item query.
            try
            {
                //Carrega informação da venda.
                LoadPedidoCompra();

                //Carrega os itens.
                PedidoCompraItemVO pedidoCompraItemVO = new PedidoCompraItemVO();
                // Reads every normal item of the order with the fields needed to recompute values.
                IList<PedidoCompraItemVO> itens = EntityUtils.GetAll(
                    pedidoCompraItemVO,
                    ExpressionList.New(() => pedidoCompraItemVO.ProdutoEmbalagem.Produto, () => pedidoCompraItemVO.ValorTotalBruto, () => pedidoCompraItemVO.ValorTotalLiquido, () => pedidoCompraItemVO.DescontoProdutoValor, () => pedidoCompraItemVO.Quantidade),
                    DetachedCriteria.New(() => pedidoCompraItemVO.PedidoCompra.Id == PedidoCompra.Id, () => pedidoCompraItemVO.PedidoCompra.Empresa.Id == PedidoCompra.Empresa.Id));

                //percentual.
                decimal percentual = this.txtDescontoPercentual.GetDecimalValue();

                //Para cada item.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // All items are saved in one transaction, so a failure on any item leaves
                    // every item as it was.
                    try
                    {
                        // The transaction covers only the items; SavePedidoCompra below uses its
                        // own save after the commit.
                        entityManager.BeginTransaction();

                        // Each item starts over from ValorTotalLiquidoProduto, so applying the
                        // discount twice does not compound: the new percent replaces the old final
                        // discount.
                        foreach (PedidoCompraItemVO pedidoCompraItem in itens)
                        {
                            //Calcula total líquido do produto.
                            pedidoCompraItem.ValorTotalLiquido = pedidoCompraItem.ValorTotalLiquidoProduto;

                            //Calcula o valor do desconto.
                            pedidoCompraItem.DescontoValor = FinancialsUtils.GetRealValue(pedidoCompraItem.ValorTotalLiquido, percentual);

                            //Aplica desconto no valor total do item.
                            pedidoCompraItem.ValorTotalLiquido -= pedidoCompraItem.DescontoValor;

                            //Valida para o caso de aplicar mais de 100% de desconto.
                            if (pedidoCompraItem.ValorTotalLiquido < 0)
                            {
                                // The throw lands in the catch below, which rolls back every item
                                // already saved in this loop.
                                throw new Exception("Desconto maior que 100%. Não é permitido valor líquido do produto negativo.");
                            }

                            //Calcula o valor líquido unitário do item.
                            pedidoCompraItem.ValorUnitarioLiquido = pedidoCompraItem.ValorTotalLiquido / pedidoCompraItem.Quantidade;

                            //Salva.
                            entityManager.Save(pedidoCompraItem, () => pedidoCompraItem.DescontoValor, () => pedidoCompraItem.ValorTotalLiquido, () => pedidoCompraItem.ValorUnitarioLiquido);
                        }

                        //Salva entidades.
                        entityManager.CommitTransaction();

                        //Salva pedido.
                        SavePedidoCompra();

                        //Recarrega grid.
                        gridPedidoItens.Reload();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the outer catch shows the message and the
                        // success message is skipped.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // Shown only after the commit, the totals save and the grid reload have all
                // succeeded.
                ControlUtils.ShowMessageBox("Desconto aplicado com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }


        #endregion

        #region Blur txtDescontoPercentual

        /// <summary>
        /// Trigger do campo percentual.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDescontoPercentual_Blur(object sender, DirectEventArgs e)
        {
            // Reloads the order by key to get the current net product value of the normal items.
            PedidoCompra = EntityUtils.GetEntityByKeys<PedidoCompraVO>(PedidoCompra, EncryptUtils.Decrypt((string)HiddenPedidoCompra.StatelessValue));
            decimal valorTotal = PedidoCompraBusiness.GetValorTotalLiquidoProdutoNormais(PedidoCompra);
            // Converts percent to value. For example, 10 percent over a net value of 500 gives 500
            // × (10 / 100) = 50 in txtDescontoValor.
            txtDescontoValor.SetTextValue(valorTotal * (this.txtDescontoPercentual.GetDecimalValue() / 100));
        }

        #endregion

        #region Blur txtDescontoValor

        /// <summary>
        /// Trigger do campo valor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtDescontoValor_Blur(object sender, DirectEventArgs e)
        {
            // Reloads the order by key, as in the percent blur, so both use the same base.
            PedidoCompra = EntityUtils.GetEntityByKeys<PedidoCompraVO>(PedidoCompra, EncryptUtils.Decrypt((string)HiddenPedidoCompra.StatelessValue));
            decimal valorTotal = PedidoCompraBusiness.GetValorTotalLiquidoProdutoNormais(PedidoCompra);

            // A zero net value leaves the percent unchanged instead of dividing by zero.
            if (valorTotal > 0)
            {
                // Converts value to percent. For example, 50 over a net value of 500 gives 50 ×
                // 100 / 500 = 10.
                txtDescontoPercentual.SetTextValue(txtDescontoValor.GetDecimalValue() * 100 / valorTotal);
            }
        }

        #endregion

        #region Aba produtos

        #region Produto

        /// <summary>
        /// Configura o grid de produtos do pedido de compra.
        /// </summary>
        private void ConfigurePedidoCompraGrid()
        {
            //Inicia eventos dos botões do grid.
            btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            // Editing reads the grid's selected row; adding from the supplier tab reads the
            // supplier-products grid selection.
            btnEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;
            menuIncluirProdutoFornecedor.DirectEvents.Click.Event += menuIncluirProdutoFornecedor_Click;

            //Botão voltar.
            btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl(string.Empty);

            //Botão excluir item.
            this.btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // The parameter is raw JavaScript, so confirmaExclusao runs in the browser with the
            // grid's client id and its result reaches btnExcluirProduto_Click as
            // e.ExtraParams["confirmaExclusao"].
            this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(
                new Parameter("confirmaExclusao", "confirmaExclusao('" + gridPedidoItens.ClientID + "')", ParameterMode.Raw)
            );

            //Eventos dos botões.
            btnConfirmarProduto.DirectClick += this.btnConfirmarProduto_Click;
            // Confirm saves the item; cancel hides the window and clears its fields.
            btnCancelarProduto.DirectClick += this.btnCancelarProduto_Click;
        }

        /// <summary>
        /// Carrega os valores da embalagem e ajusta os demais controles conforme a seleção.
        /// </summary>
        /// <param name="entity"></param>
        private void CarregarValores(IEntity entity = null)
        {
            // Any exception clears the item window through LimparValoresTributos and is shown as a
            // message.
            try
            {
                ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();
                // Loads the package fields needed to fill the window: EAN, description, product,
                // tax rule, unit, purchase price, brand and stock.
                var expressions = ExpressionList.New(
                    () => produtoEstoque.ProdutoEmbalagem.Ean,
                    () => produtoEstoque.ProdutoEmbalagem.Descricao,
                    () => produtoEstoque.ProdutoEmbalagem.Produto.Id,
                    () => produtoEstoque.ProdutoEmbalagem.RegraTributaria.Id,
                    () => produtoEstoque.ProdutoEmbalagem.ProdutoUnidade.Id,
                    () => produtoEstoque.ProdutoEmbalagem.ProdutoUnidade.Descricao,
                    () => produtoEstoque.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => produtoEstoque.ProdutoEmbalagem.PrecoCompra,
                    () => produtoEstoque.ProdutoEmbalagem.Produto.Marca.Descricao,
                    () => produtoEstoque.EstoqueAtual
                    );

                // The preference is read again so the loaded expressions match the reference
                // column added to the lookup in Page_Load.
                var empresa = PageUtils.GetEmpresaLogada(this);
                Boolean utilizaReferenciaBusca = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresa);

                // The reference column is loaded only when the lookup was configured to show it.
                if (utilizaReferenciaBusca)
                {
                    expressions.Add(() => produtoEstoque.ProdutoEmbalagem.Referencia);
                }

                // Reads the row already chosen in the field without running a new search.
                produtoEstoque = txtProdutoEstoque.GetEntityWithoutSearch<ProdutoEstoqueVO>(
                    expressions);

                // A package without a tax rule cannot be used; the field is cleared and the error
                // shown through the catch below.
                if (produtoEstoque.ProdutoEmbalagem.RegraTributaria == null)
                {
                    txtProdutoEstoque.Clear();
                    throw new Exception(String.Format("Embalagem [{0:0}] sem regra tributária.", produtoEstoque.ProdutoEmbalagem.Id));
                }

                //Fornecedor.
                FornecedorVW fornecedor = new FornecedorVW();
                // Only the supplier's person id is loaded; it just decides whether the reference
                // is looked up.
                fornecedor = txtFornecedor.GetEntity<FornecedorVW>(
                    ExpressionList.New(() => fornecedor.Pessoa.Id));

                //Referencia do produto na compra do fornecedor.
                ProdutoReferenciaVO produtoReferencia = null;
                // With no supplier in the field the reference stays null and the reference text
                // box is cleared below.
                if (fornecedor != null)
                {
                    produtoReferencia = new ProdutoReferenciaVO();
                    // Picks one reference of the product, preferring Padrao first and then the
                    // newest DataHora; the criteria filter by product only.
                    produtoReferencia = EntityUtils.GetAll(
                        produtoReferencia,
                        ExpressionList.New(() => produtoReferencia.Descricao),
                        DetachedCriteria.New(() => produtoReferencia.Produto.Id == produtoEstoque.ProdutoEmbalagem.Produto.Id),
                        OrderBy.NewArray(OrderByDesc.New(() => produtoReferencia.Padrao), OrderByDesc.New(() => produtoReferencia.DataHora)),
                        max: 1).FirstOrDefault();
                }

                //Carrega textbox referência produto na compra do fornecedor.
                if (produtoReferencia != null)
                {
                    // The reference text is later saved as the item's CodigoProduto in
                    // btnConfirmarProduto_Click.
                    txtProdutoReferencia.SetTextValue(produtoReferencia.Descricao);
                }
                else
                {
                    txtProdutoReferencia.SetTextValue("");
                }

                //Realiza search entity.
                txtProdutoEstoque.SearchEntityWithoutSearch<ProdutoEstoqueVO>(produtoEstoque);

                //Carrega valores.
                txtProdutoPreco.SetTextValue(produtoEstoque.ProdutoEmbalagem.PrecoCompra);
                // The unit comes from the package, so the user normally does not pick it.
                txtProdutoUnidade.SearchEntity(produtoEstoque.ProdutoEmbalagem.ProdutoUnidade);
                // Quantity starts at 1, so the gross price equals the purchase price.
                txtProdutoQuantidade.SetTextValue(1);
                // GetPrecoLiquido reads the price, quantity and discount fields as they stand at
                // this point.
                txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
                txtProdutoDescontoPercentual.SetTextValue(0);
                txtProdutoDescontoValor.SetTextValue(0);
                txtProdutoFretePercentual.SetTextValue(0);
                txtProdutoFreteValor.SetTextValue(0);

                //Carrega dados da última nota fiscal do produto.
                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // Finds the newest supplier invoice item for this package by launch date, limited
                // to one row.
                notaFiscalFornecedorItem = EntityUtils.GetAll(
                    notaFiscalFornecedorItem,
                    ExpressionList.New(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento, () => notaFiscalFornecedorItem.ValorUnitarioBruto, () => notaFiscalFornecedorItem.Quantidade),
                    DetachedCriteria.New(() => notaFiscalFornecedorItem.ProdutoEmbalagem.Id == produtoEstoque.ProdutoEmbalagem.Id),
                    orderBy: OrderByDesc.New(() => notaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento),
                    max: 1).FirstOrDefault();

                // With no earlier invoice, the last-invoice fields keep whatever they held before.
                if (notaFiscalFornecedorItem != null)
                {
                    txtProdutoDataUltimaNota.SetTextValue(notaFiscalFornecedorItem.NotaFiscalFornecedor.DataLancamento);
                    txtProdutoQtdeComprada.SetTextValue(notaFiscalFornecedorItem.Quantidade);
                    // The last unit price is rounded to two decimal places for display.
                    txtProdutoUltimoPreco.SetTextValue(MathUtils.RoundD(notaFiscalFornecedorItem.ValorUnitarioBruto, 2));
                }

                // Current stock comes from the stock row, so it is the stock of the company used
                // by the lookup pre-filter.
                txtProdutoEstoqueAtual.SetTextValue(produtoEstoque.EstoqueAtual);
            }
            catch (Exception exception)
            {
                // Clears the window so a rejected package cannot be confirmed with stale values.
                LimparValoresTributos();
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Realiza o clear dos valores controles.
        /// </summary>
        private void LimparValoresTributos()
        {
            // ClearTexts empties the lookup and its description; the numeric fields are reset to
            // zero below.
            txtProdutoEstoque.ClearTexts();
            txtProdutoUnidade.ClearTexts();
            txtProdutoQuantidade.SetTextValue(0);
            txtProdutoPreco.SetTextValue(0);
            txtProdutoDescontoPercentual.SetTextValue(0);
            txtProdutoDescontoValor.SetTextValue(0);
            txtProdutoPrecoLiquido.SetTextValue(0);
            txtProdutoFretePercentual.SetTextValue(0);
            txtProdutoFreteValor.SetTextValue(0);
            // Focus returns to the package field so another product can be chosen at once.
            txtProdutoEstoque.Focus();
        }

        /// <summary>
        /// Trata o evento do botão Incluir Item - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            //Limpa os campos.
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);

            //Exibe window produto.
            this.windowProduto.Show();
        }

        /// <summary>
        /// Trat o evento do botão Editar Item - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        public void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            //Verifica se a linha foi selecionada se sim abre a pop-up para edição, se não dá aviso.
            RowSelectionModel rowSelectionModel = this.gridPedidoItens.RowSelecionModel;
            // A negative SelectedIndex means no row is selected.
            if (rowSelectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            PedidoCompraItemVO pedidoCompraItem = new PedidoCompraItemVO();
            // Loads the selected item by its record id with the fields shown in the window,
            // including frete values.
            pedidoCompraItem = EntityUtils.FillEntity(pedidoCompraItem, rowSelectionModel.SelectedRecordID,
                ExpressionList.New(() => pedidoCompraItem.ProdutoEmbalagem.Id,
                    () => pedidoCompraItem.CodigoProduto,
                    () => pedidoCompraItem.Quantidade,
                    () => pedidoCompraItem.ValorUnitarioBruto,
                    () => pedidoCompraItem.DescontoProdutoPercentual,
                    () => pedidoCompraItem.DescontoProdutoValor,
                    () => pedidoCompraItem.ValorTotalLiquido,
                    () => pedidoCompraItem.FreteValor,
                    () => pedidoCompraItem.FretePercentual
                    ));

            // A filled hidden key makes btnConfirmarProduto_Click update this item and makes
            // ValidarProduto skip its duplicate lookup.
            hiddenProdutoPrimaryKey.StatelessValue = EncryptUtils.Encrypt(pedidoCompraItem.PrimaryKey);
            ProdutoEstoqueVO produtoEstoqueVO = new ProdutoEstoqueVO();
            // A stock row is rebuilt from the item's package and the order's company so the lookup
            // can display it.
            produtoEstoqueVO.ProdutoEmbalagem = pedidoCompraItem.ProdutoEmbalagem;
            produtoEstoqueVO.Empresa = pedidoCompraItem.PedidoCompra.Empresa;
            // SearchEntity fills the package field and description from the rebuilt stock row.
            txtProdutoEstoque.SearchEntity(produtoEstoqueVO);
            txtProdutoReferencia.SetTextValue(pedidoCompraItem.CodigoProduto);
            txtProdutoQuantidade.SetTextValue(pedidoCompraItem.Quantidade);
            txtProdutoPreco.SetTextValue(pedidoCompraItem.ValorUnitarioBruto);
            txtProdutoDescontoPercentual.SetTextValue(pedidoCompraItem.DescontoProdutoPercentual);
            txtProdutoDescontoValor.SetTextValue(pedidoCompraItem.DescontoProdutoValor);
            // The net price field receives the item's total net value, which is what confirm saves
            // back as ValorTotalLiquido.
            txtProdutoPrecoLiquido.SetTextValue(pedidoCompraItem.ValorTotalLiquido);

            //Valores de frete.
            txtProdutoFreteValor.SetTextValue(pedidoCompraItem.FreteValor);
            txtProdutoFretePercentual.SetTextValue(pedidoCompraItem.FretePercentual);

            //Exibe window produto.
            ControlUtils.Call(ExtHelper.Show(this.windowProduto) + ExtHelper.SetFocus(this.txtProdutoEstoque));
        }


        /// <summary>
        /// Trat o evento do botão Excluir Item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        public void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            //Verifica se a linha foi selecionada se sim abre a pop-up para edição, se não dá aviso.
            RowSelectionModel rowSelectionModel = this.gridPedidoItens.RowSelecionModel;
            // Errors here are shown with ShowApplicationError rather than the plain message box.
            try
            {
                //Campos ocultos de confirmação de exclusão.
                Boolean confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                // A cancelled confirmation returns silently with nothing deleted.
                if (!confirmaExclusao)
                {
                    return;
                }

                //Verifica seleção do grid.
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The delete runs in its own transaction and is rolled back if it fails.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        //Cria o objeto pedido de saida item.
                        PedidoCompraItemVO pedidoCompraItem = new PedidoCompraItemVO();
                        // Only the Id of the selected row is loaded, which is enough for the
                        // delete.
                        pedidoCompraItem = gridPedidoItens.GetSelectedEntity<PedidoCompraItemVO>(ExpressionList.New(() => pedidoCompraItem.Id));

                        //Exclui item.
                        entityManager.Delete(pedidoCompraItem);

                        //Salva entidades.
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the error reaches the outer catch and the
                        // grid is not reloaded.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                //Apaga chaves ocultas.
                hiddenProdutoPrimaryKey.SetValueCall(string.Empty);

                //Recarrega totais.
                CalcularTotaisNormal(PedidoCompra);

                //Recarrega grid.
                gridPedidoItens.Reload();

                //Mensagem de sucesso.
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Trata o evento do botão Adicionar Produto do Fornecedor.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        public void menuIncluirProdutoFornecedor_Click(object sender, DirectEventArgs e)
        {
            // Adds a product chosen on the supplier tab by opening the normal item window with
            // that package.
            try
            {
                // The selection is read from the supplier-products grid, not from the order items
                // grid.
                RowSelectionModel rowSelectionModel = this.gridProdutosFornecedor.RowSelecionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                ProdutoFornecedorVW produtoFornecedor = new ProdutoFornecedorVW();
                // Loads the person, package and supplier description of the selected supplier
                // product.
                produtoFornecedor = EntityUtils.FillEntity(produtoFornecedor, rowSelectionModel.SelectedRecordID,
                    ExpressionList.New(() => produtoFornecedor.Pessoa, () => produtoFornecedor.ProdutoEmbalagem, () => produtoFornecedor.Descricao));

                // The stock row is built by hand with the package id, the supplier's description
                // and the logged company.
                ProdutoEstoqueVO produtoEstoqueVO = new ProdutoEstoqueVO();
                produtoEstoqueVO.ProdutoEmbalagem = new ProdutoEmbalagemVO();
                produtoEstoqueVO.ProdutoEmbalagem.Id = produtoFornecedor.ProdutoEmbalagem.Id;
                produtoEstoqueVO.ProdutoEmbalagem.Descricao = produtoFornecedor.Descricao;
                // The logged company is used here, while editing an item uses the order's company.
                produtoEstoqueVO.Empresa = PageUtils.GetEmpresaLogada(this);

                //Limpa campos da window.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);

                // Carrega os valores da embalagem.
                txtProdutoEstoque.SearchEntity(produtoEstoqueVO);

                //Exibe window de produto.
                ControlUtils.Call(ExtHelper.Show(this.windowProduto) + ExtHelper.SetFocus(this.txtProdutoEstoque));

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        #endregion

        #region Blur

        /// <summary>
        /// Add as executações dos eventos blur dos campos.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            // Quantity and price both recompute only the net price.
            txtProdutoQuantidade.AddBlur(this.txtProdutoQuantidade_Blur);
            txtProdutoPreco.AddBlur(this.txtProdutoPreco_Blur);
            txtProdutoDescontoPercentual.AddBlur(this.txtProdutoDescontoPercentual_Blur);
            txtProdutoDescontoValor.AddBlur(this.txtProdutoDescontoValor_Blur);
            txtProdutoFretePercentual.AddBlur(this.txtProdutoFretePercentual_Blur);
            txtProdutoFreteValor.AddBlur(this.txtProdutoFreteValor_Blur);
            txtProdutoPrecoLiquido.AddBlur(this.txtProdutoPrecoLiquido_Blur);
            // The header discount fields are wired here too, though they belong to the discount
            // panel rather than the item window.
            txtDescontoPercentual.AddBlur(this.txtDescontoPercentual_Blur);
            txtDescontoValor.AddBlur(this.txtDescontoValor_Blur);
        }

        //Retorna o preço com desconto.
        private Decimal GetPrecoLiquido()
        {
            // Net price is gross minus the discount value; freight is not part of it. For example,
            // price 10, quantity 3 and discount 5 give 30 - 5 = 25.
            return this.GetPrecoBruto() - this.txtProdutoDescontoValor.GetDecimalValue();
        }

        //Retorna o preco total.
        private Decimal GetPrecoBruto()
        {
            // Gross is price times quantity for the whole line, not per unit.
            return this.txtProdutoPreco.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue();
        }

        //Retorna o percentual de desconto do produto.
        private Decimal GetProdutoDescontoPercentual()
        {
            // Derived from the discount value. For example, 5 over a gross of 30 gives 5 × 100 /
            // 30, about 16.67.
            Decimal descontoValor = this.txtProdutoDescontoValor.GetDecimalValue();
            Decimal precoBruto = GetPrecoBruto();
            // A gross that is not positive returns zero instead of dividing.
            if (precoBruto > 0)
            {
                return descontoValor * 100 / precoBruto;
            }
            return 0;
        }

        //Retorna o percentual de frete do produto.
        private Decimal GetProdutoFretePercentual()
        {
            // Same formula as the discount percent, applied to the freight value.
            Decimal freteValor = this.txtProdutoFreteValor.GetDecimalValue();
            Decimal precoBruto = GetPrecoBruto();
            if (precoBruto > 0)
            {
                return freteValor * 100 / precoBruto;
            }
            return 0;
        }

        /// <summary>
        /// Trat o evento que recalcula o preço liquido -  campo Quantidade quando perder o foco - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoQuantidade_Blur(object sender, DirectEventArgs e)
        {
            // Changing quantity keeps the discount value and recomputes net. For example, price
            // 10, quantity 4, discount 5 give 35.
            this.txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
        }

        /// <summary>
        /// Trat o evento que recalcula o preço liquido - campo Preço quando perder o foco - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoPreco_Blur(object sender, DirectEventArgs e)
        {
            // Changing price also keeps the discount value fixed.
            this.txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
        }

        /// <summary>
        /// Trat o evento que recalcula o desconto do produto ao perder o foco -  campo Preço líquido - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoPrecoLiquido_Blur(object sender, DirectEventArgs e)
        {
            // A net price typed below gross becomes a discount value; the discount percent is not
            // recomputed here.
            Decimal precoLiquido = this.txtProdutoPrecoLiquido.GetDecimalValue();
            if (precoLiquido < GetPrecoBruto())
            {
                // For example, gross 30 and net 24 set the discount value to 6. A net at or above
                // gross leaves the discount unchanged.
                this.txtProdutoDescontoValor.SetTextValue(GetPrecoBruto() - precoLiquido);
            }
        }

        /// <summary>
        /// Trat o evento que recalcula o desconto percentual do produto ao perder o foco -  campo Desconto Percentual - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoDescontoPercentual_Blur(object sender, DirectEventArgs e)
        {
            // Percent to value over the gross line. For example, 10 percent of price 10 × quantity
            // 3 gives 3, and the net becomes 27.
            this.txtProdutoDescontoValor.SetTextValue(this.txtProdutoDescontoPercentual.GetDecimalValue() / 100 * (this.txtProdutoPreco.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue()));
            this.txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
        }

        /// <summary>
        /// Trat o evento que recalcula o desconto percentual e o preço líquido
        /// do produto ao perder o foco -  campo Valor após desconto - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoDescontoValor_Blur(object sender, DirectEventArgs e)
        {
            // Net is recomputed first, then the percent is derived from the new discount value.
            this.txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
            this.txtProdutoDescontoPercentual.SetTextValue(GetProdutoDescontoPercentual());
        }

        //Recalcula o valor do frete do produto ao perder o foco.
        private void txtProdutoFretePercentual_Blur(object sender, DirectEventArgs e)
        {

            // For example, 5 percent over a gross of 30 sets the freight value to 1.5; net is
            // recomputed, but since freight is not in GetPrecoLiquido the net does not change from
            // it.
            this.txtProdutoFreteValor.SetTextValue(this.txtProdutoFretePercentual.GetDecimalValue() / 100 * (this.txtProdutoPreco.GetDecimalValue() * this.txtProdutoQuantidade.GetDecimalValue()));
            this.txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
        }

        /// <summary>
        /// Trata o evento que recalcula o percentual de frete e o preço líquido
        /// do produto ao perder o foco -  campo Valor do frete - {WindowConsultaProduto}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoFreteValor_Blur(object sender, DirectEventArgs e)
        {
            // Freight value to percent over the gross, with net recomputed alongside.
            this.txtProdutoPrecoLiquido.SetTextValue(GetPrecoLiquido());
            this.txtProdutoFretePercentual.SetTextValue(GetProdutoFretePercentual());
        }

        /// <summary>
        /// Hides the window first and then clears its fields, so the next opening starts empty.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            this.windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
        }



        /// <summary>
        /// Validates the item window and returns an existing item of this order with the same
        /// package when a new line is being added, letting confirm update that row instead of
        /// inserting a second one. Returns null otherwise, and throws on invalid input.
        /// </summary>
        private PedidoCompraItemVO ValidarProduto()
        {
            try
            {
                //Valida unidade.
                ProdutoUnidadeVO unidade = txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>();
                // The unit is required even for a package from the catalogue.
                if (unidade == null)
                {
                    throw new Exception("Selecione a unidade do produto.");
                }

                //Valida se a embalagem existe, caso contrário valida preenchimento manual de campos.
                ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();
                // An empty field or a missing ProdutoEmbalagem leaves the package null, which is
                // what signals a manual item.
                ProdutoEmbalagemVO produtoEmbalagem = txtProdutoEstoque.GetEntity<ProdutoEstoqueVO>(ExpressionList.NewArray(() => produtoEstoque.ProdutoEmbalagem))?.ProdutoEmbalagem;
                // A catalogue package or, for a manual item, a reference or a description must be
                // filled; the manual item is rejected only when both are empty.
                if (produtoEmbalagem == null && (this.txtProdutoReferencia.Text.IsEmpty() && this.txtProdutoDescricao.Text.IsEmpty()))
                {
                    throw new Exception("Selecione um produto ou insira uma referência e uma descrição.");
                }

                //Valida quantidade.
                Decimal quantidade = this.txtProdutoQuantidade.GetDecimalValue();
                // Zero quantity is refused because the unit net value is the total divided by
                // quantity.
                if (quantidade == 0)
                {
                    throw new Exception("A quantidade deve ser maior que zero.");
                }

                //Realiza verificação que pode existir produtos com mesma referencia para mesma empresa e fornecedor.
                if (produtoEmbalagem != null && EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)).IsEmpty())
                {
                    // Sets the key on the PedidoCompra property so the query below can use its Id
                    // and company id.
                    PedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                    PedidoCompraItemVO pedidoItem = new PedidoCompraItemVO();
                    // Finds items of this order and company with the same package.
                    IList<PedidoCompraItemVO> resultado = EntityUtils.GetAll(
                        pedidoItem,
                        ExpressionList.New(() => pedidoItem.Id),
                        DetachedCriteria.New(() => pedidoItem.PedidoCompra.Id == PedidoCompra.Id,
                        () => pedidoItem.PedidoCompra.Empresa.Id == PedidoCompra.Empresa.Id, () => pedidoItem.ProdutoEmbalagem.Id == produtoEmbalagem.Id));

                    // When the package is already in the order, its item is returned and its
                    // values are overwritten by the window values instead of added to them.
                    if (resultado.Count > 0)
                    {
                        PedidoCompraItemVO pedidoCompraItem = resultado.FirstOrDefault();
                        return pedidoCompraItem;
                    }
                }
                return null;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Trata o evento do botão confirmar em.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            // Validation and save errors both end in the message box at the end of this method.
            try
            {
                //Validação.
                PedidoCompraItemVO pedidoCompraItemVO = ValidarProduto();

                // The item save runs in its own transaction; totals are saved after the commit.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        //Cria o objeto pedido de saida item.
                        if (pedidoCompraItemVO == null)
                        {
                            // No existing item was found, so a new one is created.
                            pedidoCompraItemVO = new PedidoCompraItemVO();
                        }

                        //Pedido de compra.
                        PedidoCompraVO pedidoCompra = new PedidoCompraVO();
                        // The item gets a key-only order built from the hidden field.
                        pedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                        pedidoCompraItemVO.PedidoCompra = pedidoCompra;

                        // Recupera entidades.
                        ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();
                        // The null-conditional leaves the package null when the field is empty,
                        // which marks a manual item below.
                        pedidoCompraItemVO.ProdutoEmbalagem = txtProdutoEstoque.GetEntity<ProdutoEstoqueVO>(entityManager, ExpressionList.NewArray(() => produtoEstoque.ProdutoEmbalagem.Id, () => produtoEstoque.ProdutoEmbalagem.Produto.Descricao, () => produtoEstoque.ProdutoEmbalagem.Ean))?.ProdutoEmbalagem;
                        ProdutoUnidadeVO unidade = new ProdutoUnidadeVO();
                        // Only the unit Id is loaded; it is enough for the reference.
                        pedidoCompraItemVO.Unidade = txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>(ExpressionList.New(() => unidade.Id));
                        // The item's Ncm is set to a fixed text in every case.
                        pedidoCompraItemVO.Ncm = "00";

                        //Carrega ean e descrição.
                        if (pedidoCompraItemVO.ProdutoEmbalagem == null)
                        {
                            // Manual item: description and EAN come from the typed text and the
                            // item is marked NaoCadastrado.
                            pedidoCompraItemVO.Descricao = this.txtProdutoDescricao.Text;
                            pedidoCompraItemVO.Ean = this.txtProdutoReferencia.Text;
                            pedidoCompraItemVO.Tipo = PedidoCompraItemTipoEnum.NaoCadastrado;
                        }
                        else
                        {
                            // Catalogue item: description and EAN are copied from the package and
                            // its product.
                            pedidoCompraItemVO.Descricao = pedidoCompraItemVO.ProdutoEmbalagem.Produto.Descricao;
                            pedidoCompraItemVO.Ean = pedidoCompraItemVO.ProdutoEmbalagem.Ean;
                        }

                        //Carrega o código do produto.
                        pedidoCompraItemVO.CodigoProduto = this.txtProdutoReferencia.Text;

                        //quantidade.
                        pedidoCompraItemVO.Quantidade = this.txtProdutoQuantidade.GetDecimalValue();

                        //Valor bruto.
                        pedidoCompraItemVO.ValorUnitarioBruto = this.txtProdutoPreco.GetDecimalValue();

                        //Percentual de desconto.
                        pedidoCompraItemVO.DescontoProdutoPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue();

                        //Valor desconto.
                        pedidoCompraItemVO.DescontoProdutoValor = this.txtProdutoDescontoValor.GetDecimalValue();

                        //Total bruto do item.
                        pedidoCompraItemVO.ValorTotalBruto = MathUtils.RoundD(pedidoCompraItemVO.ValorUnitarioBruto * pedidoCompraItemVO.Quantidade, 2);

                        //Valor liquido.
                        pedidoCompraItemVO.ValorTotalLiquido = this.txtProdutoPrecoLiquido.GetDecimalValue();

                        //Valor unitario líquido.
                        pedidoCompraItemVO.ValorUnitarioLiquido = MathUtils.RoundD(pedidoCompraItemVO.ValorTotalLiquido / pedidoCompraItemVO.Quantidade, 2);

                        //Valor do frete.
                        pedidoCompraItemVO.FreteValor = this.txtProdutoFreteValor.GetDecimalValue();

                        //Percentual do frete.
                        pedidoCompraItemVO.FretePercentual = this.txtProdutoFretePercentual.GetDecimalValue();

                        //Persisted.
                        pedidoCompraItemVO.Persisted = true;

                        //Atualiza chave primaria caso seja uma alteração.
                        if (!EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)).IsEmpty())
                        {
                            // Editing sets the stored key and MakeLoaded, so Save updates the
                            // existing row instead of inserting.
                            pedidoCompraItemVO.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)));
                            pedidoCompraItemVO.MakeLoaded();
                        }

                        //Salva item do pedido.
                        entityManager.Save(pedidoCompraItemVO);

                        //Salva entidades.
                        entityManager.CommitTransaction();

                        //Recarrega grid.
                        this.gridPedidoItens.Reload();

                        //Salva pedido.
                        SavePedidoCompra();

                        //Limpa.
                        hiddenProdutoPrimaryKey.SetValue(null);
                        // Clearing the window after a successful save leaves it ready for the next
                        // item.
                        ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);

                        //Foco no componente.
                        this.txtProdutoEstoque.Focus();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Prepara os filtros da grid de itens.
        /// </summary>
        private void gridPedidoItens_PrepareGridFilters()
        {
            // Runs whenever the grid builds its query; without a started order no pre-filter is
            // added.
            PedidoCompraItemVW entityInstance = new PedidoCompraItemVW();
            // The hidden field value is still encrypted here; only non-emptiness is checked.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)))
            {
                // Replaces PedidoCompra with a key-only object, which later code in the same
                // request then reads.
                PedidoCompra = new PedidoCompraVO();
                PedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                gridPedidoItens.AddPreFilter(() => entityInstance.PedidoCompra.Id, PedidoCompra.Id);
                gridPedidoItens.AddPreFilter(() => entityInstance.PedidoCompra.Empresa.Id, PedidoCompra.Empresa.Id);
            }
        }

        /// <summary>
        /// Prepara a grid dos itens do pedido de compra.
        /// </summary>
        /// <param name="args"></param>
        private void gridPedidoItens_PrepareGrid(ConsultaEventArgs args)
        {
            // Columns bind to PedidoCompraItemVW, the view of the order items.
            PedidoCompraItemVW entityInstance = new PedidoCompraItemVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // The store does not load itself; the grid only shows data after Reload.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // All items of the order appear in a single page.
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tipo, new ColumnMetaData { Sortable = true, Header = "Tipo", Width = 70, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Header = "Embalagem", Width = 90, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData { Sortable = true, Header = "Ean", Width = 100, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto, new ColumnMetaData { Sortable = true, Header = "REF", Width = 110, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData { Header = "Valor Un.", Width = 80, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoProdutoValor, new ColumnMetaData { Header = "Desconto", Width = 80, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValor, new ColumnMetaData { Header = "Desc. Final", Width = 80, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Sortable = true, Header = "Qtde", Width = 70, Renderer = new DoubleRenderer("0.0000") });
            // Total uses the grid's default renderer since no renderer is given.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Sortable = true, Header = "Total", Width = 90 });
        }


        #endregion

        #endregion

        #region Aba produtos bonificados

        #region Produto Bonificado

        #region Main

        /// <summary>
        /// Configura o grid de produtos bonificados do pedido de compra.
        /// </summary>
        private void ConfigurePedidoCompraGridBonificado()
        {
            //Inicia eventos dos botões do grid.
            btnIncluirProdutoBonificado.DirectEvents.Click.Event += btnIncluirProdutoBonificado_Click;
            // Bonus grid buttons are wired the same way as in ConfigurePedidoCompraGrid.
            btnEditarProdutoBonificado.DirectEvents.Click.Event += btnEditarProdutoBonificado_Click;

            //Botão excluir item.
            this.btnExcluirProdutoBonificado.DirectEvents.Click.Event += btnExcluirProdutoBonificado_Click;
            // Same browser-side confirmation as the normal grid, bound to the bonus grid's client
            // id.
            this.btnExcluirProdutoBonificado.DirectEvents.Click.ExtraParams.Add(
                new Parameter("confirmaExclusao", "confirmaExclusao('" + gridPedidoItensBonificados.ClientID + "')", ParameterMode.Raw)
            );

            //Eventos dos botões.
            btnConfirmarProdutoBonificado.DirectClick += this.btnConfirmarProdutoBonificado_Click;
            // Confirm saves the bonus item; cancel hides and clears the bonus window.
            btnCancelarProdutoBonificado.DirectClick += this.btnCancelarProdutoBonificado_Click;
        }

        /// <summary>
        /// Carrega os valores da embalagem e ajusta os demais controles conforme a seleção.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void btnProdutoBonificadoEmbalagemCarregarValores_Click(object sender, DirectEventArgs e)
        {
            // Errors raised here are shown as a message box; CarregarValoresBonificado already
            // handles its own.
            try
            {
                //Chama método para carregar os valores.
                CarregarValoresBonificado();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Carrega os valores da embalagem e ajusta os demais controles conforme a seleção.
        /// </summary>
        /// <param name="entity"></param>
        private void CarregarValoresBonificado(IEntity entity = null)
        {
            // Errors clear the bonus window through LimparValoresTributosBonificado and show a
            // message.
            try
            {
                ProdutoEstoqueVO produtoEmbalagem = new ProdutoEstoqueVO();
                // Loads only the tax rule, unit and purchase price; no reference, last invoice or
                // stock is looked up for bonus items.
                produtoEmbalagem = txtProdutoBonificadoEmbalagem.GetEntityWithoutSearch<ProdutoEstoqueVO>(
                   ExpressionList.New(() => produtoEmbalagem.ProdutoEmbalagem.RegraTributaria.Id, () => produtoEmbalagem.ProdutoEmbalagem.ProdutoUnidade.Id, () => produtoEmbalagem.ProdutoEmbalagem.ProdutoUnidade.Descricao, () => produtoEmbalagem.ProdutoEmbalagem.ProdutoUnidade.Sigla, () => produtoEmbalagem.ProdutoEmbalagem.PrecoCompra));

                //Carrega regra tributária do produto principal.
                RegraTributariaVO regraTributaria = produtoEmbalagem.ProdutoEmbalagem.RegraTributaria;
                // A package without a tax rule is rejected, and the field is cleared before the
                // throw.
                if (regraTributaria == null)
                {
                    txtProdutoBonificadoEmbalagem.Clear();
                    throw new Exception(String.Format("Produto sem regra tributária. Produto {0:0}.", produtoEmbalagem.ProdutoEmbalagem.Produto.Id));
                }

                //Valores.
                txtProdutoBonificadoPreco.SetTextValue(produtoEmbalagem.ProdutoEmbalagem.PrecoCompra);
                // The unit is taken from the package, as in the normal window.
                txtProdutoBonificadoUnidade.SearchEntity(produtoEmbalagem.ProdutoEmbalagem.ProdutoUnidade);
                txtProdutoBonificadoQuantidade.SetTextValue(1);
                // Net price is computed from the fields as they stand at this point.
                txtProdutoBonificadoPrecoLiquido.SetTextValue(this.GetPrecoLiquidoBonificado());
                txtProdutoBonificadoDescontoPercentual.SetTextValue(0);
                txtProdutoBonificadoDescontoValor.SetTextValue(0);
                txtProdutoBonificadoFretePercentual.SetTextValue(0);
                txtProdutoBonificadoFreteValor.SetTextValue(0);

                //Foco.
                ControlUtils.Call(ExtHelper.SetFocus(this.txtProdutoBonificadoEmbalagem));
            }
            catch (Exception exception)
            {
                // Clears the bonus window so rejected values cannot be confirmed.
                LimparValoresTributosBonificado();
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Realiza o clear dos valores controles.
        /// </summary>
        private void LimparValoresTributosBonificado()
        {
            // Same reset as LimparValoresTributos, applied to the bonus fields.
            txtProdutoBonificadoEmbalagem.ClearTexts();
            txtProdutoBonificadoUnidade.ClearTexts();
            txtProdutoBonificadoQuantidade.SetTextValue(0);
            txtProdutoBonificadoPreco.SetTextValue(0);
            txtProdutoBonificadoDescontoPercentual.SetTextValue(0);
            txtProdutoBonificadoDescontoValor.SetTextValue(0);
            txtProdutoBonificadoPrecoLiquido.SetTextValue(0);
            txtProdutoBonificadoFretePercentual.SetTextValue(0);
            txtProdutoBonificadoFreteValor.SetTextValue(0);
            txtProdutoBonificadoEmbalagem.Focus();
        }

        /// <summary>
        /// Trat o evento do botão Incluir Item - {WindowConsultaProdutoBonificado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void btnIncluirProdutoBonificado_Click(object sender, DirectEventArgs e)
        {
            //Limpa os campos.
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProdutoBonificado);

            //Exibe window produto.
            this.windowProdutoBonificado.Show();
        }

        /// <summary>
        /// Trat o evento do botão Editar Item - {WindowConsultaProdutoBonificado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        public void btnEditarProdutoBonificado_Click(object sender, DirectEventArgs e)
        {
            //Verifica se a linha foi selecionada se sim abre a pop-up para edição, se não dá aviso.
            RowSelectionModel rowSelectionModel = this.gridPedidoItensBonificados.RowSelecionModel;
            // A negative SelectedIndex means no row is selected.
            if (rowSelectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            PedidoCompraItemBonificadoVO pedidoCompraItemBonificado = new PedidoCompraItemBonificadoVO();
            // Fills the bonus item from the selected record id without an expression list.
            pedidoCompraItemBonificado = EntityUtils.FillEntity(pedidoCompraItemBonificado, rowSelectionModel.SelectedRecordID);

            // A filled hidden key makes btnConfirmarProdutoBonificado_Click update this row
            // instead of inserting.
            hiddenProdutoBonificadoPrimaryKey.StatelessValue = EncryptUtils.Encrypt(pedidoCompraItemBonificado.PrimaryKey);
            // The package is filled and passed to the field as its value.
            txtProdutoBonificadoEmbalagem.SetTextValue(EntityUtils.FillEntity(pedidoCompraItemBonificado.ProdutoEmbalagem, (string)null));
            txtProdutoBonificadoQuantidade.SetTextValue(pedidoCompraItemBonificado.Quantidade);
            txtProdutoBonificadoPreco.SetTextValue(pedidoCompraItemBonificado.ValorUnitarioBruto);
            txtProdutoBonificadoDescontoPercentual.SetTextValue(pedidoCompraItemBonificado.DescontoProdutoPercentual);
            txtProdutoBonificadoDescontoValor.SetTextValue(pedidoCompraItemBonificado.DescontoProdutoValor);
            txtProdutoBonificadoPrecoLiquido.SetTextValue(pedidoCompraItemBonificado.ValorTotalLiquido);

            //Valores de frete.
            txtProdutoBonificadoFreteValor.SetTextValue(pedidoCompraItemBonificado.FreteValor);
            txtProdutoBonificadoFretePercentual.SetTextValue(pedidoCompraItemBonificado.FretePercentual);

            //Exibe window produto.
            ControlUtils.Call(ExtHelper.Show(this.windowProdutoBonificado) + ExtHelper.SetFocus(this.txtProdutoBonificadoEmbalagem));
        }


        /// <summary>
        /// Trat o evento do botão Excluir Item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        public void btnExcluirProdutoBonificado_Click(object sender, DirectEventArgs e)
        {
            //Verifica se a linha foi selecionada se sim abre a pop-up para edição, se não dá aviso.
            RowSelectionModel rowSelectionModel = this.gridPedidoItensBonificados.RowSelecionModel;
            // Errors are shown with ShowApplicationError, as in the normal delete.
            try
            {
                //Campos ocultos de confirmação de exclusão.
                Boolean confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!confirmaExclusao)
                {
                    return;
                }

                //Verifica seleção do grid.
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The delete runs in its own transaction.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        //Cria o objeto pedido de saida item.
                        PedidoCompraItemBonificadoVO pedidoCompraItemBonificado = gridPedidoItensBonificados.GetSelectedEntity<PedidoCompraItemBonificadoVO>();

                        //Exclui item.
                        entityManager.Delete(pedidoCompraItemBonificado);

                        //Salva entidades.
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows; the grid is not reloaded in that case.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                //Apaga chaves ocultas.
                hiddenProdutoBonificadoPrimaryKey.SetValueCall(string.Empty);

                //Recarrega totais.
                CalcularTotaisNormal(PedidoCompra);

                //Recarrega grid.
                gridPedidoItensBonificados.Reload();

                //Mensagem de sucesso.
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
        #endregion
        #region Blur

        /// <summary>
        /// Add as executações dos eventos blur dos campos.
        /// </summary>
        private void InitializeProdutoBonificadoControlBlurEvents()
        {
            // Same recalculations as the normal window, using the bonus fields.
            txtProdutoBonificadoQuantidade.AddBlur(this.txtProdutoBonificadoQuantidade_Blur);
            txtProdutoBonificadoPreco.AddBlur(this.txtProdutoBonificadoPreco_Blur);
            txtProdutoBonificadoDescontoPercentual.AddBlur(this.txtProdutoBonificadoDescontoPercentual_Blur);
            txtProdutoBonificadoDescontoValor.AddBlur(this.txtProdutoBonificadoDescontoValor_Blur);
            txtProdutoBonificadoFretePercentual.AddBlur(this.txtProdutoBonificadoFretePercentual_Blur);
            txtProdutoBonificadoFreteValor.AddBlur(this.txtProdutoBonificadoFreteValor_Blur);
            txtProdutoBonificadoPrecoLiquido.AddBlur(this.txtProdutoBonificadoPrecoLiquido_Blur);
        }

        //Retorna o preço com desconto.
        private Decimal GetPrecoLiquidoBonificado()
        {
            // Net is gross minus discount value; freight is not included.
            return this.GetPrecoBrutoBonificado() - this.txtProdutoBonificadoDescontoValor.GetDecimalValue();
        }

        //Retorna o preco total.
        private Decimal GetPrecoBrutoBonificado()
        {
            // Gross is price times quantity of the whole line.
            return this.txtProdutoBonificadoPreco.GetDecimalValue() * this.txtProdutoBonificadoQuantidade.GetDecimalValue();
        }

        //Retorna o percentual de desconto do produto.
        private Decimal GetProdutoDescontoPercentualBonificado()
        {
            // Percent from value, zero when gross is not positive. For example, 2 over 20 gives
            // 10.
            Decimal descontoValor = this.txtProdutoBonificadoDescontoValor.GetDecimalValue();
            Decimal precoBruto = GetPrecoBrutoBonificado();
            if (precoBruto > 0)
            {
                return descontoValor * 100 / precoBruto;
            }
            return 0;
        }

        //Retorna o percentual de frete do produto.
        private Decimal GetProdutoFretePercentualBonificado()
        {
            // Freight percent over the gross, with the same zero guard.
            Decimal freteValor = this.txtProdutoBonificadoFreteValor.GetDecimalValue();
            Decimal precoBruto = GetPrecoBrutoBonificado();
            if (precoBruto > 0)
            {
                return freteValor * 100 / precoBruto;
            }
            return 0;
        }

        /// <summary>
        /// Trat o evento que recalcula o preço liquido -  campo Quantidade quando perder o foco - {WindowConsultaProdutoBonficado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoBonificadoQuantidade_Blur(object sender, DirectEventArgs e)
        {
            // Quantity change keeps the discount value and recomputes net.
            this.txtProdutoBonificadoPrecoLiquido.SetTextValue(GetPrecoLiquidoBonificado());
        }

        /// <summary>
        /// Trat o evento que recalcula o preço liquido - campo Preço quando perder o foco - {WindowConsultaProdutoBonficado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoBonificadoPreco_Blur(object sender, DirectEventArgs e)
        {
            // Price change keeps the discount value and recomputes net.
            this.txtProdutoBonificadoPrecoLiquido.SetTextValue(GetPrecoLiquidoBonificado());
        }

        /// <summary>
        /// Trat o evento que recalcula o desconto do produto ao perder o foco -  campo Preço líquido - {WindowConsultaProdutoBonficado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoBonificadoPrecoLiquido_Blur(object sender, DirectEventArgs e)
        {
            // A net price below gross becomes a discount value, for example gross 20 and net 15
            // give 5; otherwise nothing changes.
            Decimal precoLiquido = this.txtProdutoBonificadoPrecoLiquido.GetDecimalValue();
            if (precoLiquido < GetPrecoBrutoBonificado())
            {
                this.txtProdutoBonificadoDescontoValor.SetTextValue(GetPrecoBrutoBonificado() - precoLiquido);
            }
        }

        /// <summary>
        /// Trat o evento que recalcula o desconto percentual do produto ao perder o foco -  campo Desconto Percentual - {WindowConsultaProdutoBonficado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoBonificadoDescontoPercentual_Blur(object sender, DirectEventArgs e)
        {
            // Percent to value over the gross line, for example 25 percent of 20 gives 5, then net
            // is recomputed.
            this.txtProdutoBonificadoDescontoValor.SetTextValue(this.txtProdutoBonificadoDescontoPercentual.GetDecimalValue() / 100 * (this.txtProdutoBonificadoPreco.GetDecimalValue() * this.txtProdutoBonificadoQuantidade.GetDecimalValue()));
            this.txtProdutoBonificadoPrecoLiquido.SetTextValue(GetPrecoLiquidoBonificado());
        }

        /// <summary>
        /// Trat o evento que recalcula o desconto percentual e o preço líquido
        /// do produto ao perder o foco -  campo Valor após desconto - {WindowConsultaProdutoBonficado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoBonificadoDescontoValor_Blur(object sender, DirectEventArgs e)
        {
            // Net is recomputed first, then the percent follows from the discount value.
            this.txtProdutoBonificadoPrecoLiquido.SetTextValue(GetPrecoLiquidoBonificado());
            this.txtProdutoBonificadoDescontoPercentual.SetTextValue(GetProdutoDescontoPercentualBonificado());
        }

        //Recalcula o valor do frete do produto ao perder o foco.
        private void txtProdutoBonificadoFretePercentual_Blur(object sender, DirectEventArgs e)
        {
            // Freight percent to value; net does not include freight.
            this.txtProdutoBonificadoFreteValor.SetTextValue(this.txtProdutoBonificadoFretePercentual.GetDecimalValue() / 100 * (this.txtProdutoBonificadoPreco.GetDecimalValue() * this.txtProdutoBonificadoQuantidade.GetDecimalValue()));
            this.txtProdutoBonificadoPrecoLiquido.SetTextValue(GetPrecoLiquidoBonificado());
        }

        /// <summary>
        /// Trat o evento que recalcula o percentual de frete e o preço líquido
        /// do produto ao perder o foco -  campo Valor do frete - {WindowConsultaProdutoBonficado}.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void txtProdutoBonificadoFreteValor_Blur(object sender, DirectEventArgs e)
        {
            // Freight value to percent, with net recomputed.
            this.txtProdutoBonificadoPrecoLiquido.SetTextValue(GetPrecoLiquidoBonificado());
            this.txtProdutoBonificadoFretePercentual.SetTextValue(GetProdutoFretePercentualBonificado());
        }

        /// <summary>
        /// Hides first, then clears, so the next opening starts empty.
        /// </summary>
        private void btnCancelarProdutoBonificado_Click(object sender, DirectEventArgs e)
        {
            this.windowProdutoBonificado.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProdutoBonificado);
        }

        /// <summary>
        /// Valida produto bonificado.
        /// </summary>
        private void ValidarProdutoBonificado()
        {
            // Unlike ValidarProduto, this returns nothing and does no duplicate lookup, so each
            // confirm without a hidden key inserts a new bonus row.
            try
            {
                //Valida unidade.
                ProdutoUnidadeVO unidade = txtProdutoBonificadoUnidade.GetEntity<ProdutoUnidadeVO>();
                if (unidade == null)
                {
                    throw new Exception("Selecione a unidade do produto.");
                }

                //Valida se a embalagem existe, caso contrário valida preenchimento manual de campos.
                ProdutoEstoqueVO produtoEmbalagem = txtProdutoBonificadoEmbalagem.GetEntity<ProdutoEstoqueVO>();
                // A package or a typed reference or description must be present.
                if (produtoEmbalagem == null && (this.txtProdutoBonificadoReferencia.Text.IsEmpty() && this.txtProdutoBonificadoDescricao.Text.IsEmpty()))
                {
                    throw new Exception("Selecione um produto ou insira uma referência e uma descrição.");
                }

                //Valida quantidade.
                Decimal quantidade = this.txtProdutoBonificadoQuantidade.GetDecimalValue();
                // Zero quantity is refused because the unit net value divides by it.
                if (quantidade == 0)
                {
                    throw new Exception("A quantidade deve ser maior que zero.");
                }
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// Trata o evento do botão confirmar em.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DirectEventArgs"/> instance containing the event data.</param>
        private void btnConfirmarProdutoBonificado_Click(object sender, DirectEventArgs e)
        {
            // Validation and save errors end in the message box at the end of this method.
            try
            {
                //Validação.
                ValidarProdutoBonificado();

                // The bonus item save runs in its own transaction.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        //Pedido de Compra e item bonificado.
                        PedidoCompra = new PedidoCompraVO();
                        // A new bonus item is created every time; editing is told apart only by
                        // the hidden key below.
                        PedidoCompraItemBonificadoVO pedidoCompraItemBonificado = new PedidoCompraItemBonificadoVO();

                        PedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                        // The order is filled through the same entity manager as the save.
                        PedidoCompra = PedidoCompra.FillEntity(entityManager);
                        pedidoCompraItemBonificado.PedidoCompra = PedidoCompra;

                        // Recupera entidades.
                        ProdutoEstoqueVO produtoEstoque = new ProdutoEstoqueVO();
                        // Loads the package id, product description and EAN from the selected
                        // stock row.
                        pedidoCompraItemBonificado.ProdutoEmbalagem = txtProdutoBonificadoEmbalagem.GetEntity<ProdutoEstoqueVO>(entityManager, ExpressionList.NewArray(() => produtoEstoque.ProdutoEmbalagem.Id, () => produtoEstoque.ProdutoEmbalagem.Produto.Descricao, () => produtoEstoque.ProdutoEmbalagem.Ean)).ProdutoEmbalagem;
                        pedidoCompraItemBonificado.Unidade = txtProdutoBonificadoUnidade.GetEntity<ProdutoUnidadeVO>();
                        // The bonus item gets the same fixed Ncm text as normal items.
                        pedidoCompraItemBonificado.Ncm = "00";

                        //Carrega ean e código do produto.
                        if (pedidoCompraItemBonificado.ProdutoEmbalagem == null)
                        {
                            pedidoCompraItemBonificado.Descricao = this.txtProdutoBonificadoDescricao.Text;
                            pedidoCompraItemBonificado.Ean = this.txtProdutoBonificadoReferencia.Text;
                            pedidoCompraItemBonificado.Tipo = PedidoCompraItemTipoEnum.NaoCadastrado;
                        }
                        else
                        {
                            pedidoCompraItemBonificado.Descricao = pedidoCompraItemBonificado.ProdutoEmbalagem.Produto.Descricao;
                            pedidoCompraItemBonificado.Ean = pedidoCompraItemBonificado.ProdutoEmbalagem.Ean;
                            // Catalogue bonus items take the package id as their product code,
                            // converted to double.
                            pedidoCompraItemBonificado.CodigoProduto = ConvertibleUtils.ToDouble(pedidoCompraItemBonificado.ProdutoEmbalagem.Id);
                        }

                        //quantidade.
                        pedidoCompraItemBonificado.Quantidade = this.txtProdutoBonificadoQuantidade.GetDecimalValue();

                        //Valor bruto.
                        pedidoCompraItemBonificado.ValorUnitarioBruto = this.txtProdutoBonificadoPreco.GetDecimalValue();

                        //Percentual de desconto.
                        pedidoCompraItemBonificado.DescontoProdutoPercentual = this.txtProdutoBonificadoDescontoPercentual.GetDecimalValue();

                        //Valor desconto.
                        pedidoCompraItemBonificado.DescontoProdutoValor = this.txtProdutoBonificadoDescontoValor.GetDecimalValue();

                        //Total bruto do item.
                        pedidoCompraItemBonificado.ValorTotalBruto = MathUtils.RoundD(pedidoCompraItemBonificado.ValorUnitarioBruto * pedidoCompraItemBonificado.Quantidade, 2);

                        //Valor liquido.
                        pedidoCompraItemBonificado.ValorTotalLiquido = this.txtProdutoBonificadoPrecoLiquido.GetDecimalValue();
                        // Unit net value is the total divided by quantity, rounded to two places;
                        // for example 25 over 3 gives 8.33.
                        pedidoCompraItemBonificado.ValorUnitarioLiquido = MathUtils.RoundD(pedidoCompraItemBonificado.ValorTotalLiquido / pedidoCompraItemBonificado.Quantidade, 2);

                        //Valor do frete.
                        pedidoCompraItemBonificado.FreteValor = this.txtProdutoBonificadoFreteValor.GetDecimalValue();

                        //Percentual do frete.
                        pedidoCompraItemBonificado.FretePercentual = this.txtProdutoBonificadoFretePercentual.GetDecimalValue();

                        //Persisted.
                        pedidoCompraItemBonificado.Persisted = true;

                        //Atualiza chave primaria caso seja uma alteração.
                        if (!EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenProdutoBonificadoPrimaryKey.StatelessValue)).IsEmpty())
                        {
                            // Editing sets the stored key and MakeLoaded so the save updates the
                            // existing row.
                            pedidoCompraItemBonificado.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenProdutoBonificadoPrimaryKey.StatelessValue)));
                            pedidoCompraItemBonificado.MakeLoaded();
                        }

                        //Salva item.
                        entityManager.Save(pedidoCompraItemBonificado);

                        //Salva entidades.
                        entityManager.CommitTransaction();

                        //Recarrega grid.
                        gridPedidoItensBonificados.Reload();

                        //Salva pedido.
                        SavePedidoCompra();

                        //Limpa.
                        hiddenProdutoBonificadoPrimaryKey.SetValue(null);
                        // Clears the bonus window so it is ready for the next entry.
                        ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProdutoBonificado);

                        //Foco no componente.
                        txtProdutoBonificadoEmbalagem.Focus();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Prepara os filtros da grid bonificada.
        /// </summary>
        private void gridPedidoItensBonificados_PrepareGridFilters()
        {
            // Builds the bonus grid pre-filters from the order key when present.
            PedidoCompraItemBonificadoVW entityInstance = new PedidoCompraItemBonificadoVW();
            // Nothing is filtered while no order has been started.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)))
            {
                // Replaces PedidoCompra with a key-only object, as the normal grid filters do.
                PedidoCompra = new PedidoCompraVO();
                PedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                gridPedidoItensBonificados.AddPreFilter(() => entityInstance.PedidoCompra.Id, PedidoCompra.Id);
                gridPedidoItensBonificados.AddPreFilter(() => entityInstance.PedidoCompra.Empresa.Id, PedidoCompra.Empresa.Id);
            }
        }

        /// <summary>
        /// Prepara a grid dos itens bonificados do pedido de compra.
        /// </summary>
        /// <param name="args"></param>
        private void gridPedidoItensBonificados_PrepareGrid(ConsultaEventArgs args)
        {
            // Columns bind to the bonus item view.
            PedidoCompraItemBonificadoVW entityInstance = new PedidoCompraItemBonificadoVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            // Unlike the normal items grid, the footer toolbar stays visible here.
            args.GridPanel.FooterToolBar.Visible = true;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Tipo, new ColumnMetaData { Sortable = true, Header = "Tipo", Width = 15, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData { Sortable = true, Header = "Ean", Width = 15, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Id, new ColumnMetaData { Sortable = true, Header = "Produto", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 35, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData { Header = "Valor Un.", Width = 20, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoProdutoValor, new ColumnMetaData { Header = "Desconto", Width = 20, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValor, new ColumnMetaData { Header = "Desc. Final", Width = 20, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Sortable = true, Header = "Qtde", Width = 15, Renderer = new DoubleRenderer("0.0000") });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Sortable = true, Header = "Total", Width = 15 });
        }
        #endregion

        #endregion

        #endregion

        #region Aba itens conferidos

        /// <summary>
        /// Prepara os filtros da grid de itens conferidos.
        /// </summary>
        private void gridItensConferidos_PrepareGridFilters()
        {
            // Builds the pre-filters of the conferred-items grid from the order key.
            NotaFiscalFornecedorConferenciaPedidoItemVO entityInstance = new NotaFiscalFornecedorConferenciaPedidoItemVO();
            // Without an order key the grid gets none of these pre-filters.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)))
            {
                PedidoCompra = new PedidoCompraVO();
                PedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                gridItensConferidos.AddPreFilter(() => entityInstance.PedidoCompra.Id, PedidoCompra.Id);
                gridItensConferidos.AddPreFilter(() => entityInstance.PedidoCompra.Empresa.Id, PedidoCompra.Empresa.Id);

                //Itens que foram inseridos em divergência nunca devem ser retornados.
                gridItensConferidos.AddPreFilter(() => entityInstance.Quantidade != 0);
            }
        }

        /// <summary>
        /// Prepara a grid dos itens conferidos do pedido de compra.
        /// </summary>
        /// <param name="args"></param>
        private void gridItensConferidos_PrepareGrid(ConsultaEventArgs args)
        {
            // Columns bind to the conference items linked to this order.
            NotaFiscalFornecedorConferenciaPedidoItemVO entityInstance = new NotaFiscalFornecedorConferenciaPedidoItemVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            // Binds the whole row and renders the invoice as model id, series and number joined by
            // " - ".
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Sortable = false,
                Header = "Nota Fiscal",
                Fixed = true,
                Width = 160,
                Renderer = new DelegateTextRenderer(x =>
              {
                  // The renderer receives the row object and casts it to the conference item type.
                  NotaFiscalFornecedorConferenciaPedidoItemVO notaFiscalFornecedorConferenciaPedidoItem = (NotaFiscalFornecedorConferenciaPedidoItemVO)x;
                  return String.Format("{0} - {1} - {2}",
                        ConvertibleUtils.ToInteger(notaFiscalFornecedorConferenciaPedidoItem.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id),
                        notaFiscalFornecedorConferenciaPedidoItem.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie,
                        ConvertibleUtils.ToInteger(notaFiscalFornecedorConferenciaPedidoItem.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero));
              })
            });

            // Item column shows the conference row id.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Item",
                Fixed = true,
                Width = 52,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.Ean, new ColumnMetaData
            {
                Sortable = true,
                Header = "Ean",
                Fixed = true,
                Width = 115,
                Renderer = new TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Embalagem",
                Fixed = true,
                Width = 95,
                Renderer = new IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 100,
                Renderer = new TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData
            {
                Sortable = true,
                Header = "Qtde",
                Fixed = true,
                Width = 75,
                Renderer = new DoubleRenderer("0.0000"),
                Alignment = Ext.Net.Alignment.Left
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData
            {
                Sortable = true,
                Header = "Qtd. Conf.",
                Fixed = true,
                Width = 85,
                Renderer = new DoubleRenderer("0.0000"),
                Alignment = Ext.Net.Alignment.Left
            });
            // Price comes from the supplier invoice item, not from the order item.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ValorUnitarioLiquido, new ColumnMetaData
            {
                Sortable = true,
                Header = "Preço",
                Fixed = true,
                Width = 95,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Ext.Net.Alignment.Left
            });
            // Shows login and date-time of the conference user, or an empty text when no user is
            // set.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Sortable = false,
                Header = "Usuário",
                Fixed = true,
                Width = 165,
                Renderer = new DelegateTextRenderer(x =>
                {
                    NotaFiscalFornecedorConferenciaPedidoItemVO notaFiscalFornecedorConferenciaPedidoItem = (NotaFiscalFornecedorConferenciaPedidoItemVO)x;
                    // Rows without a user render empty instead of failing.
                    if (notaFiscalFornecedorConferenciaPedidoItem.Usuario == null)
                    {
                        return "";
                    }
                    return String.Format("{0} - {1}", notaFiscalFornecedorConferenciaPedidoItem.Usuario.Login, notaFiscalFornecedorConferenciaPedidoItem.DataHora);
                })
            });


            //Expressões utilizadas em final de select.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id);
            // The delegate renderers read these columns, so they are added to the select
            // explicitly.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Usuario.Login);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DataHora);
        }

        #endregion

        #region Aba produtos do fornecedor

        /// <summary>
        /// Prepara os filtros da grid de produtos do fornecedor.
        /// </summary>
        private void gridProdutosFornecedor_PrepareGridFilters()
        {
            // Builds the search filters and pre-filters of the supplier-products grid on each grid
            // query.
            ProdutoFornecedorVW entityInstance = new ProdutoFornecedorVW();
            // Starts the grid filters from ProdutoFornecedorVW before adding the user filters
            // below.
            gridProdutosFornecedor.InitFilters(entityInstance, false, false, false);
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto, "Produto", true);
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Id, OperatorEnum.Equal, "Embalagem");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Descricao, OperatorEnum.Contains, "Descrição");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, OperatorEnum.Contains, "EAN");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade, "Unidade");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.RegraTributaria, "Regra Tr.");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Marca, "Marca");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Secao, "Seção");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Familia, "Família");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Linha, "Linha");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.NCM, "NCM");
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagemPreferencia.Localizacao, "Localização");
            // The two last filters carry preset values and take part in the all-filters search.
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new FilterConfig() { IsConsiderOnFilterAll = true });
            gridProdutosFornecedor.AddFilter(() => entityInstance.ProdutoEmbalagem.IsInativo, "Emb. Inativa", false, new object[] { false }, "EmbAtivo", false, new FilterConfig() { IsConsiderOnFilterAll = true });

            // Only the supplier's person id is needed for the pre-filter.
            FornecedorVW fornecedor = new FornecedorVW();
            fornecedor = txtFornecedor.GetEntity<FornecedorVW>(
                ExpressionList.New(() => fornecedor.Pessoa.Id));

            // Either branch clears earlier pre-filters, so filters from a previous supplier do not
            // pile up.
            if (fornecedor != null)
            {
                // ClearPreFilters drops earlier pre-filters before the supplier's person id filter
                // is added. The company pre-filter is added below.
                gridProdutosFornecedor.ClearPreFilters();
                gridProdutosFornecedor.AddPreFilter(() => entityInstance.Pessoa, fornecedor.Pessoa.Id);
            }
            else
            {
                // Clears the previous pre-filters, as the other branch does.
                gridProdutosFornecedor.ClearPreFilters();
                // Without a supplier the person pre-filter uses -1 instead of a supplier person
                // id.
                gridProdutosFornecedor.AddPreFilter(() => entityInstance.Pessoa, -1);
            }

            // The company pre-filter follows the order when one exists and the logged company
            // otherwise.
            PedidoCompraVO pedidoCompra = new PedidoCompraVO();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)))
            {
                pedidoCompra.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenPedidoCompra.StatelessValue)));
                // The company id used is the one the decrypted key sets on the order.
                gridProdutosFornecedor.AddPreFilter(() => entityInstance.Empresa, pedidoCompra.Empresa.Id);
            }
            else
            {
                //Pré-filtro que filtra os produtos para a empresa logada. 
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this);
                // New orders use the logged company, the same one used for the product stock
                // lookup.
                gridProdutosFornecedor.AddPreFilter(() => entityInstance.Empresa, empresa.Id);
            }

        }

        /// <summary>
        /// Prepara a grid de produtos do fornecedor.
        /// </summary>
        /// <param name="args"></param>
        private void gridProdutosFornecedor_FrmLoad(ConsultaEventArgs args)
        {
            // Columns bind to ProdutoFornecedorVW.
            ProdutoFornecedorVW entityInstance = new ProdutoFornecedorVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Unlike the order grids, this store loads by itself when the grid is built.
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Newest supplier invoices come first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataUltimaNotaFornecedor);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData
            {
                Sortable = true,
                Fixed = true,
                Header = "Embalagem",
                Width = 120,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
                new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 100 });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Grupo.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Fixed = true,
                Header = "Grupo",
                Width = 100
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Marca.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Fixed = true,
                Header = "Marca",
                Width = 100
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeComprada, new ColumnMetaData
            {
                Sortable = true,
                Fixed = true,
                Header = "Qtd. Comprada",
                Width = 120,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Ext.Net.Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueAtual, new ColumnMetaData
            {
                Sortable = true,
                Fixed = true,
                Header = "Estoque Atual",
                Width = 120,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Ext.Net.Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido, new ColumnMetaData
            {
                Sortable = true,
                Fixed = true,
                Header = "Pr. Compra",
                Width = 120,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Ext.Net.Alignment.Left
            });

            // Date column shows the last supplier invoice date.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaNotaFornecedor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Data", Width = 120, Renderer = new DateRenderer() });
        }

        #endregion
    }
}
