/*
 * Label register listing page that adds nothing to its base WPCadastro except typing Master as
 * WMCadastro; Page_Load only defers to the base.
 */
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Sistema.Etiqueta
{
    public class FrmCad_Etiqueta : WPCadastro
    {
        public new WMCadastro Master
        {
            get
            {
                return (WMCadastro)base.Master;
            }
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }
    }
}
