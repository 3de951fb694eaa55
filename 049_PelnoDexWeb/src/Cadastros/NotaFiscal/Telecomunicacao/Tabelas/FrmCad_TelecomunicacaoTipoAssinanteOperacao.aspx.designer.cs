namespace PelnoDex.Web.Cadastros.NotaFiscal.Telecomunicacao.Tabelas
{
	public partial class FrmCad_TelecomunicacaoTipoAssinanteOperacao
	{
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
	}
}
