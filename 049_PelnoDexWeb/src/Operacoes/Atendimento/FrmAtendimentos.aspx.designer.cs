namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentos
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlLogin;

        protected global::Ext.Net.CompositeField cpfVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorNome;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAcesso;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowComanda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar Toolbar2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAlterarComanda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarAlterarComanda;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtComanda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComandaDescricao;

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
    }
}
