namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos {
    
    
    public partial class UcCadTabelaPrecoUsuario {
        
        /// <summary>
        /// Controle entityDependenciesGrid.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo do designer para o arquivo code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;
        
        /// <summary>
        /// Controle CompositeField1.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo do designer para o arquivo code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField1;
        
        /// <summary>
        /// Controle txtUsuario.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo do designer para o arquivo code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        
        /// <summary>
        /// Controle txtUsuarioDescricao.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo do designer para o arquivo code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
    }
}
