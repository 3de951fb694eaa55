namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmLiberacaoCalsalio
    {
        protected global::Ext.Net.Viewport viewPort;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelLiberacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarLiberacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel mesPanel;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContrato;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContratoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbPeriodo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaLiberacao;
    }
}
