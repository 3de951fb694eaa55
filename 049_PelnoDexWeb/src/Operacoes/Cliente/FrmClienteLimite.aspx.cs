/*
 * Serves a page that lists client limit records in a grid (the `consulta` control) and opens a
 * modal window either to view a selected record or to register a new limit. OnInit adds the
 * Incluir and Detalhar actions to the grid menu, and Page_Load wires the grid events, the client
 * lookup field and the buttons on every request. Choosing a client fills the current total and
 * monthly limit boxes from ClienteOperacaoBusiness. Confirming runs SaveClienteLimite, which in
 * one transaction creates an operation, closes the client's open limit and inserts the new one.
 * Hiding the window clears all of its fields.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using System;
using System.
Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Operacoes.Generic;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.Cliente
{
    /// <summary>
    /// Code-behind of the limit page; it relies on WPGenerica for the base page lifecycle, which
    /// both OnInit and Page_Load call before doing their own work.
    /// </summary>
    public class FrmClienteLimite : WPGenerica
    {
        /// <summary>
        /// Controls declared in the page markup; each field name must match a control ID there for
        /// ASP.NET to assign it.
        /// </summary>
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
        protected PPanel PPanel2;
        protected ColumnLayout ColumnLayout2;
        protected PPanel pnlTota;
        protected PTextBox txtLimiteTotalAtual;
        protected PFormButton btnCarregarLimiteTotalAtual;
        protected PTextBox txtValorLimiteTotal;
        protected PPanel pnlMe;
        protected PTextBox txtLimiteMensalAtual;
        protected PFormButton btnCarregarLimiteMensalAtual;
        protected PTextBox txtValorLimiteMensal;
        protected PTextArea txtHistorico;
        protected PPanel pnlInformacoes;
        protected PPanel Panel1;
        protected PDynamicLabel lblLimiteUsado;
        protected PDynamicLabel lblLimiteRestante;
        protected PDynamicLabel lblLimiteConcedido;

        /// <summary>
        /// Hides the inherited Master with a typed cast, so the page only works under a
        /// WMGenericDefault master; any other master throws InvalidCastException on first access.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)this.Page.Master; }
        }

        #region Eventos Page

        /// <summary>
        /// Menu items are created and their DirectEvent handlers attached on every request, so the
        /// handlers exist when an Ext.Net direct event for them is dispatched.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var menuIncluir = new MenuItem {ID = "btnIncluir", Text = "Incluir", IconCls = "css-class-btnIncluir"};
            menuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;

            var menuDetalhar = new MenuItem {ID = "btnDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar"};
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;

            consulta.AddMenuItemAcoes(menuIncluir);
            consulta.AddMenuItemAcoes(menuDetalhar);

            consulta.SetMenuUpload();
            // Renders the window inside the first tab of the grid control; First() throws if the
            // tab panel has no items.
            window.RenderTo = consulta.TabPanel.Items.First().ClientID;
        }

        /// <summary>
        /// Opens the window read-only for the selected row: fields are filled from the record, then
        /// every field in panelForm and the confirm button are disabled, so nothing can be saved
        /// from this view.
        /// </summary>
        private void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var limite = consulta.GetSelectedEntity<ClienteLimiteVO>();

                if (limite == null)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The record's client is converted to ClienteVW because the lookup field is bound
                // to ClienteVW in Page_Load.
                txtCliente.SetTextValue(limite.Cliente.FillEntity<ClienteVW>());
                txtValorLimiteTotal.SetTextValue(limite.ValorLimite);
                txtValorLimiteMensal.SetTextValue(limite.ValorLimiteMensal);
                txtHistorico.SetTextValue(limite.Historico);

                ControlUtils.HabilitaTodosOsCamposNoContainer(panelForm, false);
                btnConfirmar.Disabled = true;
                window.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the window for a new limit, with fields re-enabled in case a previous Detalhar
        /// disabled them. With a selected row, its client and that client's current total and
        /// monthly limits are prefilled; with no selection the form opens empty.
        /// </summary>
        private void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            var limite = consulta.GetSelectedEntity<ClienteLimiteVO>();
            if (limite != null)
            {
                txtCliente.SetTextValue(limite.Cliente.FillEntity<ClienteVW>());
                txtLimiteTotalAtual.Text = ClienteOperacaoBusiness.GetLimiteTotal(limite.Cliente).FormatNumber(2, 0, true);
                txtLimiteMensalAtual.Text = ClienteOperacaoBusiness.GetLimiteMensalTotal(limite.Cliente).FormatNumber(2, 0, true);
            }

            btnConfirmar.Disabled = false;
            ControlUtils.HabilitaTodosOsCamposNoContainer(panelForm, true);
            window.Show();
        }

        /// <summary>
        /// Supplied to the grid control through consulta.GetOperacaoVO and returns the operation
        /// behind the single selected row. Errors, including the two selection checks thrown here,
        /// are caught and shown as a message, and null is returned, so the grid control receives
        /// null whenever exactly one row is not selected.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var sm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (sm.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var clienteLimite = new ClienteLimiteVO();
                // Loads the record by the selected row's key; the expression list names only
                // Operacao, the one member this method reads from the result.
                clienteLimite = clienteLimite.GetEntityByCriteria<ClienteLimiteVO>(
                    ExpressionList.New(() => clienteLimite.Operacao),
                    DetachedCriteria.NewFromKeys(clienteLimite, sm.SelectedRecordID));

                return clienteLimite.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Event wiring is repeated on each request because server-side handlers are not kept
        /// between requests; any failure is shown as an application error instead of breaking the
        /// page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Runs before the rest of the setup so the input limits are in place even if later
                // wiring throws.
                SetControlsMaxLength();
                consulta.Master = this.Master.Master;
                consulta.PrepareGrid += GridLoad;
                consulta.FillDataComplete += GridFillDataComplete;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

                window.DirectEvents.Hide.Event += window_OnHide;

                var pessoaVw = new ClienteVW();
                // Binds the lookup to ClienteVW; CarregarLimiteAtual and SaveClienteLimite depend
                // on this type when they cast or read the selected entity.
                txtCliente.SetDataColumn(() => pessoaVw);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // After a lookup finishes, the current limits of the chosen client are filled at
                // once through the same method the reload button uses.
                txtCliente.SearchComplete += CarregarLimiteAtual;
                txtCliente.BtnAfterSearch = btnCarregarLimiteTotalAtual;

                btnCarregarLimiteTotalAtual.DirectClick += BtnCarregarLimiteTotalAtualClick;
                consulta.GetOperacaoVO += this.GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reloads the current limits for whatever client the lookup field holds now.
        /// </summary>
        private void BtnCarregarLimiteTotalAtualClick(object sender, DirectEventArgs e)
        {
            CarregarLimiteAtual(txtCliente.GetEntity<ClienteVW>());
        }

        /// <summary>
        /// Shared by the lookup's SearchComplete event and the reload button. The entity is cast to
        /// ClienteVW, so a lookup bound to another type would throw InvalidCastException here.
        /// </summary>
        private void CarregarLimiteAtual(IEntity obj)
        {
            txtLimiteTotalAtual.Text = ClienteOperacaoBusiness.GetLimiteTotal((ClienteVW)obj).FormatNumber(2, 0, true);
            txtLimiteMensalAtual.Text = ClienteOperacaoBusiness.GetLimiteMensalTotal((ClienteVW)obj).FormatNumber(2, 0, true);
        }

        /// <summary>
        /// Clears every field in the window when it closes, so the next Incluir or Detalhar starts
        /// from empty fields.
        /// </summary>
        private void window_OnHide(object sender, DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(window);
        }

        /// <summary>
        /// Called after the grid fills, with the same criteria the grid used, so the three totals
        /// reflect the filters currently applied.
        /// </summary>
        private void GridFillDataComplete(DetachedCriteria criteria)
        {
            lblLimiteConcedido.SetTextValue(ClienteOperacaoBusiness.GetTotalLimiteConcedido(criteria));
            lblLimiteRestante.SetTextValue(ClienteOperacaoBusiness.GetTotalLimiteRestante(criteria));
            lblLimiteUsado.SetTextValue(ClienteOperacaoBusiness.GetTotalLimiteUsado(criteria));
        }

        /// <summary>
        /// Builds the filter list for ClienteLimiteVO and adds three filters that reach through the
        /// client to its Pessoa: name, trade name and the Pessoa itself.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new ClienteLimiteVO();
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa.NomeRazao,
                                           "Nome/Razão", true,
                                           filterConfig: null);

            consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa.ApelidoFantasia,
                                            "Apelido/Fantasia", true,
                                            filterConfig: null);

            consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa,
                                            "Pessoa", true,
                                            filterConfig: null);
        }

        /// <summary>
        /// Configures the grid for ClienteLimiteVO. The title comes from the page of the MenuVO
        /// whose Id equals args.MenuId; if no menu matches, reading menu.Page fails and the error
        /// is shown instead of the grid setup.
        /// </summary>
        private void GridLoad(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new ClienteLimiteVO();
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                var menu = new MenuVO();
                menu = menu.GetEntityByCriteria<MenuVO>(() => menu.Id == args.MenuId);
                args.GridPanel.SearchConfig.Title = menu.Page.TituloPage;
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                // Shows the camera icon only when the row has a first attachment (x != null),
                // otherwise nothing.
                var renderizadorImagem = new ConditionalRenderer(
                   new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() },
                   new EmptyRenderer(),
                   x => x != null);

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = renderizadorImagem });

                // The status column uses ClienteOperacaoBusiness.IsEncerrado as the predicate,
                // with its renderers in the reverse order from the camera column, so its icon
                // appears in the opposite case of the predicate. DataEncerramento is also added
                // again below as a date column.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEncerramento, new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new EmptyRenderer(), new ImageRenderer { ImageClass = "css-class-iconPagas", Renderer = new EmptyRenderer() }, ClienteOperacaoBusiness.IsEncerrado) });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Id, new ColumnMetaData { Header = "Cliente", Width = 13, Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Center });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Cliente.Pessoa.NomeRazao, new ColumnMetaData { Header = "Cliente - Nome", Width = 13, Renderer = new PelnoDex.Web.UI.Rendering.Renderer(), Alignment = Ext.Net.Alignment.Center });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorLimite, new ColumnMetaData { Header = "Valor", Width = 13, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Right });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorLimiteMensal, new ColumnMetaData { Header = "Valor Limite Mensal", Width = 13, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Right });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Data, new ColumnMetaData { Header = "Data", Width = 10, Renderer = new DateRenderer(), Alignment = Ext.Net.Alignment.Center });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEncerramento, new ColumnMetaData { Header = "Encerramento", Width = 10, Renderer = new DateRenderer(), Alignment = Ext.Net.Alignment.Center });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Usuario.Login, new ColumnMetaData { Header = "Usuário", Width = 10, Renderer = new PelnoDex.Web.UI.Rendering.Renderer(), Alignment = Ext.Net.Alignment.Center });

                // Copies the menu-derived title to the master page so the page heading matches the
                // grid title.
                Master.Title = args.GridPanel.SearchConfig.Title;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Registers a new limit for the client in the lookup field, stopping with an error if no
        /// client is chosen. The operation, the closing of the previous limit and the new record
        /// are all saved through one manager inside one transaction, so a failure at any step
        /// leaves none of them stored.
        /// </summary>
        private void SaveClienteLimite()
        {
            var cliente = txtCliente.GetEntity<ClienteVW>();

            if (cliente == null)
            {
                ControlUtils.ShowApplicationError("É necessário selecionar o cliente!");
                return;
            }

            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    manager.BeginTransaction();

                    // Each limit change gets its own operation for the logged-in company and user;
                    // it is saved first so the new limit can reference it.
                    OperacaoVO novaOperacao = OperacaoBusiness.GerarOperacao(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), true);
                    novaOperacao.Descricao = "Limite de Cliente";
                    manager.Save(novaOperacao);

                    // Finds the client's currently open limit, meaning one with no
                    // DataEncerramento. If it exists, it is stamped with the current time and only
                    // that column is saved, so the new record becomes the only one this step
                    // leaves open for the client.
                    var clienteLimiteAnterior = new ClienteLimiteVO();
                    clienteLimiteAnterior = clienteLimiteAnterior.GetEntityByCriteria<ClienteLimiteVO>(manager, // NÃO TROCAR O TIPO DO OBJETO SEM USAR O 'GET ENTITITY BY CRITERIA'
                        ExpressionList.New(() => clienteLimiteAnterior.Operacao.Id),
                        DetachedCriteria.New(
                            () => clienteLimiteAnterior.Cliente.Id == cliente.Id,
                            () => clienteLimiteAnterior.DataEncerramento == null));

                    if (clienteLimiteAnterior != null)
                    {
                        clienteLimiteAnterior.DataEncerramento = DateTime.Now;
                        manager.Save(clienteLimiteAnterior, () => clienteLimiteAnterior.DataEncerramento);
                    }

                    // The new limit takes its values from the form and points to the operation and
                    // client above; it is inserted with no DataEncerramento, so the next save for
                    // the same client will close it.
                    var cliLimite = new ClienteLimiteVO();
                    cliLimite.ValorLimite = txtValorLimiteTotal.GetDecimalValue();
                    cliLimite.ValorLimiteMensal = txtValorLimiteMensal.GetDecimalValue();
                    cliLimite.Operacao = novaOperacao;
                    cliLimite.Cliente = cliente;
                    cliLimite.Historico = txtHistorico.Text;
                    manager.Save(cliLimite);

                    // The window is hidden and cleared before the commit; the catch below rolls
                    // back for an exception from any step, including the commit, and rethrows it
                    // to the direct event caller.
                    ControlUtils.ShowMessageBox("Limite do cliente adicionado com sucesso!");
                    consulta.ReloadGrid();
                    window.Hide();
                    ControlUtils.LimpaTodosOsCamposNoContainer(window);
                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Not attached in this class, so the markup must reference these handlers by name; hiding
        /// also triggers window_OnHide, which clears the fields.
        /// </summary>
        protected void btnCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            window.Hide();
        }

        /// <summary>
        /// The confirm button is disabled in the Detalhar view, so saving is reached only from the
        /// Incluir flow.
        /// </summary>
        protected void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            SaveClienteLimite();
        }

        /// <summary>
        /// Sets each input's MaxLength from StringMaxSize of the matching ClienteLimiteVO column
        /// attribute, so typed text cannot be longer than the mapped column allows.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var clienteLimite = new ClienteLimiteVO();
            txtHistorico.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => clienteLimite.Historico).StringMaxSize;
            txtValorLimiteTotal.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => clienteLimite.ValorLimite).StringMaxSize;
            txtValorLimiteMensal.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => clienteLimite.ValorLimiteMensal).StringMaxSize;
        }
    }
}
