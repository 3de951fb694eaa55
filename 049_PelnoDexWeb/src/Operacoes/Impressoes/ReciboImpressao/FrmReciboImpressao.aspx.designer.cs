namespace PelnoDex.Web.Operacoes.Impressoes.ReciboImpressao
{
    public partial class FrmReciboImpressao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowEmitirRecibo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbTipoRecibo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataRecibo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaRecebiPago;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtReferente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
    }
}
