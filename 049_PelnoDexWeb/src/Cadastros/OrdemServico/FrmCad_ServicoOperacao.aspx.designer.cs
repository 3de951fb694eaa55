namespace PelnoDex.Web.Cadastros.OrdemServico
{

	public partial class FrmCad_ServicoOperacao
	{
		protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorUnitario;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorBaseComissao;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissao;

		protected Ext.Net.CompositeField CompositeField1;

		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtServicoGrupo;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtServicoGrupoDescricao;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoSPED;

		protected Ext.Net.CompositeField CompositeField2;

		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;

		protected Ext.Net.CompositeField CompositeField11;

		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstIssqn;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstIssqnDescricao;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIssqn;

		protected Ext.Net.CompositeField CompositeField13;

		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstPis;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstPisDescricao;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPis;

		protected Ext.Net.CompositeField CompositeField14;

		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstCofins;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstCofinsDescricao;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofins;
	}
}
