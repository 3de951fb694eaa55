/*
 * Lets the user pick a situation for one attendance record, add an optional note and save both as
 * a new log entry from a hidden modal window. All controls are built in OnInit, and OnLoad then
 * reads the tab and menu ids from the query string. A caller opens the window with
 * ShowAtendimentoSituacao and the record's key, which a hidden field carries to the confirm click.
 * Confirming loads the record by that key and, in one transaction, writes a log entry and points
 * the record at it. It then raises FinalizarAtendimentoSituacao and hides and clears the window;
 * cancelling only hides and clears.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web.UI;

using Label = Ext.Net.Label;
using Container = Ext.Net.Container;
using Field = Ext.Net.Field;

namespace PelnoDex.Web.Gui.Controls.Operacao.CRM
{
    [ToolboxData("<{0}:UcAtendimentoSituacao runat=\"server\" />")]
    public class UcAtendimentoSituacao : PelnoDex.Web.Gui.Controls.Generic.CustomUserControl
    {
        #region Propriedades

        /// <summary>
        /// Filled by LoadAtendimento with only the id, company id, seller id and cancellation
        /// justification columns; SaveSituacao then links it to the new log entry and saves that
        /// one property.
        /// </summary>
        public PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO Atendimento
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the query string on every load, so it is null when the parameter is absent.
        /// </summary>
        public string TabId;
        public string MenuId;

        private PelnoDex.Web.UI.Entity.Controls.PWindow windowAtendimentoSituacao;

        public PelnoDex.Web.UI.Entity.Controls.PWindow WindowAtendimentoSituacao
        {
            get { return windowAtendimentoSituacao; }
            set { windowAtendimentoSituacao = value; }
        }

        private PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAtendimentoSituacao;
        public PelnoDex.Web.UI.Entity.Controls.PButton BtnConfirmarAtendimentoSituacao
        {
            get { return btnConfirmarAtendimentoSituacao; }
            set { btnConfirmarAtendimentoSituacao = value; }
        }

        private PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAtendimentoSituacao;
        public PelnoDex.Web.UI.Entity.Controls.PButton BtnCancelarAtendimentoSituacao
        {
            get { return btnCancelarAtendimentoSituacao; }
            set { btnCancelarAtendimentoSituacao = value; }
        }

        private PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtAtendimentoSituacao;
        public PelnoDex.Web.UI.Entity.Controls.PEntitySearchField TxtAtendimentoSituacao
        {
            get { return txtAtendimentoSituacao; }
            set { txtAtendimentoSituacao = value; }
        }

        private PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        public PelnoDex.Web.UI.Entity.Controls.PTextArea TxtObservacao
        {
            get { return txtObservacao; }
            set { txtObservacao = value; }
        }

        /// <summary>
        /// Holds the key string passed to ShowAtendimentoSituacao so it survives the round trip to
        /// the confirm click; FecharAtendimentoSituacao empties it.
        /// </summary>
        private PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPrimaryKeys;
        private PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPrimaryKeys
        {
            get { return hiddenPrimaryKeys; }
            set { hiddenPrimaryKeys = value; }
        }
        
        /// <summary>
        /// Raised after the transaction commits and before the window closes; an exception thrown
        /// by a subscriber lands in the confirm handler's catch, which leaves the window open.
        /// </summary>
        public event Action FinalizarAtendimentoSituacao;
        #endregion

        #region Layout

        /// <summary>
        /// The controls are created in OnInit so that they exist on every request before postback
        /// values and direct events are applied to them.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SetAtendimentoSituacao();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.TabId = Request.QueryString["TabId"];
            this.MenuId = Request.QueryString["MenuId"];

            this.TxtObservacao.SetNextFocusComponent(this.BtnConfirmarAtendimentoSituacao);

        }

        /// <summary>
        /// Does nothing when the hidden key is empty, which leaves Atendimento unchanged. Otherwise
        /// it builds criteria from the key string and replaces Atendimento with the fetched entity.
        /// The fresh instance is only the template that the column lambdas point at.
        /// </summary>
        private void LoadAtendimento()
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)))
            {
                PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO atendimento = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
                this.Atendimento = EntityUtils.GetEntityByCriteria<PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO>(atendimento,
                    ExpressionList.New(
                    () => atendimento.Id,
                    () => atendimento.Empresa.Id,
                    () => atendimento.Vendedor.Id,
                    () => atendimento.JustificativaCancelamento),
                    DetachedCriteria.NewFromKeys<PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO>(atendimento, FormaterUtils.FormatString(HiddenPrimaryKeys.StatelessValue)));
            }
        }


        #region AtendimentoSituacao

        /// <summary>
        /// Builds the window, the toolbar buttons, the form panel, the situation lookup with its
        /// description box, the note area and the hidden key field, then adds the window to this
        /// control. The fields are stored so the handlers can read them on later requests.
        /// </summary>
        private void SetAtendimentoSituacao()
        {
            #region Windows

            windowAtendimentoSituacao = new PelnoDex.Web.UI.Entity.Controls.PWindow();
            windowAtendimentoSituacao.ID = "windowsAtendimentoSituacao";
            windowAtendimentoSituacao.Padding = 0;
            windowAtendimentoSituacao.Title = "Situação";
            windowAtendimentoSituacao.Modal = true;
            windowAtendimentoSituacao.Hidden = true;
            windowAtendimentoSituacao.Maximizable = false;
            windowAtendimentoSituacao.Maximized = false;
            windowAtendimentoSituacao.Border = true;
            windowAtendimentoSituacao.Disabled = false;
            windowAtendimentoSituacao.Width = 520;
            windowAtendimentoSituacao.Height = 200;
            // Holds the confirm and cancel buttons in the window's top bar.
            Toolbar toolBarConsultaIncrementar = new Toolbar();
            toolBarConsultaIncrementar.ID = "windowsToolBarAtendimentoSituacao";

            windowAtendimentoSituacao.TopBar.Add(toolBarConsultaIncrementar);
            #region Toolbar - buttons

            this.btnConfirmarAtendimentoSituacao = new PelnoDex.Web.UI.Entity.Controls.PButton();
            this.btnConfirmarAtendimentoSituacao.ID = "btnConfirmarAtendimentoSituacao";
            this.btnConfirmarAtendimentoSituacao.Width = 70;
            this.btnConfirmarAtendimentoSituacao.Text = " Confirmar";
            this.btnConfirmarAtendimentoSituacao.IconCls = "css-class-btnConfirmar";
            this.btnConfirmarAtendimentoSituacao.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnConfirmarAtendimentoSituacao_Click);


            this.btnCancelarAtendimentoSituacao = new PelnoDex.Web.UI.Entity.Controls.PButton();
            this.btnCancelarAtendimentoSituacao.ID = "btnCancelarAtendimentoSituacao";
            this.btnCancelarAtendimentoSituacao.Width = 70;
            this.btnCancelarAtendimentoSituacao.Text = "Cancelar";
            this.btnCancelarAtendimentoSituacao.IconCls = "css-class-btnCancelar";
            this.btnCancelarAtendimentoSituacao.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnCancelarAtendimentoSituacao_Click);

            toolBarConsultaIncrementar.Items.Add(btnConfirmarAtendimentoSituacao);
            toolBarConsultaIncrementar.Items.Add(btnCancelarAtendimentoSituacao);

            #endregion

            PelnoDex.Web.UI.Entity.Controls.PPanel panelAtendimentoSituacao = new PelnoDex.Web.UI.Entity.Controls.PPanel();
            panelAtendimentoSituacao.ID = "panelAtendimentoSituacao";
            panelAtendimentoSituacao.Border = false;
            panelAtendimentoSituacao.Title = "";
            panelAtendimentoSituacao.Layout = "FormLayout";
            panelAtendimentoSituacao.Padding = 5;

            // Set as a default for the panel's items so their field labels are right-aligned.
            Parameter labelParameter = new Parameter();
            labelParameter.Name = "LabelStyle";
            labelParameter.Value = "text-align: right;";
            labelParameter.Mode = ParameterMode.Value;
            panelAtendimentoSituacao.Defaults.Add(labelParameter);

            windowAtendimentoSituacao.ContentControls.Add(panelAtendimentoSituacao);

            CompositeField cpfAtendimentoSituacao = new CompositeField();
            cpfAtendimentoSituacao.ID = "cpfAtendimentoSituacao";
            cpfAtendimentoSituacao.FieldLabel = "Situação";
            cpfAtendimentoSituacao.LabelSeparator = ":";
            cpfAtendimentoSituacao.Width = 370;

            // Shows the description of the chosen situation and is marked Nao_Editar; the lookup
            // below fills it as its DefaultTextControl.
            PelnoDex.Web.UI.Entity.Controls.PTextBox txtAtendimentoSituacaoDescricao = new PelnoDex.Web.UI.Entity.Controls.PTextBox();
            txtAtendimentoSituacaoDescricao.ID = "txtAtendimentoSituacaoDescricao";
            txtAtendimentoSituacaoDescricao.Width = 265;
            txtAtendimentoSituacaoDescricao.ControleDeDado = DataControl.Nao_Editar;

            // Integer-typed lookup bound to AtendimentoSituacaoVO. Its trigger button and special
            // keys open the page at ConsultaUrl through the shared handlers, and on confirm
            // GetEntity reads the chosen situation from it.
            this.TxtAtendimentoSituacao = new PelnoDex.Web.UI.Entity.Controls.PEntitySearchField();
            this.TxtAtendimentoSituacao.ID = "txtAtendimentoSituacao";
            this.TxtAtendimentoSituacao.Width = 100;
            this.TxtAtendimentoSituacao.TriggerIcon = TriggerIcon.Search;
            this.TxtAtendimentoSituacao.TipoDeDado = DataType.Int;
            this.TxtAtendimentoSituacao.ControleDeDado = DataControl.Nenhum;
            AtendimentoSituacaoVO atendimentoSituacao = new AtendimentoSituacaoVO();
            this.TxtAtendimentoSituacao.SetDataColumn(() => atendimentoSituacao);
            this.TxtAtendimentoSituacao.DefaultTextControl = txtAtendimentoSituacaoDescricao;
            this.TxtAtendimentoSituacao.ConsultaUrl = "~/Cadastros/CRM/FrmCad_AtendimentoSituacao.aspx";
            this.TxtAtendimentoSituacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.TxtAtendimentoSituacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cpfAtendimentoSituacao.Items.Add(txtAtendimentoSituacao);
            cpfAtendimentoSituacao.Items.Add(txtAtendimentoSituacaoDescricao);

            panelAtendimentoSituacao.ContentControls.Add(cpfAtendimentoSituacao);

            // TxtObservacao
            TxtObservacao = new PelnoDex.Web.UI.Entity.Controls.PTextArea();
            TxtObservacao.ID = "txtObservacao";
            TxtObservacao.FieldLabel = "Observação";
            TxtObservacao.Width = 370;
            TxtObservacao.Height = 60;
            TxtObservacao.ControleDeDado = DataControl.Nenhum;
            panelAtendimentoSituacao.ContentControls.Add(TxtObservacao);

            // Carries the record key; it sits inside the panel, so the clear on close also reaches
            // it.
            HiddenPrimaryKeys = new PelnoDex.Web.UI.Entity.Controls.PHidden();
            HiddenPrimaryKeys.ID = "hiddenTipoOperacao";
            panelAtendimentoSituacao.ContentControls.Add(HiddenPrimaryKeys);

            #endregion

            // Only the window is added to this control, and every other control reaches the page
            // through it.
            this.Controls.Add(WindowAtendimentoSituacao);
        }
        #endregion

        #endregion

        #region Eventos
        /// <summary>
        /// Stores the key first so that the confirm click, which arrives as a later request, can
        /// load the record; the window starts hidden and appears only here.
        /// </summary>
        public void ShowAtendimentoSituacao(string primary)
        {
            HiddenPrimaryKeys.StatelessValue = primary;
            WindowAtendimentoSituacao.Show();
        }

        private void btnConfirmarAtendimentoSituacao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Null when no situation was chosen. The empty exception then skips the save, the
                // event and the closing; the catch shows it as a notification after focus returns
                // to the lookup.
                PelnoDex.Domain.Entities.Cadastro.Atendimento.AtendimentoSituacaoVO atendimentoSituacao = this.TxtAtendimentoSituacao.GetEntity<PelnoDex.Domain.Entities.Cadastro.Atendimento.AtendimentoSituacaoVO>();

                if(atendimentoSituacao == null)
                {
                    this.TxtAtendimentoSituacao.Focus();
                    throw new Exception("");
                }

                // An empty note is still passed on, and SaveSituacao sets Observacao only when the
                // note is not empty.
                string observacao = TxtObservacao.Text;

               SaveSituacao(atendimentoSituacao, observacao);

                if (FinalizarAtendimentoSituacao != null)
                {
                    FinalizarAtendimentoSituacao();
                }

                // Closing comes last, so a failure in any step above leaves the window open with
                // the user's input intact.
                FecharAtendimentoSituacao();
            }

            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// LoadAtendimento runs first so that Atendimento holds the record named by the hidden key.
        /// The log entry is saved before the record because the record then refers to it. Both
        /// saves share one transaction that is committed only after the second save.
        /// </summary>
        private void SaveSituacao(PelnoDex.Domain.Entities.Cadastro.Atendimento.AtendimentoSituacaoVO atendimentoSituacao, string observacao)
        {
            LoadAtendimento();

            using (var transaction = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                transaction.BeginTransaction();

                //Adicionar situação
                AtendimentoSituacaoLogVO atendimentoSituacaoLog = new AtendimentoSituacaoLogVO();
                atendimentoSituacaoLog.Atendimento = this.Atendimento;
                atendimentoSituacaoLog.AtendimentoSituacao = atendimentoSituacao;
                // DateTime.Now gives the server's local time, not UTC.
                atendimentoSituacaoLog.DataHora = DateTime.Now;
                atendimentoSituacaoLog.Usuario = PageUtils.GetUsuarioLogado(this.Page);

                if (!StringUtils.IsEmpty(observacao))
                {
                    atendimentoSituacaoLog.Observacao = observacao;
                }

                // Only the listed properties are written, and with an empty note Observacao stays
                // unset on the new entry.
                transaction.Save(atendimentoSituacaoLog,
                    () => atendimentoSituacaoLog.Atendimento,
                    () => atendimentoSituacaoLog.AtendimentoSituacao,
                    () => atendimentoSituacaoLog.DataHora,
                    () => atendimentoSituacaoLog.Usuario,
                    () => atendimentoSituacaoLog.Observacao);

                // The record keeps a reference to its latest log entry, and only that property of
                // the record is saved.
                this.Atendimento.AtendimentoSituacaoLog = atendimentoSituacaoLog;

                transaction.Save(this.Atendimento,
                    () => this.Atendimento.AtendimentoSituacaoLog);

                transaction.CommitTransaction();
            }
        }

        /// <summary>
        /// Discards the input without saving anything or raising FinalizarAtendimentoSituacao.
        /// </summary>
        private void btnCancelarAtendimentoSituacao_Click(object sender, DirectEventArgs e)
        {
            FecharAtendimentoSituacao();
        }

        /// <summary>
        /// Hides the window, clears every field inside it and empties the key, so the next
        /// ShowAtendimentoSituacao starts from a blank form.
        /// </summary>
        private void FecharAtendimentoSituacao()
        {
            WindowAtendimentoSituacao.Hide();

            ControlUtils.LimpaTodosOsCamposNoContainer(WindowAtendimentoSituacao);

            HiddenPrimaryKeys.StatelessValue = "";
        }
        #endregion
    }
}
