namespace PelnoDex.Web.Cadastros.Farmacia {
    
    
    public partial class FrmCad_FarmaciaLaboratorioOperacao {
        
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
    }
}
