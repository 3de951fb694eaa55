using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A point of sale (counter, room) an attended item is served from.
    /// </summary>
    public class PontoVenda : Entity
    {
        [Column("cPontoVenda")]
        public double Id { get; set; }
        public string Descricao { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
