namespace PelnoDex.Web.Operacoes.Atendimento.Distribuidora
{
    public partial class FrmDistribuicaoCargaOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowItem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlWinItem;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarItem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarItem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarItem;
        protected global::Ext.Net.CompositeField cpfVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnVendaSearchComplete;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVendaQtdInfo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVendaVlrInfo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipalNorth;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnSalvar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkFinalizar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInfo1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::Ext.Net.CompositeField cpfMotorista;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMotorista;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMotoristaDescricao;
        protected global::Ext.Net.CompositeField cpfVeiculo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVeiculo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVeiculoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInfo2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInfo3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarDistribuicao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenDistribuicaoCargaPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipalCenter;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlItems;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridVendaHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInfo;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQtdVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQtdItens;
    }
}
