/*
 * Builds the delivery ("Entrega") search page: a grid of deliveries for the logged-in company,
 * optionally narrowed to one sale passed in the encrypted VendaPrimaryKey query string, plus an
 * actions menu. OnInit creates the menu items, Page_Load wires the grid's preparation callbacks,
 * and the callbacks then define the pre-filters, filters and columns. Each action reads the
 * selected row or rows from the grid, checks the delivery's Estado against the states that action
 * allows, and then either opens FrmEntregaOperacao.aspx in a tab, calls EntregaBusiness and
 * reloads the grid, or prints a report. The sale key and the loaded sale are shared in the Venda
 * properties between the filter setup and the "Nova Entrega" action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Entrega;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Enums.Atendimento.Entrega;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.Util;
using Ext.Net;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento.Entrega
{
    /// <summary>
    /// Delivery search page; it inherits its page plumbing from WPGenerica and reaches its layout
    /// through a WMGenericDefault master.
    /// </summary>
    public class FrmEntrega : WPGenerica
    {
        #region Campos

        /// <summary>
        /// Target page for every tab opened by the new, edit and detail actions; the tab's query
        /// string tells that page which delivery and which operation to load.
        /// </summary>
        private const String URL_OPERACAO = "~/Operacoes/Atendimento/Entrega/FrmEntregaOperacao.aspx";

        /// <summary>
        /// Search control that hosts the grid, its filters, the actions menu and the tab panel the
        /// tabs and reports open into.
        /// </summary>
        protected UcConsulta GridConsulta;

        /// <summary>
        /// Hidden field handed to the grid panel in Page_Load as its pre-filter holder.
        /// </summary>
        protected PHidden HiddenPreFilters;

        #endregion

        #region Propriedades
        /// <summary>
        /// Typed view of the page's master, used for the inner master handed to the grid and for
        /// setting the page title.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }

        /// <summary>
        /// Decrypted sale key from the query string; it stays null when the page is opened without
        /// a sale.
        /// </summary>
        private String VendaPrimaryKey { get; set; }

        /// <summary>
        /// Sale whose deliveries are shown, filled by Consulta_PrepareGridFilters with only its
        /// Atendimento.Id loaded; MenuNovaEntrega builds a key-only instance when it is still null.
        /// </summary>
        private VendaVO Venda { get; set; }

        #endregion

        #region Eventos

        /// <summary>
        /// The locking grid view is set on the request context in PreInit, ahead of control
        /// initialisation.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Menu items are created on every request, because ASP.NET only routes a postback event to
        /// dynamically added controls that exist again before events are processed.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // "Nova Entrega" is offered only when the page was opened for a specific sale, since a
            // new delivery needs a sale to belong to.
            if (Request.QueryString["VendaPrimaryKey"] != null)
            {
                var menuNovaEntrega = new PMenuItem();
                menuNovaEntrega.ID = "menuNovaEntrega";
                menuNovaEntrega.Text = "Nova Entrega";
                menuNovaEntrega.IconCls = "css-class-btnIncluir";
                menuNovaEntrega.DirectEvents.Click.Event += MenuNovaEntrega_DirectClick;
                this.GridConsulta.AddMenuItemAcoes(menuNovaEntrega);
            }

            var menuEditarEntrega = new PMenuItem();
            menuEditarEntrega.ID = "menuEditarEntrega";
            menuEditarEntrega.Text = "Editar Entrega";
            menuEditarEntrega.IconCls = "css-class-btnEditar";
            menuEditarEntrega.DirectEvents.Click.Event += MenuEditarEntrega_DirectClick;
            this.GridConsulta.AddMenuItemAcoes(menuEditarEntrega);

            var menuDetalharEntrega = new PMenuItem();
            menuDetalharEntrega.ID = "menuDetalharEntrega";
            menuDetalharEntrega.Text = "Detalhar Entrega";
            menuDetalharEntrega.IconCls = "css-class-btnDetalhar";
            menuDetalharEntrega.DirectEvents.Click.Event += MenuDetalharEntrega_DirectClick;
            this.GridConsulta.AddMenuItemAcoes(menuDetalharEntrega);

            var menuEnviarEntregaEntrega = new PMenuItem();
            menuEnviarEntregaEntrega.ID = "menuEnviarEntregaEntrega";
            menuEnviarEntregaEntrega.Text = "Enviar Entrega";
            menuEnviarEntregaEntrega.IconCls = "css-class-icon-Delivery";

            // Send, conclude and cancel first ask a yes/no question on the client; the answer is
            // passed as the bool argument of the matching DirectMethod, so the server call runs
            // even on "no" and the method itself must check it.
            menuEnviarEntregaEntrega.Listeners.Click.Handler +=
                MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente enviar para entrega?", 
                new Action<bool>(MenuEnviarEntregaEntrega_DirectMethod));

            this.GridConsulta.AddMenuItemAcoes(menuEnviarEntregaEntrega);

            var menuConcluirEntrega = new PMenuItem();
            menuConcluirEntrega.ID = "menuConcluirEntrega";
            menuConcluirEntrega.Text = "Concluir Entrega";
            menuConcluirEntrega.IconCls = "css-class-btnConfirmar";

            menuConcluirEntrega.Listeners.Click.Handler +=
                MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente concluir a entrega?", 
                new Action<bool>(MenuConcluirEntrega_DirectMethod));

            this.GridConsulta.AddMenuItemAcoes(menuConcluirEntrega);

            var menuCancelarEntrega = new PMenuItem();
            menuCancelarEntrega.ID = "menuCancelarEntrega";
            menuCancelarEntrega.Text = "Cancelar Entrega";
            menuCancelarEntrega.IconCls = "css-class-btnCancelar";

            menuCancelarEntrega.Listeners.Click.Handler +=
                MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente cancelar a entrega?", 
                new Action<bool>(MenuCancelarEntrega_DirectMethod));

            this.GridConsulta.AddMenuItemAcoes(menuCancelarEntrega);

            // The print actions open reports in the grid's tab panel rather than changing state,
            // so they need no confirmation.
            var menuImprimirEntrega = new MenuItem();
            menuImprimirEntrega.ID = "menuImprimirEntrega";
            menuImprimirEntrega.Text = "Imprimir Entrega";
            menuImprimirEntrega.IconCls = "css-class-icon-print-relatorio";
            menuImprimirEntrega.DirectEvents.Click.Event += MenuImprimirEntrega_DirectClick; 
            this.GridConsulta.AddMenuItemAcoes(menuImprimirEntrega);

            var menuImprimirConferencia = new MenuItem();
            menuImprimirConferencia.ID = "menuImprimirConferencia";
            menuImprimirConferencia.Text = "Imprimir Conferência";
            menuImprimirConferencia.IconCls = "css-class-icon-print-relatorio";
            menuImprimirConferencia.DirectEvents.Click.Event += MenuImprimirConferencia_DirectClick;
            this.GridConsulta.AddMenuItemAcoes(menuImprimirConferencia);

            // Upload support is switched on in the same menu setup.
            this.GridConsulta.SetMenuUpload();
        }

        /// <summary>
        /// Every request re-wires the grid callbacks; any failure during wiring is shown as an
        /// application error instead of breaking the page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // The key is decrypted here for the click handlers; Consulta_PrepareGridFilters
                // decrypts it again before it loads the sale.
                VendaPrimaryKey = Request.QueryString["VendaPrimaryKey"] == null? null : EncryptUtils.Decrypt(Request.QueryString["VendaPrimaryKey"]);

                // The grid is handed the outer master (the master's own master), not the page's
                // direct master.
                this.GridConsulta.Master = (System.Web.UI.MasterPage)Master.Master;

                this.GridConsulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(Consulta_PrepareGrid);
                this.GridConsulta.PrepareGridFilters += new Action(Consulta_PrepareGridFilters);

                this.GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                // The grid calls GetOperacaoVO to get the operation of the selected delivery.
                this.GridConsulta.GetOperacaoVO += new Func<OperacaoVO>(GetOperacaoVO);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Creates a delivery for the page's sale and opens it in an "Incluir" tab.
        /// </summary>
        private void MenuNovaEntrega_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {


                // When Venda was not loaded during this request, a VendaVO carrying only the
                // decrypted primary key is built so the business calls below still have a sale to
                // work with.
                if (Venda == null && !StringUtils.IsEmpty(Request.QueryString["VendaPrimaryKey"]))
                {
                    Venda = new VendaVO();
                    ManagedEntityUtils.SetPrimaryKey(Venda, VendaPrimaryKey);
                }

                // A sale may have only one unfinished delivery at a time; the user must finish the
                // open one first.
                if (EntregaBusiness.HasEntregaIncompleta(Venda))
                {
                    throw new InvalidOperationException("Venda possui entrega incompleta.\nFinalize-a antes de iniciar uma nova entrega.");
                }

                // The new delivery is created by the business layer for the logged-in user and
                // company, and its Id is used in the tab title.
                var entrega = EntregaBusiness.NovaEntrega(Venda,
                                                      PageUtils.GetUsuarioLogado(this.Page),
                                                      PageUtils.GetEmpresaLogada(this.Page));

                QueryStringArray queryStringArray = GetQueryStringArray(entrega,
                                                                        OperacaoTipoEnum.Incluir);

                // With entity Id 42 this opens a tab titled "Nova Entrega [42]".
                AddTab("Nova", entrega, queryStringArray);
            }
            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex);
            }

        }

        /// <summary>
        /// Opens the selected delivery for editing only while it is still in a state that can
        /// change.
        /// </summary>
        private void MenuEditarEntrega_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Uses the default selection columns (Id and Estado), which are enough for the
                // state checks below.
                var entrega = GetSelectedEntity();
                // Once the delivery has gone out it can no longer be edited; cancelled and
                // concluded deliveries are refused as well, with their state description in the
                // message.
                if(entrega.Estado == EntregaEstadoEnum.SaiuParaEntrega)
                {
                    throw new InvalidOperationException("O item já saiu para entrega.");
                }
                if (entrega.Estado.In(EntregaEstadoEnum.Cancelado, EntregaEstadoEnum.Concluido))
                {
                    throw new InvalidOperationException("Não é possível editar uma entrega " + entrega.Estado.Description() + ".");
                }

                var queryStringArray = GetQueryStringArray(entrega, OperacaoTipoEnum.Editar);
                AddTab(OperacaoTipoEnum.Editar.Description(), entrega, queryStringArray);
            }

            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Opens the selected delivery read-only; only its Id is loaded because no state rule
        /// applies to viewing.
        /// </summary>
        private void MenuDetalharEntrega_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var entregaVO = new EntregaVO();

                var entrega = GetSelectedEntity(ExpressionList.New(
                                                () => entregaVO.Id));

                var queryStringArray = GetQueryStringArray(entrega,
                                                           OperacaoTipoEnum.Detalhar);


                AddTab(OperacaoTipoEnum.Detalhar.Description(),
                       entrega,
                       queryStringArray);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Exposed to client script under this namespace so the confirmation dialog can call it;
        /// ShowMask covers the page during the call.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace="PelnoDex.Web.Operacoes.Atendimento.Entrega", ShowMask=true)]
        public void MenuEnviarEntregaEntrega_DirectMethod(bool result)
        {
            try
            {
                // "No" in the confirmation ends the call without doing anything.
                if (!result)
                {
                    return;
                }

                var entrega = GetSelectedEntity();

                // Sending is allowed from any state except SaiuParaEntrega, Cancelado and
                // Concluido.
                if (entrega.Estado == EntregaEstadoEnum.SaiuParaEntrega)
                {
                    throw new InvalidOperationException("Entrega já enviada.");
                }
                if (entrega.Estado.In(EntregaEstadoEnum.Cancelado, EntregaEstadoEnum.Concluido))
                {
                    throw new InvalidOperationException("Não é possível enviar uma entrega " + entrega.Estado.Description() + ".");
                }

                // After the business call succeeds the user is notified and the grid is reloaded
                // so the new state shows; any exception skips both and is shown as an error.
                EntregaBusiness.EnviarEntrega(entrega, PageUtils.GetUsuarioLogado(this.Page));
                ControlUtils.ShowNotification("Entrega enviada com sucesso.");

                this.GridConsulta.ReloadGrid();
            }

            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex);
            }
        }


        /// <summary>
        /// Called by the "Concluir Entrega" confirmation with the user's answer.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento.Entrega", ShowMask = true)]
        public void MenuConcluirEntrega_DirectMethod(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                var entrega = GetSelectedEntity();

                // A delivery that is still only scheduled (Agendado) cannot be concluded, nor can
                // a cancelled or concluded one; conclusion is therefore only reached from another
                // state such as SaiuParaEntrega.
                if (entrega.Estado == EntregaEstadoEnum.Agendado)
                {
                    throw new InvalidOperationException("Não é possível concluir uma entrega " + entrega.Estado.Description() + ".");
                }
                if (entrega.Estado.In(EntregaEstadoEnum.Cancelado, EntregaEstadoEnum.Concluido))
                {
                    throw new InvalidOperationException("Não é possível concluir uma entrega " + entrega.Estado.Description() + ".");
                }

                // Concludes as the logged-in user, then notifies and reloads the grid.
                EntregaBusiness.ConcluirEntrega(entrega, PageUtils.GetUsuarioLogado(this.Page));
                ControlUtils.ShowNotification("Entrega concluida com sucesso.");

                this.GridConsulta.ReloadGrid();
            }

            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Called by the "Cancelar Entrega" confirmation with the user's answer.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento.Entrega", ShowMask = true)]
        public void MenuCancelarEntrega_DirectMethod(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                var entrega = GetSelectedEntity();

                // Cancelling is the most permissive transition: only deliveries already cancelled
                // or concluded are refused, so scheduled and sent ones can both be cancelled.
                if (entrega.Estado.In(EntregaEstadoEnum.Cancelado, EntregaEstadoEnum.Concluido))
                {
                    throw new InvalidOperationException("Não é possível cancelar uma entrega " + entrega.Estado.Description() + ".");
                }

                // Cancels as the logged-in user, then notifies and reloads the grid.
                EntregaBusiness.CancelarEntrega(entrega, PageUtils.GetUsuarioLogado(this.Page));
                ControlUtils.ShowNotification("Entrega cancelada com sucesso.");

                this.GridConsulta.ReloadGrid();
            }

            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Prints the receipt of the single selected delivery in a tab of the grid's tab panel.
        /// </summary>
        private void MenuImprimirEntrega_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var entregaVO = new EntregaVO();

                // The company Id is loaded along with Id and Estado because the report call
                // receives the whole entity.
                var entrega = GetSelectedEntity(ExpressionList.New(
                                                () => entregaVO.Id,
                                                () => entregaVO.Operacao.Empresa.Id,
                                                () => entregaVO.Estado));

                // Receipts are only issued for Agendado or Concluido deliveries; sent and
                // cancelled ones are rejected.
                if (!entrega.Estado.In(EntregaEstadoEnum.Agendado, EntregaEstadoEnum.Concluido))
                {
                    throw new InvalidOperationException("Somente entregas agendadas ou concluidas podem emitir recibo.");
                }

                VendaReportUtils.PrintEntregaTab(this.Page,
                                                 this.GridConsulta.TabPanel.ClientID,
                                                 entrega);
            }

            catch (Exception ex)
            {

                ControlUtils.ShowApplicationError(ex);
            }

        }

        /// <summary>
        /// Prints one conference report covering every selected row, so unlike the other actions it
        /// accepts several rows.
        /// </summary>
        private void MenuImprimirConferencia_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selectionModel = this.GridConsulta.GetSelectionModel();

                // An empty selection is rejected before any loading happens.
                if (selectionModel.SelectedRows.Count < 1)
                {
                    throw new InvalidOperationException("É necessário selecionar pelo menos uma linha do grid.");
                }

                // Each selected row is loaded again from the database to get its Id and company.
                var entregas = GetEntregasSelecionadas(selectionModel);

                var stringBuilder = new StringBuilder();

                // Builds a comma-separated Id list: rows 12, 15 and 20 give "12,15,20," and the
                // Remove below cuts the trailing comma to give "12,15,20"; the earlier check
                // guarantees at least one Id, so the string is never empty here.
                foreach (var entrega in entregas)
                {
                    stringBuilder.AppendFormat("{0},", entrega.Id);
                }
                var ids = stringBuilder.ToString();
                ids = ids.Remove(ids.Length - 1);

                // The report takes its company from the first delivery in selection order.
                VendaReportUtils.PrintEntregaConferenciaTab(this.Page,
                                                            this.GridConsulta.TabPanel.ClientID,
                                                            entregas.First().Operacao.Empresa,
                                                            ids);

            }
            catch (Exception ex)
            {
                // Only the exception message is shown here, as in Page_Load.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        #endregion

        #region Métodos

        /// <summary>
        /// Opens FrmEntregaOperacao.aspx in the grid's tab panel with a title like "Editar Entrega
        /// [42]", where the first word is the given title.
        /// </summary>
        private void AddTab(String title, EntregaVO entity, QueryStringArray queryStringArray)
        {
            ControlUtils.AddTab(this.Page,
                                this.GridConsulta.TabPanel.ClientID,
                                null,
                                String.Format("{0} Entrega [{1}]", title, entity.Id),
                                URL_OPERACAO,
                                queryStringArray);
        }

        /// <summary>
        /// Both the delivery key and the operation type are encrypted before going into the query
        /// string; the operation type is its integer value formatted as text. TabId tells the
        /// opened page which tab panel it belongs to.
        /// </summary>
        private QueryStringArray GetQueryStringArray(EntregaVO conferencia, OperacaoTipoEnum operacaoTipo)
        {
            return QueryStringArray.New(
                    QueryString.New("TabId", this.GridConsulta.TabPanel.ClientID),
                    QueryString.New("EntregaPrimaryKey", EncryptUtils.Encrypt(conferencia.PrimaryKey)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatInteger((int)operacaoTipo))));
        }

        /// <summary>
        /// Returns the one selected delivery with only the requested properties loaded; the grid's
        /// selection check runs before anything is read.
        /// </summary>
        private EntregaVO GetSelectedEntity(ICollection<Expression<Func<Object>>> expressions = null)
        {
            this.GridConsulta.ValidarSeContemApenasUmaSelecao();
            // Without an explicit list, Id and Estado are loaded, which is what the state checks
            // in edit, send, conclude and cancel rely on.
            if (expressions == null)
            {
                var conferenciaVO = new EntregaVO();

                expressions = ExpressionList.New(
                                                    () => conferenciaVO.Id,
                                                    () => conferenciaVO.Estado);
            }

            return this.GridConsulta.GridPanel.GetSelectedEntity<EntregaVO>(expressions);
        }

        /// <summary>
        /// Given to the grid as its operation provider; it returns the selected delivery's
        /// Operacao, or shows the error and returns null when the selection check or the load
        /// fails.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {

                var entregaVO = new EntregaVO();

                var entrega = GetSelectedEntity(ExpressionList.New(
                                                            () => entregaVO.Operacao));
                return entrega.Operacao;
            }
            catch (Exception ex)
            {
                
                ControlUtils.ShowApplicationError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Loads each selected row by its RecordID as a primary key, one query per row, keeping the
        /// order of SelectedRows.
        /// </summary>
        private List<EntregaVO> GetEntregasSelecionadas(RowSelectionModel selectionModel)
        {
            var entregas = new List<EntregaVO>();

            foreach (var item in selectionModel.SelectedRows)
            {
                var id = item.RecordID;
                var entregaVO = new EntregaVO();

                // Id, Estado, the client of the attendance and the company Id are loaded; the
                // conference print reads the Ids and the first entry's company.
                var entrega = EntityUtils.GetEntityByCriteria(entregaVO,
                            ExpressionList.New(
                                                                   () => entregaVO.Id,
                                                                   () => entregaVO.Estado,
                                                                   () => entregaVO.Atendimento.Cliente,
                                                                   () => entregaVO.Operacao.Empresa.Id),
                            DetachedCriteria.NewFromKeys(entregaVO, id));
                entregas.Add(entrega);
            }
            return entregas;
        }

       

        #region Consulta

        /// <summary>
        /// Sets the grid's fixed pre-filters and the user-editable filters; it is the step that
        /// loads the page's sale.
        /// </summary>
        private void Consulta_PrepareGridFilters()
        {
            var entityInstance = new EntregaVO();
            var empresaLogada = PageUtils.GetEmpresaVWLogada(this.Page);

            // Deliveries are always restricted to the logged-in company.
            this.GridConsulta.AddPreFilter(() => entityInstance.Operacao.Empresa.Id,
               empresaLogada.Id,
               true);

            // When the page is opened for a sale, the sale's attendance Id is loaded and the grid
            // is further restricted to deliveries of that attendance; this also fills Venda for
            // the "Nova Entrega" action.
            if (!StringUtils.IsEmpty(Request.QueryString["VendaPrimaryKey"]))
            {
                VendaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["VendaPrimaryKey"]);

                var venda = new VendaVO();

                this.Venda = EntityUtils.GetEntityByCriteria(venda,
                                                        ExpressionList.New(
                                                                           () => venda.Atendimento.Id),
                                                        DetachedCriteria.NewFromKeys(venda, this.VendaPrimaryKey));

                this.GridConsulta.AddPreFilter(() => entityInstance.Atendimento.Id,
               Venda.Atendimento.Id,
               true);
            }

            // Filters are set up on the same EntregaVO instance used by the pre-filter expressions
            // above.
            this.GridConsulta.GridPanel.InitFilters((EntregaVO)entityInstance);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente, "Cliente", true, null, null, false, null, false);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Vendedor, "Vendedor", true, null, null, false, null, false);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Atendimento.Id, "Atendimento", true, null, null, false, null, false);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Veiculo, "Veículo", true, null, null, false, null, false);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Entregador, "Entregador", true, null, null, false, null, false);
            // The Estado filter is given Agendado as its value list.
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", true, new Object[] { EntregaEstadoEnum.Agendado }, null, false, null, false);
            // DataEntrega is filtered by exact equality and shown under the label "Dt. Retirada".
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.DataEntrega, OperatorEnum.Equal, "Dt. Retirada", false, null, "DtEntrega", false, null, false);
            this.GridConsulta.GridPanel.AddFilter(() => entityInstance.DataConcluido, OperatorEnum.Equal);
            // The three date filters added with AddFilterExtra follow the main filters.
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DataAgendado, OperatorEnum.Equal, "Data Agendado", false, null, "DtAgend", false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DataSaidaEntrega, OperatorEnum.Equal, "Data Envio", false, null, "DtEnvio", false, false);
            this.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DataCancelado, OperatorEnum.Equal, "Data Cancelado", false, null, "DtCancel", false, false);

            // The company filter is then adjusted to the companies the user may see.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(GridConsulta.GridPanel);
        }

        /// <summary>
        /// Defines the search: title, entity, multi-selection, automatic first load, ordering and
        /// the column list.
        /// </summary>
        private void Consulta_PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new EntregaVO();
            args.GridPanel.SearchConfig.Title = "Entrega";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // Multi-selection lets "Imprimir Conferência" act on several rows; the single-row
            // actions enforce one row through GetSelectedEntity.
            args.GridPanel.SetMultiSelection(null, null, null);
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Highest Id first, so the newest deliveries appear on top.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

            // Narrow, unlabelled column that shows a camera icon when the delivery has a first
            // attachment and nothing when PrimeiroAnexo is null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        new UI.Rendering.ImageRenderer
                        {
                            ImageClass = "css-class-icon-Camera",
                            Renderer = new EmptyRenderer()
                        },
                        new EmptyRenderer(),
                        x => x != null)
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                    new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                    {
                        Sortable = true,
                        Header = "Código",
                        Width = 80,
                        Renderer = new UI.Rendering.IntegerRenderer()
                    }
                    );


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Empresa.Id,
                                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                                {
                                    Sortable = true,
                                    Header = "Empresa",
                                    Width = 80,
                                    Renderer = new UI.Rendering.IntegerRenderer()
                                }
                                );

            // Estado is shown through the enum renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado,
                                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                                {
                                    Sortable = true,
                                    Header = "Estado",
                                    Width = 100,
                                    Renderer = new UI.Rendering.EnumRenderer()
                                }
                                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Pessoa.NomeRazao,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Cliente",
                    Width = 250,
                    Renderer = new UI.Rendering.TextRenderer()
                }
                );

            // The recipient column is added with AddColumnExtra rather than AddColumn.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Destinatario,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Sortable = true,
                    Header = "Destinatário",
                    Width = 250,
                    Renderer = new UI.Rendering.TextRenderer()
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEntrega,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Width = 80,
                    Header = "Data",
                    Renderer = new UI.Rendering.DateRenderer()
                }
                );

            // Time of delivery, shown next to the date column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.HoraEntrega,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Width = 60,
                    Header = "Hora",
                    Renderer = new UI.Rendering.TimeRenderer()
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataConcluido,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Width = 110,
                    Header = "Data Conclusão",
                    Renderer = new UI.Rendering.DateTimeRenderer()
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Entregador.PessoaFisica.Pessoa.NomeRazao,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Header = "Entregador",
                    Width = 250,
                    Renderer = new UI.Rendering.TextRenderer()
                }
                );

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Veiculo.Descricao,
                            new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                            {
                                Header = "Veículo",
                                Width = 250,
                                Renderer = new UI.Rendering.TextRenderer()
                            }
                            );

            // The scheduling, sending and cancelling dates are extra columns, matching the extra
            // filters on the same dates.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DataAgendado,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Width = 110,
                    Header = "Data Agendamento",
                    Renderer = new UI.Rendering.DateTimeRenderer()
                }
                );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DataSaidaEntrega,
                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Width = 110,
                    Header = "Data Envio",
                    Renderer = new UI.Rendering.DateTimeRenderer()
                }
                );

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DataCancelado,
               new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
               {
                   Width = 110,
                   Header = "Data Cancelamento",
                   Renderer = new UI.Rendering.DateTimeRenderer()
               }
               );

            // The address column binds to the whole entity and formats it in code, so the address
            // fields it reads are added to ExtraExpressions below to make sure they are fetched.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance,
                                new UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                                {
                                    Width = 400,
                                    Header = "Endereço",
                                    Renderer = new DelegateTextRenderer(entity =>
                                    {
                                        var entrega = ((EntregaVO)entity);
                                        // An empty street description gives an empty cell;
                                        // otherwise each present part is appended with its
                                        // separator, e.g. street "Rua A", number "10", empty
                                        // complement, district "Centro" and no municipality give
                                        // "Rua A, 10 - Centro".
                                        return StringUtils.IsEmpty(entrega.EnderecoDescricao) ? "" :
                                        String.Format("{0}{1}{2}{3}{4}{5}{6}",
                                        entrega.EnderecoDescricao,
                                        StringUtils.IsEmpty(entrega.EnderecoNumero) ? "" : ", " + entrega.EnderecoNumero,
                                        StringUtils.IsEmpty(entrega.EnderecoComplemento) ? "" : ", " + entrega.EnderecoComplemento,
                                        entrega.EnderecoBairro == null ? "" : " - " + entrega.EnderecoBairro.Nome,
                                        entrega.EnderecoMunicipio == null ? "" : " - " + entrega.EnderecoMunicipio.Nome,
                                        entrega.EnderecoMunicipio == null || entrega.EnderecoMunicipio.UF == null ? "" : " - " + entrega.EnderecoMunicipio.UF.Sigla,
                                        StringUtils.IsEmpty(entrega.EnderecoCep) ? "" : " - CEP: " + FormaterUtils.FormatCep(entrega.EnderecoCep));
                                    })
                                }
                                );

            // Propriedades auxiliares

            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoDescricao);
            // These fields are loaded only for the address renderer; without them its text would
            // lack those parts.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoNumero);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoComplemento);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoBairro);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoMunicipio.Nome);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoMunicipio.UF.Sigla);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EnderecoCep);

            // The page title follows the search title, "Entrega".
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion
        #endregion
    }
}
