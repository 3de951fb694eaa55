namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoVale
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdControle;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCreditoTotalDoVale;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorRestante;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;
    }
}
