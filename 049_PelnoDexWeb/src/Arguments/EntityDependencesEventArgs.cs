/*
 * Gives dependence-saving handlers the entity manager, the already saved parent entity and the
 * operation. The inherited IsOperationOk reports the outcome.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Arguments
{
    public class EntityDependencesEventArgs : CadastroOperationEventArgs
    {
        public IEntityManager EntityManager { get; set; }

        public PelnoDexEntity FatherEntity { get; set; }

        public Operation Operation { get; set; }
    }
}
