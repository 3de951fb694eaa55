/*
 * Company create and edit form built from shared person user controls: legal-person data,
 * addresses, phones and e-mails, plus a logo upload. Page_Load wires the page to events of the
 * operation master. OnFrmLoad turns off automatic form and entity filling. OnManualFillForm then
 * loads the company into the controls, and OnManualSaveEntity builds and saves it.
 * OnValidateFormFields enforces a default address and a default phone before saving.
 * OnSaveEntityDependences saves the child address, phone and e-mail records through the same
 * EntityManager. In edit mode an extra toolbar button downloads the stored contract text as a
 * file.
 */
using System;
using System.IO;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Validation;
using Ext.Net;

namespace PelnoDex.Web.Cadastros.Empresa
{
    public partial class FrmCad_EmpresaOperacao : WPGenerica
    {
        /// <summary>
        /// Both flags are set to true on every load, so a default address and a default phone are
        /// always required.
        /// </summary>
        private bool enderecoObrigatorio;
        private bool telefoneObrigatorio;
        #region Carga

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualFillEntity;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
            Master.AfterConfigureButtons += Master_AfterConfigureButtons;

            // Child controls get the master, and the legal-person control forwards its fill events
            // to the address, phone and e-mail grids, so loading a person also fills those lists.
            cadPessoaJuridica.Master = Master;
            cadPessoaJuridica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
            cadPessoaJuridica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
            cadPessoaJuridica.FillConsultaPessoaEmail += cadPessoaEmail.FillConsultaPessoaEmail;

            cadPessoaEndereco.Master = Master;
            cadPessoaFone.Master = Master;
            cadPessoaEmail.Master = Master;

            txtLogoFileUpload.AcceptTypes = "image/*";
            Master.MainTabPanel = tabEmpresa;
            enderecoObrigatorio = true;
            telefoneObrigatorio = true;
        }

        private void Master_AfterConfigureButtons(ConfigureButtonsEventArgs args)
        {
            var operacao = Request.QueryString["Operacao"];
            // The button is added only when the Operacao query value maps to Editar; on insert
            // there is no stored contract to download yet.
            if(operacao != null && operacao.GetEnumByValue<OperacaoTipoEnum>() == OperacaoTipoEnum.Editar)
            {
                var button = new PButton
                {
                    ID = "btnBaixarContrato",
                    Text = "Baixar Contrato",
                    IconCls = "css-class-icon-Download"
                };
                button.DirectEvents.Click.Event += btnBaixarContrato_Click;
                // Marked as upload so the direct event posts as a full form submit, which lets
                // BaixarContrato write a file to the response instead of an Ext.Net JSON reply.
                button.DirectEvents.Click.IsUpload = true;

                args.Toolbar.Items.Add(button);
            }
        }

        private void btnBaixarContrato_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (Request.QueryString["EntityKeyValues"] == null)
                {
                    throw new Exception("Chave de empresa não localizada.");
                }

                // The key in the query string is encrypted and must be decrypted before it can
                // build the key criteria.
                var entityKeyValues = Request.QueryString["EntityKeyValues"].Decrypt();

                var entityInstance = new EmpresaVO();
                // Only Id, Contrato and the related NomeRazao are loaded, which is all
                // BaixarContrato uses.
                var empresa = EntityUtils.GetEntityByCriteria<EmpresaVO>(entityInstance, ExpressionList.New(() => entityInstance.Id, () => entityInstance.Contrato, () => entityInstance.PessoaJuridica.Pessoa.NomeRazao), DetachedCriteria.NewFromKeys(entityInstance, entityKeyValues));

                BaixarContrato(empresa);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing key, is shown as an error notification instead
                // of a download.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void BaixarContrato(EmpresaVO empresa)
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms);
            // WriteLine appends a line terminator after the contract text, and StreamWriter
            // encodes it as UTF-8 by default.
            sw.WriteLine(empresa.Contrato);
            sw.Flush();
            byte[] fileData = ms.ToArray();
            ms.Close();
            
            // Spaces in the company name become underscores, for example "Acme Ltda" gives
            // "Acme_Ltda.ecg".
            string fileName = $"{empresa.PessoaJuridica.Pessoa.NomeRazao.Replace(" ", "_")}.ecg";

            Response.Clear();
            Response.AddHeader("content-disposition", $"attachment; filename={fileName}");
            Response.BinaryWrite(fileData);
            Response.ContentType = "application/octet-stream";
            Response.End();
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic fill off and manual save on, loading and saving go only through
            // Master_OnManualFillForm and Master_OnManualFillEntity.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            var empresa = new EmpresaVO();              

            cadPessoaJuridica.OnLoad(this,args);

            // The legal-person control's code field is bound to EmpresaVO.Id, so the key shown is
            // the company's own id.
            cadPessoaJuridica.txtCodigo.SetDataColumn(() => empresa.Id);
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var instanceForm = (EmpresaVO)args.EntityInstance;

            // The three child grids are keyed by the person's primary key, not the company's.
            cadPessoaEndereco.FatherEntityKeyValuesSerialized = instanceForm.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaFone.FatherEntityKeyValuesSerialized = instanceForm.PessoaJuridica.Pessoa.PrimaryKey;
            cadPessoaEmail.entityDependenciesGrid.FatherEntityKeyValuesSerialized = instanceForm.PessoaJuridica.Pessoa.PrimaryKey;

            // PessoaJuridica is reloaded by its keys so the form gets the full legal-person entity
            // before FillForm.
            instanceForm.PessoaJuridica = EntityUtils.GetEntityByKeys<PessoaJuridicaVO>(instanceForm.PessoaJuridica, instanceForm.PessoaJuridica.PrimaryKey);

            if (instanceForm.LogoImage != null)
            {
                // The stored bytes are shown as a data URL declared as PNG, whatever the original
                // image format was.
                imgLogo.ImageUrl = "data:image/png;base64," + Convert.ToBase64String(instanceForm.LogoImage);

                // The hidden flag marks that a logo exists, so a save without a new upload keeps
                // it.
                hiddenHasLogo.StatelessValue = "1";
            }
            
            cadPessoaJuridica.FillForm(instanceForm.PessoaJuridica);
        }

        private void Master_OnManualFillEntity(ManualOperationEventArgs args)
        {
            //Form
            var instanceForm = (EmpresaVO)args.EntityInstance;

            if (args.Operation.Equals(Operation.Insert))
            {
                // On insert the company has no legal person yet, so an empty one with an empty
                // PessoaVO is created for FillEntity to fill.
                instanceForm.PessoaJuridica = new PessoaJuridicaVO {Pessoa = new PessoaVO()};
            }

            instanceForm.PessoaJuridica = cadPessoaJuridica.FillEntity(args.EntityManager, instanceForm.PessoaJuridica, args.Operation);

            if (txtLogoFileUpload.HasFile)
            {
                // An upload is accepted only when its content type starts with "image"; anything
                // else aborts the save with an exception.
                if (txtLogoFileUpload.PostedFile.ContentType.StartsWith("image"))
                {
                    instanceForm.LogoImage = StreamUtils.GetBytes(txtLogoFileUpload.PostedFile.InputStream);
                }
                else
                {
                    throw new Exception("Não é possível salvar arquivos que não são imagens.");
                }
            }
            else
            {
                // With no upload, an empty hidden flag clears the logo; a non-empty flag leaves
                // LogoImage as already loaded.
                if (hiddenHasLogo.StatelessValue.FormatString().IsEmpty())
                {
                    instanceForm.LogoImage = null;
                }
            }
            
            args.EntityManager.Save(instanceForm);
            
            // Setting IsOperationOk tells the master that the manual save succeeded.
            args.IsOperationOk = true;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            if (enderecoObrigatorio)
            {
                // The result carries a success flag, a message and the tab index of the failing
                // control.
                var hasPadrao = cadPessoaEndereco.HasEnderecoPadrao();
                if (!hasPadrao.Success)
                {
                    ValidationNotification n = new ValidationNotification();
                    n.Message = hasPadrao.Message;
                    n.ShowMassage = true;
                    n.Bottom = -60;

                    ControlUtils.ShowNotificationError(n);

                    // The tab holding the missing data is opened, and the save is cancelled.
                    tabEmpresa.ActiveTabIndex = hasPadrao.TabIndex;
                    Master.MainTabPanel = tabEmpresa;
                    args.IsCanceled = true;

                    // Returning here means that only the address error is shown even when the
                    // phone is also missing.
                    return;
                }
            }

            if (telefoneObrigatorio)
            {
                var hasPadrao = cadPessoaFone.HasFonePadrao();
                if (!hasPadrao.Success)
                {
                    ValidationNotification n = new ValidationNotification();
                    n.Message = hasPadrao.Message;
                    n.ShowMassage = true;
                    n.Bottom = -60;

                    ControlUtils.ShowNotificationError(n);

                    tabEmpresa.ActiveTabIndex = hasPadrao.TabIndex;
                    Master.MainTabPanel = tabEmpresa;

                    args.IsCanceled = true;
                }
            }
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            // Child records hang off the PessoaVO inside the company's legal person, so that is
            // the father passed to each control.
            var instanceForm = (PessoaVO)((EmpresaVO)args.FatherEntity).PessoaJuridica.Pessoa;

            cadPessoaEndereco.SaveEntity(args.EntityManager, instanceForm);
            cadPessoaFone.SaveEntity(args.EntityManager, instanceForm);
            cadPessoaEmail.SaveEntity(args.EntityManager, instanceForm);

            args.IsOperationOk = true;

            // Runs after the company and its dependents are saved, with the same EntityManager.
            PreferenciaBusiness.InitEmpresas(args.EntityManager);
        }
        #endregion

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;
    }
}
