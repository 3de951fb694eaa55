namespace PelnoDex.Web.Cadastros.EFD
{
    public partial class FrmCorrecaoNCM
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowCorrecaoNcm;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarCorrecaoNcm;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarCorrecaoNcm;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtNCM;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNCMDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consultaNCM;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenConsultaNcmPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consultaProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenConsultaProdutoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenNcmSelecionado;
    }
}
