/*
 * Data record for a courier: the company and courier keys, mapped to their columns through Column,
 * plus the name.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A delivery courier.
    /// </summary>
    public class Entregador : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cEntregador")]
        public double Id { get; set; }
        public string Nome { get; set; }
    }
}
