/*
 * Loads one TarefaVO, chosen by an encrypted primary key in the query string, into an edit form,
 * and lists its TarefaAtividadeVO and TarefaCommitVO rows in two grids. OnInit wires the grid
 * callbacks and context menu items. Page_Load decrypts the query parameters on every request and
 * fills the form only on the first load, locking it in Detalhar mode. btnConfirmar_Click reloads
 * the task and saves the edited columns and notifications in one transaction. The activity menu
 * hands an encrypted activity key through hiddenAtividade to the time-change window, whose confirm
 * handler records the old and new times before updating the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Notificacao;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Dev
{
  public partial class FrmTarefaOperacao : WPGenerica
  {
    public String PrimaryKey { get; set; }
    public String TabId { get; set; }
    public OperacaoTipoEnum OperacaoTipo { get; set; }

    public WMGenericBase Master
    {
      get { return (WMGenericBase)base.Master; }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
     
      // The activity grid registers its filter callback through PrepareGridFilters, while the
      // commit grid below uses PrepareGridFiltersNotPostBack. Both callbacks read PrimaryKey,
      // which Page_Load sets from the query string.
      gridTarefaAtividade.PrepareGrid += gridTarefaAtividade_PrepareGrid;
      gridTarefaAtividade.PrepareGridFilters += gridTarefaAtividade_PrepareGridFilters;
      gridTarefaAtividade.BeforeFillStore += gridTarefaAtividade_BeforeFillStore;
      gridTarefaAtividade.HiddenPreFilters = gridTarefaHistoricoHiddenPreFilters;
      gridTarefaAtividade.HasPageId = false;

      gridTarefaCommit.PrepareGrid += gridTarefaCommit_PrepareGrid;
      gridTarefaCommit.PrepareGridFiltersNotPostBack += gridTarefaCommit_PrepareGridFilters;
      gridTarefaCommit.HiddenPreFilters = gridTarefaCommitHiddenPreFilters;
      gridTarefaCommit.HasPageId = false;

      // The attachments menu item gets its text, icon and click handler only when a TabId is
      // present, because its handler opens the new tab inside "parent." plus that TabId; without
      // one the item is hidden.
      if (Request.QueryString["TabId"] != null)
      {
        menuExibirAnexos.ID = "menuExibirAnexos";
        menuExibirAnexos.Text = "Exibir Arquivos";
        menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
        menuExibirAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;
      }
      else
        menuExibirAnexos.Visible = false;

      // The time-change menu item is built in code and added to the activity grid's context menu.
      // This runs on every request, so the item and its DirectEvent handler exist again when a
      // click postback comes back.
      MenuItem menuAlterarAtividade = new MenuItem();
      menuAlterarAtividade.ID = "menuAlterarAtividade";
      menuAlterarAtividade.Text = "Alterar Horário";
      menuAlterarAtividade.IconCls = "css-class-iconEditar";
      menuAlterarAtividade.DirectEvents.Click.Event += menuAlterarAtividade_DirectClick;
      this.gridTarefaHistoricoContextMenu.Items.Add(menuAlterarAtividade);

      btnConfirmarAtividade.DirectEvents.Click.Event += ConfirmarAlterarAtividade_DirectClick;
      // Cancel hides the window with a client-side script handler, so closing it makes no server
      // round trip.
      btnCancelarAtividade.Listeners.Click.Handler += ExtHelper.Hide(windowAlterarAtividade);
    }

    /// <summary>
    /// Needs a selected activity row. Only the Id of the selected record is loaded. Its encrypted
    /// PrimaryKey is stored in hiddenAtividade, which ConfirmarAlterarAtividade_DirectClick
    /// decrypts later to find the same activity. The window's fields are cleared before it is shown
    /// so that values from an earlier edit do not reappear.
    /// </summary>
    private void menuAlterarAtividade_DirectClick(object sender, DirectEventArgs e)
    {
      try
      {
        RowSelectionModel sm = gridTarefaAtividade.RowSelecionModel;
        if (sm.SelectedIndex < 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
          return;
        }

        TarefaAtividadeVO tarefaAtividade = new TarefaAtividadeVO();
        tarefaAtividade = EntityUtils.GetEntityByCriteria(tarefaAtividade, ExpressionList.New(
          () => tarefaAtividade.Id
          ), DetachedCriteria.NewFromKeys(tarefaAtividade, sm.SelectedRecordID));

        hiddenAtividade.Value = EncryptUtils.Encrypt(tarefaAtividade.PrimaryKey);

        ControlUtils.LimpaTodosOsCamposNoContainer(windowAlterarAtividade);
        windowAlterarAtividade.Show();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }
    /// <summary>
    /// Each missing date or time focuses its field and throws. The outer catch turns the exception
    /// into an application error, so nothing is saved and the window stays open. After the checks,
    /// the activity named by hiddenAtividade is loaded with its current times, its task and the
    /// task's delegating user, because all of these are needed below.
    /// </summary>
    private void ConfirmarAlterarAtividade_DirectClick(object sender, DirectEventArgs e)
    {
      try
      {
        if (StringUtils.IsEmpty(txtDataInicio.Text))
        {
          txtDataInicio.Focus();
          throw new Exception("É necessário preencher a data de início.");
        }

        if (StringUtils.IsEmpty(txtHoraInicio.Text))
        {
          txtHoraInicio.Focus();
          throw new Exception("É necessário preencher a hora de início.");
        }

        if (StringUtils.IsEmpty(txtDataFinal.Text))
        {
          txtDataFinal.Focus();
          throw new Exception("É necessário preencher a data final.");
        }

        if(StringUtils.IsEmpty(txtHoraFinal.Text))
        {
          txtHoraFinal.Focus();
          throw new Exception("É necessário preencher a hora final.");
        }

        TarefaAtividadeVO tarefaAtividade = new TarefaAtividadeVO();
        tarefaAtividade = EntityUtils.GetEntityByCriteria(tarefaAtividade, ExpressionList.New(
          () => tarefaAtividade.Id,
          () => tarefaAtividade.DataHora,
          () => tarefaAtividade.DataHoraEncerrado,
          () => tarefaAtividade.Tarefa.Id,
          () => tarefaAtividade.Tarefa.UsuarioDelegador.Id,
          () => tarefaAtividade.Tarefa.UsuarioDelegador.Nome
          ), DetachedCriteria.NewFromKeys(tarefaAtividade, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenAtividade.Value))));

        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
        using (IEntityManager trans = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
        {
          try
          {
            trans.BeginTransaction();

            // Joins each date box with its time box into one DateTime. For example, a start date
            // with a start time of 14:30 gives that day at 14:30.
            DateTime? DataHoraInicio = DateTimeUtils.CreateDateTime(txtDataInicio.GetDateTime(), (TimeSpan)txtHoraInicio.Value);
            DateTime? DataHoraEncerrado = DateTimeUtils.CreateDateTime(txtDataFinal.GetDateTime(), (TimeSpan)txtHoraFinal.Value);

            
            // The alteration record copies the activity's previous start and end before the lines
            // below overwrite them on the same object. Moving these assignments after the updates
            // would store the new times as the "previous" ones.
            TarefaAtividadeAlteracao tarefaAtividadeAlteracao = new TarefaAtividadeAlteracao();
            tarefaAtividadeAlteracao.TarefaAtividade = tarefaAtividade;
            tarefaAtividadeAlteracao.Usuario = usuario;

            tarefaAtividadeAlteracao.DataHoraInicioAnterior = tarefaAtividade.DataHora;
            tarefaAtividadeAlteracao.DataHoraInicio = DataHoraInicio.ToDateTime();
            tarefaAtividadeAlteracao.DataHoraEncerradoAnterior = tarefaAtividade.DataHoraEncerrado.ToDateTime();
            tarefaAtividadeAlteracao.DataHoraEncerrado = DataHoraEncerrado.ToDateTime();

            trans.Save(tarefaAtividadeAlteracao);

            // Start time is kept in three columns that must agree: DataHora holds the full value,
            // Data receives the same DateTime, and Hora only its TimeOfDay. For example, a start
            // at 14:30 gives Hora = 14:30:00. The end-time columns follow the same pattern.
            tarefaAtividade.DataHora = DataHoraInicio.ToDateTime();
            tarefaAtividade.Data = DataHoraInicio.ToDateTime();
            tarefaAtividade.Hora = DataHoraInicio.ToDateTime().TimeOfDay;

            tarefaAtividade.DataHoraEncerrado = DataHoraEncerrado.ToDateTime();//data e hora do encerramento
            tarefaAtividade.DataEncerrado = DataHoraEncerrado.ToDateTime();//data de encerramento
            tarefaAtividade.HoraEncerrado = DataHoraEncerrado.ToDateTime().TimeOfDay;//hora de encerramento

            // IsAlterada drives the red-circle icon column set up in
            // gridTarefaAtividade_PrepareGrid.
            tarefaAtividade.IsAlterada = true;

            // Only the listed columns are written, so the activity's other fields in the database
            // are left untouched.
            trans.Save(tarefaAtividade, () => tarefaAtividade.DataHora
              , () => tarefaAtividade.Data
              , () => tarefaAtividade.Hora
              , () => tarefaAtividade.DataHoraEncerrado
              , () => tarefaAtividade.DataEncerrado
              , () => tarefaAtividade.HoraEncerrado
              , () => tarefaAtividade.IsAlterada
              );

            // Replaces usuario with the logged-in user, with Nome filled in for the log text. The
            // same object is the sender and the recipient of the first notification, and its Id
            // decides whether the delegator also gets one.
            usuario = new UsuarioVO();
            usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(
              () => usuario.Nome
              ));

            // The message gives the task Id, the user's name and the current time. For example, Id
            // 57 gives "Tarefa [57] teve a Atividade ...", with the time shown as dd/MM/yyyy
            // HH:mm. These calls get no trans argument, whereas btnConfirmar_Click passes trans to
            // the same method.
            NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, usuario,
              String.Format("Tarefa [{0:0}] teve a Atividade com o Horário Alterado pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}."
                , tarefaAtividade.Tarefa.Id
                , usuario.Nome
                , DateTime.Now),
                    (int)TipoNotificacaoLogEnum.AtividadeTarefa);

            // The delegating user is notified only when it is someone other than the logged-in
            // user, so the same person does not get two identical entries.
            if (usuario.Id != tarefaAtividade.Tarefa.UsuarioDelegador.Id)
              NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(usuario, tarefaAtividade.Tarefa.UsuarioDelegador,
                String.Format("Tarefa [{0:0}] teve a Atividade com o Horário Alterado pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}."
                  , tarefaAtividade.Tarefa.Id
                  , usuario.Nome
                  , DateTime.Now),
                      (int)TipoNotificacaoLogEnum.AtividadeTarefa);

            trans.CommitTransaction();
          }
          catch
          {
            // Rolls back both saves and rethrows. The outer catch shows the error, and the grid
            // reload and window hide below are skipped.
            trans.RollbackTransaction();
            throw;
          }
        }
        // Runs only after a successful commit. The reload lets the grid show the new times and the
        // red-circle marker.
        this.gridTarefaAtividade.Reload();
        windowAlterarAtividade.Hide();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }
        /// <summary>
        /// Needs a selected activity row, but the task it loads comes from this.PrimaryKey, not
        /// from the selected row. Only the operation Id and the company Id are fetched, because the
        /// upload page URL needs only the operation key.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = gridTarefaAtividade.RowSelecionModel;
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                TarefaVO tarefa = new TarefaVO();
                tarefa = EntityUtils.GetEntityByCriteria(tarefa, ExpressionList.New(
                  () => tarefa.Operacao.Id,
                  () => tarefa.Operacao.Empresa.Id
                  ), DetachedCriteria.NewFromKeys(tarefa, this.PrimaryKey));

                // Looks up the upload page's registered PageVO, whose Id is passed as PageId in
                // the URL.
                PageVO frmUploadRetorno = PelnoDex.Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                // The URL carries the encrypted operation key, the page Id and an encrypted tag.
                // The tag is the text "tarefa " followed by FormatInteger of the task Id.
                string url = String.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}", EncryptUtils.Encrypt(tarefa.Operacao.PrimaryKey),
                                                                                                                     frmUploadRetorno.Id,
                                                                                                                     EncryptUtils.Encrypt("tarefa "+FormaterUtils.FormatInteger(tarefa.Id)));

                // Opens the URL as a "Exibir Arquivos" tab, with the script target built as
                // "parent." plus TabId. This is why OnInit only enables this menu item when a
                // TabId was supplied.
                ControlUtils.ShowTabCadOperacao("parent." + this.TabId, null, "Exibir Arquivos", this.Page, url , true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    /// <summary>
    /// Runs on every request, including DirectEvent postbacks. TabId, PrimaryKey and OperacaoTipo
    /// are plain properties that are not kept between requests, so they are decrypted again here
    /// before the click handlers that read them.
    /// </summary>
    protected override void Page_Load(object sender, EventArgs e)
    {
      try
      {
        base.Page_Load(sender, e);

        this.TabId = this.Request.QueryString["TabId"];        
        this.PrimaryKey = EncryptUtils.Decrypt(this.Request.QueryString["PrimaryKey"]);
        // The OperacaoTipo parameter is decrypted, converted to an integer and then mapped to
        // OperacaoTipoEnum. Detalhar switches the form to read-only further down.
        this.OperacaoTipo = EnumUtils.GetEnumByValue<OperacaoTipoEnum>(EncryptUtils.Decrypt(this.Request.QueryString["OperacaoTipo"]).ToInteger());

        // This instance serves only as the target of the column expressions in the lookup bindings
        // below. On the first load it is replaced by the record read from the database.
        TarefaVO tarefa = new TarefaVO();

        #region [Projeto]

        // Each lookup field is bound to a TarefaVO property, shows its description in a paired
        // text box, and opens its ConsultaUrl on trigger click or special key. These bindings sit
        // outside the IsPostBack check so that lookups still work on postbacks.
        this.txtProjeto.SetDataColumn(() => tarefa.Projeto);
        this.txtProjeto.DefaultTextControl = this.txtProjetoDescricao;
        this.txtProjeto.ConsultaUrl = "~/Cadastros/Projeto/FrmCad_Projeto.aspx";
        this.txtProjeto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
        this.txtProjeto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

        #endregion

        #region [Delegador]

        this.txtUsuarioDelegador.SetDataColumn(() => tarefa.UsuarioDelegador);
        this.txtUsuarioDelegador.DefaultTextControl = this.txtUsuarioDelegadorDescricao;
        this.txtUsuarioDelegador.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
        this.txtUsuarioDelegador.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
        this.txtUsuarioDelegador.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        
        #endregion

        #region [Solicitação]

        this.txtSolicitacao.SetDataColumn(() => tarefa.SolicitacaoMudanca);
        this.txtSolicitacao.DefaultTextControl = this.txtSolicitacaoDescricao;
        this.txtSolicitacao.ConsultaUrl = "~/Consultas/Dev/FrmConsulta_SolicitacaoMudanca.aspx";
        this.txtSolicitacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
        this.txtSolicitacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

        #endregion

        #region [Desenvolvedor]

        this.txtDesenvolvedor.SetDataColumn(() => tarefa.Desenvolvedor);
        this.txtDesenvolvedor.DefaultTextControl = this.txtDesenvolvedorDescricao;
        this.txtDesenvolvedor.ConsultaUrl = "~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx";
        this.txtDesenvolvedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
        this.txtDesenvolvedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

        #endregion

        #region [Desenvolvedor]

        this.txtDesenvolvedorTeste.SetDataColumn(() => tarefa.DesenvolvedorTeste);
        this.txtDesenvolvedorTeste.DefaultTextControl = this.txtDesenvolvedorTesteDescricao;
        this.txtDesenvolvedorTeste.ConsultaUrl = "~/Cadastros/Desenvolvedor/FrmCad_Desenvolvedor.aspx";
        this.txtDesenvolvedorTeste.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
        this.txtDesenvolvedorTeste.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

        #endregion

        #region [Último Responsavel]

        this.txtUsuarioUltimo.SetDataColumn(() => tarefa.UsuarioDelegador);
        this.txtUsuarioUltimo.DefaultTextControl = this.txtUsuarioUltimoDescricao;
        this.txtUsuarioUltimo.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
        this.txtUsuarioUltimo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
        this.txtUsuarioUltimo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

        #endregion

        // Back runs the client script from GetDestroyParentControl. btnConfirmar_Click calls the
        // same script after a successful save.
        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

        // Only on the first request are the state combo filled from TarefaEstadoEnum and the task
        // and its related entities loaded into the controls. On postbacks the controls keep the
        // values the user edited.
        if (!IsPostBack)
        {
          UserControlsExtension.FillFromEnum<TarefaEstadoEnum>(this.cmbEstado);

          tarefa = EntityUtils.GetEntityByCriteria(tarefa, ExpressionList.New(
            () => tarefa,
            () => tarefa.Projeto.Id,
            () => tarefa.Projeto.Nome,
            () => tarefa.SolicitacaoMudanca,
            () => tarefa.Desenvolvedor,
            () => tarefa.DesenvolvedorTeste,
            () => tarefa.UsuarioDelegador,
            () => tarefa.UsuarioUltimo
            ), DetachedCriteria.NewFromKeys(tarefa, this.PrimaryKey));

          //Código
          this.txtCodigo.SetTextValue(tarefa.Id);

          //Projeto
          txtProjeto.SearchEntity(tarefa.Projeto);

          //Solicitação
          txtSolicitacao.SearchEntity(tarefa.SolicitacaoMudanca);

          this.txtUsuarioDelegador.SearchEntity(tarefa.UsuarioDelegador);
          this.txtDesenvolvedor.SearchEntity(tarefa.Desenvolvedor);
          this.txtDesenvolvedorTeste.SearchEntity(tarefa.DesenvolvedorTeste);

          //Estado
          this.cmbEstado.SetValueAndFireSelect((int)tarefa.Estado);

          //Duração
          this.txtDuracao.SetTextValue(tarefa.HorasDuracao);

          //Data e Hora Prazo
          this.txtDataPrazo.SetTextValue(tarefa.DataPrazo);
          // The deadline time is set directly as a TimeSpan. btnConfirmar_Click reads it back
          // through SelectedTime.
          this.txtHoraPrazo.SelectedTime = tarefa.HoraPrazo;

          //Usuario Deletador
          this.txtUsuarioDelegador.SearchEntity(tarefa.UsuarioDelegador);

          //Usuario Ultimo
          this.txtUsuarioUltimo.SearchEntity(tarefa.UsuarioUltimo);

          //Data Hora Ultimo
          this.txtDataUltimo.SetTextValue(tarefa.DataHoraUltimo);

          //Observação
          this.txtObservacao.SetTextValue(tarefa.Observacao);

          this.txtSolicitacao.Focus();

          // In Detalhar mode the confirm button is hidden and the editable fields are disabled.
          // txtUsuarioDelegador and txtUsuarioUltimo are not in this list.
          if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
          {
            this.btnConfirmar.Visible = false;

            txtProjeto.Disabled = true;
            txtSolicitacao.Disabled = true;
            txtDesenvolvedor.Disabled = true;
            txtDesenvolvedorTeste.Disabled = true;

            cmbEstado.Disabled = true;
            txtDuracao.Disabled = true;
            txtDataPrazo.Disabled = true;
            txtHoraPrazo.Disabled = true;
            cmbEstado.Disabled = true;

            txtObservacao.Disabled = true;
          }
        }
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    /// <summary>
    /// All input is read and checked before the transaction opens. An empty deadline date or a
    /// missing project throws, and the message box shows the error. Duration, state, request and
    /// both developers may be left empty.
    /// </summary>
    protected void btnConfirmar_Click(object sender, DirectEventArgs e)
    {
      try
      {
        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
        SolicitacaoMudancaVO solicitacaoMudanca = txtSolicitacao.GetEntity<SolicitacaoMudancaVO>();

        DateTime? dataPrazo = txtDataPrazo.GetDateTime();

        if (!dataPrazo.HasValue)
        {
          txtDataPrazo.Focus();
          throw new Exception("O prazo não pode ser vazio.");
        }

        ProjetoVO projeto = new ProjetoVO();
        // Only the project's Id and Nome are fetched, enough to set the task's Projeto reference.
        projeto = txtProjeto.GetEntity<ProjetoVO>(
          ExpressionList.New(
            () => projeto.Id,
            () => projeto.Nome
            ));

        if (projeto == null)
        {
          txtProjeto.Focus();
          throw new Exception("É necessário escolher um projeto.");
        }

        TimeSpan horaPrazo = txtHoraPrazo.SelectedTime;

        int duracao = txtDuracao.GetIntegerValue();

        TarefaEstadoEnum estado = cmbEstado.GetValue<TarefaEstadoEnum>();

        DesenvolvedorVO desenvolvedor = txtDesenvolvedor.GetEntity<DesenvolvedorVO>();

        DesenvolvedorVO desenvolvedorTeste = txtDesenvolvedorTeste.GetEntity<DesenvolvedorVO>();

        using (IEntityManager trans = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
        {
          try
          {
            trans.BeginTransaction();

            //Busca a Tarefa na base de dados em uma transacao
            TarefaVO tarefa = new TarefaVO();
            // The full task and its relations are read again by PrimaryKey instead of reusing what
            // the form showed. The selected columns are then overwritten on this fresh copy.
            tarefa = EntityUtils.GetEntityByCriteria(tarefa, ExpressionList.New(
            () => tarefa,
            () => tarefa.Projeto.Id,
            () => tarefa.Projeto.Nome,
            () => tarefa.SolicitacaoMudanca,
            () => tarefa.Desenvolvedor,
            () => tarefa.DesenvolvedorTeste,
            () => tarefa.UsuarioDelegador,
            () => tarefa.UsuarioUltimo
            ), DetachedCriteria.NewFromKeys(tarefa, this.PrimaryKey));

            tarefa.HorasDuracao = duracao;
            tarefa.Estado = estado;
            tarefa.Projeto = projeto;
            tarefa.SolicitacaoMudanca = solicitacaoMudanca;

            tarefa.DataPrazo = dataPrazo.ToDateTime();
            tarefa.HoraPrazo = horaPrazo;
            // DataHoraPrazo joins the deadline date and time. For example, a deadline time of
            // 18:00 gives the deadline day at 18:00.
            tarefa.DataHoraPrazo = DateTimeUtils.CreateDateTime(tarefa.DataPrazo, tarefa.HoraPrazo).ToDateTime();

            tarefa.Desenvolvedor = desenvolvedor;

            // DesenvolvedorTeste changes only when a developer is chosen. Otherwise it keeps the
            // reloaded value, which is saved back unchanged because it is in the column list
            // below.
            if(desenvolvedor != null)
              tarefa.DesenvolvedorTeste = desenvolvedorTeste;

            // Stamps the logged-in user and the current time as the last change. These fields are
            // shown in txtUsuarioUltimo and txtDataUltimo on the next load.
            tarefa.UsuarioUltimo = usuario;
            tarefa.DataHoraUltimo = DateTime.Now;

            tarefa.Observacao = txtObservacao.Text;

            // Only these columns are written. UsuarioDelegador, for example, is not updated here.
            trans.Save(tarefa, () => tarefa.Estado,
                               () => tarefa.HorasDuracao,
                               () => tarefa.Projeto,
                               () => tarefa.UsuarioUltimo,
                               () => tarefa.DataHoraUltimo,
                               () => tarefa.DataPrazo,
                               () => tarefa.HoraPrazo,
                               () => tarefa.DataHoraPrazo,
                               () => tarefa.SolicitacaoMudanca,
                               () => tarefa.Desenvolvedor,
                               () => tarefa.DesenvolvedorTeste,
                               () => tarefa.Observacao);

            // Loads the logged-in user's Nome for the notification text, which uses the same Id,
            // user and date format as the activity-change message.
            usuario = new UsuarioVO();
            usuario = EntityUtils.FillEntity(PageUtils.GetUsuarioLogado(this.Page), ExpressionList.New(
              () => usuario.Nome
              ));

            string mensagem = String.Format("Tarefa [{0:0}] modificada pelo usuário [{1}] em {2:dd/MM/yyyy HH:mm}.",
                                                tarefa.Id,
                                                usuario.Nome,
                                                DateTime.Now);

            // The developer and the tester are each notified through their Usuario, and trans is
            // passed so the log entries commit or roll back together with the task. The tester is
            // notified whenever the field has a value, even when no developer was chosen.
            if (desenvolvedor != null)
              NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(trans, usuario,
             desenvolvedor.Usuario,
             mensagem,
             (int)TipoNotificacaoLogEnum.AtividadeTarefa);

            if (desenvolvedorTeste != null)
              NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(trans, usuario,
             desenvolvedorTeste.Usuario,
             mensagem,
             (int)TipoNotificacaoLogEnum.AtividadeTarefa);

            trans.CommitTransaction();

            ControlUtils.ShowMessageBox("Tarefa alterada.", null);

            ControlUtils.Call(ControlUtils.GetDestroyParentControl());
          }
          catch
          {
            trans.RollbackTransaction();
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
    /// Adds the HorasDuracao of every activity in the list being loaded and shows the total in
    /// txtHorasPercorridas. Hours come from TotalHours, so they can exceed 24: 26h 05m 03s shows as
    /// "26:05:03". An empty list shows "00:00:00".
    /// </summary>
    private void gridTarefaAtividade_BeforeFillStore(IList<IEntity> list)
    {
      try
      {
        TimeSpan ts = new TimeSpan();
        ts = list.Cast<TarefaAtividadeVO>().Aggregate(ts, (current, tarefaAtividade) => current + tarefaAtividade.HorasDuracao);

        txtHorasPercorridas.Text = String.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Converts the decrypted PrimaryKey into a TarefaVO Id and pre-filters the activity grid to
    /// that task's rows.
    /// </summary>
    private void gridTarefaAtividade_PrepareGridFilters()
    {
      TarefaAtividadeVO tarefaAtividade = new TarefaAtividadeVO();

      TarefaVO tarefa = new TarefaVO();
      tarefa.SetPrimaryKey(PrimaryKey);
      gridTarefaAtividade.AddPreFilter(() => tarefaAtividade.Tarefa.Id, tarefa.Id, true);
    }
    /// <summary>
    /// The activity grid loads automatically, sorts by activity Id and lists the columns below.
    /// Every column is unsortable.
    /// </summary>
    private void gridTarefaAtividade_PrepareGrid(ConsultaEventArgs args)
    {
      TarefaAtividadeVO tarefaAtividade = new TarefaAtividadeVO();

      args.GridPanel.StorePrimary.AutoLoad = true;
      args.GridPanel.SearchConfig.EntityInstance = tarefaAtividade;
      args.GridPanel.EntityType = tarefaAtividade.GetType();
      args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => tarefaAtividade.Id);
      args.GridPanel.PagingToolbar.HideRefresh = false;

      // Shows a camera icon when the task's PrimeiroAnexo is not null, and an empty cell
      // otherwise.
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.Tarefa.PrimeiroAnexo,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "",
            Fixed = true,
            Width = 25,
            Renderer = new ConditionalRenderer(new ImageRenderer() {ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer()},
                                               new EmptyRenderer(),
                                               (x) => x != null)
          });

      // Shows a red circle for activities whose IsAlterada is true, which is the flag set when
      // their time is changed.
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.IsAlterada,
         new ColumnMetaData()
         {
           Sortable = false,
           Header = "",
           Fixed = true,
           Width = 25,
           Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() },
                                               new EmptyRenderer(),
                                               (x) => (bool)x)
         });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.Usuario.Nome,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Usuario",
            Width = 20
          });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.EstadoAtividade,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Estado",
            Width = 20,
            Renderer = new EnumRenderer()
          });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.DataHora,
           new ColumnMetaData()
           {
             Sortable = false,
             Header = "Início",
             Width = 20,
             Renderer = new DateTimeRenderer()
           });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.EstadoEncerrado,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Estado",
            Width = 20,
            Renderer = new EnumRenderer()
          });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.DataHoraEncerrado,
         new ColumnMetaData()
         {
           Sortable = false,
           Header = "Término",
           Width = 20,
           Renderer = new DateTimeRenderer()
         });

      // HorasDuracao is a TimeSpan, the same value that gridTarefaAtividade_BeforeFillStore adds
      // up for the total.
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.HorasDuracao,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Duração",
            Width = 15,
            Renderer = new TimeTotalHoursRenderer()
          });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaAtividade.Observacao,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Observação",
            Width = 15
          });
    }

    /// <summary>
    /// Same filter as the activity grid: the decrypted PrimaryKey becomes a TarefaVO Id, and the
    /// commit grid is limited to that task's rows.
    /// </summary>
    private void gridTarefaCommit_PrepareGridFilters()
    {
      TarefaCommitVO tarefaCommit = new TarefaCommitVO();

      TarefaVO tarefa = new TarefaVO();
      tarefa.SetPrimaryKey(PrimaryKey);
      gridTarefaCommit.AddPreFilter(() => tarefaCommit.Tarefa.Id, tarefa.Id, true);
    }
    /// <summary>
    /// The commit grid loads automatically, sorts by commit Id and shows date/time, user and note
    /// columns, all unsortable.
    /// </summary>
    private void gridTarefaCommit_PrepareGrid(ConsultaEventArgs args)
    {
      TarefaCommitVO tarefaCommit = new TarefaCommitVO();

      args.GridPanel.StorePrimary.AutoLoad = true;
      args.GridPanel.SearchConfig.EntityInstance = tarefaCommit;
      args.GridPanel.EntityType = tarefaCommit.GetType();
      args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => tarefaCommit.Id);
      args.GridPanel.PagingToolbar.HideRefresh = false;

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaCommit.DataHora,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Data/Hora",
            Width = 30,
            Renderer = new DateTimeRenderer()
          });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaCommit.Usuario.Nome,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Usuario",
            Width = 30
          });

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tarefaCommit.Observacao,
          new ColumnMetaData()
          {
            Sortable = false,
            Header = "Observação",
            Width = 40
          });
    }
  }
}
