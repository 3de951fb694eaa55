namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmDAV
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTitulo;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoOperacao;
    }
}
