/*
 * Maps the VwCad_ReclassificacaoFiscalProduto view, which relates a reclassification code to a
 * product packaging code with a decimal proportion. No key attribute is declared.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.EFD
{
    [Table(Name = "VwCad_ReclassificacaoFiscalProduto", IsView = true)]
    public class ReclassificacaoFiscalProdutoVW : SafeEntity
    {
        [Column(Name = "ReclassificacaoFiscal")]
        public double ReclassificacaoFiscal { get; set; }

        [Column(Name = "ProdutoEmbalagem")]
        public double ProdutoEmbalagem { get; set; }

        [Column(Name = "Proporcao")]
        public decimal Proporcao { get; set; }
    }
}
