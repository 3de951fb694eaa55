namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto
{
    public partial class FrmDetalharBoletos
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroBoleto;
    }
}
