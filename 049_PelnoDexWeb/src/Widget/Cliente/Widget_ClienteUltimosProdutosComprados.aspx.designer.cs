namespace PelnoDex.Web.Widget.Cliente {
    
    
    public partial class Widget_ClienteUltimosProdutosComprados {
        
        /// <summary>
        /// Control widGetGridPanelHiddenField.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden widGetGridPanelHiddenField;
        
        /// <summary>
        /// Control Viewport1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::Ext.Net.Viewport Viewport1;
        
        /// <summary>
        /// Control layoutPrincipal.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// Control GridPanel.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo de designer para o arquivo de código subjacente.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel GridPanel;
    }
}
