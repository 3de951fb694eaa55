#pragma warning disable 1591

namespace PelnoDex.Web.Operacoes.Compra {
    
    
    public partial class FrmOperacaoFormacaoPreco {
        
        /// <summary>
        /// Campo cmbEmbalagensFormacaoSimplificada.
        /// Nome gerado automaticamente
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEmbalagensFormacaoSimplificada;
        
        /// <summary>
        /// Campo hiddenOperacaoItemSimplificadaNovo.
        /// Nome gerado automaticamente
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacaoItemSimplificadaNovo;
        
        /// <summary>
        /// Campo txtPrecoCustoSimplificadaNovo.
        /// Nome gerado automaticamente
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoSimplificadaNovo;
        
        /// <summary>
        /// Campo cmbEmbalagens.
        /// Nome gerado automaticamente
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEmbalagens;

        /// <summary>
        /// Campo hiddenOperacaoItemNovo.
        /// Nome gerado automaticamente
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacaoItemNovo;
        
        /// <summary>
        /// Campo txtPrecoCompraNovo.
        /// Nome gerado automaticamente
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraNovo;
    }
}
#pragma warning restore 1591
