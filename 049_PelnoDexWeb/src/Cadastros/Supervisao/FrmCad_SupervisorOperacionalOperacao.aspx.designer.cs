namespace PelnoDex.Web.Cadastros.Supervisao {
    
    
    /// <summary>
    /// Forms Class.
    /// </summary>
    public partial class FrmCad_SupervisorOperacionalOperacao {
        
        /// <summary>
        /// TreeContextMenu control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.Menu TreeContextMenu;
        
        /// <summary>
        /// marcarTodos control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.MenuItem marcarTodos;
        
        /// <summary>
        /// desmarcarTodos control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.MenuItem desmarcarTodos;
        
        /// <summary>
        /// layoutPrincipal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        
        /// <summary>
        /// tabSupervisor control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabSupervisor;
        
        /// <summary>
        /// pnlPrincipal control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        
        /// <summary>
        /// CompositeField2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.CompositeField CompositeField2;
        
        /// <summary>
        /// txtUsuario control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        
        /// <summary>
        /// txtUsuarioDescricao control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
        
        /// <summary>
        /// txtSenha control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
        
        /// <summary>
        /// PPanel1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        
        /// <summary>
        /// txtQtdDiasLiberarClienteComDplEmAtraso control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQtdDiasLiberarClienteComDplEmAtraso;
        
        /// <summary>
        /// ckbLiberarClienteContasEmAtraso control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarClienteContasEmAtraso;
        
        /// <summary>
        /// ckbLiberarLimiteCliente control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarLimiteCliente;
        
        /// <summary>
        /// ckbLiberarClienteBloqueado control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarClienteBloqueado;
        
        /// <summary>
        /// ckbLiberarEstoqueProduto control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarEstoqueProduto;
        
        /// <summary>
        /// ckbCancelamentoVenda control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbCancelamentoVenda;
        
        /// <summary>
        /// ckbCancelamentoVendaItem control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbCancelamentoVendaItem;
        
        /// <summary>
        /// ckbLiberarImpressaoSaldoCaixa control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarImpressaoSaldoCaixa;
        
        /// <summary>
        /// ckbLiberarAberturaRegistradora control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarAberturaRegistradora;
        
        /// <summary>
        /// ckbLiberarEncerramentoRegistradora control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarEncerramentoRegistradora;
        
        /// <summary>
        /// ckbLiberarSangriaRegistradora control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarSangriaRegistradora;
        
        /// <summary>
        /// ckbLiberarSuprimentoRegistradora control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarSuprimentoRegistradora;
        
        /// <summary>
        /// ckbLiberarAberturaGaveta control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarAberturaGaveta;
        
        /// <summary>
        /// ckbLiberarAlteracaoEncerrantes control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarAlteracaoEncerrantes;
        
        /// <summary>
        /// ckbLiberarAfericao control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarAfericao;
        
        /// <summary>
        /// ckbLiberarVendaChequeClienteSemCadastro control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarVendaChequeClienteSemCadastro;
        
        /// <summary>
        /// ckbLiberarRetornoPreVendaBalcao control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarRetornoPreVendaBalcao;
        
        /// <summary>
        /// ckbLiberarReimpressaoVenda control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarReimpressaoVenda;
        
        /// <summary>
        /// ckbLiberarRecebimento control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbLiberarRecebimento;
        
        /// <summary>
        /// PPanel2 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        
        /// <summary>
        /// txtDescontoMaximoGeral control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoMaximoGeral;
        
        /// <summary>
        /// txtDescontoMaximoRecebimento control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoMaximoRecebimento;
        
        /// <summary>
        /// txtJurosMinimoRecebimento control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtJurosMinimoRecebimento;
        
        /// <summary>
        /// txtMultaMinimaRecebimento control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMultaMinimaRecebimento;
        
        /// <summary>
        /// txtToleranciaLimiteCliente control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtToleranciaLimiteCliente;
        
        /// <summary>
        /// pnlAcessoLiberacao control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcessoLiberacao;
        
        /// <summary>
        /// treePanelSupervisorAcessos control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelSupervisorAcessos;
    }
}
