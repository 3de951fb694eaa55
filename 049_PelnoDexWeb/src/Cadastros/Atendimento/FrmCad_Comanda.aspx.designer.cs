namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_Comanda
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowIntervaloComandas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarCadastroIntervalosComandas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarCadastroIntervalosComandas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrefixoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkConcatenarCodigoDescricao;
        protected global::Ext.Net.CompositeField CompositeField8;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoFinal;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroFinal;
    }
}
