namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor {
    
    
    public partial class FrmNotaFiscalFornecedorFormacaoPreco {
        
        /// <summary>
        /// btnConfirmar control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        
        /// <summary>
        /// txtModelo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;
        
        /// <summary>
        /// txtSerie control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;
        
        /// <summary>
        /// txtNumero control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        
        /// <summary>
        /// menuFormarPreco control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem menuFormarPreco;

        /// <summary>
        /// txtPrecoCustoSimplificadaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoSimplificadaNovo;
        
        /// <summary>
        /// txtMarkUpPercentualSimplificadaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPercentualSimplificadaNovo;
        
        /// <summary>
        /// txtPrecoVendaSugeridoSimplificadaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaSugeridoSimplificadaNovo;
        
        /// <summary>
        /// btnConfirmarFormacaoPreco control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarFormacaoPreco;

        /// <summary>
        /// txtProdutoEmbalagem control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        
        /// <summary>
        /// txtPrecoCompraNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCompraNovo;
        
        /// <summary>
        /// txtFreteEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteEntradaPercentualNovo;
        
        /// <summary>
        /// txtFreteEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteEntradaValorNovo;
        
        /// <summary>
        /// txtOutrasDespesasEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasEntradaPercentualNovo;
        
        /// <summary>
        /// txtOutrasDespesasEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrasDespesasEntradaValorNovo;
        
        /// <summary>
        /// txtDescontoEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoEntradaPercentualNovo;
        
        /// <summary>
        /// txtDescontoEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescontoEntradaValorNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsEntradaValorNovo;
        
        /// <summary>
        /// txtIcmsDesoneradoEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsDesoneradoEntradaPercentualNovo;
        
        /// <summary>
        /// txtIcmsDesoneradoEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIcmsDesoneradoEntradaValorNovo;
        
        /// <summary>
        /// txtAliquotaIcmsEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIcmsEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsEntradaValorNovo;
        
        /// <summary>
        /// btnDescricaoIcmsEntradaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsEntradaNovo;
        
        /// <summary>
        /// txtMvaEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaEntradaPercentualNovo;
        
        /// <summary>
        /// txtMvaEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaEntradaValorNovo;
        
        /// <summary>
        /// txtPautaEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPautaEntradaValorNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsStEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsStEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStEntradaValorNovo;
        
        /// <summary>
        /// txtAliquotaIcmsStCreditoEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIcmsStEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIcmsStEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStEntradaValorNovo;
        
        /// <summary>
        /// btnDescricaoIcmsStEntradaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsStEntradaNovo;
        
        /// <summary>
        /// txtAliquotaIpiEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIpiEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiEntradaValorNovo;
        
        /// <summary>
        /// txtAliquotaPisEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaPisEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisEntradaValorNovo;
        
        /// <summary>
        /// txtAliquotaCofinsEntradaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsEntradaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaCofinsEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsEntradaValorNovo;
        
        /// <summary>
        /// txtFreteFaturamentoEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFreteFaturamentoEntradaValorNovo;
        
        /// <summary>
        /// txtImpostosFaturamentoEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostosFaturamentoEntradaValorNovo;
        
        /// <summary>
        /// txtOutrosFaturamentoEntradaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOutrosFaturamentoEntradaValorNovo;
        
        /// <summary>
        /// txtPrecoCustoNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoCustoNovo;
        
        /// <summary>
        /// txtAliquotaSimplesSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaSimplesSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaSimplesSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaSimplesSaidaValorNovo;
        
        /// <summary>
        /// txtImpostoRendaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostoRendaPercentualNovo;
        
        /// <summary>
        /// txtImpostoRendaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpostoRendaValorNovo;
        
        /// <summary>
        /// txtAliquotaCsllPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCsllPercentualNovo;
        
        /// <summary>
        /// txtAliquotaCsllValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCsllValorNovo;
        
        /// <summary>
        /// txtAliquotaCppPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCppPercentualNovo;
        
        /// <summary>
        /// txtAliquotaCppValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCppValorNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsSaidaValorNovo;
        
        /// <summary>
        /// txtAliquotaIcmsSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIcmsSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsSaidaValorNovo;
        
        /// <summary>
        /// btnDescricaoIcmsSaidaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PImageButton btnDescricaoIcmsSaidaNovo;
        
        /// <summary>
        /// txtMvaSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMvaSaidaPercentualNovo;
        
        /// <summary>
        /// txtPautaSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPautaSaidaValorNovo;
        
        /// <summary>
        /// txtAliquotaReducaoIcmsStSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaReducaoIcmsStSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIcmsStSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIcmsStCreditoSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIcmsStCreditoSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIpiSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaIpiSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaIpiSaidaValorNovo;
        
        /// <summary>
        /// txtAliquotaPisSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaPisSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaPisSaidaValorNovo;
        
        /// <summary>
        /// txtAliquotaCofinsSaidaPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsSaidaPercentualNovo;
        
        /// <summary>
        /// txtAliquotaCofinsSaidaValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAliquotaCofinsSaidaValorNovo;
        
        /// <summary>
        /// txtCustoFuncionalPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCustoFuncionalPercentualNovo;
        
        /// <summary>
        /// txtCustoFuncionalValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCustoFuncionalValorNovo;
        
        /// <summary>
        /// txtComissaoPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoPercentualNovo;
        
        /// <summary>
        /// txtComissaoValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissaoValorNovo;
        
        /// <summary>
        /// txtLucroPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroPercentualNovo;
        
        /// <summary>
        /// txtLucroValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroValorNovo;
        
        /// <summary>
        /// txtLucroAtacadoPercentualNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroAtacadoPercentualNovo;
        
        /// <summary>
        /// txtLucroAtacadoValorNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLucroAtacadoValorNovo;
        
        /// <summary>
        /// txtPrecoVendaNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoVendaNovo;
        
        /// <summary>
        /// txtPrecoAtacadoSugeridoNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoAtacadoSugeridoNovo;
        
        /// <summary>
        /// txtPrecoAtacadoNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoAtacadoNovo;
        
        /// <summary>
        /// txtPrecoEquilibrioFiscalNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoEquilibrioFiscalNovo;
        
        /// <summary>
        /// txtPrecoEquilibrioNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrecoEquilibrioNovo;
        
        /// <summary>
        /// txtMarkUpNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpNovo;
        
        /// <summary>
        /// txtMarkUpPrecoCompraNovo control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMarkUpPrecoCompraNovo;
    }
}
