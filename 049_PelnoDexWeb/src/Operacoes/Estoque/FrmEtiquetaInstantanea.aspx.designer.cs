namespace PelnoDex.Web.Operacoes.Estoque {


    public partial class FrmEtiquetaInstantanea {

        protected global::Ext.Net.Panel Panel1;

        protected global::Ext.Net.Image Image2;

        protected global::Ext.Net.Image Image1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEtiquetas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEmbalagemDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEmbalagemPreco;
    }
}
