/*
 * Provides the web form that records a new change request (SolicitacaoMudancaVO). Page_Load binds
 * three lookup fields to the request's Projeto, PreSolicitacao and Cliente members and their
 * lookup pages, and on first load fills the type, priority and module combos with defaults.
 * btnConfirmar_Click requires a project, then in one transaction saves a generated operation, the
 * request in Pendente state, a history entry and a user notification. It commits, shows a
 * confirmation and closes the parent container. Any failure rolls back and is shown as a message
 * box.
 */
using System;
using System.Web;
using System.Web.UI;
using PelnoDex.Web.Gui.Web.Pages;

using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Core;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Operacoes.Dev;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Dev;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.Operacoes.Dev
{
    public class FrmSolicitacaoMudancaIncluir : WPGenerica
    {
        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtProjeto;
        protected PTextBox txtProjetoDescricao;
        protected CompositeField CompositeField5;
        protected PEntitySearchField txtPreSolicitacao;
        protected PTextBox txtPreSolicitacaoDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected PComboBox cmbTipo;
        protected PComboBox cmbPrioridade;
        protected PComboBox cmbModulo;
        protected PTextBox txtFuncao;
        protected PTextArea txtObservacao;

        public string PrimaryKey { get; set; }
        public string ParentButton { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

        	    // This instance is never saved; it only gives the lambdas below an object, so
        	    // SetDataColumn can take the Projeto, PreSolicitacao and Cliente members from
        	    // them.
        	    var solicitacaoMudanca = new SolicitacaoMudancaVO();

                txtProjeto.SetDataColumn(() => solicitacaoMudanca.Projeto);
                txtProjeto.DefaultTextControl = txtProjetoDescricao;
                txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";
                // Trigger clicks and special keys on all three lookup fields go to the same shared
                // UserControlsExtension handlers, so each field differs only in its ConsultaUrl
                // and description box.
                txtProjeto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProjeto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                
                txtPreSolicitacao.SetDataColumn(() => solicitacaoMudanca.PreSolicitacao);
                txtPreSolicitacao.DefaultTextControl = txtPreSolicitacaoDescricao;
                txtPreSolicitacao.ConsultaUrl = "~/Consultas/Dev/FrmConsulta_PreSolicitacaoMudanca.aspx";
                txtPreSolicitacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPreSolicitacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtCliente.SetDataColumn(() => solicitacaoMudanca.Cliente);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // This wiring sits outside the IsPostBack check, so it runs on every request,
                // postbacks included, before an event handler such as btnConfirmar_Click reads the
                // fields.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // Combo contents and defaults are set only on the first load, so a postback keeps
                // what the user selected.
                if (!IsPostBack)
                {
                    cmbTipo.FillFromEnum<SolicitacaoMudancaTipoEnum>();
                    cmbTipo.SetValueAndFireSelect(SolicitacaoMudancaTipoEnum.Bug);
                    cmbPrioridade.FillFromEnum<SolicitacaoMudancaPrioridadeEnum>();
                    cmbPrioridade.SetValueAndFireSelect(SolicitacaoMudancaPrioridadeEnum.Baixa);

                    cmbModulo.Items.Add(new ListItem("Outros", "0"));
                    foreach (var modulo in PelnoDex.Core.Repository.Modulos)
                        cmbModulo.Items.Add(new ListItem(modulo.Value.Id.FormatInteger() + " - " + modulo.Value.Descricao, modulo.Value.Id.FormatInteger()));
                    cmbModulo.SetValueAndFireSelect("0");

                    txtProjeto.Focus();
                }
            }
            catch (Exception ex)
            {
                // A setup failure is reported through ShowApplicationError with only the exception
                // message, and the page does not rethrow it.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaVW = PelnoDex.Web.UI.Utils.PageUtils.GetEmpresaVWLogada(this.Page);
                var usuarioLogado = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);

                var projeto = txtProjeto.GetEntity<ProjetoVO>();

                // Project is the only required lookup; client and pre-request go through without a
                // null check.
                if (projeto == null)
                {
                    // Focus is set before the throw, so the project field is active when the outer
                    // catch shows the message.
                    txtProjeto.Focus();
                    throw new Exception("Escolha um projeto.");
                }

                var preSolicitacao = new PreSolicitacaoMudancaVO();
                // The instance from the line above only supplies the Id member for the expression
                // list passed to GetEntity.
                preSolicitacao = txtPreSolicitacao.GetEntity<PreSolicitacaoMudancaVO>(ExpressionList.New(() => preSolicitacao.Id));

                var cliente = txtCliente.GetEntity<ClienteVO>();

                // Every save uses this one manager and transaction, so the operation, request,
                // history and notification are committed together or rolled back together.
                using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();
                        
                        // The operation is saved first so that the request can refer to it through
                        // Operacao.
                        var operacaoVO = OperacaoBusiness.GerarOperacao(empresaVW, usuarioLogado, true);
                        operacaoVO.Descricao = "Solicitação de Mudança";
                        manager.Save(operacaoVO);

                        var solicitacaoMudanca = new SolicitacaoMudancaVO();
                        solicitacaoMudanca.Cliente = cliente;
                        solicitacaoMudanca.Operacao = operacaoVO;
                        solicitacaoMudanca.UsuarioSolicitacao = usuarioLogado;
                        solicitacaoMudanca.Projeto = projeto;
                        solicitacaoMudanca.PreSolicitacao = preSolicitacao;
                        
                        solicitacaoMudanca.Tipo = cmbTipo.GetValue<SolicitacaoMudancaTipoEnum>();
                        solicitacaoMudanca.Prioridade = cmbPrioridade.GetValue<SolicitacaoMudancaPrioridadeEnum>();
                        
                        // A new request starts as Pendente and active, and the same Estado is
                        // passed to SaveHistorico as the first history state.
                        solicitacaoMudanca.Estado = SolicitacaoMudancaEstadoEnum.Pendente;
                        solicitacaoMudanca.DataSolicitacao = DateTime.Now;
                        solicitacaoMudanca.HoraSolicitacao = DateTime.Now.TimeOfDay;
                        solicitacaoMudanca.DataHoraSolicitacao = DateTime.Now;
                        
                        solicitacaoMudanca.Observacao = txtObservacao.Text;
                        
                        solicitacaoMudanca.Modulo = cmbModulo.SelectedItem.Value.ToDouble();
                        solicitacaoMudanca.Funcao = txtFuncao.Text;
                        solicitacaoMudanca.IsAtiva = true;

                        manager.Save(solicitacaoMudanca);

                        SolicitacaoMudancaBusiness.SaveHistorico(manager, empresaVW, solicitacaoMudanca, usuarioLogado, solicitacaoMudanca.Estado);

                        // The text is built from Id after the request is saved. With {0:0}, an Id
                        // of 42 gives "Nova solicitação[42] de mudança incluída."
                        DesenvolvimentoBusiness.NotificarUsuarios(manager, usuarioLogado, solicitacaoMudanca.Projeto, 357, string.Format("Nova solicitação[{0:0}] de mudança incluída.", solicitacaoMudanca.Id));

                        // Commit comes before the message and the close call, so success is
                        // reported only after the data is stored.
                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Solicitação de mudança incluída.");

                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                    }
                    catch
                    {
                        // Rollback then rethrow hands the error to the outer catch for display,
                        // and the using block disposes the manager in both paths.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Hides the base Master with a cast to WMGenericBase; the cast throws InvalidCastException
        /// if the page runs under a different master type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master);
            }
        }
    }
}
