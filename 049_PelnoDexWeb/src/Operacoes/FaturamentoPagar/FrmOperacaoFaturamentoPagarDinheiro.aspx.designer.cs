namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarDinheiro
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorRestante;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTroco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;
    }
}
