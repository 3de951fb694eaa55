namespace PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas
{
	public partial class FrmCad_TransporteTipoRedespachoOperacao
	{
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
	}
}
