namespace PelnoDex.Web.Sistema
{
    public partial class FrmPreferencias
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmpresaPreferencias;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelEmpresaPreferencias;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSelecaoEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnBuscarEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcGenericEntityList genericEmpresaList;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlUsuarioPreferencias;
        protected global::Ext.Net.BorderLayout BorderLayout2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelUsuarioEmpresa;
        protected global::Ext.Net.Label labelUsuarioEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelUsuarioPreferencias;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSelecao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnBuscarUsuario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarUsuario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcGenericEntityList genericUsuarioList;
    }
}
