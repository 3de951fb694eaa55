using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Operacoes.Abastecimento
{
    /// <summary>
    /// A pending fueling as the PDV lists it: the nozzle, product and attendant by id and name,
    /// the values, and whether it is locked.
    /// </summary>
    public class AbastecimentoDto : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cAbastecimento")]
        public double Id { get; set; }
        [Column("cAbastecimentoBico")]
        public double? BicoId { get; set; }
        public string Bico { get; set; }
        public string BicoDescricao { get; set; }
        public string BicoAlternativo { get; set; }
        [Column("cProduto")]
        public double? ProdutoId { get; set; }
        public string ProdutoDescricao { get; set; }
        public DateTime DataHora { get; set; }
        public decimal PrecoUnitario { get; set; }
        public decimal PrecoTotal { get; set; }
        public decimal VolumeTotal { get; set; }
        public decimal Encerrante { get; set; }
        public bool IsBloqueado { get; set; }
        [Column("cVendedor")]
        public double? VendedorId { get; set; }
        public string VendedorDescricao { get; set; }
    }
}
