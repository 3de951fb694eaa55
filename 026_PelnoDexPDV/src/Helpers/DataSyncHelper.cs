/*
 * Maps sync model names to their PdvEntity types, asks the local database whether there is data
 * waiting to be exported, keeps the data-receiving schedule in step with the configured hours, and
 * wraps SendData and ReceiveData work with an online check, a retry dialog, failure logging and
 * optional rethrowing. The public Send and Receive overloads fill in the main form and the default
 * flags, then pass to SendAct, SendFunc, ReceiveAct or ReceiveFunc. Those build a fresh SendData
 * or ReceiveData for each attempt and hand it to SendOrReceive, which runs it on the thread pool,
 * blocks until it ends, and loops again while the user chooses to retry after a web error. The
 * models dictionary is filled once by the static constructor and afterwards only read.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Cadastros.Sistema;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Promocao;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model.Models.Cadastros.Atendimento;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Model.Models.Cadastros.Empresa;
using PelnoDex.PDV.Model.Models.Cadastros.Financeiro;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Model.Models.Cadastros.PostoCombustivel;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Cadastros.Promocao;
using PelnoDex.PDV.Model.Models.Cadastros.Sistema;
using PelnoDex.PDV.Model.Models.Cadastros.Supervisor;
using PelnoDex.PDV.Model.Models.Cadastros.Vendedor;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Results;
using static PelnoDex.PDV.Sistema.Global;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

// ReSharper disable once CheckNamespace
namespace PelnoDex.PDV.Helpers
{
	public static class DataSyncHelper
	{
		/// <summary>
		/// Keys are model names, taken from nameof of the entity classes; values are the VO types
		/// to instantiate. Filled once in the static constructor, then read by GetEntityType.
		/// </summary>
		internal static readonly IDictionary<string, Type> models;

		/// <summary>
		/// Registrations run once per AppDomain before the first member is used; if a name is
		/// registered twice, AddModel keeps the first type.
		/// </summary>
		static DataSyncHelper()
		{
			models = new Dictionary<string, Type>();

			models.AddModel<SistemaEmpresaParametroVO>(nameof(EmpresaParametro));

			models.AddModel<OperadorVO>(nameof(Operador));
			models.AddModel<SupervisorVO>(nameof(Supervisor));
			models.AddModel<VendedorVO>(nameof(Vendedor));
			models.AddModel<BiometriaVO>(nameof(Biometria));

			models.AddModel<FinanceiroRegistradoraVO>(nameof(Registradora));
			models.AddModel<FinanceiroTesourariaVO>(nameof(Tesouraria));
			models.AddModel<FinanceiroContaBancariaVO>(nameof(ContaBancaria));
			models.AddModel<FinanceiroRedeCartaoVO>(nameof(RedeCartao));
			models.AddModel<FinanceiroBandeiraCartaoVO>(nameof(BandeiraCartao));
			models.AddModel<FinanceiroMeioPagamentoVO>(nameof(MeioPagamento));
			models.AddModel<FinanceiroFormaPagamentoVO>(nameof(FormaPagamento));
			models.AddModel<FinanceiroCentroCustoGestorVO>(nameof(CentroCusto));
			models.AddModel<FinanceiroPortadorVO>(nameof(Portador));

			models.AddModel<ProdutoGrupoVO>(nameof(ProdutoGrupo));
			models.AddModel<ProdutoMarcaVO>(nameof(ProdutoMarca));
			models.AddModel<ProdutoSecaoVO>(nameof(ProdutoSecao));
			models.AddModel<ProdutoVO>(nameof(Produto));
			models.AddModel<TabelaPrecoVO>(nameof(TabelaPreco));
			models.AddModel<ProdutoTabelaPrecoVO>(nameof(ProdutoTabelaPreco));
			models.AddModel<ProdutoReferenciaVO>(nameof(ProdutoReferencia));
			models.AddModel<ProdutoKitVO>(nameof(ProdutoKit));
			models.AddModel<ProdutoAdicionalCategoriaVO>(nameof(ProdutoAdicionalCategoria));

			models.AddModel<PromocaoVO>(nameof(Promocao));
			models.AddModel<PromocaoProdutoVO>(nameof(PromocaoProduto));
			models.AddModel<PromocaoPlanoVO>(nameof(PromocaoPlano));
			models.AddModel<PromocaoScanntechVO>(nameof(PromocaoScanntech));
			models.AddModel<PromocaoScanntechItemVO>(nameof(PromocaoScanntechItem));
			models.AddModel<PromocaoScanntechProdutoVO>(nameof(PromocaoScanntechProduto));

			models.AddModel<ClienteVO>(nameof(Cliente));

			models.AddModel<FinanceiroContasReceberVO>(nameof(ContasReceber));

			models.AddModel<AbastecimentoBicoVO>(nameof(AbastecimentoBico));

			models.AddModel<PontoVendaVO>(nameof(PontoVenda));
			models.AddModel<ComandaVO>(nameof(Comanda));
			models.AddModel<LocalizacaoComandaVO>(nameof(LocalizacaoComanda));
			models.AddModel<EntregadorVO>(nameof(Entregador));

			// The PreVenda names resolve to the AtendimentoTemp VO types, so a model called
			// PreVenda is built as AtendimentoTempVO.
			models.AddModel<AtendimentoTempVO>(nameof(PreVenda));
			models.AddModel<AtendimentoItemTempVO>(nameof(PreVendaItem));
			models.AddModel<AtendimentoFaturamentoTempVO>(nameof(PreVendaFaturamento));
			models.AddModel<AtendimentoFaturamentoParcelaTempVO>(nameof(PreVendaFaturamentoParcela));
		}

		/// <summary>
		/// Skips names that are already present, so a repeated registration keeps the first type
		/// instead of throwing ArgumentException from Dictionary.Add. T must derive from PdvEntity,
		/// so every stored type can be created as a PdvEntity.
		/// </summary>
		private static void AddModel<T>(this IDictionary<string, Type> models, string modelName) where T : PdvEntity
		{
			if (!models.ContainsKey(modelName))
			{
				models.Add(modelName, typeof(T));
			}
		}

		/// <summary>
		/// Returns the registered type or throws NotSupportedException for an unknown name; a null
		/// name makes ContainsKey on the Dictionary throw ArgumentNullException before the lookup.
		/// </summary>
		public static Type GetEntityType(string modelName)
		{
			Type type = null;

			if (models.ContainsKey(modelName))
			{
				type = models[modelName];
			}

			// Registered values are never null, so this is reached only when the name is missing.
			if (type == null)
			{
				ThrowNotSupportedModelException(modelName);
			}

			return type;
		}

		/// <summary>
		/// Builds a new instance of the registered type. A name whose instance is null or has no
		/// table name is rejected with the same NotSupportedException as an unknown name.
		/// </summary>
		public static PdvEntity GetEntity(string modelName)
		{
			Type type = GetEntityType(modelName);
			PdvEntity pdvEntity = type.New<PdvEntity>();

			if (string.IsNullOrEmpty(pdvEntity?.TableAttribute?.Name))
			{
				ThrowNotSupportedModelException(modelName);
			}

			return pdvEntity;
		}

		/// <summary>
		/// Uses the CSV result's Name as the model name, so the CSV name must match a registered
		/// key exactly.
		/// </summary>
		public static PdvEntity GetEntity(this CsvResult csvResult)
		{
			return GetEntity(csvResult.Name);
		}

		/// <summary>
		/// Always throws; callers only continue past it syntactically.
		/// </summary>
		private static void ThrowNotSupportedModelException(string modelName)
		{
			throw new NotSupportedException($"Model '{modelName}' não suportado.");
		}

		/// <summary>
		/// Calls ReceiveData directly with a 5000 timeout; SyncDataError rethrows its error, so
		/// failures reach the caller as exceptions, with no online check, retry dialog or log
		/// entry.
		/// </summary>
		public static (bool contemOperadorCarga, OperadorCarga operadorCarga) ChecarSeContemCargaOperador()
		{
			ReceiveData receiveData = new ReceiveData(5000);
			receiveData.SyncDataError += (_, e) => throw e.Error;

			return receiveData.ChecarSeContemCargaOperador();
		}

		#region EnviarDados

		/// <summary>
		/// Same check, with the export timestamp discarded.
		/// </summary>
		public static bool ContemDadosParaEnviar()
		{
			return ContemDadosParaEnviar(out _);
		}

		/// <summary>
		/// Calls the SpOpr_HasDadosExportar procedure with the fuel-station flag as input and reads
		/// five Int16 flags and a timestamp back as output parameters. Returns true if any flag is
		/// set; dataHora stays null unless the procedure succeeds and returns a timestamp.
		/// </summary>
		public static bool ContemDadosParaEnviar(out DateTime? dataHora)
		{
			dataHora = null;

			bool hasAbertura = false;
			bool hasEncerramento = false;
			bool hasLancamentoNaoFiscal = false;
			bool hasVenda = false;
			bool hasAfericao = false;

			int isPostoHabilitado = AppConfig.Abastecimento.IsHabilita.ToInteger();
			using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
			{
				var dbParameters = new List<System.Data.Common.DbParameter>();
				dbParameters.AddInputParameter(entityManager, "@pIsPostoHabilitado", DbType.Int16, isPostoHabilitado);
				dbParameters.AddOutputParameter(entityManager, "@hasAbertura", DbType.Int16);
				dbParameters.AddOutputParameter(entityManager, "@hasEncerramento", DbType.Int16);
				dbParameters.AddOutputParameter(entityManager, "@hasLancamentoNaoFiscal", DbType.Int16);
				dbParameters.AddOutputParameter(entityManager, "@hasVenda", DbType.Int16);
				dbParameters.AddOutputParameter(entityManager, "@hasAfericao", DbType.Int16);
				dbParameters.AddOutputParameter(entityManager, "@dataHora", DbType.DateTime);

				var result = entityManager.ExecuteProcedureScalar<int>("SpOpr_HasDadosExportar", dbParameters);

				// A negative scalar result skips reading the outputs, so the method reports
				// nothing to send and dataHora stays null.
				if (result >= 0)
				{
					// A missing output value falls back to false, so an absent flag counts as no
					// data of that kind.
					hasAbertura = Convert.ToBoolean(dbParameters.GetOutputParameterValue($"@hasAbertura", false));
					hasEncerramento = Convert.ToBoolean(dbParameters.GetOutputParameterValue($"@hasEncerramento", false));
					hasLancamentoNaoFiscal = Convert.ToBoolean(dbParameters.GetOutputParameterValue($"@hasLancamentoNaoFiscal", false));
					hasVenda = Convert.ToBoolean(dbParameters.GetOutputParameterValue($"@hasVenda", false));
					hasAfericao = Convert.ToBoolean(dbParameters.GetOutputParameterValue($"@hasAfericao", false));

					object dataHoraOutput = dbParameters.GetOutputParameterValue($"@dataHora", null);
					dataHora = dataHoraOutput is null ? (DateTime?)null : Convert.ToDateTime(dataHoraOutput);
				}
			}

			// Any single category is enough; for example, only hasVenda set still returns true.
			return hasAbertura || hasEncerramento || hasLancamentoNaoFiscal || hasVenda || hasAfericao;
		}

		#endregion

		#region RecebimentoDados

		/// <summary>
		/// Returns default (false, null) when no hours are configured, when splitting them leaves
		/// nothing, or when no waiting schedule is due before now. Otherwise it keeps only the
		/// highest-id due schedule and expires the rest. Example: waiting ids 3, 5 and 8 → 3 and 5
		/// expired, returns (true, 8).
		/// </summary>
		public static (bool contemAgendamentoRecebimentoDadosPendentes, double? agendamentoIdDesbloqueado) ContemAgendamentoRecebimentoDadosPendentes()
		{
			var sistemaGlobalOperPreferences = PreferencesHelper.GetGlobalPreferences();
			if (string.IsNullOrEmpty(sistemaGlobalOperPreferences.SistemaRecebimentoDadosHoras))
			{
				return default;
			}

			var horarios = GetHorarios(sistemaGlobalOperPreferences.SistemaRecebimentoDadosHoras);
			if (horarios.Count == 0)
			{
				return default;
			}

			IEnumerable<DadosAgendamentoModel> dadosAgendamentoList;
			using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
			{
				var vo = new SistemaRecebimentoDadosAgendamentoVO();
				var agendamentoTipoName = vo.TableAttribute.Name;
				var sqlQuery = $@"SELECT cAgendamento AS Id, DataHoraId, DataHoraAgendamento, Estado FROM {agendamentoTipoName}
					WHERE Estado = @Estado AND DataHoraAgendamento < @DataHora
					ORDER BY cAgendamento";

				// Only schedules still in the EmEspera state whose scheduled time has passed are
				// returned, ordered by id.
				dadosAgendamentoList = entityManager.Connection.Query<DadosAgendamentoModel>(sqlQuery,
					new { Estado = (int)RecebimentoDadosAgendamentoEstadoEnum.EmEspera, DataHora = DateTime.Now });
			}

			var dadosAgendamentoArray = dadosAgendamentoList.ToArray();
			if (dadosAgendamentoArray.Length == 0)
			{
				return default;
			}

			// With a single due schedule nothing needs expiring.
			if (dadosAgendamentoArray.Length == 1)
			{
				return (true, dadosAgendamentoArray[0].Id);
			}

			// ORDER BY cAgendamento makes the last element the highest id.
			var idMaisRecente = dadosAgendamentoArray[dadosAgendamentoArray.Length - 1].Id;
			foreach (var id in dadosAgendamentoList.Select(x => x.Id))
			{
				if (id != idMaisRecente)
				{
					// Each older due schedule is loaded by id and expired under the current
					// operator's text, so only the newest one stays in the waiting state.
					RecebimentoDadosAgendamentoBusiness.ExpirarAgendamentoRecebimentoDados(
                        EntityUtils.NewLoaded<SistemaRecebimentoDadosAgendamentoVO>(id), AppConfig.Ambiente.Operador.DefaultText);
				}
			}

			return (true, idMaisRecente);
		}

		/// <summary>
		/// Row shape for both schedule queries; only Id and DataHoraId are kept, and the other
		/// selected columns have no matching property.
		/// </summary>
		private readonly struct DadosAgendamentoModel
		{
			public double Id { get; }
			public string DataHoraId { get; }

			public override string ToString()
			{
				// Falls back to an empty string so ToString never returns null.
				return DataHoraId ?? "";
			}
		}

		/// <summary>
		/// Splits the configured hours on ';' and drops the entries IsEmpty rejects. Example:
		/// "08:00;;12:30" → ["08:00", "12:30"].
		/// </summary>
		private static IList<string> GetHorarios(string dadosHoras)
		{
			if (string.IsNullOrEmpty(dadosHoras))
			{
				return Array.Empty<string>();
			}

			return dadosHoras.Split(';').Where(x => !x.IsEmpty()).ToArray();
		}

		/// <summary>
		/// Turns each "HH:mm" hour into today's schedule id. It joins today's formatted date, the
		/// hour and ":00", parses the result with Convert.ToDateTime and reformats it as
		/// yyyyMMddHHmm; "12:30" ends in "1230". An hour that cannot be parsed throws
		/// FormatException.
		/// </summary>
		private static IList<string> GetDataHoraIdList(IList<string> horarios)
		{
			if (horarios.Count == 0)
			{
				return Array.Empty<string>();
			}

			List<string> dataHoraIdList = new List<string>();
			foreach (var horario in horarios)
			{
				string dataHoraId = FormaterUtils.FormatDate(Convert.ToDateTime(FormaterUtils.FormatDate(DateTime.Now.Date) + " " + horario + ":00"),
					"yyyyMMddHHmm");

				dataHoraIdList.Add(dataHoraId);
			}

			return dataHoraIdList;
		}

		/// <summary>
		/// Creates today's missing schedules. It builds today's ids from the configured hours,
		/// queries the rows that already have those ids (Dapper expands the array into the IN
		/// list), and passes only the ids without a row to the business layer. Running it twice on
		/// the same day therefore adds nothing the second time.
		/// </summary>
		public static void GerarAgendamentoRecebimentoDados()
		{
			var sistemaGlobalOperPreferences = PreferencesHelper.GetGlobalPreferences();
			var horarios = GetHorarios(sistemaGlobalOperPreferences.SistemaRecebimentoDadosHoras);
			var dataHoraIdList = GetDataHoraIdList(horarios);

			IEnumerable<DadosAgendamentoModel> agendamentoList;
			using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
			{
				var vo = new SistemaRecebimentoDadosAgendamentoVO();
				var agendamentoTipoName = vo.TableAttribute.Name;
				var sqlQuery = $@"SELECT cAgendamento AS Id, DataHoraId, Estado FROM {agendamentoTipoName} A WHERE A.DataHoraId IN @DataHoraId";

				agendamentoList = entityManager.Connection.Query<DadosAgendamentoModel>(sqlQuery,
					new { DataHoraId = dataHoraIdList.ToArray() });
			}

			// Despite the name, this collects only the ids that have no stored schedule yet.
			var dataHoraIdArray = new List<string>();
			foreach (var dataHoraId in dataHoraIdList)
			{
				if (!agendamentoList.Any(a => a.DataHoraId == dataHoraId))
				{
					dataHoraIdArray.Add(dataHoraId);
				}
			}

			RecebimentoDadosAgendamentoBusiness.GerarAgendamentoRecebimentoDados(dataHoraIdArray, AppConfig.Ambiente.Operador.DefaultText);
		}
		#endregion

		#region SendDataWs

		/// <summary>
		/// Sends everything with a default SendData; errors are rethrown straight to the caller,
		/// without the online check, retry dialog or logging that the Send wrappers add.
		/// </summary>
		public static void EnviarDados()
		{
			SendData sendData = new SendData();
			sendData.SyncDataError += (_, e) => throw e.Error;

			sendData.EnviarTudo();
		}

		/// <summary>
		/// Runs with a 15000 timeout, skips the online check and throws on failure. The catch turns
		/// any exception into the second tuple item, so the caller gets either an id or an error,
		/// never an exception.
		/// </summary>
		public static (int? configId, Exception error) SalvarConfigNoSistemaGestor(Form owner, int? configId,
			SistemaGlobalOperPreferencesVO parametros)
		{
			try
			{
				var id = Send(owner, send => send.SalvarConfigGestor(configId, parametros),
					15000,
					() => "Falha ao salvar configuração no Sistema Gestor", false, true);

				return (id, null);
			}
			catch (Exception e)
			{
				return (null, e);
			}
		}

		#region Common

		/// <summary>
		/// The delegate's method name labels the log entries and the retry dialog.
		/// </summary>
		private static string GetMethodName(this Delegate action)
		{
			return DelegateUtils.GetMethodName(action);
		}

		#endregion

		#region ReceiveData
		/// <summary>
		/// Non-throwing receive: on failure the error is only logged and default(T) is returned.
		/// This overload turns the online check on.
		/// </summary>
		public static T ReceiveWithoutThrowException<T>(Func<ReceiveData, T> func, int timeout,
			Func<string> onWritingLog)
		{
			return ReceiveWithoutThrowException(func, timeout, onWritingLog, true);
		}

		public static T ReceiveWithoutThrowException<T>(Func<ReceiveData, T> func, int timeout,
			Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			return ReceiveWithoutThrowException(PDV.Sistema.Global.FrmMain, func, timeout, onWritingLog, isChecarSeEstaOnline);
		}

		/// <summary>
		/// Forwards with isThrowException false, which makes failures return default instead of
		/// throwing.
		/// </summary>
		public static T ReceiveWithoutThrowException<T>(Form owner, Func<ReceiveData, T> func, int timeout,
			Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			return Receive(owner, func, timeout, onWritingLog, isChecarSeEstaOnline, false);
		}

		/// <summary>
		/// Action variants: a failure is logged and otherwise ignored.
		/// </summary>
		public static void ReceiveWithoutThrowException(Action<ReceiveData> action, int timeout,
			Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			ReceiveWithoutThrowException(PDV.Sistema.Global.FrmMain, action, timeout, onWritingLog, isChecarSeEstaOnline);
		}

		public static void ReceiveWithoutThrowException(Form owner, Action<ReceiveData> action, int timeout,
			Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			Receive(owner, action, timeout, onWritingLog, isChecarSeEstaOnline, false);
		}

		/// <summary>
		/// Throwing receive overloads; an omitted owner becomes FrmMain and an omitted online flag
		/// becomes true.
		/// </summary>
		public static void Receive(Action<ReceiveData> action, int timeout, Func<string> onWritingLog)
		{
			Receive(action, timeout, onWritingLog, true);
		}

		public static void Receive(Action<ReceiveData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			Receive(PDV.Sistema.Global.FrmMain, action, timeout, onWritingLog, isChecarSeEstaOnline);
		}

		public static void Receive(Form owner, Action<ReceiveData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			Receive(owner, action, timeout, onWritingLog, isChecarSeEstaOnline, true);
		}

		/// <summary>
		/// Turns a failed attempt into an exception built from errorMessage when isThrowException
		/// is set. errorMessage is empty after a refused online check or a web error, so that
		/// exception then carries an empty message while the log holds the details.
		/// </summary>
		private static void Receive(Form owner, Action<ReceiveData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, bool isThrowException)
		{
			if (!ReceiveAct(owner, action, timeout, onWritingLog, isChecarSeEstaOnline, out var errorMessage))
			{
				if (isThrowException)
				{
					throw ExceptionHelper.Exception(errorMessage);
				}
			}
		}

		public static T Receive<T>(Func<ReceiveData, T> func, int timeout, Func<string> onWritingLog)
		{
			return Receive(PDV.Sistema.Global.FrmMain, func, timeout, onWritingLog);
		}

		public static T Receive<T>(Form owner, Func<ReceiveData, T> func, int timeout, Func<string> onWritingLog)
		{
			return Receive(owner, func, timeout, onWritingLog, true);
		}

		public static T Receive<T>(Func<ReceiveData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			return Receive(PDV.Sistema.Global.FrmMain, func, timeout, onWritingLog, isChecarSeEstaOnline, true);
		}

		public static T Receive<T>(Form owner, Func<ReceiveData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			return Receive(owner, func, timeout, onWritingLog, isChecarSeEstaOnline, true);
		}

		/// <summary>
		/// On failure returns default(T) when not throwing, otherwise throws with the captured
		/// message.
		/// </summary>
		private static T Receive<T>(Form owner, Func<ReceiveData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, bool isThrowException)
		{
			if (!ReceiveFunc(owner, func, timeout, onWritingLog, isChecarSeEstaOnline, out var result, out var errorMessage))
			{
				if (!isThrowException)
				{
					return default;
				}

				throw ExceptionHelper.Exception(errorMessage);
			}

			return result;
		}

		/// <summary>
		/// The method name is read before running. A new ReceiveData is built inside the factory so
		/// each retry starts fresh, and its SyncDataError handler rethrows so event errors fault
		/// the task.
		/// </summary>
		private static bool ReceiveAct(Form owner, Action<ReceiveData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, out string errorMessage)
		{
			string methodName = action.GetMethodName();

			return SendOrReceive(owner, () =>
			{
				ReceiveData receiveData = new ReceiveData(timeout);
				receiveData.SyncDataError += (_, e) => throw e.Error;
				action.Invoke(receiveData);
				return Task.CompletedTask;
			}, methodName, onWritingLog, SistemaLogTipoEnum.Receive, isChecarSeEstaOnline, out errorMessage);
		}

		/// <summary>
		/// As ReceiveAct, but the function's return value is wrapped in a completed task so
		/// SendOrReceive can hand it back.
		/// </summary>
		private static bool ReceiveFunc<T>(Form owner, Func<ReceiveData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, out T result, out string errorMessage)
		{
			string methodName = func.GetMethodName();

			return SendOrReceive(owner, () =>
			{
				ReceiveData receiveData = new ReceiveData(timeout);
				receiveData.SyncDataError += (_, e) => throw e.Error;
				return Task.FromResult(func.Invoke(receiveData));
			}, methodName, onWritingLog, SistemaLogTipoEnum.Receive, isChecarSeEstaOnline, out result, out errorMessage);
		}
		#endregion

		#region SendData

		/// <summary>
		/// Action send that logs failures and never throws; the owner is FrmMain.
		/// </summary>
		public static void SendWithoutThrowException(Action<SendData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			Send(action, timeout, onWritingLog, isChecarSeEstaOnline, false);
		}

		/// <summary>
		/// Throwing send with the online check turned on.
		/// </summary>
		public static T Send<T>(Func<SendData, T> func, int timeout, Func<string> onWritingLog)
		{
			return Send(func, timeout, onWritingLog, true, true);
		}

		public static T Send<T>(Func<SendData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline)
		{
			return Send(PDV.Sistema.Global.FrmMain, func, timeout, onWritingLog, isChecarSeEstaOnline, true);
		}

		private static T Send<T>(Func<SendData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, bool isThrowException)
		{
			return Send(PDV.Sistema.Global.FrmMain, func, timeout, onWritingLog, isChecarSeEstaOnline, isThrowException);
		}

		/// <summary>
		/// When not throwing, a failed call returns the default(T) that SendFunc set.
		/// </summary>
		private static T Send<T>(Form owner, Func<SendData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, bool isThrowException)
		{
			if (!SendFunc(owner, func, timeout, onWritingLog, isChecarSeEstaOnline, out var result, out var errorMessage))
			{
				if (isThrowException)
				{
					throw ExceptionHelper.Exception(errorMessage);
				}
			}

			return result;
		}

		/// <summary>
		/// Throwing action send with the online check on and FrmMain as owner.
		/// </summary>
		public static void Send(Action<SendData> action, int timeout, Func<string> onWritingLog)
		{
			Send(action, timeout, onWritingLog, true, true);
		}

		private static void Send(Action<SendData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, bool isThrowException)
		{
			if (!SendAct(PDV.Sistema.Global.FrmMain, action, timeout, onWritingLog, isChecarSeEstaOnline, out var errorMessage))
			{
				if (isThrowException)
				{
					throw ExceptionHelper.Exception(errorMessage);
				}
			}
		}

		/// <summary>
		/// Same shape as ReceiveAct, using SendData with the given timeout and the Send log type.
		/// </summary>
		private static bool SendAct(Form owner, Action<SendData> action, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, out string errorMessage)
		{
			string methodName = action.GetMethodName();

			return SendOrReceive(owner, () =>
			{
				SendData sendData = new SendData(timeout);
				sendData.SyncDataError += (_, e) => throw e.Error;
				action.Invoke(sendData);
				return Task.CompletedTask;
			}, methodName, onWritingLog, SistemaLogTipoEnum.Send, isChecarSeEstaOnline, out errorMessage);
		}

		/// <summary>
		/// Same shape as ReceiveFunc, for SendData.
		/// </summary>
		private static bool SendFunc<T>(Form owner, Func<SendData, T> func, int timeout, Func<string> onWritingLog, bool isChecarSeEstaOnline, out T result, out string errorMessage)
		{
			string methodName = func.GetMethodName();

			return SendOrReceive(owner, () =>
            {
                SendData sendData = new SendData(timeout);
                sendData.SyncDataError += (_, e) => throw e.Error;
                return Task.FromResult(func.Invoke(sendData));
			}, methodName, onWritingLog, SistemaLogTipoEnum.Send, isChecarSeEstaOnline, out result, out errorMessage);
		}

		#endregion

		#region Action/Func SendOrReceive

		/// <summary>
		/// Core runner for functions. If the online check is on and the user declines to retry
		/// while offline, it logs and fails with an empty errorMessage. Otherwise each loop pass
		/// starts a new task from the factory and blocks until it ends. A web timeout fails at
		/// once. Another web error offers a retry only while online, and a retry starts a new pass.
		/// Any other error is logged and fails. Success returns the task's result.
		/// </summary>
		private static bool SendOrReceive<T>(Form owner, Func<Task<T>> sendOrRecive, string methodName, 
			Func<string> onWritingLog, SistemaLogTipoEnum logEnum, bool isChecarSeEstaOnline, out T result, out string errorMessage)
		{
			errorMessage = string.Empty;
			if (isChecarSeEstaOnline && !ChecarRetentarConexaoWs(owner, methodName, "Para executar esta ação é necessário estar on-line."))
			{
				void Write(string pMessage)
				{
					LogHelper.GravarLogTask(methodName, GetFailureMessage(onWritingLog, logEnum) + StringUtils.NewLine(1) + pMessage, logEnum);
				}
				Write("Para executar esta ação é necessário estar on-line.");
				result = default;
				return false;
			}

			Task<T> task;
			while (true)
			{
				// Task.Run's Func<Task<T>> overload unwraps the inner task, so task.Result is the
				// value itself.
				task = Task.Run(sendOrRecive);

				try
				{
					// Wait wraps failures in AggregateException, hence the unwrapping to the inner
					// exception below.
					task.Wait();
				}
				catch (Exception e)
				{
					var innerException = e.GetInnerException();
					errorMessage = innerException.Message;
					void Write(string pMessage)
					{
						LogHelper.GravarLogTask(methodName, GetFailureMessage(onWritingLog, logEnum) + StringUtils.NewLine(1) + pMessage, logEnum);
					}

					if (innerException is WebException webException)
					{
						// A timeout never opens the retry dialog; only its message is logged.
						if (webException.Status == WebExceptionStatus.Timeout)
						{
							Write($"{methodName}: " + errorMessage);
							result = default;
							return false;
						}

						string message = webException.GetMessages();
						// Retry is offered only while the environment reports online and the user
						// accepts; otherwise the combined web messages are logged.
						if (!AppConfig.Ambiente.IsOnline || !IsTentarNovamenteDialog(owner, methodName, message))
						{
							Write(message);
							result = default;
							return false;
						}

						// Starts a new attempt with a new SendData or ReceiveData built by the
						// factory.
						continue;
					}

					Write(errorMessage);
					result = default;
					return false;
				}

				break;
			}
			result = task.Result;
			return true;
		}

		/// <summary>
		/// Action counterpart of the runner above. Unlike it, every WebException, timeouts
		/// included, goes to the retry dialog, and errorMessage is cleared for web errors.
		/// </summary>
		private static bool SendOrReceive(Form owner, Func<Task> sendOrRecive, string methodName, Func<string> onWritingLog, SistemaLogTipoEnum logEnum, 
			bool isChecarSeEstaOnline, out string errorMessage)
		{
			errorMessage = string.Empty;
			if (isChecarSeEstaOnline && !ChecarRetentarConexaoWs(owner, methodName, "Para executar esta ação é necessário estar on-line."))
			{
				void Write(string pMessage)
				{
					LogHelper.GravarLogTask(methodName, GetFailureMessage(onWritingLog, logEnum) + StringUtils.NewLine(1) + pMessage, logEnum);
				}
				Write("Para executar esta ação é necessário estar on-line.");
				return false;
			}

			while (true)
			{
				Task task = Task.Run(sendOrRecive);

				try
				{
					task.Wait();
				}
				catch (Exception e)
				{
					var innerException = e.GetInnerException();
					errorMessage = innerException.Message;
					void Write(string pMessage)
					{
						LogHelper.GravarLogTask(methodName, GetFailureMessage(onWritingLog, logEnum) + StringUtils.NewLine(1) + pMessage, logEnum);
					}

					if (innerException is WebException webException)
					{
						// Cleared so callers see an empty message for web failures; the log still
						// receives the GetMessages text.
						errorMessage = string.Empty;

						string message = webException.GetMessages();
						if (!AppConfig.Ambiente.IsOnline || !IsTentarNovamenteDialog(owner, methodName, message))
						{
							Write(message);
							return false;
						}

						continue;
					}

					Write(errorMessage);
					return false;
				}

				break;
			}

			return true;
		}
		
		#endregion

		#region Métodos Comuns

		/// <summary>
		/// Uses the caller's log text, or a default "Falha enviar dados" / "Falha receber dados"
		/// when the callback is null or returns null.
		/// </summary>
		private static string GetFailureMessage(Func<string> onWritingLog, SistemaLogTipoEnum logEnum)
		{
			string action = logEnum == SistemaLogTipoEnum.Send ? "enviar" : "receber";
			return onWritingLog?.Invoke() ?? $"Falha {action} dados";
		}

		/// <summary>
		/// WebServiceUtils shows the dialog; true means the user chose to try again.
		/// </summary>
		private static bool IsTentarNovamenteDialog(Form owner, string methodName, string message) 
			=> WebServiceUtils.IsTentarNovamenteDialog(owner, methodName, message);

		#endregion

		/// <summary>
		/// Keeps showing the retry dialog while the environment reports offline. Returns true once
		/// IsOnline becomes true, and false as soon as the user declines. The loop ends only
		/// through that choice or through IsOnline changing.
		/// </summary>
		private static bool ChecarRetentarConexaoWs(Form owner, string methodName, string message)
        {
            while (!AppConfig.Ambiente.IsOnline)
            {
                if (!IsTentarNovamenteDialog(owner, methodName, message))
                {
                    return false;
                }
            }
            return true;
        }

		#endregion
	}
}
