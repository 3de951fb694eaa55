/*
 * Lists conferência records in a paged, filterable grid and opens a separate operation page in a
 * new tab to edit or detail the selected row. During Init the page adds the Editar and Detalhar
 * action menu items and the upload menu. On every load it attaches the grid callbacks that define
 * filters and columns, plus one that returns the selected row's operation. Both menu actions pass
 * through AddTabOperacao, which reads exactly one selected row, rejects editing a confirmed
 * record, and sends encrypted keys in the tab's query string. Exceptions in handlers are shown
 * with ControlUtils.ShowApplicationError instead of being rethrown.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Conferencia;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.Atendimento.Conferencia
{
    public class FrmConferencia : WPGenerica
    {
        #region [ Controles ]

        /// <summary>
        /// Query control that holds the grid panel, the tab panel and the action menu; the rest of
        /// the page only configures it and reacts to its callbacks.
        /// </summary>
        protected UcConsulta GridConsulta;
        /// <summary>
        /// Handed to the grid panel in Page_Load as its holder for pre-filters.
        /// </summary>
        protected PHidden HiddenPreFilters;

        #endregion

        #region [ Propriedades ]

        /// <summary>
        /// Casts the base master, so a page placed under a master of another type throws
        /// InvalidCastException when this property is read.
        /// </summary>
        public WMGenericDefault Master { get { return (WMGenericDefault)base.Master; } }

        #endregion

        #region [ Eventos de Pagina ] 

        /// <summary>
        /// The page object is rebuilt on each request, so the grid callbacks are attached again
        /// every time, after base.Page_Load has run.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid gets the outer master page, the master of this page's own master, not
                // WMGenericDefault itself.
                GridConsulta.Master = (System.Web.UI.MasterPage)Master.Master;
                GridConsulta.PrepareGrid += Consulta_PrepareGrid;
                GridConsulta.PrepareGridFilters += Consulta_PrepareGridFilters;
                GridConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                GridConsulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs after the base PreInit, ahead of the Init and Load steps that build the grid.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// The menu items and their click handlers are created again on every request, so the
        /// server-side Click events are available when a direct event comes back.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            PMenuItem menuEditar = new PMenuItem { ID = "menuEditar", Text = "Editar", IconCls = "css-class-btnEditar" };
            menuEditar.DirectEvents.Click.Event += MenuEditar_DirectClick;
            GridConsulta.AddMenuItemAcoes(menuEditar);

            PMenuItem menuDetalhar = new PMenuItem { ID = "menuDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar" };
            menuDetalhar.DirectEvents.Click.Event += MenuDetalharConferencia_DirectClick;
            GridConsulta.AddMenuItemAcoes(menuDetalhar);

            GridConsulta.SetMenuUpload();
        }

        #endregion

        #region [ Eventos ] 

        /// <summary>
        /// Any exception, including the one raised for an already confirmed record, ends up as an
        /// on-screen error instead of opening a tab.
        /// </summary>
        private void MenuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.AddTabOperacao(OperacaoTipoEnum.Editar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Same path as editing, but Detalhar bypasses the confirmation check in AddTabOperacao.
        /// </summary>
        private void MenuDetalharConferencia_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.AddTabOperacao(OperacaoTipoEnum.Detalhar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        
        #endregion

        #region [ Métodos ] 

        /// <summary>
        /// Reads the selected row, applies the confirmation rule, then opens
        /// FrmConferenciaOperacao.aspx in the grid's tab panel.
        /// </summary>
        private void AddTabOperacao(OperacaoTipoEnum operacao)
        {
            ConferenciaVO conferencia = this.GetSelectedEntity();

            // Only non-Detalhar operations are blocked: a confirmed row with Editar throws
            // InvalidOperationException, which MenuEditar_DirectClick shows, while Detalhar on the
            // same row opens normally.
            if (operacao != OperacaoTipoEnum.Detalhar)
                if (conferencia.IsConfirmada)
                    throw new System.InvalidOperationException("Esta conferência já está confirmada.");

            // PrimaryKey carries the atendimento's key and ConferenciaPrimaryKey the record's own
            // key; the operation type is formatted as an integer before encryption, and TabId
            // tells the new page which tab panel holds it.
            QueryString[] queryString = new QueryString[]
            {
                QueryString.New("TabId", GridConsulta.TabPanel.ClientID),
                QueryString.New("PrimaryKey", EncryptUtils.Encrypt(conferencia.Atendimento.PrimaryKey)),
                QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatInteger((int)operacao))),
                QueryString.New("ConferenciaPrimaryKey", EncryptUtils.Encrypt(conferencia.PrimaryKey))
            };
            QueryStringArray queryStringArray = QueryStringArray.New(queryString);

            // The title "Conferência de Venda" is fixed and does not depend on the operation type.
            ControlUtils.AddTab(this.Page, GridConsulta.TabPanel.ClientID, null, "Conferência de Venda", "~/Operacoes/Atendimento/Conferencia/FrmConferenciaOperacao.aspx", queryStringArray);
        }

        /// <summary>
        /// With no expressions given, a default set is used: operation id, atendimento id, the
        /// atendimento's company id and the confirmation flag.
        /// </summary>
        private ConferenciaVO GetSelectedEntity(ICollection<Expression<Func<object>>> expressions = null)
        {
            // Checks for a single selection before any entity is built from the grid.
            this.GridConsulta.ValidarSeContemApenasUmaSelecao();

            if (expressions == null)
            {
                // The instance exists so the lambdas can name property paths on ConferenciaVO.
                ConferenciaVO conferenciaVO = new ConferenciaVO();
                expressions = ExpressionList.New(() => conferenciaVO.Operacao.Id,
                                                       () => conferenciaVO.Atendimento.Id,
                                                       () => conferenciaVO.Atendimento.Empresa.Id,
                                                       () => conferenciaVO.IsConfirmada);
            }

            return this.GridConsulta.GridPanel.GetSelectedEntity<ConferenciaVO>(expressions);
        }

        /// <summary>
        /// Callback for the grid: it asks only for the Operacao path, and on any error it shows the
        /// message and returns null, so the grid receives null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                ConferenciaVO conferenciaVO = new ConferenciaVO();

                ICollection<Expression<Func<object>>> expressions = ExpressionList.New(() => conferenciaVO.Operacao);

                ConferenciaVO conferencia = this.GetSelectedEntity(expressions);

                return conferencia.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
                return null;
            }
        }

        #endregion

        #region [ Eventos da Grid de Pesquisa ] 

        /// <summary>
        /// InitFilters must run before AddFilter; the company restriction is applied last, once the
        /// filter set is in place.
        /// </summary>
        private void Consulta_PrepareGridFilters()
        {
            ConferenciaVO entityInstance = new ConferenciaVO();

            GridConsulta.GridPanel.InitFilters(entityInstance);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente, "Cliente", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Vendedor, "Vendedor", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Id, "Atendimento", true);
            // The date filter is the only range filter (Between) and is not marked like the four
            // above; it is registered under the name DtConferencia.
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Operacao.Data, OperatorEnum.Between, "Data", false, null, "DtConferencia");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.GridConsulta.GridPanel);
        }

        /// <summary>
        /// Sets the title, entity, ordering and columns; rows load automatically and paged, with
        /// the most recent DataConfirmacao first.
        /// </summary>
        private void Consulta_PrepareGrid(ConsultaEventArgs args)
        {
            ConferenciaVO entityInstance = new ConferenciaVO();

            args.GridPanel.SearchConfig.Title = "Conferência";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataConfirmacao);

            // Narrow unsortable column that shows a camera icon when PrimeiroAnexo is not null and
            // stays empty otherwise.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null))
            });

            // Each flag value is drawn through ConferenciaFlag as a coloured circle instead of
            // text.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IsConfirmada, new ColumnMetaData
            {
                Header = "Confirmada",
                Fixed = true,
                Width = 80,
                Renderer = new DelegateRenderer<bool>(ConferenciaFlag)
            });
            
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Operacao.Id, new ColumnMetaData { Sortable = true, Header = "Operação", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Operacao.Empresa.Id, new ColumnMetaData { Sortable = true, Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Atendimento.Id, new ColumnMetaData { Sortable = true, Header = "Atendimento", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Atendimento.DataHora, new ColumnMetaData { Width = 110, Header = "Data Atendimento", Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao, new ColumnMetaData { Sortable = true, Header = "Cliente", Width = 250, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Operacao.Data, new ColumnMetaData { Width = 110, Header = "Data", Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataConfirmacao, new ColumnMetaData { Width = 110, Header = "Data Confirmação", Renderer = new DateTimeRenderer() });

            // Copies the search title to the master, so the page title and the grid title both
            // read "Conferência".
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }
        
        /// <summary>
        /// Static, so it uses no page state: true gives the green circle class and false the red
        /// one, each with an empty inner renderer so only the icon is shown.
        /// </summary>
        public static Renderer ConferenciaFlag(bool value)
        {
            return new ImageRenderer
            {
                ImageClass = value ? "css-class-icon-GreenCircle" : "css-class-icon-RedCircle",
                Renderer = new EmptyRenderer()
            };
        }

        #endregion
    }
}
