using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoFaturamentoReceberVale
    {
        protected PPanel PPanel1;

        protected PButton btnVoltar;

        protected PPanel formPanel;

        protected PLabel lblValorRestante;

        protected global::Ext.Net.CompositeField cpfCentroCusto;

        protected PEntitySearchField txtCentroCusto;

        protected PTextBox txtCentroCustoDescricao;

        protected PTextBox txtValor;

        protected PFormButton btnConfirmar;
    }
}
