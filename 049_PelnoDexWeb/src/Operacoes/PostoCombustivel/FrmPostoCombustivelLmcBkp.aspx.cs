/*
 * Lists LMC records (PostoCombustivelLmcVO) in a query grid and offers actions on them: include,
 * edit, detail, include by period and delete. OnInit places the action menu items on the grid, and
 * Page_Load hooks the grid's setup and filter events and the period window's buttons on each
 * request. Include, edit and detail open FrmPostoCombustivelLmcOperacao in a tab, passing the
 * encrypted selected key when a row is needed. Delete and period insert each run inside their own
 * entity-manager transaction, and both reload the grid afterwards.
 */
namespace PelnoDex.Web.Operacoes.PostoCombustivel
{
    #region Using
    using System;
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.PostoCombustivel;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using PelnoDex.Web.Gui.Web.Pages;
    #endregion

    #region LifeCycle
    /// <summary>
    /// The page's master is expected to be a WMGenericDefault, because the Master property below
    /// casts to it.
    /// </summary>
    public class FrmPostoCombustivelLmcBkp : WPGenerica
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowIncluirLmc;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel21;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicialLmc;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinalLmc;
        protected Ext.Net.Toolbar toolBarIncluirLmc;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarIncluirLmc;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarIncluirLmc;
        /// <summary>
        /// Grid control that every handler works through: menus, selection, filters, reload and the
        /// tab panel that new tabs are opened in.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        /// <summary>
        /// Hidden field handed to the grid in Page_Load, so the grid's pre-filters are kept in the
        /// page.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        /// <summary>
        /// Runs before Init, so the grid's locking-view setting is in place on the Context before
        /// any control, including consulta, is initialised.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Builds five action menu items. Four post back as DirectEvents to server handlers.
        /// Excluir instead runs a client-side confirm, which then calls menuExcluir_Click as a
        /// DirectMethod.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var btnIncluir = new Ext.Net.MenuItem();
            btnIncluir.ID = "btnIncluir";
            btnIncluir.Text = "Incluir";
            btnIncluir.IconCls = "css-class-btnIncluir";

            btnIncluir.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(menuIncluir_DirectClick);
            this.consulta.AddMenuItemAcoes(btnIncluir);


            var menuEditar = new Ext.Net.MenuItem();
            menuEditar.ID = "btnEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";

            menuEditar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuEditar);

            var menuDetalhar = new Ext.Net.MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";

            menuDetalhar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuDetalhar);

            var menuIncluirLmc = new Ext.Net.MenuItem();
            menuIncluirLmc.ID = "btnIncluirLmc";
            menuIncluirLmc.Text = "Incluir LMC por Período";
            menuIncluirLmc.IconCls = "css-class-btnIncluir";

            menuIncluirLmc.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuIncluirLmc_DirectClick);
            this.consulta.AddMenuItemAcoes(menuIncluirLmc);
            
            var menuExcluir = new Ext.Net.MenuItem();
            menuExcluir.ID = "menuExcluir";
            menuExcluir.Text = "Excluir";
            menuExcluir.IconCls = "css-class-btnExcluir";
            // The Yes/No answer arrives in menuExcluir_Click as its bool argument.
            menuExcluir.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir este LMC?", this.menuExcluir_Click);
            this.consulta.AddMenuItemAcoes(menuExcluir);
        }

        /// <summary>
        /// Exposed to client script under this namespace so the confirm dialog can call it;
        /// ShowMask masks the page while the call runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.PostoCombustivel", ShowMask = true)]
        public void menuExcluir_Click(bool value)
        {
            try
            {
                // A "No" answer arrives as false and leaves without touching data.
                if (!value) { return; }
                // Exactly one row must be selected. Zero or several rows throw, and the outer
                // catch reports the message as an application error.
                if (this.consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }
                
                string primaryKey = this.consulta.GetSelectedId;

                // Loads the full LMC by the grid's primary key. Its Empresa, Produto and
                // DataInclusao become the keys for deleting the child rows below.
                var filtroLmc = new PostoCombustivelLmcVO();
                filtroLmc = filtroLmc.GetEntityByCriteria(
                    ExpressionList.New(() => filtroLmc.Produto.Id),
                    DetachedCriteria.NewFromKeys(filtroLmc, primaryKey)
                );

                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        #region Limpando Tanque e Bicos
                        // The local variable has the same name as its type; inside the lambdas it
                        // is the instance used to build the criteria path. Bico rows are matched
                        // through tanque to LMC by company, product and inclusion date, not by the
                        // LMC's own id.
                        var PostoCombustivelLmcBicoVO = new PostoCombustivelLmcBicoVO();
                        var deletarLmcBico = DeleteCommand.Delete(manager, PostoCombustivelLmcBicoVO)
                            .Where(DetachedCriteria.New(
                                () => PostoCombustivelLmcBicoVO.PostoCombustivelLmcTanque.PostoCombustivelLmc.Empresa.Id == filtroLmc.Empresa.Id,
                                () => PostoCombustivelLmcBicoVO.PostoCombustivelLmcTanque.PostoCombustivelLmc.Produto.Id == filtroLmc.Produto.Id,
                                () => PostoCombustivelLmcBicoVO.PostoCombustivelLmcTanque.PostoCombustivelLmc.DataInclusao == filtroLmc.DataInclusao));
                        // Bicos go first, then tanques, then the LMC. This follows the chain bico
                        // → tanque → LMC that the criteria walk.
                        deletarLmcBico.Execute();

                        var PostoCombustivelLmcTanqueVO = new PostoCombustivelLmcTanqueVO();
                        var deletarLmcTanque = DeleteCommand.Delete(manager, PostoCombustivelLmcTanqueVO)
                            .Where(DetachedCriteria.New(
                                () => PostoCombustivelLmcTanqueVO.PostoCombustivelLmc.Empresa.Id == filtroLmc.Empresa.Id,
                                () => PostoCombustivelLmcTanqueVO.PostoCombustivelLmc.Produto.Id == filtroLmc.Produto.Id,
                                () => PostoCombustivelLmcTanqueVO.PostoCombustivelLmc.DataInclusao == filtroLmc.DataInclusao));
                        deletarLmcTanque.Execute();
                        #endregion

                        // The LMC row itself is removed last, still inside the same transaction.
                        manager.Delete(filtroLmc);
                        manager.CommitTransaction();
                    }
                    catch (Exception exError)
                    {
                        manager.RollbackTransaction();
                        ControlUtils.ShowMessageBox(exError.Message);
                    }
                }
                // Reached after a commit and after a rolled-back failure alike, so the grid always
                // reflects the current data.
                this.consulta.ReloadGrid();
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }

        /// <summary>
        /// Opens the operation page with no key, which is the include case; edit and detail differ
        /// only by the PrimaryKey they add.
        /// </summary>
        protected void menuIncluir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The page entry is looked up by its virtual path, and its Url is what the tab
                // loads.
                var page = PelnoDex.Core.Repository.Paginas["~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmcOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Incluir L.M.C.", this.Page, page.Url);
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }

        protected void menuIncluirLmc_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Clears the period window's fields before showing it, so dates from an earlier
                // use don't carry over.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowIncluirLmc);
                this.windowIncluirLmc.Show();
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Only the first selection model is read. A SelectedIndex below zero means no row
                // is selected, and a message box is shown in place of an error.
                Ext.Net.RowSelectionModel csm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (csm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                PelnoDex.Domain.Entities.Sistema.PageVO page = PelnoDex.Core.Repository.Paginas["~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmcOperacao.aspx"];
                // The selected record id is encrypted before it is put into the PrimaryKey
                // query-string value.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Editar L.M.C.", this.Page, string.Format("{0}?PrimaryKey={1}",page.Url, EncryptUtils.Encrypt(csm.SelectedRecordID)));
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Ext.Net.RowSelectionModel csm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (csm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                // Detail sends two encrypted values: PrimaryKey, and OperacaoTipo set to Detalhar.
                // It then uses AddTab with the page path rather than the repository Url used by
                // edit.
                QueryStringArray queryStrings = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(csm.SelectedRecordID)), 
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Detalhar)))
                );

                ControlUtils.AddTab(this.Page, consulta.TabPanel.ClientID, null, "Detalhar L.M.C.", "~/Operacoes/PostoCombustivel/FrmPostoCombustivelLmcOperacao.aspx", queryStrings);
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }
        #endregion

        #region Page
        /// <summary>
        /// Event subscriptions on controls don't survive between requests, so the grid and button
        /// handlers are attached again on every load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid receives the master of this page's master, which is the outer master
                // page.
                consulta.Master = (System.Web.UI.MasterPage)Master.Master;
                
                consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

                // Links the hidden field to the grid, so pre-filters added in
                // consulta_PrepareGridFilters have somewhere to be kept.
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

                btnConfirmarIncluirLmc.DirectEvents.Click.Event += this.btnConfirmarIncluirLmc_Click;
                btnCancelarIncluirLmc.DirectEvents.Click.Event += this.btnCancelarIncluirLmc_Click;
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }

        /// <summary>
        /// Pre-filters the grid to the Empresa.Id of the company from GetEmpresaLogada. It also
        /// offers user filters for product and for an exact DataInclusao labelled "Emissão".
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new PostoCombustivelLmcVO();

            EmpresaVO empresaLogada = this.Page.GetEmpresaLogada();
            this.consulta.AddPreFilter(() => entityInstance.Empresa.Id, empresaLogada.Id, true);

            this.consulta.GridPanel.InitFilters(entityInstance);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Produto, "Produto");
            // OperatorEnum.EqualsTo means the date filter matches one inclusion date, not a range.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataInclusao, OperatorEnum.EqualsTo, "Emissão", false, null, "Emissao");
        }

        /// <summary>
        /// Grid setup: the whole list loads at once with no paging, newest DataInclusao first.
        /// Columns are the inclusion date, product id and product description.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new PostoCombustivelLmcVO();

            args.GridPanel.SearchConfig.Title = "Posto Combustível LMC";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataInclusao);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInclusao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 150, Header = "Inclusão", Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 100, Header = "Produto" });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 300, Header = "Descrição" });

            // The grid title is copied to the master so the page header matches it.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        private void btnConfirmarIncluirLmc_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Both dates are required; an empty box throws straight to the outer catch as an
                // application error.
                if (this.txtDataInicialLmc.IsEmpty) { throw new Exception("Defina uma data inicial para a inserção do LMC"); }
                if (this.txtDataFinalLmc.IsEmpty) { throw new Exception("Defina uma data final para a inserção do LMC"); }

                DateTime DataInicial = this.txtDataInicialLmc.Text.ToDateTime();
                DateTime DataFinal = this.txtDataFinalLmc.Text.ToDateTime();

                // Year and month must both match. For example, day 28 of one month through day 2
                // of the next is rejected because Month differs. Day 1 through day 31 of the same
                // month passes.
                if (DataInicial.Year != DataFinal.Year || DataInicial.Month != DataFinal.Month)
                {
                    throw new Exception("Só é possível lançar LMCs no período de um mesmo mês de um mesmo ano.");
                }

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        EmpresaVO empresa = this.Page.GetEmpresaLogada();
                        // The business method does the period insert within this manager's open
                        // transaction, so nothing is kept unless the commit below is reached.
                        PostoCombustivelBusiness.InserirLmcPeriodo(manager, empresa, DataInicial, DataFinal);

                        manager.CommitTransaction();

                        // The reload and hide happen only on success. After a failure the window
                        // stays open with the entered dates.
                        this.consulta.ReloadGrid();
                        windowIncluirLmc.Hide();
                    }
                    catch (Exception exError)
                    {
                        // Rolls back the partial insert. This call passes the exception object
                        // itself to ShowMessageBox, not just its Message.
                        manager.RollbackTransaction();
                        ControlUtils.ShowMessageBox(exError);
                    }
                }
            }
            catch (Exception exError)
            {
                ControlUtils.ShowApplicationError(exError.Message);
            }
        }

        private void btnCancelarIncluirLmc_Click(object sender, DirectEventArgs e)
        {
            // Just closes the window; the fields are cleared the next time it is opened from the
            // menu.
            windowIncluirLmc.Hide();
        }

        /// <summary>
        /// Hides the base Master with a typed version. It is used for Master.Title and
        /// Master.Master, and the cast throws InvalidCastException if the master is of another
        /// type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault) base.Master;
            }
        }
        #endregion
    }
}
