namespace PelnoDex.Web.Operacoes.Supervisao
{
    public partial class FrmSupervisaoLiberacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenLiberacaoKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFiltersControleLiberacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlTabela;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblDebito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel7;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtLiberacaoDetalhes;
    }
}
