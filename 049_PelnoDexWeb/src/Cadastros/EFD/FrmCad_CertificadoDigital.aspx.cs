/*
 * Registration page for digital certificates; it only runs the base registration page's load and
 * exposes its master page typed as WMCadastro.
 */
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using System;

namespace PelnoDex.Web.Cadastros.EFD
{
    public class FrmCad_CertificadoDigital : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }
    }
}
