using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Entidade de Promoção Scanntech Itens
    /// </summary>
    [Table(Name = "PromocaoScanntechItem", Description = "Promoções ScannTech - Itens")]
    public class PromocaoScanntechItemVO : SafeEntity
    {
        /// <summary>
        /// Código da Promoção
        /// </summary>
        [CompositeKeyPart, Column(Name = "Promocao")]
        public double PromocaoId { get; set; }
        /// <summary>
        /// Código do Item (Incremental)
        /// </summary>
        [CompositeKeyPart, Column(Name = "Item")]
        public double PromocaoItemId { get; set; }
        /// <summary>
        /// Tipo 
        /// (0 - Pague X Leve Y (Desconto % atribuído ao preço de varejo),  
        ///  1 - Pague X Leve Y (Produto grátis do estoque),  
        ///  2 - Leve Pague Y (Desconto %),  
        ///  3 - Leve Pague Y (Assume o preço de Promoção),  
        ///  4 - Leve Pague Y (Com limite por venda),  
        ///  5 - Pague Leve (Todo item dessa ref vai para o kit, não fica avuls),  
        ///  6 - Leve 2 (percentual) Pague o 3 (percentual),  
        ///  7 - Pague Y (Assume o preço de Promoção),  
        ///  8 - Quantidade Minima (Preço Especial ouando atinge quantidade mínima))
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", IsNullable = false)]
        public int Tipo { get; set; }
        /// <summary>
        /// Quantidade do Item em totalidade (Atacado)
        /// </summary>
        [Column(Name = "Quantidade")]
        public int Quantidade { get; set; }
        /// <summary>
        /// Shows the promotion and item codes, for example "12 - 3". Both are doubles, so whole
        /// values print with no decimals. Tipo uses the same codes as PromocaoScanntechVO.Tipo, and
        /// the two lists should be kept in step.
        /// </summary>
        public override string DefaultText => string.Format("{0} - {1}", PromocaoId, PromocaoItemId);
    }
}
