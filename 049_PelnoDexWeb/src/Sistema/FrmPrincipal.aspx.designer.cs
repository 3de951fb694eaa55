namespace PelnoDex.Web.Sistema
{
    public partial class FrmPrincipal
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowLiberacao;

        protected global::System.Web.UI.WebControls.Literal lbIntervensao;

        protected global::System.Web.UI.WebControls.Literal lbEmpresaNome;

        protected global::System.Web.UI.WebControls.Literal lbUsuarioSaudacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFavoritosRelatorio;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnPesquisarFuncao;

        protected global::Ext.Net.Viewport vpPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlSideBar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnPesquisar;

        protected global::Ext.Net.Menu menuFuncao;

        protected global::Ext.Net.ComponentMenuItem ComponentMenuItem1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuTriggerTextBox txtFuncao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFavoritos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnNovoAtendimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAtendimentoMesa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnNotificacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnMensagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnNotificacaoSupervicao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCalculadoraHtml;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnEnvioEmail;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnTrocarEmpresa;

        protected global::Ext.Net.Menu menuTrocaEmpresa;

        protected global::Ext.Net.ComponentMenuItem ComponentMenuItem2;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnTrocar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnLogout;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlTopo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::Ext.Net.ColumnLayout ColumnLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::Ext.Net.ColumnLayout ColumnLayout2;

        protected global::Ext.Net.Image Image1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPanelPrincipal;
    }
}
