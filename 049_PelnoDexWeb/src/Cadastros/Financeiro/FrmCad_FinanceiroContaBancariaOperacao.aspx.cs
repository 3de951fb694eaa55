/*
 * Manages the registration form for a bank account entity (FinanceiroContaBancariaVO), including
 * the legal person that owns it, that person's addresses and phones, and the settings for an
 * online Pix service. Page_Load subscribes to the master page's events. On form load the controls
 * are bound to entity properties, with automatic fill and save turned off, so the manual fill and
 * save handlers copy every value themselves. Validation stops at the first failing rule. The
 * dependences handler saves the address and phone children against the person on the saved
 * account. Certificate files are uploaded into hidden fields as base64 and are zipped into the
 * entity on save. A separate button creates a client and then an account on the Pix service and
 * writes the returned identifiers into text boxes.
 */
namespace PelnoDex.Web.Cadastros.Financeiro
{
    using System;
    using System.Linq;
    using System.Web.UI.WebControls;
    using Ext.Net;

    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Base.Utils;
    using PelnoDex.Business.Cadastros.Financeiro;
    using PelnoDex.Business.Cadastros.Sistema;
    using PelnoDex.Business.Services.Pessoa.Results;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
    using Veltatec.Data.Framework.Criteria;
    using PelnoDex.Web.Helpers;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using PelnoDex.Web.UI.Validation;
    using PelnoDex.Web.Util;

    public partial class FrmCad_FinanceiroContaBancariaOperacao : PelnoDex.Web.Gui.Web.Pages.WPCadastroOperacao
    {
        #region Properties

        /// <summary>
        /// Hides the base Master with the typed master page, so its events can be subscribed to
        /// directly. The direct cast throws if the page runs under a different master type.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        #endregion

        #region Page Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs before any subscription. Page_Load runs on every request, so
            // these handlers are attached again for each postback.
            base.Page_Load(sender, e);
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
            Master.OnManualFillForm += new PelnoDex.Web.Delegates.ManualOperationEventHandler(this.Master_OnManualFillForm);
            Master.OnManualSaveEntity += new PelnoDex.Web.Delegates.ManualOperationEventHandler(this.Master_OnManualSaveEntity);
            Master.OnValidateFormFields += new PelnoDex.Web.Delegates.ValidateFormFieldsEventHandler(this.Master_OnValidateFormFields);
            Master.OnSaveEntityDependences += new PelnoDex.Web.Delegates.EntityDependencesEventHandler(this.Master_SaveEntityDependences);

            // The sub-controls share this page's master. The legal-person control's two fill
            // events are forwarded to the address and phone controls' own fill methods.
            cadPessoaJuridica.Master = this.Master;
            cadPessoaJuridica.FillConsultaPessoaEndereco += this.cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += this.cadPessoaFone.FillConsultaPessoaTelefone;

            this.cadPessoaEndereco.Master = this.Master;
            this.cadPessoaFone.Master = this.Master;
            // Gives the legal-person control direct references to the address and phone controls
            // it works with.
            cadPessoaJuridica.ControlePessoaEndereco = cadPessoaEndereco;
            cadPessoaJuridica.ControlePessoaFone = cadPessoaFone;

            // Server-side direct events: picking a file stores it in a hidden field, and the
            // button sets up the Pix service.
            fileUploadCertificadoPixApi.DirectEvents.FileSelected.Event += FileUploadCertificadoPixApi_FileSelected_Event;
            fileUploadCertificadoChavePrivadaPixApi.DirectEvents.FileSelected.Event += FileUploadCertificadoChavePrivadaPixApi_FileSelected_Event;
            btnGravarServidorPixApi.DirectClick += BtnGravarServidorPixApi_DirectClick;
            // The clear button first asks a yes/no question, using its tooltip text in lower case.
            // The answer reaches the named direct method as its bool argument.
            btnLimparHiddenCertificadoPixApi.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", $"Deseja realmente {btnLimparHiddenCertificadoPixApiToolTip.Html.ToLower()}?", BtnLimparHiddenCertificadoPixApi_Click);
            btnLimparHiddenCertificadoChavePrivadaPixApi.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", $"Deseja realmente {btnLimparHiddenCertificadoChavePrivadaPixApiToolTip.Html.ToLower()}?", BtnLimparHiddenCertificadoChavePrivadaPixApi_Click);
        }

        private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
        {
            // With automatic filling turned off in both directions and manual save turned on, the
            // master relies on Master_OnManualFillForm and Master_OnManualSaveEntity for all
            // mapping between form and entity.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;
            // This instance is used only inside the lambdas passed to SetDataColumn.
            FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();

            // The legal-person control loads before its code field is bound to the nested path
            // PessoaJuridica.Pessoa.Id.
            cadPessoaJuridica.OnLoad(this, args);
            cadPessoaJuridica.txtCodigo.SetDataColumn(() => contaBancaria.PessoaJuridica.Pessoa.Id);

            this.txtCodigo.SetDataColumn(() => contaBancaria.Id);
            this.txtDescricao.SetDataColumn(() => contaBancaria.Descricao);

            this.txtBanco.SetDataColumn(() => contaBancaria.Banco);
            // The search field shows the chosen record's description in txtBancoDescricao. Its
            // trigger click and special keys open the lookup page set in ConsultaUrl.
            this.txtBanco.DefaultTextControl = this.txtBancoDescricao;
            this.txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBanco.aspx";
            this.txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtEmpresa.SetDataColumn(() => contaBancaria.Empresa);
            this.txtEmpresa.DefaultTextControl = this.txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtAgencia.SetDataColumn(() => contaBancaria.Agencia);
            this.txtConta.SetDataColumn(() => contaBancaria.NumeroConta);
            this.txtOperacaoConta.SetDataColumn(() => contaBancaria.OperacaoConta);
            this.txtChavePix.SetDataColumn(() => contaBancaria.ChavePix);
            this.txtChavePixQrCode.SetDataColumn(() => contaBancaria.ChavePixQrCode);
            this.chkChavePixPadrao.SetDataColumn(() => contaBancaria.ChavePixPadrao);
            this.chkGeraQrCodeEstaticoPix.SetDataColumn(() => contaBancaria.GeraQrCodeEstaticoPix);
            this.chkAnaliseSaldo.SetDataColumn(() => contaBancaria.AnaliseSaldo);
            this.chkAtivo.SetDataColumn(() => contaBancaria.Ativo);

            // The certificate password and the two certificate files get no data column. They are
            // mapped by hand in fill and save because they are stored encrypted or zipped.
            this.txtChavePixApi.SetDataColumn(() => contaBancaria.ChavePixApi);
            this.txtClientIdPixApi.SetDataColumn(() => contaBancaria.ClientIdPixApi);
            this.txtClientKeyPixApi.SetDataColumn(() => contaBancaria.ClientKeyPixApi);
            this.txtClientSecretIdPixApi.SetDataColumn(() => contaBancaria.ClientSecretIdPixApi);
            this.txtIdeClientPixApi.SetDataColumn(() => contaBancaria.IdeClientPixApi);
            this.txtIdeAccountPixApi.SetDataColumn(() => contaBancaria.IdeAccountPixApi);
            this.chkPermitirApenasPixApi.SetDataColumn(() => contaBancaria.PermitirApenasPixApi);
        }

        private void Master_OnManualFillForm(PelnoDex.Web.Arguments.ManualOperationEventArgs args)
        {
            FinanceiroContaBancariaVO contaBancaria = (FinanceiroContaBancariaVO)args.EntityInstance;

            // The legal-person control is filled even when PessoaJuridica is null. The parent key
            // below is set only when a legal person exists.
            cadPessoaJuridica.FillForm(contaBancaria.PessoaJuridica);

            if (contaBancaria.PessoaJuridica != null)
            {
                // The Pessoa's serialized primary key becomes the parent key that the address and
                // phone controls use for their own records.
                cadPessoaEndereco.FatherEntityKeyValuesSerialized = contaBancaria.PessoaJuridica.Pessoa.PrimaryKey;
                cadPessoaFone.FatherEntityKeyValuesSerialized = contaBancaria.PessoaJuridica.Pessoa.PrimaryKey;
            }

            this.txtCodigo.SetTextValue(contaBancaria.Id);
            this.txtDescricao.SetTextValue(contaBancaria.Descricao);
            this.txtBanco.SetTextValue(contaBancaria.Banco);
            this.txtEmpresa.SetTextValue(contaBancaria.Empresa);
            this.txtAgencia.SetTextValue(contaBancaria.Agencia);
            this.txtConta.SetTextValue(contaBancaria.NumeroConta);
            this.txtOperacaoConta.SetTextValue(contaBancaria.OperacaoConta);
            this.txtChavePix.SetTextValue(contaBancaria.ChavePix);
            this.txtChavePixQrCode.SetTextValue(contaBancaria.ChavePixQrCode);
            this.chkChavePixPadrao.Checked = contaBancaria.ChavePixPadrao;
            this.chkGeraQrCodeEstaticoPix.Checked = contaBancaria.GeraQrCodeEstaticoPix;
            this.chkAnaliseSaldo.Checked = contaBancaria.AnaliseSaldo;
            this.chkAtivo.Checked = contaBancaria.Ativo;

            this.txtChavePixApi.SetTextValue(contaBancaria.ChavePixApi);
            this.txtClientIdPixApi.SetTextValue(contaBancaria.ClientIdPixApi);
            this.txtClientKeyPixApi.SetTextValue(contaBancaria.ClientKeyPixApi);
            this.txtClientSecretIdPixApi.SetTextValue(contaBancaria.ClientSecretIdPixApi);
            this.txtIdeClientPixApi.SetTextValue(contaBancaria.IdeClientPixApi);
            this.txtIdeAccountPixApi.SetTextValue(contaBancaria.IdeAccountPixApi);
            // The password is stored encrypted and is decrypted for display. A null value stays
            // null.
            this.txtCertificadoSenhaPixApi.Text = contaBancaria.CertificadoSenhaPixApi == null ? null : EncryptUtils.Decrypt(contaBancaria.CertificadoSenhaPixApi);
            // The certificate bytes are stored zipped. They are turned back into base64 in the
            // hidden field, the same form a fresh upload leaves there, so save can handle both
            // cases the same way.
            this.hiddenCertificadoPixApi.StatelessValue = contaBancaria.CertificadoPixApi == null ? null : PelnoDex.Web.Util.PelnoDexCompressUtils.GetBase64StringFromZipedBytes(contaBancaria.CertificadoPixApi);
            this.hiddenCertificadoChavePrivadaPixApi.StatelessValue = contaBancaria.CertificadoChavePrivadaPixApi == null ? null : PelnoDex.Web.Util.PelnoDexCompressUtils.GetBase64StringFromZipedBytes(contaBancaria.CertificadoChavePrivadaPixApi);
            this.chkPermitirApenasPixApi.Checked = contaBancaria.PermitirApenasPixApi;
        }

        private void Master_OnManualSaveEntity(PelnoDex.Web.Arguments.ManualOperationEventArgs args)
        {
            FinanceiroContaBancariaVO contaBancaria = (FinanceiroContaBancariaVO)args.EntityInstance;

            // An insert, or an update whose account has no legal person yet, gets a new
            // PessoaJuridica with an empty Pessoa, so FillEntity always receives an object to
            // fill.
            if (args.Operation.Equals(Operation.Insert) || contaBancaria.PessoaJuridica is null)
            {
                contaBancaria.PessoaJuridica = new PessoaJuridicaVO()
                {
                    Pessoa = new PessoaVO(),
                };
            }

            // The returned PessoaJuridica replaces the reference held by the account.
            contaBancaria.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, contaBancaria.PessoaJuridica, args.Operation);

            // Each SetEntityValue uses the data column bound in Master_OnFrmLoad. txtCodigo is not
            // copied back, so the Id comes from the entity instance itself.
            contaBancaria.SetEntityValue(this.txtDescricao);
            contaBancaria.SetEntityValue(this.txtBanco);
            contaBancaria.SetEntityValue(this.txtEmpresa);
            contaBancaria.SetEntityValue(this.txtAgencia);
            contaBancaria.SetEntityValue(this.txtConta);
            contaBancaria.SetEntityValue(this.txtOperacaoConta);
            contaBancaria.SetEntityValue(this.txtChavePix);
            contaBancaria.SetEntityValue(this.txtChavePixQrCode);
            contaBancaria.SetEntityValue(this.chkChavePixPadrao);
            contaBancaria.SetEntityValue(this.chkGeraQrCodeEstaticoPix);
            contaBancaria.SetEntityValue(this.chkAnaliseSaldo);
            contaBancaria.SetEntityValue(this.chkAtivo);

            contaBancaria.SetEntityValue(this.txtChavePixApi);
            contaBancaria.SetEntityValue(this.txtClientIdPixApi);
            contaBancaria.SetEntityValue(this.txtClientKeyPixApi);
            contaBancaria.SetEntityValue(this.txtClientSecretIdPixApi);
            contaBancaria.SetEntityValue(this.txtIdeClientPixApi);
            contaBancaria.SetEntityValue(this.txtIdeAccountPixApi);
            contaBancaria.SetEntityValue(this.chkPermitirApenasPixApi);
            // This reverses the fill step. The password text is encrypted, and each hidden base64
            // value is decoded to bytes and then zipped.
            contaBancaria.CertificadoSenhaPixApi = EncryptUtils.Encrypt(this.txtCertificadoSenhaPixApi.Text);
            contaBancaria.CertificadoPixApi = CompressUtils.Zip(PajetNetControUtils.GetBytesFromBase64String(this.hiddenCertificadoPixApi));
            contaBancaria.CertificadoChavePrivadaPixApi = CompressUtils.Zip(PajetNetControUtils.GetBytesFromBase64String(this.hiddenCertificadoChavePrivadaPixApi));

            // Setting IsOperationOk after Save tells the master that the manual save succeeded.
            args.EntityManager.Save(contaBancaria);
            args.IsOperationOk = true;
        }

        void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // The rules are checked in order and only the first failure is reported. For example,
            // with both agency and account empty, only the Agência message appears. Each failing
            // branch sets IsCanceled.
            if (txtAgencia.Text.IsEmpty())
            {
                args.IsCanceled = true;
                ControlUtils.ShowMessageBox("O campo Agência deve ser preenchido.");
            }
            else if (txtConta.Text.IsEmpty())
            {
                args.IsCanceled = true;
                ControlUtils.ShowMessageBox("O campo Número da Conta deve ser preenchido.");
            }
            else
            {
                // The address and phone controls must each report a default entry. Phones are
                // checked only after addresses pass.
                HasPadraoResult result = cadPessoaEndereco.HasEnderecoPadrao();
                if (result.Success == false)
                {
                    // Shows the message as a notification and switches tabConta to the tab given
                    // by the panel's TabIndex.
                    ValidationTab(result.Message);
                    ValidateTabFocus(pnlEndereco.TabIndex);
                    args.IsCanceled = true;
                }
                else
                {
                    result = cadPessoaFone.HasFonePadrao();
                    if (result.Success == false)
                    {
                        ValidationTab(result.Message);
                        ValidateTabFocus(pnlFone.TabIndex);
                        args.IsCanceled = true;
                    }
                }
            }
        }

        private void Master_SaveEntityDependences(PelnoDex.Web.Arguments.EntityDependencesEventArgs args)
        {
            // The father entity is cast to the account, and its PessoaJuridica and Pessoa are
            // dereferenced without a null check. Both address and phone children are saved against
            // that Pessoa.
            PessoaVO pessoa = ((FinanceiroContaBancariaVO)args.FatherEntity).PessoaJuridica.Pessoa;

            cadPessoaEndereco.SaveEntity(args.EntityManager, pessoa);
            cadPessoaFone.SaveEntity(args.EntityManager, pessoa);

            args.IsOperationOk = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds an error notification with the given message, placed with a Bottom offset of -60.
        /// </summary>
        static void ValidationTab(string pMessage)
        {
            ValidationNotification vNotify = new ValidationNotification();
            vNotify.Message = pMessage;
            vNotify.ShowMassage = true;
            vNotify.Bottom = -60;
            ControlUtils.ShowNotificationError(vNotify);
        }

        /// <summary>
        /// Selects the tab at the given index and hands tabConta to the master as its main tab
        /// panel.
        /// </summary>
        protected void ValidateTabFocus(int index)
        {
            this.tabConta.ActiveTabIndex = index;
            Master.MainTabPanel = this.tabConta;
        }

        #endregion

        #region Direct methods

        /// <summary>
        /// Reads the posted file's bytes, passing along the event's success flag, and encodes them
        /// as base64. An empty byte array gives an empty string.
        /// </summary>
        private string GetBase64FromFileUploadField(PFileUploadField fileUpload, bool success)
        {
            byte[] data = fileUpload.GetPostedPostedFileAsBytes(success);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Keeps the chosen certificate as base64 in the hidden field until the form is saved. Any
        /// error is shown to the user instead of propagating.
        /// </summary>
        private void FileUploadCertificadoPixApi_FileSelected_Event(object sender, DirectEventArgs e)
        {
            try
            {
                PFileUploadField fileUpload = (PFileUploadField)sender;
                string value = GetBase64FromFileUploadField(fileUpload, e.Success);

                hiddenCertificadoPixApi.StatelessValue = value;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Same flow as the certificate upload, but for the private key file and its hidden field.
        /// </summary>
        private void FileUploadCertificadoChavePrivadaPixApi_FileSelected_Event(object sender, DirectEventArgs e)
        {
            try
            {
                PFileUploadField fileUpload = (PFileUploadField)sender;
                string value = GetBase64FromFileUploadField(fileUpload, e.Success);

                hiddenCertificadoChavePrivadaPixApi.StatelessValue = value;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Runs as a client-callable direct method under the page namespace and masks the page
        /// while it runs. A false value means the user answered No.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Financeiro")]
        public void BtnLimparHiddenCertificadoPixApi_Click(bool value)
        {
            try
            {
                if (value == false)
                {
                    return;
                }
                // Clears both the hidden value and the upload field tied to it, so the next save
                // zips an empty certificate value.
                hiddenCertificadoPixApi.ClearDataFromFileUploadFieldAssociated(fileUploadCertificadoPixApi);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Same confirmation flow as the certificate clear, applied to the private key's hidden
        /// field and upload field.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Financeiro")]
        public void BtnLimparHiddenCertificadoChavePrivadaPixApi_Click(bool value)
        {
            try
            {
                if (value == false)
                {
                    return;
                }
                hiddenCertificadoChavePrivadaPixApi.ClearDataFromFileUploadFieldAssociated(fileUploadCertificadoChavePrivadaPixApi);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Validation failures are thrown as InvalidOperationException and shown by the catch
        /// below. The returned identifiers are only written to the text boxes, and they reach the
        /// entity when the form is next saved.
        /// </summary>
        private void BtnGravarServidorPixApi_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {   
                // This instance exists only so the expression can name Id. It is then replaced by
                // the entity resolved from txtBanco, and a null result stops the flow with a
                // message.
                FinanceiroBancoVO banco = new FinanceiroBancoVO();
                banco = this.txtBanco.GetEntity<FinanceiroBancoVO>(ExpressionList.New(() => banco.Id));
                if (banco is null)
                {
                    throw new InvalidOperationException("É necessário informar o Banco.");
                }
                // Trimming first means a key made only of spaces is rejected.
                if (txtChavePixApi.Text.Trim().Length == 0)
                {
                    throw new InvalidOperationException("É necessário informar a Chave Pix.");
                }

                // Only the certificate is required here. The private key value is passed on even
                // when it is empty.
                var certificadoBase64 = hiddenCertificadoPixApi.GetValueAsString();
                if (string.IsNullOrEmpty(certificadoBase64))
                {
                    throw new InvalidOperationException("É necessário selecionar um certificado.");
                }
                #region Obter CNPJ

                // The CNPJ comes from the company logged into the session, not from the txtEmpresa
                // field on the form.
                double empresaId = (double)PageUtils.GetEmpresaLogada(this.Page).Id.Value;
                string cnpj = EmpresaBusiness.GetCnpj(empresaId);
                if (string.IsNullOrEmpty(cnpj))
                {
                    throw new InvalidOperationException($"Falha ao obter CNPJ da empresa '{empresaId}'.");
                }
                #endregion

                #region Client

                // TaskUtils.Run yields the async call's result, so ideClient is ready before
                // account creation, which needs it as an argument.
                var ideClient = TaskUtils.Run(async () =>
                {
                    return await VeltatecApiPixHelper.CriarClient(cnpj);
                });
                txtIdeClientPixApi.Text = ideClient;
                #endregion

                #region Account

                // Values are read from the form at click time. The password is taken as typed, not
                // from the entity's encrypted value.
                string chavePix = txtChavePixApi.Text;
                double bancoId = (double)banco.Id.Value;
                string clientId = txtClientIdPixApi.Text;
                string clientKey = txtClientKeyPixApi.Text;
                string clientSecretId = txtClientSecretIdPixApi.Text;
                string certificadoSenha = txtCertificadoSenhaPixApi.Text;
                string certificadoChavePrivadaBase64 = hiddenCertificadoChavePrivadaPixApi.GetValueAsString();
                
                var ideAccount = TaskUtils.Run(async () => 
                {
                    return await VeltatecApiPixHelper.CriarAccount(
                        cnpj, ideClient, bancoId, chavePix, clientId, clientKey, clientSecretId, 
                        certificadoBase64, certificadoChavePrivadaBase64, certificadoSenha);
                });
                txtIdeAccountPixApi.Text = ideAccount;
                #endregion

                // Success is reported only after both the client and the account calls have
                // returned.
                ControlUtils.ShowNotification("Serviço de Pix Online configurado com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        #endregion
    }
}
