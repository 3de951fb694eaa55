namespace PelnoDex.Web.Widget.Produto {
    
    /// <summary>
    /// Widget_EmbalagemUltimasMovimentacoes class declaration.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class Widget_EmbalagemUltimasMovimentacoes {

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
    }
}
