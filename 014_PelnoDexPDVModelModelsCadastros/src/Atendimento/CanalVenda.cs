using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A sales channel an attendance comes from.
    /// </summary>
    public class CanalVenda : Entity
    {
        [Column("cCanalVenda")]
        public double Id { get; set; }
        public string Descricao { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
