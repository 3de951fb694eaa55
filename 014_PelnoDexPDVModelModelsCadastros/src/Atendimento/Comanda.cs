/*
 * Data record for a tab of one company. Column names the source columns of the two keys, and the
 * nullable number and flags let null stay distinct from zero or false.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A tab (comanda) of table service or delivery.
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
    }
}
