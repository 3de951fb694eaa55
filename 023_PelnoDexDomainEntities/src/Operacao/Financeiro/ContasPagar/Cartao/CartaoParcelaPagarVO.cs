/*
 * Maps a card installment in TbFin_CartaoParcelaPagar. It overrides the inherited
 * DocumentoParcelaPagar property to make it the lazy composite key. It reaches its
 * CartaoContratoPagarVO through the shared cDocumentoContratoPagar column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao
{
    [Table(Name = "TbFin_CartaoParcelaPagar", Description = "Tabela de Parcelas de Cartão Financeiro")]
    public class CartaoParcelaPagarVO : DocumentoParcelaPagarImpl
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoParcelaPagar", ForeignKey = "cDocumentoParcelaPagar", Description = "Código da Parcela do Cartão", Lazy = true)]
        public override DocumentoParcelaPagarVO DocumentoParcelaPagar { get; set; }

        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Cartão", Lazy = true)]
        public CartaoContratoPagarVO CartaoContratoPagar { get; set; }

        /// <summary>
        /// This is an installment-level brand, nullable and not Lazy, kept apart from the brand on
        /// the card contract.
        /// </summary>
        [BelongsTo(Name = "cBandeiraCartao", ForeignKey = "cBandeiraCartao", IsNullable = true)]
        public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }
    }
}
