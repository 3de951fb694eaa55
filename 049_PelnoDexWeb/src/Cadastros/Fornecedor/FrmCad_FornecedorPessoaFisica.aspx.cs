/*
 * Sets up the search grid for suppliers who are individuals. At load it points the grid's
 * operation URL to the matching operation page and attaches two callbacks to the master's search
 * control. PrepareGridFiltersAfterXml registers the filterable fields of a
 * FornecedorPessoaFisicaVW view. AfterPrepareGrid sets the page title, sort order, entity type,
 * paging and visible columns. Each callback builds its own view instance and names fields through
 * member-access lambdas, so filters and columns follow the view's properties. An exception in
 * either callback is shown as a notification and not rethrown.
 */
using System;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
using PelnoDex.Web.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Fornecedor
{
    public class FrmCad_FornecedorPessoaFisica : WPCadastro
    {
        #region Propriedades

        /// <summary>
        /// Hides the base Master with a typed cast, so the page must run under a WMCadastro master
        /// or this getter throws InvalidCastException.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        #endregion

        #region Eventos de Página


        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs after the base pre-init and before Load, so the locking setting is already in
            // the HTTP context when the grid is prepared later in the request.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The leading ~ makes the path relative to the application root, and it names the
            // individual-supplier operation page.
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisicaOperacao.aspx";
            // A new page object is created per request, so attaching here on each load gives one
            // subscription per request.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        #endregion

        #region Eventos de Consulta

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                // The instance serves only as the root of the lambdas below, which pass member
                // paths such as Endereco.Municipio.Nome to the filter list.
                FornecedorPessoaFisicaVW fornecedor = new FornecedorPessoaFisicaVW();

                // Inicia Filtros
                this.Master.CadastroConsulta.GridPanel.InitFilters(fornecedor);

                // Filtros
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Id, "Código");
                // Filters on the Pessoa reference itself, while the next filters reach into its
                // fields.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.PessoaFisica.Pessoa, "Pessoa");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.PessoaFisica.Pessoa.NomeRazao, "Nome");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.PessoaFisica.Pessoa.CpfCnpj, "CNPJ");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.PessoaFisica.Pessoa.RgIe, "IE");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Endereco.Municipio.Nome, "Município");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Fone.Fone, "Fone");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Endereco.Cep, "CEP");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Email.Email, "Email");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Endereco.Bairro.Nome, "Bairro");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Segmento, "Segmento");
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Tipo, "Tipo");
                // Uses the longer overload, which passes false inside an object array and a
                // FilterConfig with IsConsiderOnFilterAll set, alongside the label.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => fornecedor.Inativo, "Inativo", false, new object[] { false }, "Inativo", false, new FilterConfig() { IsConsiderOnFilterAll = true }, false, 0);
            }
            catch (Exception ex)
            {
                // An exception stops the remaining AddFilter calls, but filters added before it
                // stay registered.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                // This instance is separate from the one used for filters, so the columns are
                // built from their own lambda root.
                FornecedorPessoaFisicaVW fornecedor = new FornecedorPessoaFisicaVW();

                // Master.Master reaches the master above WMCadastro, which is where the title is
                // set.
                this.Master.Master.Title = "Consulta de Fornecedor (PF)";

                //Local da Ordenação
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => fornecedor.Id);

                //Config
                args.GridPanel.SearchConfig.EntityInstance = fornecedor;
                // Taking the type from the instance keeps EntityType in step with EntityInstance.
                args.GridPanel.EntityType = fornecedor.GetType();
                args.GridPanel.HasPagination = true;
                // With paging on, 250 matching rows would be shown as 3 pages of 100, 100 and 50.
                args.GridPanel.PageSize = 100;



                // Add propriedades visiveis na consulta
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.Inativo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = RendererUtils.RedCross(x => (bool)x) });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.Id, new ColumnMetaData() { Header = "Código", Width = 75, Alignment = Ext.Net.Alignment.Left, Renderer = new IntegerRenderer() });
                // Shows the person's Id as an integer column, while the matching filter works on
                // the Pessoa reference.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.PessoaFisica.Pessoa.Id, new ColumnMetaData() { Header = "Pessoa", Width = 75, Alignment = Ext.Net.Alignment.Left, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Nome", Width = 330, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.PessoaFisica.Pessoa.ApelidoFantasia, new ColumnMetaData() { Header = "Apelido", Width = 330, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.PessoaFisica.Pessoa.CpfCnpj, new ColumnMetaData() { Header = "CPF", Width = 120, Renderer = new CpfCnpjRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => fornecedor.PessoaFisica.Pessoa.RgIe, new ColumnMetaData() { Header = "RG", Width = 100, Renderer = new TextRenderer() });


            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion
    }
}
