namespace PelnoDex.Web.Cadastros.NotaFiscal.Energia.Tabelas
{
    public partial class FrmCad_EnergiaGrupoTensaoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
    }
}
