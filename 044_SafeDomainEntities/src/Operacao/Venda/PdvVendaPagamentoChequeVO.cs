/*
 * Extends VendaPagamentoChequeVO for the Cheques table with the nullable PDV opening id and a PDV
 * origin document text of up to 100 characters.
 */
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "Cheques", Description = "Tabela de Pagamentos de Venda - Cheque")]
    public class PdvVendaPagamentoChequeVO : VendaPagamentoChequeVO
    {
        [Column(Name = "AberturaPDV", Header = "ID Abertura PDV", IsNullable = true)]
        public double? AberturaPdv { get; set; }

        [Column(Name = "IdOrigemPDV", Header = "Nr Doc", Length = 100, IsNullable = true)]
        public string IdOrigemPdv { get; set; }
    }
}
