namespace PelnoDex.Web.Operacoes.Upload
{
    public partial class FrmCorrigirChecksum
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.Toolbar toolBarButtons;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotalArquivos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblArquivosFaltandoChecksum;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCorrigirTodos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCorrigirChecksum;
    }
}
