using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// Instalment of a sale payment, with its share of products and services.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoFaturamentoParcela", Description = "Tabela de Parcelas do Faturamento do Atendimento")]
    public class AtendimentoFaturamentoParcelaVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAtendimentoFaturamentoParcela", Header = "Parcela")]
        public double? Id { get; set; }

        /// <summary>
        /// Composite key with the payment, so the incremented Id numbers instalments within it.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cAtendimentoFaturamento", ForeignKey = "cAtendimentoFaturamento", IsNullable = false)]
        public AtendimentoFaturamentoVO AtendimentoFaturamento { get; set; }

        [Column(Name = "Emissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "ValorProduto", Header = "Valor Produtos", Default = 0)]
        public decimal ValorProduto { get; set; }

        [Column(Name = "ValorServico", Header = "Valor Serviços", Default = 0)]
        public decimal ValorServico { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public FaturamentoTipoEnum Tipo { get; set; }

        [Column(Name = "NumeroCheque", Header = "Número", Description = "Número do Cheque", IsNullable = true)]
        public string NumeroCheque { get; set; }

        /// <summary>
        /// The instalment number is the Id within its payment; a null Id before saving converts to 0.
        /// </summary>
        public int Parcela { get { return Convert.ToInt32(Id); } }
    }
}
