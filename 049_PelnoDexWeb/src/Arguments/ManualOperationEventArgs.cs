/*
 * Data for the manual fill and save handlers: the entity manager, the entity and its serialized
 * key, the operation and a validation notification. The inherited IsOperationOk reports success.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Validation;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Arguments
{
    public class ManualOperationEventArgs : CadastroOperationEventArgs
    {
        public IEntityManager EntityManager { get; set; }

        public PelnoDexEntity EntityInstance { get; set; }

        public string EntityPrimaryKey { get; set; }

        public Operation Operation { get; set; }

        public ValidationNotification ValidationNotificartion { get; set; }
    }
}
