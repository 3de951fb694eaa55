/*
 * Supplier list page for legal-entity suppliers that configures the master's search grid over the
 * FornecedorPessoaJuridicaVW view. OnPreInit sets the grid's locking view before the page builds.
 * Page_Load points the grid's operation URL at the matching edit page and hooks two master events.
 * One registers the search filters after the filter XML is loaded; the other sets title, order,
 * paging and columns once the grid is prepared. Each handler builds a fresh view instance whose
 * members its lambdas name, and turns any exception into an error notification instead of letting
 * it escape.
 */
namespace PelnoDex.Web.Cadastros.Fornecedor
{
    using System;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.SqlCommand;
    using Ext.Net;
    using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
    using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Utils;
    using System.Linq.Expressions;
    using PelnoDex.Business;

    public partial class FrmCad_FornecedorPessoaJuridica : WPCadastro
    {
        #region Protected methods

        /// <summary>
        /// Evento chamado antes da inicialização da página
        /// </summary>
        /// <param name="e">Objeto EventArgs que contém os dados do evento</param>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // This is done in PreInit, which runs before Init and Page_Load, so it comes ahead of
            // the page's control and load steps.
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Evento chamado quando a página carregado
        /// </summary>
        /// <param name="sender">Objeto sender</param>
        /// <param name="e">Objeto EventArgs que contém os dados do evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            //Página de configuração dos cadastros
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaJuridicaOperacao.aspx";

            // Both handlers are subscribed here, so they only see events the master raises after
            // Page_Load.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Evento chamado após carregar o XML de filtros da tela de consulta
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                FornecedorPessoaJuridicaVW entityInstance = new FornecedorPessoaJuridicaVW();
                // InitFilters is called first with the same instance the AddFilter lambdas below
                // refer to. Each AddFilter then pairs a member path with its label.
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                // Pessoa is added both as the whole reference and, below, through its NomeRazao,
                // CpfCnpj and RgIe members, giving separate filters.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa, "Pessoa");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa.NomeRazao, "Nome");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa.CpfCnpj, "CNPJ");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaJuridica.Pessoa.RgIe, "IE");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Endereco.Municipio.Nome, "Município");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Fone.Fone, "Fone");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Endereco.Cep, "CEP");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Email.Email, "Email");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Endereco.Bairro.Nome, "Bairro");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Segmento, "Segmento");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Tipo, "Tipo");
                // Inativo is the only filter given extra settings: a value array holding false,
                // and a FilterConfig with IsConsiderOnFilterAll on.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Inativo, "Inativo", false, new object[] { false }, @"Inativo", false, new FilterConfig() { IsConsiderOnFilterAll = true }, false, 0);
            }
            catch (Exception ex)
            {
                // A failure stops at the filter that threw; filters added before it stay, and the
                // user sees a notification.
                ControlUtils.ShowNotificationError(ex);
            }
        }


        /// <summary>
        /// Evento chamado após preparar a grid para consulta
        /// </summary>
        /// <param name="args">Objeto ConsultaEventArgs que contém os dados do evento</param>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {

                //Pega a entidades para as configurações de colunas para consulta
                FornecedorPessoaJuridicaVW entityInstance = new FornecedorPessoaJuridicaVW();

                //Título da pesquisa
                Master.Master.Title = @"Consulta de Fornecedor (PJ)";

                //Propriedades da grid
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                // SearchConfig.EntityInstance and EntityType come from the same instance, so the
                // search and the grid's type describe the same view.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // With pagination on, results come in pages of 100 rows rather than all at once.
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                //Adiciona as colunas da grid.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Inativo, new ColumnMetaData() { Sortable = false, Header = @"", Fixed = true, Width = 25, Renderer = RendererUtils.RedCross(x => (bool)x) });
                // Codes are right-aligned and drawn with IntegerRenderer; the Pessoa id column
                // below follows the same layout.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Header = @"Código", Width = 75, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.Id, new ColumnMetaData() { Header = @"Pessoa", Width = 75, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.NomeRazao, new ColumnMetaData() { Header = @"Razão", Width = 330, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.ApelidoFantasia, new ColumnMetaData() { Header = @"Fantasia", Width = 330, Renderer = new TextRenderer() });
                // CNPJ uses CpfCnpjRenderer, while the name, trade name and IE columns use plain
                // TextRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.CpfCnpj, new ColumnMetaData() { Header = @"CNPJ", Width = 120, Renderer = new CpfCnpjRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaJuridica.Pessoa.RgIe, new ColumnMetaData() { Header = @"IE", Width = 100, Renderer = new TextRenderer() });
            }
            catch (Exception ex)
            {
                // As with the filters, a failure keeps the columns added so far and shows a
                // notification.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Propriedade que obtém o master page.
        /// </summary>
        public WMCadastro Master { get { return (WMCadastro)base.Master; } }
        #endregion
    }
}
