/*
 * Reads the items of an own-issued invoice and starts its NFe generation.
 * GetNotaFiscalPropriaItems fetches the item views that belong to one invoice, together with their
 * product, packaging, tax and CFOP data. The GerarNFe overload takes an entity manager, a SEFAZ
 * service, the invoice and an emission type, and forwards them to a fuller overload.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.SqlBuilder;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model;
using Veltatec.NFe.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
	/// <summary>
	/// Business para manutenção de Nota Fiscal Própria
	/// </summary>
	public static partial class NotaFiscalPropriaBusiness
	{
		#region GetNotaFiscalPropriaItems

		/// <summary>
		/// Items are selected by the invoice's composite key (company id, model id, series and
		/// number), not by an invoice id, so all four must be set on notaFiscalPropria.
		/// </summary>
		public static IList<NotaFiscalPropriaItemVW> GetNotaFiscalPropriaItems(IEntityManager em,
			NotaFiscalPropriaVO notaFiscalPropria)
		{
			// This empty instance is passed to GetAllList and is the root of every property path
			// in the order, field and filter expressions below.
			NotaFiscalPropriaItemVW nfeItem = new NotaFiscalPropriaItemVW();

			// Results come ordered by item Id. The expression list names the related fields loaded
			// with each item: the packaging and product, the product's tributable packaging, NCM,
			// CEST and ANP data, and the item's CFOP, CST codes and tax rule ids.
			return em.GetAllList(nfeItem, new OrderBy(() => nfeItem.Id),
				ExpressionList.New(() => nfeItem,
					() => nfeItem.ProdutoEmbalagem.Produto.IsVendaApenasTributavel,
					() => nfeItem.ProdutoEmbalagem.IsDecomposicao,
					() => nfeItem.ProdutoEmbalagem.Produto,
					() => nfeItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id,
					() => nfeItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.Ean,
					() => nfeItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.ProdutoUnidade.Sigla,
					() => nfeItem.ProdutoEmbalagem.Produto.ProdutoEmbalagemTributavel.QtdeEmbalagem,
					() => nfeItem.ProdutoEmbalagem.Produto.NCM,
					() => nfeItem.ProdutoEmbalagem.Produto.Cest.Id,
					() => nfeItem.ProdutoEmbalagem.Produto.ProdutoAnp.Id,
					() => nfeItem.ProdutoEmbalagem.Produto.ProdutoAnp.Descricao,
					() => nfeItem.ProdutoEmbalagem.QtdeEmbalagem,
					() => nfeItem.Ncm,
					() => nfeItem.Cest.Id,
					() => nfeItem.Cfop,
					() => nfeItem.Cfop.IsEntrada,
					() => nfeItem.Cfop.IsDevolucao,
					() => nfeItem.CstIcms,
					() => nfeItem.CstIpi,
					() => nfeItem.CstPis,
					() => nfeItem.CstCofins,
					() => nfeItem.ProdutoEmbalagem.RegraTributaria.Id,
					() => nfeItem.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id),

				DetachedCriteria.New(
					() => nfeItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
					() => nfeItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
					() => nfeItem.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
					() => nfeItem.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));
		}

		#endregion

		#region GerarNFe

		/// <summary>
		/// Passes true for both trailing boolean parameters of the six-argument GerarNFe. Callers
		/// that need either flag false must call that overload directly.
		/// </summary>
		public static void GerarNFe(IEntityManager em, ISefazServico service, NotaFiscalPropriaVO notaFiscalPropria, int tipoEmissao)
		{
			GerarNFe(em, service, notaFiscalPropria, tipoEmissao, true, true);
		}

		#endregion
	}
}
