/*
 * Extends VendaPagamentoCartaoVO for the CartaoCredito table with the PDV opening id, a PDV origin
 * document text of up to 100 characters and an IsTef flag.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "CartaoCredito", Description = "Tabela de Pagamentos de Venda - Cartão Crédito/Débito")]
    public class PdvVendaPagamentoCartaoVO : VendaPagamentoCartaoVO
    {
        [Column(Name = "AberturaPDV", Header = "ID Abertura PDV", IsNullable = true)]
        public double? AberturaPdv { get; set; }

        [Column(Name = "IdOrigemPDV", Header = "Nr Doc", Length = 100, IsNullable = true)]
        public string IdOrigemPdv { get; set; }

        [Column(Name = "IsTef", Header = "É TEF?", IsNullable = true)]
        public bool IsTef { get; set; }
    }
}
