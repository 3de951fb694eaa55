namespace PelnoDex.Web.Cadastros.NotaFiscal.Gas.Tabelas
{
    public partial class FrmCad_GasCodigoConsumoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
    }
}
