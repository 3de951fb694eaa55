namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    /// <summary>
    /// Back-end for PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagar
    /// </summary>
    public partial class FrmOperacaoFaturamentoPagar
    {
        #region Controls

        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlMeioPagamento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnDinheiro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnDuplicata;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnBoleto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCheque;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCartao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVale;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnMostrarResumo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCard;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlResumoFaturamento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected global::Ext.Net.BorderLayout borderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel GridConsulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelInfos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelSubtotal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSubtotal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelFormas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblDinheiro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel8;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblDuplicata;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCartao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCheque;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblBoleto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel9;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblVale;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelValorLancado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel7;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorAConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValorConfirmado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRestanteTroco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblRestanteTrocoTitle;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblRestanteTroco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFaturarMeioPagamento;

        #endregion

        #region Properties

        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master 
        {
            get
            {
                return ((PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master);
            }
        }
        #endregion
    }
}
