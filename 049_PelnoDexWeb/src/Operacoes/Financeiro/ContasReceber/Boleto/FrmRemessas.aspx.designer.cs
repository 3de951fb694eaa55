namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public partial class FrmRemessas
    {
        protected global::Ext.Net.Viewport viewPort;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelRealizarRemessa;
        protected global::Ext.Net.BorderLayout borderLayout;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.Toolbar toolbarPrintBoleto;
        protected global::Ext.Net.CompositeField cpfCedente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCedente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCedenteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissaoInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissaoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimentoInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimentoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenRemessa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenRemessaDetalhesPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel consultaRemessaDetalhes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelRemessas;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consultaRemessas;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }
}
