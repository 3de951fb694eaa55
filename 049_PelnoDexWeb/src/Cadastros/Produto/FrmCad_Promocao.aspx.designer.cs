namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_Promocao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden DuplicarPromocaoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenWindowOperacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowDuplicarPromocao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelDuplicarPromocao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAgendamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEncerramento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarWindowPromocao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarWindowPromocao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
    }
}
