namespace PelnoDex.Web.Operacoes.Conversao
{
    public partial class FrmConversao
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridPessoaHiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridPessoaConvertida;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridPessoaConvertidaHiddenPreFilters;
    }
}
