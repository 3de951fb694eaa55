/*
 * Holds only three nullable double keys, and ToString returns the DefaultText it inherits through
 * ColetorEntity.
 */
using Veltatec.Mobile.Coletor.Domain.Contracts;

namespace Veltatec.Mobile.Coletor.Domain.Entities
{
    public class EstoqueBalancosNaoEnviadoVW : ColetorEntity
    {
        public double? Empresa { get; set; }

        public double? EstoqueBalanco { get; set; }

        public double? Usuario { get; set; }
    }
}
