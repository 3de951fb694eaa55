namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_MedicoPessoaFisicaOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabMedico;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisica cadPessoaFisica;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlMedico;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCRM;

        protected global::Ext.Net.CompositeField compositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCRMUnidadeFederativa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCRMUnidadeFederativaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEspecialidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
    }
}
