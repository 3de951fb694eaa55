/*
 * Edit page for an individual accredited person that replaces the master page's automatic fill and
 * save with its own handlers. Page_Load subscribes those handlers and links the person, address,
 * phone and user controls, passing the address and phone controls into the person control. When
 * the form is filled, the address and phone controls are keyed by the person's key and the user
 * control by the accredited record's own key. Validation checks the person fields, the default
 * address and the default phone. The manual save stores the record with its person, and the
 * dependency save attaches addresses, phones and the web user to the entities it receives.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Validation;

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    /// <summary>
    /// Classe de cadastro de credenciado de pessoa fisica
    /// </summary>
    public partial class FrmCad_CredenciadoPessoaFisicaOperacao : WPGenerica
    {
        #region Atributos

        #region Informacoes

        /// <summary>
        /// When true, validation cancels the save unless the address control reports a default
        /// address. Page_Load sets it to true on every request.
        /// </summary>
        private bool enderecoObrigatorio;
        /// <summary>
        /// When true, validation cancels the save unless the phone control reports a default phone.
        /// Page_Load also sets it on every request.
        /// </summary>
        private bool telefoneObrigatorio;

        #endregion Informacoes

        #endregion

        #region Métodos Protegidos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Event subscriptions do not survive between requests, so they are attached again on
            // every load, postbacks included.
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;

            // Each child control needs the master page. The person control also forwards its
            // lookups of existing address and phone data to those two controls.
            cadPessoaFisica.Master = Master;
            cadPessoaFisica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaFisica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            // Lets the person control ask whether the chosen person already has an accredited
            // record.
            cadPessoaFisica.FatherEntityAlreadyExists += cadPessoaFisica_FatherEntityAlreadyExists;
            cadPessoaEndereco.Master = Master;
            cadPessoaFone.Master = Master;
            cadUsuario.Master = Master;
            cadPessoaFisica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaFisica.ControlePessoaFone = cadPessoaFone;

            Master.MainTabPanel = tabCredenciado;

            enderecoObrigatorio = true;
            telefoneObrigatorio = true;
        }

        #endregion

        #region Métodos Private

        /// <summary>
        /// Returns true when a CredenciadoPessoaFisicaVO whose person Id equals pessoa.Id exists.
        /// Only its Id is fetched, and a null lookup result means there is none.
        /// </summary>
        private bool cadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
        {
            // This instance only gives the lambdas a variable to name; the query result replaces
            // it.
            CredenciadoPessoaFisicaVO credenciado = new CredenciadoPessoaFisicaVO();

            credenciado = (CredenciadoPessoaFisicaVO)EntityUtils.GetEntityByCriteria(credenciado,
                 ExpressionList.New(() => credenciado.Id),
                 DetachedCriteria.New(() => credenciado.PessoaFisica.Pessoa.Id == pessoa.Id));

            return (credenciado != null);
        }

        /// <summary>
        /// Turns off automatic entity and form filling and enables manual save, so the fill and
        /// save handlers below do that work. The person control's code box is then bound to the
        /// accredited record's Id instead of the person's.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            CredenciadoPessoaFisicaVO credenciado = new CredenciadoPessoaFisicaVO();

            // The person control configures its own fields from the same load arguments.
            cadPessoaFisica.OnLoad(this, args);
            cadPessoaFisica.txtCodigo.SetDataColumn(() => credenciado.Id);
        }

        /// <summary>
        /// The code box takes its value from the record last, after the person fields have been
        /// filled.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            CredenciadoPessoaFisicaVO credenciado = (CredenciadoPessoaFisicaVO)args.EntityInstance;
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = credenciado.PessoaFisica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = credenciado.PessoaFisica.Pessoa.PrimaryKey;
            cadUsuario.FatherEntityKeyValuesSerialized = credenciado.PrimaryKey;

            cadPessoaFisica.FillForm(credenciado.PessoaFisica);
            credenciado.SetTextValue(cadPessoaFisica.txtCodigo);
        }

        /// <summary>
        /// Checks stop at the first failure: person fields, then the default address, then the
        /// default phone. Any failure sets IsCanceled.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            SpecificValidationEventArgs evtArgs = new SpecificValidationEventArgs();
            evtArgs.TabPanel = tabCredenciado;
            // The first tab is made active before the person fields are validated.
            evtArgs.TabPanel.ActiveTabIndex = 0;

            if (!cadPessoaFisica.ValidateForm(evtArgs))
            {
                args.IsCanceled = true;
                return;
            }

            if (enderecoObrigatorio)
            {
                // On failure, the result carries the message to show and the tab index to switch
                // to.
                HasPadraoResult endereco = cadPessoaEndereco.HasEnderecoPadrao();

                if (!endereco.Success)
                {
                    ValidationNotification msgValidation = new ValidationNotification(endereco.Message);
                    ControlUtils.ShowNotificationError(msgValidation);
                    tabCredenciado.ActiveTabIndex = endereco.TabIndex;
                    // MainTabPanel is assigned again after the active tab changes.
                    Master.MainTabPanel = tabCredenciado;
                    args.IsCanceled = true;
                    return;
                }
            }

            if (telefoneObrigatorio)
            {
                HasPadraoResult telefone = cadPessoaFone.HasFonePadrao();

                if (!telefone.Success)
                {
                    ValidationNotification msgValidation = new ValidationNotification(telefone.Message);
                    ControlUtils.ShowNotificationError(msgValidation);
                    tabCredenciado.ActiveTabIndex = telefone.TabIndex;
                    Master.MainTabPanel = tabCredenciado;
                    args.IsCanceled = true;
                }
            }
        }

        /// <summary>
        /// On insert, the record gets a new PessoaFisicaVO holding an empty PessoaVO for the person
        /// control to fill. On update, the existing PessoaFisica is filled. The object that
        /// FillEntity returns replaces the property before the record is saved through the shared
        /// entity manager.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            CredenciadoPessoaFisicaVO credenciado = (CredenciadoPessoaFisicaVO)args.EntityInstance;

            if (args.Operation.Equals(Operation.Insert))
            {
                credenciado.PessoaFisica = new PessoaFisicaVO { Pessoa = new PessoaVO() };
            }

            credenciado.PessoaFisica = cadPessoaFisica.FillEntity(args.EntityManager, credenciado.PessoaFisica, args.Operation);
            args.EntityManager.Save(credenciado);
            args.IsOperationOk = true;
        }       

        /// <summary>
        /// Addresses and phones are saved against the father entity's person. The base
        /// CredenciadoVO with the same Id is then loaded through the same entity manager, and the
        /// web user is saved against it. For example, a record with Id 7 links its user to
        /// CredenciadoVO 7.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            CredenciadoPessoaFisicaVO credenciadoPessoaFisica = (CredenciadoPessoaFisicaVO)args.FatherEntity;

            PessoaVO pessoa = credenciadoPessoaFisica.PessoaFisica.Pessoa;

            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa);

            CredenciadoVO credenciado = new CredenciadoVO();

            credenciado = (CredenciadoVO)EntityUtils.GetEntityByCriteria(args.EntityManager, credenciado,
                DetachedCriteria.New(() => credenciado.Id == credenciadoPessoaFisica.Id));

            cadUsuario.SaveEntity(args.EntityManager, credenciado);

            args.IsOperationOk = true;
        }

        #endregion

        #region Propriedade

        public new WMCadastroOperacao Master
        {
            get
            {
                return (WMCadastroOperacao)base.Master;
            }
        }

        #endregion
    }
}
