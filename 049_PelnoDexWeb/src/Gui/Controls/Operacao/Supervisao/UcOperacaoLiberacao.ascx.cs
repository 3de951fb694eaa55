/*
 * Shows a modal window where a supervisor types a password to approve a pending operation, and
 * reports the outcome through the host's callbacks. The host adds items with AddLiberacao or the
 * VerificarLiberacoes callback, then calls OnVerificarLiberacoes. With no items the operation is
 * accepted at once. Otherwise a liberation record is created, the items are linked to it, and the
 * window lists them. The record's key travels between requests encrypted in HiddenLiberacaoKey,
 * and OperacaoLiberacao reloads the record from that key on demand. Close marks an unapproved
 * record as answered and clears all state.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Controls.Generic;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Gui.Controls.Operacao.Supervisao {
   [ToolboxData("<{0}:UcOperacaoLiberacao runat=\"server\" />")]
   public class UcOperacaoLiberacao : CustomUserControl {

      /// <summary>
      /// Per-request cache behind OperacaoLiberacao; on a postback it starts null and is refilled
      /// from the hidden key.
      /// </summary>
      protected SupervisorOperacaoLiberacaoVO operacaoLiberacao;
      /// <summary>
      /// Pending items for the next liberation; OnVerificarLiberacoes only creates a record when
      /// this list is non-empty.
      /// </summary>
      public List<SupervisorOperacaoLiberacaoItemVO> LiberacaoItems { get; set; }
      /// <summary>
      /// Assigned by the host, never created here; LiberacaoKey dereferences it, and
      /// OnVerificarLiberacoes throws if it is null.
      /// </summary>
      public PHidden HiddenLiberacaoKey { get; set; }
      public PWindow Window { get; set; }
      public UcGridPanel GridPanel { get; set; }
      public PEntitySearchField txtSupervisorOperacional { get; set; }
      public PTextBox txtSenhaSupervisor { get; set; }
      protected PButton btnChecarLiberacao { get; set; }
      protected PButton btnLiberar { get; set; }
      protected PButton btnVoltar { get; set; }
      /// <summary>
      /// The getter loads the entity from LiberacaoKey only when the cache is empty and a key
      /// exists. The setter keeps the key in step, so assigning null also clears the hidden field.
      /// </summary>
      public SupervisorOperacaoLiberacaoVO OperacaoLiberacao {
         get { 
            if (operacaoLiberacao == null && LiberacaoKey != null) {
               operacaoLiberacao = EntityUtils.GetEntityByKeys(operacaoLiberacao, LiberacaoKey);
               // Rewrites the hidden field from the loaded entity's own PrimaryKey.
               LiberacaoKey = operacaoLiberacao.PrimaryKey;
               return operacaoLiberacao;
            } else if (operacaoLiberacao == null && LiberacaoKey == null) {
               return null;
            }

            return operacaoLiberacao;
         }
         set {
            if (value == null) {
               operacaoLiberacao = null;
               LiberacaoKey = null;
            } else {
               operacaoLiberacao = value;
               LiberacaoKey = operacaoLiberacao.PrimaryKey;
            }
         }
      }
      /// <summary>
      /// An empty hidden value reads as null, which the OperacaoLiberacao getter treats as "no
      /// pending liberation"; the stored value is always the encrypted form.
      /// </summary>
      protected string LiberacaoKey {
         get {
            if (!string.IsNullOrEmpty(HiddenLiberacaoKey.StatelessValue.FormatString()))
               return EncryptUtils.Decrypt(HiddenLiberacaoKey.StatelessValue.FormatString());
            else
               return null;
         }
         set { HiddenLiberacaoKey.StatelessValue = EncryptUtils.Encrypt(value); }
      }

      /// <summary>
      /// Evento disparado quando popup é fecha, basta implementar este evento na página em que estiver esse controle para que a ação seja a acionada no evento ao fechar a tela.
      /// </summary>
      public event Ext.Net.ComponentDirectEvent.DirectEventHandler WindowHide {
         // Forwards to the window's server-side Hide event, so subscribers must attach after
         // OnInit has created Window.
         add { Window.DirectEvents.Hide.Event += value; }
         remove { Window.DirectEvents.Hide.Event -= value; }
      }
      public Action LiberacaoAceita;
      public Action LiberacaoRejeitada;
      /// <summary>
      /// Expected to fill LiberacaoItems, because OnVerificarLiberacoes checks the item count right
      /// after calling it.
      /// </summary>
      public Action VerificarLiberacoes;
      /// <summary>
      /// Runs inside the transaction of AssociarOperacaoLiberacaoItens, and the record is saved
      /// again after it, so the host's changes persist or roll back with the items.
      /// </summary>
      public Action<SupervisorOperacaoLiberacaoVO> PreencherDadosLiberacao;
      /// <summary>
      /// Optional extra veto after the password and access checks; when null, every valid
      /// supervisor may approve.
      /// </summary>
      public Func<SupervisorOperacionalVO, SupervisorOperacaoLiberacaoVO, bool> SupervisorPodeLiberar;

      protected override void OnInit(EventArgs e) {
         base.OnInit(e);
         // The controls are built here so they exist before load and before postback events are
         // dispatched to the buttons.
         SetLayoutControls();
      }

      protected override void OnLoad(EventArgs e) {
         base.OnLoad(e);
         // Keeps the grid empty until PrepareLiberacaoItems adds the liberation filter and fills
         // it explicitly.
         GridPanel.StorePrimary.AutoLoad = false;
         GridPanel.PrepareGrid += InitGridPanel;
      }

      private void SetLayoutControls() {
         Window = new PWindow();
         Window.ID = "Window";
         Window.Title = "Liberação";
         Window.Width = Unit.Pixel(550);
         Window.Height = Unit.Pixel(400);
         Window.Modal = true;
         Window.Hidden = true;
         Window.Maximized = false;
         Window.Layout = "FitLayout";
         // Every hide, including Voltar's client-side hide, reaches the server and clears the
         // password field.
         Window.DirectEvents.Hide.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(Windows_Hide);

         BorderLayout layout = new BorderLayout();
         layout.ID = "layout";

         PPanel panel = new PPanel();
         panel.ID = "panel";
         panel.Title = "";
         panel.AutoHeight = true;
         panel.Padding = 5;
         panel.Border = false;
         panel.Layout = "FormLayout";
         panel.LabelAlign = LabelAlign.Left;
         panel.LabelWidth = 60;

         Toolbar topBar = new Toolbar();
         topBar.ID = "topBar";
         panel.TopBar.Add(topBar);

         txtSenhaSupervisor = new PTextBox();
         txtSenhaSupervisor.ID = "txtSenhaSupervisor";
         txtSenhaSupervisor.FieldLabel = "Senha";
         txtSenhaSupervisor.Width = Unit.Pixel(150);
         txtSenhaSupervisor.InputType = InputType.Password;

         panel.ContentControls.Add(txtSenhaSupervisor);

         this.GridPanel = new UcGridPanel();
         GridPanel.ID = "gridPanelControleLiberacao";
         GridPanel.IsIgnoreGridPerfis = true;
         GridPanel.Layout = "FitLayout";
         this.GridPanel.BottomBar.ForEach(x => x.Hidden = true);
         GridPanel.EntityType = typeof(SupervisorOperacaoLiberacaoItemVO);
         // Keeps the pre-filter by liberation Id across grid refreshes, so the list never widens
         // to other liberations' items.
         GridPanel.IgnoreClearPreFiltersOnRefresh = true;

         layout.North.Items.Add(panel);
         layout.Center.Items.Add(GridPanel);

         Window.ContentControls.Add(layout);
         this.Controls.Add(Window);


         btnChecarLiberacao = new PButton();
         btnChecarLiberacao.ID = "btnChecarLiberacao";
         btnChecarLiberacao.Text = "Checar Liberação";
         btnChecarLiberacao.Flat = true;
         btnChecarLiberacao.IconCls = "css-class-icon-Atualizar";

         btnLiberar = new PButton();
         btnLiberar.ID = "btnLiberar";
         btnLiberar.Text = "Liberar";
         btnLiberar.Flat = true;
         btnLiberar.IconCls = "css-class-btnConfirmar";

         btnVoltar = new PButton();
         btnVoltar.ID = "btnVoltar";
         btnVoltar.Text = "Voltar";
         btnVoltar.IconCls = "css-class-btnVoltar";
         btnVoltar.IsBlockScreen = false;


         //Bindings
         btnChecarLiberacao.BindControl(txtSenhaSupervisor);
         // btnLiberar_Click reads txtSenhaSupervisor.Text, so the password must reach the server
         // with the click; Liberar reuses the binding set on the check button.
         btnLiberar.BindControlsFromButton(btnChecarLiberacao);

         //Eventos
         btnChecarLiberacao.DirectClick += btnChecarLiberacao_Click;
         btnLiberar.DirectClick += btnLiberar_Click;

         topBar.Items.Add(btnChecarLiberacao);
         topBar.Items.Add(btnLiberar);
         topBar.Items.Add(btnVoltar);

         if (!IsPostBack) {
            // Voltar hides the window on the client only; it does not call Close, so the pending
            // liberation and its key stay intact.
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideWindowScript(Window.ClientID);
            txtSenhaSupervisor.NextComponentFocus = btnLiberar;

            // Selects the password field 200 ms after the window opens.
            Window.Listeners.Show.Handler += ExtHelper.SetFocusSelect(txtSenhaSupervisor, 200);
         }
         
      }
      private void Windows_Hide(object sender, DirectEventArgs e) {
         ClearControls();
      }

      public void OnVerificarLiberacoes() {
         if (HiddenLiberacaoKey == null)
            throw new Exception("Impossível inicializar controle de liberações.");

         if (GridPanel.HiddenPreFilters == null)
            throw new Exception("Impossível inicializar controle de liberações.");

         // With a key already stored, the record exists and its items are linked, so the window is
         // only reshown.
         if (OperacaoLiberacao == null) {
            if (VerificarLiberacoes != null) {
               VerificarLiberacoes();
            }

            if (LiberacaoItems.Count > 0) {
               // Creates the record for the logged company and user; the setter stores its
               // encrypted key for later postbacks.
               this.OperacaoLiberacao = SupervisorOperacaoLiberacaoBusiness.OperacaoLiberacao(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page));
               AssociarOperacaoLiberacaoItens(OperacaoLiberacao);
               PrepareLiberacaoItems();
            } else {
               // With no items nothing needs approval: LiberacaoAceita fires and the window is
               // never shown.
               AceitarLiberacao();
            }
         } else {
            PrepareLiberacaoItems();
         }

      }

      private void ClearControls() {
         txtSenhaSupervisor.Clear();
      }

      /// <summary>
      /// Outcomes: unknown password, missing access rights, host veto, or approval saved and
      /// accepted.
      /// </summary>
      private void btnLiberar_Click(object sender, DirectEventArgs e) {
         var senha = EncryptUtils.Encrypt(txtSenhaSupervisor.Text);
         var supervisor = new SupervisorOperacionalVO();
         // Matches by comparing the encrypted typed password with the stored Senha, loading only
         // the user's Id and Nome.
         supervisor = EntityUtils.GetEntityByCriteria(supervisor, ExpressionList.New(() => supervisor.Usuario.Id, () => supervisor.Usuario.Nome), DetachedCriteria.New(() => supervisor.Senha == senha));
         if (supervisor == null) {
            ControlUtils.ShowNotificationError("Supervisor inválido.");
            this.txtSenhaSupervisor.Focus();
            ClearControls();
         } else if (!SupervisorOperacaoLiberacaoBusiness.HasSupervisorTodosAcessos(supervisor, OperacaoLiberacao)) {
            ControlUtils.ShowNotificationError("Supervisor '" + supervisor.DefaultText + "' não possui os privilégios necessários para esta liberação.");
            this.txtSenhaSupervisor.Focus();
            ClearControls();
         } else {
            if (this.SupervisorPodeLiberar == null || SupervisorPodeLiberar(supervisor, OperacaoLiberacao)) {
               using (IEntityManager e1 = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity))) {
                  try {
                     e1.BeginTransaction();
                     SupervisorOperacaoLiberacaoVO operacaoLiberacao = OperacaoLiberacao;
                     operacaoLiberacao.Respondida = true;
                     operacaoLiberacao.Liberada = true;
                     operacaoLiberacao.DataResposta = new DateTime?(DateTime.Now);
                     operacaoLiberacao.SupervisorResposta = supervisor;
                     operacaoLiberacao.UsuarioResposta = supervisor.Usuario;
                     // Only the listed response fields are written; other columns of the record
                     // are left untouched.
                     e1.Save(operacaoLiberacao, () => operacaoLiberacao.Respondida, () => operacaoLiberacao.Liberada, () => operacaoLiberacao.SupervisorResposta, () => operacaoLiberacao.UsuarioResposta, () => operacaoLiberacao.DataResposta);
                     e1.CommitTransaction();
                  } catch {
                     e1.RollbackTransaction();
                     throw;
                  }
               }
               // Reached only after a successful commit; a failed save rolls back and rethrows, so
               // LiberacaoAceita does not fire.
               AceitarLiberacao(supervisor);
            } else {
               this.txtSenhaSupervisor.Focus();
            }
            ClearControls();
         }
      }

      private void btnChecarLiberacao_Click(object sender, DirectEventArgs e) {
         // Reads the stored response, for an approval given elsewhere; this needs a pending
         // liberation, since OperacaoLiberacao is dereferenced.
         if (OperacaoLiberacao.Respondida) {
            ChecarLiberacao();
         } else {
            ControlUtils.ShowNotificationError("Liberação não respondida ainda.");
         }
      }

      private void ChecarLiberacao() {
         // Hides first; AceitarLiberacao or RejeitarLiberacao then call Close, which resets the
         // state.
         Hide();
         if (OperacaoLiberacao.Liberada) {
            AceitarLiberacao();
         } else {
            RejeitarLiberacao();
         }
      }

      /// <summary>
      /// Errors from the callback are shown in a message box and skip Close, so the liberation
      /// stays pending.
      /// </summary>
      protected void AceitarLiberacao(SupervisorOperacionalVO supervisor = null) {
         try {
            if (this.LiberacaoAceita != null) {
               this.LiberacaoAceita();
            }

            // The notice appears only when items were registered; the immediate-accept path with
            // no items stays silent.
            if (LiberacaoItems.Count > 0) {
               ControlUtils.ShowNotification("Liberação aceita.", Icon.Accept, 3500);
            }

            Close();
         } catch (Exception ex) {
            ControlUtils.ShowMessageBox(ex.Message);
         }
      }
      /// <summary>
      /// Unlike acceptance, exceptions from the LiberacaoRejeitada callback are not caught, so they
      /// reach the caller before Close runs.
      /// </summary>
      protected void RejeitarLiberacao() {
         ControlUtils.ShowNotificationError("Liberação rejeitada.");
         if (this.LiberacaoRejeitada != null) {
            this.LiberacaoRejeitada();
         }
         Close();
      }


      /// <summary>
      /// Links every item to the record and saves them in one transaction; any failure rolls back
      /// all items and the host's data.
      /// </summary>
      protected void AssociarOperacaoLiberacaoItens(SupervisorOperacaoLiberacaoVO operacaoLiberacao) {
         using (IEntityManager eManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
            try {
               eManager.BeginTransaction();
               foreach (SupervisorOperacaoLiberacaoItemVO liberacaoItem in LiberacaoItems) {
                  liberacaoItem.SupervisorOperacaoLiberacao = operacaoLiberacao;
                  eManager.Save(liberacaoItem);
               }

               if (PreencherDadosLiberacao != null) {
                  PreencherDadosLiberacao(operacaoLiberacao);
                  eManager.Save(operacaoLiberacao);
               }

               eManager.CommitTransaction();
            } catch {
               eManager.RollbackTransaction();
               throw;
            }
         }
      }

      public UcOperacaoLiberacao() {
         LiberacaoItems = new List<SupervisorOperacaoLiberacaoItemVO>();
      }

      public void ClearOperacaoLiberacao() {
         // Example: after a rejection Liberada is false, so the record is saved as Respondida
         // true, Liberada false and does not stay pending. An approved record is left as it is.
         if (OperacaoLiberacao != null && !OperacaoLiberacao.Liberada) {
            OperacaoLiberacao.Respondida = true;
            OperacaoLiberacao.Liberada = false;
            EntityUtils.SaveSingleOperation(OperacaoLiberacao);
         }
         // Clears the key, cache and items so that the next OnVerificarLiberacoes starts a new
         // liberation.
         LiberacaoKey = "";
         OperacaoLiberacao = null;
         LiberacaoItems.Clear();
      }

      private void InitGridPanel(ConsultaEventArgs args) {
         SupervisorOperacaoLiberacaoItemVO entityInstance = new SupervisorOperacaoLiberacaoItemVO();
         args.GridPanel.SearchConfig.EntityInstance = entityInstance;
         args.GridPanel.EntityType = entityInstance.GetType();
         args.GridPanel.StorePrimary.AutoLoad = false;
         // The grid shows one 520-pixel column, the item's Descricao.
         ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData() { Width = 520, Alignment = Alignment.Left, Header = "Liberações" });
      }
      public void Show() {
         Window.Show();
      }

      private void PrepareLiberacaoItems() {
         // The title shows only the digits of the decrypted key.
         this.Window.Title = String.Format("Liberação - {0}", Veltatec.Base.Utils.StringUtils.OnlyNumericChars(LiberacaoKey));
         SupervisorOperacaoLiberacaoItemVO entityInstance = new SupervisorOperacaoLiberacaoItemVO();
         // Limits the grid to items of the current liberation; it needs OperacaoLiberacao to be
         // non-null.
         GridPanel.AddPreFilter(() => entityInstance.SupervisorOperacaoLiberacao.Id, OperacaoLiberacao.Id, true);
         GridPanel.FillData(new PaginationConfig(GridPanel), true, false);
         Show();
      }

      /// <summary>
      /// Unlike Hide, this ends the liberation: it persists the unanswered state and then clears
      /// the key and items.
      /// </summary>
      public void Close() {
         ClearOperacaoLiberacao();
         Window.Hide();
      }

      /// <summary>
      /// Hides without touching state, so the pending liberation can be shown again.
      /// </summary>
      public void Hide() {
         Window.Hide();
      }

      public void AddLiberacao(SupervisorOperacaoLiberacaoItemVO supervisorOperacaoLiberacaoItem) {
         // Must be called before OnVerificarLiberacoes (or from its VerificarLiberacoes callback);
         // items added later are not linked to the record.
         LiberacaoItems.Add(supervisorOperacaoLiberacaoItem);
      }
   }
}
