namespace PelnoDex.Web.Operacoes.Dev
{
  public partial class FrmTarefaOperacao
  {
    protected global::Ext.Net.Viewport Viewport1;
    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
    protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
    protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
    protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowAlterarAtividade;
    protected global::Ext.Net.Toolbar windowToolbar;
    protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAtividade;
    protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAtividade;
    protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtividade;
    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
    protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicio;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraInicio;
    protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinal;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraFinal;
    protected global::Ext.Net.BorderLayout BorderLayout1;
    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
    protected global::Ext.Net.ColumnLayout ColumnLayout1;
    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
    protected global::Ext.Net.CompositeField CompositeField6;
    protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProjeto;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProjetoDescricao;
    protected global::Ext.Net.CompositeField CompositeField4;
    protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtSolicitacao;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSolicitacaoDescricao;
    protected global::Ext.Net.CompositeField CompositeField3;
    protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioDelegador;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDelegadorDescricao;
    protected global::Ext.Net.CompositeField CompositeField1;
    protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtDesenvolvedor;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDesenvolvedorDescricao;
    protected global::Ext.Net.CompositeField CompositeField2;
    protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtDesenvolvedorTeste;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDesenvolvedorTesteDescricao;
    protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEstado;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDuracao;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtHorasPercorridas;
    protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrazo;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraPrazo;
    protected global::Ext.Net.CompositeField CompositeField5;
    protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioUltimo;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioUltimoDescricao;
    protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataUltimo;
    protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridTarefaAtividade;
    protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridTarefaHistoricoHiddenPreFilters;
    protected global::Ext.Net.Menu gridTarefaHistoricoContextMenu;
    protected global::Ext.Net.MenuItem menuExibirAnexos;
    protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridTarefaCommit;
    protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridTarefaCommitHiddenPreFilters;
  }
}
