namespace PelnoDex.Web.Cadastros.Fornecedor
{
    public partial class FrmCad_FornecedorPessoaFisicaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabFornecedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisica cadPessoaFisica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFornecedor;

        protected global::Ext.Net.CompositeField cpfSegmento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtSegmento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSegmentoDescricao;

        protected global::Ext.Net.CompositeField cpfTipo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTipo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTipoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtJuros;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsNaoConsiderarReferenciaTendoEan;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmail;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEmail cadPessoaEmail;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFinanceiro;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFinanceiro cadPessoaFinanceiro;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlHistorico;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaHistorico cadPessoaHistorico;
    }
}
