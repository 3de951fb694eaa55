/*
 * Delegate type for handlers that take an EntityDependencesEventArgs and return nothing.
 */
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Web.Delegates
{
    public delegate void EntityDependencesEventHandler(Arguments.EntityDependencesEventArgs args);
}
