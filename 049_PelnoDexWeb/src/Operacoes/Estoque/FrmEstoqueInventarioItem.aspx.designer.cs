namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmEstoqueInventarioItem
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowDataInicial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarDataInicial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarDataInicial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbTipoPreco;

        protected global::Ext.Net.RadioGroup radioGroupEstoque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdEstoqueFiscal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdEstoqueGerencial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowInventarioItem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarItem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarItem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPreco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEstoque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEstoqueTotal;
    }
}
