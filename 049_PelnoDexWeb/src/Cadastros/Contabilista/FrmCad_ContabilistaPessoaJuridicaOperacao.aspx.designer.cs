namespace PelnoDex.Web.Cadastros.Contabilista
{
    public partial class FrmCad_ContabilistaPessoaJuridicaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabContabilistaPessoaJuridica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlContabilistaPessoaFisica;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Contabilista.UcCadContabilistaPessoaJuridicaPessoaFisica cadContabilistaPessoaFisica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmail;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEmail cadPessoaEmail;
    }
}
