namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmTarefaIncluir
    {
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected Ext.Net.CompositeField CompositeField3;

        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProjeto;

        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProjetoDescricao;

        protected Ext.Net.CompositeField CompositeField4;

        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtSolicitacao;

        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtSolicitacaoDescricao;

        protected Ext.Net.CompositeField CompositeField1;

        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtDesenvolvedor;

        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDesenvolvedorDescricao;

        protected Ext.Net.CompositeField CompositeField2;

        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtDesenvolvedorTeste;

        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDesenvolvedorTesteDescricao;

        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDuracao;

        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrazo;

        protected PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraPrazo;

        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}
