namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
    public partial class FrmValeCreditoPagamentoDinheiro
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblSaldo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}
