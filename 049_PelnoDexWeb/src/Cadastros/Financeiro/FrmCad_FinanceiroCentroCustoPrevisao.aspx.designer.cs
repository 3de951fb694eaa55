namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroCentroCustoPrevisao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPrevisaoPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicialPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadePrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtInvervaloPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkMensalPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarPrevisao;
    }
}
