using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Operacao.NFe;

namespace Safe.Data.Utils {
	/// <summary>
	/// Classe para utilizar os métodos na Camada de Dados do Sistema Gestor.
	/// </summary>
	public static class SafeEntityUtils {
		/// <summary>
		/// Informações referentes aos databases das empresas.
		/// </summary>
		public static IDictionary<int, DataBaseArgs> Databases {
			get { return GetDatabases(); }
		}

	    /// <summary>
		/// Recupera a lista de bases de dados que o Sistema tem acesso.
		/// </summary>
		/// <returns>Dicionário de chave/valor: empresa/dataBaseArgs.</returns>
		private static IDictionary<int, DataBaseArgs> GetDatabases() {
			// Databases always yields this map; if the field were ever null a fresh empty map is
			// created, so callers never see null.
			return _databases ?? (_databases = new Dictionary<int, DataBaseArgs>());
		}

		/// <summary>
		/// Shared by every caller in the process, keyed by company id; Configure clears and refills
		/// it in place.
		/// </summary>
		private static IDictionary<int, DataBaseArgs> _databases = new Dictionary<int, DataBaseArgs>();


		/// <summary>
		/// Recupera a Empresa padrão.
		/// </summary>
		/// <returns>Retorna a empresa padrão.</returns>
		private static EmpresasInterVO GetEmpresasInterPadrao() {
			// Queries through a manager built with no connection info, so the default company
			// comes from whatever connection the framework falls back to.
			var empresa = new EmpresaSafeVO();
			empresa = GetEmpresa(ExpressionList.New(() => empresa.Id));

			// Falls back to id 1 when no company row is found; a null Id on a found row also gives
			// 1.
			var id = (int) (empresa?.Id ?? 1);
			return EntityUtils.NewLoaded<EmpresasInterVO>(id);
		}

		/// <summary>
		/// Recupera as empresas que estão configuradas para o Sistema Safe
		/// </summary>
		/// <returns>Lista de Empresas do Safe</returns>
		private static IList<EmpresasInterVO> GetEmpresasInterList() {
			var empresasInter = new EmpresasInterVO();
			// Only BD and Servidor are requested, the columns Configure reads besides the id.
			return EntityUtils.GetAll<EmpresasInterVO>(empresasInter, ExpressionList.New(() => empresasInter.BD, () => empresasInter.Servidor));
		}


		/// <summary>
		/// Realiza a configuração da base de dados.
		/// </summary>
		/// <param name="serverName">Nome do servidor.</param>
		/// <param name="databaseName">Nome do database.</param>
		public static void Configure(string serverName, string databaseName) {
			Configure(serverName, databaseName, true);
		}

		/// <summary>
		/// Realiza a configuração da base de dados.
		/// </summary>
		/// <param name="defaultServerName">Nome do servidor.</param>
		/// <param name="defaultDatabaseName">Nome do database.</param>
		/// <param name="isUsarEmpresasInter">Indica se será carregado as configurações do banco de dados desde o
		/// banco de dados do servidor AppServer - SGDADOS.EMPRESASINTER.</param>
		public static void Configure(string defaultServerName, string defaultDatabaseName, bool isUsarEmpresasInter) {
			IList<EmpresasInterVO> empresas;
			// With false, only the one default company is mapped; with true, every row of the
			// company list is mapped.
			if (isUsarEmpresasInter) {
				empresas = GetEmpresasInterList();
			}
			else {
				empresas = new[] {GetEmpresasInterPadrao()};
			}

			Configure(empresas, defaultServerName, defaultDatabaseName);
		}

		/// <summary>
		/// Realiza a configuração da base de dados.
		/// </summary>
		/// <param name="empresas">Lista de Empresas</param>
		/// <param name="defaultServerName">Nome do servidor.</param>
		/// <param name="defaultDatabaseName">Nome do database.</param>
		/// <exception cref="Exception">Lançado caso algum erro ocorra na hora da recuperação das informações.</exception>
		private static void Configure(IList<EmpresasInterVO> empresas, string defaultServerName, string defaultDatabaseName) {
			try {
				// The whole map is rebuilt on each call, so companies missing from the new list
				// stop resolving.
				Databases.Clear();

				// Defaults are trimmed once here so each company that falls back gets the trimmed
				// value.
				defaultServerName = defaultServerName?.Trim();
				defaultDatabaseName = defaultDatabaseName?.Trim();

				foreach (var empresa in empresas) {
					// Convert.ToInt32 rounds a fractional id to the nearest even integer and
					// throws when it falls outside the Int32 range; a throw lands in the catch
					// below.
					var id = Convert.ToInt32(empresa.Id);
					var serverName = empresa.Servidor?.Trim();
					// A blank or whitespace-only server on the row falls back to the default; e.g.
					// "  " trims to "" and takes defaultServerName.
					if (String.IsNullOrEmpty(serverName)) {
						serverName = defaultServerName;
					}
					var databaseName = empresa.BD?.Trim();
					if (String.IsNullOrEmpty(databaseName)) {
						databaseName = defaultDatabaseName;
					}

					// On a duplicate id the first row wins and later rows are skipped rather than
					// throwing.
					if (!Databases.ContainsKey(id)) {
						Databases.Add(id, new DataBaseArgs {ServerName = serverName, DatabaseName = databaseName});
					}
				}
			}
			catch {
				// On any failure the map is left empty, never half filled, so lookups fail with
				// "inexistente" instead of hitting a partial set.
				Databases.Clear();
				throw;
			}
		}


		#region ConnectionInfo
		/// <summary>
		/// Realiza a configuração da conexão com o database conforme a empresa informada.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <returns>Configuração da conexão com o database da empresa informada.</returns>
		/// <exception cref="Exception">Lançado caso a empresa não seja encontrada na lista de bases de dados do Sistema.</exception>
		private static DbConnectionInfo MakeConnectionInfo(int empresaId) {
			// Throws for any company not mapped by the last Configure, including every company
			// before Configure has run.
			if (!Databases.ContainsKey(empresaId)) {
				throw new Exception($"Empresa '{empresaId}' inexistente no Sistema Gestor.");
			}

			var database = Databases[empresaId];
			return MakeConnectionInfo(database.ServerName, database.DatabaseName);
		}

		/// <summary>
		/// Realiza a configuração da conexão com o database da empresa informada.
		/// </summary>
		/// <param name="serverName">Nome do servidor.</param>
		/// <param name="databaseName">Nome do database.</param>
		/// <returns>Configuração da conexão com o database da empresa informada.</returns>
		/// <exception cref="Exception">Lançado caso o ambiente atual não possa ser recuperado.</exception>
		private static DbConnectionInfo MakeConnectionInfo(string serverName, string databaseName) {
			// User, password, provider and the timeout and isolation properties are shared by all
			// companies; only server and database vary.
			var config = ConfigurationEnvironment.CurrentConfiguration;
			if (config == null) {
				throw new Exception("Ambiente [CurrentConfiguration] não está configurado.");
			}

			// The MsSql template receives server, database, user and password in that order, so
			// the placeholders must follow that order.
			var connectionString = String.Format(
				DatabaseTypeEnum.MssqlServer.ConnectionString(),
				serverName, databaseName, config.User, config.Password);

			return new DbConnectionInfo() {
				DatabaseConnectionString = connectionString,
				DbProviderFactory = config.DbProviderFactory,
				DatabaseCommandTimeout = config.GetProperty("database.command_timeout"),
				DatabaseIsolation = config.GetProperty("database.isolation")
			};
		}
		#endregion


		#region GetEntity...
		#region GetEntityByFirstKey
		/// <summary>
		/// Recupera a entidade Safe.
		/// </summary>
		/// <typeparam name="T">Entidade que deverá ser recuperada.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="value">Objeto que representa a primeira chave da entidade. Caso deseje passar apenas uma chave,
		/// basta passar um new object[] { valor }.</param>
		/// <returns>
		/// Entidade Safe preenchida com os dados a partir das chaves passadas. null caso a entidade quem tenha
		/// sido informado não exista os dados informados nas propriedades indicadas como Key.
		/// </returns>
		public static T GetEntityByFirstKey<T>(int empresaId, object value) where T : IManagedEntity {
			// A fresh entity instance is used only to describe type and keys for the lookup.
			var entity = EntityUtils.InitializeEntity<T>();
			return GetEntityByFirstKey<T>(empresaId, entity, value);
		}

		/// <summary>
		/// Recupera o VO a partir de uma consulta que é feita entre as propriedades que tem o mapeado como key e
		/// os campos que estão na Especificação Detached Criteria.
		/// </summary>
		/// <typeparam name="T">Tipo que deve ser recuperado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância do objeto que deverá ser recuperado.</param>
		/// <param name="value">Objeto que representa a primeira chave da entidade. Caso deseje passar apenas uma chave,
		/// basta passar um new object[] { valor }.</param>
		/// <returns>
		/// Entidade Safe preenchida com os dados a partir das chaves passadas. null caso a entidade quem tenha
		/// sido informado não exista os dados informados nas propriedades indicadas como Key.
		/// </returns>
		public static T GetEntityByFirstKey<T>(int empresaId, T entity, object value) where T : IManagedEntity {
			if (entity == null) { entity = EntityUtils.InitializeEntity<T>(); }

			// Each call opens and disposes its own manager, so reads here never share a
			// transaction with other calls.
			using (var em = CreateEntityManager(empresaId)) {
				// value is serialized as the first key; for a single key pass new object[] { valor
				// }, as the summary says.
				var firstKeyValue = EntityUtils.SerializeFirstKeyValue(value);
				var criteria = EntityUtils.GetEntityKeysCriteria(entity, firstKeyValue);
				return EntityUtils.GetEntityByCriteria(em, entity, criteria);
			}
		}
		#endregion

		#region GetEntityByCriteria
		/// <summary>
		/// Executa a consulta de acordo como a especificação objeto <paramref name="criteria"/> repassada.
		/// </summary>
		/// <typeparam name="T">Tipo que deve ser recuperado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância do objeto que deverá ser recuperado.</param>
		/// <param name="expressionsUsed">Expressões que serão utilizadas na query.</param>
		/// <param name="criteria">Especificação de consulta.</param>
		/// <returns>
		/// Instância do objeto recuperado. null caso não seja encontrado nenhum registro na base de dados.
		/// </returns>
		/// <exception cref="ManagerException">Exceção lançada caso ocorra algum erro durante o processo de recuperação da chave.</exception>
		public static T GetEntityByCriteria<T>(int empresaId, T entity, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed,
			DetachedCriteria criteria) where T : IManagedEntity {
			if (entity == null) { entity = EntityUtils.InitializeEntity<T>(); }
			using (var em = CreateEntityManager(empresaId)) {
				return EntityUtils.GetEntityByCriteria(em, entity, expressionsUsed, criteria);
			}
		}

		/// <summary>
		/// Executa a consulta de acordo com as expressões <paramref name="expressions"/> repassadas.
		/// </summary>
		/// <typeparam name="T">Tipo que deve ser recuperado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância do objeto que deverá ser recuperado.</param>
		/// <param name="expressions">Expressões que serão utilizadas na query.</param>
		/// <returns>
		/// Instância do objeto recuperado. null caso não seja encontrado nenhum registro na base de dados.
		/// </returns>
		/// <exception cref="ManagerException">Exceção lançada caso ocorra algum erro durante o processo de recuperação da chave.</exception>
		public static T GetEntityByCriteria<T>(int empresaId, T entity, params System.Linq.Expressions.Expression<Func<bool>>[] expressions)
			where T : IManagedEntity {
			if (entity == null) { entity = EntityUtils.InitializeEntity<T>(); }
			using (var em = CreateEntityManager(empresaId)) {
				return EntityUtils.GetEntityByCriteria(em, entity, expressions);
			}
		}

		/// <summary>
		/// Executa a consulta de acordo como a especificação objeto <paramref name="criteria"/> repassada.
		/// </summary>
		/// <typeparam name="T">Tipo que deve ser recuperado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância do objeto que deverá ser recuperado.</param>
		/// <param name="criteria">Especificação de consulta.</param>
		/// <returns>
		/// Instância do objeto recuperado. null caso não seja encontrado nenhum registro na base de dados.
		/// </returns>
		/// <exception cref="ManagerException">Exceção lançada caso ocorra algum erro durante o processo de recuperação da chave.</exception>
		public static T GetEntityByCriteria<T>(int empresaId, T entity, DetachedCriteria criteria) where T : IManagedEntity {
			if (entity == null) { entity = EntityUtils.InitializeEntity<T>(); }
			using (var em = CreateEntityManager(empresaId)) {
				return EntityUtils.GetEntityByCriteria(em, entity, criteria);
			}
		}
		#endregion
		#endregion


		#region GetAll
		/// <summary>
		/// Seleciona todos os objetos de uma determinada entidade.
		/// </summary>
		/// <typeparam name="T">Tipo da entidade que deverá ser retornado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância da entidade.</param>
		/// <returns>Array do tipo <typeparamref name="T"/>. Nunca é null. (Caso a consulta não retornar nenhum registro, deve retornar array vazio.)</returns>
		/// <exception cref="ManagerException">Lançado caso ocorra algum erro durante a recuperação dos dados.</exception>
		public static IList<T> GetAll<T>(int empresaId, T entity) where T : IManagedEntity {
			using (var em = CreateEntityManager(empresaId)) {
				// The manager is disposed on return, so the returned list must already be
				// materialized.
				return em.GetAllArray(entity);
			}
		}

		/// <summary>
		/// Seleciona todos os objetos de uma determinada entidade conforme a especificação <paramref name="criteria"/> repassada.
		/// </summary>
		/// <typeparam name="T">Tipo da entidade que deverá ser retornado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância da entidade.</param>
		/// <param name="criteria">Especificação da consulta a ser realizada.</param>
		/// <returns>Array do tipo <typeparamref name="T"/>. Nunca é null. (Caso a consulta não retornar nenhum registro, deve retornar array vazio.)</returns>
		/// <exception cref="ManagerException">Lançado caso ocorra algum erro durante a recuperação dos dados.</exception>
		public static IList<T> GetAll<T>(int empresaId, T entity, DetachedCriteria criteria) where T : IManagedEntity {
			using (var em = CreateEntityManager(empresaId)) {
				return em.GetAllArray(entity, criteria);
			}
		}

		/// <summary>
		/// Seleciona todos os objetos de uma determinada entidade conforme a especificação <paramref name="criteria"/> repassada.
		/// </summary>
		/// <typeparam name="T">Tipo da entidade que deverá ser retornado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância da entidade.</param>
		/// <param name="expressionsUsed">Expressões que serão utilizadas na query.</param>
		/// <param name="criteria">Especificação da consulta a ser realizada.</param>
		/// <returns>Array do tipo <typeparamref name="T"/>. Nunca é null. (Caso a consulta não retornar nenhum registro, deve retornar array vazio.)</returns>
		/// <exception cref="ManagerException">Lançado caso ocorra algum erro durante a recuperação dos dados.</exception>
		public static IList<T> GetAll<T>(int empresaId, T entity, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed,
			DetachedCriteria criteria) where T : IManagedEntity {
			using (var em = CreateEntityManager(empresaId)) {
				return em.GetAllArray(entity, expressionsUsed, criteria);
			}
		}

		/// <summary>
		/// Seleciona todos os objetos de uma determinada entidade conforme as expressões <paramref name="expressionsUsed"/> repassadas.
		/// </summary>
		/// <typeparam name="T">Tipo da entidade que deverá ser retornado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instância da entidade.</param>
		/// <param name="expressionsUsed">Expressões que serão utilizadas na query.</param>
		/// <returns>Array do tipo <typeparamref name="T"/>. Nunca é null. (Caso a consulta não retornar nenhum registro, deve retornar array vazio.)</returns>
		/// <exception cref="ManagerException">Lançado caso ocorra algum erro durante a recuperação dos dados.</exception>
		public static IList<T> GetAll<T>(int empresaId, T entity, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed)
			where T : IManagedEntity {
			using (var em = CreateEntityManager(empresaId)) {
				return em.GetAllArray(entity, expressionsUsed);
			}
		}
		#endregion


		#region GetMaxValue
		/// <summary>
		/// Recupera o valor máximo de uma determinada propriedade no model.
		/// </summary>
		/// <typeparam name="T">Tipo de dados esperado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instancia do model.</param>
		/// <param name="expression">Expressão.</param>
		/// <returns>Valor do tipo <typeparamref name="T"/>.</returns>
		/// <exception cref="Exception">Exceção lançada caso ocorra algum erro durante o processo de recuperação do valor.</exception>
		public static T GetMaxValue<T>(int empresaId, IManagedEntity entity, System.Linq.Expressions.Expression<Func<object>> expression) {
			return GetMaxValue<T>(empresaId, entity, expression, null);
		}

		/// <summary>
		/// Recupera o valor máximo de uma determinada propriedade no model.
		/// </summary>
		/// <typeparam name="T">Tipo de dados esperado.</typeparam>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Instancia do model.</param>
		/// <param name="expression">Expressão.</param>
		/// <param name="criteria">Valor da consulta que será realizada.</param>
		/// <returns>Valor do tipo <typeparamref name="T"/>.</returns>
		/// <exception cref="Exception">Exceção lançada caso ocorra algum erro durante o processo de recuperação do valor.</exception>
		public static T GetMaxValue<T>(int empresaId, IManagedEntity entity, System.Linq.Expressions.Expression<Func<object>> expression,
			DetachedCriteria criteria) {
			// A null criteria, as passed by the overload above, runs the max over the whole table.
			using(var em = CreateEntityManager(empresaId)) {
				return EntityUtils.GetMaxValue<T>(em, entity, expression, criteria);
			}
		}
		#endregion

		#region EntityManager
		/// <summary>
		/// Cria a entidade EntityManager para retornar a conexão com o banco de dados.
		/// </summary>
		/// <param name="serverName">Nome do servidor.</param>
		/// <param name="databaseName">Nome do database.</param>
		/// <returns>IEntityManager</returns>
		/// <exception cref="Exception">Lançado caso ocorra algum erro durante o processo de ser criação do manager.</exception>
		/// <exception cref="Veltatec.Data.Framework.Manager.ManagerException">Exceção lançada caso a entity não seja configurada para esse EntityType específico.</exception>
		public static IEntityManager CreateEntityManager(string serverName, string databaseName) {
			return EntityManagerHelper.CreateEntityManager(typeof(SafeEntity), MakeConnectionInfo(serverName, databaseName));
		}

		/// <summary>
		/// Cria a entidade EntityManager para retornar a conexão com o banco de dados.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <returns>IEntityManager</returns>
		/// <exception cref="Exception">Lançado caso ocorra algum erro durante o processo de ser criação do manager.</exception>
		/// <exception cref="Veltatec.Data.Framework.Manager.ManagerException">Exceção lançada caso a entity não seja configurada para esse EntityType específico.</exception>
		public static IEntityManager CreateEntityManager(int empresaId) {
			return EntityManagerHelper.CreateEntityManager(typeof(SafeEntity), MakeConnectionInfo(empresaId));
		}
		#endregion

		#region GetEmpresa
		/// <summary>
		/// Recupera a empresa.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="expressions">Expressões que serão utilizadas na query.</param>
		/// <returns>Model de Empresa Safe</returns>
		public static EmpresaSafeVO GetEmpresa(int empresaId, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null) {
			using (var em = CreateEntityManager(empresaId)) {
				return GetEmpresa(em, expressions);
			}
		}

		/// <summary>
		/// Recupera a empresa.
		/// </summary>
		/// <param name="expressions">Expressões que serão utilizadas na query.</param>
		/// <returns>Model de Empresa Safe</returns>
		public static EmpresaSafeVO GetEmpresa(ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null) {
			// Unlike the overload taking empresaId, this uses no per-company connection info and
			// does not depend on Configure having run.
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(SafeEntity), null)) {
				return GetEmpresa(em, expressions);
			}
		}

		/// <summary>
		/// Recupera a empresa.
		/// </summary>
		/// <param name="em">Entity Manager</param>
		/// <param name="expressions">Expressões.</param>
		/// <returns>Retorn a Empresa.</returns>
		public static EmpresaSafeVO GetEmpresa(IEntityManager em, ICollection<System.Linq.Expressions.Expression<Func<object>>> expressions = null) {
			var entity = new EmpresaSafeVO();
			// Asks for at most one row and returns null when the table is empty.
			return em.Query(entity, expressions, 1).ToList<EmpresaSafeVO>().FirstOrDefault();
		}
		#endregion

		#region GetUltimoNumeroNFe
		/// <summary>
		/// Recupera o número do último registro de Nota Fiscal Própria.
		/// </summary>
		/// <param name="em">Entity Manager</param>
		/// <param name="modelo">string</param>
		/// <param name="serie">string</param>
		/// <returns>Numero da última Nota Fiscal.</returns>
		public static double GetUltimoNumeroNFe(IEntityManager em, string modelo, string serie) {
			var entity = new SafeNotaFiscalPropriaVO();
			var criteria = DetachedCriteria.New(() => entity.Modelo == modelo, () => entity.Serie == Convert.ToDouble(serie));
			// Reads through the caller's manager so it can run inside the caller's transaction;
			// the decimal maximum is narrowed to double.
			return (double) EntityUtils.GetMaxValue<decimal>(em, entity, () => entity.NumeroNF, criteria);
		}
		#endregion


		#region ExecuteScalar
		/// <summary>
		/// Método para executar um comando direto no banco de dados.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="selectQuery">Comando em SQL.</param>
		/// <returns>Objeto contendo o resultado da consulta realizada.</returns>
		public static T ExecuteScalar<T>(int empresaId, string selectQuery) {
			// The query runs as given; selectQuery is not parameterized here.
			using (var em = CreateEntityManager(empresaId)) {
				return DataUtils.ExecuteScalar<T>(em, selectQuery);
			}
		}
        #endregion

		#region ExecuteSelectStatement
		/// <summary>
		/// Método para executar um comando direto no banco de dados.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="selectQuery">Comando em SQL.</param>
		/// <returns>Objeto contendo o resultado da consulta realizada.</returns>
		public static DataTable ExecuteSelectStatement(int empresaId, string selectQuery) {
			using (var em = CreateEntityManager(empresaId)) {
				return DataUtils.ExecuteSelectStatement(em, selectQuery);
			}
		}
		#endregion

		#region ExecuteStatement
		/// <summary>
		/// Método para executar um comando direto no banco de dados.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="script">Comando em SQL.</param>
		/// <returns>Inteiro representando o resultado da execução do comando.</returns>
		public static int ExecuteStatement(int empresaId, string script) {
			int i;
			using (var em = CreateEntityManager(empresaId)) {
				try {
					// Commit and rollback happen before the manager is disposed; the catch rolls
					// back and rethrows the original exception.
					em.BeginTransaction();
					i = em.ExecuteStatement(script);
					em.CommitTransaction();
				}
				catch {
					em.RollbackTransaction();
					throw;
				}
			}

			// i is only read after a successful commit, since any failure rethrows above.
			return i;
		}
		#endregion

		#region Save
		/// <summary>
		/// Realiza a gravação de um determinado registro. Verifica se já existe registro no banco, caso exista, realiza uma
		/// atualização no registro, caso não exista, realiza a inserção do mesmo.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Objeto a ser gravado.</param>
		/// <param name="expressions">Expressões das propriedades que serão gravadas.</param>
		public static void Save(int empresaId, IManagedEntity entity, params System.Linq.Expressions.Expression<Func<object>>[] expressions) {
			using (var em = CreateEntityManager(empresaId)) {
				try {
					em.BeginTransaction();
					// Only the properties named in expressions are written; the summary states it
					// updates an existing row and inserts otherwise.
					em.Save(entity, expressions);
					em.CommitTransaction();
				}
				catch {
					em.RollbackTransaction();
					throw;
				}
			}
		}
		#endregion

		#region Delete
		/// <summary>
		/// Realiza a exclusão dos registros conforme a especificação <paramref name="criteria"/> repassada.
		/// </summary>
		/// <param name="empresaId">Código da empresa.</param>
		/// <param name="entity">Objeto a ser excluído.</param>
		/// <param name="criteria">Especificação dos registros a serem excluídos.</param>
		public static void Delete(int empresaId, IManagedEntity entity, DetachedCriteria criteria) {
			using(var em = CreateEntityManager(empresaId)) {
				try {
					em.BeginTransaction();
					// Every row matching criteria is removed in one transaction; on failure none
					// of them is.
					em.Delete(entity, criteria);
					em.CommitTransaction();
				}
				catch {
					em.RollbackTransaction();
					throw;
				}
			}
		}
		#endregion
	}
}
