namespace PelnoDex.Web.Gui.Master.Pages
{
    public partial class WMCadastro
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder headGenerico;

        public global::PelnoDex.Web.Gui.Controls.UcCadastroConsulta CadastroConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder contentHolderCadastro;
    }
}
