namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroContaBancariaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabConta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlDados;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::Ext.Net.CompositeField cpfEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::Ext.Net.CompositeField cpfBanco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBanco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBancoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAgencia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOperacaoConta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChavePix;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtChavePixQrCode;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkChavePixPadrao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkGeraQrCodeEstaticoPix;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAnaliseSaldo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPixOnline;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnGravarServidorPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChavePixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClientIdPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClientKeyPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClientSecretIdPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCertificadoSenhaPixApi;
        protected global::Ext.Net.CompositeField cpfCertificadoPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFileUploadField fileUploadCertificadoPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnLimparHiddenCertificadoPixApi;
        protected global::Ext.Net.ToolTip btnLimparHiddenCertificadoPixApiToolTip;
        protected global::Ext.Net.CompositeField cpfCertificadoChavePrivadaPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFileUploadField fileUploadCertificadoChavePrivadaPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnLimparHiddenCertificadoChavePrivadaPixApi;
        protected global::Ext.Net.ToolTip btnLimparHiddenCertificadoChavePrivadaPixApiToolTip;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdeClientPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdeAccountPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkPermitirApenasPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCertificadoPixApi;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCertificadoChavePrivadaPixApi;
    }
}
