namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    public partial class FrmUploadServico
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;

        protected global::Ext.Net.Menu menuAcoes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnAutenticar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivarUpload;

        protected global::Ext.Net.RadioGroup radioGroupGoogle;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdGoogleOff;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdGoogleOn;

        protected global::Ext.Net.RadioGroup radioGroupMega;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdMegaOff;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdMegaOn;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSituacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenBackupUploadPrimaryKey;
    }
}
