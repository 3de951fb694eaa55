/*
 * Form for an EnergiaProdutoVO record, wired like the water product form but with a field check
 * added. Page_Load subscribes two master events. OnFrmLoad binds each control to an entity
 * property and wires the unit, CFOP and CST lookups. OnValidateFormFields throws when the unit
 * value is not positive. Both subscriptions are made again on each request.
 */
namespace PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas
{
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Delegates;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Extensions;
    using System;
    using Ext.Net;
    
    public partial class FrmCad_EnergiaProdutoOperacao : WPCadastroOperacao
    {
        /// <summary>
        /// These fields hold the markup's controls, matched by ID, so renaming one here also
        /// requires a change in the .aspx.
        /// </summary>
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtUnidade;
        protected PTextBox txtUnidadeDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PTextBox txtValorUnitario;
        protected CompositeField CompositeField11;
        protected PEntitySearchField txtCstIcms;
        protected PTextBox txtCstIcmsDescricao;
        protected PTextBox txtAliquotaIcms;
        protected CompositeField CompositeField13;
        protected PEntitySearchField txtCstPis;
        protected PTextBox txtCstPisDescricao;
        protected PTextBox txtAliquotaPis;
        protected CompositeField CompositeField14;
        protected PEntitySearchField txtCstCofins;
        protected PTextBox txtCstCofinsDescricao;
        protected PTextBox txtAliquotaCofins;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.OnFrmLoad += Master_OnFrmLoad;
            // Like OnFrmLoad, this handler is attached on every request to the new master
            // instance; without it the unit value check never runs.
            this.Master.OnValidateFormFields += new ValidateFormFieldsEventHandler(Master_OnValidateFormFields);
        }

        #region Events
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // entityInstance serves the lambdas that name which EnergiaProdutoVO property each
            // control is bound to.
            var entityInstance = new EnergiaProdutoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);

            // The unit value and the three rates are plain boxes; the unit value box is the one
            // read back by Master_OnValidateFormFields.
            txtValorUnitario.SetDataColumn(() => entityInstance.ValorUnitario);

            txtAliquotaIcms.SetDataColumn(() => entityInstance.AliquotaIcms);
            txtAliquotaPis.SetDataColumn(() => entityInstance.AliquotaPis);
            txtAliquotaCofins.SetDataColumn(() => entityInstance.AliquotaCofins);

            // cfop is used only to name EfdCfopVO.IsEntrada for the CFOP lookup's pre-filter,
            // which is called with true and false as its remaining arguments.
            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => entityInstance.Cfop);
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true, false);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            // Each lookup field gets an app-relative lookup page. The two lines after it cast to
            // the Ext.NET TriggerField to reach DirectEvents and attach the shared
            // UserControlsExtension click and special-key handlers.
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            ((TriggerField)txtCfop).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCfop).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtUnidade.SetDataColumn(() => entityInstance.ProdutoUnidade);
            txtUnidade.DefaultTextControl = txtUnidadeDescricao;
            txtUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            ((TriggerField)txtUnidade).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtUnidade).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // The ICMS, PIS and COFINS CST fields repeat the same wiring, each against its own EFD
            // table page.
            txtCstIcms.SetDataColumn(() => entityInstance.CstIcms);
            txtCstIcms.DefaultTextControl = txtCstIcmsDescricao;
            txtCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            ((TriggerField)txtCstIcms).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCstIcms).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCstPis.SetDataColumn(() => entityInstance.CstPis);
            txtCstPis.DefaultTextControl = txtCstPisDescricao;
            txtCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            ((TriggerField)txtCstPis).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCstPis).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCstCofins.SetDataColumn(() => entityInstance.CstCofins);
            txtCstCofins.DefaultTextControl = txtCstCofinsDescricao;
            txtCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            ((TriggerField)txtCstCofins).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCstCofins).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
        }

        /// <summary>
        /// This runs when the master raises OnValidateFormFields: a positive unit value leads to
        /// IsCanceled being set to false, and any other value throws.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // For example, a value of 0 or -2.50 fails the check below, while 0.01 passes.
            var valorUnitario = txtValorUnitario.GetDecimalValue();
            if (valorUnitario <= 0)
            {
                // The exception leaves the handler before IsCanceled is set; its message says the
                // unit value must be greater than zero.
                throw new Exception("O valor unitário deve ser maior que zero.");
            }
            // This is reached only for a positive value and leaves the form not cancelled by this
            // check.
            args.IsCanceled = false;
        }
        #endregion

        /// <summary>
        /// This gives a typed view of the master, needed for the OnFrmLoad and OnValidateFormFields
        /// events; the cast throws if another master type is used.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
