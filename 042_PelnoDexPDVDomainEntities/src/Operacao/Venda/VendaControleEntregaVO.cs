/*
 * Keeps delivery control details for a sale, mapped to TbOpr_VendaControleEntrega; the sale code
 * is the only key, so each sale has at most one row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaControleEntrega", Description = "Controle de Entrega da Venda")]
    public class VendaControleEntregaVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double? VendaId { get; set; }

        [Column(Name = "QuantidadeCaixas", Header = "Quantidade Caixas", IsNullable = true)]
        public int? QuantidadeCaixas { get; set; }

        /// <summary>
        /// Free text of up to 200 characters; nothing here checks it against QuantidadeCaixas.
        /// </summary>
        [Column(Name = "NumerosCaixas", Header = "Numeros Caixas", Length = 200, IsNullable = true)]
        public string NumerosCaixas { get; set; }

        [Column(Name = "Obs", Header = "Obs", Length = 600, IsNullable = true)]
        public string Obs { get; set; }
    }
}
