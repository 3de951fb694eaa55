/*
 * Builds an edit page for PessoaJuridicaVO from three user controls: cadPessoaJuridica for the
 * main record, cadPessoaEndereco for addresses and cadPessoaFone for phones. Page_Load links these
 * controls to the WMCadastroOperacao master and to one another through events. The load handler
 * switches off automatic entity and form filling and marks the save as manual. This page then
 * fills the form itself, validates the main control and, when the flags require it, a default
 * address and a default phone, and saves the entity with the supplied EntityManager. Address and
 * phone records are saved in a separate dependences handler against the entity's Pessoa.
 */
using PelnoDex.Business.Operacoes.Conversao;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;

namespace PelnoDex.Web.Cadastros.Pessoa
{
    public partial class FrmCad_PessoaJuridicaOperacao : WPGenerica
    {
        #region Atributos

        /// <summary>
        /// Enable the default-address and default-phone checks in Master_OnValidateFormFields; both
        /// are set in Page_Load.
        /// </summary>
        bool enderecoObrigatorio;
        bool telefoneObrigatorio;

        #endregion

        #region WebPage Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The master's events are subscribed on every request, since each request creates a
            // new page object.
            Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnSaveEntityDependences += new Delegates.EntityDependencesEventHandler(Master_SaveEntityDependences);
            Master.OnManualFillForm += new Delegates.ManualOperationEventHandler(Master_OnManualFillForm);
            Master.OnManualSaveEntity += new Delegates.ManualOperationEventHandler(Master_OnManualSaveEntity);
            Master.OnValidateFormFields += new Delegates.ValidateFormFieldsEventHandler(Master_OnValidateFormFields);

            cadPessoaJuridica.Master = this.Master;
            // Requests from the main control to fill its address and phone lists are passed
            // straight to the address and phone controls' own methods.
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;

            cadPessoaEndereco.Master = this.Master;
            cadPessoaFone.Master = this.Master;

            // Reset to true on every load, so both checks are on whenever validation runs.
            enderecoObrigatorio = true;
            telefoneObrigatorio = true;
        }

        #endregion

        #region Events Sub

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The three flags are set on args before the same args object is given to
            // cadPessoaJuridica.OnLoad.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;
            cadPessoaJuridica.OnLoad(this, args);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            PessoaJuridicaVO entityInstance = (PessoaJuridicaVO)args.EntityInstance;
            // Both child controls receive the primary key of the nested Pessoa, not of the
            // PessoaJuridicaVO itself; the dependences handler saves their records against that
            // same Pessoa.
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = entityInstance.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = entityInstance.Pessoa.PrimaryKey;
            cadPessoaJuridica.txtCodigo.SetTextValue(entityInstance.Pessoa.Id);

            cadPessoaJuridica.FillForm(entityInstance);
        }

        /// <summary>
        /// Método executado antes de processar o evento de click do botão Salvar.
        /// Nesta sub-rotina, apenas são feitas as validações dos campos, não é necessário
        /// preencher ou validar a entidade
        /// </summary>
        /// <param name="args"></param>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            SpecificValidationEventArgs validationArgs = new SpecificValidationEventArgs();
            validationArgs.TabPanel = tabPessoa;
            // Selects the first tab before the main form is validated.
            validationArgs.TabPanel.ActiveTabIndex = 0;

            // Each failure cancels the save and returns at once, so one click reports at most one
            // problem, checked in this order: main form, then address, then phone.
            if (!cadPessoaJuridica.ValidateForm(validationArgs))
            {
                args.IsCanceled = true;
                return;
            }

            if (enderecoObrigatorio)
            {
                // A failing result carries a Message, shown as a notification, and a TabIndex,
                // which is made the active tab of tabPessoa; that panel is also assigned to the
                // master's MainTabPanel.
                HasPadraoResult resultado = cadPessoaEndereco.HasEnderecoPadrao();
                if (!resultado.Success)
                {
                    ValidationNotification notification = new ValidationNotification();
                    notification.Message = resultado.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    ControlUtils.ShowNotificationError(notification);
                    tabPessoa.ActiveIndex = resultado.TabIndex;
                    Master.MainTabPanel = tabPessoa;
                    args.IsCanceled = true;
                    return;
                }
            }

            if (telefoneObrigatorio)
            {
                // Reached only when the main form and the address check, if it is on, have passed;
                // failures are handled the same way as for the address.
                HasPadraoResult resultado = cadPessoaFone.HasFonePadrao();
                if (!resultado.Success)
                {
                    ValidationNotification notification = new ValidationNotification();
                    notification.Message = resultado.Message;
                    notification.ShowMassage = true;
                    notification.Bottom = -60;
                    ControlUtils.ShowNotificationError(notification);
                    tabPessoa.ActiveIndex = resultado.TabIndex;
                    Master.MainTabPanel = tabPessoa;
                    args.IsCanceled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Método executado após o evento de click do botão Salvar.
        /// Neste método estão sendo feitas as validações dos campos e também o preenchimento da entidade
        /// seguido do salvamento da informação, uma vez que a entidade principal necessita ser salva
        /// com uma chamada externa ao seu botão de salvar
        /// </summary>
        /// <param name="args"></param>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            PessoaJuridicaVO entityInstance = (PessoaJuridicaVO)args.EntityInstance;

            // FillEntity returns the entity to save, which may be a different object from
            // args.EntityInstance, so the returned reference is the one saved.
            entityInstance = cadPessoaJuridica.FillEntity(args.EntityManager, entityInstance, args.Operation);
            args.EntityManager.Save(entityInstance);
            // Set only after Save returns; if Save throws, this line is not reached.
            args.IsOperationOk = true;

            // A false result from PessoaEditada only shows a message box; the entity stays saved
            // and IsOperationOk stays true.
            if (!ConversaoBusiness.PessoaEditada(args.EntityManager, entityInstance.Pessoa, PageUtils.GetUsuarioLogado(this.Page)))
            {
                ControlUtils.ShowMessageBox("Log de conversão não atualizado.");
            }
        }
        /// <summary>
        /// Metódo que interceptará o salvamento das dependências do cadastro
        /// </summary>
        /// <param name="args"></param>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            // FatherEntity must be a PessoaJuridicaVO or the cast throws; the child records belong
            // to its Pessoa.
            PessoaVO pessoaVO = ((PessoaJuridicaVO)args.FatherEntity).Pessoa;

            // Addresses are saved before phones with the same EntityManager, and IsOperationOk is
            // set only if neither call throws.
            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoaVO);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoaVO);
            args.IsOperationOk = true;
        }

        #endregion

        #region Properties
        

        /// <summary>
        /// Casts Page.Master to WMCadastroOperacao so the page and its user controls can use its
        /// events and MainTabPanel; any other master type throws.
        /// </summary>
        public WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        #endregion
    }
}
