namespace PelnoDex.Web.Sistema.Calculadora
{
    public partial class FrmCalculadoraJuros
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.ColumnLayout columnLayout;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTaxa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox dataInicial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox dataFinal;

        protected global::Ext.Net.RadioGroup rdoOperacao;

        protected global::Ext.Net.Radio rdoJuros;

        protected global::Ext.Net.Radio rdoDesconto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnCalcular;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblQuantidadeDias;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalDesconto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalLiquido;
    }
}
