/*
 * Maps one row of TbCad_EcfIdentificacao to an entity through data framework attributes. It has an
 * incremental key, an eagerly loaded EmpresaVO link that is part of the composite key, and three
 * required text columns with fixed maximum lengths.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.ECF
{
    [Table(Name = "TbCad_EcfIdentificacao", Description = "Tabela de Cadastro de ECFs")]
    public class EcfIdentificacaoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEcfIdentificacao", Header = "Código")]
        public double? Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", Lazy = false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Length 20 matches the NumeroSerie column that PafReducaoZVO stores next to its link to
        /// this entity.
        /// </summary>
        [Column(Name = "NumeroSerie", Header = "Número de Fabricação", IsNullable = false, Length = 20)]
        public string NumeroSerie { get; set; }

        [Column(Name = "Modelo", Header = "Modelo do ECF", IsNullable = false, Length = 60)]
        public string Modelo { get; set; }

        [Column(Name = "Sequencia", Header = "Sequência", IsNullable = false, Length = 10)]
        public string Sequencia { get; set; }
    }
}
