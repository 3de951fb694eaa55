using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
namespace PelnoDex.Domain.Entities.Operacao.Atendimento.Entrega
{
    /// <summary>
    /// A read-only view keyed by the atendimento item, so it holds one row per item.
    /// </summary>
    [Table(Name = "VwOpr_EntregaAtendimentoItemControle", Description = "View de Entrega Atendimento Item", IsView = true, Resource = "View.VwOpr_EntregaAtendimentoItemControle.sql")]
    public class EntregaAtendimentoItemControleVW : PelnoDexEntity
    {
        /// <summary>
        /// Código do AtendimentoItem (Item do atendimento)
        /// </summary>
        [IncrementalKey]
        [BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Código do Item do Atendimento", IsNullable = false)]
        public AtendimentoItemVO AtendimentoItem { get; set; }

        /// <summary>
        /// Quantidade restante para fazer a entrega no atendimento item pode ser negativo.
        /// </summary>
        [Column(Name = "QuantidadeRestante", Header = "Qtd. Restante", Description = "Quantidade Restante", Scale = 4)]
        public decimal QuantidadeRestante { get; set; }

    }
}
