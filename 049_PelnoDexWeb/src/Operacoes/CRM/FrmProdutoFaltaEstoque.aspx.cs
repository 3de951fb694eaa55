/*
 * Shows out-of-stock product records (ProdutoFaltaEstoqueVO) in a paged, filterable consulta grid
 * and hosts a window form for entering one. OnInit adds five action menu items to the grid, each
 * tied to a client-side JavaScript function by name; Finalizar and Cancelar ask for a yes/no
 * confirmation first. Page_Load runs on every request. It attaches the grid's PrepareGrid and
 * PrepareGridFilters callbacks and sets up the four lookup fields: empresa, embalagem, cliente and
 * vendedor. consulta_PrepareGridFilters builds the filter bar, and PrepareGrid defines the
 * columns, sort order and entity type. Both use a fresh ProdutoFaltaEstoqueVO only as the target
 * of property expressions.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.SqlCommand;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Util;
using Veltatec.Data.Framework.Enum;

namespace PelnoDex.Web.Operacoes.CRM
{
    /// <summary>
    /// Page code-behind whose protected control fields are filled by ASP.NET from the page markup,
    /// matched by ID, before OnInit and Page_Load use them.
    /// </summary>
    public class FrmProdutoFaltaEstoque : Gui.Web.Pages.WPGenerica
    {
        #region Controls

        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel3;
        protected UcConsulta consulta;
        protected PHidden HiddenPreFilters;
        protected PWindow window;
        protected PPanel PPanel1;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        protected PPanel panelForm;
        /// <summary>
        /// Each CompositeField pairs a PEntitySearchField, which holds the code, with a PTextBox
        /// that Page_Load sets as its DefaultTextControl to show the looked-up description.
        /// </summary>
        protected CompositeField cpfEmpresa;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected CompositeField cpfProdutoEmbalagem;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PTextBox txtDescricao;
        protected CompositeField cpfCliente;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected CompositeField cpfVendedor;
        protected PEntitySearchField txtVendedor;
        protected PTextBox txtVendedorDescricao;
        protected PTextBox txtQuantidade;
        protected PTextBox txtEstoque;
        protected PDateBox txtData;
        protected PTextBox txtHora;

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Master with a typed cast, so it throws InvalidCastException if the page
        /// runs under another master type. Page_Load uses it to reach the outer master, and
        /// PrepareGrid uses it to set the title.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master => (Gui.Master.Pages.WMGenericDefault)base.Master;

        #endregion

        #region Event Handlers

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, ahead of OnInit and Page_Load, so the grid view setting for this
            // request is in place before the menu items and grid are configured.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            // Click.Fn only names a JavaScript function for the browser to call with the click
            // arguments. The server handles no event for these menu items.
            MenuItem menuIncluir = new MenuItem
            {
                ID = "menuIncluir",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };
            menuIncluir.Listeners.Click.Fn = "menuIncluirFn";
            consulta.AddMenuItemAcoes(menuIncluir);

            MenuItem menuEditar = new MenuItem
            {
                ID = "menuEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            menuEditar.Listeners.Click.Fn = "menuEditarFn";
            consulta.AddMenuItemAcoes(menuEditar);

            MenuItem menuDetalhar = new MenuItem
            {
                ID = "menuDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.Listeners.Click.Fn = "menuDetalharFn";
            consulta.AddMenuItemAcoes(menuDetalhar);

            MenuItem menuFinalizar = new MenuItem
            {
                ID = "menuFinalizar",
                Text = "Finalizar",
                IconCls = "css-class-btnConfirmar"
            };
            // Uses Handler instead of Fn because the handler script is the confirmation dialog
            // itself. menuFinalizarFn() runs only when the user answers yes.
            menuFinalizar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoScript(
                "Atenção",
                "Deseja realmente Finalizar este item?",
                "menuFinalizarFn()");

            consulta.AddMenuItemAcoes(menuFinalizar);

            MenuItem menuCancelar = new MenuItem
            {
                ID = "menuCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar"
            };
            // Same pattern as Finalizar: menuCancelarFn() runs only after the user confirms in the
            // yes/no dialog.
            menuCancelar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoScript(
                "Atenção",
                "Deseja realmente Cancelar este item?",
                "menuCancelarFn()");

            consulta.AddMenuItemAcoes(menuCancelar);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The consulta control is given the master of this page's master, one level above
                // the WMGenericDefault returned by the Master property.
                consulta.Master = (System.Web.UI.MasterPage)Master.Master;
                // These subscriptions are repeated on every request because .NET event delegates
                // are not kept between postbacks. Without them the grid would have no columns or
                // filters on a postback.
                consulta.PrepareGrid += PrepareGrid;
                // The grid shows 50 rows per page. Pagination itself is switched on in
                // PrepareGrid.
                consulta.GridPanel.SetPageLimit(50);

                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // The page's HiddenPreFilters control is handed to the grid panel so both work on
                // the same hidden field.
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                // The empresa local exists only as the target of the lambda. SetDataColumn reads
                // the entity from the expression, and the same pattern repeats for the other three
                // lookups.
                var empresa = new EmpresaVO();
                txtEmpresa.SetDataColumn(() => empresa);
                txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
                txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
                // The same shared UserControlsExtension handlers serve the trigger button and
                // special keys of all four lookup fields, using each field's ConsultaUrl as its
                // search page.
                txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var produtoEmbalagem = new ProdutoEmbalagemVO();
                txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
                txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/FrmCad_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Only the embalagem lookup has a search-complete callback. It passes the found
                // entity to the client function txtProdutoEmbalagem_SearchCompleteListener.
                txtProdutoEmbalagem.AddSearchCompleteListener("txtProdutoEmbalagem_SearchCompleteListener(entity);");

                // The cliente lookup binds to the ClienteVW view type, not to a VO like the other
                // three fields.
                var cliente = new ClienteVW();
                txtCliente.SetDataColumn(() => cliente);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var vendedor = new VendedorVO();
                txtVendedor.SetDataColumn(() => vendedor);
                txtVendedor.DefaultTextControl = txtVendedorDescricao;
                txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
                txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Confirm calls a client-side function by name, so this page has no server-side
                // save handler.
                btnConfirmar.Listeners.Click.Fn = "btnConfirmarFn";

                // The hide-window scripts are appended (+=) only on the first request. Both
                // Cancelar and Voltar just close the window.
                if (!IsPostBack)
                {
                    btnCancelar.Listeners.Click.Handler += ExtHelper.Hide(window);
                    btnVoltar.Listeners.Click.Handler += ExtHelper.Hide(window);
                }

                // Configurar Enter nos campos
                txtQuantidade.SetNextFocusComponent(btnConfirmar);
            }
            catch (Exception ex)
            {
                // Any setup failure shows only the exception message, and the rest of the page
                // still renders.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Builds the grid's filter bar. InitFilters must receive the entity instance before any
        /// AddFilter call, because every filter expression points into that same instance.
        /// </summary>
        void consulta_PrepareGridFilters()
        {
            var entityInstance = new ProdutoFaltaEstoqueVO();

            consulta.GridPanel.InitFilters(entityInstance);

            // The Empresa filter is the only one given the extra arguments true, null and
            // "Empresa". The others pass just an expression and a label.
            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa");
            consulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem, "Embalagem");
            // This filter targets the nested ProdutoEmbalagem.Descricao, while the next one
            // targets the record's own free-text Descricao.
            consulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Descricao, "Descricao");
            consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição Avulsa");
            consulta.GridPanel.AddFilter(() => entityInstance.Cliente, "Cliente");
            consulta.GridPanel.AddFilter(() => entityInstance.Vendedor, "Vendedor");
            
            // Data is the only filter given an explicit operator, OperatorEnum.IsEqualTo.
            consulta.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.IsEqualTo, "Data");
            
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");

            // Called last, after all filters are registered, and given the same grid panel.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        /// <summary>
        /// Configures the columns, sort order and entity type of the grid passed in through
        /// ConsultaEventArgs. Errors are reported the same way as in Page_Load.
        /// </summary>
        private void PrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new ProdutoFaltaEstoqueVO();

                // The primary store does not load when the grid is first rendered, so data is
                // fetched only when a load is requested.
                args.GridPanel.StorePrimary.AutoLoad = false;
                args.GridPanel.HasPagination = true;
                // Default order is Id descending, built through an expression on the shared entity
                // instance.
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(new Expression<Func<object>>[] { () => entityInstance.Id });
                args.GridPanel.SearchConfig.UseClientSideRenderer = true;

                // Coluna de cor do estado
                args.GridPanel.SearchConfig.AddColumn(
                    () => entityInstance.Estado, new ColumnMetaData
                    {
                        Header = "",
                        Sortable = false,
                        Width = 25,
                        Renderer = new CustomFnJavaScriptRenderer("rendererProdutoFaltaEstoqueEstado"),
                        Alignment = Alignment.Right,
                        ExpressionOrder = () => entityInstance.Estado
                    });

                // Several columns show only Id through IntegerRenderer, such as empresa,
                // embalagem, cliente and vendedor. Names are added as separate columns only for
                // cliente and vendedor.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData
                {
                    Header = "Empresa",
                    Width = 75,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData
                {
                    Header = "Código",
                    Width = 75,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData
                {
                    Header = "Embalagem",
                    Width = 90,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Left
                });

                // Shows the linked embalagem's description. The next column shows the record's own
                // Descricao, which the filter bar labels "Descrição Avulsa".
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData
                {
                    Header = "Descrição",
                    Width = 300,
                    Renderer = new TextRenderer(),
                    Alignment = Alignment.Center
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Descricao, new ColumnMetaData
                {
                    Header = "Descrição Avulsa",
                    Width = 300,
                    Renderer = new TextRenderer(),
                    Alignment = Alignment.Center
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estoque, new ColumnMetaData
                {
                    Header = "Estoque",
                    Width = 75,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Quantidade, new ColumnMetaData
                {
                    Header = "Qtd",
                    Width = 75,
                    Renderer = new DecimalFlexRenderer(),
                    Alignment = Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cliente.Id, new ColumnMetaData
                {
                    Header = "Cliente",
                    Width = 75,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Left
                });

                // Nested path through Cliente.Pessoa to the name. The vendedor name below goes one
                // level deeper, through PessoaFisica.Pessoa.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cliente.Pessoa.NomeRazao, new ColumnMetaData
                {
                    Header = "Nome",
                    Width = 200,
                    Renderer = new TextRenderer(),
                    Alignment = Alignment.Center
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Vendedor.Id, new ColumnMetaData
                {
                    Header = "Vendedor",
                    Width = 90,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Vendedor.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData
                {
                    Header = "Nome",
                    Width = 200,
                    Renderer = new TextRenderer(),
                    Alignment = Alignment.Center
                });

                // Estado is bound a second time here, as text through EnumRenderer. The first,
                // 25-wide headerless column renders it with the client function
                // rendererProdutoFaltaEstoqueEstado.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado, new ColumnMetaData
                {
                    Header = "Estado",
                    Width = 100,
                    Renderer = new EnumRenderer(),
                    Alignment = Alignment.Left
                });

                // The instance and its type are attached after all columns, so the grid resolves
                // every column expression against this same object.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                // The master's title is copied from SearchConfig.Title once the configuration is
                // complete.
                Master.Title = args.GridPanel.SearchConfig.Title;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}
