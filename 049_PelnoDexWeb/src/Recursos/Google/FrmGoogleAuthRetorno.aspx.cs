/*
 * Completes a Google authorization in a popup. It loads the logged-in user's Google account and
 * name, builds the integrator type named in the request's state value, and lets that integrator
 * finish authorization. Afterwards the opener is refreshed and alerted and the popup closes; any
 * error closes the popup and shows an application error.
 */
using System;
using System.Web.UI;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Web.Util.Google;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Recursos.Google
{
    public partial class FrmGoogleAuthRetorno : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                usuario = EntityUtils.FillEntity(usuario, ExpressionList.New(() => usuario.ContaGoogle, () => usuario.Nome));

                string state = Request["state"];
                // The third underscore-separated part of state must be a type name that
                // Type.GetType resolves; a missing state, or one with fewer than three parts,
                // throws into the catch.
                string[] states = state.Split('_');
                string strType = states[2];
                var type = Type.GetType(strType);
                if (type == null || !typeof(GoogleIntegrator).IsAssignableFrom(type))
                {
                    throw new InvalidOperationException("Tipo de integração inválido.");
                }

                // The type needs a constructor that takes the user, since Activator passes
                // usuario.
                GoogleIntegrator googleIntegrator = (GoogleIntegrator)Activator.CreateInstance(type, usuario);

                string urlBase = Request.Url.Scheme + "://" + Request.Url.Authority;
                bool isAutenticated = googleIntegrator.AuthorizeService(usuario, urlBase, Request);
                // Drive integration refreshes only the backup status in the opener; other
                // integrations reload the opener page.
                if (googleIntegrator is GoogleDriveIntegrator)
                {
                    ControlUtils.Call("window.opener.PelnoDex.Web.Operacoes.Servicos.Backup.AtualizarSituacao();");
                }
                else
                {
                    ControlUtils.Call("window.opener.location.reload();");
                }
                ControlUtils.Call("window.close();");
                ControlUtils.Call("window.opener.alert('Usuário autenticado com sucesso.');");
            }
            catch (Exception ex)
            {
                ControlUtils.Call("window.close();");
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        public new WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
    }
}
