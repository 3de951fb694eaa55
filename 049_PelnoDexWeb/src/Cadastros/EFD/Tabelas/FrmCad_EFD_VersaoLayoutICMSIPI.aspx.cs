/*
 * Page_Load only defers to WPCadastro, and Master re-exposes the master page cast to WMCadastro,
 * throwing if a different master hosts the page.
 */
namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using System;

    public partial class FrmCad_EFD_VersaoLayoutICMSIPI : WPCadastro
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
        }

        public new WMCadastro Master
        {
            get
            {
                return (WMCadastro)base.Master;
            }
        }
    }
}
