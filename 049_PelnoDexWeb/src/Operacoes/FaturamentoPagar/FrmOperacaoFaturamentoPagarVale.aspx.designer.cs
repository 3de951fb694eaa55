namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarVale
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorRestante;
        protected global::Ext.Net.CompositeField cpfCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;
    }
}
