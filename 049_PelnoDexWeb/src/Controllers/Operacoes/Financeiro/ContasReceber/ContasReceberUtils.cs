/*
 * Totals the selected receivable installments, each read from its primary key with only the listed
 * columns. Every installment adds its capital. Canceled ones stop there; the rest add their
 * remaining value, and those whose situation is Aberto are collected so that interest is computed
 * once over all of them.
 */
namespace PelnoDex.Web.Controllers.Operacoes.Financeiro.ContasReceber
{
	using System.Collections.Generic;
	using PelnoDex.Business.Enums;
	using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
	using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
	using PelnoDex.Web.Models.ContasReceber;
	using PelnoDex.Web.ViewModels.Operacoes.ContasReceber;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Utils;

	/// <summary>
	/// O resumo das parcelas a receber selecionadas na grade (pelas suas chaves): o capital de todas, o
	/// restante das não canceladas e os juros das em aberto até hoje.
	/// </summary>
	public static class ContasReceberUtils
	{
		public static ContasReceberInfosResponseModel GetContasReceberInfos(ContasReceberInfosRequestViewModel request)
		{
			var response = new ContasReceberInfosResponseModel();
			var abertas = new List<DocumentoParcelaReceberVO>();

			foreach (string primaryKey in request.PrimaryKeys)
			{
				var parcela = new DocumentoParcelaReceberVO();
				parcela = EntityUtils.GetEntityByCriteria(parcela, ExpressionList.New(
					() => parcela.Id,
					() => parcela.Situacao.Id,
					() => parcela.Tipo,
					() => parcela.DataVencimento,
					() => parcela.ValorCapitalTotal,
					() => parcela.ValorRestante,
					() => parcela.DocumentoContratoReceber.Empresa.Id,
					() => parcela.DocumentoContratoReceber.Cliente.Id,
					() => parcela.DocumentoContratoReceber.Cliente.DiasTolerancia),
					DetachedCriteria.NewFromKeys(parcela, primaryKey));

				// Capital counts even for canceled installments, so TotalSelecionado can exceed
				// TotalSelecionadoAberto. For example, capitals of 100, 100 and 100 with one
				// canceled and remainders of 100 and 40 give 300 against 140.
				response.TotalSelecionado += parcela.ValorCapitalTotal;

				if (ContaReceberDocumentoParcelaBusiness.IsCancelada(parcela))
					continue;

				response.TotalSelecionadoAberto += parcela.ValorRestante;

				if (parcela.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto)
					abertas.Add(parcela);
			}

			// Called once with the whole list; when no installment is open, the list is empty.
			response.TotalJurosSelecionado = ContasReceberRecebimentoBusiness.GetJuros(abertas);

			return response;
		}
	}
}
