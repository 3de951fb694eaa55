namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoBoleto
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCedente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCedenteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;
    }
}
