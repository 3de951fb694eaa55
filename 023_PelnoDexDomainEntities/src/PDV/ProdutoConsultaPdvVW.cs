/*
 * Reads product packagings for a point-of-sale lookup from the VwCad_ProdutoConsultaPDV view. Rows
 * are keyed by packaging id and carry the product, company, current stock, sale price and a linked
 * uploaded file.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.PDV
{
    [Table(Name = "VwCad_ProdutoConsultaPDV", Description = "Consulta de Produtos - PDV", IsView = true)]
    public class ProdutoConsultaPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cProdutoEmbalagem")]
        public double Id { get; set; }

        [Column(Name = "cProduto")]
        public double ProdutoId { get; set; }

        [Column(Name = "EstoqueAtual")]
        public decimal EstoqueAtual { get; set; }

        [Column(Name = "PrecoVenda")]
        public decimal PrecoVenda { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// The file is reached as a related ArquivoUploadVO through the cArquivo foreign key, not
        /// as a column value of this row.
        /// </summary>
        [BelongsTo(Name = "cArquivo", ForeignKey = "cArquivo")]
        public ArquivoUploadVO Arquivo { get; set; }

        /// <summary>
        /// Returns the base DefaultText unchanged, so display text is the same as without the
        /// override.
        /// </summary>
        public override string DefaultText => base.DefaultText;
    }
}
