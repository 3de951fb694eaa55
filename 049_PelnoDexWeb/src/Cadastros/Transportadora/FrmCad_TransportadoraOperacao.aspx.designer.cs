namespace PelnoDex.Web.Cadastros.Transportadora
{
    public partial class FrmCad_TransportadoraOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabTransportadora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;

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
