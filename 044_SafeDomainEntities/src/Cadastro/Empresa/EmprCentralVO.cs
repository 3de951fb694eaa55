/*
 * Maps rows of the EmprCentral table to an entity with a generated numeric key and a description
 * of up to 100 characters.
 */
namespace Safe.Domain.Entities.Cadastro.Empresa
{

    using Veltatec.Data.Framework.Attributes;

    using Safe.Domain.Contracts;

    [Table(Name = "EmprCentral")]
    public class EmprCentralVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", Length = 100)]
        public string Descricao { get; set; }

        /// <summary>
        /// Returns Descricao with no fallback, so a null description gives null display text.
        /// </summary>
        public override string DefaultText => Descricao;

    }

}
