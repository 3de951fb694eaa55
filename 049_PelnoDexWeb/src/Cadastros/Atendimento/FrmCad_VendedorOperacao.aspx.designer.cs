namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_VendedorOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisica cadPessoaFisica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSeguranca;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox cbxIsBloqueado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtMostrarUltimosValoresProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtAlterarPrecoNegociado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPosto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox cbxIsFrentistaPostoCombustivel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdentificacaoPostoCombustivel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlComissao;

        protected global::Ext.Net.CompositeField cpfRegiao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegiao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegiaoDescricao;

        protected global::Ext.Net.CompositeField cpfRota;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRota;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRotaNome;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoServico;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlMobile;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioSupervisor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioSupervisorDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloImpressora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmeiMobile;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerieNFE;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtReceberTodosClientes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtVendaClientesNovos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtMaiusculoCadastroCliente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtMostrarPrecoCompra;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox txtAlterarPrecoVenda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlHistorico;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaHistorico cadPessoaHistorico;
    }
}
