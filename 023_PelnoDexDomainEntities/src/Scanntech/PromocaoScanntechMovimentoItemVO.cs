/*
 * Links one sale attendance item to a Scanntech promotion movement and records which promotion
 * applied and the discounted price. The promotion id, item, type and quantity are plain nullable
 * columns, not references to the promotion tables.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Domain.Entities.Scanntech
{
    [Table(Name = BaseVO.PrefixoTabela + "Opr_PromocaoScanntechMovimentoItem", Description = "Promoções ScannTech - Movimento Item")]
    public class PromocaoScanntechMovimentoItemVO : PelnoDexEntity
    {
        #region Propriedades
        /// <summary>
        /// The attendance item is the only key part, so each attendance item has at most one row
        /// here.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Código do Item do Atendimento", IsNullable = false)]
        public AtendimentoItemVO AtendimentoItem { get; set; }

        [BelongsTo(Name = "cMovimento", ForeignKey = "cMovimento", Description = "Código do Movimento", IsNullable = false)]
        public PromocaoScanntechMovimentoVO Movimento { get; set; }

        [Index]
        [Column(Name = "IdPromocaoScanntech", Header = "ID da Promoção Scanntech")]
        public double? IdPromocaoScanntech { get; set; }
        #region Promocao

        /// <summary>
        /// Nullable, so an item that no promotion applied to can leave the promotion columns empty.
        /// </summary>
        [Column(Name = "cPromocao", Header = "Promoção Scanntech - ID", IsNullable = true)]
        public double? PromocaoId { get; set; }

        [Column(Name = "PromocaoItem", Header = "Promoção Scanntech - Item", IsNullable = true)]
        public double? PromocaoItem { get; set; }

        [Column(Name = "PromocaoTipo", Header = "Promoção Scanntech - Tipo", IsNullable = true)]
        public int? PromocaoTipo { get; set; }

        [Column(Name = "PromocaoQuantidade", Header = "Promoção Scanntech - Quantidade", IsNullable = true)]
        public int? PromocaoQuantidade { get; set; }
        #endregion

        /// <summary>
        /// A precision of 20 with a scale of 4 allows 16 digits before the decimal point and 4
        /// after it.
        /// </summary>
        [Column(Name = "PrecoVendaComDesconto", Header = "Pr. Venda com Descto", Description = "Preço de Venda com Desconto", Precision = 20, Scale = 4)]
        public decimal PrecoVendaComDesconto { get; set; }
        #endregion

    }
}
