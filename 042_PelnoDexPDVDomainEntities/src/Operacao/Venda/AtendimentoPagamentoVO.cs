/*
 * Links a payment operation to a table service, mapped to TbOpr_AtendimentoPagamento and keyed by
 * an incremental code.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoPagamento", Description = "Pagamentos de Atendimentos")]
    public class AtendimentoPagamentoVO : PdvEntity
    {
        /// <summary>
        /// The setter is protected, so code outside this class and its subclasses cannot assign the
        /// key; a new instance leaves it null.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAtendimentoPagamento", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "cAtendimento", Header = "Atendimento Id")]
        public double AtendimentoId { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Header = "Operacao", IsNullable = true, Lazy = false)]
        public OperacaoVO Operacao { get; set; }
    }
}
