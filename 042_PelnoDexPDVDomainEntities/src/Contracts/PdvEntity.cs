using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using System;

namespace PelnoDex.PDV.Domain.Contracts
{
	/// <summary>
	/// Common base of the entities of the PDV's local database; the entity manager of that
	/// database is the one registered for this assembly.
	/// </summary>
	[Serializable]
	public abstract class PdvEntity : Entity
	{
		protected PdvEntity()
		{
		}

		public static IEntityManager CreateEntityManager()
		{
			return EntityManagerHelper.CreateEntityManager(typeof(PdvEntity));
		}
	}
}
