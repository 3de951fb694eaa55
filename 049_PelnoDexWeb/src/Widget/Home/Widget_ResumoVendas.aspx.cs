/*
 * Shows the logged-in company's sales values by date in a grid whose row limit comes from the
 * user's saved widget settings. On the first, non-postback request, LoadUsuarioConfigWidget copies
 * the user's stored JSON configuration for widget 44 into a hidden field. When the grid builds its
 * query, AlterCriteria parses that hidden value and sets the pagination limit from QuantidadeDias.
 * If the value is blank or cannot be parsed, it falls back to a default configuration object. The
 * remaining handlers bind the grid to WidgetResumoVendasVW, declare the date and value columns and
 * pre-filter rows by the logged-in company's Id.
 */
using System;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_ResumoVendas : WPGenerica
    {
        /// <summary>
        /// Identifies this widget in the per-user configuration records; LoadUsuarioConfigWidget
        /// matches on it.
        /// </summary>
        public const int WidgetId = 44;

        protected PHidden widGetGridPanelHiddenField;
        /// <summary>
        /// Carries the user's configuration JSON from LoadUsuarioConfigWidget to AlterCriteria.
        /// </summary>
        protected PHidden hiddenUsuarioConfigWidget;
        protected Viewport Viewport1;
        protected BorderLayout layoutPrincipal;
        protected UcGridPanel WidGetGridPanel;

        private WidgetResumoVendasVW Widget { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            this.Widget = new WidgetResumoVendasVW();

            WidGetGridPanel.PrepareGrid += GridConsultaPrepareGrid;
            WidGetGridPanel.PagingToolbar.Visible = false; //Desabilita o paginador;
            WidGetGridPanel.HiddenPreFilters = widGetGridPanelHiddenField;
            WidGetGridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;


            /*preenchendo o widget com as configurações*/
            WidGetGridPanel.AlterCriteria += AlterCriteria;


            // The configuration is read from the database only on the first request; later
            // postbacks rely on whatever value the hidden field already holds.
            if (!IsPostBack)
            {
                LoadUsuarioConfigWidget();
            }
        }

        /// <summary>
        /// Seta a quantidade de dias a ser trazido pelo grid.
        /// </summary>
        /// <param name="em"></param>
        /// <param name="criteria"></param>
        /// <param name="paginationConfig"></param>
        private void AlterCriteria(Veltatec.Data.Framework.Manager.IEntityManager em, DetachedCriteria criteria, PelnoDex.Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            Widget_ResumoVendasConfigJson configJson = null;

            try
            {
                // Blank input skips deserialization and leaves configJson null, so the default
                // object is used below.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenUsuarioConfigWidget.StatelessValue)))
                {
                    configJson = JsonConvert.DeserializeObject<Widget_ResumoVendasConfigJson>(FormaterUtils.FormatString(hiddenUsuarioConfigWidget.StatelessValue));
                }
            }
            catch (Exception ex)
            {
                // A parse failure is written to the browser console through console.debug, with
                // the message escaped so it stays inside the quoted string, and the grid still
                // loads with defaults.
                ControlUtils.Call("console.debug('" + JavaScriptUtils.EscapeString(ex.Message) + "');");
            }

            configJson = configJson != null ? configJson : new Widget_ResumoVendasConfigJson();
            // Whatever QuantidadeDias holds becomes the limit; for example, stored JSON
            // {"QuantidadeDias": 7} sets Limit to 7.
            paginationConfig.Limit = configJson.QuantidadeDias;

        }

        /// <summary>
        /// Preenche o hidden com a configuração do widget do usuário
        /// </summary>
        public void LoadUsuarioConfigWidget()
        {
            UsuarioConfigWidgetVO usuarioConfigWidgetVO = new UsuarioConfigWidgetVO();
            // Only the user Id, widget Id and ConfigJson columns are projected, and the row must
            // match both the logged-in user and WidgetId; the null check below guards the case of
            // no result.
            usuarioConfigWidgetVO = EntityUtils.GetEntityByCriteria<UsuarioConfigWidgetVO>(usuarioConfigWidgetVO, ExpressionList.New(() => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id,
                                                                                                                                      () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Widget.Id,
                                                                                                                                      () => usuarioConfigWidgetVO.ConfigJson),
                                                                                                                                      DetachedCriteria.New(() => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id == PageUtils.GetUsuarioLogado(this.Page).Id,
                                                                                                                                                           () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Widget.Id == WidgetId));
            // Without a stored, non-empty configuration, the hidden field is left untouched and
            // AlterCriteria falls back to defaults.
            if (usuarioConfigWidgetVO != null && !StringUtils.IsEmpty(usuarioConfigWidgetVO.ConfigJson))
            {
                hiddenUsuarioConfigWidget.StatelessValue = usuarioConfigWidgetVO.ConfigJson;
            }
        }


        private void gridProdutos_PrepareGridFilters()
        {
            WidgetResumoVendasVW gridColuns = new WidgetResumoVendasVW();
            // Pre-filters the Empresa column by the logged-in company's Id.
            WidGetGridPanel.AddPreFilter(() => gridColuns.Empresa, PageUtils.GetEmpresaLogada(Page).Id, true);
        }

        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new WidgetResumoVendasVW();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance as IEntity;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Pagination is enabled here, unlike in the other grid widgets, while Page_Load still
            // hides the paging toolbar; the Limit set in AlterCriteria belongs to this pagination
            // setup.
            args.GridPanel.HasPagination = true;
            // The grid stays enabled, but row selection is switched off.
            args.GridPanel.Disabled = false;
            args.GridPanel.DisableSelection = true;

            // Both columns are bold; Data is rendered as a date, centered in a column of width 70
            // with font size 11.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Data",
                Width = 70,
                Renderer = new CustomTextRenderer
                {
                    FontSize = 11,
                    FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold,
                    TextRenderer = new DateRenderer()
                }
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Valor, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Valor",
                Renderer = new CustomTextRenderer
                {
                    FontWeight = PelnoDex.Web.UI.Enum.FontWeight.Bold,
                    TextRenderer = new DoubleRenderer()
                }
            });
        }
    }
}
