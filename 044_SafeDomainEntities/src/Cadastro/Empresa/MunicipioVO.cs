/*
 * Maps the Cidade table of municipalities, each with an IBGE code, a name and a two-letter state,
 * and shows the name as its display text.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Empresa
{
    [Table(Name = "Cidade", Description = "Tabela de Cadastro de Municípios - IBGE")]
    public class MunicipioVO : SafeEntity
    {
        /// <summary>
        /// No GenerationMethod is given, so the attribute's default method applies.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "IBGE", Header = "Código IBGE", IsNullable = false)]
        public double Ibge { get; set; }

        [Column(Name = "Descricao", Header = "Nome do Município", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "Estado", Header = "Estado do Município", IsNullable = false, Length = 2)]
        public string Uf { get; set; }

        /// <summary>
        /// Unlike EmpresasInterVO, there is no fallback, so a null Descricao gives null display
        /// text.
        /// </summary>
        public override string DefaultText => Descricao;
    }
}
