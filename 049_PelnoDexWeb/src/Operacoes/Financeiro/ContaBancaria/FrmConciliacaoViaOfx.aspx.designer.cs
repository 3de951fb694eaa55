namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmConciliacaoViaOfx
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;

        protected global::Ext.Net.FileUploadField fileUploadExtratoOfx;

        protected global::Ext.Net.Toolbar toolbarConciliacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridArquivoExtratoOfx;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consultaConciliacoes;
    }
}
