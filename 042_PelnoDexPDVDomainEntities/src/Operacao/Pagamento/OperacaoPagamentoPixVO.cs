/*
 * Represents a Pix payment entry built on the generic payment. It adds a required bank account
 * link, an optional payer description and Pix identifier, and a reversal flag.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoPix", Description = "Tabela de Pagamentos - Pix")]
    public class OperacaoPagamentoPixVO : OperacaoPagamentoGenericVO
    {
        [IncrementalKey, Column(Name = "cPagamentoPix", Header = "Código")]
        public override double? Id { get; protected set; }

        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", IsNullable = false, Lazy = false)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        [Column(Name = "DescricaoPagador", Header = "Descrição/Pagador", Length = 60, IsNullable = true)]
        public String DescricaoPagador { get; set; }

        [Column(Name = "IdePix", Header = "Ide Pix", Length = 60, IsNullable = true)]
        public String IdePix { get; set; }

        /// <summary>
        /// A non-nullable bool that stays false until set.
        /// </summary>
        [Column(Name = "IsPixEstornado", Header = "É Pix Estornado?")]
        public bool IsPixEstornado { get; set; }
    }
}
