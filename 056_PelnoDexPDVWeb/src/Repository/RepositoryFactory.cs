/*
 * Maps repository interfaces to concrete classes by reflection and builds each repository on a new
 * database connection for the requested company. Initialize must run first; until it has filled
 * the map, every Create call throws InvalidOperationException from GetRepositoryType. Initialize
 * picks the base class from Preferences.ApplicationType, and then registers the interfaces of each
 * direct subclass, keyed by the interface's simple name. A Create call looks up the class, builds
 * the connection from the configuration, and calls the class's (DbConnection, int) constructor.
 * The map is one static dictionary shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Integrator.Lib.Enums;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.PelnoDex;
using PelnoDex.PDV.Web.Repository.Safe;
using Safe.Data.Utils;

namespace PelnoDex.PDV.Web.Repository
{
	public static class RepositoryFactory
	{
		/// <summary>
		/// Keys are Type.Name, not FullName, so interfaces with the same name in different
		/// namespaces share a single entry.
		/// </summary>
		private static readonly Dictionary<string, Type> repositories = new Dictionary<string, Type>();

		//Consulta
		public static IOperadorRepository CreateOperadorRepository(int empresaId) => CreateRepository<IOperadorRepository>(empresaId);
		/// <summary>
		/// Each call builds a new repository on its own unopened connection. The caller disposes
		/// it, since T must be IDisposable.
		/// </summary>
		public static IVendedorRepository CreateVendedorRepository(int empresaId) => CreateRepository<IVendedorRepository>(empresaId);
		public static ISupervisorRepository CreateSupervisorRepository(int empresaId) => CreateRepository<ISupervisorRepository>(empresaId);
		public static IRegistradoraRepository CreateRegistradoraRepository(int empresaId) => CreateRepository<IRegistradoraRepository>(empresaId);
		public static ITesourariaRepository CreateTesourariaRepository(int empresaId) => CreateRepository<ITesourariaRepository>(empresaId);
		public static IContaBancariaRepository CreateContaBancariaRepository(int empresaId) => CreateRepository<IContaBancariaRepository>(empresaId);
		public static IRedeCartaoRepository CreateRedeCartaoRepository(int empresaId) => CreateRepository<IRedeCartaoRepository>(empresaId);
		public static IBandeiraCartaoRepository CreateBandeiraCartaoRepository(int empresaId) => CreateRepository<IBandeiraCartaoRepository>(empresaId);
		public static IMeioPagamentoRepository CreateMeioPagamentoRepository(int empresaId) => CreateRepository<IMeioPagamentoRepository>(empresaId);
		public static IFormaPagamentoRepository CreateFormaPagamentoRepository(int empresaId) => CreateRepository<IFormaPagamentoRepository>(empresaId);
		public static ICentroCustoRepository CreateCentroCustoRepository(int empresaId) => CreateRepository<ICentroCustoRepository>(empresaId);
		public static IProdutoRepository CreateProdutoRepository(int empresaId) => CreateRepository<IProdutoRepository>(empresaId);
		public static IProdutoGrupoRepository CreateProdutoGrupoRepository(int empresaId) => CreateRepository<IProdutoGrupoRepository>(empresaId);
		public static IClienteRepository CreateClienteRepository(int empresaId) => CreateRepository<IClienteRepository>(empresaId);
		public static IAtendimentoRepository CreateAtendimentoRepository(int empresaId) => CreateRepository<IAtendimentoRepository>(empresaId);
		public static IPreVendaRepository CreatePreVendaRepository(int empresaId) => CreateRepository<IPreVendaRepository>(empresaId);
		public static IPromocaoRepository CreatePromocaoRepository(int empresaId) => CreateRepository<IPromocaoRepository>(empresaId);
		public static IPostoCombustivelRepository CreatePostoCombustivelRepository(int empresaId) => CreateRepository<IPostoCombustivelRepository>(empresaId);
		public static IParametroRepository CreateParametroRepository(int empresaId) => CreateRepository<IParametroRepository>(empresaId);
		public static IContasReceberRepository CreateContasReceberRepository(int empresaId) => CreateRepository<IContasReceberRepository>(empresaId);
		public static IValeRepository CreateValeRepository(int empresaId) => CreateRepository<IValeRepository>(empresaId);
		public static IBiometriaRepository CreateBiometriaRepository(int empresaId) => CreateRepository<IBiometriaRepository>(empresaId);
		public static INotaFiscalPropriaRepository CreateNotaFiscalPropriaRepository(int empresaId) => CreateRepository<INotaFiscalPropriaRepository>(empresaId);

		internal static void Initialize()
		{
			try
			{
				// A map that was filled once is not built again. Because the catch clears the map,
				// a later call retries after a failure.
				if (repositories.Count > 0)
				{
					return;
				}

				Type baseType;

				// Any application type other than PelnoDex falls back to the Safe repositories.
				switch (Preferences.ApplicationType)
				{
					case ApplicationType.PelnoDex:
						baseType = typeof(PelnoDexRepository);
						break;
					case ApplicationType.Safe:
						baseType = typeof(SafeRepository);
						break;
					default:
						baseType = typeof(SafeRepository);
						break;
				}

				// The base class's own interfaces are excluded, so that the interfaces every
				// subclass shares, such as IRepository, are not tied to one subclass.
				Type[] baseTypeInterfaces = baseType.GetInterfaces();

				var assembly = typeof(IRepository).Assembly;

				IEnumerable<Type> types = assembly.GetTypes();

				// Only direct subclasses of baseType count. A class that inherits from a subclass
				// is not registered.
				types = types.Where(t => t.IsClass && t.IsPublic && !t.IsAbstract && !t.IsInterface && t.GetInterfaces().Contains(typeof(IRepository)) && t.BaseType == baseType);

				foreach (var type in types)
				{
					IEnumerable<Type> interfaces = type.GetInterfaces().Where(t => t.IsNotIn(baseTypeInterfaces));
					// When two classes implement the same interface name, the first class found
					// keeps it and the second is skipped without an error.
					foreach (Type item in interfaces.Where(item => !repositories.ContainsKey(item.Name)))
					{
						repositories.Add(item.Name, type);
					}
				}
			}
			catch
			{
				// Any failure, for example from assembly.GetTypes(), leaves the map empty and the
				// exception is swallowed.
				repositories.Clear();
			}
		}

		private static Type GetRepositoryType(Type type)
		{
			var name = type.Name;

			if (!repositories.ContainsKey(name))
			{
				throw new InvalidOperationException($"Repositório '{type.FullName}' inválido.");
			}

			return repositories[name];
		}

		private static T CreateRepository<T>(int empresaId) where T : IDisposable
		{
			var type = typeof(T);

			return (T)CreateRepository(type, empresaId);
		}

		private static IRepository CreateRepository(Type type, int empresaId)
		{
			DbConnection connection = null;

			try
			{
				var repositoryType = GetRepositoryType(type);

				// The type is looked up before the connection is made, so an unknown interface
				// throws before any connection exists.
				connection = CreateConnection(empresaId);

				object[] args = new object[] { connection, empresaId };

				// The constructor is found by its arguments (DbConnection, int). The connection is
				// passed in unopened.
				var repository = Activator.CreateInstance(repositoryType, args);

				return (IRepository)repository;
			}
			catch
			{
				// The connection is disposed only when construction fails. On success, it belongs
				// to the repository.
				connection?.Dispose();

				throw;
			}
		}

		private static DbConnection CreateConnection(int empresaId)
		{
			var serverName = string.Empty;
			var databaseName = string.Empty;

			var applicationType = Preferences.ApplicationType;

			switch (applicationType)
			{
				case ApplicationType.Safe:
					// Safe takes the server and database from the entry for this company.
					var database = SafeEntityUtils.Databases[empresaId];

					serverName = database.ServerName;
					databaseName = database.DatabaseName;
					break;
				case ApplicationType.PelnoDex:
					// PelnoDex leaves both names empty, so the global configuration's server
					// and database are used.
					break;
				default:
					throw new InvalidOperationException($"Sistema Gestor '{applicationType.GetType().FullName}' não suportado.");
			}

			return CreateConnection(serverName, databaseName);
		}

		private static DbConnection CreateConnection(string serverName, string databaseName)
		{
			Configuration configuration = ConfigurationEnvironment.CurrentConfiguration;

			// A null or empty name falls back to the current configuration.
			if (string.IsNullOrEmpty(serverName))
			{
				serverName = configuration.Server;
			}

			if (string.IsNullOrEmpty(databaseName))
			{
				databaseName = configuration.Database;
			}

			var userName = configuration.User;
			var password = configuration.Password;

			// The template is filled in this order: {0} server, {1} database, {2} user, {3}
			// password.
			var connectionString = string.Format(AttributesExtension.ConnectionString(DatabaseTypeEnum.MssqlServer), serverName, databaseName, userName, password);

			DbProviderFactory dbFactory = configuration.DbProviderFactory;

			// The provider from the configuration decides which DbConnection class is created. The
			// string is built from the MssqlServer template.
			DbConnection connection = dbFactory.CreateConnection();

			connection.ConnectionString = connectionString;

			return connection;
		}
	}
}
