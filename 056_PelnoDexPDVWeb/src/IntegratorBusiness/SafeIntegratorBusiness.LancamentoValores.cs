/*
 * Resolves per-company accounting settings from the company record: cost-centre ids for supply,
 * withdrawal and each sale or receipt type, the consumer client, and the cash-posting flags. Each
 * public method loads only the one or two columns it needs through GetEmpresa and then normalises
 * the value. GetCentroCustoIdValido substitutes a fixed default when the configured id is missing
 * or zero. GetCentroCustoIdValidoOuNulo turns those same cases into null. GetEmpresa throws rather
 * than returning no row, so a missing company surfaces here as an exception.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Empresa;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using static Veltatec.Data.Framework.SqlCommand.OrderBy;

namespace PelnoDex.PDV.Web.IntegratorBusiness;

partial class SafeIntegratorBusiness
{
	/// <summary>
	/// Treats null and 0 alike as "not configured": null gives the default, 0 gives the default,
	/// and 115 stays 115. Each getter below that returns a plain double relies on this, so an unset
	/// column still yields a usable id.
	/// </summary>
	private static double GetCentroCustoIdValido(double? centroCustoId, double centroCustoPadraoId)
	{
		return ((!centroCustoId.HasValue) || (centroCustoId == 0)) ? centroCustoPadraoId : (double)centroCustoId;
	}
	/// <summary>
	/// Uses the same test as GetCentroCustoIdValido but has no default: null or 0 becomes null, so
	/// the caller can tell an unset cost centre from a real one.
	/// </summary>
	private static double? GetCentroCustoIdValidoOuNulo(double? centroCustoId)
	{
		return ((!centroCustoId.HasValue) || (centroCustoId == 0)) ? null : (double)centroCustoId;
	}

	public static double GetCentroCustoSuprimentoId(IEntityManager em)
	{
		// The blank instance exists only so the lambdas can name the column to select. The
		// variable is then overwritten by the loaded row. The other getters in this file follow
		// the same pattern.
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoSuprimento
		));

		// An unset or zero supply cost centre falls back to 110.
		return GetCentroCustoIdValido(empresaSafe?.CentroCustoSuprimento, 110);
	}

	public static double GetCentroCustoSangriaId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoSangria
		));

		// An unset or zero withdrawal cost centre falls back to 120.
		return GetCentroCustoIdValido(empresaSafe?.CentroCustoSangria, 120);
	}

	public static double GetCentroCustoVendaVistaId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaVista
		));

		// Each sale-type getter carries its own fallback; here it is 101.
		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaVista, 101);
	}

	public static double GetCentroCustoVendaChequeId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaCheque
		));

		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaCheque, 102);
	}

	public static double GetCentroCustoVendaPrazoId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaPrazo
		));

		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaPrazo, 103);
	}

	public static double GetCentroCustoVendaValeId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaCredito
		));

		// Reads CentroCustoVendaCredito, the same column that GetCentroCustoVendaCreditoId reads,
		// but falls back to 104 instead of 106. The two results therefore differ only when that
		// column is unset or zero.
		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaCredito, 104);
	}

	public static double GetCentroCustoVendaCartaoId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaCartao
		));

		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaCartao, 105);
	}

	public static double GetCentroCustoVendaCreditoId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaCredito
		));

		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaCredito, 106);
	}

	public static double GetCentroCustoVendaTrocaId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaTroca
		));

		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaTroca, 107);
	}

	public static double? GetCentroCustoVendaPixId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaPix
		));

		// The value is returned as stored. Unlike the deposit and receipt-pix getters, a stored 0
		// comes back as 0, not null.
		return empresaSafe?.CentroCustoVendaPix;
	}

	public static double? GetCentroCustoVendaDepositoId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaDeposito
		));

		// Both null and zero become null here.
		return GetCentroCustoIdValidoOuNulo(empresaSafe?.CentroCustoVendaDeposito);
	}

	public static double GetCentroCustoRecebimentoId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoVendaPrazo
		));

		// Reads the on-term sale column CentroCustoVendaPrazo, but with a fallback of 2 rather
		// than the 103 used by GetCentroCustoVendaPrazoId.
		return GetCentroCustoIdValido(empresaSafe?.CentroCustoVendaPrazo, 2);
	}

	public static double? GetCentroCustoRecebimentoPixId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CentroCustoRecebimentoPix
		));

		return GetCentroCustoIdValidoOuNulo(empresaSafe?.CentroCustoRecebimentoPix);
	}

	public static double GetCustoRegistradoraFechaAfericaoId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		// Both columns are loaded because the second one is the fallback for the first.
		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.CustoRegistradoraFechaAfericao,
			() => empresaSafe.CentroCustoVendaVista
		));

		// Uses the aferição column if it is non-null, otherwise the cash-sale column, and then 1
		// if the result is null or 0. A stored 0 in the first column is not null, so ?? keeps it
		// and it becomes 1 without the cash-sale column being consulted.
		return GetCentroCustoIdValido((empresaSafe?.CustoRegistradoraFechaAfericao) ?? (empresaSafe.CentroCustoVendaVista), 1);
	}

	public static double GetClienteConsumidorId(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.ClienteConsumidor
		));

		// Unlike the cost centres, there is no default here: null or zero stops the operation with
		// an exception.
		if ((empresaSafe?.ClienteConsumidor == null) || (empresaSafe?.ClienteConsumidor == 0))
		{
			throw new InvalidOperationException(
				"Cliente consumidor inválido no Sistema Gestor."
			);
		}

		return (double)empresaSafe.ClienteConsumidor;
	}

	public static ClienteSafeVO GetClienteConsumidor(IEntityManager em, IEnumerable<Expression<Func<object>>> expressions = null)
	{
		var clienteConsumidorId = GetClienteConsumidorId(em);

		var cliente = new ClienteSafeVO();

		// Caller-supplied columns take priority. Otherwise only Id and NomeRazao are loaded, which
		// is narrower than GetCliente's own default, which adds CpfCnpj.
		expressions ??= ExpressionList.New(
			() => cliente.Id,
			() => cliente.NomeRazao
		);

		return GetCliente(em, clienteConsumidorId, expressions);
	}

	public static bool IsLancarEstornoCaixa(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.LancarEstornoCaixa
		));

		// A null flag counts as false. The two card flags below behave the same way.
		return empresaSafe?.LancarEstornoCaixa ?? false;
	}

	public static bool IsLancarCartaoCaixa(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.LancarCartaoCaixa
		));

		return empresaSafe?.LancarCartaoCaixa ?? false;
	}

	public static bool IsLancarCartaoDebitoCaixa(IEntityManager em)
	{
		var empresaSafe = new EmpresaSafeVO();

		empresaSafe = GetEmpresa(em, ExpressionList.New(
			() => empresaSafe.LancarCartaoDebitoCaixa
		));

		return empresaSafe?.LancarCartaoDebitoCaixa ?? false;
	}
}
