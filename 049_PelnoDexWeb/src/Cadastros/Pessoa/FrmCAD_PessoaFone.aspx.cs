/*
 * Configures the phone search grid. On every load it subscribes a filter-setup handler and a
 * grid-setup handler to the master's CadastroConsulta component and hides its actions button. The
 * filter handler registers Fone, FoneTipo and Padrao as searchable fields of PessoaFoneVO. The
 * grid handler sets ordering by Id, paging of 100 rows and three columns. Both handlers use an
 * empty PessoaFoneVO only to name properties and to give the grid its entity type, and both show
 * exceptions through ControlUtils.ShowApplicationError.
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
    public partial class FrmCad_PessoaFone : WPCadastro
    {
        #region WebPage Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // These subscriptions are repeated on each request because a new page object is
            // created every time.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(PrepareGridFiltersAfterXml);
            Master.CadastroConsulta.AferPrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(AferPrepareGrid);

            Master.CadastroConsulta.btnAcoes.Visible = false;
        }

        #endregion WebPage Events

        #region Private Methods

        /// <summary>
        /// InitFilters must receive the instance before the AddFilter calls that name its
        /// properties; each caption string is paired with its property.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                PessoaFoneVO entityInstance = new PessoaFoneVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Fone, "Telefone");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.FoneTipo, "Tipo");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Padrao, "Padrão");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills in the grid that CadastroConsulta supplies: title, Id ordering, entity instance
        /// and type, paging, then the columns.
        /// </summary>
        private void AferPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                PessoaFoneVO entityInstance = new PessoaFoneVO();
                Master.Master.Title = "Pessoa Endereço";
                // The lambda identifies the Id property for ordering; the empty instance's value
                // is not read.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                // Pagination is on, with 100 rows per page.
                args.GridPanel.PageSize = 100;

                // The Fone column uses PhoneRenderer and Padrao uses BooleanRendererPtBr, while
                // FoneTipo shows its nested Descricao through TextRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Fone, new ColumnMetaData() { Header = "Telefone", Width = 50, Renderer = new PhoneRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.FoneTipo.Descricao, new ColumnMetaData() { Header = "Tipo", Width = 40, Renderer = new TextRenderer() });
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
        /// Casts Page.Master to WMCadastro so CadastroConsulta can be reached; any other master
        /// type throws an InvalidCastException.
        /// </summary>
        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        #endregion Properties
    }
}
