/*
 * Reads rows of the VwLeituraBicoPDV view, one per nozzle reading. Each row holds the nozzle,
 * seller and product codes next to their descriptions, the total price and volume, the pump unit
 * price, the meter reading and a blocked flag. Because IsView is set, the class maps a view, and
 * its key is the non-nullable Codigo marked CompositeKeyPart instead of an incremental key.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "VwLeituraBicoPDV", IsView = true)]
    public class PdvAbastecimentoVW : SafeEntity
    {
        [Column(Name = "Codigo", Header = "Código"), CompositeKeyPart]
        public double Id { get; set; }

        [Column(Name = "Bico", Header = "Bico")]
        public string Bico { get; set; }

        /// <summary>
        /// BicoId, Vendedor and Produto are nullable, so a reading can have no linked nozzle,
        /// seller or product code while Bico still holds its text.
        /// </summary>
        [Column(Name = "BicoCodigo", Header = "Código do Bico")]
        public double? BicoId { get; set; }

        [Column(Name = "BicoDescricao", Header = "Descrição do Bico")]
        public string BicoDescricao { get; set; }

        [Column(Name = "BicoAlternativoPDV", Header = "Descrição do Bico - PDV")]
        public string BicoAlternativoPDV { get; set; }

        [Column(Name = "tPreco", Header = "Preço Total")]
        public decimal PrecoTotal { get; set; }

        [Column(Name = "tQtd", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        /// <summary>
        /// DbType DateTime with IsOnlyDatePart false keeps the time of day, so readings taken on
        /// the same date keep their distinct times.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Vendedor", Header = "Vendedor")]
        public double? Vendedor { get; set; }

        [Column(Name = "VendedorDescricao", Header = "Nome do Vendedor")]
        public string VendedorDescricao { get; set; }

        [Column(Name = "Produto", Header = "Produto")]
        public double? Produto { get; set; }

        [Column(Name = "ProdutoDescricao", Header = "Descrição do Produto")]
        public string ProdutoDescricao { get; set; }

        [Column(Name = "Encerrante", Header = "Encerrante")]
        public decimal Encerrante { get; set; }

        [Column(Name = "PrecoUnitario", Header = "Preço Unitário Bomba")]
        public decimal PrecoUnitario { get; set; }

        [Column(Name = "IsBloqueado", Header = "Está bloqueado?")]
        public bool IsBloqueado { get; set; }
    }
}
