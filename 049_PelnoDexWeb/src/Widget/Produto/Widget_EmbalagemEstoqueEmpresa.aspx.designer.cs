namespace PelnoDex.Web.Widget.Produto {
    
    /// <summary>
    /// Widget_EmbalagemEstoqueEmpresa class declaration.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class Widget_EmbalagemEstoqueEmpresa {

        /// <summary>
        /// HiddenPreFilters control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        /// <summary>
        /// Viewport1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// </remarks>
        protected global::Ext.Net.Viewport Viewport1;

        /// <summary>
        /// layoutPrincipal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// </remarks>
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        /// <summary>
        /// GridPanel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel GridPanel;

        /// <summary>
        /// pnlTotal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// </remarks>
        protected global::Ext.Net.Panel pnlTotal;

        /// <summary>
        /// lblTotal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabelBlock lblTotal;
    }
}
