using System.Collections.Generic;
using System.Data.Common;
using PelnoDex.PDV.Model.Contracts;
using System;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    /// <summary>
    /// Every repository must be configured before use. The connection and company id are set
    /// together.
    /// </summary>
    public interface IRepository : IDisposable
    {
        /// <summary>
        /// Conexão com o banco de dados
        /// </summary>
        DbConnection Connection { get; }

        /// <summary>
        /// Id da empresa passada na criação da connection e do repositório
        /// </summary>
        int EmpresaId { get; }

        /// <summary>
        /// Configura a connection e a empresaId
        /// </summary>
        /// <param name="dbConnection"></param>
        /// <param name="empresaId"></param>
        void Configure(DbConnection dbConnection, int empresaId);

        /// <summary>
        /// Configura a partir de outra instância de um repositório, obtendo a connection e empresaId
        /// </summary>
        /// <param name="repository"></param>
        void ConfigureFromRepository(IRepository repository);

        /// <summary>
        /// Query overloads for entities. The dictionary maps parameter names to values.
        /// </summary>
        IEnumerable<T> GetEntities<T>(Query<T> query) where T : IEntity;

        IEnumerable<T> GetEntities<T>(T entity, string selectQuery) where T : IEntity;

        IEnumerable<T> GetEntities<T>(T entity, string selectQuery, IDictionary<string, object> parameters) where T : IEntity;

        /// <summary>
        /// Runs SQL with named parameters and returns the first value converted to T.
        /// </summary>
        T ExecuteScalar<T>(string sql, IDictionary<string, object> parameters);

        T GetEntity<T>(Query<T> query) where T : IEntity;

        T GetEntity<T>(string selectQuery) where T : IEntity;
    }
}
