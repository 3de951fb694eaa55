namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao
{
    public partial class FrmDetalharCartoes
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::Ext.Net.CompositeField cpfBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroConta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden PHidden1;
    }
}
