/*
 * Describes one settlement record for receivables in the data layer. Each property carries a
 * column attribute naming its column in the BaixaCR table, and the class adds no behaviour beyond
 * what SafeEntity supplies.
 */
using System;
using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    /// <summary>
    /// Classe que representa a entidade de Baixas de Contas a Receber
    /// </summary>
    [TableAttribute(Name = "BaixaCR", Description = "Tabela de Baixas - Contas Receber")]
    public class BaixaContasReceberVO : SafeEntity
    {
        /// <summary>
        /// The setter is protected, so only this class or a subclass can assign the key. Outside
        /// code can only read it, and it stays null on a new instance until it is set.
        /// </summary>
        [IncrementalKey]
        [ColumnAttribute(Name = "Codigo", Description = "Código da Baixa")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Amounts are decimal and start at 0. No member here derives TotalPago from the capital,
        /// interest or discount values; each is stored as assigned.
        /// </summary>
        [ColumnAttribute(Name = "TCapital", Header = "Total Capital")]
        public decimal TotalCapital { get; set; }

        //Valores DESCONTOS E Acrescimos no Capital
        [ColumnAttribute(Name = "DescCapital", Header = "Desconto Total Capital")]
        public decimal DescontoCapital { get; set; }

        [ColumnAttribute(Name = "DescJuros", Header = "Desconto Juros")]
        public decimal DescontoJuros { get; set; }

        [ColumnAttribute(Name = "TJuros", Header = "Total Juros")]
        public decimal TotalJuros { get; set; }

        [ColumnAttribute(Name = "TPago", Header = "Total Pago")]
        public decimal TotalPago { get; set; }

        [ColumnAttribute(Name = "Concluido", Header = "Concluido?")]
        public bool Concluido { get; set; }

        [ColumnAttribute(Name = "Usuario", Header = "Usuário", IsNullable = true)]
        public string Usuario { get; set; }

        [ColumnAttribute(Name = "Data", IsNullable = true)]
        public DateTime? Data { get; set; }
    }
}
