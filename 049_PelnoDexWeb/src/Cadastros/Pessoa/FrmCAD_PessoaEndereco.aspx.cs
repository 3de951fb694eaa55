/*
 * Configures the address search grid. On each page load it subscribes two handlers to the master's
 * CadastroConsulta component and hides that component's actions button. The first handler
 * registers the fields the user can filter PessoaEnderecoVO records by. The second sets the grid's
 * entity type, ordering, pagination and visible columns. Both handlers create an empty
 * PessoaEnderecoVO and name its properties through lambda expressions, and both report any
 * exception through ControlUtils.ShowApplicationError instead of letting it propagate.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Cadastros.Pessoa
{
    public partial class FrmCad_PessoaEndereco : WPCadastro
    {
        #region WebPage Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Event subscriptions do not survive between requests because ASP.NET builds a new
            // page object for each one, so the handlers are attached again on every load,
            // postbacks included.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(AferPrepareGrid);

            Master.CadastroConsulta.btnAcoes.Visible = false;
        }

        #endregion WebPage Events

        #region Private Methods
        
        /// <summary>
        /// Starts the filter list with InitFilters on a fresh instance, then adds one filter per
        /// property; each string is the caption paired with that property.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                PessoaEnderecoVO entityInstance = new PessoaEnderecoVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Municipio, "Município");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Bairro, "Bairro");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Lougradouro");
                // This filter names EnderecoTipo itself, while the grid column for the same
                // caption reads EnderecoTipo.Descricao.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.EnderecoTipo, "Tipo");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Padrao, "Padrão");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets up the grid that CadastroConsulta passes in args: title, search order, the entity
        /// instance and its runtime type, paging, and then one column per displayed property.
        /// </summary>
        private void AferPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                PessoaEnderecoVO entityInstance = new PessoaEnderecoVO();
                Master.Master.Title = "Pessoa Endereço";
                // The lambda only identifies the Id property to sort by; the value on the empty
                // instance is not read.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                // With pagination on, results arrive in pages of 100 rows.
                args.GridPanel.PageSize = 100;

                // Each column pairs a property with a header, a width and a renderer. Cep uses
                // CepRenderer, Padrao uses BooleanRendererPtBr, and the rest use TextRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData() { Header = "Logradouro", Width = 50, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData() { Header = "Número", Width = 20, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Complemento, new ColumnMetaData() { Header = "Complemento", Width = 40, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cep, new ColumnMetaData() { Header = "Cep", Width = 30, Renderer = new CepRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Bairro, new ColumnMetaData() { Header = "Bairro", Width = 40, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Municipio, new ColumnMetaData() { Header = "Município", Width = 40, Renderer = new TextRenderer() });
                // Reads through the EnderecoTipo reference to show its Descricao text instead of
                // the related object.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EnderecoTipo.Descricao, new ColumnMetaData() { Header = "Tipo", Width = 40, Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Padrao, new ColumnMetaData() { Header = "Padrão", Width = 20, Renderer = new BooleanRendererPtBr() });

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion Private Methods

        #region Properties

        /// <summary>
        /// Shadows Page.Master with a cast to WMCadastro, so the handlers can reach
        /// CadastroConsulta; an InvalidCastException follows if the page runs under a different
        /// master type.
        /// </summary>
        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        #endregion Properties
    }
}
