namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmCompraNaoFiscal
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowGerarNfe;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarWindow;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarWindow;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;
        protected global::Ext.Net.BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilter;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
    }
}
