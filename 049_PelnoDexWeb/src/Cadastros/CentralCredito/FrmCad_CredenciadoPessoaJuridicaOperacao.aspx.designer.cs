namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_CredenciadoPessoaJuridicaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabCredenciado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaJuridica cadPessoaJuridica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlUsuario;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Usuario.UcCadCredenciadoUsuario cadUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
    }
}
