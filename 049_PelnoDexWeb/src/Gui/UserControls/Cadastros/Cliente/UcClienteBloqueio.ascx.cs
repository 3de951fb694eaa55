/*
 * Blocks or releases a customer by keeping a history of block/release records; the record whose
 * DataEncerramento is null holds the customer's current state. Page_Load wires the customer search
 * field and the confirm button. Open loads a given customer into the locked search field and shows
 * the window. The search-complete handler reads the open record to label the pending action. The
 * confirm handler closes that record and writes a new one with the opposite state in one
 * transaction, then calls OnClose.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Cliente;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Cliente
{
    public class UcClienteBloqueio : System.Web.UI.UserControl
    {
        protected Ext.Net.BorderLayout LayoutPrincipal;
        protected PWindow window;
        protected PPanel PPanel1;
        protected Ext.Net.Toolbar WindowToolbar;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        public PPanel panelForm;
        protected Ext.Net.CompositeField CompositeField2;
        public PEntitySearchField txtCliente;
        public PTextBox txtClienteDescricao;
        public PTextArea txtHistorico;
        public PLabel lblAcao;

        /// <summary>
        /// Optional callback that runs after a successful confirm, once the window is hidden and
        /// cleared; if it is null, nothing is called.
        /// </summary>
        public Action OnClose { get; set; }

        /// <summary>
        /// Server-side handlers are attached on every request, postbacks included, because event
        /// subscriptions do not carry over between requests. The client-side script that hides the
        /// window on Cancel is added only on the first request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                ClienteVW cliente = new ClienteVW();

                txtCliente.SetDataColumn(() => cliente);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtCliente.SearchComplete += new Action<IEntity>(txtCliente_OnSearchComplete);

                btnConfirmar.DirectEvents.Click.Event += btnConfirmar_DirectClick;

                if (!IsPostBack)
                {
                    this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetHideWindowScript(window.ClientID);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clears every field in the window and re-enables the form before loading, so values from
        /// an earlier use don't remain. The search field is then disabled to keep the customer
        /// fixed. A null customer throws instead of showing the window.
        /// </summary>
        public void Open(PelnoDex.Domain.Entities.Cadastro.Cliente.Views.ClienteVW cliente)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(this.window);
                ControlUtils.HabilitaTodosOsCamposNoContainer(this.panelForm, true);

                if (cliente != null)
                {
  
                    this.txtCliente.SearchEntity<ClienteVW>(cliente);
                    this.txtCliente.Disabled = true;
                    this.window.Show();
                }
                else
                    throw new Exception("Usuario selecionado não encontrado!");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Looks up the customer's open record (DataEncerramento null) and shows which action
        /// confirming will take. A blocked customer gets Liberar, an unblocked one gets Bloquear,
        /// and a customer with no open record also gets Liberar. This matches the confirm handler,
        /// which treats a missing record as blocked.
        /// </summary>
        private void txtCliente_OnSearchComplete(IEntity entity)
        {
            ClienteVW cliente = (ClienteVW)entity;
            var clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();
            clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria<ClienteBloqueioLiberacaoVO>(clienteBloqueioLiberacaoAnterior, ExpressionList.New(() => clienteBloqueioLiberacaoAnterior.Bloqueado),
                                                                                                                                                                       DetachedCriteria.New(() => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id,
                                                                                                                                                                                                   () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null));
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

        protected void btnConfirmar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            var cliente = this.txtCliente.GetEntity<ClienteVW>();

            // Without a selected customer, only an error is shown and nothing is saved.
            if (cliente == null)
            { 
                ControlUtils.ShowApplicationError("É necessário selecionar o cliente!");
            }
            else
            {
                var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));
                using (entityManager)
                {
                    try
                    {
                        // Closing the old record, creating the operation and saving the new record
                        // happen together; any exception rolls all of them back and is rethrown.
                        entityManager.BeginTransaction();
                        var clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();
                        // Reads the customer's current open record together with its operation id,
                        // company id and blocked state.
                        clienteBloqueioLiberacaoAnterior = EntityUtils.GetEntityByCriteria<ClienteBloqueioLiberacaoVO>(clienteBloqueioLiberacaoAnterior, ExpressionList.New(() => clienteBloqueioLiberacaoAnterior.Operacao.Id,
                            () => clienteBloqueioLiberacaoAnterior.Operacao.Empresa.Id,
                            () => clienteBloqueioLiberacaoAnterior.Bloqueado),
                            DetachedCriteria.New(() => clienteBloqueioLiberacaoAnterior.Cliente.Id == cliente.Id, () => clienteBloqueioLiberacaoAnterior.DataEncerramento == null));
                        if (clienteBloqueioLiberacaoAnterior != null)
                        {
                            // Ends the current state by stamping the end time; the save names only
                            // DataEncerramento as the column to write.
                            clienteBloqueioLiberacaoAnterior.DataEncerramento = DateTime.Now;
                            entityManager.Save(clienteBloqueioLiberacaoAnterior, () => clienteBloqueioLiberacaoAnterior.DataEncerramento);
                        }

                        // Creates an operation for the logged-in company and user; its description
                        // is set below according to the direction of the change.
                        OperacaoVO operacao = OperacaoBusiness.GerarOperacao(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page), true);
                        var clienteBloqueioLiberacao = new ClienteBloqueioLiberacaoVO();
                        clienteBloqueioLiberacao.Cliente = cliente;
                        clienteBloqueioLiberacao.Historico = this.txtHistorico.Text;
                        string mensagem;
                        // With no open record the customer is handled as blocked, so the first
                        // confirm for a customer writes a release.
                        if (clienteBloqueioLiberacaoAnterior == null)
                        {
                            clienteBloqueioLiberacaoAnterior = new ClienteBloqueioLiberacaoVO();
                            clienteBloqueioLiberacaoAnterior.Bloqueado = true;
                        }
                        // The new record always holds the opposite state. Example: an open record
                        // with Bloqueado = false is closed, the new record gets Bloqueado = true,
                        // and the operation is described as Bloqueio de Cliente.
                        if (clienteBloqueioLiberacaoAnterior.Bloqueado)
                        {

                            operacao.Descricao = "Liberação de Cliente";
                            clienteBloqueioLiberacao.Bloqueado = false;
                            mensagem = "Cliente liberado com sucesso!";
                        }
                        else
                        {
                            operacao.Descricao = "Bloqueio de Cliente";
                            clienteBloqueioLiberacao.Bloqueado = true;
                            mensagem = "Cliente bloqueado com sucesso!";
                        }
                        // The operation is saved before it is assigned, so the new record is saved
                        // pointing at a stored operation.
                        entityManager.Save(operacao);
                        clienteBloqueioLiberacao.Operacao = operacao;

                        entityManager.Save(clienteBloqueioLiberacao);

                        // Message, hide and clearing happen only after the commit succeeds.
                        entityManager.CommitTransaction();
                        ControlUtils.ShowMessageBox(mensagem);
                        this.window.Hide();
                        ControlUtils.LimpaTodosOsCamposNoContainer(this.window);

                        if (OnClose != null)
                            OnClose();

                    }
                    catch (Exception)
                    {

                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }

        }
    }
}
