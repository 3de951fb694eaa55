/*
 * Edit page for an accountant who is a legal entity. A company subform, address, phone and email
 * controls, and a control for linked natural-person accountants are all driven by the
 * WMCadastroOperacao master. Page_Load wires the controls and subscribes to the master's events.
 * The master then calls the handlers to load manually, fill the form, validate and save the
 * entity. A final handler saves the child records: addresses, phones and emails against the
 * company's Pessoa, and the natural-person link against the accountant itself.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;

namespace PelnoDex.Web.Cadastros.Contabilista
{
    public partial class FrmCad_ContabilistaPessoaJuridicaOperacao : WPGenerica
    {
        /// <summary>
        /// Both flags are set to true on every Page_Load, so validation always demands a default
        /// address and a default phone on this page.
        /// </summary>
        private bool enderecoObrigatorio;
        private bool telefoneObrigatorio;

        public WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Keeps any entity the master already holds, otherwise starts from an empty
            // ContabilistaPessoaJuridicaVO. The handlers are subscribed again on every request.
            Master.EntityInstance = Master.EntityInstance ?? new ContabilistaPessoaJuridicaVO();
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualFillEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            Master.MainTabPanel = tabContabilistaPessoaJuridica;

            cadPessoaJuridica.Master = Master;
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaJuridica.FillConsultaPessoaEmail += cadPessoaEmail.FillConsultaPessoaEmail;

            cadPessoaEndereco.Master = Master;
            cadPessoaFone.Master = Master;
            cadPessoaEmail.Master = Master;
            // Unlike the other child controls, the natural-person accountant control is not hooked
            // to the company subform's events. It receives only the master here and its father key
            // in Master_OnManualFillForm.
            cadContabilistaPessoaFisica.Master = Master;

            cadPessoaJuridica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaJuridica.ControlePessoaFone = cadPessoaFone;

            enderecoObrigatorio = true;
            telefoneObrigatorio = true;

            // SetHidden is called on the natural-person accountant control only after all wiring
            // is done.
            cadContabilistaPessoaFisica.SetHidden();
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // This instance is used only inside the lambda that binds txtCodigo to the
            // accountant's Id.
            var contabilistaPessoaJuridica = new ContabilistaPessoaJuridicaVO();

            cadPessoaJuridica.OnLoad(this, args);
            cadPessoaJuridica.txtCodigo.SetDataColumn(() => contabilistaPessoaJuridica.Id);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var entity = (ContabilistaPessoaJuridicaVO)args.EntityInstance;

            cadPessoaEndereco.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaEmail.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;
            // The natural-person accountant control is keyed by the company's Pessoa primary key,
            // just like the address, phone and email controls.
            cadContabilistaPessoaFisica.FatherEntityKeyValuesSerialized = entity.PessoaJuridica.Pessoa.PrimaryKey;

            cadPessoaJuridica.FillForm(entity.PessoaJuridica);
            entity.SetTextValue(cadPessoaJuridica.txtCodigo);
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var specificValidationEventArgs = new SpecificValidationEventArgs();
            specificValidationEventArgs.TabPanel = tabContabilistaPessoaJuridica;
            // Starts validation from the first tab before the company subform checks its fields. A
            // failure there cancels the save without running the later checks.
            specificValidationEventArgs.TabPanel.ActiveTabIndex = 0;
            if (cadPessoaJuridica.ValidateForm(specificValidationEventArgs) == false)
            {
                args.IsCanceled = true;
                return;
            }

            if (enderecoObrigatorio == true)
            {
                var hasPadrao = cadPessoaEndereco.HasEnderecoPadrao();
                if (hasPadrao.Success == false)
                {
                    var validationList = new ValidationNotification();
                    validationList.Message = hasPadrao.Message;
                    validationList.ShowMassage = true;
                    validationList.Bottom = -60;
                    ControlUtils.ShowNotificationError(validationList);
                    // Subtracts one from the index reported by the check before selecting the tab.
                    // For example, a reported TabIndex of 3 selects tab 2.
                    tabContabilistaPessoaJuridica.ActiveTabIndex = hasPadrao.TabIndex - 1;
                    Master.MainTabPanel = tabContabilistaPessoaJuridica;
                    args.IsCanceled = true;
                    return;
                }
            }

            if (telefoneObrigatorio == true)
            {
                var hasPadrao = cadPessoaFone.HasFonePadrao();
                if (hasPadrao.Success == false)
                {
                    var validationList = new ValidationNotification();
                    validationList.Message = hasPadrao.Message;
                    validationList.ShowMassage = true;
                    validationList.Bottom = -60;
                    ControlUtils.ShowNotificationError(validationList);
                    tabContabilistaPessoaJuridica.ActiveTabIndex = hasPadrao.TabIndex - 1;
                    Master.MainTabPanel = tabContabilistaPessoaJuridica;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            var entityTyped = (ContabilistaPessoaJuridicaVO)args.EntityInstance;

            // On Insert, empty PessoaJuridica and Pessoa objects are created so that FillEntity
            // has instances to fill. Updates reuse the loaded objects.
            if (args.Operation.Equals(Veltatec.Data.Framework.Enum.Operation.Insert))
            {
                entityTyped.PessoaJuridica = new PessoaJuridicaVO();
                entityTyped.PessoaJuridica.Pessoa = new PessoaVO();
            }

            entityTyped.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, entityTyped.PessoaJuridica, args.Operation);

            // Only the accountant is saved here. The child records are saved in
            // Master_SaveEntityDependences, which receives the saved accountant as FatherEntity.
            args.EntityManager.Save(entityTyped);

            args.IsOperationOk = true;
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var pessoa = ((ContabilistaPessoaJuridicaVO)args.FatherEntity).PessoaJuridica.Pessoa;
            // The child controls use two save targets. Address, phone and email are saved against
            // the company's Pessoa, while the natural-person accountant control is saved against
            // the accountant entity itself.
            var pai = ((ContabilistaPessoaJuridicaVO)args.FatherEntity);

            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaEmail.SaveEntity(args.EntityManager, pessoa, false);
            cadContabilistaPessoaFisica.SaveEntity(args.EntityManager, pai, false);

            // Marks the step as successful once all four child controls have saved through the
            // shared EntityManager.
            args.IsOperationOk = true;
        }
    }
}
