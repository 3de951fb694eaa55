/*
 * Reads a product's IBS and CBS tax codes, rates and reductions from the VwProdutosTribCbsIbsPDV
 * view. Each property maps to the column of the same name.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Produto is the only key part and is nullable double.
    /// </summary>
    [Table(Name = "VwProdutosTribCbsIbsPDV")]
    public class PdvProdutosTribCbsIbsVW : SafeEntity
    {
        /// <summary>
        /// Codigo do Produto
        /// </summary>
        [CompositeKeyPart, Column(Name = "Produto")]
        public double? Produto { get; set; }

        /// <summary>
        /// The tax situation code and the classification code are strings, while every rate and
        /// reduction is decimal.
        /// </summary>
        [Column(Name = "CstIbsCbs")]
        public string CstIbsCbs { get; set; }

        [Column(Name = "ClassTribIbsCbs")]
        public string ClassTribIbsCbs { get; set; }

        /// <summary>
        /// The IBS rate is split into a state part and a municipal part.
        /// </summary>
        [Column(Name = "AliquotaIbsUf")]
        public decimal AliquotaIbsUf { get; set; }

        [Column(Name = "AliquotaIbsMun")]
        public decimal AliquotaIbsMun { get; set; }

        [Column(Name = "ReducaoIbs")]
        public decimal ReducaoIbs { get; set; }

        [Column(Name = "ReducaoBaseCalculoIbs")]
        public decimal ReducaoBaseCalculoIbs { get; set; }

        /// <summary>
        /// CBS has one rate plus its own pair of reductions, matching the IBS pair above.
        /// </summary>
        [Column(Name = "AliquotaCbs")]
        public decimal AliquotaCbs { get; set; }

        [Column(Name = "ReducaoCbs")]
        public decimal ReducaoCbs { get; set; }

        [Column(Name = "ReducaoBaseCalculoCbs")]
        public decimal ReducaoBaseCalculoCbs { get; set; }
    }
}
