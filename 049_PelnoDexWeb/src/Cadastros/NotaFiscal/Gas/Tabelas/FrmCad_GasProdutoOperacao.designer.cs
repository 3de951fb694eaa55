namespace PelnoDex.Web.Cadastros.NotaFiscal.Gas.Tabelas
{
    public partial class FrmCad_GasProdutoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUnidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUnidadeDescricao;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorUnitario;
        protected global::Ext.Net.CompositeField CompositeField11;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstIcms;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstIcmsDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcms;
        protected global::Ext.Net.CompositeField CompositeField13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstPis;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstPisDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPis;
        protected global::Ext.Net.CompositeField CompositeField14;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstCofins;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstCofinsDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofins;
    }
}
