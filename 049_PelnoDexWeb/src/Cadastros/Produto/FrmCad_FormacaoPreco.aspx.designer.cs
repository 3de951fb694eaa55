namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_FormacaoPreco
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
    }
}
