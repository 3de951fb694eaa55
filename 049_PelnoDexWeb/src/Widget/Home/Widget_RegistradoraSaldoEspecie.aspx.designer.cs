namespace PelnoDex.Web.Widget.Home
{
    public partial class Widget_RegistradoraSaldoEspecie
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;

        protected global::Ext.Net.Viewport Viewport1;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;

        protected global::Ext.Net.ToolbarFill ToolbarFill1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox cbxTodos;
    }
}
