namespace PelnoDex.Web.Operacoes.Atendimento.Conferencia {
    
    /// <summary>
    /// FrmConferenciaOperacao.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PelnoDex.CustomCodeGenerator.VSTemplate.CodeBehind", "1.0.0.0")]
    public partial class FrmConferenciaOperacao {
        
        /// <summary>
        /// Viewport1 control.
        /// </summary>
        protected global::Ext.Net.Viewport Viewport1;
        
        /// <summary>
        /// PPanel2 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        
        /// <summary>
        /// Toolbar1 control.
        /// </summary>
        protected global::Ext.Net.Toolbar Toolbar1;
        
        /// <summary>
        /// btnConfirmar control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        
        /// <summary>
        /// btnCancelar control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        
        /// <summary>
        /// btnVoltar control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        
        /// <summary>
        /// ColumnLayout1 control.
        /// </summary>
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        
        /// <summary>
        /// PPanel3 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        
        /// <summary>
        /// txtCodigoAtendimento control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoAtendimento;
        
        /// <summary>
        /// cpfVendedor control.
        /// </summary>
        protected global::Ext.Net.CompositeField cpfVendedor;
        
        /// <summary>
        /// txtVendedor control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        
        /// <summary>
        /// txtVendedorDescricao control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;
        
        /// <summary>
        /// cpfPessoa control.
        /// </summary>
        protected global::Ext.Net.CompositeField cpfPessoa;
        
        /// <summary>
        /// txtPessoa control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;
        
        /// <summary>
        /// txtPessoaDescricao control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;
        
        /// <summary>
        /// hiddenConferenciaPrimaryKey control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenConferenciaPrimaryKey;
        
        /// <summary>
        /// hiddenAtendimentoPrimaryKey control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtendimentoPrimaryKey;
        
        /// <summary>
        /// PPanel4 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        
        /// <summary>
        /// txtCodigoConferencia control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoConferencia;
        
        /// <summary>
        /// txtDataConferencia control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataConferencia;
        
        /// <summary>
        /// txtDataAtendimento control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAtendimento;
        
        /// <summary>
        /// PPanel5 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        
        /// <summary>
        /// btnIniciarConferencia control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarConferencia;
        
        /// <summary>
        /// PPanel7 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        
        /// <summary>
        /// tabPanel control.
        /// </summary>
        protected global::Ext.Net.TabPanel tabPanel;
        
        /// <summary>
        /// pnlProdutos control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        
        /// <summary>
        /// gridProdutoHiddenPreFilters control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutoHiddenPreFilters;
        
        /// <summary>
        /// BorderLayout1 control.
        /// </summary>
        protected global::Ext.Net.BorderLayout BorderLayout1;
        
        /// <summary>
        /// PPanel9 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        
        /// <summary>
        /// toolBarPesquisa control.
        /// </summary>
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        
        /// <summary>
        /// btnAcoes control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        
        /// <summary>
        /// menuAcoes control.
        /// </summary>
        protected global::Ext.Net.Menu menuAcoes;
        
        /// <summary>
        /// btnIncluirProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirProduto;
        
        /// <summary>
        /// btnEditarProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarProduto;
        
        /// <summary>
        /// btnExcluirProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirProduto;
        
        /// <summary>
        /// btnDetalharProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnDetalharProduto;
        
        /// <summary>
        /// gridProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProduto;
        
        /// <summary>
        /// panelInformacoes control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelInformacoes;
        
        /// <summary>
        /// lblTotalQuantidadeEsperada control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalQuantidadeEsperada;
        
        /// <summary>
        /// lblTotalQuantidadeResgistrada control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalQuantidadeResgistrada;
        
        /// <summary>
        /// lblTotalQuantidadeDiferenca control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalQuantidadeDiferenca;
        
        /// <summary>
        /// windowProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        
        /// <summary>
        /// PPanel1 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        
        /// <summary>
        /// WindowToolbar control.
        /// </summary>
        protected global::Ext.Net.Toolbar WindowToolbar;
        
        /// <summary>
        /// btnConfirmarProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;
        
        /// <summary>
        /// btnCancelarProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        
        /// <summary>
        /// btnVoltarProduto control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarProduto;
        
        /// <summary>
        /// PPanel8 control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
        
        /// <summary>
        /// hiddenProdutoPrimaryKey control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoPrimaryKey;
        
        /// <summary>
        /// CompositeField4 control.
        /// </summary>
        protected global::Ext.Net.CompositeField CompositeField4;
        
        /// <summary>
        /// txtProdutoEmbalagem control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        
        /// <summary>
        /// txtProdutoEmbalagemDescricao control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        
        /// <summary>
        /// txtQuantidadeConferencia control.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeConferencia;
    }
}
