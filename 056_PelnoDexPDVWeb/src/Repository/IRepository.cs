/*
 * Disposable data-access contract that the CSV extension methods constrain their repository to. It
 * fetches IEntity lists from a built Query<T> or raw select text, with or without named
 * parameters. It can also return a single entity or a scalar.
 */
using PelnoDex.PDV.Model.Contracts;
using PelnoDex.PDV.Web.Data;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IRepository : IDisposable
    {
        IEnumerable<T> GetEntities<T>(Query<T> query) where T : IEntity;

        /// <summary>
        /// Here the entity argument carries only the type T, while the SQL comes from selectQuery.
        /// </summary>
        IEnumerable<T> GetEntities<T>(T entity
                                    , string selectQuery
                                    ) where T : IEntity;

        IEnumerable<T> GetEntities<T>(T entity
                                    , string selectQuery
                                    , IDictionary<string, object> parameters
                                    ) where T : IEntity;

        /// <summary>
        /// ExecuteScalar has no IEntity constraint, so T can be any result type, such as a number
        /// or a string.
        /// </summary>
        T ExecuteScalar<T>(string sql
                         , IDictionary<string, object> parameters
                         );

        T GetEntity<T>(Query<T> query) where T : IEntity;

        T GetEntity<T>(string selectQuery) where T : IEntity;
    }
}
