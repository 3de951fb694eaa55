/*
 * Extends the managed-entity contract with display text and the expression lists that entities
 * expose for default text and pre-filtering.
 */
using Veltatec.Data.Framework.Manager;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Veltatec.Domain.Contracts.Contracts
{
    public interface IEntity : IManagedEntity
    {
        IEnumerable<Expression<Func<object>>> DefaultTextExpressions { get; }

        IEnumerable<Expression<Func<bool>>> PreFilterExpressions { get; }

        string DefaultText { get; }
    }
}
