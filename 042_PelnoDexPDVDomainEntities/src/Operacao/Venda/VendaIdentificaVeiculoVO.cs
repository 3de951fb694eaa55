/*
 * Stores vehicle details for a sale, mapped to TbOpr_VendaIdentificaVeiculo and keyed by sale code
 * alone: plate, vehicle, driver and an optional odometer reading.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaIdentificaVeiculo", Description = "Identificação do Veículo da Venda")]
    public class VendaIdentificaVeiculoVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cVenda", Header = "Código")]
        public double? VendaId { get; set; }

        [Column(Name = "Placa", Header = "Placa", Length = 10, IsNullable = true)]
        public string Placa { get; set; }

        [Column(Name = "Veiculo", Header = "Veiculo", Length = 60, IsNullable = true)]
        public string Veiculo { get; set; }

        [Column(Name = "Condutor", Header = "Condutor", Length = 60, IsNullable = true)]
        public string Condutor { get; set; }

        /// <summary>
        /// Nullable int, so a missing reading stays null instead of 0.
        /// </summary>
        [Column(Name = "Km", Header = "Km", IsNullable = true)]
        public int? Km { get; set; }
    }
}
