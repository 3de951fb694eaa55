namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class UcAtendimentoDescontoAcrescimoOutrasDespesas
    {
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutoOperacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoDescontoValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoDescontoValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoDescontoFinalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoDescontoFinalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoAcrescimoValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoAcrescimoValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoAcrescimoFinalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoAcrescimoFinalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoOutrasDespesasValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoOutrasDespesasValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoOutrasDespesasFinalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoOutrasDespesasFinalValor;
        public global::Ext.Net.ColumnLayout ColumnLayout3;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoDescontoProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoPercentualProdutoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoValorProdutoFinal;
        public global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnAplicarDescontoAtendimentoProduto;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoAcrescimoProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAcrescimoPercentualProdutoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAcrescimoValorProdutoFinal;
        public global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnAplicarAcrescimoAtendimentoProduto;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoOutrasDespesasProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasPercentualProdutoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasValorProdutoFinal;
        public global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnAplicarOutrasDespesasAtendimentoProduto;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlServicoOperacoes;
        public global::Ext.Net.ColumnLayout ColumnLayout4;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoDescontoServico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoPercentualServicoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoValorServicoFinal;
        public global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnAplicarDescontoAtendimentoServico;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoAcrescimoServico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAcrescimoPercentualServicoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAcrescimoValorServicoFinal;
        public global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnAplicarAcrescimoAtendimentoServico;
        public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoOutrasDespesasServico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasPercentualServicoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasValorServicoFinal;
        public global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnAplicarOutrasDespesasAtendimentoServico;
    }
}
