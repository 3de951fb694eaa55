using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    /// <summary>
    /// A bill of the back office that a cancelled PDV sale's records are removed from, keyed by its
    /// Codigo like the tables and tabs.
    /// </summary>
    [Table(Name = "Conta")]
    public class ContaVO : SafeEntity
    {
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }
    }
}
