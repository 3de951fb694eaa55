/*
 * Query page for bank accounts, built on the master's CadastroConsulta grid. On load it sets the
 * page used to include or edit a row and subscribes two handlers: one defines the filters (code,
 * company, description and active), and the other configures the grid. The grid setup covers
 * ordering by Id, paging of 100 rows, a status bullet column and the display columns. An exception
 * in either handler is shown as an error notification instead of reaching the page.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroContaBancaria : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {
        public String TabPanelId
        {
            get;
            set;
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // This runs in PreInit, so the locking grid view is set before Page_Load wires the
            // grid events.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Carregamento da pagina os componentes ASPX após o Evento PreInit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // This operation page is where include and edit actions on grid rows are sent.
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancariaOperacao.aspx";
            // Both handlers run later, when the master prepares its grid; the event names are used
            // as the master declares them.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml +=PrepareGridFiltersAfterXml;
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                FinanceiroContaBancariaVO entityInstance = new FinanceiroContaBancariaVO();

                // The VO instance exists only so the lambdas can name properties; InitFilters is
                // called with it and three false flags before any filter is added.
                this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id,"Código", true);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa,"Empresa", true);
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao,"Descrição", true);
                // The active filter gets { true } as its value list, the "RegAtivo" name, and a
                // FilterConfig with IsConsiderOnFilterAll set.
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Ativo, "Ativo?", true, new object[] { true }, "RegAtivo", false, new FilterConfig { IsConsiderOnFilterAll = true });
            }
            catch (Exception ex)
            {
                // If one AddFilter call fails, the filters added before it stay in place and the
                // user sees a notification.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                // This instance serves as the expression target for every column and as the source
                // of the grid's entity type.
                FinanceiroContaBancariaVO entityInstance = new FinanceiroContaBancariaVO();

                //configurando título.
                this.Master.Master.Title = "Consulta de Usuário";


                //configurando ordenação:
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                // EntityInstance and EntityType come from the same object, which keeps the search
                // entity and the grid type consistent.
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                // Pagination is on, with 100 rows per page.
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;

                //boás praticas, então configurando linha ativa em verde, inativa em vermelho.
                ControlUtils.AddColumn
                    (
                    //configurações básicas da coluna
                    args.GridPanel.SearchConfig, () => entityInstance.Ativo, new ColumnMetaData
                    {
                        Header = "",
                        ConfigLabel = "Ativo Bullet",
                        Fixed = true,
                        Width = 25,
                        Renderer = new DelegateRenderer<bool>(ativo =>
                        {
                            // A true Ativo renders a green circle and a false one a red circle,
                            // with no text beside it (EmptyRenderer); the column has no header and
                            // a fixed width of 25.
                            if (ativo)
                            {
                                return new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
                            }
                            else
                                return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
                        }),
                        Alignment = Alignment.Center
                    }
                    );

                //DisplayFields
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                    new ColumnMetaData { Header = "Código", Width = 70, Alignment = Alignment.Left });

                // The company column binds to Empresa.Id, so it shows the related company's key.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id,
                    new ColumnMetaData { Header = "Empresa", Width = 100, Alignment = Alignment.Left });

                // The description column is 500 wide and uses TextRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
                    new ColumnMetaData { Header = "Descrição", Width = 500, Renderer = new TextRenderer() });
            }
            catch (Exception ex)
            {
                // An exception here leaves only the columns added before the failure, and the user
                // sees a notification.
                ControlUtils.ShowNotificationError(ex);
            }

        }


        /// <summary>
        /// The cast assumes the page is hosted in WMCadastro; under any other master it throws
        /// InvalidCastException.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
