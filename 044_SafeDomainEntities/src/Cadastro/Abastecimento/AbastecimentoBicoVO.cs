/*
 * Maps one row of the Bicos table to an entity: the attributes give each property's column name
 * and grid header, and, for the text fields, a declared length and a non-null flag.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Abastecimento
{
    [Table(Name = "Bicos")]
    public class AbastecimentoBicoVO : SafeEntity
    {
        /// <summary>
        /// Incremental key with a protected setter, so only this type or a subclass can assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        [Column(Name = "DescricaoPDV", Header = "Descrição PDV", IsNullable = false, Length = 50)]

        public string DescricaoPDV { get; set; }

        [Column(Name = "Produto", Header = "Código do Produto")]
        public double? ProdutoId { get; set; }

        [Column(Name = "CodigoBico", Header = "Bico", IsNullable = false, Length = 2)]
        public string Bico { get; set; }

        [Column(Name = "Tanque", Header = "Código do Tanque")]
        public double Tanque { get; set; }

        [Column(Name = "Bomba", Header = "Código da Bomba")]
        public double Bomba { get; set; }

        [Column(Name = "Inativo", Header = "É inativo?")]
        public bool Inativo { get; set; }

        /// <summary>
        /// A null Descricao falls back to the base text, but an empty one is returned as it is.
        /// </summary>
        public override string DefaultText => Descricao ?? base.DefaultText;

    }
}
