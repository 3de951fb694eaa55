namespace PelnoDex.Web.Operacoes.Servicos.Aniversario
{
	public partial class FrmAniversarioServicoAutomatico
	{
		protected global::Ext.Net.BorderLayout BorderLayout1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmpresaPreferencias;
		protected global::Ext.Net.BorderLayout BorderLayout11;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
		protected global::Ext.Net.Toolbar Toolbar1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
		protected global::Ext.Net.ColumnLayout ColumnLayout1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
		protected global::Ext.Net.CompositeField CompositeField1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivarAniversario;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraVerificacao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabCredenciado;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivarAniversarioEmail;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtAssunto;
		protected global::PelnoDex.Web.UI.Entity.Controls.PHtmlEditor htmlCorpo;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRalbetoEmpresa;
		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivarAniversarioRalbeto;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtMensagemRalbeto;
	}
}
