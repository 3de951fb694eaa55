/*
 * Maps the Vendas table, one row per sale, with its seller, cash account, customer, payment plan,
 * date and hour, monetary totals, status flags, buyer name, free text lines and user. Every member
 * is an auto-property, so totals, change, discounts and surcharges are not recomputed from each
 * other. Several properties carry names that differ from their columns, which matters when writing
 * queries against the table.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "Vendas", Description = "Tabela de Vendas")]
    public class VendaVO : SafeEntity
    {
        /// <summary>
        /// IncrementalKey has no GenerationMethod here, as in OsVO, so the attribute's default
        /// applies.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public Double? Id { get; protected set; }

        [Column(Name = "Vendedor", Header = "Vendedor", IsNullable = false)]
        public Double Vendedor { get; set; }

        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta", IsNullable = false)]
        public Double CaixaConta { get; set; }

        [Column(Name = "Cliente", Header = "Cliente", IsNullable = false)]
        public Double Cliente { get; set; }

        [Column(Name = "CondicoesPagamento", Header = "Plano", IsNullable = true)]
        public Double PlanoPagamento { get; set; }

        /// <summary>
        /// Date and hour are split: Data is a DateTime and Hora a string, so both must be set for a
        /// full timestamp.
        /// </summary>
        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora")]
        public String Hora { get; set; }

        [Column(Name = "Obs", Header = "Observações", Length = 600)]
        public String Observacoes { get; set; }

        [Column(Name = "TotalVenda", Header = "Valor Total")]
        public Decimal ValorTotal { get; set; }

        [Column(Name = "Troco", Header = "Valor Total")]
        public Decimal Troco { get; set; }

        /// <summary>
        /// Column Descontos feeds DescontoValor and column Juros feeds AcrescimoValor, so the Juros
        /// column here holds the surcharge, kept apart from JurosEmbutido below.
        /// </summary>
        [Column(Name = "Descontos", Header = "Desconto(R$)")]
        public Decimal DescontoValor { get; set; }

        [Column(Name = "Juros", Header = "Acréscimo(R$)")]
        public Decimal AcrescimoValor { get; set; }

        [Column(Name = "JurosEmbutido", Header = "Juros Embutido(R$)")]
        public Decimal JurosEmbutidoValor { get; set; }

        [Column(Name = "FreteVlr", Header = "Frete Valor(R$)")]
        public Decimal FreteValor { get; set; }

        [Column(Name = "ValorEntrada", Header = "Entrada(R$)")]
        public Decimal EntradaValor { get; set; }

        [Column(Name = "Fechada", Header = "Fechada")]
        public Boolean Fechada { get; set; }

        [Column(Name = "Cancelada", Header = "Cancelada")]
        public Boolean Cancelada { get; set; }

        [Column(Name = "PreVenda", Header = "PreVenda")]
        public Boolean PreVenda { get; set; }

        [Column(Name = "CodigoCond", Header = "Condicional", IsNullable = true)]
        public Double CodigoCondicional { get; set; }

        /// <summary>
        /// PalmPedido is capped at 9 characters, and Comprador and Usuario at 50.
        /// </summary>
        [Column(Name = "PalmPedido", Header = "PalmPedido", Length = 9)]
        public String PalmPedido { get; set; }

        [Column(Name = "Comprador", Header = "Comprador", Length = 50)]
        public String Comprador { get; set; }

        [Column(Name = "TipoVenda", Header = "Tipo Venda")]
        public String TipoVenda { get; set; }

        /// <summary>
        /// Five fixed text lines, each up to 125 characters, are stored as separate columns rather
        /// than a list.
        /// </summary>
        [Column(Name = "Linha1", Header = "Linha 1", Length = 125)]
        public String Linha1 { get; set; }

        [Column(Name = "Linha2", Header = "Linha 2", Length = 125)]
        public String Linha2 { get; set; }

        [Column(Name = "Linha3", Header = "Linha 3", Length = 125)]
        public String Linha3 { get; set; }

        [Column(Name = "Linha4", Header = "Linha 4", Length = 125)]
        public String Linha4 { get; set; }

        [Column(Name = "Linha5", Header = "Linha 5", Length = 125)]
        public String Linha5 { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Length = 50)]
        public String Usuario { get; set; }

        /// <summary>
        /// SaldoDescVendedor is the only column in this class with no Header.
        /// </summary>
        [Column(Name = "SaldoDescVendedor")]
        public Decimal SaldoDescVendedor { get; set; }
        
    }
}
