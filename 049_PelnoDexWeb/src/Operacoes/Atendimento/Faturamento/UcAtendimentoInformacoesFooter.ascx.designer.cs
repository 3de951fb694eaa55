namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class UcAtendimentoInformacoesFooter
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelInformacoes;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblInfoVendedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblInfoCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblEquilibrioValor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblPesoItens;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQtdProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQtdServico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblDescontoValor;
        protected global::Ext.Net.ToolTip lblDescontoValorTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblAcrescimoValor;
        protected global::Ext.Net.ToolTip lblAcrescimoValorTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblOutrasDespesasValor;
        protected global::Ext.Net.ToolTip lblOutrasDespesasValorTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalItem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel labelTotalBruto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblPagamentoParcial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblRestanteParcial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQtdItens;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQtdServicos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblDescontoPercentual;
        protected global::Ext.Net.ToolTip lblDescontoPercentualTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblAcrescimoPercentual;
        protected global::Ext.Net.ToolTip lblAcrescimoPercentualTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblOutrasDespesasPercentual;
        protected global::Ext.Net.ToolTip lblOutrasDespesasPercentualTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalServico;
    }
}
