using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.PDV
{
    /// <summary>
    /// A point-of-sale configuration kept for a company: its name, the station's IP and the PDV's
    /// preferences as JSON (the NFC-e series among them).
    /// </summary>
    [Table(Name = "TbPdv_PDV", Description = "Tabela de Configurações de PDV")]
    public class PdvVO : PelnoDexEntity
    {
        [IncrementalKey, Column(Name = "cPdv", Header = "Código", Description = "Código da Configuração")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "Ip", Header = "IP", Length = 40, IsNullable = true)]
        public string Ip { get; set; }

        [Column(Name = "ParametrosJson", Header = "Parâmetros", IsMax = true, IsNullable = true)]
        public string ParametrosJson { get; set; }
    }
}
