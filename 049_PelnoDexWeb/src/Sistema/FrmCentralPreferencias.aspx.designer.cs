namespace PelnoDex.Web.Sistema
{
    public partial class FrmCentralPreferencias
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarTodos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAbaSelected;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmpresaPreferencias;

        protected global::Ext.Net.BorderLayout BorderLayoutEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanelEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSelecaoEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;

        protected global::Ext.Net.CompositeField cpfEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::Ext.Net.CompositeField cpfButtonsEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnBuscarTodasEmpresas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnBuscarEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcGenericEntityList genericEmpresaList;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlUsuarioPreferencias;

        protected global::Ext.Net.BorderLayout BorderLayoutUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelUsuarioEmpresa;

        protected global::Ext.Net.Label labelUsuarioEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanelUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSelecaoUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelSearchUsuario;

        protected global::Ext.Net.CompositeField cpfUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;

        protected global::Ext.Net.CompositeField cpfButtonsUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnBuscarTodosUsuarios;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnBuscarUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelListUsuario;

        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcGenericEntityList genericUsuarioList;
    }
}
