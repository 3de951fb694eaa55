/*
 * Shared abstract, serializable base of these entities that adds only a protected constructor to
 * Entity.
 */
using Veltatec.Domain.Contracts.Contracts;
using System;

namespace PelnoDex.Domain.Contracts
{
	[Serializable]
	public abstract class PelnoDexEntity : Entity
    {
		protected PelnoDexEntity()
		{
		}
	}
}
