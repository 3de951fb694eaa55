/*
 * Reads one fuelling per sale item from the VwOpr_VendaItemAbastecimento mapping, keyed by sale
 * and item codes together. Each row carries the fuelling, its optional source fuelling, the nozzle
 * and optional alternative nozzle text, the operator and the time. It also holds volume and price
 * totals, the sale's state and whether the item was cancelled.
 */
using Veltatec.Data.Framework.Attributes;
using System;
using System.Data;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "VwOpr_VendaItemAbastecimento", Description = "Abastecimentos dos Itens de Venda")]
    public class VendaItemAbastecimentoVW : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double VendaId { get; set; }

        /// <summary>
        /// Declared int while the other codes here are double, so comparing it with a double item
        /// code converts it to double.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cVendaItem", Header = "Código")]
        public int VendaItemId { get; set; }

        [Column(Name = "cAbastecimento", Header = "Abastecimento Id")]
        public double AbastecimentoId { get; set; }

        [Column(Name = "cAbastecimentoOrigem", Header = "Abastecimento Origem Id", IsNullable = true)]
        public double? AbastecimentoOrigemId { get; set; }

        [Column(Name = "cAbastecimentoBico", Header = "Bico Id")]
        public double BicoId { get; set; }

        [Column(Name = "BicoAlternativo", Header = "Bico Alternativo", IsNullable = true)]
        public string BicoAlternativo { get; set; }

        [Column(Name = "cOperador", Header = "Operador Id", IsNullable = true)]
        public double? OperadorId { get; set; }

        [Column(Name = "DataHora", Header = "Data Hora", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        [Column(Name = "PrecoTotal", Header = "Preco Total")]
        public decimal PrecoTotal { get; set; }

        [Column(Name = "VendaEstado", Header = "Estado da Venda")]
        public VendaEstadoEnum VendaEstado { get; set; }

        /// <summary>
        /// Refers to the item, while VendaEstado describes the sale; they are separate columns, so
        /// a sale's state says nothing about whether one item was cancelled.
        /// </summary>
        [Column(Name = "Cancelado", Header = "Item Cancelado")]
        public bool Cancelado { get; set; }
    }
}
