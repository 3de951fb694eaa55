namespace PelnoDex.Web.Operacoes.Upload
{
    public partial class FrmUploadRetorno
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowRetorno;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRetorno;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnWindowDownload;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnWindowVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlImagem;

        protected global::Ext.Net.SplitButton btnPorcentagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem20;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem50;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem70;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem100;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem150;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem200;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuItem400;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblPorcentagemAtual;

        protected global::Ext.Net.Image imageSelected;

        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar toolBar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.BorderLayout BorderLayout;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelUpload;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridUpload;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenArquivoOperacaoPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelDetail;

        protected global::Ext.Net.FieldSet commentsSelected;
    }
}
