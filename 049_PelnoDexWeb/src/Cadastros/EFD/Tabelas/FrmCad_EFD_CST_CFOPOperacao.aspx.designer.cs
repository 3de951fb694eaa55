namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_CST_CFOPOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaContabil;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaContabilDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkSemPagamento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkEntrada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkBonificacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkDevolucao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkTransferencia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkForaUF;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCombustivel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkServicoEnergiaEletrica;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkServicoComunicacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkTransporte;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkImobilizado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkConsumo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkComodato;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkReferenciado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkVendaEntregaFutura;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkVendaRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsNaoContabilizaEstoqueNFFornecedor;
        protected global::Ext.Net.RadioGroup RadioGroup1;
        protected global::Ext.Net.Radio rdPrecoVenda;
        protected global::Ext.Net.Radio rdPrecoCompra;
        protected global::Ext.Net.Radio rdPrecoCusto;
    }
}
