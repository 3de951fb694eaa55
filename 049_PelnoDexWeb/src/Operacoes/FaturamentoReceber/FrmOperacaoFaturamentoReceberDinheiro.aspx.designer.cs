namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoFaturamentoReceberDinheiro
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorRestante;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTroco;
        protected global::Ext.Net.CompositeField cpfTesouraria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;
        protected global::Ext.Net.CompositeField cpfCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;
    }
}
