namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmGerarArquivoBalanca
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbBalancaLayout;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox checkBoxUsarCaminhoPadrao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnVoltar;
    }
}
