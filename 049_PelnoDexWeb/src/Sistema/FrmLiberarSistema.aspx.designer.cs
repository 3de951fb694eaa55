namespace PelnoDex.Web.Sistema
{
    public partial class FrmLiberarSistema
    {
        protected global::Ext.Net.Viewport viewPort;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelLiberacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarLiberacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnLiberarOnline;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnSair;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel mesPanel;

        protected global::Ext.Net.DisplayField DisplayField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaLiberacao;
    }
}
