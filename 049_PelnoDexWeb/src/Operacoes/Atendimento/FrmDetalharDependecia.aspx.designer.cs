namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmDetalharDependecia
    {
        protected global::Ext.Net.Viewport viewPort1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelDetalhes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlTipos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTreePanel treePanelDependencias;
    }
}
