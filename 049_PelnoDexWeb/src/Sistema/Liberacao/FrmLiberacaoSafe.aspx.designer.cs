namespace PelnoDex.Web.Sistema.Liberacao
{
    public partial class FrmLiberacaoSafe
    {
        protected global::Ext.Net.Viewport viewPort;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelLiberacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarLiberacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel mesPanel;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtClienteLiberacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteLiberacaoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCnpj;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContraSenha;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContraSenha2017;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelSerial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarSerial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel serialPanel;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtClienteSerial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteSerialDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerialLiberacao;
    }
}
