/*
 * Maps one company sales channel row, reading its company and channel keys from the cEmpresa and
 * cCanalVenda columns.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A sales channel of the company.
    /// </summary>
    public class CanalVenda : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cCanalVenda")]
        public double Id { get; set; }
        /// <summary>
        /// Without a Column attribute, this property's column is its own name.
        /// </summary>
        public string Descricao { get; set; }
    }
}
