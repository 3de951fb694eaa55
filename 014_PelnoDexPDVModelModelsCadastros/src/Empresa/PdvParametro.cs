using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Empresa
{
    /// <summary>
    /// A PDV configuration kept by the back office (TbPdv_PDV): its name, the station's IP and the
    /// PDV's preferences as JSON.
    /// </summary>
    public class PdvParametro : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cPdv")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public string Ip { get; set; }
        public string ParametrosJson { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
