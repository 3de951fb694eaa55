/*
 * Configures the user search listing. The page points the grid's operation link at the user edit
 * page and subscribes two handlers to the master's consultation component. One handler builds the
 * filter fields for code, name and active status. The other sets the title, ordering, paging and
 * the three grid columns. Each handler creates its own empty UsuarioVO, whose properties the
 * lambdas point at to name the fields.
 */
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;

namespace PelnoDex.Web.Cadastros.Seguranca
{
    public class FrmCad_Usuario : WPCadastro
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // The base pre-init runs first, so its setup is in place before
            // UcGridPanel.SetLockingGridView is applied to this request's context.
            UcGridPanel.SetLockingGridView(base.Context);
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Seguranca/FrmCad_UsuarioOperacao.aspx";

            // The master's consultation component decides when these handlers run; subscribing
            // them during load puts them in place for each request's page instance.
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                #region Filtros

                UsuarioVO entityInstance = new UsuarioVO();
                // InitFilters receives the same instance that the AddFilter lambdas read, which
                // binds the filters to UsuarioVO properties.
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Nome, "Nome");
                // The active filter gets extra arguments, among them an array holding true and a
                // FilterConfig with IsConsiderOnFilterAll set. The code and name filters take only
                // the field and its label.
                Master.CadastroConsulta.GridPanel.AddFilter(
                    () => entityInstance.Ativo,
                    "Ativo?",
                    true,
                    new Object[] { true },
                    "UsuAtivo",
                    false,
                    new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true });

                #endregion Filtros
            }

            catch (Exception execao)
            {
                // A failure while building filters is shown as a notification and not rethrown, so
                // the page still renders with whatever filters were added before the error.
                ControlUtils.ShowNotificationError(execao);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                #region Grid

                UsuarioVO entityInstance = new UsuarioVO();
                Master.Master.Title = "Consulta de Usuário";

                // Results are ordered by Id and shown 100 rows per page.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                #region Bullets

                // The bullet column has an empty header and a fixed width of 25. True renders the
                // green circle icon class and false the red one, each paired with an EmptyRenderer
                // so no text accompanies the image.
                ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    () => entityInstance.Ativo,
                    new ColumnMetaData()
                    {
                        Header = "",
                        ConfigLabel = "Ativo Bullet",
                        Fixed = true,
                        Width = 25,
                        Renderer = new DelegateRenderer<bool>((bool ativo) =>
                        {
                            if (ativo)
                                return new ImageRenderer() { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
                            else
                                return new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
                        }),
                        Alignment = Ext.Net.Alignment.Right
                    });

                #endregion Bullets

                ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    () => entityInstance.Id,
                    new ColumnMetaData()
                    {
                        Header = "Código",
                        Width = 70,
                        Alignment = Ext.Net.Alignment.Left
                    });

                ControlUtils.AddColumn(
                    args.GridPanel.SearchConfig,
                    () => entityInstance.Nome,
                    new ColumnMetaData()
                    {
                        Header = "Nome",
                        Width = 500,
                        Renderer = new TextRenderer()
                    });

                #endregion Grid
            }

            catch (Exception execao)
            {
                // As with the filters, errors here become a notification instead of an exception.
                ControlUtils.ShowNotificationError(execao);
            }
        }

        public new WMCadastro Master
        {
            get
            {
                // The explicit cast throws InvalidCastException if the page runs under a master
                // page that is not a WMCadastro.
                return (WMCadastro)base.Master;
            }
        }
    }
}
