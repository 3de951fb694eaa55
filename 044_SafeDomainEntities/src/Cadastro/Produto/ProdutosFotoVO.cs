/*
 * Maps the ProdutosFoto table to an entity through the framework's Table and Column attributes.
 * Each property reads and writes the column named in its attribute, so NumeroFoto is stored in
 * Codigo and the picture bytes in Arq.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Photos of a product, numbered per product.
    /// </summary>
    [Table(Name = "ProdutosFoto")]
    public class ProdutosFotoVO : SafeEntity
    {
        /// <summary>
        /// The database generates Id, and its setter is protected, so callers never assign it and a
        /// new instance has it null.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Database)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; protected set; }

        [Column(Name = "Produto", Header = "Código do Produto", Description = "Código do Produto")]
        public double Produto { get; set; }

        [Column(Name = "Codigo", Header = "Número da foto", Description = "Número da foto")]
        public int NumeroFoto { get; set; }

        [Column(Name = "Arq", Header = "Arquivo foto", Description = "Arquivo foto", IsMax = true, DbType = System.Data.DbType.Binary)]
        public byte[] Foto { get; set; }

        [Column(Name = "Stream", Header = "Stream", Description = "Stream")]
        public bool Stream { get; set; }
    }
}
