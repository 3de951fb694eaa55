namespace PelnoDex.Web.Operacoes.ImportarAcesso
{
    public partial class FrmImportarAcesso
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::Ext.Net.CompositeField cpfUsuarioOrigem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioOrigem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricaoOrigem;

        protected global::Ext.Net.CompositeField cpfUsuarioDestino;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioDestino;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricaoDestino;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chAcessoMenu;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chAcessoRelatorio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chAcessoWidget;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chAcessoMenuMobile;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chPreferenciasUsuario;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}
