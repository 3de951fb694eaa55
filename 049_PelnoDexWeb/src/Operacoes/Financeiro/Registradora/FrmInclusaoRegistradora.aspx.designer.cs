namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmInclusaoRegistradora
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblRegistradoraDescricao;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

        protected global::Ext.Net.CompositeField cmpRegistradora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkImprimirRecibo;
    }
}
