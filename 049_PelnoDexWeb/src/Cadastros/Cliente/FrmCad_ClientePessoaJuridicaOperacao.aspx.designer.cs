namespace PelnoDex.Web.Cadastros.Cliente
{
    public partial class FrmCad_ClientePessoaJuridicaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCliente;
        protected global::Ext.Net.CompositeField cpfRegiao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegiao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegiaoDescricao;
        protected global::Ext.Net.CompositeField cpfRota;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRota;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRotaNome;
        protected global::Ext.Net.CompositeField cpfConceito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtConceito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConceitoDescricao;
        protected global::Ext.Net.CompositeField cpfSegmento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtSegmento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSegmentoDescricao;
        protected global::Ext.Net.CompositeField cpfTipo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTipo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTipoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiaVencimento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiasTolerancia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoVendaPercentual;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsDescontoAutomaticoVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsNaoEmitirNFePDV;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsNaoEmitirNFCePDV;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkEnvioAutomaticoEmail;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsRestrito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmail;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEmail cadPessoaEmail;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlReferencias;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaReferencia cadPessoaReferencia;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAvalista;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaAvalista cadPessoaAvalista;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSocio;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaSocio cadPessoaSocio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFinanceiro;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFinanceiro cadPessoaFinanceiro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlBem;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaBens cadPessoaBens;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlHistorico;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaHistorico cadPessoaHistorico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAutorizado;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaAutorizada cadPessoaAutorizada;
    }
}
