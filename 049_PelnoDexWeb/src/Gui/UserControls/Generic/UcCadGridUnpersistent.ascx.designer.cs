namespace PelnoDex.Web.Gui.UserControls.Generic
{
    public partial class UcCadGridUnpersistent
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacao;

        public global::PelnoDex.Web.Gui.UserControls.Generic.UcGridUnpersistent EntityGridUnpersistent;

        public global::PelnoDex.Web.UI.Entity.Controls.PButton btnIncluir;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnEditar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnDetalhar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnExcluir;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlMenuPlaceHolder;

        protected global::System.Web.UI.WebControls.PlaceHolder MenuPlaceHolder;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow winCadastro;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar WindowToolbar;

        public global::PelnoDex.Web.UI.Entity.Controls.PButton BtnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;

        protected global::System.Web.UI.WebControls.PlaceHolder WindowContentHolder;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlErrorNotification;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden dependentPrimaryKey;
    }
}
