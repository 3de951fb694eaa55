using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A point of sale of the company (counter, bar, kitchen).
    /// </summary>
    public class PontoVenda : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPontoVenda")]
        public double Id { get; set; }
        public string Descricao { get; set; }
    }
}
