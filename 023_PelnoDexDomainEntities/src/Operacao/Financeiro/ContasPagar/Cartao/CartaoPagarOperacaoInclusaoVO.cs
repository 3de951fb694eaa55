/*
 * Maps a record in TbOpr_FinanceiroCartaoPagarOperacaoInclusao linking an OperacaoVO to payable
 * card inclusion. The operation link is the composite key, is non-nullable, and is not marked
 * Lazy.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao
{
    [Table(Name = "TbOpr_FinanceiroCartaoPagarOperacaoInclusao", Description = "Tabela de Operações Inclusao de Cartao Receber")]
    public class CartaoPagarOperacaoInclusaoVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
