/*
 * Edit form for TransportadoraVO built from shared person user controls, not from bound fields.
 * Page load gives each control the same master, chains the company control's fill events into the
 * address, phone and email controls, and subscribes five master events. OnFrmLoad turns off
 * automatic filling, so the manual handlers do the work. They load the company into the controls,
 * check the company form plus a default address and phone, save the carrier, and then save the
 * person's child records.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using Veltatec.Data.Framework.Enum;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Transportadora;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;

namespace PelnoDex.Web.Cadastros.Transportadora
{
    public partial class FrmCad_TransportadoraOperacao : WPGenerica
    {        
        public Gui.Master.Pages.WMCadastroOperacao Master 
        { 
            get { return (Gui.Master.Pages.WMCadastroOperacao)base.Master; } 
        }

        /// <summary>
        /// Both flags start false, but Page_Load sets them to true. Validation therefore checks for
        /// a default address and phone whenever Page_Load has run.
        /// </summary>
        private bool enderecoObrigatorio = false;

        private bool telefoneObrigatorio = false;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Any instance the master already holds is kept. An empty TransportadoraVO is created
            // only when it is null.
            Master.EntityInstance = Master.EntityInstance ?? new TransportadoraVO();

            Master.OnFrmLoad += Master_OnFrmLoad;

            Master.OnSaveEntityDependences += Master_SaveEntityDependences;

            Master.OnManualFillForm += Master_OnManualFillForm;

            Master.OnManualSaveEntity += Master_OnManualFillEntity;

            Master.OnValidateFormFields += Master_OnValidateFormFields;

            // Validation switches tabs on this panel, and it is reassigned to the master there
            // after a failed check.
            Master.MainTabPanel = this.tabTransportadora;

            this.cadPessoaJuridica.Master = this.Master;

            // These subscriptions let the address, phone and email controls react whenever the
            // company control raises its fill events.
            this.cadPessoaJuridica.FillConsultaPessoaEndereco += this.cadPessoaEndereco.FillConsultaPessoaEndereco;

            this.cadPessoaJuridica.FillConsultaPessoaTelefone += this.cadPessoaFone.FillConsultaPessoaTelefone;

            this.cadPessoaJuridica.FillConsultaPessoaEmail += this.cadPessoaEmail.FillConsultaPessoaEmail;

            this.cadPessoaEndereco.Master = this.Master;

            this.cadPessoaFone.Master = this.Master;

            this.cadPessoaFinanceiro.Master = this.Master;

            this.cadPessoaHistorico.Master = this.Master;

            this.cadPessoaEmail.Master = this.Master;

            // These give the company control direct references to the address and phone controls,
            // alongside the events above.
            this.cadPessoaJuridica.ControlePessoaEndereco = cadPessoaEndereco;

            this.cadPessoaJuridica.ControlePessoaFone = cadPessoaFone;

            enderecoObrigatorio = true;

            telefoneObrigatorio = true;

        }

        void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Automatic entity and form filling are off and a manual save is requested, which is
            // why the manual fill and save handlers exist.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            TransportadoraVO transportadora = new TransportadoraVO();

            // The company control runs its own load logic with the same args before the code field
            // is bound.
            this.cadPessoaJuridica.OnLoad(this, args);

            // The company control's code box is bound to the carrier's Id, not to a company
            // property.
            this.cadPessoaJuridica.txtCodigo.SetDataColumn(() => transportadora.Id);
        }

        void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            TransportadoraVO transportadora = (TransportadoraVO)args.EntityInstance;

            // Each child control gets the person's primary key as its father key, so its records
            // are tied to the person behind the company. A null PessoaJuridica or Pessoa throws
            // here.
            this.cadPessoaEndereco.FatherEntityKeyValuesSerialized = transportadora.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaFone.FatherEntityKeyValuesSerialized = transportadora.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaHistorico.FatherEntityKeyValuesSerialized = transportadora.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaFinanceiro.FatherEntityKeyValuesSerialized = transportadora.PessoaJuridica.Pessoa.PrimaryKey;
            this.cadPessoaEmail.FatherEntityKeyValuesSerialized= transportadora.PessoaJuridica.Pessoa.PrimaryKey;
            
            this.cadPessoaJuridica.FillForm(transportadora.PessoaJuridica);

            // This runs after the company fill, so the code box ends with the carrier's value.
            transportadora.SetTextValue(this.cadPessoaJuridica.txtCodigo);
        }

        void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            var specificValidation = new SpecificValidationEventArgs();
            specificValidation.TabPanel = tabTransportadora;

            // Validation starts on the first tab. A failed address or phone check below moves to
            // the tab that the result names.
            tabTransportadora.ActiveTabIndex = 0;

            // A failing company form cancels at once, and the address and phone checks are
            // skipped.
            if (!cadPessoaJuridica.ValidateForm(specificValidation))
            {
                args.IsCanceled = true;
                return;
            }
            else
            {
                if (enderecoObrigatorio)
                {
                    var result = cadPessoaEndereco.HasEnderecoPadrao();

                    if (!result.Success)
                    {
                        var validation = new ValidationNotification();
                        validation.Message = result.Message;
                        validation.ShowMassage = true;
                        // Every notification here is built the same way; only the message comes
                        // from the result.
                        validation.Bottom = -60;
                        ControlUtils.ShowNotificationError(validation);

                        // result.TabIndex is one-based while ActiveTabIndex is zero-based. For
                        // example, a TabIndex of 3 selects ActiveTabIndex 2, the third tab.
                        tabTransportadora.ActiveTabIndex = result.TabIndex - 1;

                        Master.MainTabPanel = tabTransportadora;

                        args.IsCanceled = true;

                        return;
                    }
                }

                // The phone check runs only when the address check passed, because a failed
                // address check returns above.
                if (telefoneObrigatorio)
                {
                    var result = cadPessoaFone.HasFonePadrao();

                    if (!result.Success)
                    {                        
                        var validation = new ValidationNotification();
                        validation.Message = result.Message;
                        validation.ShowMassage = true;
                        validation.Bottom = -60;
                        ControlUtils.ShowNotificationError(validation);

                        tabTransportadora.ActiveTabIndex = result.TabIndex - 1;

                        Master.MainTabPanel = tabTransportadora;

                        // No return follows because this is the last check.
                        args.IsCanceled = true;
                    }
                }
            }
        }

        void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            TransportadoraVO transportadora = (TransportadoraVO)args.EntityInstance;

            // On insert the carrier gets a fresh company and person, so FillEntity fills new objects
            // rather than the ones that were loaded.
            if (args.Operation.Equals(Operation.Insert))
            {
                transportadora.PessoaJuridica = new PessoaJuridicaVO()
                    {
                        Pessoa = new PessoaVO()
                    };
            }

            // FillEntity returns the company to keep, and it is assigned back so the carrier saved
            // next references it.
            transportadora.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, transportadora.PessoaJuridica, args.Operation);

            // This handler saves only the carrier and reports success; the child records are saved
            // in Master_SaveEntityDependences.
            args.EntityManager.Save(transportadora);

            args.IsOperationOk = true;
        }

        void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            // The child records belong to the person behind the carrier's company, matching the
            // father key set in Master_OnManualFillForm.
            var pessoa = ((TransportadoraVO)args.FatherEntity).PessoaJuridica.Pessoa;

            // All five controls save through the same entity manager, with the same false flag and
            // the same person as parent.
            this.cadPessoaEndereco.SaveEntity(args.EntityManager, (IEntity)pessoa, false);

            this.cadPessoaFone.SaveEntity(args.EntityManager, (IEntity)pessoa, false);

            this.cadPessoaFinanceiro.SaveEntity(args.EntityManager, (IEntity)pessoa, false);

            this.cadPessoaHistorico.SaveEntity(args.EntityManager, (IEntity)pessoa, false);

            this.cadPessoaEmail.SaveEntity(args.EntityManager, (IEntity)pessoa, false);

            args.IsOperationOk = true;
        }
    }
}
