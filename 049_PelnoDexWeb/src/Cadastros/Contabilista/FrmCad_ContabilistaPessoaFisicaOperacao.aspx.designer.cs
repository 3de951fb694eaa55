namespace PelnoDex.Web.Cadastros.Contabilista
{
    public partial class FrmCad_ContabilistaPessoaFisicaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabContabilistaPessoaFisica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisica cadPessoaFisica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInfo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCRC;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEmail;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEmail cadPessoaEmail;
    }
}
