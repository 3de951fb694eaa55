/*
 * Edits a doctor record that is a natural person, wired to the WMCadastroOperacao master through
 * event handlers and handing person data to natural-person, address and phone controls. The load
 * handler switches the master to manual fill and manual save and binds the doctor's own fields,
 * including a state lookup for the CRM. Filling and saving copy CRM, state, speciality and the
 * inactive flag between entity and form, beside the person data the natural-person control
 * handles. The dependence handler then saves addresses and phones under the Pessoa.
 */
using System;

using Ext.Net;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

using Veltatec.Data.Framework.Enum;

using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Criteria;

using Veltatec.Data.Utils;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_MedicoPessoaFisicaOperacao : WPGenerica
    {

        /// <summary>
        /// Makes validation demand a default address; Page_Load sets it true on every request.
        /// </summary>
        bool enderecoObrigatorio;

        /// <summary>
        /// Makes validation demand a default phone; Page_Load sets it true on every request.
        /// </summary>
        bool telefoneObrigatorio;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Keeps an entity the master already holds and creates a MedicoPessoaFisicaVO only
            // when it has none, so the handlers' casts have an instance.
            Master.EntityInstance = Master.EntityInstance ?? new MedicoPessoaFisicaVO();
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            cadPessoaFisica.Master = this.Master;
            cadPessoaFisica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaFisica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaFisica.FatherEntityAlreadyExists += cadPessoaFisica_FatherEntityAlreadyExists;

            cadPessoaEndereco.Master = this.Master;
            cadPessoaFone.Master = this.Master;

            // Besides the event chaining above, the natural-person control gets direct references
            // to the address and phone controls.
            cadPessoaFisica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaFisica.ControlePessoaFone = cadPessoaFone;

            Master.MainTabPanel = tabMedico;

            enderecoObrigatorio = true;

            telefoneObrigatorio = true;

        }

        /// <summary>
        /// Queries MedicoPessoaFisicaVO by PessoaFisica.Pessoa.Id equal to the given Pessoa's Id,
        /// selecting just Id; returns true when the query yields a non-null entity.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            MedicoPessoaFisicaVO medico = new MedicoPessoaFisicaVO();
            medico = medico.GetEntityByCriteria<MedicoPessoaFisicaVO>(
                ExpressionList.New(() => medico.Id),
                DetachedCriteria.New(() => medico.PessoaFisica.Pessoa.Id == pessoa.Id));
            return medico != null;
        }

        /// <summary>
        /// Turns automatic fill off and manual save on, loads the natural-person control, and binds
        /// code, CRM state and inactive flag to the doctor's columns.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Parametriza saveform
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // Cria instâncias
            MedicoPessoaFisicaVO medico = new MedicoPessoaFisicaVO();
            
            // Preenche campos
            this.cadPessoaFisica.OnLoad(this, args);
            this.cadPessoaFisica.txtCodigo.SetDataColumn(() => medico.Id);
            // The CRM state is a lookup: its description shows in a separate box, searches open
            // the UF page, and trigger click and special key use the shared lookup handlers.
            this.txtCRMUnidadeFederativa.SetDataColumn(() => medico.CRMUnidadeFederativa);
            this.txtCRMUnidadeFederativa.DefaultTextControl = this.txtCRMUnidadeFederativaDescricao;
            this.txtCRMUnidadeFederativa.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_UF.aspx";
            this.txtCRMUnidadeFederativa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCRMUnidadeFederativa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            this.chkInativo.SetDataColumn(() => medico.Inativo);
       }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            MedicoPessoaFisicaVO medico;
            // The cast throws for any other entity type, and PessoaFisica with its Pessoa must be
            // set before the key reads below.
            medico = (MedicoPessoaFisicaVO)args.EntityInstance;

            // Define filho
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = medico.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = medico.PessoaFisica.Pessoa.PrimaryKey;

            // Preenche campos
            this.cadPessoaFisica.FillForm(medico.PessoaFisica);
            UserControlsExtension.SetTextValue(medico, this.cadPessoaFisica.txtCodigo);
            this.txtCRM.Text = medico.CRM;
            // Converts the stored state to a UnidadeFederativaVO and loads it into the lookup
            // field.
            this.txtCRMUnidadeFederativa.SearchEntity(medico.CRMUnidadeFederativa.FillEntity<UnidadeFederativaVO>());
            this.txtEspecialidade.Text = medico.Especialidade;
            UserControlsExtension.SetCheckValue(medico, this.chkInativo);
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            SpecificValidationEventArgs specificValidationEventArgs;

            specificValidationEventArgs = new SpecificValidationEventArgs();
            specificValidationEventArgs.TabPanel = this.tabMedico;
            specificValidationEventArgs.TabPanel.ActiveTabIndex = 0;

            // Checks stop at the first failure: person fields, then default address with an early
            // return, then default phone, so the address and phone errors never show together.
            if (!this.cadPessoaFisica.ValidateForm(specificValidationEventArgs))
                args.IsCanceled = true;
            else
            {
                if (this.enderecoObrigatorio)
                {
                    var result = this.cadPessoaEndereco.HasEnderecoPadrao();

                    if (!result.Success)
                    {
                        // The notification is built field by field with the result's message, the
                        // ShowMassage flag on and a Bottom offset of -60.
                        var notification = new UI.Validation.ValidationNotification();
                        notification.Message = result.Message;
                        notification.ShowMassage = true;
                        notification.Bottom = -60;

                        UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
                        // Moves the panel to the tab the address check reports and hands it back
                        // to the master.
                        this.tabMedico.ActiveIndex = result.TabIndex;
                        Master.MainTabPanel = this.tabMedico;
                        args.IsCanceled = true;
                        return;
                    }
                }
                if (this.telefoneObrigatorio)
                {
                    var result = this.cadPessoaFone.HasFonePadrao();

                    if (!result.Success)
                    {
                        var notification = new UI.Validation.ValidationNotification();
                        notification.Message = result.Message;
                        notification.ShowMassage = true;
                        notification.Bottom = -60;

                        UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
                        this.tabMedico.ActiveIndex = result.TabIndex;
                        Master.MainTabPanel = this.tabMedico;
                        args.IsCanceled = true;
                    }
                }

            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            MedicoPessoaFisicaVO medico;

            medico = (MedicoPessoaFisicaVO)args.EntityInstance;

            // On Insert a new PessoaFisicaVO with a new PessoaVO gives FillEntity a complete
            // graph; other operations reuse the one on the entity.
            if (args.Operation.Equals(Operation.Insert))
            {
                medico.PessoaFisica = new PessoaFisicaVO();
                medico.PessoaFisica.Pessoa = new PessoaVO();
            }

            // The person graph comes back from the control first; the doctor's own fields are then
            // read from the form.
            medico.PessoaFisica = this.cadPessoaFisica.FillEntity(args.EntityManager, medico.PessoaFisica, args.Operation);
            medico.CRM = this.txtCRM.Text;
            medico.CRMUnidadeFederativa = this.txtCRMUnidadeFederativa.GetEntity<UnidadeFederativaVO>();
            medico.Especialidade = this.txtEspecialidade.Text;
            UserControlsExtension.SetEntityValue(medico, this.chkInativo);

            args.EntityManager.Save(medico);
            args.IsOperationOk = true;
        }

        /// <summary>
        /// Saves addresses and phones against the doctor's Pessoa; no other dependants are saved
        /// here.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var medicoPessoaFisica = (MedicoPessoaFisicaVO)args.FatherEntity;
            var pessoa = medicoPessoaFisica.PessoaFisica.Pessoa;

            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa);

            args.IsOperationOk = true;
        }
        
        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
        
    }
}
