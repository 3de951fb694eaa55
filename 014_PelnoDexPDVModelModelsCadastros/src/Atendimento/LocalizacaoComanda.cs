/*
 * Data record for a tab location of one company. The two keys carry their column names through
 * Column, and Numero is nullable, so a location may have no number.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// Where a tab is (table, area).
    /// </summary>
    public class LocalizacaoComanda : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cLocalizacaoComanda")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public int? Numero { get; set; }
    }
}
