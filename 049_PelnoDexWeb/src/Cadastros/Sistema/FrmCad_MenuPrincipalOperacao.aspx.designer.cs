namespace PelnoDex.Web.Cadastros.Sistema {
    
    
    /// <summary>
    /// Forms Class.
    /// </summary>
    public partial class FrmCad_MenuPrincipalOperacao {
        
        /// <summary>
        /// pnlPrincipal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        
        /// <summary>
        /// txtCodigo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        
        /// <summary>
        /// txtDescricao control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        
        /// <summary>
        /// txtNivel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNivel;
        
        /// <summary>
        /// cpfPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.CompositeField cpfPage;
        
        /// <summary>
        /// txtPage control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPage;
        
        /// <summary>
        /// txtPageDescricao control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPageDescricao;
        
        /// <summary>
        /// chkIsSistema control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsSistema;
        
        /// <summary>
        /// chkIsMenu control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsMenu;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsRestringido;
    }
}
