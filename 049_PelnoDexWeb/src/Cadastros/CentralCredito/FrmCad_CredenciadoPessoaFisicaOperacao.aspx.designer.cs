namespace PelnoDex.Web.Cadastros.CentralCredito
{
    /// <summary>
    /// Classe FrmCad_CredenciadoPessoaFisicaOperacao
    /// </summary>
    public partial class FrmCad_CredenciadoPessoaFisicaOperacao
    {
        /// <summary>
        /// Controle principal do form
        /// </summary>
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        /// <summary>
        /// Tab do credenciado
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabCredenciado;

        /// <summary>
        /// Painel de dados da pessoa
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        /// <summary>
        /// Dados da pessoa fisica
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisica cadPessoaFisica;

        /// <summary>
        /// Info para acesso web do credenciado
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlUsuario;

        /// <summary>
        /// Dados do usuario
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Usuario.UcCadCredenciadoUsuario cadUsuario;

        /// <summary>
        /// Painel de endereco da pessoa
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        /// <summary>
        /// Dados dos enderecos da pessoa
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        /// <summary>
        /// Painel de telefone da pessoa
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        /// <summary>
        /// Dados do telefone da pessoas
        /// </summary>
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
    }
}
