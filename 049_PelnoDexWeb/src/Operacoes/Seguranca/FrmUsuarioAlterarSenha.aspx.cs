/*
 * Lets the logged-in user change their own password. Page_Load wires the user lookup field and its
 * description box, attaches client-side checks that compare the two new-password boxes, and on the
 * first request puts the logged-in user into the lookup field; if there is no such user it shows
 * an error and destroys the parent container. btnConfirmar_Click loads the logged-in user again
 * and checks the login, then the confirmation, then the old password. Only then does it save the
 * encrypted new password inside a transaction and refresh user preferences.
 */
using System;

using Ext.Net;

using Veltatec.Base.Utils;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Preferencias;

namespace PelnoDex.Web.Operacoes.Seguranca
{
    public partial class FrmUsuarioAlterarSenha : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // This empty instance only gives SetDataColumn something to point at. On postbacks
                // it stays empty, because the reassignment below runs only on the first request.
                UsuarioVO usuario = new UsuarioVO();

                // Config the Main Search
                this.txtUsuario.SetDataColumn(() => usuario);

                // Define the texts controls to show the mapped values of the search
                this.txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;

                // Define the consult register form
                this.txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";


                // Define the eventhandler on the textfield for the consultation
                this.txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                // These registrations run on every request, not just the first, so the handlers
                // are in place whenever a postback or direct event arrives.
                this.txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Define Controle de confirmação de senha
                this.txtSenhaNova.Listeners.Change.Handler += ExtHelper.ValidatePassword(txtSenhaNova, txtConfirmarSenha);
                // Both boxes get the same script on Change and on Blur, so a mismatch is flagged
                // whichever box the user edits last.
                this.txtSenhaNova.Listeners.Blur.Handler += ExtHelper.ValidatePassword(txtSenhaNova, txtConfirmarSenha);
                this.txtConfirmarSenha.Listeners.Change.Handler += ExtHelper.ValidatePassword(txtSenhaNova, txtConfirmarSenha);
                this.txtConfirmarSenha.Listeners.Blur.Handler += ExtHelper.ValidatePassword(txtSenhaNova, txtConfirmarSenha);
                // Back only appends a client-side script that destroys the parent container, so it
                // needs no server round trip.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // The user is filled in only on the first load. On later requests the field keeps
                // the value it already has.
                if (!this.IsPostBack)
                {
                    // A null result from FillEntity is what sends control to the error branch
                    // below.
                    usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page));

                    if (usuario != null)
                    {
                        this.txtUsuario.SearchEntity(usuario);
                    }
                    else
                    {
                        // Throwing here reuses the catch below, which shows the message and closes
                        // the container.
                        throw new Exception("Usuário inválido.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any setup failure both reports the error and destroys the parent container, so
                // the form is not left half initialised.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The user changed here is always the logged-in one. txtUsuario is never read in
                // this handler.
                UsuarioVO usuario = EntityUtils.FillEntity<UsuarioVO>(PageUtils.GetUsuarioLogado(this.Page));

                // The "suporte" login is rejected before any password is compared.
                if (usuario.Login == "suporte")
                {
                    throw new Exception("Esta operação não é permitida para este usuário.");
                }

                // The confirmation is checked before the old password. For example, new "abc" with
                // confirmation "abd" reports the confirmation mismatch even if the old password is
                // wrong.
                if (this.txtSenhaNova.Text == this.txtConfirmarSenha.Text)
                {
                    // The typed old password is encrypted and compared with the stored Senha. The
                    // stored value is never decrypted.
                    if (EncryptUtils.Encrypt(this.txtSenhaAntiga.Text) == usuario.Senha)
                    {
                        using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                        {
                            try
                            {
                                // The transaction starts before ValidarSenha runs. If ValidarSenha
                                // throws, the inner catch rolls back and the outer catch shows its
                                // message.
                                manager.BeginTransaction();
                                string newPassword = txtSenhaNova.Text;
                                UsuarioBusiness.ValidarSenha(newPassword);
                                // Only the encrypted form of the new password is assigned and
                                // saved.
                                usuario.Senha = EncryptUtils.Encrypt(newPassword);
                                manager.Save(usuario);
                                manager.CommitTransaction();
                                ControlUtils.ShowMessageBox("Senha alterada com sucesso!", null);
                                // The container is closed only after the commit succeeds.
                                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
                            }
                            catch
                            {
                                // Rolls back, then rethrows so the outer catch shows the message.
                                // The using block still disposes the manager.
                                manager.RollbackTransaction();
                                throw;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("A senha antiga não confere.");
                    }
                }
                else
                {
                    throw new Exception("A nova senha não confere com a confirmação.");
                }

                // Reached only after a successful save, because every other path throws into the
                // catch below.
                PreferenciaBusiness.InitUsuarios();
            }
            catch (Exception ex)
            {
                // On error the container stays open, so the user can correct the input and try
                // again.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Hides the inherited Master with a typed cast. The cast throws if the page runs under a
        /// master page of another type.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion
    }
}
