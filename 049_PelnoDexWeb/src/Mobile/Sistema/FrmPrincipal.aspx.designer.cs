namespace PelnoDex.Web.Mobile.Sistema
{
    public partial class FrmPrincipal
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::Ext.Net.Panel pnlNorte;

        protected global::Ext.Net.Panel Panel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnMenu;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnSearchClose;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFuncao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnPequisar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnSearch;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnChat;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnNotificacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnNotificacaoSupervisao;

        protected global::Ext.Net.Panel pnlWest;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnWestBack;

        protected global::Ext.Net.Panel toolWestContent;

        protected global::Ext.Net.TreePanel treePanelMenuAcessos;

        protected global::Ext.Net.Panel pnlEast;

        protected global::Ext.Net.Toolbar Toolbar2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButtonMobile btnEastClose;

        protected global::Ext.Net.Panel pnlSul;

        protected global::Ext.Net.Panel pnlCenter;

        protected global::Ext.Net.Panel pnlMenus;

        protected global::Ext.Net.Panel pnlWidgets;
    }
}
