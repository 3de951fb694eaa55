/*
 * Edit form for a single accounting account inside the WMCadastroOperacao master. Page_Load
 * subscribes two handlers. Master_OnFrmLoad binds each field to a ContaContabilVO property and
 * sets up the parent-account lookup. Master_OnManualFillForm hands the two combos to the entity
 * the master supplies. The enum combos are filled only on the first request, so a postback keeps
 * both their items and the user's selection.
 */
using Veltatec.Data.Framework.Filtering;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Fiscal.Enums;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq.Expressions;

namespace PelnoDex.Web.Cadastros.EFD
{
    public class FrmCad_ContaContabilOperacao : WPCadastroOperacao
    {
        protected Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected Web.UI.Entity.Controls.PTextBox txtConta;
        protected Web.UI.Entity.Controls.PTextBox txtNome;
        protected Web.UI.Entity.Controls.PTextBox txtNivel;
        protected CompositeField CompositeField1;
        protected Web.UI.Entity.Controls.PEntitySearchField txtContaPai;
        protected Web.UI.Entity.Controls.PTextBox txtContaPaiDescricao;
        protected Web.UI.Entity.Controls.PTextBox txtContaReferenciada;
        protected Web.UI.Entity.Controls.PComboBox cmbNatureza;
        protected Web.UI.Entity.Controls.PComboBox cmbTipo;
        protected Web.UI.Entity.Controls.PDateBox txtDataAlteracao;

        /// <summary>
        /// Typed view of the master; the cast throws if the page is hosted under another master
        /// type.
        /// </summary>
        public new Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return ((Gui.Master.Pages.WMCadastroOperacao)base.Master);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e); //Sempre a primeira chamada

            this.Master.OnFrmLoad += new Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
            this.Master.OnManualFillForm += new Web.Delegates.ManualOperationEventHandler(Master_OnManualFillForm);
        }

        private void Master_OnManualFillForm(Web.Arguments.ManualOperationEventArgs args)
        {
            // The cast throws InvalidCastException if the master passes an entity of another type.
            ContaContabilVO entityInstance = (ContaContabilVO)args.EntityInstance;

            // Only the two enum combos get this manual step; every other field relies on the
            // SetDataColumn bindings made in Master_OnFrmLoad.
            entityInstance.SetTextValue(this.cmbNatureza);
            entityInstance.SetTextValue(this.cmbTipo);
        }

        private void Master_OnFrmLoad(Web.Arguments.FrmLoadEventArgs args)
        {
            ContaContabilVO entityInstance = new ContaContabilVO();

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtConta.SetDataColumn(() => entityInstance.CodigoConta);
            this.txtNome.SetDataColumn(() => entityInstance.NomeConta);
            this.txtNivel.SetDataColumn(() => entityInstance.Nivel);

            // The parent link binds to the ContaContabilPai object, and txtContaPaiDescricao is
            // set as the control that shows its text.
            this.txtContaPai.SetDataColumn(() => entityInstance.ContaContabilPai);
            this.txtContaPai.DefaultTextControl = txtContaPaiDescricao;

            // The lookup opens the account search page, so the parent is chosen from the same list
            // of accounts.
            this.txtContaPai.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";

            // A click on the trigger button and a special key both start the lookup, through the
            // shared UserControlsExtension handlers.
            txtContaPai.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtContaPai.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtContaReferenciada.SetDataColumn(() => entityInstance.CodigoContaReferenciado);
            this.cmbNatureza.SetDataColumn(() => entityInstance.CodigoNatureza);
            this.cmbTipo.SetDataColumn(() => entityInstance.IndicadorTipoConta);

            this.txtDataAlteracao.SetDataColumn(() => entityInstance.DataHoraAlteracao);

            // Refilling on postback would reset SelectedIndex to 0 and discard the user's choice.
            if (!this.IsPostBack)
            {
                this.cmbNatureza.FillFromEnum<CodNaturezaContaGrupoContas>();
                // Index 0 selects the first item FillFromEnum added.
                this.cmbNatureza.SelectedIndex = 0;

                this.cmbTipo.FillFromEnum<IndicadorTipoConta>();
                this.cmbTipo.SelectedIndex = 0;
            }
        }
    }
}
