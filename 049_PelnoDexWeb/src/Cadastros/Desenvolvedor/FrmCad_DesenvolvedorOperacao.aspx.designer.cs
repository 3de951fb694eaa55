namespace PelnoDex.Web.Cadastros.Desenvolvedor {
    
    
    public partial class FrmCad_DesenvolvedorOperacao {
        
        /// <summary>
        /// layoutPrincipal control.
        /// </summary>
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// pnlProjeto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProjeto;
        
        /// <summary>
        /// txtId control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;
        
        /// <summary>
        /// txtNome control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNome;
        
        /// <summary>
        /// CompositeField3 control.
        /// </summary>
        protected global::Ext.Net.CompositeField CompositeField3;
        
        /// <summary>
        /// txtUsuario control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        
        /// <summary>
        /// txtUsuarioDescricao control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
    }
}
