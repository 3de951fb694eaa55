/*
 * Generates a daily password for the logged-in user, records the request and shows the result on
 * an Ext.Net page. Page_Load reads the query string to set how the back button closes the screen,
 * and on first load puts today's date in the date box. btnGerar_Click builds the password, saves
 * an encrypted SolicitacaoSenhaVO and then fills the labels. Any exception in either handler is
 * shown through ControlUtils.ShowApplicationError and does not propagate.
 */
using System;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Operacao.Calsalio;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Business.Cadastros.Seguranca;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmSenhaDiaria : WPGenerica
    {
        public string TabPanelId { get; set; }

        public string GridPanelId { get; set; }

        public string ParentButton { get; set; }

        #region Ciclo de vida da página

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // O parâmetro parentButton e os controles hiddenParent são usados retornar o
                // evento clique para o botão e esconder o botão que abriu a tela.
                if (Request.QueryString.Count > 0)
                {
                    var qs = Request.QueryString;

                    this.TabPanelId = qs["TabId"];
                    this.GridPanelId = qs["GridId"];

                    if (qs["ParentButton"] != null)
                    {
                        // ParentButton arrives encrypted, so the decrypted value is what
                        // GetParentButtonClick receives; the two handlers are appended in order,
                        // hiding this screen before firing that button's click.
                        this.ParentButton = EncryptUtils.Decrypt(qs["ParentButton"]);

                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl("");
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(this.ParentButton);
                    }
                    else
                    {
                        // With no ParentButton, the back button destroys the parent control
                        // instead of hiding it.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                    }
                }

                if (!IsPostBack)
                {
                    PanelTitulo.Title = "Calsalio - Senha Diária";
                    
                    // This is set only on the first load, so a date the user changes survives
                    // postbacks; btnGerar_Click reads it for the mobile password.
                    this.txtData.Text = DateTime.Now.ToShortDateString();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }        
        #endregion

        protected void btnGerar_Click(object sender, DirectEventArgs e)
        {
            try
            {   
                UsuarioVO vo = PageUtils.GetUsuarioLogado(this.Page).FillEntity<UsuarioVO>();

                DateTime dt = DateTime.Now;

                string senha = UsuarioBusiness.GetVeltatecPassword(DateTime.Now, vo.Login);
                
                SolicitacaoSenhaVO reg  = new SolicitacaoSenhaVO();
                // Password and login are stored encrypted, while the labels below show them in
                // plain text.
                reg.Senha               = EncryptUtils.Encrypt(senha);
                reg.Data                = dt;
                reg.Usuario             = vo;
                reg.UsuarioLogin        = EncryptUtils.Encrypt(vo.Login);

                // The record is saved before any label is filled, so a failed save leaves the
                // labels unchanged.
                reg.SaveSingleOperation();

                this.lblData.Text           = FormaterUtils.FormatDate(dt);
                this.lblLogin.Text          = vo.Login;
                this.lblSenha.Text          = senha;
                this.lblSenhaVeltatec.Text     = UsuarioBusiness.GetVeltatecPassword();
                // Convert.ToDateTime parses the box text with the current culture; unparsable text
                // throws and ends up in the error message.
                this.lblSenhaMobile.Text    = UsuarioBusiness.GetMobilePassword(Convert.ToDateTime(this.txtData.Text));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region Propriedades

        /// <summary>
        /// The cast throws InvalidCastException if the page runs under a master of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }
        #endregion
    }
}
