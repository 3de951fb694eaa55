namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public partial class FrmLoadPrintBoleto
    {
        protected global::Ext.Net.Viewport viewPort;

        protected global::Ext.Net.Panel panelPrincipal;

        protected global::Ext.Net.Toolbar toolbarPrintBoleto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPreview;
    }
}
