/*
 * The dialog has a recipient box, a message box capped at 160 characters and two hidden fields
 * under a toolbar with send and don't-send buttons. Show copies the recipient, message and
 * function value from its arguments into those fields. Sending rejects a blank recipient or
 * message and inserts a record through RalbetoBusiness with the logged-in company and user.
 * Neither button hides the window, so the caller uses Hide, and the hide event clears the text
 * boxes.
 */
using Ext.Net;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web.UI;

using Field = Ext.Net.Field;
using Store = Ext.Net.Store;

using PelnoDex.Business.Operacoes.Ralbeto;

using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Gui.Controls.Operacao.Ralbeto
{
    /// <summary>
    /// Modal RALBETO dialog that is built in code at init and stays hidden until Show is called;
    /// RalbetoFinalizado is raised after a send or a skip.
    /// </summary>
    [ToolboxData("<{0}:UcRalbetoOperacao runat=\"server\" />")]
    public class UcRalbetoOperacao : PelnoDex.Web.Gui.Controls.Generic.CustomUserControl
    {

        #region Declaracao e Propriedades

        /// <summary>
        /// A public field rather than an event, and both button handlers invoke it without a check,
        /// so it must be assigned before either button is clicked.
        /// </summary>
        public Action RalbetoFinalizado;

        /// <summary>
        /// Holds the arguments from the last Show call and may be null.
        /// </summary>
        public RalbetoArgs ralbetoOperacaoArgs
        {
            get;
            set;
        }

        public PelnoDex.Web.UI.Entity.Controls.PHidden hiddenFuncao
        {
            get;
            set;
        }

        public PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPrimaryKey
        {
            get;
            set;
        }

        private PelnoDex.Web.UI.Entity.Controls.PWindow window;
        public PelnoDex.Web.UI.Entity.Controls.PWindow Window
        {
            get { return window; }
            set { window = value; }
        }

        public PelnoDex.Web.UI.Entity.Controls.PTextBox txtTo
        {
            get;
            set;
        }

        public PelnoDex.Web.UI.Entity.Controls.PTextArea txtMensagem
        {
            get;
            set;
        }

        protected PelnoDex.Web.UI.Entity.Controls.PButton btnEnviar
        {
            get;
            set;
        }

        protected PelnoDex.Web.UI.Entity.Controls.PButton btnNaoEnviar
        {
            get;
            set;
        }

        #endregion

        #region Layout

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Default - Layout controls
            SetLayoutControls();
        }

        private void SetLayoutControls()
        {
            window = new PelnoDex.Web.UI.Entity.Controls.PWindow();
            window.ID = "Window";
            window.Title = "Ralbeto";
            window.Width = 750;
            window.Height = 355;
            window.Modal = true;
            window.Hidden = true;
            window.Maximizable = false;
            window.Maximized = false;
            window.Layout = "FitLayout";
            window.Closable = false;
            // Clears the text boxes on the server whenever the window is hidden, whether by Hide
            // or from the client.
            window.DirectEvents.Hide.Event += Windows_Hide;

            BorderLayout layout = new BorderLayout();
            layout.ID = "layout";

            PelnoDex.Web.UI.Entity.Controls.PPanel panel = new PelnoDex.Web.UI.Entity.Controls.PPanel();
            panel.ID = "panel";
            panel.Title = "";
            panel.AutoHeight = true;
            panel.Padding = 5;
            panel.Border = false;
            panel.Layout = "FormLayout";
            panel.Defaults.Add(new Parameter("LabelStyle", "text-align: right;", ParameterMode.Value));

            Toolbar topBar = new Toolbar();
            topBar.ID = "topBar";
            panel.TopBar.Add(topBar);

            txtTo = new PelnoDex.Web.UI.Entity.Controls.PTextBox();
            txtTo.ID = "txtTo";
            txtTo.FieldLabel = "Para";
            txtTo.Width = 600;
            txtTo.InputType = InputType.Text;

            txtMensagem = new PelnoDex.Web.UI.Entity.Controls.PTextArea();
            txtMensagem.ID = "txtMensagem";
            txtMensagem.FieldLabel = "Mensagem";
            txtMensagem.Width = 600;
            txtMensagem.Height = 200;
            txtMensagem.InputType = InputType.Text;
            // Limits the message to 160 characters in the field itself; the send handler does not
            // check the length again.
            txtMensagem.MaxLength = 160;

            // Receives Funcao from Show, while hiddenPrimaryKey is not set anywhere in this
            // control.
            hiddenFuncao = new PelnoDex.Web.UI.Entity.Controls.PHidden();
            hiddenFuncao.ID = "hiddenFuncao";

            hiddenPrimaryKey = new PelnoDex.Web.UI.Entity.Controls.PHidden();
            hiddenPrimaryKey.ID = "hiddenPrimayKey";

            panel.ContentControls.Add(txtTo);
            panel.ContentControls.Add(txtMensagem);
            panel.ContentControls.Add(hiddenFuncao);
            panel.ContentControls.Add(hiddenPrimaryKey);

            layout.Center.Items.Add(panel);
            window.ContentControls.Add(layout);
            this.Controls.Add(window);

            // Toolbar - add buttons
            this.btnEnviar = new PelnoDex.Web.UI.Entity.Controls.PButton();
            this.btnEnviar.ID = "btnEnviar";
            this.btnEnviar.Text = "Enviar";
            this.btnEnviar.Flat = true;
            this.btnEnviar.IconCls = "css-class-btnEnviarEmail";

            this.btnNaoEnviar = new PelnoDex.Web.UI.Entity.Controls.PButton();
            this.btnNaoEnviar.ID = "btnNaoEnviar";
            this.btnNaoEnviar.Text = "Não Enviar";
            this.btnNaoEnviar.Flat = true;
            this.btnNaoEnviar.IconCls = "css-class-btnCancelar";

            // Toolbar - bind controls
            this.btnEnviar.BindControl(this.txtTo);
            this.btnEnviar.BindControl(this.txtMensagem);
            this.btnEnviar.BindControl(this.hiddenPrimaryKey);
            this.btnEnviar.BindControl(this.hiddenFuncao);
            this.btnNaoEnviar.BindControl(this.txtTo);
            this.btnNaoEnviar.BindControl(this.txtMensagem);
            this.btnNaoEnviar.BindControl(this.hiddenPrimaryKey);
            this.btnNaoEnviar.BindControl(this.hiddenFuncao);

            topBar.Items.Add(btnEnviar);
            topBar.Items.Add(btnNaoEnviar);

            // The click handlers are direct events, so they run on the server during a postback.
            btnEnviar.DirectClick += btnEnviar_Click;
            btnNaoEnviar.DirectClick += btnNaoEnviar_Click;
        }

        #endregion

        #region Eventos

        private void btnEnviar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Whitespace-only input counts as empty; the handler shows a message and returns
                // without queuing anything or raising RalbetoFinalizado.
                if (txtTo.Text.Trim() == "")
                {
                    ControlUtils.ShowMessageBox("Campo 'Para' vazio");
                    return;
                }

                // Like the recipient check, a message of only spaces is treated as empty.
                if (txtMensagem.Text.Trim() == "")
                {
                    ControlUtils.ShowMessageBox("Campo 'Mensagem' vazio");
                    return;
                }

                // The company and user come from the logged-in page session, not from the
                // arguments given to Show, and the texts are sent as typed, without trimming.
                RalbetoArgs args = new RalbetoArgs();
                args.Empresa = PageUtils.GetEmpresaLogada(this.Page);
                args.RalbetoTo = this.txtTo.Text;
                args.Mensagem = this.txtMensagem.Text;
                args.UsuarioEnvio = PageUtils.GetUsuarioLogado(this.Page);
                // Marks the record as automatic and uses a fixed function value instead of the one
                // held in hiddenFuncao.
                args.IsAutomatico = true;
                args.Funcao = 372;

                // Envia Ralbeto 
                RalbetoBusiness.InserirRegistroRalbetoAutomatico(args);

                // Reached only after the insert returns; an exception from the insert or from a
                // subscriber is shown in a message box instead.
                RalbetoFinalizado();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }

        }

        /// <summary>
        /// Sends nothing, and the fields keep their text until the window is hidden.
        /// </summary>
        private void btnNaoEnviar_Click(object sender, DirectEventArgs e)
        {
            // Finalizou 
            RalbetoFinalizado();
        }

        private void Windows_Hide(object sender, DirectEventArgs e)
        {
            ClearControls();
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Only the two text boxes are cleared, so the hidden fields keep their values until the
        /// next Show.
        /// </summary>
        private void ClearControls()
        {
            this.txtTo.Clear();
            this.txtMensagem.Clear();
        }

        public void Hide()
        {
            this.Window.Hide();
        }

        /// <summary>
        /// With null args no field is changed, and the window opens with whatever the fields
        /// currently hold.
        /// </summary>
        public void Show(RalbetoArgs args)
        {
            ralbetoOperacaoArgs = args;

            if (ralbetoOperacaoArgs != null)
            {
                this.txtTo.Text = ralbetoOperacaoArgs.RalbetoTo;
                this.txtMensagem.Text = ralbetoOperacaoArgs.Mensagem;
                this.hiddenFuncao.SetValueCall(ralbetoOperacaoArgs.Funcao);
            }

            this.Window.Show();
        }

        #endregion
    }
}
