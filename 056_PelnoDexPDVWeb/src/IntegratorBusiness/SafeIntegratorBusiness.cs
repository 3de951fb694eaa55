/*
 * Reads company, user, client and cheque data from a company's database for the PDV integration.
 * Methods that take an empresaId open and dispose their own entity manager and then delegate to
 * the overload that takes an IEntityManager, so callers that already hold one can run several
 * lookups on one connection. GetEmpresa is the shared entry point. It loads one company row with
 * only the requested columns, and it turns a query failure or an empty result into an
 * InvalidOperationException that names the database.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Operacao.ContasReceber.Cheque;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using static Veltatec.Data.Framework.SqlCommand.OrderBy;

namespace PelnoDex.PDV.Web.IntegratorBusiness;

public static partial class SafeIntegratorBusiness
{
	private static log4net.ILog _logger;
	private static log4net.ILog GetLogger()
	{
		// Created on the first call and reused afterwards.
		return _logger ?? (_logger = Utils.LoggerUtils.GetLogger(MethodBase.GetCurrentMethod()));
	}

	private static string NewLine(int total = 1) => StringUtils.NewLine(total);

	public static EmpresaSafeVO GetEmpresa(int empresaId, IEnumerable<Expression<Func<object>>> expressions = null)
	{
		using (IEntityManager em = Safe.Data.Utils.SafeEntityUtils.CreateEntityManager(empresaId))
		{
			return GetEmpresa(em, expressions);
		}
	}

	public static EmpresaSafeVO GetEmpresa(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
	{
		var empresa = new EmpresaSafeVO();

		try
		{
			// Ordered by Id and capped at one row, so when there are several company rows the
			// first in that order is used. A null expressions list is passed straight to Select.
			empresa = QueryCommand.Of(em, empresa).Select(expressions).OrderBy(
				OrderBy.New(() => empresa.Id)
			).Max(
				1
			).ToArray<EmpresaSafeVO>().FirstOrDefault();
		}
		catch (Exception ex)
		{
			var msg = ex.Message;

			try
			{
				// Keeps only the first line of the driver message. The pos > 0 test means a
				// message that begins with a newline is kept whole, and any failure while trimming
				// falls back to the full message.
				int pos = msg.IndexOf('\n');

				if (pos > 0)
				{
					msg = msg.Substring(0, pos);
				}
			}
			catch
			{
				msg = ex.Message;
			}

			// Including the connection's database name shows which company's database failed.
			throw new InvalidOperationException(
				"Falha ao carregar empresa (BD: " + em.Connection.Database + ")." + NewLine(2) + msg
			);
		}

		// Reached when the query succeeded but returned no row, so callers of GetEmpresa never
		// receive null.
		if (empresa == null)
		{
			throw (new InvalidOperationException(String.Format("Não foi encontrada a empresa '{0}' no Sistema Gestor.", em.Connection.Database)));
		}

		return empresa;
	}

	public static string GetEmpresaCnpj(int empresaId)
	{
		var empresa = new EmpresaSafeVO();

		empresa = GetEmpresa(empresaId, ExpressionList.New(
			() => empresa.Cnpj
		));

		return empresa?.Cnpj;
	}

	public static string GetEmpresaCnpj(IEntityManager em)
	{
		var empresa = new EmpresaSafeVO();

		empresa = GetEmpresa(em, ExpressionList.New(
			() => empresa.Cnpj
		));

		return empresa?.Cnpj;
	}

	public static string GetUsuarioNome(int empresaId, double operadorId)
	{
		using (IEntityManager em = Safe.Data.Utils.SafeEntityUtils.CreateEntityManager(empresaId))
		{
			return GetUsuarioNome(em, operadorId);
		}
	}

	public static string GetUsuarioNome(IEntityManager em, double operadorId)
	{
		var usuario = GetOperador(em, operadorId);

		// Falls back to the id as text; for example, operator 42 with no record gives "42".
		return usuario?.DefaultText ?? Convert.ToString(operadorId);
	}

	public static string GetUsuarioCancelamentoVenda(IEntityManager em, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv)
	{
		if (vendaPdv == null)
			return String.Empty;

		// The order is: the name stored on the sale, then the operator's name looked up by id, and
		// an empty string if neither is available.
		if (!String.IsNullOrEmpty(vendaPdv.UsuarioCancelamento))
			return vendaPdv.UsuarioCancelamento;

		if (vendaPdv.Operador?.Id == null)
			return String.Empty;

		return GetUsuarioNome(em, vendaPdv.Operador.Id);
	}

	public static ClienteSafeVO GetCliente(IEntityManager em, double clienteId, IEnumerable<Expression<Func<object>>> expressions = null)
	{
		var cliente = new ClienteSafeVO();

		// These are the default columns used when the caller passes none.
		expressions ??= ExpressionList.New(() => cliente.Id, () => cliente.NomeRazao, () => cliente.CpfCnpj);

		cliente = EntityUtils.GetEntityByCriteria(em, cliente, expressions,
				DetachedCriteria.New(
					() => cliente.Id == clienteId
				));

		return cliente;
	}

	public static ClienteSafeVO GetClienteByCpfCnpj(IEntityManager em, string cpfCnpj, string ieProdutor, IEnumerable<Expression<Func<object>>> expressions = null)
	{
		var cliente = new ClienteSafeVO();

		expressions ??= ExpressionList.New(() => cliente.Id, () => cliente.NomeRazao, () => cliente.CpfCnpj);

		var sql = DetachedCriteria.New();

		// Matches the document as typed or in its formatted form, so records saved either way are
		// found.
		sql.Conjunction.Add(
			Restrictions.Disjunction().Add(() => cliente.CpfCnpj == cpfCnpj)
				.Add(() => cliente.CpfCnpj == cpfCnpj.FormatCpfCnpj())
		);

		// The producer registration narrows the search only when one is supplied.
		if (!String.IsNullOrEmpty(ieProdutor))
			sql.Add(() => cliente.InscricaoProdutor == ieProdutor);

		// The trailing 0, 2 bound the result, and two rows are enough to detect a duplicate
		// without reading any more.
		var results = em.Query(cliente, expressions, sql,
			OrderBy.New(() => cliente.Id), 0, 2
		).ToArray<ClienteSafeVO>();

		if (results.Length > 1)
		{
			throw new InvalidOperationException(
				String.Format("{0} '{1}' com duplicidade." + NewLine() + "Verifique o cadastro no Sistema Gestor.", (cpfCnpj.Length == 11 ? "CPF" : "CNPJ"), cpfCnpj.FormatCpfCnpj())
			);
		}

		// When nothing matches, this returns null.
		var entity = results.FirstOrDefault();

		return entity;
	}

	/// <summary>
	/// Whether the drawer with this CPF/CNPJ (as given or formatted) has a returned cheque among
	/// the company's cheques to receive: situation "D" (devolvido).
	/// </summary>
	public static bool ContemFinanceiroChequeDevolvido(int empresaId, string cpfCnpj)
	{
		using (IEntityManager em = Safe.Data.Utils.SafeEntityUtils.CreateEntityManager(empresaId))
		{
			var cheque = new ChequesVO();
			var sql = DetachedCriteria.New(() => cheque.Situacao == "D");
			sql.Conjunction.Add(
				Restrictions.Disjunction().Add(() => cheque.CpfCnpjEmitente == cpfCnpj)
					.Add(() => cheque.CpfCnpjEmitente == cpfCnpj.FormatCpfCnpj())
			);
			// Only Id is selected because only the row count is used.
			var query = QueryCommand.Of(em, cheque).Select(() => cheque.Id).Where(sql);

			return em.Count(query) > 0;
		}
	}
}
