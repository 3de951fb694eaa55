namespace PelnoDex.Web.Cadastros.Financeiro {

    public partial class FrmCad_FinanceiroCedenteOperacao {

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabLayout;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCedente;

        protected global::Ext.Net.ColumnLayout ColumnLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCarteira;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoRemessa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCobrancaRegistrada;

        protected global::Ext.Net.CompositeField cpfContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaNome;

        protected global::Ext.Net.CompositeField txtRelatorioCedente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRelatorio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRelatorioDescricao;

        protected global::Ext.Net.CompositeField txtRelatorioVendaCedente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRelatorioVenda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRelatorioVendaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroConvenio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiasProtesto;

        protected global::Ext.Net.RadioGroup radioGroupLayout;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdCnab240;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdCnab400;

        protected global::Ext.Net.RadioGroup radioGroupLayoutRetorno;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdCnab240Retorno;

        protected global::PelnoDex.Web.UI.Entity.Controls.PRadioButton rdCnab400Retorno;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRemessa;

        protected global::Ext.Net.DisplayField DisplayField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoRemessaInclusao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoRemessaInclusaoComProtesto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoRemessaLiquidacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoRemessaAlteracao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoRemessaBaixa;

        protected global::Ext.Net.DisplayField DisplayField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVersaoRemessa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVersaoLoteRemessa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoUltimoNossoNumero;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtInstrucao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlBoletoOnline;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnGravarServidorBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkUsarPixBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClientIdBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClientKeyBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClientSecretIdBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDevKeyBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCertificadoSenhaBoletoApi;

        protected global::Ext.Net.CompositeField cpfCertificadoBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFileUploadField fileUploadCertificadoBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnLimparHiddenCertificadoBoletoApi;

        protected global::Ext.Net.ToolTip btnLimparHiddenCertificadoBoletoApiToolTip;

        protected global::Ext.Net.CompositeField cpfCertificadoChavePrivadaBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFileUploadField fileUploadCertificadoChavePrivadaBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnLimparHiddenCertificadoChavePrivadaBoletoApi;

        protected global::Ext.Net.ToolTip btnLimparHiddenCertificadoChavePrivadaBoletoApiToolTip;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdeClientBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdeCarteiraBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCertificadoBoletoApi;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCertificadoChavePrivadaBoletoApi;
    }
}
