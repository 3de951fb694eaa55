namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_AssistentePdv
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::Ext.Net.DisplayField displayField1;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNomeUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLoginUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaUsuario;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConfirmarSenhaUsuario;

        protected global::Ext.Net.DisplayField displayField2;

        protected global::Ext.Net.CompositeField CompositeField4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricaoRegistradora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaRegistradora;

        protected global::Ext.Net.DisplayField displayField3;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;

        protected global::Ext.Net.DisplayField displayField4;

        protected global::Ext.Net.CompositeField CompositeField5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;

        protected global::Ext.Net.DisplayField displayField5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkCancelarPreVenda;
    }
}
