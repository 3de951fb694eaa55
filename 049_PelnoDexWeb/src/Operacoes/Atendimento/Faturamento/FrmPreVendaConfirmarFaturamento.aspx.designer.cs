namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmPreVendaConfirmarFaturamento
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;
        protected global::Ext.Net.Toolbar toolBarButtons;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenTipoFinalizacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenVendaPrimarykey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoDescontoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoDescontoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoAcrescimoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoAcrescimoTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenServicoOutrasDespesasTotalValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProdutoOutrasDespesasTotalValor;
        protected global::Ext.Net.BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPreVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelDesconto;
        protected UcAtendimentoDescontoAcrescimoOutrasDespesas ucAtendimentoDescontoAcrescimoOutrasDespesas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFaturamento;
        protected UcAtendimentoFaturamento ucAtendimentoFaturamento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PUserControlContainer panelUcAtendimentoInformacoesFooter;
        protected UcAtendimentoInformacoesFooter ucAtendimentoInformacoesFooter;
    }
}
