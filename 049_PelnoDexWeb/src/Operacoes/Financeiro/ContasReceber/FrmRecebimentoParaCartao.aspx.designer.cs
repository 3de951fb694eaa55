namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmRecebimentoParaCartao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenLiberacaoKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::Ext.Net.CompositeField CompositeField5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCustoTaxa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoTaxaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCartaoTaxaValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCartaoTaxaValor;
    }
}
