/*
 * Shows one operation's payment document together with two grids of payable installments.
 * Page_Load decrypts the operation key from the query string and attaches each grid's handlers,
 * binding one handler to build columns and another to add pre-filters. It then sets up the back
 * button and, on the first request only, loads the payment document into Pagamento. The grid
 * titled "Parcelas Geradas" keeps installments whose OperacaoGeradora is that operation. The grid
 * titled "Parcelas Renegociadas" keeps those whose DocumentoPagamento.Operacao is that operation.
 * Both filter handlers read Pagamento.Operacao and its Empresa, so they depend on Pagamento having
 * been loaded.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Web.UI;
using System.Linq.Expressions;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar
{
    public partial class FrmDetalhesRenegociacao : WPGenerica
    {
        /// <summary>
        /// Decrypted value of the "Operacao" query-string parameter. Page_Load passes it to
        /// DetachedCriteria.NewFromKeys to find the payment document.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// Decrypted value of the optional "ParentButton" parameter. It is set only when that
        /// parameter is present, and it names the parent's button that the back button clicks.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// Payment document for OperacaoPrimaryKey, assigned only in the non-postback branch of
        /// Page_Load. Both PrepareGridFilters handlers dereference its Operacao and
        /// Operacao.Empresa.
        /// </summary>
        public DocumentoPagamentoVO Pagamento { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page's load logic runs before this page reads parameters or wires its
            // grids.
            base.Page_Load(sender, e);

            // Any exception raised below, from decrypting, wiring or loading, is caught here. It
            // is reported through ShowApplicationError instead of propagating out of Page_Load.
            try
            {
                var parametros = Page.Request.QueryString;
                // The query string carries the key encrypted, and only the decrypted text is kept.
                OperacaoPrimaryKey = EncryptUtils.Decrypt(parametros["Operacao"]);

                // A new page instance is created for each ASP.NET request, so these subscriptions
                // are made on every request, postbacks included. PrepareGrid builds the column
                // layout, HiddenPreFilters points the grid at its PHidden field, and
                // PrepareGridFilters adds the pre-filters.
                gridParcelasGeradas.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridParcelasGeradas_FrmLoad);
                gridParcelasGeradas.HiddenPreFilters = gridParcelasGeradasHiddenPreFilters;
                gridParcelasGeradas.PrepareGridFilters += gridParcelasGeradas_PrepareGridFilters;
                // Same wiring as above for the second grid, which uses its own handlers and hidden
                // field.
                gridParcelasRenegociadas.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridParcelasRenegociadas_FrmLoad);
                gridParcelasRenegociadas.HiddenPreFilters = gridParcelasRenegociadasHiddenPreFilters;
                gridParcelasRenegociadas.PrepareGridFilters += gridParcelasRenegociadas_PrepareGridFilters;

                // With a ParentButton, two script fragments are appended to the back button's
                // click handler. The first hides the parent control and the second clicks the
                // named button in the parent. Without one, the click destroys the parent control
                // instead.
                if (parametros["ParentButton"] != null)
                {
                    ParentButton = EncryptUtils.Decrypt(parametros["ParentButton"]);
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                }
                else
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // The payment document is fetched only on the first request. On postbacks this
                // branch is skipped and Pagamento is not assigned here.
                if (!IsPostBack)
                {
                    var pagamento = new DocumentoPagamentoVO();
                    // The new instance supplies the entity type and the property path Operacao.Id
                    // for the query, and OperacaoPrimaryKey supplies the key. The variable is then
                    // overwritten with the entity that GetEntityByCriteria returns.
                    pagamento = EntityUtils.GetEntityByCriteria<DocumentoPagamentoVO>(pagamento, ExpressionList.New(() => pagamento.Operacao.Id), DetachedCriteria.NewFromKeys(pagamento, OperacaoPrimaryKey));

                    Pagamento = pagamento;
                }
            }
            catch(Exception ex)
            {
                // Only the exception message reaches the user, not its type or stack trace.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Pre-filters for "Parcelas Geradas": it adds the operation id and company id of
        /// Pagamento's operation against OperacaoGeradora.Id and OperacaoGeradora.Empresa.Id. The
        /// throwaway entity instance exists only so the lambdas can name those property paths.
        /// </summary>
        private void gridParcelasGeradas_PrepareGridFilters()
        {
            DocumentoParcelaPagarVO entityInstance = new DocumentoParcelaPagarVO();
            gridParcelasGeradas.AddPreFilter(() => entityInstance.OperacaoGeradora.Id, Pagamento.Operacao.Id);
            gridParcelasGeradas.AddPreFilter(() => entityInstance.OperacaoGeradora.Empresa.Id, Pagamento.Operacao.Empresa.Id);
        }

        /// <summary>
        /// Column and search setup for "Parcelas Geradas". It sets a 1000-row page limit,
        /// pagination, automatic loading, ordering by Id, and eight columns from Situação to Pago.
        /// All columns read from DocumentoParcelaPagarVO, the entity type that EntityType is set to
        /// here.
        /// </summary>
        private void gridParcelasGeradas_FrmLoad(ConsultaEventArgs args)
        {
            DocumentoParcelaPagarVO entityInstance = new DocumentoParcelaPagarVO();

            // Each page of this grid can hold up to 1000 installments.
            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "Parcelas Geradas";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // AutoLoad makes the store fetch its rows without a separate load call.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            // Ordering by Id keeps installment order the same between loads and pages.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);


            // Situação shows the description of the installment's Situacao at a fixed 70 width. It
            // differs from the other grid's 85 only in width.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Situacao.Descricao, new ColumnMetaData()
                                                                                                                    {
                                                                                                                        Sortable = false,
                                                                                                                        Header = "Situação",
                                                                                                                        Width = 70,
                                                                                                                        Fixed = true,
                                                                                                                        Lazy = true
                                                                                                                    });

            // The person id of the installment's contract is left-aligned and formatted by
            // IntegerRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoPagar.Pessoa.Id,
                                                                new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Width = 65, Header = "Pessoa", Fixed=true, Renderer= new IntegerRenderer() });

            // Nome is the only column here without Fixed set, and it has no Renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoPagar.Pessoa.NomeRazao,
                                                                new ColumnMetaData { Width = 25, Alignment = Ext.Net.Alignment.Center, Header = "Nome" });

            // The contract id is shown with TextRenderer, not the IntegerRenderer used for the
            // person id.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoPagar.Id,
                                                                new ColumnMetaData { Sortable = false, Header = "Contrato", Width = 65, Fixed = true, Renderer = new TextRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Parcela, new ColumnMetaData { Sortable = false, Header = "Parcela", Width = 65, Fixed = true,  Alignment = Ext.Net.Alignment.Left, Renderer = new IntegerRenderer() });

            // The payment date is right-aligned and formatted by DateRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataPagamento,
                                                                new ColumnMetaData
                                                                    {
                                                                        Sortable = false,
                                                                        Header = "Pagamento",
                                                                        Width = 80,
                                                                        Fixed = true,
                                                                        Alignment = Ext.Net.Alignment.Right,
                                                                        Renderer = new DateRenderer()
                                                                    });

            // Valor (ValorCapitalTotal) and Pago (ValorLiquidado) share the same width, alignment
            // and DoubleRenderer, so they line up side by side.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorCapitalTotal,
                                                                new ColumnMetaData
                                                                    {
                                                                        Sortable = false,
                                                                        Header = "Valor",
                                                                        Width = 90,
                                                                        Fixed = true,
                                                                        Alignment = Ext.Net.Alignment.Left,
                                                                        Renderer = new DoubleRenderer()
                                                                    });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorLiquidado,
                                                                new ColumnMetaData
                                                                    {
                                                                        Sortable = false,
                                                                        Header = "Pago",
                                                                        Fixed = true,
                                                                        Width = 90,
                                                                        Alignment = Ext.Net.Alignment.Left,
                                                                        Renderer = new DoubleRenderer()
                                                                    });
        }

        /// <summary>
        /// Pre-filters for "Parcelas Renegociadas". The operation match here goes through
        /// DocumentoPagamento.Operacao rather than OperacaoGeradora, against the same ids from
        /// Pagamento.
        /// </summary>
        private void gridParcelasRenegociadas_PrepareGridFilters()
        {
            DocumentoParcelaPagarVO entityInstance = new DocumentoParcelaPagarVO();
            gridParcelasRenegociadas.AddPreFilter(() => entityInstance.DocumentoPagamento.Operacao.Id, Pagamento.Operacao.Id);
            gridParcelasRenegociadas.AddPreFilter(() => entityInstance.DocumentoPagamento.Operacao.Empresa.Id, Pagamento.Operacao.Empresa.Id);
        }

        /// <summary>
        /// Mirrors gridParcelasGeradas_FrmLoad with the same eight columns, page limit and
        /// ordering. The title differs, and the Situação and Pagamento columns are 85 wide instead
        /// of 70 and 80.
        /// </summary>
        private void gridParcelasRenegociadas_FrmLoad(ConsultaEventArgs args)
        {
            DocumentoParcelaPagarVO entityInstance = new DocumentoParcelaPagarVO();

            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "Parcelas Renegociadas";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Situacao.Descricao, new ColumnMetaData()
            {
                Sortable = false,
                Header = "Situação",
                Width = 85,
                Fixed = true,
                Lazy = true
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoPagar.Pessoa.Id,
                                                                new ColumnMetaData
                                                                {
                                                                    Alignment = Ext.Net.Alignment.Left,
                                                                    Width = 65,
                                                                    Header = "Pessoa",
                                                                    Fixed = true,
                                                                    Renderer = new IntegerRenderer()
                                                                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoPagar.Pessoa.NomeRazao,
                                                                new ColumnMetaData { Width = 25, Alignment = Ext.Net.Alignment.Center, Header = "Nome" });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoContratoPagar.Id,
                                                                new ColumnMetaData { Sortable = false, Header = "Contrato", Width = 65, Fixed = true, Renderer = new TextRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Parcela, new ColumnMetaData { Sortable = false, Header = "Parcela", Width = 65, Fixed = true, Alignment = Ext.Net.Alignment.Left, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataPagamento,
                                                                new ColumnMetaData
                                                                {
                                                                    Sortable = false,
                                                                    Header = "Pagamento",
                                                                    Width = 85,
                                                                    Fixed = true,
                                                                    Alignment = Ext.Net.Alignment.Right,
                                                                    Renderer = new DateRenderer()
                                                                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorCapitalTotal,
                                                                new ColumnMetaData
                                                                {
                                                                    Sortable = false,
                                                                    Header = "Valor",
                                                                    Width = 90,
                                                                    Fixed = true,
                                                                    Alignment = Ext.Net.Alignment.Left,
                                                                    Renderer = new DoubleRenderer()
                                                                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorLiquidado,
                                                                new ColumnMetaData
                                                                {
                                                                    Sortable = false,
                                                                    Header = "Pago",
                                                                    Fixed = true,
                                                                    Width = 90,
                                                                    Alignment = Ext.Net.Alignment.Left,
                                                                    Renderer = new DoubleRenderer()
                                                                });
        }

        /// <summary>
        /// Typed access to the master page. The cast throws InvalidCastException if the page runs
        /// under a master that is not a WMGenericBase.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
