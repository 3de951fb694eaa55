/*
 * Records one table order within a service: the seller, an optional point of sale, when it was
 * placed, and optional send and print times. Its own id together with the service id identifies
 * it.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoMesaPedidoTemp", Description = "Tabela de Pedidos Mesa")]
    public class AtendimentoMesaPedidoTempVO : PdvEntity
    {
        [CompositeKeyPart, Column(Name = "cAtendimentoMesaPedido", Header = "Código do Pedido", IsNullable = false)]
        public double Id { get; set; }

        [CompositeKeyPart, Column(Name = "cAtendimento", Header = "Atendimento", IsNullable = false)]
        public double AtendimentoId { get; set; }

        [Column(Name = "cVendedor", Header = "Vendedor", IsNullable = false)]
        public double VendedorId { get; set; }

        [Column(Name = "cPontoVenda", Header = "Ponto de Venda")]
        public double? PontoVendaId { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", DbType = DbType.DateTime)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Both later timestamps are nullable, so an order can exist before either time is
        /// recorded.
        /// </summary>
        [Column(Name = "DataHoraEnvio", Header = "Data/Hora Envio", DbType = DbType.DateTime)]
        public DateTime? DataHoraEnvio { get; set; }

        [Column(Name = "DataHoraImpressao", Header = "Data/Hora Impressão", DbType = DbType.DateTime)]
        public DateTime? DataHoraImpressao { get; set; }

        public override string ToString()
        {
            // Prints the service id first, then the order id: AtendimentoId 15 and Id 3 give "15 -
            // 3".
            return string.Format("{0} - {1}", AtendimentoId, Id);
        }
    }
}
