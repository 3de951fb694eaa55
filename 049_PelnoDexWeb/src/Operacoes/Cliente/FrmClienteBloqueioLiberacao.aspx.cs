/*
 * Lists client block/release records in a query grid and records new ones through a modal window.
 * Page_Load wires the grid setup, grid filters, the client lookup field and the window's hide
 * handler. Incluir opens the window editable, and Detalhar fills it read-only from the selected
 * row. Choosing a client looks up that client's open record (no closing date) to show the action
 * that saving will take. Confirmar then closes that record and, in one transaction, stores a new
 * operation and a record with the opposite blocked state.
 */
using System;
using Veltatec.Serialization;
using Veltatec.Util;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Common.Collections;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Veltatec.Data;
using PelnoDex.Web.UI.Entity;


namespace PelnoDex.Web.Operacoes.Cliente
{
    public class FrmClienteBloqueioLiberacao : WPGenerica
    {
        #region Vari·veis

        /// <summary>
        /// Filled from the TabId and GridId query-string values in GridLoad.
        /// </summary>
        private string tabPanelId;
        private string gridPanelId;

        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel3;
        protected UcConsulta consulta;
        protected PWindow window;
        protected PPanel PPanel1;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PPanel panelForm;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected PSmallButton btnClienteSearchComplete;
        protected PTextArea txtHistorico;
        protected PLabel lblAcao;

        #endregion

        #region POST BACK EVENTS

        /// <summary>
        /// Builds the Incluir and Detalhar action items and their server Click handlers on every
        /// request, then adds them to the query control's action menu.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var btnIncluir = new MenuItem
            {
                ID = "btnIncluir",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir",
            };
            btnIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;

            var btnDetalhar = new MenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar",
            };
            btnDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;

            consulta.AddMenuItemAcoes(btnIncluir);
            consulta.AddMenuItemAcoes(btnDetalhar);
            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Shows the selected record read-only: fills client and history, labels the stored state,
        /// disables every field in the form panel and the confirm button, then opens the window;
        /// any error is shown as an application error.
        /// </summary>
        private void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var bloqueioLiberacaoVO = consulta.GetSelectedEntity<ClienteBloqueioLiberacaoVO>();
                if (bloqueioLiberacaoVO == null)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                else
                {
                    txtCliente.SetTextValue(bloqueioLiberacaoVO.Cliente.FillEntity());
                    txtHistorico.SetTextValue(bloqueioLiberacaoVO.Historico);


                    // The label here names the recorded state ("Bloqueio"/"Liberação"), unlike the
                    // search handler, which names the action a save would take.
                    if (bloqueioLiberacaoVO.Bloqueado)
                    {
                        lblAcao.Text = "Bloqueio";
                    }
                    else
                    {
                        lblAcao.Text = "Liberação";
                    }
                    

                    ControlUtils.HabilitaTodosOsCamposNoContainer(panelForm, false);
                    btnConfirmar.Disabled = true;                    

                    window.Show();
                }
                
                
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
                

        /// <summary>
        /// Undoes the disabling done by Detalhar so the same window can be used to enter a new
        /// record.
        /// </summary>
        private void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            
            btnConfirmar.Disabled = false;
            ControlUtils.HabilitaTodosOsCamposNoContainer(panelForm, true);
            
            window.Show();
        }

        /// <summary>
        /// Supplied to the query control as its operation source; requires exactly one selected
        /// row, loads that record by key with its Operacao association and returns the operation,
        /// or shows the error and returns null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                if (consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                var id = this.consulta.GetSelectedId;

                if (id == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                var clienteBloqueioLiberacao = new ClienteBloqueioLiberacaoVO();

                // The key comes from the grid selection; the expression list asks the lookup to
                // bring Operacao along with the record.
                clienteBloqueioLiberacao = EntityUtils.GetEntityByCriteria(clienteBloqueioLiberacao, ExpressionList.New(() => clienteBloqueioLiberacao.Operacao), DetachedCriteria.NewFromKeys(clienteBloqueioLiberacao, id));

                return clienteBloqueioLiberacao.Operacao;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs on every load, so the grid events, hide handler and lookup events are attached
        /// again on each request; any setup failure is shown as an application error.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {

                this.SetControlsMaxLength();

                // The query control gets the master of this page's master, not the page's own
                // master.
                consulta.Master = (System.Web.UI.MasterPage)Master.Master;

                consulta.PrepareGrid += GridLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

                window.DirectEvents.Hide.Event += window_OnHide;


                var cliente = new ClienteVW();
                // Binds the lookup field to the client view; the description box shows the chosen
                // client's text and the lookup opens the client query page.
                txtCliente.SetDataColumn(() => cliente, null);
                txtCliente.DefaultTextControl = this.txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtCliente.SearchComplete += txtCliente_OnSearchComplete;
                // The hidden button lets the client side trigger a server re-evaluation after a
                // search, handled by btnClienteSearchComplete_Click.
                txtCliente.BtnAfterSearch = btnClienteSearchComplete;
                btnClienteSearchComplete.DirectClick += btnClienteSearchComplete_Click;
                
                consulta.GetOperacaoVO = GetOperacaoVO;




            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Re-runs the search-complete logic with the entity now held by the lookup field; errors,
        /// including one from an empty field, appear as a message box.
        /// </summary>
        private void btnClienteSearchComplete_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.txtCliente_OnSearchComplete(this.txtCliente.GetEntity<ClienteVO>());
            }
            catch (Exception f)
            {
                ControlUtils.ShowMessageBox(f.Message);
            }
        }

        /// <summary>
        /// Wired to the window's hide event, so every way of closing it (cancel, after save) clears
        /// the action label and all fields, and the next open starts blank.
        /// </summary>
        private void window_OnHide(object sender, DirectEventArgs e)
        {
            lblAcao.Text = "";

            ControlUtils.LimpaTodosOsCamposNoContainer(window);
        }

        /// <summary>
        /// Sets the action label from the client's open record (no closing date). Open record
        /// blocked gives "Liberar", open record not blocked gives "Bloquear", and no open record
        /// also gives "Liberar". This matches SaveBloqueioLiberacaoCliente, which treats a missing
        /// record as blocked.
        /// </summary>
        private void txtCliente_OnSearchComplete(IEntity obj)
        {
            ClienteVO cliente = (ClienteVO)obj;


            var clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();

            clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria(clienteBloqueioLiberacaoAnterior,

                                      () => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id,
                                      () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null); 
                     

            if (clienteBloqueioLiberacaoAnterior != null)
            {
                if (clienteBloqueioLiberacaoAnterior.Bloqueado)
                {
                    lblAcao.Text = "Liberar";
                }
                else
                {
                    lblAcao.Text = "Bloquear";
                }
            }
            else
            {
                lblAcao.Text = "Liberar";
            }

        }

        /// <summary>
        /// Declares the grid's filter fields: name, trade name, client, and an "Encerrado" filter.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new ClienteBloqueioLiberacaoVO();
            consulta.GridPanel.InitFilters(entityInstance);
            consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa.NomeRazao, "Nome/Razão");
            consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa.ApelidoFantasia, "Apelido/Fantasia");
            consulta.GridPanel.AddFilter(() => entityInstance.Cliente, "Cliente");
            // Uses an IsNull filter on DataEncerramento, since a record stays open exactly while
            // that date is empty.
            consulta.GridPanel.AddFilter(() => entityInstance.DataEncerramento, "Encerrado", false, ObjectArray.New(false), null, 
                                         false, new FilterConfig() {FilterType = FilterTypeEnum.IsNull}, false);

        }

        /// <summary>
        /// Configures the grid: reads the tab and grid ids from the query string, sets the entity
        /// type, and takes the title for the window, grid and master page from the menu entry found
        /// by args.MenuId. It then adds the columns. A missing menu entry or page surfaces through
        /// the catch as an application error.
        /// </summary>
        private void GridLoad(ConsultaEventArgs args)
        {
            try
            {
                
                if (Page.Request.QueryString.Count > 0)
                {
                    var queryString = Page.Request.QueryString;

                    tabPanelId = queryString["TabId"];
                    gridPanelId = queryString["GridId"];
                }
                
                var entityInstance = new ClienteBloqueioLiberacaoVO();

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                
                var menu = new MenuVO();
                menu = EntityUtils.GetEntityByCriteria<MenuVO>(menu, () => menu.Id == args.MenuId);

                window.Title = menu.Page.TituloPage;
                args.GridPanel.SearchConfig.Title = menu.Page.TituloPage;
                
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                // Icon-only column: the camera image is drawn when the record has a first
                // attachment, nothing otherwise.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new PelnoDex.Web.UI.Rendering.ConditionalRenderer(new PelnoDex.Web.UI.Rendering.ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null)),
                });

                // Icon-only status column. As in the attachment column, the first renderer applies
                // when the predicate holds, so closed records show nothing and open ones show the
                // icon.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEncerramento, new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,                    
                    Renderer = new PelnoDex.Web.UI.Rendering.ConditionalRenderer(new EmptyRenderer(), new ImageRenderer() { ImageClass = "css-class-iconPagas", Renderer = new EmptyRenderer() }, x => ClienteOperacaoBusiness.IsEncerrado(x)),
                });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Id,
                    new ColumnMetaData()
                    {
                        Header = "Cliente",
                        Width = 13,
                        Renderer = new IntegerRenderer(),
                        Alignment = Alignment.Center
                    });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Pessoa.NomeRazao,
                    new ColumnMetaData()
                    {
                        Header = "Cliente - Nome",
                        Width = 13,
                        Renderer = new PelnoDex.Web.UI.Rendering.Renderer(),
                        Alignment = Alignment.Center
                    });


                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Bloqueado,
                    new ColumnMetaData()
                    {
                        Header = "Bloqueado",
                        Width = 6,
                        Renderer = new CheckRenderer(),
                        Alignment = Alignment.Center
                    });


                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Data,
                   new ColumnMetaData()
                   {
                       Header = "Data",
                       Width = 10,
                       Renderer = new DateRenderer(),
                       Alignment = Alignment.Center
                   });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEncerramento,
                   new ColumnMetaData()
                   {
                       Header = "Encerramento",
                       Width = 10,
                       Renderer = new DateRenderer(),
                       Alignment = Alignment.Center
                   });

             // Copies the title taken from the menu entry to the master page once the columns are
             // set up.
             Master.Title = args.GridPanel.SearchConfig.Title;
                
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }



        /// <summary>
        /// Saves a new block/release for the chosen client. It keeps at most one open record per
        /// client by closing the current open one before inserting its successor. Each save flips
        /// the state. For example, if client 7 has an open record with Bloqueado true, that record
        /// gets DataEncerramento = now, an operation "Liberação de Cliente" is created, and a new
        /// record with Bloqueado false is linked to it.
        /// </summary>
        private void SaveBloqueioLiberacaoCliente()
        {


            var cliente = txtCliente.GetEntity<ClienteVW>();

            // Validation happens before any transaction is opened, so an empty client field costs
            // no database work.
            if (cliente == null)
            {
                ControlUtils.ShowApplicationError("É necessário selecionar o cliente!");
                return;
            }

            using (var entityManeger = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {

                    // Every save below runs inside this transaction; on any exception it is rolled
                    // back and the exception rethrown to the caller.
                    entityManeger.BeginTransaction();

                    var clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();             

                    clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria(clienteBloqueioLiberacaoAnterior,
                                      () => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id,
                                      () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null); 
                     

                    if (clienteBloqueioLiberacaoAnterior != null)
                    {
                        // Closing the previous record uses the current server time as its end
                        // date.
                        clienteBloqueioLiberacaoAnterior.DataEncerramento = DateTime.Now;
                        entityManeger.Save(clienteBloqueioLiberacaoAnterior);
                    }

                    // The operation is generated for the logged-in company and user taken from the
                    // page.
                    var operacao = OperacaoBusiness.GerarOperacao(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page), true);
                    var entity = new ClienteBloqueioLiberacaoVO();
                    entity.Cliente = cliente;
                    entity.Historico = txtHistorico.Text;

                    // With no history the client counts as blocked, so the first record for a
                    // client is always a release; the placeholder is never saved.
                    if (clienteBloqueioLiberacaoAnterior == null)
                    {
                        clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();
                        clienteBloqueioLiberacaoAnterior.Bloqueado = true;
                    }

                    string mensagem;

                    if (clienteBloqueioLiberacaoAnterior.Bloqueado)
                    {
                        operacao.Descricao = "Liberação de Cliente";
                        entity.Bloqueado = false;
                        mensagem = "Cliente liberado com sucesso!";
                    }
                    else
                    {
                        operacao.Descricao = "Bloqueio de Cliente";
                        entity.Bloqueado = true;
                        mensagem = "Cliente bloqueado com sucesso!";
                    }

                    

                    // The operation is saved before the record so the record can reference it
                    // through Operacao.
                    entityManeger.Save(operacao);

                    entity.Operacao = operacao;

                    
                    entityManeger.Save(entity);

                    // Message, grid reload and window hide happen before the commit; if the commit
                    // throws, the catch still rolls back.
                    ControlUtils.ShowMessageBox(mensagem);
                    consulta.ReloadGrid();

                    window.Hide();
                    ControlUtils.LimpaTodosOsCamposNoContainer(window);

                    entityManeger.CommitTransaction();
                }
                catch
                {
                    entityManeger.RollbackTransaction();
                    throw;
                }
                
            }

        }

        #endregion

        #region BUTTON AND CHECK HANDLERS

        /// <summary>
        /// Only hides the window; clearing is done by the hide handler wired in Page_Load.
        /// </summary>
        protected void btnCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            window.Hide();
        }

        /// <summary>
        /// Exceptions from the save are rethrown after rollback and not caught here.
        /// </summary>
        protected void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            SaveBloqueioLiberacaoCliente();
        }



        #endregion

        #region Rotinas

        /// <summary>
        /// Limits the history box to the maximum string size declared on the Historico column
        /// attribute, so input fits the stored field.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var clienteLiberacao = new ClienteBloqueioLiberacaoVO();

            txtHistorico.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => clienteLiberacao.Historico).StringMaxSize;
        }

        #endregion

        /// <summary>
        /// Hides the base Master with a typed cast, so Master.Title and Master.Master work without
        /// casting at each use.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
