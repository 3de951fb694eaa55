namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmSenhaDiaria
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnGerar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblData;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblLogin;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSenha;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel6;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel7;

        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage6;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel8;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSenhaVeltatec;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSenhaMobile;
    }
}
