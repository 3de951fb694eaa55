namespace PelnoDex.Web.Cadastros.Sistema.Relatorio
{
    public partial class FrmCad_RelatorioOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbMenu;

        protected global::Ext.Net.TextField txtTitulo;

        protected global::Ext.Net.TextArea txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkPersonalizado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsMatricial;

        protected global::Ext.Net.FileUploadField txtRelatorioFileUpload;
    }
}
