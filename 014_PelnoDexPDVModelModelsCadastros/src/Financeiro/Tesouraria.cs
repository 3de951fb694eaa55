using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Financeiro
{
    /// <summary>
    /// A treasury of the company, where withdrawals go.
    /// </summary>
    public class Tesouraria : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cTesouraria")]
        public double Id { get; set; }
        public string Descricao { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
