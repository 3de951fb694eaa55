using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Atendimento
{
    /// <summary>
    /// A place (table) of one company where a tab is served.
    /// </summary>
    public class LocalizacaoComanda : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        [Column("cLocalizacaoComanda")]
        public double Id { get; set; }
        public string Descricao { get; set; }
        public int? Numero { get; set; }

        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
