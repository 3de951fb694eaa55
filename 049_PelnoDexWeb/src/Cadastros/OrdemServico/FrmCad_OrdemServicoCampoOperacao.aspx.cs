/*
 * Server-side code for a form that edits fifteen configurable field slots, linked to a company
 * through txtEmpresa. Each slot holds a description, a type, and active, mandatory and search
 * flags. Page_Load subscribes three events of the WMCadastroOperacao master page, which then
 * drives the rest. On form load the controls are bound to OrdemServicoCampoVO properties and the
 * type combos are filled. On manual save the entity is validated and normalized slot by slot, then
 * the stored grid and filter configuration of one page record is cleared. Each of the fifteen
 * slots is written out by hand in the fields, Page_Load and all three handlers, so a new slot must
 * be added in every one of them.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Cadastros.OrdemServico
{
    /// <summary>
    /// Extends WPCadastroOperacao and relies on its Page_Load, IsPostBack and Master. Apart from
    /// the Page_Load override, all form behavior is attached through master events. Those handlers
    /// receive the entity as an OrdemServicoCampoVO and cast it directly.
    /// </summary>
    public class FrmCad_OrdemServicoCampoOperacao : WPCadastroOperacao
    {
        /// <summary>
        /// Controls declared in the markup and wired by the page framework. The company search
        /// field and its description box come first, then a row of labels.
        /// </summary>
        protected PPanel pnlPrincipal;
        protected CompositeField cpfEmpresa;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected PPanel PPanel1;
        protected PLabel lblVazio;
        protected PLabel lblAtivo;
        protected PLabel lblDescricao;
        protected PLabel lblTipo;
        protected PLabel lblObrigatorio;
        protected PLabel lblBusca;
        /// <summary>
        /// Each slot from 1 to 15 repeats the same six controls: a label, an active checkbox, a
        /// description text box, a type combo, a mandatory checkbox and a search checkbox. The
        /// number suffix links each control to the entity property of the same slot in
        /// Master_OnFrmLoad.
        /// </summary>
        protected PLabel lblCampo1;
        protected PCheckBox chkAtivoCampo1;
        protected PTextBox txtDescricaoCampo1;
        protected PComboBox cmbTipoCampo1;
        protected PCheckBox chkObrigatorioCampo1;
        protected PCheckBox chkSearchCampo1;
        protected PLabel lblCampo2;
        protected PCheckBox chkAtivoCampo2;
        protected PTextBox txtDescricaoCampo2;
        protected PComboBox cmbTipoCampo2;
        protected PCheckBox chkObrigatorioCampo2;
        protected PCheckBox chkSearchCampo2;
        protected PLabel lblCampo3;
        protected PCheckBox chkAtivoCampo3;
        protected PTextBox txtDescricaoCampo3;
        protected PComboBox cmbTipoCampo3;
        protected PCheckBox chkObrigatorioCampo3;
        protected PCheckBox chkSearchCampo3;
        protected PLabel lblCampo4;
        protected PCheckBox chkAtivoCampo4;
        protected PTextBox txtDescricaoCampo4;
        protected PComboBox cmbTipoCampo4;
        protected PCheckBox chkObrigatorioCampo4;
        protected PCheckBox chkSearchCampo4;
        protected PLabel lblCampo5;
        protected PCheckBox chkAtivoCampo5;
        protected PTextBox txtDescricaoCampo5;
        protected PComboBox cmbTipoCampo5;
        protected PCheckBox chkObrigatorioCampo5;
        protected PCheckBox chkSearchCampo5;
        protected PLabel lblCampo6;
        protected PCheckBox chkAtivoCampo6;
        protected PTextBox txtDescricaoCampo6;
        protected PComboBox cmbTipoCampo6;
        protected PCheckBox chkObrigatorioCampo6;
        protected PCheckBox chkSearchCampo6;
        protected PLabel lblCampo7;
        protected PCheckBox chkAtivoCampo7;
        protected PTextBox txtDescricaoCampo7;
        protected PComboBox cmbTipoCampo7;
        protected PCheckBox chkObrigatorioCampo7;
        protected PCheckBox chkSearchCampo7;
        protected PLabel lblCampo8;
        protected PCheckBox chkAtivoCampo8;
        protected PTextBox txtDescricaoCampo8;
        protected PComboBox cmbTipoCampo8;
        protected PCheckBox chkObrigatorioCampo8;
        protected PCheckBox chkSearchCampo8;
        protected PLabel lblCampo9;
        protected PCheckBox chkAtivoCampo9;
        protected PTextBox txtDescricaoCampo9;
        protected PComboBox cmbTipoCampo9;
        protected PCheckBox chkObrigatorioCampo9;
        protected PCheckBox chkSearchCampo9;
        protected PLabel lblCampo10;
        protected PCheckBox chkAtivoCampo10;
        protected PTextBox txtDescricaoCampo10;
        protected PComboBox cmbTipoCampo10;
        protected PCheckBox chkObrigatorioCampo10;
        protected PCheckBox chkSearchCampo10;
        protected PLabel lblCampo11;
        protected PCheckBox chkAtivoCampo11;
        protected PTextBox txtDescricaoCampo11;
        protected PComboBox cmbTipoCampo11;
        protected PCheckBox chkObrigatorioCampo11;
        protected PCheckBox chkSearchCampo11;
        protected PLabel lblCampo12;
        protected PCheckBox chkAtivoCampo12;
        protected PTextBox txtDescricaoCampo12;
        protected PComboBox cmbTipoCampo12;
        protected PCheckBox chkObrigatorioCampo12;
        protected PCheckBox chkSearchCampo12;
        protected PLabel lblCampo13;
        protected PCheckBox chkAtivoCampo13;
        protected PTextBox txtDescricaoCampo13;
        protected PComboBox cmbTipoCampo13;
        protected PCheckBox chkObrigatorioCampo13;
        protected PCheckBox chkSearchCampo13;
        protected PLabel lblCampo14;
        protected PCheckBox chkAtivoCampo14;
        protected PTextBox txtDescricaoCampo14;
        protected PComboBox cmbTipoCampo14;
        protected PCheckBox chkObrigatorioCampo14;
        protected PCheckBox chkSearchCampo14;
        protected PLabel lblCampo15;
        protected PCheckBox chkAtivoCampo15;
        protected PTextBox txtDescricaoCampo15;
        protected PComboBox cmbTipoCampo15;
        protected PCheckBox chkObrigatorioCampo15;
        protected PCheckBox chkSearchCampo15;

        /// <summary>
        /// Hides the inherited Master with a typed version so the handlers can reach the master's
        /// events. The cast throws InvalidCastException if the page runs under a master of another
        /// type.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        /// <summary>
        /// Runs the base load first, then attaches the server-side handlers and the client-side
        /// script for this request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // These subscriptions are the only path by which Master_OnFrmLoad,
            // Master_OnManualFillForm and Master_OnManualSaveEntity are ever called. The master
            // decides when each one fires.
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;

            // Queues a call to the client-side function checkAtivoCampos; that function is not
            // defined in this class.
            ControlUtils.Call("checkAtivoCampos()");

            // Appends, with +=, a script call to each active checkbox's Check listener, so any
            // handler text already present is kept and this call is added after it. The checkbox
            // number and the function name must match: checkbox N calls chkAtivoCampoN_handler,
            // and these functions are not defined in this class.
            chkAtivoCampo1.Listeners.Check.Handler += "chkAtivoCampo1_handler()";
            chkAtivoCampo2.Listeners.Check.Handler += "chkAtivoCampo2_handler()";
            chkAtivoCampo3.Listeners.Check.Handler += "chkAtivoCampo3_handler()";
            chkAtivoCampo4.Listeners.Check.Handler += "chkAtivoCampo4_handler()";
            chkAtivoCampo5.Listeners.Check.Handler += "chkAtivoCampo5_handler()";
            chkAtivoCampo6.Listeners.Check.Handler += "chkAtivoCampo6_handler()";
            chkAtivoCampo7.Listeners.Check.Handler += "chkAtivoCampo7_handler()";
            chkAtivoCampo8.Listeners.Check.Handler += "chkAtivoCampo8_handler()";
            chkAtivoCampo9.Listeners.Check.Handler += "chkAtivoCampo9_handler()";
            chkAtivoCampo10.Listeners.Check.Handler += "chkAtivoCampo10_handler()";
            chkAtivoCampo11.Listeners.Check.Handler += "chkAtivoCampo11_handler()";
            chkAtivoCampo12.Listeners.Check.Handler += "chkAtivoCampo12_handler()";
            chkAtivoCampo13.Listeners.Check.Handler += "chkAtivoCampo13_handler()";
            chkAtivoCampo14.Listeners.Check.Handler += "chkAtivoCampo14_handler()";
            chkAtivoCampo15.Listeners.Check.Handler += "chkAtivoCampo15_handler()";
        }

        /// <summary>
        /// Validates and normalizes the entity before the master completes the save. Any exception
        /// thrown here stops the handler before IsOperationOk is set and before ApagarConfigs runs,
        /// and its message is the text the user sees.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            // The entity arrives already populated by the master from the bound controls; this
            // method only inspects and adjusts it.
            OrdemServicoCampoVO entity = (OrdemServicoCampoVO)args.EntityInstance;

            // Rejects a save where StringUtils.IsEmpty reports every one of the fifteen
            // descriptions empty. This check runs before any per-slot check, so an entirely empty
            // form always gets this message rather than a slot-specific one.
            if (StringUtils.IsEmpty(entity.DescricaoCampo1)
                && StringUtils.IsEmpty(entity.DescricaoCampo2)
                && StringUtils.IsEmpty(entity.DescricaoCampo3)
                && StringUtils.IsEmpty(entity.DescricaoCampo4)
                && StringUtils.IsEmpty(entity.DescricaoCampo5)
                && StringUtils.IsEmpty(entity.DescricaoCampo6)
                && StringUtils.IsEmpty(entity.DescricaoCampo7)
                && StringUtils.IsEmpty(entity.DescricaoCampo8)
                && StringUtils.IsEmpty(entity.DescricaoCampo9)
                && StringUtils.IsEmpty(entity.DescricaoCampo10)
                && StringUtils.IsEmpty(entity.DescricaoCampo11)
                && StringUtils.IsEmpty(entity.DescricaoCampo12)
                && StringUtils.IsEmpty(entity.DescricaoCampo13)
                && StringUtils.IsEmpty(entity.DescricaoCampo14)
                && StringUtils.IsEmpty(entity.DescricaoCampo15))
            {
                throw new Exception("Nenhum campo foi definido");
            }

            // A slot counts as in use only when its description is not empty. An unused slot has
            // all five of its values reset (description and type to null, the three flags to
            // false), whatever the user left in the type combo or checkboxes. For example, a slot
            // with no description but a ticked mandatory box is saved with mandatory false.
            if (StringUtils.IsEmpty(entity.DescricaoCampo1))
            {
                entity.DescricaoCampo1 = null;
                entity.TipoCampo1 = null;
                entity.AtivoCampo1 = false;
                entity.IsObrigatorioCampo1 = false;
                entity.IsSearchCampo1 = false;
            }
            else if (!entity.TipoCampo1.HasValue)
            {
                // A described slot must have a type. Slots are checked in order from 1 to 15 and
                // the first one missing a type throws. Earlier slots have already been reset on
                // the entity by then. For example, if slots 2 and 5 are both missing a type, the
                // user sees only the message for slot 2.
                throw new Exception("Selecione um tipo para o campo 1");
            }

            // Slots 2 to 15 repeat the slot 1 rule exactly, each with its own property set and
            // message number.
            if (StringUtils.IsEmpty(entity.DescricaoCampo2))
            {
                entity.DescricaoCampo2 = null;
                entity.TipoCampo2 = null;
                entity.AtivoCampo2 = false;
                entity.IsObrigatorioCampo2 = false;
                entity.IsSearchCampo2 = false;
            }
            else if (!entity.TipoCampo2.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 2");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo3))
            {
                entity.DescricaoCampo3 = null;
                entity.TipoCampo3 = null;
                entity.AtivoCampo3 = false;
                entity.IsObrigatorioCampo3 = false;
                entity.IsSearchCampo3 = false;
            }
            else if (!entity.TipoCampo3.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 3");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo4))
            {
                entity.DescricaoCampo4 = null;
                entity.TipoCampo4 = null;
                entity.AtivoCampo4 = false;
                entity.IsObrigatorioCampo4 = false;
                entity.IsSearchCampo4 = false;
            }
            else if (!entity.TipoCampo4.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 4");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo5))
            {
                entity.DescricaoCampo5 = null;
                entity.TipoCampo5 = null;
                entity.AtivoCampo5 = false;
                entity.IsObrigatorioCampo5 = false;
                entity.IsSearchCampo5 = false;
            }
            else if (!entity.TipoCampo5.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 5");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo6))
            {
                entity.DescricaoCampo6 = null;
                entity.TipoCampo6 = null;
                entity.AtivoCampo6 = false;
                entity.IsObrigatorioCampo6 = false;
                entity.IsSearchCampo6 = false;
            }
            else if (!entity.TipoCampo6.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 6");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo7))
            {
                entity.DescricaoCampo7 = null;
                entity.TipoCampo7 = null;
                entity.AtivoCampo7 = false;
                entity.IsObrigatorioCampo7 = false;
                entity.IsSearchCampo7 = false;
            }
            else if (!entity.TipoCampo7.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 7");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo8))
            {
                entity.DescricaoCampo8 = null;
                entity.TipoCampo8 = null;
                entity.AtivoCampo8 = false;
                entity.IsObrigatorioCampo8 = false;
                entity.IsSearchCampo8 = false;
            }
            else if (!entity.TipoCampo8.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 8");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo9))
            {
                entity.DescricaoCampo9 = null;
                entity.TipoCampo9 = null;
                entity.AtivoCampo9 = false;
                entity.IsObrigatorioCampo9 = false;
                entity.IsSearchCampo9 = false;
            }
            else if (!entity.TipoCampo9.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 9");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo10))
            {
                entity.DescricaoCampo10 = null;
                entity.TipoCampo10 = null;
                entity.AtivoCampo10 = false;
                entity.IsObrigatorioCampo10 = false;
                entity.IsSearchCampo10 = false;
            }
            else if (!entity.TipoCampo10.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 10");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo11))
            {
                entity.DescricaoCampo11 = null;
                entity.TipoCampo11 = null;
                entity.AtivoCampo11 = false;
                entity.IsObrigatorioCampo11 = false;
                entity.IsSearchCampo11 = false;
            }
            else if (!entity.TipoCampo11.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 11");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo12))
            {
                entity.DescricaoCampo12 = null;
                entity.TipoCampo12 = null;
                entity.AtivoCampo12 = false;
                entity.IsObrigatorioCampo12 = false;
                entity.IsSearchCampo12 = false;
            }
            else if (!entity.TipoCampo12.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 12");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo13))
            {
                entity.DescricaoCampo13 = null;
                entity.TipoCampo13 = null;
                entity.AtivoCampo13 = false;
                entity.IsObrigatorioCampo13 = false;
                entity.IsSearchCampo13 = false;
            }
            else if (!entity.TipoCampo13.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 13");
            }

            if (StringUtils.IsEmpty(entity.DescricaoCampo14))
            {
                entity.DescricaoCampo14 = null;
                entity.TipoCampo14 = null;
                entity.AtivoCampo14 = false;
                entity.IsObrigatorioCampo14 = false;
                entity.IsSearchCampo14 = false;
            }
            else if (!entity.TipoCampo14.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 14");
            }

            // Last slot. Any slot added later needs its own block before the success flag below,
            // or it would be saved without this check.
            if (StringUtils.IsEmpty(entity.DescricaoCampo15))
            {
                entity.DescricaoCampo15 = null;
                entity.TipoCampo15 = null;
                entity.AtivoCampo15 = false;
                entity.IsObrigatorioCampo15 = false;
                entity.IsSearchCampo15 = false;
            }
            else if (!entity.TipoCampo15.HasValue)
            {
                throw new Exception("Selecione um tipo para o campo 15");
            }

            // Reached only when every slot passed. The flag tells the master the manual save
            // handler finished without error.
            args.IsOperationOk = true;
            // Runs on every successful validation, not only when a slot actually changed.
            ApagarConfigs();
        }

        /// <summary>
        /// Handles the master's manual fill event by passing each of the fifteen type combos, in
        /// slot order, to the entity's SetTextValue. The description, flag and company controls are
        /// not touched here.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            OrdemServicoCampoVO entity = (OrdemServicoCampoVO)args.EntityInstance;

            entity.SetTextValue(cmbTipoCampo1);
            entity.SetTextValue(cmbTipoCampo2);
            entity.SetTextValue(cmbTipoCampo3);
            entity.SetTextValue(cmbTipoCampo4);
            entity.SetTextValue(cmbTipoCampo5);
            entity.SetTextValue(cmbTipoCampo6);
            entity.SetTextValue(cmbTipoCampo7);
            entity.SetTextValue(cmbTipoCampo8);
            entity.SetTextValue(cmbTipoCampo9);
            entity.SetTextValue(cmbTipoCampo10);
            entity.SetTextValue(cmbTipoCampo11);
            entity.SetTextValue(cmbTipoCampo12);
            entity.SetTextValue(cmbTipoCampo13);
            entity.SetTextValue(cmbTipoCampo14);
            entity.SetTextValue(cmbTipoCampo15);
        }

        /// <summary>
        /// Binds every control to an entity property and, on the first request only, loads the type
        /// options. Because Page_Load attaches this handler on every request, the bindings run
        /// again on each postback.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is created here only to appear inside the lambdas given to
            // SetDataColumn. None of its values are set in this method.
            OrdemServicoCampoVO entityInstance = new OrdemServicoCampoVO();

            // The company search field is bound to Empresa. It shows its text through
            // txtEmpresaDescricao and opens the company form at ConsultaUrl to look up a value.
            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            // Trigger clicks and special keys on the company field go to the shared handlers in
            // UserControlsExtension rather than to code in this page.
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // For each slot, the five input controls are bound to the five properties that
            // Master_OnManualSaveEntity later checks and resets. The slot label has no binding.
            txtDescricaoCampo1.SetDataColumn(() => entityInstance.DescricaoCampo1);
            cmbTipoCampo1.SetDataColumn(() => entityInstance.TipoCampo1);
            chkAtivoCampo1.SetDataColumn(() => entityInstance.AtivoCampo1);
            chkObrigatorioCampo1.SetDataColumn(() => entityInstance.IsObrigatorioCampo1);
            chkSearchCampo1.SetDataColumn(() => entityInstance.IsSearchCampo1);

            txtDescricaoCampo2.SetDataColumn(() => entityInstance.DescricaoCampo2);
            cmbTipoCampo2.SetDataColumn(() => entityInstance.TipoCampo2);
            chkAtivoCampo2.SetDataColumn(() => entityInstance.AtivoCampo2);
            chkObrigatorioCampo2.SetDataColumn(() => entityInstance.IsObrigatorioCampo2);
            chkSearchCampo2.SetDataColumn(() => entityInstance.IsSearchCampo2);

            txtDescricaoCampo3.SetDataColumn(() => entityInstance.DescricaoCampo3);
            cmbTipoCampo3.SetDataColumn(() => entityInstance.TipoCampo3);
            chkAtivoCampo3.SetDataColumn(() => entityInstance.AtivoCampo3);
            chkObrigatorioCampo3.SetDataColumn(() => entityInstance.IsObrigatorioCampo3);
            chkSearchCampo3.SetDataColumn(() => entityInstance.IsSearchCampo3);

            txtDescricaoCampo4.SetDataColumn(() => entityInstance.DescricaoCampo4);
            cmbTipoCampo4.SetDataColumn(() => entityInstance.TipoCampo4);
            chkAtivoCampo4.SetDataColumn(() => entityInstance.AtivoCampo4);
            chkObrigatorioCampo4.SetDataColumn(() => entityInstance.IsObrigatorioCampo4);
            chkSearchCampo4.SetDataColumn(() => entityInstance.IsSearchCampo4);

            txtDescricaoCampo5.SetDataColumn(() => entityInstance.DescricaoCampo5);
            cmbTipoCampo5.SetDataColumn(() => entityInstance.TipoCampo5);
            chkAtivoCampo5.SetDataColumn(() => entityInstance.AtivoCampo5);
            chkObrigatorioCampo5.SetDataColumn(() => entityInstance.IsObrigatorioCampo5);
            chkSearchCampo5.SetDataColumn(() => entityInstance.IsSearchCampo5);

            txtDescricaoCampo6.SetDataColumn(() => entityInstance.DescricaoCampo6);
            cmbTipoCampo6.SetDataColumn(() => entityInstance.TipoCampo6);
            chkAtivoCampo6.SetDataColumn(() => entityInstance.AtivoCampo6);
            chkObrigatorioCampo6.SetDataColumn(() => entityInstance.IsObrigatorioCampo6);
            chkSearchCampo6.SetDataColumn(() => entityInstance.IsSearchCampo6);

            txtDescricaoCampo7.SetDataColumn(() => entityInstance.DescricaoCampo7);
            cmbTipoCampo7.SetDataColumn(() => entityInstance.TipoCampo7);
            chkAtivoCampo7.SetDataColumn(() => entityInstance.AtivoCampo7);
            chkObrigatorioCampo7.SetDataColumn(() => entityInstance.IsObrigatorioCampo7);
            chkSearchCampo7.SetDataColumn(() => entityInstance.IsSearchCampo7);

            txtDescricaoCampo8.SetDataColumn(() => entityInstance.DescricaoCampo8);
            cmbTipoCampo8.SetDataColumn(() => entityInstance.TipoCampo8);
            chkAtivoCampo8.SetDataColumn(() => entityInstance.AtivoCampo8);
            chkObrigatorioCampo8.SetDataColumn(() => entityInstance.IsObrigatorioCampo8);
            chkSearchCampo8.SetDataColumn(() => entityInstance.IsSearchCampo8);

            txtDescricaoCampo9.SetDataColumn(() => entityInstance.DescricaoCampo9);
            cmbTipoCampo9.SetDataColumn(() => entityInstance.TipoCampo9);
            chkAtivoCampo9.SetDataColumn(() => entityInstance.AtivoCampo9);
            chkObrigatorioCampo9.SetDataColumn(() => entityInstance.IsObrigatorioCampo9);
            chkSearchCampo9.SetDataColumn(() => entityInstance.IsSearchCampo9);

            txtDescricaoCampo10.SetDataColumn(() => entityInstance.DescricaoCampo10);
            cmbTipoCampo10.SetDataColumn(() => entityInstance.TipoCampo10);
            chkAtivoCampo10.SetDataColumn(() => entityInstance.AtivoCampo10);
            chkObrigatorioCampo10.SetDataColumn(() => entityInstance.IsObrigatorioCampo10);
            chkSearchCampo10.SetDataColumn(() => entityInstance.IsSearchCampo10);

            txtDescricaoCampo11.SetDataColumn(() => entityInstance.DescricaoCampo11);
            cmbTipoCampo11.SetDataColumn(() => entityInstance.TipoCampo11);
            chkAtivoCampo11.SetDataColumn(() => entityInstance.AtivoCampo11);
            chkObrigatorioCampo11.SetDataColumn(() => entityInstance.IsObrigatorioCampo11);
            chkSearchCampo11.SetDataColumn(() => entityInstance.IsSearchCampo11);

            txtDescricaoCampo12.SetDataColumn(() => entityInstance.DescricaoCampo12);
            cmbTipoCampo12.SetDataColumn(() => entityInstance.TipoCampo12);
            chkAtivoCampo12.SetDataColumn(() => entityInstance.AtivoCampo12);
            chkObrigatorioCampo12.SetDataColumn(() => entityInstance.IsObrigatorioCampo12);
            chkSearchCampo12.SetDataColumn(() => entityInstance.IsSearchCampo12);

            txtDescricaoCampo13.SetDataColumn(() => entityInstance.DescricaoCampo13);
            cmbTipoCampo13.SetDataColumn(() => entityInstance.TipoCampo13);
            chkAtivoCampo13.SetDataColumn(() => entityInstance.AtivoCampo13);
            chkObrigatorioCampo13.SetDataColumn(() => entityInstance.IsObrigatorioCampo13);
            chkSearchCampo13.SetDataColumn(() => entityInstance.IsSearchCampo13);

            txtDescricaoCampo14.SetDataColumn(() => entityInstance.DescricaoCampo14);
            cmbTipoCampo14.SetDataColumn(() => entityInstance.TipoCampo14);
            chkAtivoCampo14.SetDataColumn(() => entityInstance.AtivoCampo14);
            chkObrigatorioCampo14.SetDataColumn(() => entityInstance.IsObrigatorioCampo14);
            chkSearchCampo14.SetDataColumn(() => entityInstance.IsSearchCampo14);

            txtDescricaoCampo15.SetDataColumn(() => entityInstance.DescricaoCampo15);
            cmbTipoCampo15.SetDataColumn(() => entityInstance.TipoCampo15);
            chkAtivoCampo15.SetDataColumn(() => entityInstance.AtivoCampo15);
            chkObrigatorioCampo15.SetDataColumn(() => entityInstance.IsObrigatorioCampo15);
            chkSearchCampo15.SetDataColumn(() => entityInstance.IsSearchCampo15);

            // The combos are filled only on the first request; on postbacks this block is skipped.
            if (!IsPostBack)
            {
                // FillFromEnumNull loads the options from OrdemServicoCampoTipoEnum, and
                // SelectedIndex 0 then selects the first entry. Each of the fifteen combos gets
                // the same pair of calls.
                cmbTipoCampo1.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo1.SelectedIndex = 0;
                cmbTipoCampo2.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo2.SelectedIndex = 0;
                cmbTipoCampo3.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo3.SelectedIndex = 0;
                cmbTipoCampo4.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo4.SelectedIndex = 0;
                cmbTipoCampo5.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo5.SelectedIndex = 0;
                cmbTipoCampo6.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo6.SelectedIndex = 0;
                cmbTipoCampo7.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo7.SelectedIndex = 0;
                cmbTipoCampo8.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo8.SelectedIndex = 0;
                cmbTipoCampo9.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo9.SelectedIndex = 0;
                cmbTipoCampo10.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo10.SelectedIndex = 0;
                cmbTipoCampo11.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo11.SelectedIndex = 0;
                cmbTipoCampo12.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo12.SelectedIndex = 0;
                cmbTipoCampo13.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo13.SelectedIndex = 0;
                cmbTipoCampo14.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo14.SelectedIndex = 0;
                cmbTipoCampo15.FillFromEnumNull<OrdemServicoCampoTipoEnum>();
                cmbTipoCampo15.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears two settings on a single page record and saves only those two properties. Its
        /// only caller is the success path of Master_OnManualSaveEntity.
        /// </summary>
        private void ApagarConfigs()
        {
            // The record id is fixed in code; the value identifies the page record in
            // Repository.PaginasById.
            int paginaId = 245;
            // Read through the repository's indexer, so the outcome for an id that is not present
            // depends on that collection.
            PageVO pageConfig = Repository.PaginasById[paginaId];

            // GridConfig and FilterConfig are set to null on the object taken from the repository
            // before it is saved.
            pageConfig.GridConfig = null;
            pageConfig.FilterConfig = null;

            // The two property expressions limit SaveSingleOperation to GridConfig and
            // FilterConfig, so the other values of the page record are not listed for saving.
            EntityUtils.SaveSingleOperation(pageConfig, () => pageConfig.GridConfig, () => pageConfig.FilterConfig);
        }
    }
}
