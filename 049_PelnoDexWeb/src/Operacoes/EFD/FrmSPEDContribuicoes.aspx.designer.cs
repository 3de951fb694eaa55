namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDContribuicoes
    {
        protected global::Ext.Net.Viewport viewPort;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelRealizarRemessa;
        protected global::Ext.Net.Toolbar toolbarPrintBoleto;
        protected global::Ext.Net.RadioGroup groupDatas;
        protected global::Ext.Net.Radio radioDataEmissao;
        protected global::Ext.Net.Radio radioDataAutorizacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAutorizacaoInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAutorizacaoFinal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbVersaoLayout;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbTipoEscrituracao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReciboAnterior;
        protected global::Ext.Net.CompositeField CompositeField18;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaContabil;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaContabilDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbCodIncidenciaTributaria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbCodTipoContribuicao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbIndicadorApropriacaoCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbIndicadorRegimeCumulativo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPisSaldoAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCofinsSaldoAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsIgnorarItemsSemCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsPreencherC170ParaTodasNFs;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsIgnorarIpi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsIgnorarIcmsSt;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAdicionarIpiValorMercadoria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAdicionarIcmsStValorMercadoria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAdicionarFcpValorMercadoria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAdicionarFcpStValorMercadoria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAdicionarIcmsValorDesconto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenRemessa;
    }
}
