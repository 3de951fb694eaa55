using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.Abastecimento
{
    /// <summary>
    /// A fuel dispensing read from the pump by the back office, loaded into the PDV's pending dispensings.
    /// </summary>
    public class Abastecimento : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cAbastecimento")]
        public double Id { get; set; }
        [Column("cAbastecimentoOrigem")]
        public double OrigemId { get; set; }
        [Column("cAbastecimentoBico")]
        public double BicoId { get; set; }
        [Column("cVendedor")]
        public double? VendedorId { get; set; }
        public DateTime DataHora { get; set; }
        public decimal PrecoUnitario { get; set; }
        public decimal PrecoTotal { get; set; }
        public decimal VolumeTotal { get; set; }
        public decimal Encerrante { get; set; }
        public bool IsBloqueado { get; set; }
    }
}
