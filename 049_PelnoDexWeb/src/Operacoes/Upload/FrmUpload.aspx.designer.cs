namespace PelnoDex.Web.Operacoes.Upload
{
    public partial class FrmUpload
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.Toolbar toolBarButtons;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::Ext.Net.TabPanel TabPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelPrincipal;

        protected global::Ext.Net.Hidden hidden;

        protected global::Ext.Net.Hidden indexUploadFields;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenArquivoPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelUploadButtons;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnUpload;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAddField;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelUploadField;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelCam;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAtivar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnRetirar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelClipboard;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnColarLimpar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnColarEnviar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtColarDescricao;

        protected global::Ext.Net.Toolbar toolBarInformacoes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblInformacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelVinculo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVincular;

        protected global::Ext.Net.CompositeField CompositeField12;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtOperacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOperacaoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow WinImage;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txaComentario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnUsarImagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
    }
}
