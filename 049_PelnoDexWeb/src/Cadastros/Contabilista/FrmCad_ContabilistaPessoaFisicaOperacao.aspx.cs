/*
 * Edit page for an accountant who is a natural person, built from a person subform, address, phone
 * and email child controls, and a CRC box. Page_Load wires the controls to the WMCadastroOperacao
 * master and subscribes to its events, and the master then drives the cycle. OnFrmLoad switches to
 * manual fill and save, and the form-fill handler copies the entity into the controls. Validation
 * checks the person data and then a default address and phone. The save handler builds and saves
 * the entity, and the dependences handler saves the child records against the same person.
 */
using System;
using System.Web.UI;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Validation;

namespace PelnoDex.Web.Cadastros.Contabilista
{
    public partial class FrmCad_ContabilistaPessoaFisicaOperacao : WPGenerica
    {
        /// <summary>
        /// Both flags are set to true on every Page_Load and are read only by
        /// Master_OnValidateFormFields, which decides from them whether a default address and a
        /// default phone are required.
        /// </summary>
        private bool enderecoObrigatorio;
        private bool telefoneObrigatorio;

        public WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao) base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first, and the handlers are then subscribed again on every
            // request. EntityInstance keeps any instance the master already holds and falls back
            // to an empty ContabilistaPessoaFisicaVO.
            base.Page_Load(sender, e);

            Master.EntityInstance = Master.EntityInstance ?? new ContabilistaPessoaFisicaVO();
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualFillEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            cadPessoaFisica.Master = Master;
            // When the person subform raises these events, they go straight to the address, phone
            // and email controls.
            cadPessoaFisica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaFisica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaFisica.FillConsultaPessoaEmail += cadPessoaEmail.FillConsultaPessoaEmail;
            // Before the person subform uses an existing person, it can ask this page whether that
            // person is already linked to an accountant.
            cadPessoaFisica.FatherEntityAlreadyExists += cadPessoaFisica_FatherEntityAlreadyExists;

            cadPessoaEndereco.Master = Master;
            cadPessoaFone.Master = Master;
            cadPessoaEmail.Master = Master;

            // The person subform gets direct references to the address and phone controls, as well
            // as the event wiring above.
            cadPessoaFisica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaFisica.ControlePessoaFone = cadPessoaFone;

            Master.MainTabPanel = tabContabilistaPessoaFisica;

            enderecoObrigatorio = true;
            telefoneObrigatorio = true;
        }



        /// <summary>
        /// Queries for an accountant whose PessoaFisica.Pessoa.Id equals the given person's Id,
        /// selecting only the Id column. It returns true when a row is found and false when the
        /// query yields null.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            var contabilista = new ContabilistaPessoaFisicaVO();

            contabilista = contabilista.GetEntityByCriteria<ContabilistaPessoaFisicaVO>(ExpressionList.New(() => contabilista.Id),
                                                                       DetachedCriteria.New(() => contabilista.PessoaFisica.Pessoa.Id == pessoa.Id));
            return contabilista != null;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Turning off automatic fill and asking for a manual save makes the master go through
            // the OnManualFillForm and OnManualSaveEntity handlers subscribed in Page_Load.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // This fresh instance appears only inside the column lambdas passed to SetDataColumn
            // below. It binds txtCodigo to the accountant's Id and txtCRC to CRC.
            var contabilistaPessoaFisica = new ContabilistaPessoaFisicaVO();

            //Parâmetros para pessoa física
            cadPessoaFisica.OnLoad(this, args);
            cadPessoaFisica.txtCodigo.SetDataColumn(() => contabilistaPessoaFisica.Id);
            txtCRC.SetDataColumn(()=>contabilistaPessoaFisica.CRC);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var entity = (ContabilistaPessoaFisicaVO)args.EntityInstance;

            // All three child controls are keyed to the person's primary key, not the
            // accountant's, so they work on the records of that shared person.
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = entity.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = entity.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaEmail.FatherEntityKeyValuesSerialized = entity.PessoaFisica.Pessoa.PrimaryKey;

            cadPessoaFisica.FillForm(entity.PessoaFisica);
            
            entity.SetTextValue(cadPessoaFisica.txtCodigo);
            txtCRC.Text = entity.CRC;
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            var entityTyped = (ContabilistaPessoaFisicaVO)args.EntityInstance;

            // On Insert, empty PessoaFisica and Pessoa objects are created so that FillEntity has
            // instances to populate. On other operations, the loaded ones are passed in and
            // updated.
            if (args.Operation.Equals(Veltatec.Data.Framework.Enum.Operation.Insert))
            {
                entityTyped.PessoaFisica = new PessoaFisicaVO();
                entityTyped.PessoaFisica.Pessoa = new PessoaVO();
            }

            entityTyped.PessoaFisica = cadPessoaFisica.FillEntity(args.EntityManager, entityTyped.PessoaFisica, args.Operation);
            entityTyped.SetEntityValue(txtCRC);
            // The accountant is saved through the EntityManager supplied by the master. The
            // address, phone and email records are saved later, in Master_SaveEntityDependences.
            args.EntityManager.Save(entityTyped);

            args.IsOperationOk = true;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var specificValidationEventArgs = new SpecificValidationEventArgs();
            specificValidationEventArgs.TabPanel = tabContabilistaPessoaFisica;
            // Resets the tab panel to the first tab before the person subform validates, so its
            // own error handling starts from tab 0.
            specificValidationEventArgs.TabPanel.ActiveTabIndex = 0;
            if (cadPessoaFisica.ValidateForm(specificValidationEventArgs) == false)
            {
                args.IsCanceled = true;
                return;
            }

            // The checks run in order and each failure returns at once, so the user sees only one
            // message at a time: person data first, then address, then phone.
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
                    // Switches to the tab index reported by the check, so the user lands on the
                    // tab that lacks the default entry. MainTabPanel is then set to the panel
                    // again.
                    tabContabilistaPessoaFisica.ActiveTabIndex = hasPadrao.TabIndex;
                    Master.MainTabPanel = tabContabilistaPessoaFisica;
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
                    tabContabilistaPessoaFisica.ActiveTabIndex = hasPadrao.TabIndex;
                    Master.MainTabPanel = tabContabilistaPessoaFisica;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs with the saved accountant as FatherEntity. Addresses, phones and emails are saved
        /// against its PessoaFisica.Pessoa using the same EntityManager, and the step is then
        /// marked as successful.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var pessoa = ((ContabilistaPessoaFisicaVO)args.FatherEntity).PessoaFisica.Pessoa;

            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa, false);
            cadPessoaEmail.SaveEntity(args.EntityManager, pessoa, false);

            args.IsOperationOk = true;
        }
    }
}
