namespace PelnoDex.Web.Cadastros.Grade
{
    public partial class FrmCad_GradeProdutoOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowGradeEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel11;

        protected global::Ext.Net.Toolbar Toolbar3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnPreencherDescricaoNovaEmbalagem;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemGrade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemGradeDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemCadastroGradeDescricao;

        protected global::Ext.Net.CompositeField cpfEAN;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemCadastroGradeEAN;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLinkButton linkGeraNovoEAN;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGrade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.ColumnLayout ColumnLayout2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenGradePrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::Ext.Net.CompositeField CompositeField4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemBase;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemBaseDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGradeMontada;

        protected global::PelnoDex.Web.Gui.Controls.Cadastro.Grade.GridGrade gridGradeMontada;
    }
}
