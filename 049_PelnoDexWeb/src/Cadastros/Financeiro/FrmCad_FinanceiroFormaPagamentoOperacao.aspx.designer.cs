namespace PelnoDex.Web.Cadastros.Financeiro {
    
    
    public partial class FrmCad_FinanceiroFormaPagamentoOperacao {

        /// <summary>
        /// Control BorderLayout1.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.BorderLayout BorderLayout1;
        
        /// <summary>
        /// Control PPanel1.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        
        /// <summary>
        /// Control pnlPrincipal.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        
        /// <summary>
        /// Control T1.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.TableLayout T1;
        
        /// <summary>
        /// Control PPanel7.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        
        /// <summary>
        /// Control txtCodigo.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        
        /// <summary>
        /// Control display.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.DisplayField display;
        
        /// <summary>
        /// Control PPanel8.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
        
        /// <summary>
        /// Control txtDescricao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        
        /// <summary>
        /// Control cpfMeioPagamento.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.CompositeField cpfMeioPagamento;
        
        /// <summary>
        /// Control txtMeioPagamento.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMeioPagamento;
        
        /// <summary>
        /// Control txtMeioPagamentoDescricao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMeioPagamentoDescricao;
        
        /// <summary>
        /// Control PPanel9.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        
        /// <summary>
        /// Control txtQtdeParcelas.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQtdeParcelas;
        
        /// <summary>
        /// Control txtValorMinimoParcela.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorMinimoParcela;
        
        /// <summary>
        /// Control PPanel10.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
        
        /// <summary>
        /// Control txtDiasEntreParcelas.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiasEntreParcelas;
        
        /// <summary>
        /// Control txtFormula.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormula;
        
        /// <summary>
        /// Control PPanel2.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        
        /// <summary>
        /// Control TableLayout1.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.TableLayout TableLayout1;
        
        /// <summary>
        /// Control fsDetalhes.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PFieldSet fsDetalhes;
        
        /// <summary>
        /// Control T2.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.TableLayout T2;
        
        /// <summary>
        /// Control cpfCentroCusto.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.CompositeField cpfCentroCusto;
        
        /// <summary>
        /// Control txtCentroCusto.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        
        /// <summary>
        /// Control txtCentroCustoDescricao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        
        /// <summary>
        /// Control cpfPortador.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.CompositeField cpfPortador;
        
        /// <summary>
        /// Control txtPortador.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPortador;
        
        /// <summary>
        /// Control txtPortadorDescricao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPortadorDescricao;
        
        /// <summary>
        /// Control cpfRedeCartao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.CompositeField cpfRedeCartao;
        
        /// <summary>
        /// Control txtRedeCartao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRedeCartao;
        
        /// <summary>
        /// Control txtRedeCartaoDescricao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRedeCartaoDescricao;
        
        /// <summary>
        /// Control txtComissao.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissao;
        
        /// <summary>
        /// Control fsParamentos.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PFieldSet fsParamentos;
        
        /// <summary>
        /// Control T3.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::Ext.Net.TableLayout T3;
        
        /// <summary>
        /// Control PPanel3.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        
        /// <summary>
        /// Control chkMensal.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkMensal;
        
        /// <summary>
        /// Control chkCompra.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCompra;
        
        /// <summary>
        /// Control chkInativo.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;
        
        /// <summary>
        /// Control PPanel4.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        
        /// <summary>
        /// Control chkFlexivel.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkFlexivel;
        
        /// <summary>
        /// Control chkCentralCredito.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCentralCredito;
        
        /// <summary>
        /// Control chkSenhaSupervisor.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkSenhaSupervisor;
        
        /// <summary>
        /// Control PPanel5.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        
        /// <summary>
        /// Control chkIsComissionado.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsComissionado;
        
        /// <summary>
        /// Control chkConvenio.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkConvenio;
        
        /// <summary>
        /// Control checkBoxMobile.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox checkBoxMobile;
        
        /// <summary>
        /// Control PPanel6.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        
        /// <summary>
        /// Control chkVenda.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkVenda;
        
        /// <summary>
        /// Control chkIsRestrito.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsRestrito;
        
        /// <summary>
        /// Control fsEmpresa.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PFieldSet fsEmpresa;
        
        /// <summary>
        /// Control pnlEmpresa.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmpresa;
        
        /// <summary>
        /// Control cadEmpresa.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Financeiro.UcCadFormaPagamentoEmpresa cadEmpresa;
    }
}
