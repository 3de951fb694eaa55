using Veltatec.Data.Framework.Attributes;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// Items of a table service with the order (pedido) they were sent in.
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoMesaPedidoTemp", Description = "Pedidos de Mesa")]
    public class AtendimentoMesaPedidoTempVW : AtendimentoItemTempVW
    {
        [Column(Name = "DataHoraEnvio", Header = "Data Hora Envio", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEnvio { get; set; }

        [Column(Name = "DataHoraImpressao", Header = "Data Hora Impressao", DbType = DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraImpressao { get; set; }
    }
}
