/*
 * Runs a page for reassigning products' NCM codes. The left grid lists NCM codes whose validity
 * end date is today or earlier. Clicking one stores its id in HiddenNcmSelecionado and reloads the
 * product grid filtered to that code; with no code chosen, the product grid shows every product
 * whose NCM has expired. In the correction window, the confirm button either updates the checked
 * products directly, or, when none are checked, sets IsCorrecaoFitrados and reloads the product
 * grid so that its AlterCriteria handler updates every product matching the grid's current
 * filters. Each update runs in one transaction together with a log record holding origin code,
 * destination code, count and filter SQL.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using System;
using System.Linq;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.EFD
{
    public partial class FrmCorrecaoNCM : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Set by CorrigirNcm when no product row is checked, and read by
        /// consultaProduto_AlterCriteria during the reload that follows, so the update reuses the
        /// grid's own filter criteria. ExecutarCorrecao clears it before updating, so one confirm
        /// updates once. Being an instance field of the page, it lasts only for the current
        /// request.
        /// </summary>
        private bool IsCorrecaoFitrados;

        /// <summary>
        /// Adds two action menu items: one on the NCM grid clears the chosen code, and one on the
        /// product grid opens the correction window.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            PMenuItem menuLimparSelecao = new PMenuItem();
            menuLimparSelecao.ID = "menuLimparSelecao";
            menuLimparSelecao.Text = "Limpar Seleção";
            menuLimparSelecao.IconCls = "css-class-btnCancelar";
            menuLimparSelecao.DirectEvents.Click.Event += menuLimparSelecao_Click;
            consultaNCM.AddMenuItemAcoes(menuLimparSelecao);

            PMenuItem menuWindowModificar = new PMenuItem();
            menuWindowModificar.ID = "menuWindowModificar";
            menuWindowModificar.Text = "Corrigir NCMs";
            menuWindowModificar.IconCls = "css-class-btnEditar";
            menuWindowModificar.DirectEvents.Click.Event += menuWindowModificar_Click;
            consultaProduto.AddMenuItemAcoes(menuWindowModificar);
        }

        private void menuLimparSelecao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                LimparSelecao();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void menuWindowModificar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The window's fields are emptied on each attempt to open it, so a destination
                // code typed earlier is not reused.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowCorrecaoNcm);

                // The window opens only after an NCM row has been chosen, because GerarLogCorrecao
                // needs that origin code and would otherwise throw and roll the update back.
                if (HiddenNcmSelecionado.StatelessValue == null || HiddenNcmSelecionado.StatelessValue.ToString().IsEmpty())
                {
                    throw new Exception("Selecione um grupo de NCM na coluna à esqueda");
                }

                windowCorrecaoNcm.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            
            // Server handlers are wired on every request, postbacks included, because event
            // subscriptions belong to the page instance, which is created anew for each request.
            try
            {
                EfdNcmVO ncmVO = new EfdNcmVO();
                txtNCM.SetDataColumn(() => ncmVO);
                txtNCM.DefaultTextControl = txtNCMDescricao;
                txtNCM.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_NCM.aspx";
                txtNCM.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtNCM.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                consultaNCM.Master = this.Master.Master;
                consultaNCM.PrepareGrid += ConsultaNcmFrmLoad;
                consultaNCM.PrepareGridFilters += ConsultaNcm_PrepareGridFilters;
                consultaNCM.GridPanel.HiddenPreFilters = HiddenConsultaNcmPreFilters;
                consultaNCM.GridPanel.AlterCriteria += ConsultaNCM_AlterCriteria;
                consultaNCM.GridPanel.DirectEvents.RowClick.Event += consultaNCM_RowClick;

                consultaProduto.Master = this.Master.Master;
                consultaProduto.PrepareGrid += ConsultaProdutoFrmLoad;
                consultaProduto.PrepareGridFilters += ConsultaProduto_PrepareGridFilters;
                consultaProduto.GridPanel.HiddenPreFilters = HiddenConsultaProdutoPreFilters;
                consultaProduto.GridPanel.AlterCriteria += consultaProduto_AlterCriteria;
                consultaProduto.GridPanel.AfterFillStore += GridPanel_AfterFillStore;
                consultaProduto.IsNotCostumizableGrid = true;
                btnConfirmarCorrecaoNcm.DirectEvents.Click.Event += btnConfirmarCorrecaoNcm_Click;
                // Before the confirm event is sent, the client runs the product store's
                // beforeLoadParams and deep-merges the resulting parameters into the event's
                // extraParams. The ReloadSync in CorrigirNcm then loads with the same filters the
                // grid is showing.
                btnConfirmarCorrecaoNcm.DirectEvents.Click.Before += @"
                    var e = {};
                    var store = "+ consultaProduto.GridPanel.StorePrimary.ClientID + @";
                    store.beforeLoadParams(store, e);
                    $.extend(true, extraParams, extraParams, e.params);
                ";

                txtNCM.SetNextFocusComponent(btnConfirmarCorrecaoNcm);
                
                if (!IsPostBack)
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    btnCancelarCorrecaoNcm.Listeners.Click.Handler += ExtHelper.Hide(windowCorrecaoNcm);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        private void GridPanel_AfterFillStore(System.Collections.Generic.IList<IEntity> obj)
        {
            // Clearing the selection after every fill keeps rows checked before a reload from
            // carrying into the next confirm, where an empty selection means every filtered
            // product.
            consultaProduto.GridPanel.ClearSelectionModel();
        }

        /// <summary>
        /// The NCM list holds the codes whose validity has ended, the same codes whose products the
        /// product grid shows when no code is chosen.
        /// </summary>
        private void ConsultaNCM_AlterCriteria(IEntityManager em, Veltatec.Data.Framework.Criteria.DetachedCriteria detachedCriteria, PelnoDex.Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            EfdNcmVO ncmVO = new EfdNcmVO();
            // Comparing with today's date at midnight keeps codes whose end date is today.
            detachedCriteria.Conjunction.Add(() => ncmVO.DataVigenciaFim <= DateTime.Now.Date);
        }

        private void consultaProduto_AlterCriteria(IEntityManager em, Veltatec.Data.Framework.Criteria.DetachedCriteria detachedCriteria, PelnoDex.Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            try
            {
                // Acts only during the reload started by CorrigirNcm with no rows checked; every
                // other load leaves the criteria untouched. Errors are shown as a notification
                // rather than propagated to the grid load.
                if (this.IsCorrecaoFitrados)
                {
                    ExecutarCorrecao(detachedCriteria);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void btnConfirmarCorrecaoNcm_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CorrigirNcm(e.ExtraParams);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void consultaNCM_RowClick(object sender, Ext.Net.DirectEventArgs directEventArgs)
        {
            try
            {
                ConsultaNcmRowClick();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #region métodos

        /// <summary>
        /// Clears the old pre-filters and stores the id before reloading;
        /// ConsultaProduto_PrepareGridFilters reads that id to limit products to the chosen code.
        /// </summary>
        private void ConsultaNcmRowClick()
        {
            string rowId = consultaNCM.GetSelectedId;

            if(!rowId.IsEmpty())
            {
                consultaProduto.GridPanel.ClearPreFilters();
                HiddenNcmSelecionado.SetValueCall(rowId);
                consultaProduto.ReloadGrid();
            }
        }

        private void LimparSelecao()
        {
            // An empty hidden value makes ConsultaProduto_PrepareGridFilters fall back to products
            // whose NCM has expired.
            HiddenNcmSelecionado.SetValueCall("");
            consultaNCM.GridPanel.ClearSelectionModel();
            consultaProduto.GridPanel.ClearPreFilters();
            consultaProduto.ReloadGrid();
        }

        /// <summary>
        /// Reads the destination code from txtNCM and applies it to the checked product rows. When
        /// none are checked, nothing is updated here: the flag makes the ReloadSync at the end
        /// route the grid's criteria through consultaProduto_AlterCriteria into ExecutarCorrecao,
        /// which updates every product the filters match. With rows checked, the same ReloadSync
        /// just refreshes the grid.
        /// </summary>
        private void CorrigirNcm(Ext.Net.ParameterCollection extraParams)
        {
            EfdNcmVO ncmVO = new EfdNcmVO();
            var efdNcm = txtNCM.GetEntity<EfdNcmVO>(() => ncmVO.Id);

            if (efdNcm == null)
            {
                txtNCM.Focus();
                throw new Exception("Campo NCM vazio.");
            }

            // An OR criteria in which each checked row adds one Id equality; rows 10 and 25 give a
            // filter matching Id 10 or Id 25.
            Veltatec.Data.Framework.Criteria.DetachedCriteria detachedCriteria = Veltatec.Data.Framework.Criteria.DetachedCriteria.NewOr();
            ProdutoVO produtoVO = new ProdutoVO();

            var selectedRows = consultaProduto.GridPanel.RowSelecionModel;

            if (selectedRows.SelectedRows.Count == 0)
            {
                this.IsCorrecaoFitrados = true;
            }
            else
            {
                foreach (Ext.Net.SelectedRow item in selectedRows.SelectedRows)
                {
                    string rowId = item.RecordID;

                    // Declared inside the loop, so each lambda added below captures its own row's
                    // key.
                    ProdutoVO produto = new ProdutoVO();
                    produto.SetPrimaryKey(rowId);

                    detachedCriteria.Disjunction.Add(() => produtoVO.Id == produto.Id);
                }

                UpdateProdutoNcm(efdNcm, detachedCriteria);
            }

            consultaProduto.GridPanel.ReloadSync(extraParams);
        }

        /// <summary>
        /// Receives the filter criteria the product grid is about to query with. The flag is reset
        /// first so that any later load in this request, including the reload inside
        /// UpdateProdutoNcm, leaves its criteria alone.
        /// </summary>
        private void ExecutarCorrecao(Veltatec.Data.Framework.Criteria.DetachedCriteria criteria)
        {
            this.IsCorrecaoFitrados = false;

            EfdNcmVO efdNcm = new EfdNcmVO();
            efdNcm = txtNCM.GetEntity<EfdNcmVO>(() => efdNcm.Id);

            ProdutoVO produtoVO = new ProdutoVO();
            produtoVO.NCM = efdNcm;

            // The deep clone means the table-name setting for the UPDATE changes only the copy,
            // not the criteria object the grid passed in.
            Veltatec.Data.Framework.Criteria.DetachedCriteria detachedCriteria = Veltatec.Base.FastDeepCloner.DeepCloner.Clone(criteria, Veltatec.Base.FastDeepCloner.FieldType.Both);
            detachedCriteria.SetPrintTableName(true, produtoVO.TableAttribute.Name);

            UpdateProdutoNcm(efdNcm, detachedCriteria);
        }

        /// <summary>
        /// Sets the NCM of every product matching detachedCriteria to efdNcm and saves a log record
        /// in the same transaction. If the log cannot be written, for instance because no origin
        /// code is chosen, the update is rolled back and the exception rethrown to the caller's
        /// notification handler. After commit it reports the count, clears the product filters,
        /// reloads both grids and hides the window.
        /// </summary>
        private void UpdateProdutoNcm(EfdNcmVO efdNcm, Veltatec.Data.Framework.Criteria.DetachedCriteria detachedCriteria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ProdutoVO produtoVO = new ProdutoVO();
                    produtoVO.NCM = efdNcm;

                    // Qualifies the criteria's columns with the product table name in the
                    // generated UPDATE.
                    detachedCriteria.SetPrintTableName(true, produtoVO.TableAttribute.Name);
                    var updateCommand = UpdateCommand.Update(em, produtoVO, true).Set(() => produtoVO.NCM).Where(detachedCriteria);
                    // The number of rows changed feeds both the log record and the notification.
                    int quantidade = updateCommand.Execute();

                    // The criteria's SQL text is stored so the log records which products the
                    // correction targeted.
                    GerarLogCorrecao(em, quantidade, efdNcm, detachedCriteria.ToSqlString());

                    em.CommitTransaction();

                    ControlUtils.ShowNotification("O NCM de " + quantidade + " produto(s) foi alterado para " + efdNcm.Id + ".", Ext.Net.Icon.Information, 3500);

                    LimparFilters();

                    consultaProduto.ReloadGrid();
                    consultaNCM.ReloadGrid();
                    ControlUtils.Call(ExtHelper.Hide(windowCorrecaoNcm));
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The origin code is the one chosen in the NCM grid, built from its id alone, not read
        /// from the products' current codes.
        /// </summary>
        private void GerarLogCorrecao(IEntityManager em, int quantidade, EfdNcmVO efdNcmDestino, string filtros)
        {
            if (HiddenNcmSelecionado.StatelessValue == null || HiddenNcmSelecionado.StatelessValue.ToString().IsEmpty())
            {
                throw new Exception("Nenhum grupo de NCM selecionado.");
            }

            EfdNcmVO efdNcm = new EfdNcmVO();
            efdNcm.SetPrimaryKey(HiddenNcmSelecionado.StatelessValue.ToString());

            CorrecaoNcmLogVO logVO = new CorrecaoNcmLogVO();

            logVO.Usuario = UI.Utils.PageUtils.GetUsuarioLogado(Page);
            logVO.DataCorrecao = DateTime.Now;
            logVO.NcmOrigem = efdNcm;
            logVO.NcmDestino = efdNcmDestino;
            logVO.QuantidadeProduto = quantidade;
            logVO.Filtros = filtros;

            em.Save(logVO);
        }

        /// <summary>
        /// Resets the product grid's search: the quick text filter is cleared and the filter button
        /// enabled on the server, and each filter control is cleared on the client by a script,
        /// with its entity also cleared when it has one.
        /// </summary>
        private void LimparFilters()
        {
            consultaProduto.GridPanel.TxtFiltroTodos.Clear();
            consultaProduto.GridPanel.BtnFilters.Disabled = false;
            var filters = consultaProduto.GridPanel.SearchConfig.Filters;

            foreach (var item in filters)
            {
                // The braces are doubled because string.Format would otherwise read them as
                // placeholders.
                string script = string.Format("{0}.clear(); if({0}.Entity){{ {0}.clearEntity(); }}", ((System.Web.UI.Control)(object)item.Value.Control).ClientID);
                ControlUtils.Call(script);
            }
        }
        #endregion
        #region consulta Ncm

        private void ConsultaNcm_PrepareGridFilters()
        {
            EfdNcmVO entityInstance = new EfdNcmVO();
            consultaNCM.GridPanel.InitFilters(entityInstance, false, true, false);
            consultaNCM.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            consultaNCM.GridPanel.AddFilter(() => entityInstance.DataVigenciaFim, OperatorEnum.Equal, "Final Vigência", false, null, "finalVigencia", false);
        }

        /// <summary>
        /// Sets the NCM grid to 30 rows a page, ordered by code, with code and end-date columns,
        /// and copies its title to the master page.
        /// </summary>
        private void ConsultaNcmFrmLoad(ConsultaEventArgs args)
        {

            EfdNcmVO entityInstance = new EfdNcmVO();
            args.GridPanel.SearchConfig.Title = "NCM";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;

            args.GridPanel.SetPageLimit(30);

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            //Por default a tela de consulta nunca vai ter multiseleção, entretanto há possibilidade de colocar a grade em multiseleção
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.Id,
                                new ColumnMetaData() { Alignment = Ext.Net.Alignment.Center, Sortable = true, Header = "Código", Width = 15, Renderer = new UI.Rendering.TextRenderer() },
                                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.DataVigenciaFim,
                                new ColumnMetaData() { Width = 20, Header = "Data Final", Renderer = new UI.Rendering.DateRenderer() },
                                null);

            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion
        #region consulta Produto

        private void ConsultaProduto_PrepareGridFilters()
        {
            ProdutoVO entityInstance = new ProdutoVO();
            consultaProduto.GridPanel.InitFilters(entityInstance, false, false, false);
            consultaProduto.GridPanel.AddFilter(() => entityInstance.Id, "Código", true, null, "filterCodigo");
            consultaProduto.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true, null, "filterDescricao");
            consultaProduto.GridPanel.AddFilter(() => entityInstance.Marca, "Marca", true, null, "filterMarca");
            consultaProduto.GridPanel.AddFilter(() => entityInstance.Grupo, "Grupo", true, null, "filterGrupo");
            consultaProduto.GridPanel.AddFilter(() => entityInstance.SubGrupo, "Sub Grupo", true, null, "filterSubGrupo");

            // With a code chosen, products are limited to that code; otherwise to products whose
            // NCM validity ended today or earlier, the same codes the NCM grid lists.
            if (HiddenNcmSelecionado.StatelessValue != null && !HiddenNcmSelecionado.StatelessValue.ToString().IsEmpty())
            {
                EfdNcmVO efdNcmVO = new EfdNcmVO();
                efdNcmVO.SetPrimaryKey(HiddenNcmSelecionado.StatelessValue.ToString());
                consultaProduto.GridPanel.AddPreFilter(() => entityInstance.NCM.Id, efdNcmVO.Id);
            }
            else
            {
                consultaProduto.GridPanel.AddPreFilter(() => entityInstance.NCM.DataVigenciaFim <= DateTime.Now.Date);
            }
        }

        /// <summary>
        /// Configures the product grid like the NCM grid but with multi-selection, which
        /// CorrigirNcm reads to choose between a per-row update and a filter-wide one.
        /// </summary>
        private void ConsultaProdutoFrmLoad(ConsultaEventArgs args)
        {
            ProdutoVO entityInstance = new ProdutoVO();
            args.GridPanel.SearchConfig.Title = "Produto";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;

            args.GridPanel.SetPageLimit(30);

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.SetMultiSelection();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.Id,
                                new ColumnMetaData() { Alignment = Ext.Net.Alignment.Center, Sortable = true, Header = "Código", Width = 15, Renderer = new UI.Rendering.IntegerRenderer() },
                                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.Descricao,
                                new ColumnMetaData() { Width = 20, Header = "Descrição", Renderer = new UI.Rendering.TextRenderer() },
                                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.NCM.Id,
                                new ColumnMetaData() { Width = 20, Header = "Código NCM", Renderer = new UI.Rendering.TextRenderer() },
                                null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.Marca.Descricao,
                                new ColumnMetaData() { Width = 20, Header = "Marca", Renderer = new UI.Rendering.TextRenderer() },
                                null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.Grupo.Descricao,
                                new ColumnMetaData() { Width = 20, Header = "Grupo", Renderer = new UI.Rendering.TextRenderer() },
                                null);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                () => entityInstance.SubGrupo.Descricao,
                                new ColumnMetaData() { Width = 20, Header = "Sub Grupo", Renderer = new UI.Rendering.TextRenderer() },
                                null);

            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion
        #region propriedades

        /// <summary>
        /// Hides the base Master behind a cast to WMGenericBase, so Title and its own Master can be
        /// used directly.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion
    }
}
