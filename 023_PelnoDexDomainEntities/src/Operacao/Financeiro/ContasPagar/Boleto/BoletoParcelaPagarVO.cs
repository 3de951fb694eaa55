/*
 * Maps one boleto installment in TbFin_BoletoParcelaPagar. It overrides the DocumentoParcelaPagar
 * property inherited from DocumentoParcelaPagarImpl so that this table can attach its own
 * composite-key and foreign-key attributes. It then adds the parent boleto contract, an optional
 * cedente and the boleto's text fields.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto
{
    [Table(Name = "TbFin_BoletoParcelaPagar", Description = "Tabela de Parcelas de Boleto Financeiro")]
    public class BoletoParcelaPagarVO : DocumentoParcelaPagarImpl
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoParcelaPagar", ForeignKey = "cDocumentoParcelaPagar", Description = "Código da Parcela do Boleto", Lazy = true)]
        public override DocumentoParcelaPagarVO DocumentoParcelaPagar { get; set; }

        /// <summary>
        /// This uses the same cDocumentoContratoPagar column that BoletoContratoPagarVO uses as its
        /// key. That shared column is what links each installment to its boleto contract.
        /// </summary>
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Boleto", Lazy = true)]
        public BoletoContratoPagarVO BoletoContratoPagar { get; set; }

        /// <summary>
        /// Nullable and lazy, so an installment can exist without a cedente.
        /// </summary>
        [BelongsTo(Name = "cCedente", ForeignKey = "cCedente", Description = "Código do Cedente", IsNullable = true, Lazy = true)]
        public FinanceiroCedenteVO Cedente { get; set; }

        /// <summary>
        /// LinhaDigitavel, NossoNumero and Instrucao are all nullable strings with no declared
        /// Length.
        /// </summary>
        [Column(Name = "LinhaDigitavel", Header = "Linha Digitável", Description = "Linha Digitável", IsNullable = true)]
        public string LinhaDigitavel { get; set; }

        [Column(Name = "NossoNumero", Header = "Nosso Número", Description = "Nosso Número", IsNullable = true)]
        public string NossoNumero { get; set; }

        [Column(Name = "Instrucao", Header = "Instrução", Description = "Instrução do Boleto", IsNullable = true)]
        public string Instrucao { get; set; }
    }
}
