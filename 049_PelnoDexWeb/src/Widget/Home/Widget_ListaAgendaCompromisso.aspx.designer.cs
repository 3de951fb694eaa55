namespace PelnoDex.Web.Widget.Home {
    
    
    public partial class Widget_ListaAgendaCompromisso {
        protected PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;
        protected Ext.Net.Viewport Viewport1;
        protected Ext.Net.BorderLayout layoutPrincipal;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel WidGetGridPanel;
    }
}
