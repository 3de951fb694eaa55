/*
 * Code-behind for the page that creates a development task. On every request, Page_Load binds four
 * entity search fields to TarefaVO columns and gives each its lookup page and the shared trigger
 * and key handlers. On the first request only, it prefills the user's default project.
 * btnConfirmar_Click checks the deadline and project and reads the optional developer and tester.
 * It then saves an operation, the task that references it and the notification entries through one
 * entity manager transaction, committing only when every step succeeds. Any failure rolls the
 * transaction back and surfaces as a message box.
 */
using System;
using Ext.Net;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.Notificacao;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Dev;

namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmTarefaIncluir : Gui.Web.Pages.WPGenerica
    {
        public string PrimaryKey { get; set; }

        public string ParentButton { get; set; }

        #region [ Inicio ]

        /// <summary>
        /// Inicia a página.
        /// </summary>
        /// <param name="sender">Objeto que invocou o método.</param>
        /// <param name="e">Argumentos do evento.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // This instance is used only inside the lambdas, so SetDataColumn can name each
                // bound TarefaVO property by expression.
                TarefaVO tarefa = new TarefaVO();
                this.txtProjeto.SetDataColumn(() => tarefa.Projeto);
                this.txtProjeto.DefaultTextControl = this.txtProjetoDescricao;
                this.txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";

                // The page object is rebuilt on every request, so these handlers are attached
                // outside the IsPostBack check; otherwise direct events on postbacks would find no
                // handler.
                this.txtProjeto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtProjeto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtSolicitacao.SetDataColumn(() => tarefa.SolicitacaoMudanca);
                this.txtSolicitacao.DefaultTextControl = this.txtSolicitacaoDescricao;
                this.txtSolicitacao.ConsultaUrl = "~/Consultas/Dev/FrmConsulta_SolicitacaoMudanca.aspx";

                this.txtSolicitacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtSolicitacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtDesenvolvedor.SetDataColumn(() => tarefa.Desenvolvedor);
                this.txtDesenvolvedor.DefaultTextControl = this.txtDesenvolvedorDescricao;
                this.txtDesenvolvedor.ConsultaUrl = "~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx";

                this.txtDesenvolvedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtDesenvolvedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtDesenvolvedorTeste.SetDataColumn(() => tarefa.DesenvolvedorTeste);
                this.txtDesenvolvedorTeste.DefaultTextControl = this.txtDesenvolvedorTesteDescricao;
                this.txtDesenvolvedorTeste.ConsultaUrl = "~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx";

                this.txtDesenvolvedorTeste.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtDesenvolvedorTeste.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The back button gets the same client script that the confirm path runs after a
                // successful save, so both leave the page the same way.
                btnVoltar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl("");

                // Prefilling only on the first request keeps a postback from overwriting a project
                // the user has since changed.
                if (!this.IsPostBack)
                {
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                    // Busca o preferência do usuário
                    ProjetoVO projetoPadrao = PelnoDex.Business.Preferencias.Usuario.Dev.PreferenciaUsuarioDeveloperBusiness.GetProjetoPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                    // With no default project the field stays empty, and the user must pick one
                    // before confirm passes the project check.
                    if (projetoPadrao != null)
                        this.txtProjeto.SearchEntity(projetoPadrao);

                    // Foca na solicitação
                    this.txtSolicitacao.Focus();
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown as an application error instead of propagating out of the
                // page.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region [ Eventos ]

        #region [ btnConfirmar ]

        /// <summary>
        /// Evento Click do btnConfirmar
        /// </summary>
        /// <param name="sender">Objeto que invocou o evento</param>
        /// <param name="e">Argumentos do evento</param>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // emp is cast to EmpresaVO when the operation is generated; a value of another
                // type throws there and is reported by the outer catch.
                var emp = PageUtils.GetEmpresaVWLogada(this.Page);

                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                // The solicitation is not validated, so whatever the field returns goes straight
                // onto the task.
                var solicitacao = this.txtSolicitacao.GetEntity<SolicitacaoMudancaVO>();

                // Both validations focus the offending field before throwing. The outer catch
                // turns the exception text into the message shown, and nothing has been written
                // yet because the transaction opens later.
                DateTime? prazo = UserControlsExtension.GetDateTime(this.txtDataPrazo);
                if (prazo == null)
                {
                    this.txtDataPrazo.Focus();
                    throw new Exception("O prazo não pode ser vazio.");
                }

                // Criando um novo objeto devido a Exception que ocorre se o projeto estiver como Vínculo
                ProjetoVO projeto = new ProjetoVO();
                // Only Id and Nome are read; Nome is needed later for the notification texts.
                projeto = this.txtProjeto.GetEntity<ProjetoVO>(ExpressionList.New(() => projeto.Id, () => projeto.Nome));
                if (projeto == null)
                {
                    this.txtProjeto.Focus();
                    throw new Exception("É necessário escolher um projeto.");
                }

                // The time is not checked here. An empty selection makes .Value throw inside the
                // transaction, after the operation is saved, so the rollback removes it and the
                // exception is shown.
                TimeSpan? horaPrazo = this.txtHoraPrazo.SelectedTime;

                DesenvolvedorVO desenvolvedor = new DesenvolvedorVO();
                // The developer is optional. Usuario.Id and Usuario.Nome are loaded because the
                // notification uses the developer's user as recipient and prints its name.
                desenvolvedor = this.txtDesenvolvedor.GetEntity<DesenvolvedorVO>(ExpressionList.New(() => desenvolvedor.Id, () => desenvolvedor.Usuario.Id, () => desenvolvedor.Usuario.Nome));

                DesenvolvedorVO desenvolvedorTeste = new DesenvolvedorVO();
                // The tester is optional and is only stored on the task; it takes no part in
                // notifications.
                desenvolvedorTeste = this.txtDesenvolvedorTeste.GetEntity<DesenvolvedorVO>(ExpressionList.New(() => desenvolvedorTeste.Id, () => desenvolvedorTeste.Usuario.Id, () => desenvolvedorTeste.Usuario.Nome));

                // Inicia a transação
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        // The operation, the task and the notification log entries all go through
                        // this same em, so they commit or roll back together.
                        em.BeginTransaction();

                        OperacaoVO operacao = new OperacaoVO();

                        operacao = OperacaoBusiness.GerarOperacao((EmpresaVO)emp, usuario, true);
                        // Informa a descrição da operação
                        operacao.Descricao = "Tarefa";

                        // The operation is saved before the task, which references it.
                        em.Save(operacao);

                        TarefaVO tarefa = new TarefaVO();
                        tarefa.Operacao = operacao;
                        tarefa.HorasDuracao = txtDuracao.GetIntegerValue();
                        tarefa.Projeto = projeto;
                        tarefa.SolicitacaoMudanca = solicitacao;
                        // Every task starts as NaoAtribuida and is switched to Atribuida below
                        // only when a developer was chosen.
                        tarefa.Estado = TarefaEstadoEnum.NaoAtribuida;
                        tarefa.UsuarioDelegador = usuario;
                        tarefa.DataPrazo = prazo.ToDateTime();
                        tarefa.HoraPrazo = horaPrazo.Value;
                        // DataHoraPrazo is built from the two values just assigned, so the date,
                        // time and combined deadline fields come from the same inputs.
                        tarefa.DataHoraPrazo = DateTimeUtils.CreateDateTime(tarefa.DataPrazo, tarefa.HoraPrazo).ToDateTime();

                        if (desenvolvedor != null)
                        {
                            tarefa.Desenvolvedor = desenvolvedor;
                            tarefa.Estado = TarefaEstadoEnum.Atribuida;
                        }

                        if (desenvolvedorTeste != null)
                            tarefa.DesenvolvedorTeste = desenvolvedorTeste;

                        // DateTime.Now is read twice, so DataHora and DataHoraUltimo may differ by
                        // a few ticks.
                        tarefa.DataHora = DateTime.Now;
                        tarefa.UsuarioUltimo = usuario;
                        tarefa.DataHoraUltimo = DateTime.Now;
                        tarefa.Observacao = txtObservacao.Text;

                        // The task is saved before the notifications, whose messages include
                        // tarefa.Id.
                        em.Save(tarefa);

                        #region [ Notificação ]

                        // Notifica o desenvolvedor que foi atribuído a tarefa
                        if (desenvolvedor != null && desenvolvedor.Usuario != null)
                        {
                            // Reassigning usuario does not change tarefa.UsuarioDelegador, which
                            // still holds the earlier reference; the new object carries only Nome
                            // for the message and sender.
                            usuario = new UsuarioVO();
                            usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(() => usuario.Nome));

                            // Two identical entries are logged, one addressed to the developer's
                            // user and one to the logged user. {0:0} prints the id with no
                            // decimals. For task 15 in project Alpha the text starts "Projeto
                            // [Alpha]: Tarefa [15] para [...]".
                            NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(em, usuario, desenvolvedor.Usuario, string.Format(
                                "Projeto [{4}]: Tarefa [{0:0}] para [{3}] incluida pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.",
                                tarefa.Id, usuario.Nome, DateTime.Now, desenvolvedor.Usuario.Nome, projeto.Nome), (int)OcorrenciaTarefaEnum.IncluirTarefa);

                            NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(em, usuario, usuario, string.Format(
                                "Projeto [{4}]: Tarefa [{0:0}] para [{3}] incluida pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.",
                                tarefa.Id, usuario.Nome, DateTime.Now, desenvolvedor.Usuario.Nome, projeto.Nome), (int)OcorrenciaTarefaEnum.IncluirTarefa);
                        }
                        else
                        {
                            // This branch runs when no developer was chosen or the developer has
                            // no Usuario. The project's users are notified with a message that has
                            // no "para" part.
                            usuario = new UsuarioVO();
                            usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(() => usuario.Nome));

                            DesenvolvimentoBusiness.NotificarUsuarios(em, usuario, tarefa.Projeto, (int)OcorrenciaTarefaEnum.IncluirTarefa,
                                string.Format("Projeto [{3}]: Tarefa [{0:0}] incluida pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.",
                                tarefa.Id, usuario.Nome, DateTime.Now, projeto.Nome));
                        }

                        #endregion // Fim [ Notificação ]

                        // Finaliza a transação
                        em.CommitTransaction();

                        // The confirmation and the page close run only after the commit succeeds.
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Tarefa incluída.", null);
                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.Call(PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.GetDestroyParentControl(""));
                    }
                    catch
                    {
                        // Rolling back before rethrowing undoes the operation and task rows. The
                        // outer catch then shows the error, and the using block disposes em.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Validation messages and persistence errors alike end up in this message box.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex);
            }
        }

        #endregion

        #endregion

        #region [ Propriedades ]

        #region [ Master ]

        /// <summary>
        /// Retorna a página Master
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            // The cast throws InvalidCastException if the page's master is not a WMGenericBase.
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion Master
        #endregion Propriedades
    }
}
