namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmPafEnvioFisco
    {
        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFiscoReducaoZ;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFiscoEstoque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblMsg;
    }
}
