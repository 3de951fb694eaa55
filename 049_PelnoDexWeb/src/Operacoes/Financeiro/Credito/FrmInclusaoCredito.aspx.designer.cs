namespace PelnoDex.Web.Operacoes.Financeiro.Credito
{
    public partial class FrmInclusaoCredito
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}
