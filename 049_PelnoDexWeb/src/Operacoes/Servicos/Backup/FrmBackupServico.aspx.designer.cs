namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    public partial class FrmBackupServico
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowHorario;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarHorario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarHorario;
        protected global::Ext.Net.ColumnLayout ColumnLayout3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHorario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsRealizarUpload;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenHorarioOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowPasta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.Toolbar Toolbar2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarPasta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarPasta;
        protected global::Ext.Net.ColumnLayout ColumnLayout2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPasta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlBackupServicoAutomatico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnBackupUpload;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkAtivarBackup;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenBackupServicoAutomaticoPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlHorarios;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesHorarios;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirHorario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarHorario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirHorario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridHorariosHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridHorarios;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPastas;
        protected global::Ext.Net.Toolbar toolBar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesPastas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirPasta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirPasta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnMarcarPadrao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridPastasHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridPastas;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}
