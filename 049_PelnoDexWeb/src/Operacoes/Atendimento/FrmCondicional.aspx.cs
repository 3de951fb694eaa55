/*
 * Drives a search page for Condicional records of the logged-in company, with an item grid below
 * it and an action menu. OnInit adds five actions to GridConsulta's menu and builds the south
 * panel holding the item grid and two hidden fields. Page_Load then wires the grid preparation,
 * filter and selection handlers. Selecting exactly one row stores its primary key in
 * CondicionalSelecionadoHiddenField and reloads the item grid, whose filter handler reads that key
 * back to restrict the items. Each action reads the current selection and then opens another page
 * in a tab, prints, clears unconfirmed returns, or merges the selection into a new Atendimento
 * inside a transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicional : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Itens do Atendimento onde está selecionado
        /// </summary>
        public UcGridPanel UcGridAtendimentoItens { get; set; }

        /// <summary>
        /// Holds the selected condicional's primary key as a string. GridConsulta_RowSelect writes
        /// it, and GridAtendimentoItensPrepareGridFilters reads it. The filter handler resets it to
        /// an empty string when the selection is not a single row of the logged-in company.
        /// </summary>
        public PHidden CondicionalSelecionadoHiddenField { get; set; }
        /// <summary>
        /// Given to the item grid as its HiddenPreFilters in Page_Load. Like the other members
        /// here, it is created in SouthLayout during OnInit.
        /// </summary>
        public PHidden GridAtendimentoItensHiddenPreFilters { get; set; }
        /// <summary>
        /// Panel in GridConsulta's south region that hosts the item grid, both set to a height of
        /// 220.
        /// </summary>
        public PPanel PnlAtendimentoItem { get; set; }

        #region " PageLife "

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, ahead of the control construction in OnInit, and passes the current
            // HttpContext.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            /*------------ Botão Confirmar Devolução ------------*/
            MenuItem itemMenu = new MenuItem
            {
                ID = "btnConfirmarDevolucao",
                Text = "Concluir",
                IconCls = "css-class-btnConfirmar"
            };
            // Every action added here follows the same pattern. The Before script blocks the
            // screen on the client, Event runs the server handler, and Complete unblocks the
            // screen once the request returns, so the screen stays blocked while the handler runs.
            itemMenu.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            itemMenu.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuConfirmarDevolucao_DirectClick);
            itemMenu.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();
            GridConsulta.AddMenuItemAcoes(itemMenu);
            /*----------------------------------------------------*/

            MenuItem itemMenuVisualizarDevolucoes = new MenuItem
            {
                ID = "btnVisualizarDevolucao",
                Text = "Visualizar Devoluções",
                IconCls = "css-class-icon-Visualizar"
            };
            itemMenuVisualizarDevolucoes.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            itemMenuVisualizarDevolucoes.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuVisualizarDevolucao_DirectClick);
            itemMenuVisualizarDevolucoes.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();
            GridConsulta.AddMenuItemAcoes(itemMenuVisualizarDevolucoes);

            /*------------Botão Detalhar Condicional------------*/
            MenuItem itemMenuDetalhar = new MenuItem
            {
                ID = "btnDetalharCondicional",
                Text = "Detalhar Condicional",
                IconCls = "css-class-btnDetalhar"
            };
            itemMenuDetalhar.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            itemMenuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalharCondicional_DirectClick);
            itemMenuDetalhar.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();
            GridConsulta.AddMenuItemAcoes(itemMenuDetalhar);


            MenuItem itemMenuImprimir = new MenuItem
            {
                ID = "btnImprimirCondicional",
                Text = "Imprimir Condicional",
                IconCls = "css-class-icon-print-relatorio"
            };
            itemMenuImprimir.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            itemMenuImprimir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuImprimirCondicional_DirectClick);
            itemMenuImprimir.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();
            GridConsulta.AddMenuItemAcoes(itemMenuImprimir);

            MenuItem itemMenuMesclar = new MenuItem
            {
                ID = "btnMesclarCondicional",
                Text = "Mesclar Condicionais",
                IconCls = "css-class-btnMerge"
            };
            itemMenuMesclar.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            itemMenuMesclar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuMesclarCondicional_DirectClick);
            itemMenuMesclar.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();
            GridConsulta.AddMenuItemAcoes(itemMenuMesclar);
            GridConsulta.SetMenuUpload();
            /*----------------------------------------------------*/

            SouthLayout();
        }

        /// <summary>
        /// Builds the lower area of GridConsulta: a panel holding the item grid, with the two
        /// hidden fields placed inside that grid. It has to run during OnInit because Page_Load
        /// dereferences UcGridAtendimentoItens and its StorePrimary; if this ran later, those lines
        /// would meet a null reference.
        /// </summary>
        private void SouthLayout()
        {
            PnlAtendimentoItem = new PPanel
            {
                ID = "pnlAtendimentoItem",
                Title = "Produtos",
                Layout = "FitLayout",
                Height = 220,
                Padding = 0
            };
            GridConsulta.PanelSouth.ContentControls.Add(PnlAtendimentoItem);

            UcGridAtendimentoItens = new UcGridPanel
            {
                ID = "gridAtendimentoItens",
                Height = 220,
                Border = true,
                Layout = "FitLayout"
            };
            PnlAtendimentoItem.ContentControls.Add(UcGridAtendimentoItens);

            CondicionalSelecionadoHiddenField = new PHidden
            {
                ID = "atendimentoSelecionadoHiddenField"
            };

            GridAtendimentoItensHiddenPreFilters = new PHidden
            {
                ID = "gridAtendimentoItensHiddenPreFilters"
            };

            UcGridAtendimentoItens.ContentControls.Add(CondicionalSelecionadoHiddenField);
            UcGridAtendimentoItens.ContentControls.Add(GridAtendimentoItensHiddenPreFilters);
        }

        /// <summary>
        /// Opens FrmCondicionalOperacao in a new tab of GridConsulta's tab panel in detail mode. It
        /// passes the selected row's key and the operation type, both encrypted.
        /// </summary>
        protected void menuDetalharCondicional_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Each handler takes the first selection model and casts it. The two checks below
                // let the action continue only when exactly one row is selected.
                RowSelectionModel rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelect.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                if (rowSelect.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }


                // The key is SelectedRecordID of the single selected row. OperacaoTipo is the
                // Detalhar enum formatted as a string, then encrypted like the key.
                QueryStringArray paramsList = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(rowSelect.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))));

                ControlUtils.AddTab(Page, GridConsulta.TabPanel.ClientID, null, "Detalhar Condicional", "~/Operacoes/Atendimento/FrmCondicionalOperacao.aspx", paramsList);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Concludes a pending condicional. After checking that exactly one row is selected, it
        /// loads the record and refuses unless Estado is Pendente. It then removes unconfirmed
        /// returns through CorrigirCondicionais and opens FrmCondicionalOperacao in a tab for that
        /// record.
        /// </summary>
        protected void menuConfirmarDevolucao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelect.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                if (rowSelect.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                var condicional = new CondicionalVO();
                // NewFromKeys builds the criteria from the selected row's key string, and only the
                // three listed properties are requested.
                condicional = EntityUtils.GetEntityByCriteria(condicional, ExpressionList.New(
                        () => condicional.Id, () => condicional.Empresa.Id, () => condicional.Estado),
                    DetachedCriteria.NewFromKeys(condicional, (string)rowSelect.SelectedRecordID));

                // Id and Empresa.Id are loaded for the cleanup, and Estado for this check. Concluding is refused
                // unless the loan is Pendente, so the cleanup and the tab never run for loans in
                // any other state.
                if (condicional.Estado != CondicionalEstadoEnum.Pendente)
                {
                    ControlUtils.ShowMessageBox("Somente Condicionais Pendentes podem ser Confirmados!");
                    return;
                }

                // Runs before the tab opens, so the operation page loads after the unconfirmed
                // returns are gone. CorrigirCondicionais shows its own exceptions as a message, so
                // control then continues to the lines below.
                CorrigirCondicionais(condicional);

                // The page URL is looked up in Repository.Paginas by its virtual path. The query
                // string carries the encrypted key plus the tab panel's client id as TabId.
                var page = Repository.Paginas["~/Operacoes/Atendimento/FrmCondicionalOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, "Condicional", this.Page, String.Format("{0}?PrimaryKey={1}&TabId={2}",
                page.Url, EncryptUtils.Encrypt(rowSelect.SelectedRecordID), GridConsulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Corrige as condicionais com devoluções pendentes, excluindo as devoluções não confirmadas e seus itens não confirmados
        /// </summary>
        /// <param name="condicional"></param>
        private static void CorrigirCondicionais(CondicionalVO condicional)
        {
            try
            {
                // Opens a dedicated entity manager whose transaction covers every delete below.
                // The using block disposes it on success and on failure.
                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        #region " Iniciar Transação "
                        // All deletes happen between BeginTransaction and CommitTransaction.
                        // Either every unconfirmed return and its unconfirmed items are removed,
                        // or on any exception the rollback below leaves all of them in place.
                        em.BeginTransaction();
                        #endregion

                        var condicionalDevolucaoVO = new CondicionalDevolucaoVO();
                        // Selects the returns with IsConfirmado false whose condicional matches
                        // both the Id and the Empresa Id. Only Id is loaded, because the rows are
                        // needed just for deletion. Example: returns A (confirmed) and B and C
                        // (unconfirmed) yield B and C.
                        var condicionalDevolucoes = em.GetAll(condicionalDevolucaoVO, 
                            ExpressionList.New(() => condicionalDevolucaoVO.Id),
                            DetachedCriteria.New(() => condicionalDevolucaoVO.Condicional.Id == condicional.Id,
                                () => condicionalDevolucaoVO.Condicional.Empresa.Id == condicional.Empresa.Id,
                                () => condicionalDevolucaoVO.IsConfirmado == false));

                        foreach (CondicionalDevolucaoVO condicionalDevolucao in condicionalDevolucoes)
                        {
                            var condicionalItensVO = new CondicionalItemVO();
                            // For each such return, only its items with IsConfirmado false are
                            // fetched, again loading just Id.
                            var condicionalItens = em.GetAll(condicionalItensVO, ExpressionList.New(
                                    () => condicionalItensVO.Id), 
                                DetachedCriteria.New(() => condicionalItensVO.CondicionalDevolucao.Id == condicionalDevolucao.Id,
                                    () => condicionalItensVO.IsConfirmado == false));

                            // The items are deleted before the return they reference through
                            // CondicionalDevolucao, and the return goes right after its items on
                            // each pass of the loop.
                            foreach (var s in condicionalItens) { em.Delete(s); }
                            em.Delete(condicionalDevolucao);
                        }

                        #region " Comitar Transação "
                        em.CommitTransaction();
                        #endregion
                    }
                    catch
                    {
                        #region " Cancelar Transação "
                        // Rollback comes before the rethrow so no partial deletion is kept. The
                        // rethrow carries the error to the outer catch.
                        em.RollbackTransaction();
                        #endregion

                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch reports the error in a message box instead of letting it
                // propagate to menuConfirmarDevolucao_DirectClick.
                ControlUtils.ShowMessageBox(e);
            }
        }

        /// <summary>
        /// Opens FrmCondicionalDevolucao in a tab for the single selected condicional, passing its
        /// encrypted key and the tab panel's client id.
        /// </summary>
        protected void menuVisualizarDevolucao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelect.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                if (rowSelect.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/Atendimento/FrmCondicionalDevolucao.aspx"];
                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, "Condicional Devoluções", this.Page, String.Format("{0}?PrimaryKey={1}&TabId={2}",
                page.Url, EncryptUtils.Encrypt(rowSelect.SelectedRecordID), GridConsulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prints the single selected condicional. Only Id and Empresa.Id are loaded before the
        /// entity is handed to CondicionalReportUtils together with the tab panel's client id.
        /// </summary>
        protected void menuImprimirCondicional_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelect.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                if (rowSelect.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
                    return;
                }

                CondicionalVO condicional = new CondicionalVO();
                condicional = EntityUtils.GetEntityByCriteria(condicional, ExpressionList.New(
                        () => condicional.Id, () => condicional.Empresa.Id),
                    DetachedCriteria.NewFromKeys(condicional, (string)rowSelect.SelectedRecordID));

                string tabId = GridConsulta.TabPanel.ClientID;
                CondicionalReportUtils.PrintCondicionalSaidaTab(Page, tabId, condicional);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Merges the selected condicionais into one Atendimento. Unlike the other actions, it
        /// accepts one or more selected rows. Which condicionais can be merged is decided inside
        /// CondicionalBusiness.MesclarCondicional.
        /// </summary>
        protected void menuMesclarCondicional_DirectClick(object sender, DirectEventArgs e)
        {
            // The entity manager is created outside the try so the catch can roll back through it.
            // The using block disposes it whether the merge succeeds or fails.
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {

                try
                {

                    var rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                    if (rowSelect.SelectedRows.Count < 1)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    #region " Iniciar Transação "
                    // The transaction starts only after the selection check, so an empty selection
                    // returns without opening one.
                    em.BeginTransaction();
                    #endregion



                    // GetCondicionalSelecionadas loads each selected row separately. The merge
                    // receives that list, the logged-in company cast to EmpresaVO and the
                    // logged-in user, and returns the new Atendimento.
                    AtendimentoVO atendimento = CondicionalBusiness.MesclarCondicional(em, GetCondicionalSelecionadas(),
                                                                                       (EmpresaVO)PageUtils.GetEmpresaVWLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page));

                    #region " Comitar Transação "
                    // The commit comes before the grid reload and the new tab, so both see the
                    // merged data.
                    em.CommitTransaction();
                    #endregion

                    GridConsulta.ReloadGrid();


                    string tabId = GridConsulta.TabPanel.ClientID;
                    // The new tab opens FrmAtendimentoBalcao for the created Atendimento. Its
                    // PrimaryKey is passed unencrypted as AtendimentoKeys, together with TabId.
                    // The title is built from the Id, so Id 42 gives "Atendimento - 42".
                    QueryStringArray queryStringArray = QueryStringArray
                        .New(QueryString.New("TabId", tabId),
                            QueryString.New("AtendimentoKeys",
                                atendimento.PrimaryKey));

                    string title = String.Concat("Atendimento - ", atendimento.Id);
                    const string url = "~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx";

                    ControlUtils.AddTab(this.Page, tabId, null, title, url, queryStringArray);

                    var condicionalItemVO = new AtendimentoItemVO();
                    // Reads only the ProdutoEmbalagem Id of each item of the new Atendimento,
                    // filtering by its Id and its Empresa Id.
                    var atendimentoItens = EntityUtils.GetAll<AtendimentoItemVO>(condicionalItemVO,
                        ExpressionList.New(() => condicionalItemVO.ProdutoEmbalagem.Id),
                        DetachedCriteria.New(() => condicionalItemVO.Atendimento.Id == atendimento.Id,
                                             () => condicionalItemVO.Atendimento.Empresa.Id == atendimento.Empresa.Id));

                    // The packaging ids are de-duplicated before the stock procedure runs, so
                    // items with ids 7, 7 and 9 pass {7, 9}. The recalculation covers the
                    // CondicionalEntrada and CondicionalSaida operation types and is dated at the
                    // Atendimento's DataHora.
                    EstoqueBusiness.ExecuteProcedureCalcularEstoque(atendimento.Empresa, atendimento.Id,
                        atendimentoItens.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                        new[] { TipoOperacaoEstoqueEnum.CondicionalEntrada, TipoOperacaoEstoqueEnum.CondicionalSaida }, null,
                        atendimento.DataHora);

                }
                catch (Exception ex)
                {
                    // A failure in any step above rolls back through the same manager and shows
                    // the message.
                    em.RollbackTransaction();
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }
        }

        /// <summary>
        /// No postback check guards this body, so the grid handlers are attached on every load of
        /// the page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // GridConsulta receives the master two levels up: the master of this page's typed
                // master.
                GridConsulta.Master = this.Master.Master;
                GridConsulta.PrepareGrid += ConsultaFrmLoad;
                GridConsulta.PrepareGridFilters += consulta_PrepareGridFilters;
                GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                GridConsulta.GetOperacaoVO += GetOperacaoVO;
                // Sets the main grid's page limit to 100.
                GridConsulta.GridPanel.SetPageLimit(100);

                // On a selection change, the client first blocks the screen and removes every
                // record from the item grid's store. The previous condicional's items disappear
                // before GridConsulta_RowSelect runs, and the screen is unblocked when the request
                // finishes.
                GridConsulta.GridPanel.ConfigMultiSelectionSelectionChange(GridConsulta.GridPanel.RowSelecionModel, new ComponentDirectEvent.DirectEventHandler(GridConsulta_RowSelect),
                    "blockScreen();" + ExtHelper.StoreRemoveAll(UcGridAtendimentoItens.StorePrimary), "unblockScreen();");

                // The item grid has no paging and no page id. Its rows are limited only by the
                // pre-filters set in GridAtendimentoItensPrepareGridFilters.
                UcGridAtendimentoItens.PrepareGrid += GridAtendimentoItens_PrepareGrid;
                UcGridAtendimentoItens.HiddenPreFilters = GridAtendimentoItensHiddenPreFilters;
                UcGridAtendimentoItens.PrepareGridFilters += GridAtendimentoItensPrepareGridFilters;
                UcGridAtendimentoItens.HasPageId = false;
                UcGridAtendimentoItens.HasPagination = false;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Supplied to GridConsulta as its GetOperacaoVO callback and returns the Operacao of the
        /// single selected condicional. Selection errors are thrown only to be caught below, shown
        /// as a message and turned into a null return, so callers receive null in those cases.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelect.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (rowSelect.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var condicionalVO = new CondicionalVO();
                var condicional = EntityUtils.GetEntityByCriteria(condicionalVO, ExpressionList.New(() => condicionalVO.Operacao),
                                 DetachedCriteria.NewFromKeys(condicionalVO, (string)rowSelect.SelectedRecordID));

                // Only Operacao was requested, so the loaded entity carries just that property.
                return condicional.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        #region Consulta Frm

        /// <summary>
        /// Restricts the main grid to condicionais of the logged-in company through a pre-filter on
        /// Condicional.Empresa.Id, then declares the filters the user can set.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            CondicionalVW entityInstance = new CondicionalVW();
            
            var empresaVW = (EmpresaVW)PageUtils.GetEmpresaVWLogada(Page);
            // Pre-filter built from the logged-in company's Id. The user filters declared below
            // are added alongside it on the same CondicionalVW instance.
            GridConsulta.AddPreFilter(() => entityInstance.Condicional.Empresa.Id, empresaVW.Id);

            GridConsulta.GridPanel.InitFilters(entityInstance);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.Atendimento.Cliente, "Cliente", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.Atendimento.Vendedor, "Vendedor", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.Id, "Código", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.Atendimento.Id, "Atendimento", true);
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.Estado, "Estado", false, new object[] { CondicionalEstadoEnum.Pendente });
            // Both date filters use GreaterThanOrEqual_LessThanOrEqual, which gives a from/to
            // range on DataCondicional and RetornoCondicional under the names DtCondic and
            // DtRetorno.
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.DataCondicional, OperatorEnum.GreaterThanOrEqual_LessThanOrEqual, "Data Condic", filterName: "DtCondic");
            GridConsulta.GridPanel.AddFilter(() => entityInstance.Condicional.RetornoCondicional, OperatorEnum.GreaterThanOrEqual_LessThanOrEqual, "Data Retorno", true, filterName: "DtRetorno");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(GridConsulta.GridPanel);
        }

        /// <summary>
        /// Configures the main grid when GridConsulta prepares it. It sets the CondicionalVW
        /// entity, multi-row selection, automatic load with paging, newest-first order, and the
        /// visible and extra columns. It ends by copying the search title to the master page.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            CondicionalVW entityInstance = new CondicionalVW();

            args.GridPanel.SearchConfig.Title = "Condicional";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;

            args.GridPanel.SetMultiSelection(null, null, null);

            // AutoLoad is true here, so the main grid loads when first shown. The item grid
            // instead waits for a selection.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;

            // Descending Condicional.Id order puts the highest Id first, so 105 is listed before
            // 104.
            args.GridPanel.SearchConfig.Order =
                OrderByDesc.NewList(() => entityInstance.Condicional.Id);

            // Registers the same selection handler and client scripts as Page_Load, here through
            // the grid panel passed in the arguments.
            args.GridPanel.SetMultiSelectionSelectionChange(new ComponentDirectEvent.DirectEventHandler(GridConsulta_RowSelect),
                "blockScreen();" + ExtHelper.StoreRemoveAll(UcGridAtendimentoItens.StorePrimary), "unblockScreen();");

            // Icon-only column. ConditionalRenderer shows the camera image when PrimeiroAnexo is
            // not null and an empty cell otherwise; the column is fixed at width 25 and is not
            // sortable.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null)
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Empresa.Id, new ColumnMetaData { Sortable = true, Header = "Empresa", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Id, new ColumnMetaData { Sortable = true, Header = "Condicional", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Atendimento.Id, new ColumnMetaData { Sortable = true, Header = "Atendimento", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Estado, new ColumnMetaData { Sortable = true, Header = "Estado", Width = 80, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.DataCondicional, new ColumnMetaData { Width = 100, Header = "Dt. Condicional", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.RetornoCondicional, new ColumnMetaData { Sortable = true, Header = "Dt. Retorno", Width = 100, Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Atendimento.Cliente.Pessoa.NomeRazao, new ColumnMetaData { Sortable = true, Header = "Cliente", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData { Header = "Vendedor", Width = 300, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeRestante, new ColumnMetaData { Alignment = Alignment.Left, Header = "Qtd Restante", Width = 100, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Alignment = Alignment.Left, Header = "Qtd", Width = 100, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Condicional.Atendimento.ValorTotalLiquido, new ColumnMetaData { Alignment = Alignment.Left, Header = "Valor", Width = 100, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorRestante, new ColumnMetaData { Alignment = Alignment.Left, Header = "Valor Restante", Width = 120, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeConfirmada, new ColumnMetaData { Alignment = Alignment.Left, Header = "Qtd Confirmada", Width = 120, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ValorConfirmado, new ColumnMetaData { Alignment = Alignment.Left, Header = "Valor Confirmado", Width = 120, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeDevolvida, new ColumnMetaData { Alignment = Alignment.Left, Header = "Qtd Devolvida", Width = 120, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ValorDevolvido, new ColumnMetaData { Alignment = Alignment.Left, Header = "Valor Devolvido", Width = 120, Renderer = new DoubleRenderer() });

            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Loads each selected row in turn, one query per row, requesting Id, Estado and the
        /// Atendimento's Cliente and Vendedor Ids. The list keeps the order of SelectedRows and is
        /// empty when nothing is selected.
        /// </summary>
        private List<CondicionalVO> GetCondicionalSelecionadas()
        {
            RowSelectionModel rowSelect = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
            List<CondicionalVO> condicionalList = new List<CondicionalVO>();
            foreach (SelectedRow row in rowSelect.SelectedRows)
            {
                var pk = row.RecordID;

                CondicionalVO condicional = new CondicionalVO();
                condicional = EntityUtils.GetEntityByCriteria(condicional, ExpressionList.New(
                            () => condicional.Id,
                            () => condicional.Estado,
                            () => condicional.Atendimento.Cliente.Id,
                            () => condicional.Atendimento.Vendedor.Id),
                    DetachedCriteria.NewFromKeys(condicional, pk));

                condicionalList.Add(condicional);
            }

            return condicionalList;
        }

        #endregion

        #region " GridConsultaRowSelect "

        /// <summary>
        /// Handles a selection change but acts only when exactly one row is selected. With zero or
        /// several rows it returns, so the item store stays as the client script emptied it.
        /// </summary>
        private void GridConsulta_RowSelect(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelect = GridConsulta.GridPanel.RowSelecionModel;
                if (rowSelect.SelectedRows.Count != 1) { return; }

                var condicionalVW = new CondicionalVW();
                // Only the condicional's Id and Empresa Id are loaded, which is what its
                // PrimaryKey string is read from next.
                condicionalVW = EntityUtils.GetEntityByCriteria(condicionalVW, ExpressionList.New(
                            () => condicionalVW.Condicional.Id,
                            () => condicionalVW.Condicional.Empresa.Id),
                    DetachedCriteria.NewFromKeys(condicionalVW, rowSelect.SelectedRows.First().RecordID));

                // The key is stored before the reload because the item grid's filter handler reads
                // it back from this field.
                CondicionalSelecionadoHiddenField.SetValueCall(condicionalVW.Condicional.PrimaryKey);
                UcGridAtendimentoItens.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region GridAtendimentoItens

        /// <summary>
        /// Builds the item grid's pre-filters from the stored key. It filters by that condicional
        /// only when exactly one row is selected, the hidden value is non-empty, and the key's
        /// Empresa Id equals the logged-in company's. Otherwise it clears the stored key and
        /// filters by Condicional.Id -1.
        /// </summary>
        private void GridAtendimentoItensPrepareGridFilters()
        {
            var entityInstance = new CondicionalItemControleVW();

            RowSelectionModel rowSelect = GridConsulta.GridPanel.RowSelecionModel;
            if (rowSelect.SelectedRows.Count == 1)
            {
                if (CondicionalSelecionadoHiddenField.StatelessValue != null &&
                    !string.IsNullOrEmpty(CondicionalSelecionadoHiddenField.StatelessValue.ToString()))
                {
                    var condicionalVO = new CondicionalVO();
                    // SetPrimaryKey fills condicionalVO's key fields from the string. Its Id and
                    // Empresa Id are then compared and used as filter values.
                    ManagedEntityUtils.SetPrimaryKey(condicionalVO, CondicionalSelecionadoHiddenField.StatelessValue.ToString());

                    var empresaVW = (EmpresaVW)PageUtils.GetEmpresaVWLogada(Page);
                    // A key belonging to another company falls through to the fallback below, so
                    // that company's items are not shown.
                    if (condicionalVO.Empresa.Id == empresaVW.Id)
                    {
                        // ClearPreFilters runs before the two new filters so that filters from an
                        // earlier selection do not accumulate.
                        UcGridAtendimentoItens.ClearPreFilters();
                        UcGridAtendimentoItens.AddPreFilter(() => entityInstance.Condicional.Id, condicionalVO.Id);
                        UcGridAtendimentoItens.AddPreFilter(() => entityInstance.Condicional.Empresa.Id,
                            condicionalVO.Empresa.Id);
                        return;
                    }
                }
            }

            // Fallback path: an empty hidden value and a single Id -1 pre-filter replace any
            // earlier filters. The item grid is never left without a condicional restriction.
            CondicionalSelecionadoHiddenField.SetValueCall("");
            UcGridAtendimentoItens.ClearPreFilters();
            UcGridAtendimentoItens.AddPreFilter(() => entityInstance.Condicional.Id, -1);
        }

        /// <summary>
        /// Configures the item grid with no auto load, no paging and a hidden footer, so its rows
        /// appear only after the Reload in GridConsulta_RowSelect. The columns that render the
        /// whole entity use delegate renderers to compute their values per row.
        /// </summary>
        private void GridAtendimentoItens_PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new CondicionalItemControleVW();

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            // The status column renders the whole entity through BulletCondicionalItem rather than
            // a single property.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData
            {
                Header = "Confirmado",
                Fixed = true,
                Width = 90,
                Renderer = new DelegateRenderer<CondicionalItemControleVW>(BulletCondicionalItem),
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodProdutoEmbalagem, new ColumnMetaData { Sortable = true, Header = "Cod. Produto", Width = 100, Renderer = new IntegerRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 400 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido, new ColumnMetaData { Sortable = true, Header = "Vlr Unitário", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeRestante, new ColumnMetaData { Sortable = true, Header = "Qtde Restante", Width = 120, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Sortable = true, Header = "Qtde Total", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeDevolvida, new ColumnMetaData { Sortable = true, Header = "Qtde Devolvida", Width = 110, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
            // Returned value is ValorUnitarioLiquido × QuantidadeDevolvida, formatted by the
            // 0.00## pattern with two to four decimals. For example, 12.50 × 2 gives 25.00.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData { Sortable = true, Header = "Vlr Devolvido", Width = 110,
                Renderer = new DelegateRenderer(obj => { var entity = (CondicionalItemControleVW)obj; return new DecimalFlexRenderer("0.00##", (entity.ValorUnitarioLiquido * entity.QuantidadeDevolvida)); }), Alignment = Alignment.Left });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeConfirmada, new ColumnMetaData { Sortable = true, Header = "Qtde Confirmada", Width = 120, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
            // Confirmed value uses QuantidadeConfirmada the same way, so 12.50 × 3 gives 37.50.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData { Sortable = true, Header = "Vlr Confirmado", Width = 110, 
                Renderer = new DelegateRenderer(obj => { var entity = (CondicionalItemControleVW)obj; return new DecimalFlexRenderer("0.00##", (entity.ValorUnitarioLiquido * entity.QuantidadeConfirmada)); }), Alignment = Alignment.Left });
            // Operation value covers both confirmed and returned quantities. With a unit value of
            // 12.50, 3 confirmed and 2 returned, it is 12.50 × 5 = 62.50.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData { Sortable = true, Header = "Vlr Operação", Width = 110, Renderer = new DelegateRenderer(obj => { var entity = (CondicionalItemControleVW)obj;
                return new DecimalFlexRenderer("0.00##", (entity.ValorUnitarioLiquido * (entity.QuantidadeConfirmada + entity.QuantidadeDevolvida))); }), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotal, new ColumnMetaData { Sortable = true, Header = "Vlr Total", Width = 100, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
        }

        /// <summary>
        /// Chooses the status bullet from how much of Quantidade is settled, where settled is
        /// QuantidadeConfirmada + QuantidadeDevolvida. With Quantidade 5, settled 0 is red, 5 is
        /// green, 3 is blue, and 6 falls to the final red branch. The zero check comes first, so an
        /// item with Quantidade 0 and nothing settled is red, not green.
        /// </summary>
        public static ImageRenderer BulletCondicionalItem(CondicionalItemControleVW entityInstance)
        {
            if ((entityInstance.QuantidadeConfirmada + entityInstance.QuantidadeDevolvida) == 0)
            {
                return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
            }
            else if (entityInstance.Quantidade == (entityInstance.QuantidadeConfirmada + entityInstance.QuantidadeDevolvida))
            {
                return new ImageRenderer { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
            }
            else if (entityInstance.Quantidade > (entityInstance.QuantidadeConfirmada + entityInstance.QuantidadeDevolvida))
            {
                return new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() };
            }
            else
            {
                return new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
            }
        }

        #endregion

        /// <summary>
        /// Hides the base Master behind a typed cast to WMGenericDefault, which Page_Load and
        /// ConsultaFrmLoad rely on. A master page of another type would make this cast throw
        /// InvalidCastException.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master => (Gui.Master.Pages.WMGenericDefault)base.Master;

        #endregion
    }
}
