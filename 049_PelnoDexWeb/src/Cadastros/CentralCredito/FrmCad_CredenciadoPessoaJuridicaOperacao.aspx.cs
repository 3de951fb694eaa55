/*
 * Edits a credenciado that is a legal person by hooking handlers onto the WMCadastroOperacao
 * master and handing the person data to four user controls. The load handler turns off the
 * master's automatic fill and marks the save as manual, so filling, validating and saving all run
 * through the handlers here. Saving writes the legal person and the credenciado. The dependence
 * handler then saves addresses and phones under the Pessoa and users under the matching
 * CredenciadoVO.
 */
using System;

using Ext.Net;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.UserControls.Cadastros.Usuario;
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
    public partial class FrmCad_CredenciadoPessoaJuridicaOperacao : WPGenerica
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

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualFillEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            cadPessoaJuridica.Master = this.Master;
            // Routes the legal-person control's two events straight to the address and phone
            // controls' handlers, so those controls react whenever it raises them.
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;

            cadPessoaEndereco.Master = this.Master;
            cadPessoaFone.Master = this.Master;
            cadUsuario.Master = this.Master;

            Master.MainTabPanel = tabCredenciado;

            enderecoObrigatorio = true;

            telefoneObrigatorio = true;

        }

        /// <summary>
        /// Turning both automatic fills off and manual save on is what routes the work to the
        /// manual handlers below.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Parametriza saveform
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // Cria instâncias
            CredenciadoPessoaJuridicaVO credenciado = new CredenciadoPessoaJuridicaVO();

            // Preenche campos
            this.cadPessoaJuridica.OnLoad(this, args);
            this.cadPessoaJuridica.txtCodigo.SetDataColumn(() => credenciado.Id);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            CredenciadoPessoaJuridicaVO credenciado;
            // The cast throws if the master holds another entity type, and PessoaJuridica with its
            // Pessoa must be set or the key reads below throw NullReferenceException.
            credenciado = (CredenciadoPessoaJuridicaVO)args.EntityInstance;

            // Define filho
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = credenciado.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = credenciado.PessoaJuridica.Pessoa.PrimaryKey;
            // Users hang from the credenciado's own key, while addresses and phones hang from the
            // Pessoa's key.
            cadUsuario.FatherEntityKeyValuesSerialized = credenciado.PrimaryKey;

            // Preenche campos
            this.cadPessoaJuridica.FillForm(credenciado.PessoaJuridica);
            UserControlsExtension.SetTextValue(credenciado, this.cadPessoaJuridica.txtCodigo);
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            SpecificValidationEventArgs specificValidationEventArgs;

            specificValidationEventArgs = new SpecificValidationEventArgs();
            specificValidationEventArgs.TabPanel = this.tabCredenciado;
            specificValidationEventArgs.TabPanel.ActiveTabIndex = 0;

            // Checks stop at the first failure: legal-person fields, then default address (which
            // returns early), then default phone, so the address and phone errors never show
            // together.
            if (!this.cadPessoaJuridica.ValidateForm(specificValidationEventArgs))
                args.IsCanceled = true;
            else
            {
                if (this.enderecoObrigatorio)
                {
                    var result = this.cadPessoaEndereco.HasEnderecoPadrao();

                    if (!result.Success)
                    {
                        var notification = new UI.Validation.ValidationNotification(result.Message);
                        UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
                        this.tabCredenciado.ActiveTabIndex = result.TabIndex;
                        Master.MainTabPanel = this.tabCredenciado;
                        args.IsCanceled = true;
                        return;
                    }
                }
                if (this.telefoneObrigatorio)
                {
                    var result = this.cadPessoaFone.HasFonePadrao();

                    if (!result.Success)
                    {
                        var notification = new UI.Validation.ValidationNotification(result.Message);
                        UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
                        this.tabCredenciado.ActiveTabIndex = result.TabIndex;
                        Master.MainTabPanel = this.tabCredenciado;
                        args.IsCanceled = true;
                    }
                }

            }
        }


        /// <summary>
        /// On Insert, a new PessoaJuridicaVO with a new PessoaVO gives FillEntity a complete graph
        /// to write into; other operations reuse whatever PessoaJuridica the entity carries.
        /// </summary>
        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            CredenciadoPessoaJuridicaVO credenciado;
            credenciado = (CredenciadoPessoaJuridicaVO)args.EntityInstance;

            if (args.Operation.Equals(Operation.Insert))
            {
                credenciado.PessoaJuridica = new PessoaJuridicaVO();
                credenciado.PessoaJuridica.Pessoa = new PessoaVO();
            }

            // FillEntity's return replaces the reference, so the instance the control hands back
            // is the one saved.
            credenciado.PessoaJuridica = this.cadPessoaJuridica.FillEntity(args.EntityManager, credenciado.PessoaJuridica, args.Operation);

            args.EntityManager.Save(credenciado);
            args.IsOperationOk = true;
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            // Addresses and phones are saved against the Pessoa reached through the father entity,
            // then users against a CredenciadoVO loaded by the same Id.
            var credenciadoPessoaJuridica = (CredenciadoPessoaJuridicaVO)args.FatherEntity;
            var pessoa = credenciadoPessoaJuridica.PessoaJuridica.Pessoa;

            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa);

            var credenciado = new CredenciadoVO();
            // The throwaway instance anchors the criteria expression and is replaced by the query
            // result; the match is Id equal to the legal-person credenciado's Id.
            credenciado = EntityUtils.GetEntityByCriteria<CredenciadoVO>(args.EntityManager, credenciado, DetachedCriteria.New(() => credenciado.Id == credenciadoPessoaJuridica.Id));
            cadUsuario.SaveEntity(args.EntityManager, credenciado);

            args.IsOperationOk = true;
        }
  
        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
        
    }
}
