namespace PelnoDex.Web.Sistema
{
    public partial class FrmExibirWidgets
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::Ext.Net.Panel pnlWidGet;

        protected global::Ext.Net.Toolbar toolBarConfig;

        protected global::Ext.Net.ToolbarFill ToolbarFill1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnWidgetReorganize;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnWidgetConfig;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow winWidgetConfiguration;

        protected global::Ext.Net.Menu TreeContextMenu;

        protected global::Ext.Net.MenuItem marcarTodos;

        protected global::Ext.Net.MenuItem desmarcarTodos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoWidget;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelWidget;
    }
}
