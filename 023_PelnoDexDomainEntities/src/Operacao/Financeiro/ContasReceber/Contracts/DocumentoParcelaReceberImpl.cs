/*
 * Unmapped base class for the installment types that share a DocumentoParcelaReceber link.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts
{
	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


    using PelnoDex.Domain.Contracts;

	[Table( IsNotDefinition = true)]
	public class DocumentoParcelaReceberImpl : PelnoDexPersistableEntity
	{
		#region Relacionamentos
		
        /// <summary>
        /// Subclasses override this property to add their key and foreign-key mapping.
        /// </summary>
        public virtual DocumentoParcelaReceberVO DocumentoParcelaReceber { get; set; }

		#endregion
	}
}
