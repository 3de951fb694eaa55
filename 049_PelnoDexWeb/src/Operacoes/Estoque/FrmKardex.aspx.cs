/*
 * Builds the stock Kardex page for the logged-in company. The user picks a product and may also
 * pick a packaging, client, seller, CFOP and date range. The search button then sums stock
 * movements per entry or exit type through EstoqueBusiness and writes each total, plus a net
 * balance, into its panel. CarregarDados reads the filter fields into a ConsultaCompletaArgs and
 * is reused by searching, printing, stock adjustment and grid filtering, so all of them need a
 * product. Clicking a type panel runs a client script that calls PanelClick, which stores the type
 * code in HiddenTipoFiltro and reloads gridInfo; GridInfo_PrepareGridFilters turns that code and
 * the filters into grid pre-filters. Searching also stores the packaging quantity in
 * hiddenQuantidadeEmbalagem, and GridInfo_PrepareGrid divides the "Sel." columns by it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.Estoque
{
    /// <summary>
    /// Code-behind page built on WPGenerica. The protected fields below are bound by ID to the
    /// controls declared in the page markup, so renaming one means renaming the control in the
    /// markup as well.
    /// </summary>
    public class FrmKardex : WPGenerica
    {
        protected BorderLayout layoutPrincipal;
        protected Toolbar toolbarPrincipal;
        protected PButton btnVoltar;
        protected PButton btnAcoes;
        protected CompositeField cpfProduto;
        protected PEntitySearchField txtProduto;
        protected PTextBox txtProdutoDescricao;
        protected PComboBox cmbEmbalagens;
        protected CompositeField cpfEmbalagem;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected CompositeField cpfCliente;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected CompositeField cpfVendedor;
        protected PEntitySearchField txtVendedor;
        protected PTextBox txtVendedorDescricao;
        protected CompositeField cpfCfop;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PDateBox txtDataInicial;
        protected PDateBox txtDataFinal;
        protected PButton btnPesquisar;
        protected PPanel panelPrincipal;
        /// <summary>
        /// Shows the initial-stock total. PanelClick maps its ID to EntradaEstoqueInicial, but
        /// PrepareListeners does not attach a click script to it.
        /// </summary>
        protected PPanel pnlEstoqueInicial;
        protected PPanel pnlNFePropriaSaida;
        /// <summary>
        /// Shows the stock before the start date with the initial stock already added. No click
        /// script is attached and PanelClick has no branch for it, so it only displays a number.
        /// </summary>
        protected PPanel pnlEstoqueAnterior;
        protected PPanel pnlECFSaida;
        protected PPanel pnlNFeFornecedor;
        protected PPanel pnlVenda;
        protected PPanel pnlNFePropriaEntrada;
        protected PPanel pnlAjusteSaidaEstoque;
        protected PPanel pnlAjusteEntradaEstoque;
        protected PPanel pnlSaidaDiversa;
        protected PPanel pnlEntradaEstoque;
        protected PPanel pnlCondicionalSaida;
        protected PPanel pnlEstorno;
        /// <summary>
        /// Shows two numbers side by side: the green one is EntradaVendaFuturaFaturamento and the
        /// red one is SaidaVendaFuturaRetirada (see PesquisarValores).
        /// </summary>
        protected PPanel pnlVendaFuturaRetirada;
        protected PPanel pnlFichaTecnicaEntrada;
        protected PPanel pnlFichaTecnicaSaida;
        protected PPanel pnlCondicionalEntrada;
        /// <summary>
        /// Shows the net balance computed in PesquisarValores. It is blue when zero or positive and
        /// red when negative.
        /// </summary>
        protected PPanel pnlEstoqueTotal;
        /// <summary>
        /// Holds the movement type code of the last clicked panel. PanelClick writes it, and
        /// PesquisarValores and GridInfo_PrepareGridFilters read it. An empty value means no type
        /// has been chosen, so the grid falls back to the code 99 filter.
        /// </summary>
        protected PHidden HiddenTipoFiltro;
        /// <summary>
        /// Assigned to gridInfo.HiddenPreFilters on every Page_Load.
        /// </summary>
        protected PHidden gridInfoHiddenPreFilters;
        /// <summary>
        /// Holds the QtdeEmbalagem of the packaging last searched, written by PesquisarValores.
        /// GridInfo_PrepareGrid divides the "Entradas Sel." and "Saidas Sel." columns by it, and
        /// uses 1 when it is missing or zero.
        /// </summary>
        protected PHidden hiddenQuantidadeEmbalagem;
        /// <summary>
        /// Movement grid over ProdutoEstoqueMovimentacaoVW. Its columns come from
        /// GridInfo_PrepareGrid and its filters from GridInfo_PrepareGridFilters, both subscribed
        /// in Page_Load.
        /// </summary>
        protected UcGridPanel gridInfo;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, before the page's controls are created, passing the current HTTP
            // context.
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Filled on every request in Page_Load from the "TabId" query-string value.
        /// AbrirAjusteEstoque uses it to name the adjustment window.
        /// </summary>
        protected string TabId { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Used for the stock-adjustment permission check below. The report check fetches the
            // logged user again.
            var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

            // The z-index style keeps the dropdown above other page layers. btnAcoes is shown
            // below only when at least one item is added; otherwise its Hidden state stays as
            // declared in the markup.
            var menuAcoes = new Menu { ID = "menuAcoes", Shadow = ShadowMode.Sides, StyleSpec = "z-index: 11500", Cls = "css-class-menu-pesquisar" };
            btnAcoes.Menu.Add(menuAcoes);

            // Imprimir Kardex
            if (VerificarUsuarioRelatorio(PageUtils.GetUsuarioLogado(this.Page), 69d))
            {
                btnAcoes.Hidden = false;

                var menuImprimirKardex = new PMenuItem { ID = "menuImprimirKardex", Text = "Imprimir Kardex", IconCls = "css-class-icon-print" };
                // ConfirmYesNoConfigure shows a yes/no dialog and passes the answer to
                // menuImprimirKardex_Click as its bool argument. A "No" answer makes that method
                // return without doing anything.
                menuImprimirKardex.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente imprimir o Kardex?", menuImprimirKardex_Click);
                menuAcoes.Add(menuImprimirKardex);
            }

            // Permission is checked per logged company and user. Without it the "Ajustar Estoque"
            // item is never added.
            if (PreferenciaUsuarioEstoqueBusiness.IsAjustarEstoque(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                btnAcoes.Hidden = false;

                //Abrir Ajustar Estoque
                var menuAjustarEstoque = new PMenuItem { ID = "menuAjustarEstoque", Text = "Ajustar Estoque", IconCls = "css-class-btnEditar" };
                // Same confirmation pattern as printing; the answer reaches
                // menuAjustarEstoque_Click.
                menuAjustarEstoque.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente abrir o Ajuste de Estoque?", menuAjustarEstoque_Click);
                menuAcoes.Add(menuAjustarEstoque);
            }
        }

        /// <summary>
        /// Exposed to the client as an Ext.Net direct method, with a mask over the page during the
        /// call. Any exception, including the "Selecione um Produto." validation from
        /// CarregarDados, is shown as an error notification instead of reaching the browser as a
        /// failure.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuImprimirKardex_Click(bool value)
        {
            try
            {
                if (!value) return;

                PrintKardexTab();
            }
            catch (Exception er)
            {
                ControlUtils.ShowNotificationError(er);
            }
        }

        /// <summary>
        /// Collects the current filters and opens the Kardex report in a tab. Every parameter is
        /// passed as a string. Only cEmpresa is always present; each other parameter is added only
        /// when its filter is filled, so empty filters are simply absent from the dictionary.
        /// </summary>
        public void PrintKardexTab()
        {
            // Throws when no product is selected, so printing never starts without one.
            var consulta = CarregarDados();

            var parametro = new Dictionary<string, ParameterItem>
            {
                { "cEmpresa", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(PageUtils.GetEmpresaLogada(this.Page).Id) } }
            };

            // Dates are sent with the time of day dropped and formatted as year, month and day
            // separated by dots.
            if (consulta.DataInicial.HasValue)
                parametro.Add("DataInicial", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatDate(consulta.DataInicial.Value.Date, "yyyy.MM.dd") });
            if (consulta.DataFinal.HasValue)
                parametro.Add("DataFinal", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatDate(consulta.DataFinal.Value.Date, "yyyy.MM.dd") });
            if (consulta.Produto != null)
                parametro.Add("cProduto", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(consulta.Produto.Id) });
            if (consulta.ProdutoEmbalagem != null)
                parametro.Add("cProdutoUnidade", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(consulta.ProdutoEmbalagem.Id) });
            if (consulta.ClientePessoa != null)
                parametro.Add("cPessoaCliente", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(consulta.ClientePessoa.Id) });
            // The seller is sent as the person id reached through PessoaFisica.Pessoa, not as the
            // seller's own id. This matches the PessoaVendedor.Id grid filter. CarregarDados loads
            // that path for this reason.
            if (consulta.Vendedor != null)
                parametro.Add("cPessoaVendedor", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(consulta.Vendedor.PessoaFisica.Pessoa.Id) });
            if (consulta.Cfop != null)
                parametro.Add("cCfop", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(consulta.Cfop.Id) });

            // Efetua a leitura do relatório padrão para esta opção.
            RelatorioVO relatorioVO = Repository.RelatoriosById[69d];

            // Gera a visualização do relatório.
            ReportUtils.PrintReportTab(this.Page, "Kardex", "Kardex", relatorioVO, parametro, true, false);
        }

        /// <summary>
        /// Reads every filter control into a new ConsultaCompletaArgs for the logged company. Each
        /// lookup loads only the fields listed in its ExpressionList, and every optional filter is
        /// null when its field is empty. At the end the method throws if no product was resolved,
        /// and all callers depend on that check.
        /// </summary>
        private ConsultaCompletaArgs CarregarDados()
        {
            var consultaCompletaArgs = new ConsultaCompletaArgs();

            consultaCompletaArgs.Empresa = PageUtils.GetEmpresaLogada(this.Page);
            consultaCompletaArgs.DataInicial = this.txtDataInicial.GetDateTime();
            consultaCompletaArgs.DataFinal = this.txtDataFinal.GetDateTime();

            var produtoEmbalagemCampoProduto = new ProdutoEmbalagemVO();
            // txtProduto holds a packaging entity, not a product. The product is taken from its
            // Produto. The instance created just above only serves to build the expression list
            // and is replaced here; GetEntity can return null, hence the null-conditional access.
            produtoEmbalagemCampoProduto = this.txtProduto.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemCampoProduto.Id, () => produtoEmbalagemCampoProduto.Produto.Id));
            consultaCompletaArgs.Produto = produtoEmbalagemCampoProduto?.Produto;

            var produtoEmbalagemVO = new ProdutoEmbalagemVO();
            // The separate packaging field is read with IsEstoqueFracionado, so the fractional
            // flag can be copied below.
            produtoEmbalagemVO = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.IsEstoqueFracionado));
            consultaCompletaArgs.ProdutoEmbalagem = produtoEmbalagemVO;

            // When the packaging field is empty, IsEstoqueFracionado keeps its default.
            // PesquisarValores may later fill it from the packaging chosen in the combo.
            if (consultaCompletaArgs.ProdutoEmbalagem != null)
            {
                consultaCompletaArgs.IsEstoqueFracionado = consultaCompletaArgs.ProdutoEmbalagem.IsEstoqueFracionado;
            }

            var pessoaVO = new PessoaVO();
            consultaCompletaArgs.ClientePessoa = this.txtCliente.GetEntity<PessoaVO>(ExpressionList.New(() => pessoaVO.Id));
            var vendedor = new VendedorVO();
            // PessoaFisica.Pessoa.Id is loaded so callers can filter by the seller's person id
            // without another query.
            consultaCompletaArgs.Vendedor = this.txtVendedor.GetEntity<VendedorVO>(ExpressionList.New(() => vendedor.Id, () => vendedor.PessoaFisica.Pessoa.Id));
            var cfop = new EfdCfopVO();
            consultaCompletaArgs.Cfop = this.txtCfop.GetEntity<EfdCfopVO>(ExpressionList.New(() => cfop.Id));

            #region validacoes

            // The product is the only required filter. Dates, packaging, client, seller and CFOP
            // stay optional.
            if (consultaCompletaArgs.Produto == null)
            {
                throw new Exception("Selecione um Produto.");
            }

            #endregion validacoes

            return consultaCompletaArgs;
        }

        /// <summary>
        /// Direct method called with the answer to the adjustment confirmation. Errors, including
        /// missing product or packaging, are shown as a notification.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuAjustarEstoque_Click(bool value)
        {
            try
            {
                if (!value) return;

                AbrirAjusteEstoque();
            }
            catch (Exception er)
            {
                ControlUtils.ShowNotificationError(er);
            }
        }

        /// <summary>
        /// Chooses the packaging to adjust and opens the adjustment page in a popup window. The
        /// packaging field wins. When it is empty, the product's taxable packaging
        /// (ProdutoEmbalagemTributavel) is used. The packaging selected in cmbEmbalagens is not
        /// consulted here.
        /// </summary>
        private void AbrirAjusteEstoque()
        {
            var consulta = this.CarregarDados();

            var produtoEmbalagem = consulta.ProdutoEmbalagem;

            if (produtoEmbalagem == null)
            {
                if (consulta.Produto != null)
                {
                    var produtoVO = new ProdutoVO();
                    // Reloads the product with only the taxable packaging id, which CarregarDados
                    // did not fetch.
                    consulta.Produto = EntityUtils.FillEntity(consulta.Produto, ExpressionList.New(() => produtoVO.ProdutoEmbalagemTributavel.Id));

                    if (consulta.Produto.ProdutoEmbalagemTributavel != null)
                    {
                        produtoEmbalagem = consulta.Produto.ProdutoEmbalagemTributavel;
                    }
                }
            }

            // Reached when neither the packaging field nor the product's taxable packaging gave a
            // packaging, for example a product with no taxable packaging registered.
            if (produtoEmbalagem == null)
            {
                throw new Exception("Selecione um produto ou embalagem para Ajustar o Estoque");
            }

            string pag = "~/Operacoes/Estoque/FrmAjustarEstoqueOperacao.aspx";
            // The packaging primary key goes into the query string encrypted through EncryptUtils.
            var qs = QueryStringArray.New(QueryString.New("PrimaryKey", EncryptUtils.Encrypt(produtoEmbalagem.PrimaryKey)));
            // Adds a "parent." prefix when it is missing, so "tab5" becomes "parent.tab5" and
            // "parent.tab5" stays as it is.
            var tabId = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;
            // Opens a 550 by 235 window. Its id is built from the prefixed tab id, e.g.
            // "window_ajuste_parent.tab5".
            ControlUtils.ShowWindow(this.Page, "window_ajuste_" + tabId, "Ajuste de Estoque", qs.Url(pag, false), 550, 235);
        }

        /// <summary>
        /// Control wiring runs on every request, including postbacks and direct events, because
        /// search-complete handlers, button events and grid events must be attached again each
        /// time. Client scripts and the initial packaging load run only on the first request. Any
        /// failure is shown as a notification.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                TabId = this.Request.QueryString["TabId"];

                //CAMPO - PRODUTO
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                // Both lookup fields bind to the ProdutoEmbalagemVO type. Typed text in txtProduto
                // can match either the packaging Id or its Ean, which are the unique keys set on
                // the next line.
                txtProduto.SetDataColumn(() => produtoEmbalagem);
                txtProduto.UniqueKeyExpressionList = ExpressionList.NewList(() => produtoEmbalagem.Id, () => produtoEmbalagem.Ean);
                txtProduto.DefaultTextControl = this.txtProdutoDescricao;
                txtProduto.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProduto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProduto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // When a packaging is picked in txtProduto, txtProduto_SearchComplete refills
                // cmbEmbalagens with all packagings of that product.
                txtProduto.AddSearchComplete(produtoEmbalagem, txtProduto_SearchComplete);

                //CAMPO - PRODUTO EMBALAGEM
                txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
                // Shares the lookup page with txtProduto but has no search-complete handler, so
                // picking here does not change the combo. Its value is read only by CarregarDados.
                txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
                txtProdutoEmbalagem.ConsultaUrl = "~/Consultas/Produto/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //CAMPO - CLIENTE
                var pessoaVO = new PessoaVO();
                this.txtCliente.SetDataColumn(() => pessoaVO);
                this.txtCliente.DefaultTextControl = this.txtClienteDescricao;
                // The client lookup opens the person register page.
                this.txtCliente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                this.txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //CAMPO - VENDEDOR
                var vendedorVO = new VendedorVO();
                this.txtVendedor.SetDataColumn(() => vendedorVO);
                this.txtVendedor.DefaultTextControl = this.txtVendedorDescricao;
                this.txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                this.txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var efdCfopVO = new EfdCfopVO();

                // CFOP filter field, using the EFD CFOP register page as its lookup.
                this.txtCfop.SetDataColumn(() => efdCfopVO);
                this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
                this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                this.txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The search button computes the type totals through PesquisarValores.
                this.btnPesquisar.DirectEvents.Click.Event += btnPesquisar_Click;

                // PrepareGrid defines the columns and paging. PrepareGridFilters rebuilds the
                // pre-filters each time the grid loads.
                gridInfo.PrepareGrid += GridInfo_PrepareGrid;
                gridInfo.HiddenPreFilters = gridInfoHiddenPreFilters;
                gridInfo.PrepareGridFilters += GridInfo_PrepareGridFilters;

                if (!this.IsPostBack)
                {
                    // PanelClick is passed as a method group so PrepareListeners can write its
                    // namespace and name into the client click script.
                    this.PrepareListeners(PanelClick);

                    // The back button's client handler comes from
                    // ControlUtils.GetDestroyParentControl, called with an empty argument.
                    this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                    // Registers a client hook. When the product field is cleared, the packaging
                    // combo's store and value are emptied too, so the combo never keeps packagings
                    // of a product that was removed. The doubled braces become literal JavaScript
                    // braces in the interpolated string.
                    ControlUtils.Call($"{txtProduto.ClientID}.afterClearEntity = function () {{ {cmbEmbalagens.ClientID}.store.clearData(); {cmbEmbalagens.ClientID}.clearValue(); }}");

                    // The optional "EmbalagemPrimaryKey" query value arrives encrypted. It is
                    // decrypted and loaded so the page opens with that packaging's product already
                    // selected.
                    if (this.Request.QueryString["EmbalagemPrimaryKey"] != null)
                    {
                        LoadEmbalagem(EncryptUtils.Decrypt(this.Request.QueryString["EmbalagemPrimaryKey"]));
                    }
                }
            }
            catch (Exception er)
            {
                ControlUtils.ShowNotificationError(er);
            }
        }

        /// <summary>
        /// Loads a packaging by primary key with the fields needed for display. It then puts the
        /// packaging in txtProduto without opening the lookup, and fills the combo with that
        /// packaging preselected. Errors are shown as an application error and not rethrown. It is
        /// only called on the first request, so the combo is filled through its Items collection
        /// rather than by Ajax.
        /// </summary>
        private void LoadEmbalagem(string embalagemPrimaryKey)
        {
            try
            {
                var produtoEmbalagemVO = new ProdutoEmbalagemVO();

                ProdutoEmbalagemVO produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(
                    produtoEmbalagemVO,
                    ExpressionList.New(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.Ean, () => produtoEmbalagemVO.Descricao,
                        () => produtoEmbalagemVO.Produto.Id, () => produtoEmbalagemVO.Produto.Descricao,
                        () => produtoEmbalagemVO.ProdutoUnidade.Sigla, () => produtoEmbalagemVO.Produto.Marca.Descricao),
                    DetachedCriteria.NewFromKeys(produtoEmbalagemVO, embalagemPrimaryKey)
                );

                this.txtProduto.SearchEntityWithoutSearch(produtoEmbalagem);

                // Passing the key makes the combo select this packaging instead of the product's
                // taxable packaging.
                this.FillComboEmbalagens(produtoEmbalagem.Produto, embalagemPrimaryKey);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Handler for a packaging picked in txtProduto. It loads the product's taxable packaging
        /// id and refills the combo, which then defaults to that taxable packaging. Errors are
        /// shown in a message box.
        /// </summary>
        private void txtProduto_SearchComplete(IEntity entity)
        {
            try
            {
                var produtoEmbalagemVO = (ProdutoEmbalagemVO)entity;
                var produto = produtoEmbalagemVO?.Produto;

                produto = EntityUtils.FillEntity(produto, ExpressionList.New(() => produto.ProdutoEmbalagemTributavel.Id));

                this.FillComboEmbalagens(produto);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Fills cmbEmbalagens with every packaging of the product and selects the one whose
        /// primary key equals embalagemPrimaryKey. When no key is given, it falls back to the
        /// taxable packaging. Items are added in the order GetAll returns them, and the selection
        /// is made by position in that order.
        /// </summary>
        private void FillComboEmbalagens(ProdutoVO produto, string embalagemPrimaryKey = null)
        {
            ProdutoEmbalagemVO embalagemVO = new ProdutoEmbalagemVO();

            var embalagemList = EntityUtils.GetAll<ProdutoEmbalagemVO>(
                embalagemVO,
                ExpressionList.New(() => embalagemVO.Id, () => embalagemVO.Ean, () => embalagemVO.ProdutoUnidade.Sigla, () => embalagemVO.Descricao),
                DetachedCriteria.New(() => embalagemVO.Produto.Id == produto.Id)
            );

            int contador = 0;
            // Resets the server-side selection before the items are rebuilt.
            cmbEmbalagens.SelectedIndex = -1;

            // During an Ajax request the combo already exists in the browser, so its client store
            // must be emptied by script. On the first render the items are built fresh from Items
            // and nothing needs clearing.
            if (Ext.Net.ExtNet.IsAjaxRequest)
            {
                ControlUtils.Call(ExtHelper.StoreRemoveAll(cmbEmbalagens));
            }

            // When the product has no taxable packaging, the key stays null and no item is
            // selected.
            if (embalagemPrimaryKey == null)
            {
                embalagemPrimaryKey = produto.ProdutoEmbalagemTributavel?.PrimaryKey;
            }

            foreach (var embalagem in embalagemList)
            {
                // Each item text is "Sigla - Id - Descricao - Ean". The value is the primary key
                // that PesquisarValores reads back. The ":0" format writes the Id with no decimal
                // places.
                AddItemAjax(cmbEmbalagens, $"{embalagem.ProdutoUnidade.Sigla} - {embalagem.Id:0} - {embalagem.Descricao} - {embalagem.Ean}", embalagem.PrimaryKey);

                if (embalagem.PrimaryKey == embalagemPrimaryKey)
                {
                    // contador is the item's position. With three packagings where the second
                    // matches, contador is 1 at the match and index 1 is selected.
                    ControlUtils.Call(ExtHelper.SelectByIndex(cmbEmbalagens, contador));
                }

                contador++;
            }
        }

        /// <summary>
        /// Adds a combo item in a way that fits the request. During Ajax the item is sent to the
        /// client through AddItem; on a normal render it is added to Items so it is part of the
        /// initial markup.
        /// </summary>
        public void AddItemAjax(PComboBox comboBox, string text, string value)
        {
            if (Ext.Net.ExtNet.IsAjaxRequest)
            {
                comboBox.AddItem(text, value);
            }
            else
            {
                comboBox.Items.Add(new ListItem(text, value));
            }
        }

        /// <summary>
        /// Makes each listed movement panel clickable. Each panel gets a pointer cursor, a hover
        /// highlight and a click script that calls the direct method panelClick with the panel's
        /// ID. The script then moves the 'kardex-tipo-selected' CSS class from whatever element
        /// inside panelPrincipal held it to the clicked panel. The call path is built from
        /// panelClick's declaring namespace and method name, so the namespace in PanelClick's
        /// DirectMethod attribute must stay equal to the class namespace, or the click will call a
        /// function that does not exist.
        /// </summary>
        private void PrepareListeners(Action<string> panelClick)
        {
            var paineis = new List<Component>
            {
                pnlNFePropriaSaida,
                pnlNFeFornecedor,
                pnlECFSaida,
                pnlNFePropriaEntrada,
                pnlVenda,
                pnlAjusteEntradaEstoque,
                pnlAjusteSaidaEstoque,
                pnlEntradaEstoque,
                pnlSaidaDiversa,
                pnlEstorno,
                pnlCondicionalSaida,
                pnlCondicionalEntrada,
                pnlVendaFuturaRetirada,
                pnlFichaTecnicaEntrada,
                pnlFichaTecnicaSaida,
            };

            //Colocando mãozinha em todos os paineis
            foreach (var item in paineis)
            {
                // Appended, not assigned, so any style already declared on the panel is kept.
                item.StyleSpec += "cursor: pointer;";

                // Doubled braces in the interpolated string become single JavaScript braces. The
                // element is reached through the panel's ClientID, while the server call receives
                // the server-side ID that PanelClick compares.
                string script = $@"
                {item.ClientID}.getEl()
                    .on('mouseover', function() {{
                        {item.ClientID}.getEl().setStyle('background-color','#81BEF7');
                    }})
                    .on('mouseleave', function() {{
                        {item.ClientID}.getEl().setStyle('background-color','');
                    }})
                    .on('click', function() {{
                        {panelClick.Method.ReflectedType.Namespace}.{panelClick.Method.Name}('{item.ID}');

                        var selectedList = Array.from({panelPrincipal.ClientID}.el.dom.getElementsByClassName('kardex-tipo-selected'));
                        selectedList.forEach(
                            function (value, index, ar) {{
                                value.classList.remove('kardex-tipo-selected');    
                            }}
                        );
                        
                        {item.ClientID}.addClass('kardex-tipo-selected');
                    }});";

                // Sends the script to the client, where the listeners are attached to the rendered
                // elements.
                ControlUtils.Call(script);
            }
        }

        /// <summary>
        /// Exibe o subfiltro para o kardex.
        /// </summary>
        /// <param name="codigoTipo"></param>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void PanelClick(string codigoTipo)
        {
            try
            {
                // Maps the clicked panel's ID to its TipoEntradaSaidaEnum value and stores it in
                // HiddenTipoFiltro. An ID with no matching branch leaves the stored type
                // unchanged, but the grid still reloads with it.
                if (codigoTipo == pnlEstoqueInicial.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstoqueInicial));
                }
                else if (codigoTipo == pnlNFePropriaSaida.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaNFePropria));
                }
                else if (codigoTipo == pnlNFeFornecedor.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaNFeFornecedor));
                }
                else if (codigoTipo == pnlECFSaida.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaECFSaida));
                }
                else if (codigoTipo == pnlNFePropriaEntrada.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaNFePropria));
                }
                else if (codigoTipo == pnlVenda.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.Venda));
                }
                else if (codigoTipo == pnlAjusteEntradaEstoque.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.AjusteEntradaEstoque));
                }
                else if (codigoTipo == pnlAjusteSaidaEstoque.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.AjusteSaidaEstoque));
                }
                else if (codigoTipo == pnlEntradaEstoque.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstoque));
                }
                else if (codigoTipo == pnlSaidaDiversa.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaDiversa));
                }
                else if (codigoTipo == pnlEstorno.ID)
                {
                    // The reversal panel filters by the entry-side code EntradaEstorno.
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstorno));
                }
                else if (codigoTipo == pnlCondicionalSaida.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.CondicionalSaida));
                }
                else if (codigoTipo == pnlCondicionalEntrada.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.CondicionalEntrada));
                }
                else if (codigoTipo == pnlVendaFuturaRetirada.ID)
                {
                    // This type takes the exclusion branch in GridInfo_PrepareGridFilters instead
                    // of an exact code filter.
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaVendaFuturaRetirada));
                }
                else if (codigoTipo == pnlFichaTecnicaEntrada.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.FichaTecnicaEntrada));
                }
                else if (codigoTipo == pnlFichaTecnicaSaida.ID)
                {
                    HiddenTipoFiltro.SetValueCall(EnumUtils.GetValue(TipoEntradaSaidaEnum.FichaTecnicaSaida));
                }

                // Reloading makes gridInfo run GridInfo_PrepareGridFilters again, which reads the
                // type just stored. The grid never loads on its own because AutoLoad is off.
                this.gridInfo.Reload();
            }
            catch (Exception e)
            {
                // Errors are shown in a message box rather than as a notification.
                ControlUtils.ShowMessageBox(e);
            }
        }

        /// <summary>
        /// Runs the totals search. Errors such as a missing product appear as a notification.
        /// </summary>
        private void btnPesquisar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PesquisarValores();
            }
            catch (Exception er)
            {
                ControlUtils.ShowNotificationError(er);
            }
        }

        /// <summary>
        /// Computes every movement total for the current filters, writes them into the panels, and
        /// computes the net balance. Without an argument the packaging comes from the combo's
        /// selected value. A null or empty value skips the packaging lookup, so the quantity and
        /// fractional flag are not set and the balance is not truncated.
        /// </summary>
        private void PesquisarValores(string embalagemPrimaryKey = null)
        {
            if (embalagemPrimaryKey == null)
            {
                embalagemPrimaryKey = this.cmbEmbalagens.SelectedItem.Value;
            }

            ProdutoEmbalagemVO produtoEmbalagemVO = null;

            // Throws before any total is computed if no product is selected.
            var consulta = CarregarDados();

            if (!StringUtils.IsEmpty(embalagemPrimaryKey))
            {
                ProdutoEmbalagemVO produtoEmbalagemVOAux = new ProdutoEmbalagemVO();

                // Only the quantity per packaging and the fractional-stock flag of the combo's
                // packaging are loaded.
                produtoEmbalagemVO = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(
                    produtoEmbalagemVOAux,
                    ExpressionList.New(() => produtoEmbalagemVOAux.QtdeEmbalagem, () => produtoEmbalagemVOAux.IsEstoqueFracionado),
                    DetachedCriteria.NewFromKeys(produtoEmbalagemVOAux, embalagemPrimaryKey)
                );

                if (produtoEmbalagemVO != null)
                {
                    // The quantity goes into the query arguments and into the hidden field, so
                    // grid rows can later be divided by it.
                    consulta.QtdeEmbalagem = produtoEmbalagemVO.QtdeEmbalagem;
                    hiddenQuantidadeEmbalagem.SetValueCall(consulta.QtdeEmbalagem);
                }

                // The packaging field's flag, set in CarregarDados, takes precedence. The combo's
                // flag is used only when that field is empty.
                if (consulta.ProdutoEmbalagem == null && produtoEmbalagemVO != null)
                {
                    consulta.IsEstoqueFracionado = produtoEmbalagemVO.IsEstoqueFracionado;
                }
            }

            // Entry types are requested with false as the third argument and exit types with true.
            decimal totalEstoqueInicial = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.EntradaEstoqueInicial, false);

            decimal totalEstoqueAnterior = 0;
            // Without a start date there is no earlier period, so only the initial stock counts as
            // previous stock.
            if (consulta.DataInicial != null)
            {
                totalEstoqueAnterior = EstoqueBusiness.GetTotalEstoqueAnterior(consulta);
            }

            //O estoque anterior tem que somar com o estoque inicial ja que o estoque inicial tem datahora zerada
            totalEstoqueAnterior += totalEstoqueInicial;

            // Entry totals. They are added to the balance below.
            decimal totalNfeFornecedor = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.EntradaNFeFornecedor, false);
            decimal totalNfePropriaEntrada = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.EntradaNFePropria, false);
            decimal totalAjusteEntradaEstoque = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.AjusteEntradaEstoque, false);
            decimal totalEntradaEstoque = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.EntradaEstoque, false);
            decimal totalEstorno = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.EntradaEstorno, false);
            decimal totalCondicionalEntrada = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.CondicionalEntrada, false);
            decimal totalFichaTecnicaEntrada = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.FichaTecnicaEntrada, false);

            // Future-sale invoicing is counted as an entry. It has no panel of its own and appears
            // as the green value in pnlVendaFuturaRetirada.
            decimal totalVendaFuturaEntrega = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.EntradaVendaFuturaFaturamento, false);

            // Exit totals. They are subtracted from the balance below.
            decimal totalNfePropriaSaida = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.SaidaNFePropria, true);
            decimal totalEcfSaida = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.SaidaECFSaida, true);
            decimal totalVenda = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.Venda, true);
            decimal totalAjusteSaidaEstoque = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.AjusteSaidaEstoque, true);
            decimal totalSaidaDiversa = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.SaidaDiversa, true);
            decimal totalCondicionalSaida = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.CondicionalSaida, true);
            decimal totalVendaFuturaRetirada = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.SaidaVendaFuturaRetirada, true);
            decimal totalFichaTecnicaSaida = EstoqueBusiness.GetTotalEstoqueAtualPorTipo(consulta, TipoEntradaSaidaEnum.FichaTecnicaSaida, true);

            pnlEstoqueAnterior.Html = FormaterUtils.FormatDecimalPTBR(totalEstoqueAnterior);
            pnlEstoqueInicial.Html = FormaterUtils.FormatDecimalPTBR(totalEstoqueInicial);

            pnlNFeFornecedor.Html = FormaterUtils.FormatDecimalPTBR(totalNfeFornecedor);
            pnlNFePropriaEntrada.Html = FormaterUtils.FormatDecimalPTBR(totalNfePropriaEntrada);
            pnlAjusteEntradaEstoque.Html = FormaterUtils.FormatDecimalPTBR(totalAjusteEntradaEstoque);
            pnlEntradaEstoque.Html = FormaterUtils.FormatDecimalPTBR(totalEntradaEstoque);
            pnlEstorno.Html = FormaterUtils.FormatDecimalPTBR(totalEstorno);
            pnlCondicionalEntrada.Html = FormaterUtils.FormatDecimalPTBR(totalCondicionalEntrada);
            pnlFichaTecnicaEntrada.Html = FormaterUtils.FormatDecimalPTBR(totalFichaTecnicaEntrada);

            pnlNFePropriaSaida.Html = FormaterUtils.FormatDecimalPTBR(totalNfePropriaSaida);
            pnlECFSaida.Html = FormaterUtils.FormatDecimalPTBR(totalEcfSaida);
            pnlVenda.Html = FormaterUtils.FormatDecimalPTBR(totalVenda);
            pnlAjusteSaidaEstoque.Html = FormaterUtils.FormatDecimalPTBR(totalAjusteSaidaEstoque);
            pnlSaidaDiversa.Html = FormaterUtils.FormatDecimalPTBR(totalSaidaDiversa);
            pnlCondicionalSaida.Html = FormaterUtils.FormatDecimalPTBR(totalCondicionalSaida);
            // Shows invoiced future sales in green and future-sale pickups in red, separated by a
            // slash.
            pnlVendaFuturaRetirada.Html = $@"
                <table style='float: right;'>
                    <tr>
                        <td>
                            <div class='css-class-TextGreen12pxBold'>{FormaterUtils.FormatDecimalPTBR(totalVendaFuturaEntrega)}</div>
                        </td>
                        <td>
                            <div class='css-class-TextBold'>/</div>
                        </td>
                        <td> 
                            <div class='css-class-TextRed12pxBold'>{FormaterUtils.FormatDecimalPTBR(totalVendaFuturaRetirada)}</div>
                        </td>
                    </tr>
                </table>";
            pnlFichaTecnicaSaida.Html = FormaterUtils.FormatDecimalPTBR(totalFichaTecnicaSaida);

            // The initial stock is not added again because it is already inside
            // totalEstoqueAnterior. For example, previous 10, entries 5 and exits 3 give 12.
            var totalEstoque = totalEstoqueAnterior + totalNfeFornecedor + totalNfePropriaEntrada + totalAjusteEntradaEstoque + totalEntradaEstoque + totalEstorno + totalCondicionalEntrada + totalFichaTecnicaEntrada + totalVendaFuturaEntrega
                             - totalNfePropriaSaida - totalEcfSaida - totalVenda - totalAjusteSaidaEstoque - totalSaidaDiversa - totalCondicionalSaida - totalVendaFuturaRetirada - totalFichaTecnicaSaida;

            // Packagings that do not allow fractional stock show the balance with its decimals cut
            // off toward zero: 12.75 becomes 12 and -2.5 becomes -2. This applies only when the
            // combo's packaging was loaded.
            if (produtoEmbalagemVO != null && !produtoEmbalagemVO.IsEstoqueFracionado)
            {
                totalEstoque = Math.Truncate(Convert.ToDecimal(totalEstoque));
            }

            // A balance of exactly zero is shown in blue.
            var cssTotalEstoque = (totalEstoque >= 0) ? "css-class-TextBlue12pxBold" : "css-class-TextRed12pxBold";

            pnlEstoqueTotal.Html = $"<div class='{cssTotalEstoque}'>{FormaterUtils.FormatDecimalPTBR(totalEstoque)}</div>";

            // When a type panel is already selected, the grid is reloaded so its rows follow the
            // new filters.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenTipoFiltro.StatelessValue)))
            {
                this.gridInfo.Reload();
            }
        }

        /// <summary>
        /// Rebuilds the grid pre-filters on each load. The company filter is always applied. The
        /// other filters apply only when a type is selected in HiddenTipoFiltro. Without a type, or
        /// on any error, the grid is limited to code 99.
        /// </summary>
        private void GridInfo_PrepareGridFilters()
        {
            var kardex = new ProdutoEstoqueMovimentacaoVW();

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            try
            {
                // Clearing first keeps filters from earlier loads from piling up.
                gridInfo.ClearPreFilters();
                gridInfo.AddPreFilter(() => kardex.Empresa.Id, empresa.Id);

                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenTipoFiltro.StatelessValue)))
                {
                    // The stored type is normalised to a string, with -1 as the fallback, then
                    // converted to an integer for each comparison below.
                    string tipo = FormaterUtils.FormatDoubleOrLong(HiddenTipoFiltro.StatelessValue, -1);

                    // Throws when no product is selected; the catch below then adds the code 99
                    // filter.
                    var consultaCompletaArgs = CarregarDados();

                    // Date limits are skipped for the initial-stock type so its entries are listed
                    // whatever their date.
                    if (consultaCompletaArgs.DataInicial != null && ConvertibleUtils.ToInteger(tipo) != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstoqueInicial))
                        gridInfo.AddPreFilter(() => kardex.DataHora >= ((DateTime)consultaCompletaArgs.DataInicial).Date);
                    // The end date is made inclusive by going up to the last tick of that day. A
                    // final day D matches movements up to D at 23:59:59.9999999.
                    if (consultaCompletaArgs.DataFinal != null && ConvertibleUtils.ToInteger(tipo) != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstoqueInicial))
                        gridInfo.AddPreFilter(() => kardex.DataHora <= ((DateTime)consultaCompletaArgs.DataFinal).Date.AddDays(1).AddTicks(-1));

                    if (consultaCompletaArgs.Produto != null)
                        gridInfo.AddPreFilter(() => kardex.Produto.Id, consultaCompletaArgs.Produto.Id);
                    if (consultaCompletaArgs.ProdutoEmbalagem != null)
                        gridInfo.AddPreFilter(() => kardex.ProdutoEmbalagem.Id, consultaCompletaArgs.ProdutoEmbalagem.Id);
                    if (consultaCompletaArgs.ClientePessoa != null)
                        gridInfo.AddPreFilter(() => kardex.PessoaCliente.Id, consultaCompletaArgs.ClientePessoa.Id);
                    // The seller filter compares the seller's person id, as loaded in
                    // CarregarDados.
                    if (consultaCompletaArgs.Vendedor != null)
                        gridInfo.AddPreFilter(() => kardex.PessoaVendedor.Id, consultaCompletaArgs.Vendedor.PessoaFisica.Pessoa.Id);
                    if (consultaCompletaArgs.Cfop != null)
                        gridInfo.AddPreFilter(() => kardex.Cfop.Id, consultaCompletaArgs.Cfop.Id);

                    // Every type except future-sale pickup filters by its exact code.
                    if (ConvertibleUtils.ToInteger(tipo) != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaVendaFuturaRetirada))
                    {
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo, tipo);
                    }
                    else
                    {
                        // For future-sale pickup, the grid shows rows whose code is none of those
                        // listed here.
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaNFeFornecedor));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaNFePropriaManual));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaNFePropriaManual));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaECFSaida));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaNFePropria));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstoqueInicial));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaNFePropria));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.Venda));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.AjusteEntradaEstoque));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.AjusteSaidaEstoque));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstoque));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaVendaFuturaFaturamento));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaDiversa));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.EntradaEstorno));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.CondicionalSaida));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.CondicionalEntrada));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaVendaFuturaRetirada));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.FichaTecnicaEntrada));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.FichaTecnicaSaida));
                        gridInfo.AddPreFilter(() => kardex.CodigoTipo != EnumUtils.GetValue(TipoEntradaSaidaEnum.SaidaDiversa));
                    }
                    
                }
                else
                {
                    // With no type chosen, the grid is limited to code 99.
                    gridInfo.AddPreFilter(() => kardex.CodigoTipo, 99);
                }
            }
            catch
            {
                // Filters added before the failure stay in place, and the code 99 filter is added
                // on top of them.
                gridInfo.AddPreFilter(() => kardex.CodigoTipo, 99);
            }
        }

        /// <summary>
        /// Configures the grid's entity, ordering, paging and columns. The packaging quantity is
        /// read once here and captured by the two "Sel." renderers, so those columns show movements
        /// in units of the packaging searched. For example, 24 entries with a quantity of 12 show
        /// as 2.
        /// </summary>
        private void GridInfo_PrepareGrid(ConsultaEventArgs args)
        {
            // Defaults to 1 so a missing or zero quantity leaves values unchanged and never
            // divides by zero.
            decimal qtdEmbalagem = 1;
            if (this.hiddenQuantidadeEmbalagem.StatelessValue != null && ConvertibleUtils.ToDecimal(FormaterUtils.FormatString(this.hiddenQuantidadeEmbalagem.StatelessValue)) != 0)
            {
                qtdEmbalagem = ConvertibleUtils.ToDecimal(FormaterUtils.FormatString(this.hiddenQuantidadeEmbalagem.StatelessValue));
            }

            var produtoEstoqueMovimentacao = new ProdutoEstoqueMovimentacaoVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = produtoEstoqueMovimentacao;
            args.GridPanel.EntityType = produtoEstoqueMovimentacao.GetType();

            // The grid loads only when PanelClick or PesquisarValores calls Reload.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.FooterToolBar.Visible = true;
            args.GridPanel.HasPagination = true;

            // Rows are ordered by movement date, 100 per page.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => produtoEstoqueMovimentacao.DataHora);
            args.GridPanel.PageSize = 100;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.Codigo, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 100, Alignment = Alignment.Left, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.Empresa.Id, new ColumnMetaData() { Sortable = true, Header = "Empresa", Width = 100, Alignment = Alignment.Left, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.CodigoTipo, new ColumnMetaData() { Sortable = true, Fixed = true, Header = "Tipo", Width = 50, Alignment = Alignment.Left, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.TipoDescricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 170, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Emb", Width = 70, Alignment = Alignment.Left, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.ProdutoEmbalagem.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 260, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData() { Sortable = true, Header = "UN", Width = 50, Renderer = new TextRenderer() });
            // Bound to the whole row so the renderer can divide Entradas. ExpressionOrder keeps
            // sorting on the raw Entradas value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao, new ColumnMetaData() { Sortable = true, Header = "Entradas Sel.", Width = 105, Alignment = Alignment.Left, ExpressionOrder = () => produtoEstoqueMovimentacao.Entradas, Renderer = new DelegateRenderer(arg =>
            {
                var movimentacao = ((ProdutoEstoqueMovimentacaoVW)arg);
                return new DecimalFlexRenderer("0.00##", movimentacao.Entradas / qtdEmbalagem);
            }) });
            // Same as the entries column, using Saidas.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao, new ColumnMetaData() { Sortable = true, Header = "Saidas Sel.", Width = 90, Alignment = Alignment.Left, ExpressionOrder = () => produtoEstoqueMovimentacao.Saidas, Renderer = new DelegateRenderer(arg =>
            {
                var movimentacao = ((ProdutoEstoqueMovimentacaoVW)arg);
                return new DecimalFlexRenderer("0.00##", movimentacao.Saidas / qtdEmbalagem);
            }) });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.ValorUnitario, new ColumnMetaData() { Sortable = true, Header = "Vlr Un", Width = 90, Alignment = Alignment.Left, Renderer = new DecimalFlexRenderer() });
            // The "Trib" columns show raw Entradas and Saidas without dividing by the packaging
            // quantity.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.Entradas, new ColumnMetaData() { Sortable = true, Header = "Entradas Trib", Width = 100, Alignment = Alignment.Left, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.Saidas, new ColumnMetaData() { Sortable = true, Header = "Saidas Trib", Width = 90, Alignment = Alignment.Left, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.ProdutoEmbalagem.QtdeEmbalagem, new ColumnMetaData() { Sortable = true, Header = "Qtd Emb", Width = 80, Alignment = Alignment.Left, Renderer = new DecimalFlexOrIntegerRenderer(2, 10) });
            // Commercial-unit quantities come straight from the view, with no division.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.EntradasComercial, new ColumnMetaData() { Sortable = true, Header = "Entradas Com", Width = 105, Alignment = Alignment.Left, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.SaidasComercial, new ColumnMetaData() { Sortable = true, Header = "Saidas Com", Width = 90, Alignment = Alignment.Left, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.DataHora, new ColumnMetaData() { Sortable = true, Header = "Data", Width = 120, Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.PessoaCliente.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Cliente", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.PessoaVendedor.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Vendedor", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.Usuario.Nome, new ColumnMetaData() { Sortable = true, Header = "Usuário", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => produtoEstoqueMovimentacao.Cfop.Id, new ColumnMetaData() { Sortable = true, Header = "CFOP", Width = 80, Renderer = new TextRenderer() });
        }

        /// <summary>
        /// Returns true when a UsuarioAcessoMenuVO row links the user to the given menu id, and
        /// false when no such row exists.
        /// </summary>
        private bool VerificarUsuarioAcesso(UsuarioVO usuario, double menuId)
        {
            var usuarioAcessoMenu = new UsuarioAcessoMenuVO();
            usuarioAcessoMenu = EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                usuarioAcessoMenu,
                ExpressionList.New(() => usuarioAcessoMenu.Menu.Id),
                DetachedCriteria.New(() => usuarioAcessoMenu.Menu.Id == menuId, () => usuarioAcessoMenu.Usuario.Id == usuario.Id)
            );

            return usuarioAcessoMenu != null;
        }

        /// <summary>
        /// Returns true when a UsuarioAcessoRelatorioVO row links the user to the given report id.
        /// OnInit uses it with 69d to decide whether the print item is shown.
        /// </summary>
        private bool VerificarUsuarioRelatorio(UsuarioVO usuario, double relatorioId)
        {
            var usuarioAcessoRelatorio = new UsuarioAcessoRelatorioVO();
            usuarioAcessoRelatorio = EntityUtils.GetEntityByCriteria<UsuarioAcessoRelatorioVO>(
                usuarioAcessoRelatorio,
                ExpressionList.New(() => usuarioAcessoRelatorio.Relatorio.Id),
                DetachedCriteria.New(() => usuarioAcessoRelatorio.Relatorio.Id == relatorioId, () => usuarioAcessoRelatorio.Usuario.Id == usuario.Id)
            );

            return usuarioAcessoRelatorio != null;
        }

        /// <summary>
        /// Hides the base Master property with one typed as WMGenericDefault. The cast fails at
        /// runtime if the page uses another master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
