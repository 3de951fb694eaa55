/*
 * Backs a page that edits one backup upload service setting: on/off, the upload destinations and
 * the user whose stored OAuth token authorizes the upload. On first load, CriarBackupUpload finds
 * or creates the record and puts its primary key in hiddenBackupUploadPrimaryKey. The form
 * controls are then filled from the stored row. Later postbacks call LoadBackupUpload, which reads
 * that hidden key, so CriarBackupUpload must have run on an earlier request. Confirm validates the
 * choices and saves them in a transaction, Authenticate stores the user and starts the Google
 * Drive flow, and picking a user refreshes the authorization label.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Google;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Web.Util.Google;
using PelnoDex.Domain.Entities.Cadastro;
using Veltatec.Domain.Contracts;

namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    /// <summary>
    /// FrmUploadServico.
    /// Configuração do serviço de upload de backup.
    /// </summary>
    public partial class FrmUploadServico : WPGenerica
    {
        /// <summary>
        /// Handler wiring sits outside the IsPostBack check, so it runs on every request; the
        /// record lookup and control filling run only on the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Antes do base.Page_Load() está o local exato para execução de códigos em evento de carregamento da página.
            // Depois do base.Page_Load(), os controles serão recarregados para atender viewstate.
            base.Page_Load(sender, e);

            #region DataColumn TextFields

            // The instance only serves as the target of the lambda expressions that bind controls
            // to columns; none of its values are read.
            UploadServicoVO entityInstance = new UploadServicoVO();
 
            #endregion
            chkAtivarUpload.SetDataColumn(() => entityInstance.IsRealizarUpload);
            // Passed with the callback to AddSearchComplete; its own values are not read here.
            UsuarioVO usuario = new UsuarioVO();

            #region Campos com Drill-Down - Consulta
            this.txtUsuario.SetDataColumn(() => entityInstance.Usuario);
            this.txtUsuario.DefaultTextControl = txtUsuarioDescricao;
            // The trigger and special-key events open this user registry page for searching, and
            // the chosen user's description goes to txtUsuarioDescricao.
            this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";

            (this.txtUsuario as TriggerField).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            (this.txtUsuario as TriggerField).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
           
            this.txtUsuario.SetNextFocusComponent(this.btnConfirmar);
            // After a user is chosen, txtUsuario_SearchComplete runs to repaint the authorization
            // label for that user.
            this.txtUsuario.AddSearchComplete(usuario, txtUsuario_SearchComplete);
            #endregion

            this.btnConfirmar.DirectClick += this.btnConfirmar_Click;
            btnAutenticar.IconCls = "css-class-icon-Visualizar";
            btnAutenticar.DirectEvents.Click.Event += this.btnAutenticar_DirectClick;

            if (!this.IsPostBack)
            {
                // Runs before the controls are filled so the hidden primary key exists for every
                // later LoadBackupUpload call.
                CriarBackupUpload();

                // The cancel button closes its parent container on the client side, and the screen
                // is not blocked while it does.
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                btnCancelar.IsBlockScreen = false;

                UploadServicoVO uploadServicoVO = new UploadServicoVO();
                // The limit of 1 with FirstOrDefault means only the first stored row is ever
                // shown, so the page treats the setting as a single record.
                uploadServicoVO = EntityUtils.GetAll(uploadServicoVO,
                    ExpressionList.New(
                    () => uploadServicoVO.Id,
                    () => uploadServicoVO.IsRealizarUpload,
                    () => uploadServicoVO.Usuario.Id,
                    () => uploadServicoVO.Usuario.Nome,
                    () => uploadServicoVO.UploadGoogle,
                    () => uploadServicoVO.UploadMega),1).FirstOrDefault();

                if (uploadServicoVO != null && uploadServicoVO.IsRealizarUpload)
                {
                    chkAtivarUpload.Checked = true;
                }
                if (uploadServicoVO.Usuario != null)
                {
                    // Fills the search field with the stored user, loaded here with only Id and
                    // Nome.
                    txtUsuario.SearchEntity<UsuarioVO>(uploadServicoVO.Usuario);
                }
                if (uploadServicoVO.UploadGoogle)
                {
                    rdGoogleOn.Checked = true;
                }
                if (uploadServicoVO.UploadMega)
                {
                    rdMegaOn.Checked = true;
                }

                
            }
        }


        /// <summary>
        /// Casts the entity to UsuarioVO; an entity of another type throws, and the message is
        /// shown in a box. The user counts as authorized when any OAuthTokenVO row exists for their
        /// Id. The opposite CSS class is removed first, so the label carries only one color.
        /// </summary>
        public void txtUsuario_SearchComplete(IEntity entity)
        {
            try
            {
                UsuarioVO usuario = (UsuarioVO)entity;

                OAuthTokenVO oAuthToken = new OAuthTokenVO();
                oAuthToken = EntityUtils.GetEntityByCriteria(oAuthToken, ExpressionList.New(
                    () => oAuthToken.Usuario.Id),
                                        DetachedCriteria.New(
                                                () => oAuthToken.Usuario.Id == usuario.Id)
                                   );
                if (oAuthToken != null)
                {
                    lblSituacao.RemoveClass("css-class-TextRed12pxBold");
                    lblSituacao.AddClass("css-class-TextGreen12pxBold");
                    lblSituacao.Text = "Autorizado";

                }
                else
                {
                    lblSituacao.RemoveClass("css-class-TextGreen12pxBold");
                    lblSituacao.AddClass("css-class-TextRed12pxBold");
                    lblSituacao.Text = "Não Autorizado";
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }

        }

        /// <summary>
        /// Exposed to client script under this namespace with a loading mask, and also attached in
        /// Page_Load as the click handler of btnAutenticar.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup", ShowMask = true)]
        protected void btnAutenticar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
         
                // Autentica
                UsuarioVO usuario = new UsuarioVO();
                // Reads the selected user with the Google account field, or null when no user is
                // selected.
                usuario = this.txtUsuario.GetEntity<UsuarioVO>(ExpressionList.New(
                                                           () => usuario.Id,
                                                           () => usuario.Nome,
                                                           () => usuario.ContaGoogle));

                // Gravar Linha
                UploadServicoVO uploadConfig = LoadBackupUpload();
                uploadConfig.Usuario = usuario;
                // Saves only the Usuario column of the row named by the hidden key, before any
                // Google call is made.
                EntityUtils.SaveSingleOperation(uploadConfig,
                    () => uploadConfig.Usuario
                   );

              if (usuario != null && usuario.ContaGoogle != null)
                {
                    // The user reaches the Google step only when both the user and their
                    // ContaGoogle are present.
                    GoogleDriveIntegrator.GetIntegrator(usuario,this.Request, true,false);
                }
                else
                {
                    ControlUtils.ShowApplicationError("Salve as configurações de upload antes de Realizar a Autenticação.");


                }


               

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

    


        /// <summary>
        /// Finds the first stored row. If none exists, it saves a new inactive row, so the page
        /// always has a key to store for later requests.
        /// </summary>
        private void CriarBackupUpload()
        {
           UploadServicoVO backupUploadVO = new  UploadServicoVO();

            UploadServicoVO entity = EntityUtils.GetAll<UploadServicoVO>(backupUploadVO,
                    ExpressionList.New(() => backupUploadVO.Id, () => backupUploadVO.IsRealizarUpload ,() => backupUploadVO.Usuario.Id), 1).FirstOrDefault();

                if (entity != null)
                {
                    this.hiddenBackupUploadPrimaryKey.StatelessValue = entity.PrimaryKey;


                 }
                else
                //Novo
                {
                    entity = new UploadServicoVO();
                    entity.IsRealizarUpload = false;

                    EntityUtils.SaveSingleOperation(entity);

                    this.hiddenBackupUploadPrimaryKey.StatelessValue = entity.PrimaryKey;
                }
            }

        private UploadServicoVO LoadBackupUpload()
        {
            // The hidden value is turned into the string key that FillEntity expects.
            String primaryKeyValue = FormaterUtils.FormatString(this.hiddenBackupUploadPrimaryKey.StatelessValue);

            UploadServicoVO backupUpload = new UploadServicoVO();
            // Loads the row by key with only these columns; the user's name is not loaded here.
            backupUpload = EntityUtils.FillEntity(backupUpload, primaryKeyValue, ExpressionList.New(
                () => backupUpload.Id, 
                () => backupUpload.IsRealizarUpload,
                () => backupUpload.Usuario.Id,
                () => backupUpload.UploadGoogle,
                () => backupUpload.UploadMega));

            this.hiddenBackupUploadPrimaryKey.StatelessValue = backupUpload.PrimaryKey;

           
            return backupUpload;
        }

        /// <summary>
        ///  Método Evento safe(síncrono,que no PostBack pode ser chamado várias vezes quando em caso de reload do formulário após a finalização por erro ou sucesso de uma operação)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            // Validation failures below are thrown as exceptions, so they also roll back the
            // transaction, and their text becomes the error shown to the user.
            using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    entityManager.BeginTransaction();

                    UploadServicoVO uploadConfig = LoadBackupUpload();
                
                    // Example: upload checked with both Google and Mega set to Off fails here; the
                    // same radios with upload unchecked pass and are saved.
                    if (chkAtivarUpload.Checked==true && (rdGoogleOn.Checked == false && rdMegaOn.Checked == false))
                    {
                        throw new Exception("Para ativar o serviço de upload é necessário escolher ao menos um destino para o upload.");
                    }

                    uploadConfig.IsRealizarUpload = chkAtivarUpload.Checked;

                    UsuarioVO usuarioVO = new UsuarioVO();
                    usuarioVO = this.txtUsuario.GetEntity<UsuarioVO>(ExpressionList.New(
                                                               () => usuarioVO.Id,
                                                               () => usuarioVO.ContaGoogle));

                    // A user is required only when upload is active.
                    if (chkAtivarUpload.Checked == true && usuarioVO == null)
                    {
                        txtUsuario.Focus();
                        throw new Exception("O campo Usuário é obrigatório.");
                
                    }
                    if (usuarioVO!=null)
                    {
                        // A user without a Google account is refused only when the Google
                        // destination is On.
                        if (StringUtils.IsEmpty(usuarioVO.ContaGoogle) && (rdGoogleOn.Checked))
                        {
                            txtUsuario.Focus();
                            throw new Exception("Esse Usuário não possui uma Conta Google, informe outro Usuário.");
                        }

                        // When no user is selected, the user already stored on the row is kept
                        // rather than cleared.
                        uploadConfig.Usuario = usuarioVO;
                    }



                    // Both destination flags are copied from the radios even when upload is
                    // inactive.
                    uploadConfig.UploadGoogle = rdGoogleOn.Checked;
                    uploadConfig.UploadMega = rdMegaOn.Checked;
                    
                    // Saves inside the open transaction, unlike the single-operation saves used by
                    // the other methods.
                    entityManager.Save(uploadConfig);
                    
                    entityManager.CommitTransaction();
                    ControlUtils.ShowMessageBox(("Configuração de Upload realizada com sucesso."));
                }
                catch (Exception ex)
                {
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowApplicationError(ex.Message);
                }

            }

        }




        /// <summary>
        /// Client-callable refresh: it reads the user Id from the first stored row, loads that
        /// user, and reuses txtUsuario_SearchComplete to repaint the status label.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Servicos.Backup", ShowMask = true)]
           public void AtualizarSituacao()
            {

                UploadServicoVO uploadServico = new UploadServicoVO();
                uploadServico = EntityUtils.GetAll(uploadServico,
                ExpressionList.New(
                    () => uploadServico.Usuario.Id),
                    1
                   ).FirstOrDefault();

          

                UsuarioVO usuario = new UsuarioVO();
                usuario = EntityUtils.GetEntityByCriteria(usuario, ExpressionList.New(
                        () => usuario.Id),
                                          DetachedCriteria.New(
                                                  () => usuario.Id == uploadServico.Usuario.Id)
                                     );


            txtUsuario_SearchComplete(usuario);



            }

        /// <summary>
        /// Hides the base Master with a typed cast; a master page of any other type makes the
        /// getter throw InvalidCastException.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
