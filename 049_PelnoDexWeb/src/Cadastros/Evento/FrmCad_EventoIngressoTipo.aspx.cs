/*
 * Sets up the list page for event ticket types by wiring the master page's shared consulta grid.
 * Page_Load attaches two handlers to the consulta and sets the page used for record operations.
 * consulta_PrepareGridFilters registers filters on Id, Descricao and ProdutoEmbalagem.
 * ConsultaFrmLoad sets the title, entity type, a descending Id order and three columns. Each
 * handler builds its own EventoIngressoTipoVO, and its property lambdas only name the fields to
 * filter and show. The consulta raises these handlers, so they only take effect once Page_Load has
 * subscribed them.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Evento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Evento
{
    public class FrmCad_EventoIngressoTipo : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Any exception while wiring the consulta is shown as an application error instead of
            // propagating. The page keeps whatever was attached before the failure.
            try
            {
                // Links the consulta control to the master of this page's master, which is a
                // two-level master chain.
                Master.CadastroConsulta.Master = Master.Master;
                Master.CadastroConsulta.IsManualConfig = true;
                Master.CadastroConsulta.PrepareGrid += ConsultaFrmLoad;
                Master.CadastroConsulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // App-relative (~) path of the page the grid opens for an operation on a record
                // from this list.
                Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Evento/FrmCad_EventoIngressoTipoOperacao.aspx";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            EventoIngressoTipoVO entityInstance = new EventoIngressoTipoVO();

            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
            // Each filter is tied to the property its lambda selects on the instance given to
            // InitFilters, with the text label shown to the user. The Embalagem filter targets the
            // whole related object, not one of its fields.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem, "Embalagem");

        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            EventoIngressoTipoVO entityInstance = new EventoIngressoTipoVO();

            args.GridPanel.SearchConfig.Title = "Evento - Tipo de Ingresso";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // With pagination off, the grid lists all matching rows at once.
            args.GridPanel.HasPagination = false;

            // Rows are sorted by Id descending, so the highest codes come first.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.Id);

            
            // The column widths are 15, 40 and 40, a total of 95 across the three columns.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Código",
                                       Width = 15
                                   });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Descrição",
                                       Width = 40,
                                       Renderer = new TextRenderer()
                                   });

            // The column path goes one level into ProdutoEmbalagem to show its Descricao rather
            // than the object itself.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Embalagem",
                                       Width = 40,
                                       Renderer = new TextRenderer()
                                   });

        }

        /// <summary>
        /// Hides the base Master property behind a cast to WMCadastro so that CadastroConsulta can
        /// be reached. The cast throws InvalidCastException if the page runs under another master
        /// type.
        /// </summary>
        public new WMCadastro Master { get { return (WMCadastro)((System.Web.UI.Page)this).Master; } }
    }
}
