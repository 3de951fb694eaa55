using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Empresa
{
    /// <summary>
    /// A PDV configuration kept in the back office, chosen at the station by its address.
    /// </summary>
    public class PdvParametro : Entity
    {
        [Column("cPdvParametro")]
        public double Id { get; set; }
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        public string Descricao { get; set; }
        public string Ip { get; set; }
        public string ParametrosJson { get; set; }
    }
}
