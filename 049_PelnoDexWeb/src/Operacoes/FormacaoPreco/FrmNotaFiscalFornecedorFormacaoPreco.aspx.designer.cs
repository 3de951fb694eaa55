namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.UcLayoutItemHolder ucLayoutItemHolder;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel14;

        protected global::Ext.Net.CompositeField CompositeField96;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteFaturamentoPercentual;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteFaturamentoValor;

        protected global::Ext.Net.CompositeField CompositeField97;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostosFaturamentoPercentual;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostosFaturamentoValor;

        protected global::Ext.Net.CompositeField CompositeField98;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrosFaturamentoPercentual;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrosFaturamentoValor;
    }
}
