namespace PelnoDex.Web.Operacoes.CentralCredito
{
    public partial class FrmConsultaCredito
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnCartaoFidelidadeSearchComplete;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCartaoFidelidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCartaoFidelidadeDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteTotal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteMensalTotal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage6;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel plabel4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblClienteSituacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteUsado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel6;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteMensalUsado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteDisponivel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage7;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel7;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLimiteMensalDisponivel;
    }
}
