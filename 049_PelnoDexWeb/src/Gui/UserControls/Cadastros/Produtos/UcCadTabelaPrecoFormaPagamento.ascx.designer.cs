namespace PelnoDex.Web.Gui.UserControls.Cadastros.Produtos {
    
    
    public partial class UcCadTabelaPrecoFormaPagamento {
        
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
        /// Controle txtFormaPagamento.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo do designer para o arquivo code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFormaPagamento;
        
        /// <summary>
        /// Controle txtFormaPagamentoDescricao.
        /// </summary>
        /// <remarks>
        /// Campo gerado automaticamente.
        /// Para modificar, mova a declaração do campo do arquivo do designer para o arquivo code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoDescricao;
    }
}
