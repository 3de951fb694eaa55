namespace PelnoDex.Web.Cadastros.CRM
{
    public partial class FrmCad_AtendimentoSituacaoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::Ext.Net.Panel pnlColorPicker;
        protected global::Ext.Net.Panel pnlColorPreview;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkTransformarVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;
    }
}
