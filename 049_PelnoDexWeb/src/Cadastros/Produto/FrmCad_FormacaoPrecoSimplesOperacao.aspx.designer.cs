namespace PelnoDex.Web.Cadastros.Produto {
    
    
    /// <summary>
    /// Classe FrmCad_FormacaoPrecoSimplesOperacao.
    /// </summary>
    public partial class FrmCad_FormacaoPrecoSimplesOperacao {
        
        /// <summary>
        /// Control layoutPrincipal.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// Control pnlFormacaoPreco.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFormacaoPreco;
        
        /// <summary>
        /// Control pnlTabelaPreco.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlTabelaPreco;
        
        /// <summary>
        /// Control CompositeField2.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField2;
        
        /// <summary>
        /// Control txtTabelaPreco.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTabelaPreco;
        
        /// <summary>
        /// Control txtTabelaPrecoDescricao.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTabelaPrecoDescricao;
        
        /// <summary>
        /// Control CompositeField1.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField1;
        
        /// <summary>
        /// Control txtProdutoEmbalagem.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        
        /// <summary>
        /// Control txtProdutoEmbalagemDescricao.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        
        /// <summary>
        /// Control hiddenIsValoresCalculados.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenIsValoresCalculados;
        
        /// <summary>
        /// Control PPanel3.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        
        /// <summary>
        /// Control CompositeField3.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField3;
        
        /// <summary>
        /// Control txtPrecoCompra.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompra;
        
        /// <summary>
        /// Control CompositeField34.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField34;
        
        /// <summary>
        /// Control txtMarkUpPercentual.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPercentual;
        
        /// <summary>
        /// Control txtMarkUpValor.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpValor;
        
        /// <summary>
        /// Control CompositeField31.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField31;
        
        /// <summary>
        /// Control txtPrecoVenda.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVenda;
        
        /// <summary>
        /// Control CompositeField33.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField33;
        
        /// <summary>
        /// Control txtPrecoVendaSugerido.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaSugerido;
        
        /// <summary>
        /// Control CompositeField35.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField35;
        
        /// <summary>
        /// Control btnCalcularValores.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnCalcularValores;
        
        /// <summary>
        /// Control DisplayField6.
        /// </summary>
        /// <remarks>
        /// Campo de designer gerado automaticamente.
        /// Para modificar, mova a declaração de campo do arquivo de designer para o arquivo de classe code-behind.
        /// </remarks>
        protected global::Ext.Net.DisplayField DisplayField6;
    }
}
