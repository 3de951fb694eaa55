/*
 * List page for FinanceiroTesourariaVO records, shown in a locking grid view and paged 100 rows at
 * a time. OnPreInit turns on the locking grid view before the later page stages run. Page_Load
 * sets the operation page URL and subscribes two consulta events. PrepareGridFiltersAfterXml adds
 * the filters. AfterPrepareGrid sets the order, paging and four columns, the first being a
 * coloured status bullet. Each handler catches its own exceptions and shows them as notifications,
 * so a failure in one does not stop the other.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroTesouraria : WPCadastro
    {
        public String TabPanelId { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // This runs in PreInit, the earliest page stage, so the setting is in the request
            // context before the Init and Load stages run.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // App-relative (~) path of the page the grid opens for an operation on a record.
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao =
                "~/Cadastros/Financeiro/FrmCad_FinanceiroTesourariaOperacao.aspx";

            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                FinanceiroTesourariaVO entityInstance = new FinanceiroTesourariaVO();
                // Filters are tied to properties of this instance through the lambdas that follow.
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa");
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
                // Unlike the other filters, Ativo gets a default value array holding true, the
                // name "RegAtivo" and a FilterConfig with IsConsiderOnFilterAll set.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Ativo, "Ativo?", true, new Object[] { true }, "RegAtivo", false, new FilterConfig { IsConsiderOnFilterAll = true });
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                FinanceiroTesourariaVO entityInstance = new FinanceiroTesourariaVO();

                Master.Master.Title = "Consulta de Usuário";

                // Rows are sorted by Id ascending.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // Pagination is on, with 100 rows per page.
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;


                // The first column is a fixed, header-less bullet 25 wide. The delegate maps true
                // to a green circle icon and false to a red one. Each icon uses an EmptyRenderer
                // for its inner content.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ativo,
                                new ColumnMetaData
                                {
                                    Header = "",
                                    ConfigLabel = "Ativo Bullet",
                                    Fixed = true,
                                    Width = 25,
                                    Renderer = new DelegateRenderer<bool>(delegate(bool ativo)
                                    {
                                        if (ativo)
                                        {
                                            return new ImageRenderer()
                                                {
                                                    ImageClass = "css-class-icon-GreenCircle",
                                                    Renderer = new EmptyRenderer()
                                                };
                                        }
                                        return new ImageRenderer()
                                            {
                                                ImageClass = "css-class-icon-RedCircle",
                                                Renderer = new EmptyRenderer()
                                            };
                                    }),
                                    Alignment = Ext.Net.Alignment.Center
                                });


                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                                new ColumnMetaData
                                {
                                    Header = "Código",
                                    Width = 70,
                                    Alignment = Ext.Net.Alignment.Left
                                });
                // Shows only the related Empresa's Id, not any description.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id,
                                new ColumnMetaData
                                {
                                    Header = "Empresa",
                                    Width = 100,
                                    Alignment = Ext.Net.Alignment.Left
                                });
                // At 500, the description is by far the widest column.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
                                new ColumnMetaData
                                {
                                    Header = "Descrição",
                                    Width = 500,
                                    Renderer = new TextRenderer()
                                });
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e);
            }
        }

        /// <summary>
        /// Typed access to the master. The cast throws InvalidCastException if the page runs under
        /// another master type.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)((System.Web.UI.Page)this).Master; }
        }
    }
}
