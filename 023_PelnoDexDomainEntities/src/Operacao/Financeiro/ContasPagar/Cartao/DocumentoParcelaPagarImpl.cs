/*
 * Base class marked IsNotDefinition that the installment entities of each payment type inherit
 * from. It exposes their shared installment link.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao
{
    [Table(IsNotDefinition = true)]
    public class DocumentoParcelaPagarImpl : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Declared virtual with no attributes so that each subclass can redeclare it with its own
        /// key and foreign-key mapping.
        /// </summary>
        public virtual DocumentoParcelaPagarVO DocumentoParcelaPagar { get; set; }
    }
}
