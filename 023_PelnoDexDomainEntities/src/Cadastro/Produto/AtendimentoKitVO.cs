/*
 * Maps one row of the kit table, linking an atendimento to a product packaging entirely through
 * attributes read by the data framework, with no behaviour beyond the mapped properties.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Id is marked as an incremental key and Atendimento as a composite key part, while
    /// ProdutoEmbalagem is only a reference resolved through the cProdutoEmbalagem foreign key and
    /// plays no key role.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoKit", Description = "Tabela de Kits de Atendimento")]
    public class AtendimentoKitVO : PelnoDexEntity
    {
        /// <summary>
        /// Código do Kit
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAtendimentoKit", Header = "Código")]
        public double? Id { get; set; }
        
        /// <summary>
        /// Código do Atendimento
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento")]
        public AtendimentoVO Atendimento { get; set; }

        /// <summary>
        /// Código do Produto Embalagem
        /// </summary>
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }
    }
}
