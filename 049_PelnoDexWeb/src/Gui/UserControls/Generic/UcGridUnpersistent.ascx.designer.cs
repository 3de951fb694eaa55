namespace PelnoDex.Web.Gui.UserControls.Generic
{
    public partial class UcGridUnpersistent
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        public global::PelnoDex.Web.UI.Entity.Controls.PGridPanel gridPanel;

        protected global::Ext.Net.Toolbar ToolBar;

        protected global::Ext.Net.Store Store;

        public global::Ext.Net.RowSelectionModel rowSelModel;

        protected global::Ext.Net.Toolbar footerToolBar;

        protected global::Ext.Net.ToolbarFill footerToolbarFill;

        protected global::Ext.Net.PagingToolbar footerPagingToolBar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenFatherEntityKeyValues;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCommandList;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEntitiesToDelete;

        protected global::System.Web.UI.WebControls.PlaceHolder WindowsContentHolder;
    }
}
