/*
 * Web page that lists clients' custom interest rates in a grid and lets the user add a new rate or
 * view an existing one in a pop-up window. Page_Load wires up the grid's columns (GridLoad), its
 * filters and the client search field. OnInit adds the Incluir and Detalhar menu actions, which
 * fill the window form through PreencherCampos. Confirming the window runs SaveClienteLimite,
 * which in one transaction creates an operation, closes the client's open rate by stamping
 * DataEncerramento, and saves the new rate. Hiding the window clears its fields, so each opening
 * starts from whatever the menu action fills in.
 */
using Ext.Net;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Linq;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Operacoes.Cliente
{
    public class FrmClienteJurosPersonalizado : WPGenerica
    {
        /// <summary>
        /// Taken from the TabId and GridId query-string values in GridLoad; each keeps its previous
        /// value when the request has no query string.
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
        protected PTextBox txtJuros;
        protected PTextArea txtHistorico;
        protected PCheckBox chkBloqueado;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, so the locking grid view is set before OnInit and Page_Load build
            // and configure the consulta grid.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            // Both menu items get their DirectEvent handlers here, on every request, before being
            // added to the consulta's actions menu; without the handler the click would reach the
            // server with nothing to run.
            MenuItem menuIncluir = new MenuItem()
            {
                ID = "btnIncluir",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };
            menuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;

            MenuItem menuDetalhar = new MenuItem()
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;

            consulta.AddMenuItemAcoes(menuIncluir);
            consulta.AddMenuItemAcoes(menuDetalhar);
            consulta.SetMenuUpload();

            base.OnInit(e);
        }

        /// <summary>
        /// Copies a stored rate into the window form. A null argument returns at once and leaves
        /// the fields as they are, which is what Incluir relies on when no grid row is selected.
        /// </summary>
        private void PreencherCampos(ClienteJurosPersonalizadoVO clienteJurosPersonalizado)
        {
            if (clienteJurosPersonalizado == null) return;

            // Cliente is converted to a ClienteVW so the search field can show the client in its
            // own view type, the same type Page_Load binds it to.
            txtCliente.SetTextValue(clienteJurosPersonalizado.Cliente.FillEntity<ClienteVW>());
            txtHistorico.SetTextValue(clienteJurosPersonalizado.Historico);
            txtJuros.SetTextValue(clienteJurosPersonalizado.Percentual);

            chkBloqueado.SetValue(clienteJurosPersonalizado.Bloqueado);
        }

        /// <summary>
        /// Opens the window as a read-only view of the selected row: all form fields and the
        /// confirm button are disabled, so nothing can be saved from here.
        /// </summary>
        private void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selectedObject = this.consulta.GetSelectedEntity<ClienteJurosPersonalizadoVO>();

                // Without a selection the window is never opened, and a message asks the user to
                // pick a row.
                if (selectedObject == null)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                panelForm.HabilitaTodosOsCamposNoContainer(false);
                this.PreencherCampos(selectedObject);
                
                this.btnConfirmar.Disabled = true;
                this.window.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the window for a new rate. Fields and the confirm button are re-enabled because a
        /// previous Detalhar may have disabled them.
        /// </summary>
        private void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            this.btnConfirmar.Disabled = false;

            this.panelForm.HabilitaTodosOsCamposNoContainer(true);

            // If a row is selected its values pre-fill the form, so a new rate can start from an
            // existing one; with no selection PreencherCampos does nothing and the cleared form
            // stays empty.
            var selectedObject = this.consulta.GetSelectedEntity<ClienteJurosPersonalizadoVO>();
            this.PreencherCampos(selectedObject);

            this.txtCliente.Focus();
            this.window.Show();
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                this.SetControlsMaxLength();

                // The consulta gets the master's own master, that is, the outer master page above
                // WMGenericDefault.
                this.consulta.Master = this.Master.Master;
                // These handlers are attached on every load; PrepareGrid builds the columns and
                // PrepareGridFilters the filter fields.
                this.consulta.PrepareGrid += this.GridLoad;

                this.consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                // Clearing on hide covers the cancel button, a window close and the save path
                // alike.
                this.window.DirectEvents.Hide.Event += window_OnHide;

                // The throwaway ClienteVW tells the search field which entity type it looks up and
                // returns; the description box shows the found client's text, and the trigger
                // click or a special key opens the client consultation page.
                var entityTemp = new ClienteVW();
                txtCliente.SetDataColumn(() => entityTemp);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The consulta calls this delegate when it needs the operation behind the selected
                // row; a null return means no single row could be resolved.
                consulta.GetOperacaoVO = () => GetOperacaoVO();
            }
            catch (Exception exc)
            {
                ControlUtils.ShowApplicationError(exc.Message);
            }

        }

        /// <summary>
        /// Requires exactly one selected row. Zero or several selected rows raise an exception
        /// whose message is shown to the user, and then null is returned instead of an operation.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            OperacaoVO solicitacaoPagamento;
            try
            {
                // Only the first selection model is read, and it is expected to be row-based.
                var selectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (selectionModel.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (selectionModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var entityInstance = new ClienteJurosPersonalizadoVO();
                // Loads the rate by the selected record's keys, with Operacao included in the
                // expression list, and returns that operation.
                var clienteJurosPersonalizado = entityInstance.GetEntityByCriteria(
                    ExpressionList.New(() => entityInstance.Operacao),
                    DetachedCriteria.NewFromKeys(entityInstance, selectionModel.SelectedRecordID));

                solicitacaoPagamento = clienteJurosPersonalizado.Operacao;

            }
            catch (Exception exc)
            {
                ControlUtils.ShowMessageBox(exc.Message);
                solicitacaoPagamento = null;
            }

            return solicitacaoPagamento;
        }

        private void window_OnHide(object sender, DirectEventArgs e)
        {
            this.window.LimpaTodosOsCamposNoContainer();
        }

        /// <summary>
        /// Text filters on the client's name, trade name and client entity, plus date-compare
        /// filters on the operation date and on the closing date.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new ClienteJurosPersonalizadoVO();

            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            
            this.consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Cliente.Pessoa.ApelidoFantasia, "Apelido/Fantasia", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Cliente, "Cliente", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Data, Veltatec.Data.Framework.Enum.OperatorEnum.Compare, "Data", false, null, null, false, null, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataEncerramento, Veltatec.Data.Framework.Enum.OperatorEnum.Compare, "Encerramento", false, null, null, false, null, false);
        }

        /// <summary>
        /// Configures the grid columns for ClienteJurosPersonalizadoVO and takes the page title
        /// from the menu entry whose Id equals args.MenuId; any error is shown instead of being
        /// thrown.
        /// </summary>
        private void GridLoad(ConsultaEventArgs args)
        {

            try
            {
                if (Page.Request.QueryString.Count > 0)
                {
                    var queryString = Page.Request.QueryString;

                    this.tabPanelId = queryString["TabId"];
                    this.gridPanelId = queryString["GridId"];
                }

                var entityInstance = new ClienteJurosPersonalizadoVO();

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                MenuVO menu = new MenuVO();
                // The menu id is cast to double to compare with MenuVO.Id; if no menu matches,
                // reading menu.Page fails and the catch below shows the error.
                menu = menu.GetEntityByCriteria(() => menu.Id == (double)args.MenuId);

                args.GridPanel.SearchConfig.Title = menu.Page.TituloPage;

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                // Narrow icon column: the camera image appears only when PrimeiroAnexo is not
                // null, and otherwise the cell is empty.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo, new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer((new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-Camera",
                        Renderer = new EmptyRenderer()
                    }), new EmptyRenderer(), x => x != null)
                });

                // Shows nothing for rates that ClienteOperacaoBusiness.IsEncerrado treats as
                // closed, and the paid icon for the one still in force, as FrmClienteLimite.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataEncerramento, new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new EmptyRenderer(), (new ImageRenderer()
                    {
                        ImageClass = "css-class-iconPagas",
                        Renderer = new EmptyRenderer()
                    }), ClienteOperacaoBusiness.IsEncerrado)
                });

                // The columns after the two icons show client id, name, percentage, operation
                // date, closing date and the blocked flag as a checkbox.
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cliente.Id, new ColumnMetaData()
                {
                    Header = "Cliente",
                    Width = 100,
                    Renderer = new IntegerRenderer((string)null),
                    Alignment = Ext.Net.Alignment.Left
                    
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cliente.Pessoa.NomeRazao, new ColumnMetaData()
                {
                    Header = "Nome",
                    Width = 300,
                    Renderer = new Renderer((string)null),
                    Alignment = Ext.Net.Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Percentual, new ColumnMetaData()
                {
                    Header = "Juros",
                    Width = 80,
                    Renderer = new DecimalFlexRenderer((string)null, null),
                    Alignment = Ext.Net.Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Operacao.Data, new ColumnMetaData()
                {
                    Header = "Data",
                    Width = 100,
                    Renderer = new DateRenderer((string)null),
                    Alignment = Ext.Net.Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataEncerramento, new ColumnMetaData()
                {
                    Header = "Encerramento",
                    Width = 100,
                    Renderer = new DateRenderer((string)null),
                    Alignment = Ext.Net.Alignment.Left
                });

                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Bloqueado, new ColumnMetaData()
                {
                    Header = "Bloqueado?",
                    Width = 100,
                    Renderer = new CheckRenderer(),
                    Alignment = Ext.Net.Alignment.Left
                });

                // The master page title follows the grid title read from the menu.
                this.Master.Title = args.GridPanel.SearchConfig.Title;
            }
            catch (Exception exc)
            {
                ControlUtils.ShowApplicationError(exc.Message);
            }
        }

        /// <summary>
        /// Saves a new rate for the chosen client. With no client selected only an error is shown
        /// and nothing is written.
        /// </summary>
        private void SaveClienteLimite()
        {
            var cliente = txtCliente.GetEntity<ClienteVW>();
            if (cliente == null)
            {
                ControlUtils.ShowApplicationError("É necessário selecionar o cliente!");
            }
            else
            {
                using (var transaction = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // Every save below runs in this transaction, so the operation, the closing
                        // of the previous rate and the new rate are committed together or rolled
                        // back together.
                        transaction.BeginTransaction();

                        var operacao = OperacaoBusiness.GerarOperacao(this.GetEmpresaLogada(), this.GetUsuarioLogado());
                        operacao.Descricao = "Juros Personalizado de Cliente";
                        transaction.Save(operacao);

                        var clienteJurosPersonalizadoAnterior = new ClienteJurosPersonalizadoVO();
                        // Looks for the client's rate that is still open, meaning its
                        // DataEncerramento is null. Example: client 42 has an open 2.5% rate and
                        // 3% is saved; the 2.5% row gets DataEncerramento set to now, and the new
                        // 3% row is left with no closing date, so it becomes the open one.
                        clienteJurosPersonalizadoAnterior = clienteJurosPersonalizadoAnterior.GetEntityByCriteria(() => clienteJurosPersonalizadoAnterior.Cliente.Id == cliente.Id,
                                                                                                                  () => clienteJurosPersonalizadoAnterior.DataEncerramento == null);

                        if (clienteJurosPersonalizadoAnterior != null)
                        {
                            clienteJurosPersonalizadoAnterior.DataEncerramento = DateTime.Now;
                            transaction.Save(clienteJurosPersonalizadoAnterior);
                        }

                        var clienteJurosPersonalizado = new ClienteJurosPersonalizadoVO();
                        // The new rate's Percentual comes from the form as a decimal, and it is
                        // linked to the operation created above so the consulta can reach it
                        // through GetOperacaoVO.
                        clienteJurosPersonalizado.Percentual = txtJuros.GetDecimalValue();
                        clienteJurosPersonalizado.Operacao = operacao;
                        clienteJurosPersonalizado.Cliente = cliente;
                        clienteJurosPersonalizado.Historico = txtHistorico.Text;
                        clienteJurosPersonalizado.Bloqueado =  chkBloqueado.Checked;
                        transaction.Save(clienteJurosPersonalizado);

                        ControlUtils.ShowMessageBox("Juros personalizado do cliente adicionado com sucesso!");

                        // The grid reload and the window hide, which clears the form, happen
                        // before the commit.
                        this.consulta.ReloadGrid();
                        this.window.Hide();
                        this.window.LimpaTodosOsCamposNoContainer();

                        transaction.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure undoes the transaction and is rethrown, so the caller sees
                        // the original exception.
                        transaction.RollbackTransaction();
                        throw;
                    }
                }
            }
        }

        protected void btnCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            this.window.Hide();
        }

        protected void btnConfirmar_DirectClick(object sender, DirectEventArgs e)
        {
            SaveClienteLimite();
        }

        /// <summary>
        /// Limits the history and rate text boxes to the StringMaxSize declared on the mapped
        /// columns, so typed text cannot exceed what the column accepts.
        /// </summary>
        public void SetControlsMaxLength()
        {
            var clienteJuros = new ClienteJurosPersonalizadoVO();

            txtHistorico.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => clienteJuros.Historico).StringMaxSize;
            
            txtJuros.MaxLength = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(() => clienteJuros.Percentual).StringMaxSize;
        }

        /// <summary>
        /// Casts the page's master to WMGenericDefault; Page_Load reads its Master and GridLoad
        /// sets its Title.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)this.Page.Master; }
        }
    }
}
