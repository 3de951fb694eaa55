/*
 * Maps one row of the Vendas table: who sold, from which cash account, to which client, under
 * which payment plan and when, the total with discount and surcharge, fiscal printer data, and
 * flags for closed, cancelled and pre-sale. Date and time are kept apart, with Data as a DateTime
 * and Hora as text, so a full timestamp has to be assembled from both.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Cliente;

namespace Safe.Domain.Entities.Operacao.Financeiro.Venda
{
    [Table(Name = "Vendas", Description = "Tabela de Vendas")]
    public class VendaSiscobraVO : SafeEntity
    {
        [Column(Name = "Codigo", Header = "Código"), IncrementalKey]
        public double? Id { get; set; }

        [Column(Name = "Vendedor", Header = "Vendedor", IsNullable = false)]
        public double? Vendedor { get; set; }

        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta", IsNullable = false)]
        public double? CaixaConta { get; set; }

        /// <summary>
        /// Cliente is the only reference loaded as an object, and it is marked Lazy. Seller, cash
        /// account and plan are plain codes in double? properties.
        /// </summary>
        [BelongsTo(ForeignKey = "Codigo", Name = "Cliente", Header = "Cliente", Lazy = true)]
        public ClienteSafeVO Cliente { get; set; }

        [Column(Name = "CondicoesPagamento", Header = "Plano", IsNullable = true)]
        public double? PlanoPagamento { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora")]
        public string Hora { get; set; }

        [Column(Name = "Obs", Header = "Observações", Length = 600)]
        public string Observacoes { get; set; }

        /// <summary>
        /// Total, discount and surcharge are held as separate decimal amounts, and the class does
        /// not derive any one of them from the others.
        /// </summary>
        [Column(Name = "TotalVenda", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "Descontos", Header = "Desconto(R$)")]
        public decimal DescontoValor { get; set; }

        [Column(Name = "Juros", Header = "Acréscimo(R$)")]
        public decimal AcrescimoValor { get; set; }

        /// <summary>
        /// The COO and the serial number are both nullable columns. The serial number is capped at
        /// 20 characters.
        /// </summary>
        [Column(Name = "COO", Header = "COO", IsNullable = true)]
        public decimal NumCoo { get; set; }

        [Column(Name = "NumeroSerie", Header = "Número Série ECF", IsNullable = true, Length = 20)]
        public string NumeroSerie { get; set; }

        [Column(Name = "ECF", Header = "ECF")]
        public bool Ecf { get; set; }

        [Column(Name = "Fechada", Header = "Fechada")]
        public bool Fechada { get; set; }

        [Column(Name = "Cancelada", Header = "Cancelada")]
        public bool Cancelada { get; set; }

        [Column(Name = "PreVenda", Header = "PreVenda")]
        public bool PreVenda { get; set; }

        /// <summary>
        /// CodigoCondicional, Proposta, PalmPedido and Comprador are optional links and references
        /// kept on the sale, with text capped at 50, 9 and 50 characters.
        /// </summary>
        [Column(Name = "CodigoCond", Header = "Condicional", IsNullable = true)]
        public double CodigoCondicional { get; set; }

        [Column(Name = "Proposta", Header = "Proposta", IsNullable = true, Length = 50)]
        public string Proposta { get; set; }

        [Column(Name = "PalmPedido", Header = "PalmPedido", IsNullable = true, Length = 9)]
        public string PalmPedido { get; set; }

        [Column(Name = "Comprador", Header = "Comprador", IsNullable = true, Length = 50)]
        public string Comprador { get; set; }
    }
}
