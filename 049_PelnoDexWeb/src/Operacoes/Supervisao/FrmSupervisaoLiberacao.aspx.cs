/*
 * Lists supervisor release requests in a grid and lets a supervisor answer the selected one.
 * OnPreInit enables column locking, and OnInit builds the "Responder" action item and adds the
 * UcSupervisorOperacaoLiberacao control, whose completion callback reloads the grid. Page_Load
 * wires the consulta grid. ConsultaFrmLoad supplies entity, title, order and columns,
 * Consulta_PrepareGridFilters supplies the filters, and selecting a row fills the details box with
 * the descriptions of that request's items. Responder hands the selected request to the control
 * only while it is unanswered, and GetOperacaoVO gives the grid the operation behind the single
 * selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ext.Net;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Business.Cadastros.Seguranca;

using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;

using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Supervisao
{
    public partial class FrmSupervisaoLiberacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {     
        /// <summary>
        /// Created in OnInit on every request. Page_Load dereferences it, which relies on OnInit
        /// having already run in the page lifecycle.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcSupervisorOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        #region Events

        /// <summary>
        /// Runs on every request before OnInit builds the controls.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // To use the lock/unlock columns
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // BUTTONS MENU GRID (ITEM BUTTONS)
            // ################################
            PMenuItem menuResponder = new PMenuItem();
            // The item is rebuilt on each request, so a fixed ID keeps its click direct event tied
            // to the same item across requests.
            menuResponder.ID = "btnResponder";
            menuResponder.Text = "Responder";            
            menuResponder.IconCls = "css-class-btnIncluir";
            // Click is a server-side direct event handled by menuResponder_DirectClick.
            menuResponder.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuResponder_DirectClick);

            // ##############
            // INIT CONTROLS
            // ##############
            this.OperacaoLiberacaoControl = new PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcSupervisorOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "SupervisorOperacaoLiberacao";
            // When the control reports that an operation has finished, the grid reloads so the
            // answered request shows its new status.
            OperacaoLiberacaoControl.OperacaoFinalizada = this.OperacaoLiberacaoControl_OperacaoFinalizada;
            // The control and the page share the same hidden key field.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
            // Adding the control to the page lets it render and take part in the rest of the page
            // lifecycle.
            this.Controls.Add(this.OperacaoLiberacaoControl);

            // Responder goes into the grid's actions menu, next to the upload menu set up on the
            // next line.
            this.consulta.AddMenuItemAcoes(menuResponder);
            this.consulta.SetMenuUpload();

            txtLiberacaoDetalhes.IgnoreBlurInitValue = true;
        }

        private void OperacaoLiberacaoControl_OperacaoFinalizada()
        {
            this.consulta.ReloadGrid();
        }

        /// <summary>
        /// Shows a message box and returns null when the selection is not exactly one row or the
        /// lookup fails. It does not throw, so callers must handle a null result.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            OperacaoVO OperacaoVO = null;

            try
            {
                RowSelectionModel smRows = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Exactly one row is required. Zero rows gives the first message and two or more
                // rows give the second.
                if (smRows.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                else if (smRows.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                SupervisorOperacaoLiberacaoVO entityVO = new SupervisorOperacaoLiberacaoVO();
                // Loads the request from the selected row's keys and fetches its Operacao
                // association in the same call.
                SupervisorOperacaoLiberacaoVO operacaoLiberacao = EntityUtils.GetEntityByCriteria<SupervisorOperacaoLiberacaoVO>(entityVO,
                                                   ExpressionList.New(() => entityVO.Operacao),
                                                   DetachedCriteria.NewFromKeys(entityVO, smRows.SelectedRecordID));

                // The method returns the request's operation, not the request itself.
                OperacaoVO = operacaoLiberacao.Operacao;
            }
            catch (Exception ex)
            {
                // Uses a plain message box rather than an application error, so a wrong selection
                // reads as a hint.
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
            
            return OperacaoVO;
        }

        #endregion

        #region Screen/Control Layout Events
                
        /// <summary>
        /// EXECUTA AÇÕES DO BOTÃO DO LAYOUT DO GRID
        /// </summary>
        protected void menuResponder_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rsm = (RowSelectionModel)this.consulta.GridPanel.SelectionModel[0];

                // SelectedIndex below zero means no row is selected. In that case the user is told
                // and nothing else happens.
                if (rsm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacaoVO = this.consulta.GetSelectedEntity<SupervisorOperacaoLiberacaoVO>();

                // Only a request whose Respondida is false is passed to the control to check and
                // answer its releases. Any other value gets the "already answered" message.
                if (supervisorOperacaoLiberacaoVO.Respondida == false)
                {
                    OperacaoLiberacaoControl.VerificarLiberacoes(this.consulta.GetSelectedEntity<SupervisorOperacaoLiberacaoVO>());
                }
                else
                {
                    ControlUtils.ShowMessageBox("Liberação ja foi respondida.", null);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        #endregion

        #region Page / Consulta Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // The control's own grid uses a separate hidden pre-filter field, so its filters
                // stay apart from the main grid's.
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenPreFiltersControleLiberacao;
                // The grid gets the master of this page's master, one level above the typed Master
                // property.
                this.consulta.Master = this.Master.Master;
                // These handlers are attached on every load. The grid calls them when it builds
                // its columns and its filters.
                this.consulta.PrepareGrid += new ConsultaEventHandler(this.ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += new Action(this.Consulta_PrepareGridFilters);
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                // Lets the grid ask the page for the operation behind the selected row.
                this.consulta.GetOperacaoVO += this.GetOperacaoVO;

                (this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel).DirectEvents.RowSelect.Event += new ComponentDirectEvent.DirectEventHandler(consulta_OnRowSelect);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void Consulta_PrepareGridFilters()
        {
            // The fresh instance only serves as the root of the property paths passed to each
            // AddFilter.
            SupervisorOperacaoLiberacaoVO operacaoLiberacao = new SupervisorOperacaoLiberacaoVO();
            consulta.GridPanel.InitFilters(operacaoLiberacao);
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.Empresa, "Empresa", false, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.UsuarioRequisitou, "Solicitante");
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.UsuarioResposta, "Supervisor");
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.Observacao, "Observação", true);
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.Liberada, "Liberada");
            // Respondida is the only filter given preset values, here the single value false.
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.Respondida, "Respondida", false, new object[] { false });
            // Both date filters use Between, so each one takes a start and an end value.
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.Data, OperatorEnum.Between, "Data");
            consulta.GridPanel.AddFilter(() => operacaoLiberacao.DataResposta, OperatorEnum.Between, "Data Resposta");
            // Runs after every filter has been added to the grid.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        private void consulta_OnRowSelect(object sender, DirectEventArgs e)
        {
            // Each item description is followed by a newline. For example, items "A" and "B" give
            // "A\nB\n", and no items give an empty string, which clears the previous text.
            string detalhes = "";
            SupervisorOperacaoLiberacaoVO operacaoLiberacao = this.consulta.GetSelectedEntity<SupervisorOperacaoLiberacaoVO>();
            SupervisorOperacaoLiberacaoItemVO operacaoLiberacaoItem = new SupervisorOperacaoLiberacaoItemVO();

            // Reloads the request by its primary key instead of relying on the row data held by
            // the grid.
            operacaoLiberacao = EntityUtils.GetEntityByKeys(operacaoLiberacao, operacaoLiberacao.PrimaryKey);
            // Fetches every item whose parent Id equals the selected request's Id.
            IList<SupervisorOperacaoLiberacaoItemVO> listLiberacoes =
                EntityUtils.GetAll(operacaoLiberacaoItem, () => operacaoLiberacaoItem.SupervisorOperacaoLiberacao.Id == operacaoLiberacao.Id);

            foreach (SupervisorOperacaoLiberacaoItemVO entity in listLiberacoes)
            {
                detalhes += string.Format("{0}\n", entity.Descricao);
            }

            this.txtLiberacaoDetalhes.Text = detalhes;
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            // The grid is set up for SupervisorOperacaoLiberacaoVO and ordered by Id descending,
            // so higher Ids come first. It loads remotely with pagination.
            try
            {
                // ###########################
                // INIT PARAMETERS FOR SEARCH
                // ###########################
                SupervisorOperacaoLiberacaoVO entityInstance = new SupervisorOperacaoLiberacaoVO();

                // Entity type on grid
                args.GridPanel.EntityType = entityInstance.GetType();

                // Entity instance for search initialization
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                // Grid Title
                args.GridPanel.SearchConfig.Title = "Supervisão - Liberações";

                // Sort by Descending
                args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

                // Select to use Remote Loading
                args.GridPanel.StorePrimary.AutoLoad = true;

                // Show Pagination Bar
                args.GridPanel.HasPagination = true;
                // The page title mirrors the grid title.
                this.Master.Title = args.GridPanel.SearchConfig.Title;


                // Shows a camera icon when PrimeiroAnexo is not null and nothing otherwise.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData

                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null)
                }, null);

                // The whole entity is passed to this lazy column. The outer test is IsRespondida:
                // an answered request shows green if IsLiberada is true and red if it is false. An
                // unanswered request shows blue whatever IsLiberada returns.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData

                {
                    Lazy = true,
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                            new ConditionalRenderer(
                                new ImageRenderer
                                {
                                    ImageClass = "css-class-icon-GreenCircle",
                                    Renderer = new EmptyRenderer()
                                },
                                new ImageRenderer
                                {
                                    ImageClass = "css-class-icon-RedCircle",
                                    Renderer = new EmptyRenderer()
                                },
                                x => SupervisorOperacaoLiberacaoBusiness.IsLiberada(x)),
                            new ImageRenderer
                            {
                                ImageClass = "css-class-icon-BlueCircle",
                                Renderer = new EmptyRenderer()
                            },
                            x => SupervisorOperacaoLiberacaoBusiness.IsRespondida(x))
                }, null);


                // Unlike the icon columns, Id uses a plain Renderer and can be sorted.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData

                { 
                    Header = "Código", 
                    Width = 100, 
                    Renderer = new Renderer()
                }, null);

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Observacao, new ColumnMetaData

                {
                    Header = "Observação",
                    Width = 300,
                }, null);


                // The column follows the path UsuarioRequisitou.Nome, so it shows the requester's
                // name rather than the user entity.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.UsuarioRequisitou.Nome, new ColumnMetaData

                {
                    Header = "Solicitante",
                    Width = 150
                }, null);

                // DateRenderer shows the request date only. DataResposta below uses
                // DateTimeRenderer to include the time.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Data, new ColumnMetaData

                {
                    Header = "Data",
                    Width = 120,
                    Renderer = new DateRenderer()
                }, null);

                // No Header is set here, unlike the named columns around it.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Liberada, new ColumnMetaData

                {
                    Width = 90,
                    Renderer = new CheckRenderer()
                }, null);

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Respondida, new ColumnMetaData

                {
                    Width = 90,
                    Renderer = new CheckRenderer()
                }, null);

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.UsuarioResposta.Nome, new ColumnMetaData

                {
                    Header = "Supervisor",
                    Width = 150

                }, null);

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataResposta, new ColumnMetaData

                {
                    Header = "Data/Hora Resposta",
                    Width = 150,
                    Renderer = new DateTimeRenderer()
                }, null);
            }
            catch
            {
                // Rethrows with the original stack, so any failure reaches whatever raised
                // PrepareGrid.
                throw;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Hides the inherited Master with a typed cast, which throws under any other master page
        /// type.
        /// </summary>
        public Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        #endregion
    }
}
