namespace PelnoDex.Web.Operacoes.EFD
{
  public partial class FrmSPEDTabela_4_3_12
  {
    protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowUpdate;

    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;

    protected global::Ext.Net.Toolbar WindowToolbar;

    protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarTabela;

    protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;

    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;

    protected global::Ext.Net.FileUploadField UploadField;

    protected global::Ext.Net.BorderLayout layoutPrincipal1;

    protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

    protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

    protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
  }
}
