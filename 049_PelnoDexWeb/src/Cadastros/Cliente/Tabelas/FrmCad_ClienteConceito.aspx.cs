/*
 * A registration page with no behaviour beyond the base WPCadastro load. It only exposes its
 * master cast to WMCadastro.
 */
using PelnoDex.Web.Gui.Web.Pages;
using System;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Cadastros.Cliente.Tabelas
{
    public class FrmCad_ClienteConceito : WPCadastro
    {


        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
           
        }
        public WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }

        }

    }


}
