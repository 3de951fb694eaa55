/*
 * Maps a boleto contract row in TbFin_BoletoContratoPagar. Its key is the link to a
 * DocumentoContratoPagarVO, and it adds a decimal fee.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto
{
    [Table(Name = "TbFin_BoletoContratoPagar", Description = "Tabela de Boletos Financeiros")]
    public class BoletoContratoPagarVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Boleto", Lazy = true)]
        public DocumentoContratoPagarVO DocumentoContratoPagar { get; set; }

        /// <summary>
        /// The fee column is declared with Default = 0, so it has a defined default when no fee is
        /// set.
        /// </summary>
        [Column(Name = "TaxaValor", Header = "Taxa", Default = 0)]
        public decimal TaxaValor { get; set; }
    }
}
