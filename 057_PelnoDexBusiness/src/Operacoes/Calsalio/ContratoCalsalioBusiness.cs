/*
 * Decides whether a company may use the system in the current monthly billing period, and issues
 * the release passwords that unlock it. Periods run from one monthly due day to the next.
 * AjustarData, GetPeriodo and the GetData* helpers derive them, clamping the due day to short
 * months. GetSenhaLiberacao turns a contract id, a CNPJ, a disk serial and a period's two dates
 * into a 10-character code. EfetuarLiberacao and GetLiberacao store that code, and IsLiberado
 * recomputes it for the current, previous and next periods and looks up the stored record by it.
 * Client checks (block status, outstanding balance, route and region limits) decide who may be
 * released.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Newtonsoft.Json;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Business.Preferencias;
using PelnoDex.Business.Preferencias.Sistema;
using PelnoDex.Business.Preferencias.Sistema.Liberacao;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Core;
using PelnoDex.Core.Schema;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Calsalio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;

namespace PelnoDex.Business.Operacoes.Calsalio
{
	/// <summary>
	/// Stateless static helpers. Every database access either receives an IEntityManager or opens
	/// and disposes its own through the overloads that take none.
	/// </summary>
	public static class ContratoCalsalioBusiness
	{
		/// <summary>
		/// Dias de tolerancia para liberacao.
		/// </summary>
		public const int DIAS_LIMITE = 4;

		/// <summary>
		/// Mostra aviso X dias antes do bloqueio de acesso.
		/// </summary>
		public const int DIAS_AVISO = 3;

		/// <summary>
		/// Opens a short-lived entity manager for the lookup and disposes it when the call returns.
		/// </summary>
		public static ContratoAdicaoCalsalioVO GetContratoAdicaoValido(double id)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetContratoAdicaoValido(em, id);
			}
		}

		/// <summary>
		/// Busca o contrato adição válido mais recente do contrato informado.
		/// </summary>
		/// <param name="id">ID do contrato</param>
		public static ContratoAdicaoCalsalioVO GetContratoAdicaoValido(IEntityManager em, double id)
		{
			ContratoAdicaoCalsalioVO pContratoAdicao = new ContratoAdicaoCalsalioVO();

			// Orders the contract's additions by Data descending and caps the query at one row, so
			// the most recent addition wins. FirstOrDefault yields null when the contract has
			// none. The new pContratoAdicao only serves as the template the lambdas refer to.
			pContratoAdicao = em.GetAllList(pContratoAdicao, OrderByDesc.NewArray(() => pContratoAdicao.Data), DetachedCriteria.New(() => pContratoAdicao.Contrato.Id == id), 1).FirstOrDefault();
			return pContratoAdicao;
		}

		public static ContratoAdicaoCalsalioVO GetContratoAdicaoValido(ContratoCalsalioVO contratoCalsalio)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetContratoAdicaoValido(em, contratoCalsalio);
			}
		}

		/// <summary>
		/// Busca o contrato adição válido mais recente do contrato informado.
		/// </summary>
		/// <param name="contratoCalsalio">Contrato</param>
		public static ContratoAdicaoCalsalioVO GetContratoAdicaoValido(IEntityManager em, ContratoCalsalioVO contratoCalsalio)
		{
			ContratoAdicaoCalsalioVO pContratoAdicao = new ContratoAdicaoCalsalioVO();

			// Same newest-by-Data rule as the id overload, but the expression list also names the
			// contract and the client's Pessoa, which GetLiberacao and CheckContratoService read
			// later. No row cap is passed, and the result is null when nothing matches.
			pContratoAdicao = em.GetAllList(
				pContratoAdicao,
				new OrderByDesc(() => pContratoAdicao.Data),
				ExpressionList.New(() => pContratoAdicao, () => pContratoAdicao.Contrato, () => pContratoAdicao.Contrato.Cliente.Pessoa),
				DetachedCriteria.New(() => pContratoAdicao.Contrato.Id == contratoCalsalio.Id)).FirstOrDefault();

			return pContratoAdicao;
		}

		/// <summary>
		/// Extension that moves a date to the given due day in the same month, clamped to that
		/// month's last day, and drops the time of day. Callers apply it after AddMonths so a due
		/// day clamped in a short month comes back: Feb 28 with due day 31 stays Feb 28, while Mar
		/// 28 with due day 31 becomes Mar 31. A due day below 1 makes the DateTime constructor
		/// throw.
		/// </summary>
		public static DateTime AjustarData(this DateTime data, int diaVencimentoMensalidade)
		{
			DateTime diaVencimentoAdicao;
			// The first of the month plus one month minus one day is the month's last day, e.g.
			// 2024-02-01 → 2024-03-01 → 2024-02-29.
			DateTime diaUltimoMesVigente = new DateTime(data.Year, data.Month, 1).AddMonths(1).AddDays(-1).Date;

			diaVencimentoAdicao = diaUltimoMesVigente;

			if (diaVencimentoMensalidade > diaVencimentoAdicao.Day)
			{
				diaVencimentoAdicao = new DateTime(data.Year, data.Month, diaVencimentoAdicao.Day).Date;
			}
			else
			{
				diaVencimentoAdicao = new DateTime(data.Year, data.Month, diaVencimentoMensalidade).Date;
			}

			return diaVencimentoAdicao;
		}

		/// <summary>
		/// Returns the billing period that contains data for the addition's due day. The end is the
		/// due day (clamped) in data's month when data is on or before it, otherwise in the next
		/// month; the start is one due day earlier. With due day 10, Mar 5 gives Feb 10 to Mar 10
		/// and Mar 15 gives Mar 10 to Apr 10. A date that falls exactly on the due day closes its
		/// period rather than opening a new one.
		/// </summary>
		public static ContratoPeriodoCalsalio GetPeriodo(ContratoAdicaoCalsalioVO contratoAdicao, DateTime data)
		{
			DateTime diaVencimentoAdicao;
			int diaFimAdicao;
			DateTime diaUltimoMesVigente = new DateTime(data.Year, data.Month, 1).AddMonths(1).AddDays(-1).Date;

			diaVencimentoAdicao = diaUltimoMesVigente;
			// diaFimAdicao holds this month's effective due day: the real one, or the last day
			// when the month is shorter (due day 31 in April gives 30).
			if (contratoAdicao.DataVencimentoMensalidade.Day > diaVencimentoAdicao.Day)
			{
				diaVencimentoAdicao = new DateTime(data.Year, data.Month, diaVencimentoAdicao.Day).Date;
				diaFimAdicao = diaUltimoMesVigente.Day;
			}
			else
			{
				diaVencimentoAdicao = new DateTime(data.Year, data.Month, contratoAdicao.DataVencimentoMensalidade.Day).Date;
				diaFimAdicao = contratoAdicao.DataVencimentoMensalidade.Day;
			}

			if (!(data.Day > diaFimAdicao))
			{
				// On or before the due day, the period started in the previous month; AjustarData
				// restores the due day that AddMonths may have clamped.
				diaVencimentoAdicao = AjustarData(diaVencimentoAdicao.AddMonths(-1), contratoAdicao.DataVencimentoMensalidade.Day);
			}

			DateTime diaFimPeriodo = new DateTime(data.Year, data.Month, diaFimAdicao).Date;
			if (data.Day > diaFimAdicao)
			{
				// AddMonths clamps to the next month's length, so due day 30 on Jan 31 ends the
				// period on the last day of February.
				diaFimPeriodo = diaFimPeriodo.AddMonths(1);
			}

			return new ContratoPeriodoCalsalio()
			{
				DataInical = diaVencimentoAdicao,
				DataFinal = diaFimPeriodo
			};
		}

		/// <summary>
		/// Lists every billing period, in order, from the one containing the contract date up to
		/// the one containing today. It also adds the following period when today is within
		/// DIAS_LIMITE days of the current period's end. Periods are compared only by the month and
		/// year of their two dates, never by day.
		/// </summary>
		public static List<ContratoPeriodoCalsalio> GetPeriodos(ContratoAdicaoCalsalioVO contratoAdicao)
		{
			#region Validar periodo vigente pelo historico utilizando o VENCIMENTO da adicao do contrato

			ContratoPeriodoCalsalio pPeriodoContrato = GetPeriodo(contratoAdicao, contratoAdicao.Contrato.Data);
			ContratoPeriodoCalsalio pPeriodoAtual = GetPeriodo(contratoAdicao, DateTime.Now.Date);

			List<ContratoPeriodoCalsalio> pPeriodos = new List<ContratoPeriodoCalsalio>
			{
				pPeriodoContrato
			};

			// A contract signed in the current period gets that period plus the next one, and the
			// method returns early without the tolerance check below.
			if (
				pPeriodoContrato.DataInical.Month == pPeriodoAtual.DataInical.Month
				&& pPeriodoContrato.DataInical.Year == pPeriodoAtual.DataInical.Year
				&& pPeriodoContrato.DataFinal.Month == pPeriodoAtual.DataFinal.Month
				&& pPeriodoContrato.DataFinal.Year == pPeriodoAtual.DataFinal.Year)
			{
				pPeriodos.Add(new ContratoPeriodoCalsalio()
				{
					DataInical = AjustarData(pPeriodoContrato.DataInical.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day),
					DataFinal = AjustarData(pPeriodoContrato.DataFinal.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day)
				});

				return pPeriodos;
			}

			ContratoPeriodoCalsalio pPeriodoLast = new ContratoPeriodoCalsalio()
			{
				DataInical = AjustarData(pPeriodoContrato.DataInical.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day),
				DataFinal = AjustarData(pPeriodoContrato.DataFinal.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day)
			};

			// Steps forward one month at a time from the period after the contract's, adding each
			// until it matches the current one, which is appended after the loop. With due day 10,
			// contract Jan 20 and today Apr 3, the list is [Jan 10, Feb 10], [Feb 10, Mar 10],
			// then the current [Mar 10, Apr 10].
			while (!(
				pPeriodoLast.DataInical.Month == pPeriodoAtual.DataInical.Month
				&& pPeriodoLast.DataInical.Year == pPeriodoAtual.DataInical.Year
				&& pPeriodoLast.DataFinal.Month == pPeriodoAtual.DataFinal.Month
				&& pPeriodoLast.DataFinal.Year == pPeriodoAtual.DataFinal.Year))
			{
				pPeriodos.Add(pPeriodoLast);

				pPeriodoLast = new ContratoPeriodoCalsalio()
				{
					DataInical = AjustarData(pPeriodoLast.DataInical.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day),
					DataFinal = AjustarData(pPeriodoLast.DataFinal.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day)
				};
			}

			pPeriodos.Add(pPeriodoAtual);

			#endregion

			#region Adicionar dias de limite de tolerancia

			ContratoPeriodoCalsalio pPeriodoDiaLimite = new ContratoPeriodoCalsalio()
			{
				DataInical = AjustarData(pPeriodoAtual.DataInical.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day),
				DataFinal = AjustarData(pPeriodoAtual.DataFinal.AddMonths(1), contratoAdicao.DataVencimentoMensalidade.Day)
			};

			// Days left in the current period. In the example, Apr 10 minus Apr 3 is 7, outside
			// 0..4, so nothing is added; on Apr 7 it is 3, and [Apr 10, May 10] is appended.
			int diferenca = (pPeriodoAtual.DataFinal - DateTime.Now.Date).Days;
			if (diferenca >= 0 && diferenca <= DIAS_LIMITE)
			{
				pPeriodos.Add(pPeriodoDiaLimite);
			}

			return pPeriodos;

			#endregion
		}

		/// <summary>
		/// Calcula a senha de Liberação Calsalio para um determinado contrato e período.
		/// Vamos gerar a senha de liberação para a data do dia atual até o próximo vencimento (30 dias).
		/// O sistema terá uma tolerância de 4 dias para atualização caso não tenha efetuado a liberação.
		/// Após o prazo de tolerância (4 dias), o sistema será bloqueado.
		/// </summary>
		public static string GetSenhaLiberacao(double contratoId, string cnpj, string hdSerial, DateTime dataInicial, DateTime dataFinal)
		{
			//CNPJ CONTRATO	HD_SERIAL
			//CONTRATO ID CNPJ CONTRATO
			//+

			//DATA INICIAL	DATA FINAL
			//YYYYMMDD		YYYYMMDD
			//+

			//KEY

			// Converter os dados sensíveis e a chave para bytes
			byte[] dataBytes = Encoding.UTF8.GetBytes(contratoId.ToString() + cnpj + hdSerial);
			// The key is the two period dates as yyyyMMdd joined into 16 characters, and the
			// message is the contract id, CNPJ and disk serial. Any change to these inputs or
			// their formatting yields a different password. IsLiberado finds stored releases only
			// by recomputing this same value.
			byte[] keyBytes = Encoding.UTF8.GetBytes(dataInicial.Date.ToString("yyyyMMdd") + dataFinal.Date.ToString("yyyyMMdd"));

			// Computar o hash HMAC-SHA1
			HMACSHA1 hmac = new HMACSHA1(keyBytes);
			byte[] hashBytes = hmac.ComputeHash(dataBytes);

			// Converter os bytes para um valor inteiro (truncamento)
			long hashInt = BitConverter.ToInt64(hashBytes, 0);

			// Converter o valor inteiro para decimal e pegar os últimos 10 dígitos
			string pSenha = hashInt.ToString();
			// BitConverter reads the first 8 hash bytes in the machine's byte order. The decimal
			// text of that signed value is cut to its last 10 characters, so equal inputs always
			// give the same code on the same platform.
			return pSenha.Substring(pSenha.Length - 10);
		}

		/// <summary>
		/// Checks whether the user may release the addition's client. Returns null when release may
		/// proceed. When the client is blocked or owes money, it returns the message if
		/// pYouJustCould is set and throws otherwise. A missing pActLikeAChampz or a null client
		/// always throws, and route and region limits apply only when pYouJustCould is false.
		/// </summary>
		public static string IsContratoLiberado(EmpresaVO empresa, UsuarioVO usuario, ContratoAdicaoCalsalioVO contratoAdicao)
		{
			bool pYouJustCould = PreferenciaUsuarioLiberacaoBusiness.GetIfYouJustCould(empresa, usuario);
			bool pActLikeAChampz = PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(empresa, usuario);

			if (!pActLikeAChampz)
			{
				throw new Exception("Sem permissão para liberar.");
			}

			ClienteVW pCliente = contratoAdicao.Contrato.Cliente;
			if (pCliente == null)
			{
				throw new Exception("Cliente inválido.");
			}

			#region Permissao - Liberacao - Cliente Acesso

			if (!pYouJustCould)
			{
				// Under a route restriction, a client without a route, a user without a route, or
				// differing route ids all reject. The region check below follows the same rule,
				// and both may apply together.
				if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(empresa, usuario))
				{
					ClienteRotaVO pUserRota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(empresa, usuario);

					if (pCliente.Rota == null
						|| pUserRota == null
						|| pCliente.Rota.Id != pUserRota.Id)
					{
						throw new Exception("Cliente fora dos limites da Rota desde Usuário.");
					}
				}

				if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(empresa, usuario))
				{
					ClienteRegiaoVO pUserRegiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(empresa, usuario);

					if (pCliente.Regiao == null
						|| pUserRegiao == null
						|| pCliente.Regiao.Id != pUserRegiao.Id)
					{
						throw new Exception("Cliente fora dos limites da Região desde Usuário.");
					}
				}
			}

			#endregion

			#region Liberacao Cliente

			// Block status is checked before the balance, so a blocked client who also owes money
			// reports only the block.
			if (ClienteOperacaoBusiness.IsBloqueado(pCliente))
			{
				if (pYouJustCould)
				{
					return "Cliente bloqueado.";
				}
				throw new Exception("Cliente bloqueado.");
			}

			// Any positive balance rejects; zero or a negative balance passes.
			if (ClienteBusiness.GetSaldoDevedor(pCliente) > 0)
			{
				if (pYouJustCould)
				{
					return "Cliente não pode ser liberado, verifique suas pendências.";
				}
				throw new Exception("Cliente não pode ser liberado, verifique suas pendências.");
			}

			#endregion

			//Zerado quer dizer que está liberado
			return null;
		}

		/// <summary>
		/// Service variant without user preferences: it runs the same client checks, but every
		/// failure throws, so it either throws or returns true.
		/// </summary>
		public static bool IsContratoLiberadoService(ContratoAdicaoCalsalioVO contratoAdicao)
		{
			ClienteVW pCliente = contratoAdicao.Contrato.Cliente;
			if (pCliente == null)
			{
				throw new Exception("Cliente inválido.");
			}

			#region Liberacao Cliente

			if (ClienteOperacaoBusiness.IsBloqueado(pCliente))
			{
				throw new Exception("Cliente bloqueado.");
			}

			if (ClienteBusiness.GetSaldoDevedor(pCliente) > 0)
			{
				throw new Exception("Cliente não pode ser liberado, verifique suas pendências.");
			}

			#endregion

			return true;
		}

		/// <summary>
		/// Efetua uma liberacao com o cnpj do cliente + o serial do hd do servidor.
		/// </summary>
		public static LiberacaoCalsalioVO GetLiberacao(UsuarioVO usuario, ContratoAdicaoCalsalioVO contratoAdicao, DateTime dataInicial, DateTime dataFinal, string usuarioLogin = null)
		{
			// The password inputs are the contract id, the client Pessoa's CpfCnpj and the
			// addition's HardDriveSerial. IsLiberado recomputes from the Contrato's ContratoId,
			// Empresa.Cnpj and HdSerialNumber, so the codes agree only when those hold the same
			// values and the same period dates are used.
			double pContratoId = contratoAdicao.Contrato.Id.ToDouble();
			string pCpfCnpj = contratoAdicao.Contrato.Cliente.Pessoa.CpfCnpj;
			string pHdSerial = contratoAdicao.HardDriveSerial;
			// Loads the user's Login through FillEntity before it is encrypted below.
			usuario = usuario.FillEntity(() => usuario.Login);

			string pSenha = GetSenhaLiberacao(pContratoId, pCpfCnpj, pHdSerial, dataInicial, dataFinal);

			LiberacaoCalsalioVO pLiberacao = new LiberacaoCalsalioVO();
			pLiberacao.ContratoAdicao = contratoAdicao;
			pLiberacao.Senha = pSenha;
			pLiberacao.Usuario = usuario;
			// An explicit usuarioLogin is stored as given; otherwise the loaded login is
			// encrypted.
			pLiberacao.UsuarioLogin = usuarioLogin ?? usuario.Login.Encrypt();
			pLiberacao.Cliente = contratoAdicao.Contrato.Cliente;
			pLiberacao.CpfCnpj = pCpfCnpj;
			pLiberacao.Data = DateTime.Now;
			pLiberacao.DataInicial = dataInicial;
			pLiberacao.DataFinal = dataFinal;
			// Persisted at once in its own operation, and the saved entity is returned.
			pLiberacao.SaveSingleOperation();

			return pLiberacao;
		}

		/// <summary>
		/// Start of the billing period containing today for contrato.DiaVencimento: the due day in
		/// the current month, clamped to the month's end, moved one month back when today is before
		/// the due day. With due day 15, June 10 gives May 15 and June 20 gives June 15.
		/// </summary>
		public static DateTime GetDataInicialPeriodo(Contrato contrato)
		{
			int pMonth = DateTime.Now.Month;
			int pYear = DateTime.Now.Year;
			int pDay = DateTime.Now.Day;

			DateTime minhaDataInicial;
			// February clamps due days 29 to 31 to its last day; other months clamp only 31 (to
			// the 30th in a 30-day month).
			if (pMonth != 2)
			{
				if (contrato.DiaVencimento == 31)
				{
					minhaDataInicial = new DateTime(pYear, pMonth, DateTime.DaysInMonth(pYear, pMonth)).Date;
				}
				else
				{
					minhaDataInicial = new DateTime(pYear, pMonth, contrato.DiaVencimento).Date;
				}
			}
			else
			{
				if (contrato.DiaVencimento >= 29 && contrato.DiaVencimento <= 31)
				{
					minhaDataInicial = new DateTime(pYear, pMonth, DateTime.DaysInMonth(pYear, pMonth)).Date;
				}
				else
				{
					minhaDataInicial = new DateTime(pYear, pMonth, contrato.DiaVencimento).Date;
				}
			}

			// Compares against the raw due day, and AjustarData reapplies the clamp for the
			// previous month.
			if (pDay < contrato.DiaVencimento)
				minhaDataInicial = AjustarData(minhaDataInicial.AddMonths(-1), contrato.DiaVencimento);

			return minhaDataInicial;
		}

		/// <summary>
		/// End of the current period: one month after the start, with the due day restored. Feb 28
		/// with due day 31 gives Mar 28 from AddMonths and Mar 31 after AjustarData.
		/// </summary>
		public static DateTime GetDataFinalPeriodo(Contrato contrato)
		{
			DateTime minhaDataFinal = GetDataInicialPeriodo(contrato).AddMonths(1);

			minhaDataFinal = AjustarData(minhaDataFinal, contrato.DiaVencimento);

			return minhaDataFinal;
		}

		public static LiberacaoResult IsLiberado(EmpresaVO empresa, Contrato contrato)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsLiberado(em, empresa, contrato);
			}
		}

		public static LiberacaoResult IsLiberado(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return IsLiberado(em, empresa);
			}
		}

		/// <summary>
		/// Decrypts and deserializes the contract stored on the company, then runs the full check.
		/// </summary>
		public static LiberacaoResult IsLiberado(IEntityManager em, EmpresaVO empresa)
		{
			Contrato contrato = Contrato.Deserialize(EncryptUtils.Decrypt(empresa.Contrato));
			return IsLiberado(em, empresa, contrato);
		}

		/// <summary>
		/// Decides whether the company may use the system today. It looks for a stored release
		/// whose password matches the current period, and failing that, the previous period, whose
		/// dates drive the warning, tolerance and block days. If neither exists, the system is
		/// blocked. When the current period is released, the result carries the next period's dates
		/// and warns in the final days if that release is not stored yet.
		/// </summary>
		public static LiberacaoResult IsLiberado(IEntityManager em, EmpresaVO empresa, Contrato contrato)
		{
			// A release matches only by password and company id, and only its Id is fetched, so
			// the result serves as a found/not-found flag.
			LiberacaoControleVO GetLiberacaoControle(string pSenha)
			{
				LiberacaoControleVO liberacaoControle = new LiberacaoControleVO();
				liberacaoControle = em
					.GetAllArray(
						liberacaoControle,
						ExpressionList.New(() => liberacaoControle.Id),
						DetachedCriteria.New(
							() => liberacaoControle.Senha == pSenha,
							() => liberacaoControle.Empresa.Id == empresa.Id))
					.FirstOrDefault();

				return liberacaoControle;
			}

			DateTime diaInicialAdicao = GetDataInicialPeriodo(contrato);
			DateTime dataFinalAdicao = GetDataFinalPeriodo(contrato);

			// Previous period: both ends moved back a month with the due day restored.
			DateTime diaSegundaTentativaVencimentoAdicao = AjustarData(dataFinalAdicao.AddMonths(-1), contrato.DiaVencimento);
			DateTime diaSegundoTentativaInicialAdicao = AjustarData(diaInicialAdicao.AddMonths(-1), contrato.DiaVencimento);

			#region Validar período vigente

			string pSenha = GetSenhaLiberacao(contrato.ContratoId, contrato.Empresa.Cnpj, contrato.HdSerialNumber, diaInicialAdicao, dataFinalAdicao);

			LiberacaoControleVO liberacaoControle = GetLiberacaoControle(pSenha);

			#endregion

			#region Validando período anterior

			if (liberacaoControle == null)
			{
				string pSenha2 = GetSenhaLiberacao(contrato.ContratoId, contrato.Empresa.Cnpj, contrato.HdSerialNumber, diaSegundoTentativaInicialAdicao, diaSegundaTentativaVencimentoAdicao);

				LiberacaoControleVO liberacaoControle2 = GetLiberacaoControle(pSenha2);

				// Example with due day 10 and today June 12: the previous period is May 10 to June
				// 10, so diaInicial is 33, the period length is 31, the warning threshold is 28
				// and the tolerance end is 35.
				int diaInicial = (DateTime.Now.Date - diaSegundoTentativaInicialAdicao).Days;
				int diaVencimentoFinalAdicao = (diaSegundaTentativaVencimentoAdicao - diaSegundoTentativaInicialAdicao).Days;
				int diaDiaverencimentoPrazo = diaVencimentoFinalAdicao - DIAS_AVISO;
				int diaFinalVencimentoComTolerancia = diaVencimentoFinalAdicao + DIAS_LIMITE;

				#region Ultimo periodo Gerado

				// Neither the current nor the previous period is released, so the result is
				// blocked. DiasBloqueado counts the days since the latest stored DataFinal plus
				// DIAS_LIMITE, or stays 0 when the company has no release; the current period's
				// dates are returned.
				if (liberacaoControle2 == null)
				{
					LiberacaoControleVO liberacaoControleUltimo = new LiberacaoControleVO();
					liberacaoControleUltimo = em.GetAllList(
						liberacaoControleUltimo,
						OrderByDesc.NewArray(() => liberacaoControleUltimo.DataFinal),
						ExpressionList.New(() => liberacaoControleUltimo.DataFinal),
						DetachedCriteria.New(
							() => liberacaoControleUltimo.Empresa.Id == empresa.Id),
						1).FirstOrDefault();


					int diasBloqueados = 0;
					if (liberacaoControleUltimo != null)
					{
						diasBloqueados = (DateTime.Now.Date - liberacaoControleUltimo.DataFinal.AddDays(DIAS_LIMITE)).Days;
					}

					return new LiberacaoResult()
					{
						IsLiberado = false,
						DiasBloqueado = diasBloqueados,
						Mensagem = "Sistema bloqueado, por favor realize a liberação.",
						DataInical = diaInicialAdicao,
						DataFinal = dataFinalAdicao
					};
				}
				#endregion

				#region DIAS_LIMITE (4 dias)
				// Today is exactly the previous period's end (June 10 in the example, diaInicial
				// 31): released with the exact-day flag, a pending count of 0 and DiasParaBloquear
				// of 4.
				if (diaInicial >= diaDiaverencimentoPrazo && diaInicial == diaVencimentoFinalAdicao)
				{
					int diaDiferenca = diaVencimentoFinalAdicao - diaInicial;
					int diaDiferencaFinal = diaFinalVencimentoComTolerancia - diaInicial;
					return new LiberacaoResult()
					{
						IsLiberado = true,
						IsAviso = true,
						IsPreVencerPeriodo = true,
						IsDiaLimitePeriodoExato = true,
						DiasParaBloquear = diaDiferencaFinal,
						Mensagem = string.Format("Aviso: A liberação do sistema ficará pendente em {0} dia(s).", diaDiferenca),
						DataInical = diaInicialAdicao,
						DataFinal = dataFinalAdicao
					};
				}

				// Within the DIAS_AVISO window before the previous end: released with a pre-expiry
				// warning.
				if (diaInicial >= diaDiaverencimentoPrazo && diaInicial < diaVencimentoFinalAdicao)
				{
					int diaDiferenca = diaVencimentoFinalAdicao - diaInicial;
					int diaDiferencaFinal = diaFinalVencimentoComTolerancia - diaInicial;
					return new LiberacaoResult()
					{
						IsLiberado = true,
						IsAviso = true,
						IsPreVencerPeriodo = true,
						DiasParaBloquear = diaDiferencaFinal,
						Mensagem = string.Format("Aviso: A liberação do sistema ficará pendente em {0} dia(s).", diaDiferenca),
						DataInical = diaInicialAdicao,
						DataFinal = dataFinalAdicao
					};
				}
				#endregion

				#region 1º DIA DE TOLERANCIA

				// Inside the tolerance window after the previous end: June 12 gives 33, so 2 days
				// remain before the block.
				if (diaInicial > diaVencimentoFinalAdicao && diaInicial < diaFinalVencimentoComTolerancia)
				{
					int diaDiferencaFinal = diaFinalVencimentoComTolerancia - diaInicial;
					return new LiberacaoResult()
					{
						IsLiberado = true,
						IsAviso = true,
						DiasParaBloquear = diaDiferencaFinal,
						Mensagem = string.Format("Aviso: Bloqueio do sistema em {0} dia(s).", diaDiferencaFinal),
						DataInical = diaInicialAdicao,
						DataFinal = dataFinalAdicao
					};
				}
				#endregion

				#region BLOQUEADO
				// At or past the tolerance end the system is blocked; June 14 gives 0 days blocked
				// and June 20 gives 6.
				if (diaInicial >= diaFinalVencimentoComTolerancia)
				{
					int diaDiferencaFinal = diaInicial - diaFinalVencimentoComTolerancia;
					return new LiberacaoResult()
					{
						IsLiberado = false,
						DiasBloqueado = diaDiferencaFinal,
						Mensagem = string.Format("Aviso: Sistema bloqueado à {0} dia(s).", diaDiferencaFinal),
						DataInical = diaInicialAdicao,
						DataFinal = dataFinalAdicao
					};
				}
				#endregion
			}
			#endregion

			#region Se foi liberado primeiro periodo, gera o proximo periodo comentado na Regra 1

			// Reached when the current period is released, or when the previous one is and no
			// branch above matched. The returned dates are the next period's, one month ahead with
			// the due day restored.
			DateTime proximoDiaInicial = AjustarData(diaInicialAdicao.AddMonths(1), contrato.DiaVencimento);
			DateTime proximoDiaFinal = AjustarData(dataFinalAdicao.AddMonths(1), contrato.DiaVencimento);

			LiberacaoResult liberacaoResult = new LiberacaoResult()
			{
				IsLiberado = true,
				DataInical = proximoDiaInicial,
				DataFinal = proximoDiaFinal
			};

			/// Regra 2, verifica se a próximo senha foi gerada, para liberar os dias de tolerância.
			pSenha = GetSenhaLiberacao(contrato.ContratoId, contrato.Empresa.Cnpj, contrato.HdSerialNumber, proximoDiaInicial, proximoDiaFinal);
			liberacaoControle = GetLiberacaoControle(pSenha);

			// Days until the current period's end plus DIAS_LIMITE; only values from 1 to 7 are
			// checked. With the end on July 10 and today July 8 the value is 6, and the warning is
			// set if the July 10 to August 10 release is not stored.
			int diaFinalVencimentoSegundoPeriodoComTolerancia = (dataFinalAdicao.AddDays(DIAS_LIMITE) - DateTime.Now.Date).Days;
			if (diaFinalVencimentoSegundoPeriodoComTolerancia > 0 && diaFinalVencimentoSegundoPeriodoComTolerancia <= 7)
			{
				if (liberacaoControle == null)
				{
					liberacaoResult.IsAviso = true;
					liberacaoResult.IsPreVencerPeriodo = true; // e pre vencimento
					liberacaoResult.Mensagem = string.Format("A liberação do sistema ficará pendente em {0} dia(s).", diaFinalVencimentoSegundoPeriodoComTolerancia);
					liberacaoResult.DiasParaBloquear = diaFinalVencimentoSegundoPeriodoComTolerancia;
				}
			}
			#endregion

			return liberacaoResult;
		}

		/// <summary>
		/// Shifts one period forward; AjustarData restores a due day clamped by AddMonths.
		/// </summary>
		public static DateTime GetDataProxima(DateTime data, Contrato contrato)
		{
			return AjustarData(data.AddMonths(1), contrato.DiaVencimento);
		}

		/// <summary>
		/// Shifts one period back, with the same due-day restoration.
		/// </summary>
		public static DateTime GetDataAnterior(DateTime data, Contrato contrato)
		{
			return AjustarData(data.AddMonths(-1), contrato.DiaVencimento);
		}

		public static bool IsCalsalio(string cpfCnpj)
		{
			return ContratoUtils.IsCalsalio(cpfCnpj);
		}

		public static (bool, string) ValidarContrato(string cpfCnpj, Contrato contrato)
		{
			return ContratoUtils.ValidarContrato(cpfCnpj, contrato);
		}


		/// <summary>
		/// Uses the given contract or, when it is null, the one decrypted from the company. An
		/// invalid result from ValidarContrato is raised as an exception carrying its message.
		/// </summary>
		public static void CheckContrato(EmpresaVO empresa, Contrato contrato = null)
		{
			contrato = contrato ?? Contrato.Deserialize(EncryptUtils.Decrypt(empresa.Contrato));

			(bool pResult, string pMessage) = ValidarContrato(empresa.PessoaJuridica.Pessoa.CpfCnpj, contrato);
			if (!pResult)
			{
				throw new Exception(pMessage);
			}
		}


		/// <summary>
		/// The CNPJ and the disk serial must both equal the addition's exactly (ordinal,
		/// case-sensitive string comparison). Either mismatch throws the same message; otherwise it
		/// returns true.
		/// </summary>
		public static bool CheckContratoService(string cnpj, string hdSerial, ContratoAdicaoCalsalioVO contratoAdicao)
		{
			if (cnpj != contratoAdicao.Contrato.Cliente.Pessoa.CpfCnpj)
			{
				throw new Exception("Sistema bloqueado, contrato inválido. Contate o suporte técnico.");
			}

			if (hdSerial != contratoAdicao.HardDriveSerial)
			{
				throw new Exception("Sistema bloqueado, contrato inválido. Contate o suporte técnico.");
			}

			return true;
		}


		public static string GetHardDriveSerial(string cnpj)
		{
			try
			{
				return cnpj;
			}
			catch
			{
				return cnpj;
			}
		}

		public static string GetHardDriveSerialVeltatec(string cnpj)
		{
			try
			{
				return cnpj;
			}
			catch
			{
				return GetHardDriveSerial(cnpj);
			}
		}

		/// <summary>
		/// Efetua uma liberacao com o cnpj do cliente + o serial do hd do servidor.
		/// </summary>
		public static LiberacaoControleVO EfetuarLiberacao(EmpresaVO empresa, UsuarioVO usuario, double contratoId, string cnpj, string hdSerial, DateTime dataInicial, DateTime dataFinal)
		{
			// Stores a company release holding the computed password and the period dates.
			// IsLiberado finds it only by recomputing the password from the contract and its own
			// period bounds, so dataInicial and dataFinal must be exactly those bounds. The stored
			// DataFinal also sets how many days a later block reports.
			string pSenha = GetSenhaLiberacao(contratoId, cnpj, hdSerial, dataInicial, dataFinal);
			LiberacaoControleVO liberacao = new LiberacaoControleVO();
			liberacao.Empresa = empresa;
			liberacao.Usuario = usuario;
			liberacao.Senha = pSenha;
			liberacao.Data = DateTime.Now;
			liberacao.DataInicial = dataInicial;
			liberacao.DataFinal = dataFinal;
			liberacao.SaveSingleOperation();

			return liberacao;
		}

		public static Contrato GetContrato(EmpresaVO empresa)
		{
			// A null company passes a null string on to the string overload.
			return GetContrato(empresa?.Contrato);
		}

		public static Contrato GetContrato(string contrato)
		{
			// Empty contract text is rejected before decryption.
			if (contrato.IsEmpty())
			{
				throw new Exception("Contrato não carregado.");
			}

			return Contrato.Deserialize(contrato.Decrypt());
		}

		/// <summary>
		/// Rejects a second contract for the same client. When contrato is given, its own id is
		/// excluded, so re-saving an existing contract does not match itself. The query returns at
		/// most one id, the highest, and the message reports it.
		/// </summary>
		public static void ChecarDuplicidadeContratoPorCliente(IEntityManager em, ClienteVO cliente, ContratoCalsalioVO contrato = null)
		{
			ContratoCalsalioVO pContrato = new ContratoCalsalioVO();
			var pWhere = DetachedCriteria.New(() => pContrato.Cliente.Id == cliente.Id);

			if (contrato != null)
			{
				pWhere.Add(() => pContrato.Id != contrato.Id);
			}

			var pIds = QueryCommand.Of(em, pContrato)
				.Select(() => pContrato.Id)
				.Where(pWhere)
				.OrderBy(OrderByDesc.New(() => pContrato.Id))
				.Max(1).ToList<ContratoCalsalioVO>();

			if (pIds.Count > 0)
			{
				throw new InvalidOperationException($"Já contém contrato lançado [{pIds[0].Id}] para o cliente '{cliente.Id}' ({cliente.DefaultText}).");
			}
		}

	}
}
