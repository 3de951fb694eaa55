using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A tab (comanda) of one company: its number, whether it is locked and whether it is for delivery.
    /// </summary>
    public class Comanda : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cComanda")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public int? Numero { get; set; }
        public bool? IsBloqueada { get; set; }
        public bool? IsEntrega { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
