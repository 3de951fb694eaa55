/*
 * Handles returning goods on a supplier invoice: it opens a return record tied to a new operation,
 * reports how much of each item can still be returned, and turns the return's items into the
 * company's own outgoing invoice. The usual order is OperacaoDevolucao, which reuses an open
 * return for the same supplier invoice or creates one, then GerarNotaFiscalPropria, which reads
 * the return items saved under that return's operation. It builds one own-invoice item per return
 * item, with values scaled by returned over invoiced quantity, saves the invoice with its totals
 * and reference key, and marks the return Confirmado. Each item's taxes come either from the
 * packaging's return tax rule run through TributacaoBusiness or, when a company preference is on,
 * from mirrored or supplier items scaled the same way. A supplier invoice is identified throughout
 * by company, person, model, series and number, and several methods come in pairs: one opens its
 * own entity manager and calls the overload that takes one.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using EfdCfopVO = PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO;
using EmpresaVW = PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVW;
using NotaFiscalFornecedorDevolucaoItemVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorDevolucaoItemVO;
using NotaFiscalFornecedorDevolucaoVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorDevolucaoVO;
using NotaFiscalFornecedorItemEspelhoVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorItemEspelhoVO;
using NotaFiscalFornecedorItemNaoDevolvidoVW = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorItemNaoDevolvidoVW;
using NotaFiscalFornecedorItemVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorItemVO;
using NotaFiscalFornecedorVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorVO;
using NotaFiscalModeloVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.NotaFiscalModeloVO;
using NotaFiscalPropriaItemVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaItemVO;
using NotaFiscalPropriaReferenciadaVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaReferenciadaVO;
using NotaFiscalPropriaVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaVO;
using UsuarioVO = PelnoDex.Domain.Entities.Cadastro.Seguranca.UsuarioVO;
using PessoaVO = PelnoDex.Domain.Entities.Cadastro.Pessoa.PessoaVO;
using RegraTributariaVO = PelnoDex.Domain.Entities.Cadastro.EFD.RegraTributariaVO;
using TributacaoArgs = PelnoDex.Business.Cadastros.Produto.TributacaoArgs;
using TributacaoBusiness = PelnoDex.Business.Cadastros.Produto.TributacaoBusiness;
using TributacaoResult = PelnoDex.Business.Cadastros.Produto.TributacaoResult;
using PelnoDexEntity = PelnoDex.Domain.Contracts.PelnoDexEntity;

using System;
using System.Linq;
using System.Collections.Generic;

using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Cadastros.Pessoa;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
/// <summary>
/// Static entry points with no fields, so all state lives in the entities passed in and in the
/// database reached through each entity manager.
/// </summary>
public static class NotaFiscalFornecedorDevolucaoBusiness
{

	/// <summary>
	/// Returns the open return for this supplier invoice if one exists, otherwise creates one in
	/// its own transaction. The existence check and the product count run before the transaction
	/// starts, each on its own entity manager. A new return starts with zero returned quantity and
	/// value and state Aberto, and its operation is generated for the given company and user.
	/// </summary>
	public static NotaFiscalFornecedorDevolucaoVO OperacaoDevolucao(
		EmpresaVW empresaVW, UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedor)
	{
		// The lookup matches the supplier invoice by company, person, model, series and number and
		// accepts only returns in state Aberto, so a return already confirmed never blocks a new
		// one.
		var notaFiscalDevolucao = 
			NotaFiscalFornecedorDevolucaoBusiness.GetNotaFiscalDevolucao(notaFiscalFornecedor);

		// An existing open return is handed back as loaded; its user and last-change date are not
		// touched in this case.
		if (notaFiscalDevolucao != null)
			return notaFiscalDevolucao;

		// Counts rows of the not-returned items view for this invoice. Zero means either the
		// invoice has no products or every one of them is already covered by a return.
		var qntTotalProdutos = CountProdutos(notaFiscalFornecedor);

		// The comparison is <= 0, so any non-positive count stops here before a transaction opens;
		// the message points the user to cancelling or voiding the own return invoice before
		// returning again.
		if (qntTotalProdutos <= 0)
			throw new Exception(
				"Nota Fornecedor não contém produtos ou todos os produtos já foram devolvidos. Para realizar a devolução novamente, cancele ou inutilize a Nota Fiscal Própria de Devolução.");

		// The using block disposes the entity manager whether the transaction commits or rolls
		// back.
		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{
			try
			{
				em.BeginTransaction();

				// A fresh entity replaces the null from the lookup; it is returned to the caller
				// only after the commit.
				notaFiscalDevolucao = new NotaFiscalFornecedorDevolucaoVO();

				notaFiscalDevolucao.NotaFiscalFornecedor = notaFiscalFornecedor;

				// The operation's Id becomes the key that later ties return items to this return,
				// through the Operacao.Id filters in GerarNotaFiscalPropria and the total queries.
				notaFiscalDevolucao.Operacao = OperacaoBusiness.GerarOperacao(empresaVW, usuario, true);
				// For an invoice whose DefaultText is "123", the description reads "Devolução em
				// Nota Fiscal de Fornecedor: 123".
				notaFiscalDevolucao.Operacao.Descricao =
					string.Format("Devolução em Nota Fiscal de Fornecedor: {0}", notaFiscalFornecedor.DefaultText);

				// The totals start at zero; nothing in this method recomputes them from items.
				notaFiscalDevolucao.QuantidadeTotalDevolvida = decimal.Zero;
				notaFiscalDevolucao.ValorTotalDevolvido = decimal.Zero;
				notaFiscalDevolucao.Estado = DevolucaoEstadoEnum.Aberto;

				
				notaFiscalDevolucao.UsuarioUltimaAlteracao = usuario;
				notaFiscalDevolucao.DataUltimaAlteracao = DateTime.Now;

				// The operation is saved before the return, both inside the same transaction, so a
				// failure in either save reaches the catch and rolls back both.
				em.Save(notaFiscalDevolucao.Operacao);
				em.Save(notaFiscalDevolucao);

				em.CommitTransaction();
			}
			catch
			{
				// Rollback first, then a bare throw, which keeps the original exception and its
				// stack trace for the caller.
				em.RollbackTransaction();
				throw;
			}
		}

		// The returned object carries the invoice, the operation, state Aberto and the user; its
		// Operacao.Id and invoice keys are what select the return items in GerarNotaFiscalPropria.
		return notaFiscalDevolucao;
	}

	/// <summary>
	/// Overload that opens and disposes its own entity manager for a single lookup; exceptions from
	/// the query pass through unchanged, and expressions, when given, choose which fields are
	/// loaded.
	/// </summary>
	public static NotaFiscalFornecedorDevolucaoVO GetNotaFiscalDevolucao(NotaFiscalFornecedorVO notaFiscalFornecedor, IEnumerable<System.Linq.Expressions.Expression<Func<Object>>> expressions = null)
	{
		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{
			try
			{
				return GetNotaFiscalDevolucao(em, notaFiscalFornecedor, expressions);
			}
			catch
			{
				throw;
			}
		}
	}

	/// <summary>
	/// Finds the Aberto return whose supplier invoice matches on number, person, model, series and
	/// company. Both branches use the same criteria and differ only in whether the caller's
	/// expression list is passed. The lambdas read Pessoa, Modelo and Empresa from the argument, so
	/// those must be set. OperacaoDevolucao treats a null result as no open return.
	/// </summary>
	public static NotaFiscalFornecedorDevolucaoVO GetNotaFiscalDevolucao(
		IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor, IEnumerable<System.Linq.Expressions.Expression<Func<Object>>> expressions = null)
	{
		// This empty instance is what the criteria lambdas refer to when naming the fields to
		// filter on.
		var notaFiscalDevolucao = new NotaFiscalFornecedorDevolucaoVO();

		// Without an expression list no field list is passed to GetEntityByCriteria; with one, the
		// caller's list is passed ahead of the criteria.
		if (expressions == null)
			return (NotaFiscalFornecedorDevolucaoVO)EntityUtils.GetEntityByCriteria(em, notaFiscalDevolucao, DetachedCriteria.New
			(
				() => notaFiscalDevolucao.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Serie== notaFiscalFornecedor.Serie
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id
				, () => (int)notaFiscalDevolucao.Estado == (int)DevolucaoEstadoEnum.Aberto
			));
		else
			return (NotaFiscalFornecedorDevolucaoVO)EntityUtils.GetEntityByCriteria(em, notaFiscalDevolucao, expressions, DetachedCriteria.New
			(
				() => notaFiscalDevolucao.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie
				, () => notaFiscalDevolucao.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id
				, () => (int)notaFiscalDevolucao.Estado == (int)DevolucaoEstadoEnum.Aberto
			));
	}

	/// <summary>
	/// Loads one return item by primary key on its own entity manager, delegating to the overload
	/// below.
	/// </summary>
	public static NotaFiscalFornecedorDevolucaoItemVO GetNotaFiscalDevolucaoItem(
		string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<Object>>> expressions = null)
	{
		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{
			return GetNotaFiscalDevolucaoItem(em, primaryKey, expressions);
		}
	}

	/// <summary>
	/// Without expressions, the field list passed is ExpressionList.New(() =&gt;
	/// notaFiscalDevolucaoItem), the item itself, rather than no list as in GetNotaFiscalDevolucao.
	/// With expressions, the caller's list decides what is loaded. DetachedCriteria.NewFromKeys
	/// builds the filter from the primary key string.
	/// </summary>
	public static NotaFiscalFornecedorDevolucaoItemVO GetNotaFiscalDevolucaoItem(
		IEntityManager em, string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<Object>>> expressions = null)
	{
		var notaFiscalDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();

		if (expressions == null)
			return (NotaFiscalFornecedorDevolucaoItemVO)EntityUtils.GetEntityByCriteria(em, notaFiscalDevolucaoItem, ExpressionList.New(() => notaFiscalDevolucaoItem), DetachedCriteria.NewFromKeys(notaFiscalDevolucaoItem, primaryKey));
		else
			return (NotaFiscalFornecedorDevolucaoItemVO)EntityUtils.GetEntityByCriteria(em, notaFiscalDevolucaoItem, expressions, DetachedCriteria.NewFromKeys(notaFiscalDevolucaoItem, primaryKey));
	}


	/// <summary>
	/// Generates the own return invoice in a single transaction. On any failure everything written
	/// through em is rolled back, and a new Exception is thrown whose message wraps the original
	/// one as "Não foi possível gerar a Nota Própria. ( ... )"; only the original message is
	/// carried into it.
	/// </summary>
	public static NotaFiscalPropriaVO GerarNotaFiscalPropria(
		UsuarioVO usuario, PessoaVO destinatario, NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao)
	{
		NotaFiscalPropriaVO	 notaFiscalPropria;

		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{
			try
			{
				em.BeginTransaction();

				notaFiscalPropria = 
					GerarNotaFiscalPropria(em, usuario, destinatario, notaFiscalFornecedorDevolucao);
	
	            // The commit comes only after the inner overloads have saved the items, the
	            // reference row, the invoice with its totals and the confirmed return.
	            em.CommitTransaction();
			}
			catch (Exception ex)
			{
				em.RollbackTransaction();

				throw
					new Exception(
						"Não foi possível gerar a Nota Própria. ( " + ex.Message + " )");
			}
		}

		return notaFiscalPropria;
	}

	/// <summary>
	/// Fills default invoice arguments and delegates. The NFe sales series preference for the
	/// supplier invoice's company must be set, otherwise the method throws before any other lookup.
	/// Model and CFOP are fetched by first key, and the date and time fields each take their own
	/// DateTime.Now reading. The CFOP set here is replaced in the next overload by the return's own
	/// Cfop.
	/// </summary>
	public static NotaFiscalPropriaVO GerarNotaFiscalPropria(
		IEntityManager em, UsuarioVO usuario, PessoaVO destinatario, NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao)
	{
		//Verifica se serie existe, se foi passada nos parametros 
		var serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa, false);

		if (serie.IsEmpty())
		{
			throw new Exception("Série de NFe de vendas não está configurada.");
		}
		
		var modelo = EntityUtils.GetEntityByFirstKey<NotaFiscalModeloVO>(em, "55");
		var cfop = EntityUtils.GetEntityByFirstKey<EfdCfopVO>(em, 5102);

		// Observacao travels through args and is written onto the invoice only at the end, after
		// the totals are computed.
		var args =
			new NotaFiscalPropriaArgs
			{
				Modelo = modelo,
				Serie = serie,
				Cfop = cfop,
				DataEmissao = DateTime.Now,
				DataLancamento = DateTime.Now,
				DataSaida = DateTime.Now,
				HoraSaida = DateTime.Now.TimeOfDay,
				Observacao = "Nota Fiscal Devolução Fornecedor"
			};

		return
			GerarNotaFiscalPropria(em, usuario, destinatario, notaFiscalFornecedorDevolucao, args);
	}

	/// <summary>
	/// Core generation on the caller's entity manager and transaction; it neither commits nor rolls
	/// back. Empresa, Usuario, DestinatarioPessoa and Cfop on args are overwritten, so values a
	/// caller set there are replaced. The steps are: start the invoice, load the return items,
	/// optionally index mirrored supplier items, build and save each item, save the reference, sum
	/// the totals, save the invoice, and confirm the return.
	/// </summary>
	public static NotaFiscalPropriaVO GerarNotaFiscalPropria(
		IEntityManager em, UsuarioVO usuario, PessoaVO destinatario, NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao, NotaFiscalPropriaArgs args)
	{
		// The company always comes from the return's supplier invoice, never from the caller.
		args.Empresa = notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa;
		args.Usuario = usuario;
		args.DestinatarioPessoa = destinatario;
		// The return's Cfop decides below between the in-state and out-of-state rule fields
		// through IsForaUF and, when mirrored values are used, becomes the CFOP of every item.
		args.Cfop = notaFiscalFornecedorDevolucao.Cfop;

		// IniciarNotaPropria creates the header that each item built below references through
		// NotaFiscalPropria.
		var notaPropria = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, args);

		// The observation is held here and written back onto the header just before its final
		// save.
		var observacao = args.Observacao;

		// + Nota Devolução
		var itemDevolucao = new NotaFiscalFornecedorDevolucaoItemVO();
		// Loads the return items with every supplier item field the conversion reads: quantities,
		// prices, discount, freight, insurance, other expenses, each tax base, rate and value,
		// plus packaging, unit, product, NCM and CEST data. Filtering by the supplier invoice keys
		// plus Operacao.Id limits the rows to items of this return.
		var itensDev = em.GetAllList(itemDevolucao, ExpressionList.New(
			() => itemDevolucao.Quantidade
			, () => itemDevolucao.NotaFiscalFornecedorItem
			, () => itemDevolucao.NotaFiscalFornecedorItem.nItem
			, () => itemDevolucao.NotaFiscalFornecedorItem.CodigoProduto
			, () => itemDevolucao.NotaFiscalFornecedorItem.Cfop
			, () => itemDevolucao.NotaFiscalFornecedorItem.ValorUnitarioBruto
			, () => itemDevolucao.NotaFiscalFornecedorItem.Descricao
			, () => itemDevolucao.NotaFiscalFornecedorItem.DescontoValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.ValorTotalLiquido
			, () => itemDevolucao.NotaFiscalFornecedorItem.FreteValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.SeguroValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.OutrasDespesas
			, () => itemDevolucao.NotaFiscalFornecedorItem.Quantidade
			, () => itemDevolucao.NotaFiscalFornecedorItem.BaseCalculoIcms
			, () => itemDevolucao.NotaFiscalFornecedorItem.CstIcms
			, () => itemDevolucao.NotaFiscalFornecedorItem.IcmsPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.IcmsValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.ReducaoIcmsPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.ModalidadeSt
			, () => itemDevolucao.NotaFiscalFornecedorItem.MvaPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.PautaValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.BaseCalculoIcmsSt
			, () => itemDevolucao.NotaFiscalFornecedorItem.IcmsStPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.IcmsStValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.ReducaoIcmsStPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.CstIpi
			, () => itemDevolucao.NotaFiscalFornecedorItem.BaseCalculoIpi
			, () => itemDevolucao.NotaFiscalFornecedorItem.IpiPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.IpiValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.CstPis
			, () => itemDevolucao.NotaFiscalFornecedorItem.BaseCalculoPis
			, () => itemDevolucao.NotaFiscalFornecedorItem.PisPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.PisValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.BaseCalculoCofins
			, () => itemDevolucao.NotaFiscalFornecedorItem.CstCofins
			, () => itemDevolucao.NotaFiscalFornecedorItem.CofinsPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.CofinsValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.FcpPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.FcpValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.FcpStPercentual
			, () => itemDevolucao.NotaFiscalFornecedorItem.FcpStValor
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.Ean
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.Id
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.NCM
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.NCM.Cest.Id
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Cest.Id
			, () => itemDevolucao.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.Cfop
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id
		), DetachedCriteria.New(
			() => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id ==  notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero
			, () => itemDevolucao.NotaFiscalFornecedorDevolucao.Operacao.Id == notaFiscalFornecedorDevolucao.Operacao.Id
		));

		// A return with no items stops generation here; through the transactional overload, the
		// rollback also undoes whatever IniciarNotaPropria wrote through em.
		if (itensDev.Count == 0)
			throw new Exception("Devolução não contém produtos");

		// Configuração de Uso dos valores de impostos da Nota Transferida 
		var utilizarValoresNFeTransferencia = 
			PreferenciaEmpresaEFDBusiness.IsUtilizarValoresNFeDevolucaoFornecedor(em, args.Empresa);

		// Two indexes over mirrored items of the same supplier invoice: one keyed by invoice
		// primary key plus nItem, the other by primary key plus product code. They stay empty when
		// the preference is off, and the lookup that uses them runs only when it is on.
		var notaFiscalFornecedorItemEspelhoDictionaryByNItem = new Dictionary<string, NotaFiscalFornecedorItemEspelhoVO>();
		var notaFiscalFornecedorItemEspelhoDictionaryByCodigoProduto = new Dictionary<string, NotaFiscalFornecedorItemEspelhoVO>();
 
		if (utilizarValoresNFeTransferencia)
		{
			// caso utilize os valores da nota transferida, as informações do espelho serão consultadas para carregar as informações
			var notaFiscalFornecedorItemEspelhoVO = new NotaFiscalFornecedorItemEspelhoVO();
			// Reads the mirrored items whose mirrored invoice matches the supplier invoice on
			// company, person, model, series and number, with the tax fields that the copy below
			// needs.
			var notaItensEspelho = em.GetAllList(notaFiscalFornecedorItemEspelhoVO, ExpressionList.New(
				() => notaFiscalFornecedorItemEspelhoVO.Id
				,() => notaFiscalFornecedorItemEspelhoVO.nItem
				,() => notaFiscalFornecedorItemEspelhoVO.Cfop.Id
				,() => notaFiscalFornecedorItemEspelhoVO.Descricao
				,() => notaFiscalFornecedorItemEspelhoVO.Quantidade
				,() => notaFiscalFornecedorItemEspelhoVO.CodigoProduto
				,() => notaFiscalFornecedorItemEspelhoVO.ValorTotalLiquido
				,() => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Empresa.Id
				,() => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Pessoa.Id
				,() => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Modelo.Id
				,() => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Serie
				,() => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Numero
				,() => notaFiscalFornecedorItemEspelhoVO.CstIcms
				,() => notaFiscalFornecedorItemEspelhoVO.IcmsPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.ReducaoIcmsPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.BaseCalculoIcms
				,() => notaFiscalFornecedorItemEspelhoVO.IcmsValor
				,() => notaFiscalFornecedorItemEspelhoVO.ModalidadeSt
				,() => notaFiscalFornecedorItemEspelhoVO.MvaPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.PautaValor
				,() => notaFiscalFornecedorItemEspelhoVO.IcmsStPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.ReducaoIcmsStPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.BaseCalculoIcmsSt
				,() => notaFiscalFornecedorItemEspelhoVO.IcmsStValor
				,() => notaFiscalFornecedorItemEspelhoVO.CstIpi
				,() => notaFiscalFornecedorItemEspelhoVO.BaseCalculoIpi
				,() => notaFiscalFornecedorItemEspelhoVO.IpiPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.IpiValor
				,() => notaFiscalFornecedorItemEspelhoVO.CstPis
				,() => notaFiscalFornecedorItemEspelhoVO.BaseCalculoPis
				,() => notaFiscalFornecedorItemEspelhoVO.PisPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.PisValor
				,() => notaFiscalFornecedorItemEspelhoVO.CstCofins
				,() => notaFiscalFornecedorItemEspelhoVO.BaseCalculoCofins
				,() => notaFiscalFornecedorItemEspelhoVO.CofinsPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.CofinsValor
				,() => notaFiscalFornecedorItemEspelhoVO.FcpPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.FcpValor
				,() => notaFiscalFornecedorItemEspelhoVO.FcpStPercentual
				,() => notaFiscalFornecedorItemEspelhoVO.FcpStValor
			), DetachedCriteria.New(
				() => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Empresa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id
				, () => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Pessoa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id
				, () => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Modelo.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id
				, () => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Serie == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie
				, () => notaFiscalFornecedorItemEspelhoVO.NotaFiscalFornecedorEspelho.Numero == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero
			));

			// Each mirrored item can land in one index, both, or neither, depending on whether
			// nItem is set and CodigoProduto is non-empty.
			foreach (var notaItemEspelho in notaItensEspelho)
			{
				if (notaItemEspelho.nItem != null)
				{
					// The key is the mirrored invoice primary key followed directly by nItem, so a
					// primary key "A" with nItem 12 gives "A12". The lookup below builds the same
					// shape from the supplier invoice's primary key, so a hit needs the two
					// primary keys to coincide.
					var keyNItem = FormaterUtils.FormatString("{0}{1}", notaItemEspelho.NotaFiscalFornecedorEspelho.PrimaryKey, notaItemEspelho.nItem);
					// Repeated keys are left to AddUnique instead of Dictionary.Add, which would
					// throw on a duplicate key.
					notaFiscalFornecedorItemEspelhoDictionaryByNItem.AddUnique(keyNItem, notaItemEspelho);
				}

				// The product code index uses the same concatenation with CodigoProduto in place
				// of nItem.
				if (!notaItemEspelho.CodigoProduto.IsEmpty())
				{
					var keyCodigoProduto = FormaterUtils.FormatString("{0}{1}", notaItemEspelho.NotaFiscalFornecedorEspelho.PrimaryKey, notaItemEspelho.CodigoProduto);
					notaFiscalFornecedorItemEspelhoDictionaryByCodigoProduto.AddUnique(keyCodigoProduto, notaItemEspelho);
				}
			}
		}

		// reucpera itens da devolução para converter em itens de NFe
		foreach (var notaFiscalFornecedorDevolucaoItem in itensDev)
		{
			// Each return item becomes one invoice item linked to the header; descriptive data
			// comes from the packaging and its product, not from the supplier's own item text.
			var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
			notaFiscalPropriaItem.NotaFiscalPropria = notaPropria;
			notaFiscalPropriaItem.ProdutoEmbalagem = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem;
			notaFiscalPropriaItem.Descricao = notaFiscalPropriaItem.ProdutoEmbalagem.Produto.Descricao;
			// The own product code is the packaging id formatted as text, not the supplier's
			// CodigoProduto.
			notaFiscalPropriaItem.CodigoProduto = notaFiscalPropriaItem.ProdutoEmbalagem.Id.FormatString();
			notaFiscalPropriaItem.Unidade = notaFiscalPropriaItem.ProdutoEmbalagem.ProdutoUnidade.Sigla;
			notaFiscalPropriaItem.Ean = notaFiscalPropriaItem.ProdutoEmbalagem.Ean;
			notaFiscalPropriaItem.Ncm = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.NCM;
			// CEST is the product's own when set, otherwise the one attached to the product's NCM.
			notaFiscalPropriaItem.Cest =
				notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Cest  
					?? notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.NCM.Cest;

			// Two quantities drive all scaling below, the quantity invoiced by the supplier and
			// the quantity being returned; each proportional amount is value / invoiced *
			// returned.
			var notaFiscalFornecedorItemQuantidade = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.Quantidade;
			var notaFiscalPropriaItemQuantidade = notaFiscalFornecedorDevolucaoItem.Quantidade;
			notaFiscalPropriaItem.Quantidade = notaFiscalPropriaItemQuantidade;

			// The unit price is copied unscaled; the totals are derived from it and from the
			// returned quantity.
			notaFiscalPropriaItem.ValorUnitarioBruto = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ValorUnitarioBruto;
			// Calcula os valores proporcionais dos itens tendo como base os valores de frete, outras despesas, desconto e total líquido.

			notaFiscalPropriaItem.DescontoValor = MathUtils.Round(
				(notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.DescontoValor / notaFiscalFornecedorItemQuantidade) *
				notaFiscalPropriaItem.Quantidade, 2);

			// The gross total is not rounded: a unit price of 2.345 times 3 gives 7.035.
			notaFiscalPropriaItem.ValorTotalBruto = notaFiscalPropriaItem.ValorUnitarioBruto * notaFiscalPropriaItem.Quantidade;

			// The net total is the supplier line's net total scaled and rounded to 2 places:
			// 100.00 for 3 units with 1 returned gives 33.33. The net unit price is then derived
			// from that rounded total with 10 places, 33.33 / 1 = 33.33, so it follows the rounded
			// total rather than the supplier's unit net price.
			notaFiscalPropriaItem.ValorTotalLiquido = MathUtils.Round((notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ValorTotalLiquido / notaFiscalFornecedorItemQuantidade) * notaFiscalPropriaItemQuantidade, 2);
			notaFiscalPropriaItem.ValorUnitarioLiquido = MathUtils.Round(notaFiscalPropriaItem.ValorTotalLiquido / notaFiscalPropriaItem.Quantidade, 10);

			// Freight, insurance, other expenses, discount and the FCP amounts all follow one
			// rule: a supplier value of 10.00 over 4 units with 3 returned gives 7.50.
			notaFiscalPropriaItem.FreteValor = MathUtils.Round(
				(notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.FreteValor / notaFiscalFornecedorItemQuantidade) *
				notaFiscalPropriaItem.Quantidade, 2);

			// Insurance is loaded with the item's other values, among the fields requested above.
			notaFiscalPropriaItem.SeguroValor = MathUtils.Round(
				(notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.SeguroValor / notaFiscalFornecedorItemQuantidade) *
				notaFiscalPropriaItem.Quantidade, 2);

			notaFiscalPropriaItem.OutrasDespesas = MathUtils.Round(
				(notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.OutrasDespesas / notaFiscalFornecedorItemQuantidade) *
				notaFiscalPropriaItem.Quantidade, 2);

			// Fundo de combate à pobreza FCP
			notaFiscalPropriaItem.FcpPercentual = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.FcpPercentual;

			// Rates such as FcpPercentual are copied unchanged; only amounts are scaled by
			// quantity.
			notaFiscalPropriaItem.FcpValor = MathUtils.Round(
			(notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.FcpValor / notaFiscalFornecedorItemQuantidade) *
			notaFiscalPropriaItem.Quantidade, 2);

			// Fundo de combate à pobreza FCP - SUBSTITUICAO TRIBUTARIA
			notaFiscalPropriaItem.FcpStPercentual = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.FcpStPercentual;

			notaFiscalPropriaItem.FcpStValor = MathUtils.Round(
			(notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.FcpStValor / notaFiscalFornecedorItemQuantidade) *
			notaFiscalPropriaItem.Quantidade, 2);


			// buscar regra tributária para a devolução, RegraTributarialVO.IdRegraTributariaDevolucao
			var regraTributariaDevolucao = new RegraTributariaVO();
			// Looks up the packaging's return tax rule by IdRegraTributariaDevolucao, loading both
			// the in-state Saida fields and the out-of-state SaidaFora fields, since which set
			// applies is decided only later.
			regraTributariaDevolucao = 
				(RegraTributariaVO)EntityUtils.GetEntityByCriteria(em, regraTributariaDevolucao, ExpressionList.New(
					() => regraTributariaDevolucao.Id
					,() => regraTributariaDevolucao.IdRegraTributariaDevolucao
					,() => regraTributariaDevolucao.ContaContabilSaida.Id
					,() => regraTributariaDevolucao.CfopSaida.Id
					,() => regraTributariaDevolucao.CstIcmsSaida
					,() => regraTributariaDevolucao.AliquotaIcmsSaida
					,() => regraTributariaDevolucao.AliquotaReducaoIcmsSaida
					,() => regraTributariaDevolucao.ModalidadeStSaida
					,() => regraTributariaDevolucao.MvaSaida
					,() => regraTributariaDevolucao.PautaSaida
					,() => regraTributariaDevolucao.AliquotaIcmsStSaida
					,() => regraTributariaDevolucao.AliquotaReducaoIcmsStSaida
					,() => regraTributariaDevolucao.CstIpiSaida
					,() => regraTributariaDevolucao.AliquotaIpiSaida
					,() => regraTributariaDevolucao.CstPisSaida
					,() => regraTributariaDevolucao.AliquotaPisSaida
					,() => regraTributariaDevolucao.CstCofinsSaida
					,() => regraTributariaDevolucao.AliquotaCofinsSaida
					,() => regraTributariaDevolucao.CfopSaidaFora.Id
					,() => regraTributariaDevolucao.CstIcmsSaidaFora
					,() => regraTributariaDevolucao.AliquotaIcmsSaidaFora
					,() => regraTributariaDevolucao.AliquotaReducaoIcmsSaidaFora
					,() => regraTributariaDevolucao.ModalidadeStSaidaFora
					,() => regraTributariaDevolucao.MvaSaidaFora
					,() => regraTributariaDevolucao.PautaSaidaFora
					,() => regraTributariaDevolucao.AliquotaIcmsStSaidaFora
					,() => regraTributariaDevolucao.AliquotaReducaoIcmsStSaidaFora
					,() => regraTributariaDevolucao.CstIpiSaidaFora
					,() => regraTributariaDevolucao.AliquotaIpiSaidaFora
					,() => regraTributariaDevolucao.CstPisSaidaFora
					,() => regraTributariaDevolucao.AliquotaPisSaidaFora
					,() => regraTributariaDevolucao.CstCofinsSaidaFora
					,() => regraTributariaDevolucao.AliquotaCofinsSaidaFora
				), DetachedCriteria.New(
					() => regraTributariaDevolucao.Id == notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao
				));

			// A packaging without a resolvable return rule aborts the generation; the message
			// shows the packaging id with no decimals and the product description.
			if (regraTributariaDevolucao == null)
					throw new Exception(string.Format("Não é possível realizar uma devolução sem que a Regra Tributaria de Devolução da Embalagem esteja configurada.\nEmbalagem: {0:0} - {1}", 
						notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem.Id, notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao));

			// The rule is stored on the item in both branches, even when the tax values come from
			// the mirrored or supplier item.
			notaFiscalPropriaItem.RegraTributaria = regraTributariaDevolucao;

			// With the preference off, taxes are recomputed from the return rule; with it on, they
			// are copied from the mirrored or supplier item and scaled.
			if (!utilizarValoresNFeTransferencia)
			{
				// MOTOR DE IMPOSTOS
				{
				    // Obter informações da regra tributária da devolução que está contida no item (Regra Tributária do item + Regra
				    //   tributária de devolução configurada na empresa (Campo IdRegraTributariaDevolucao do cadastro da empresa - en_tabs_vw))
				    if (!args.Cfop.IsForaUF)
				    {
				        // The whole returned line goes in as one unit priced at its net total,
				        // with freight, other expenses and discounts zeroed, so only the line's
				        // net value forms the base: a net total of 33.33 is passed with quantity 1
				        // whatever the returned quantity is.
				        var args2 =
				            new TributacaoArgs
				            {
				                PrecoInicial = notaFiscalPropriaItem.ValorTotalLiquido,
				                Quantidade = decimal.One,
				                ImpostoFreteValor = decimal.Zero,
				                ImpostoSeguroValor = decimal.Zero,
				                ImpostoFretePercentual = decimal.Zero,
				                ImpostoOutrasDespesasValor = decimal.Zero,
				                ImpostoOutrasDespesasPercentual = decimal.Zero,
				                ImpostoDescontosValor = decimal.Zero,
				                ImpostoDescontosPercentual = decimal.Zero,

				                ImpostoIcmsPercentual = regraTributariaDevolucao.AliquotaIcmsSaida,
				                ImpostoReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsSaida,
				                ImpostoReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStSaida,
				                ImpostoIcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStSaida,
				                ImpostoMvaStPercentual = regraTributariaDevolucao.MvaSaida,
				                ImpostoPautaValor = regraTributariaDevolucao.PautaSaida,
				                ImpostoIpiPercentual = regraTributariaDevolucao.AliquotaIpiSaida,
				                ImpostoPisPercentual = regraTributariaDevolucao.AliquotaPisSaida,
				                ImpostoCofinsPercentual = regraTributariaDevolucao.AliquotaCofinsSaida,
				                RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(
				                    notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa, false).Id
				            };

				        // Bases and amounts come from the computed result, while CST codes, rates,
				        // ST modality, MVA and pauta are copied from the rule, so the item's rates
				        // always match the rule that produced its values.
				        var result = TributacaoBusiness.CalcularValores(args2);

				        // In-state items take their CFOP from the rule's CfopSaida.
				        notaFiscalPropriaItem.Cfop = regraTributariaDevolucao.CfopSaida;

				        notaFiscalPropriaItem.CstIcms = regraTributariaDevolucao.CstIcmsSaida;
				        notaFiscalPropriaItem.IcmsPercentual = regraTributariaDevolucao.AliquotaIcmsSaida;
				        notaFiscalPropriaItem.ReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsSaida;
				        notaFiscalPropriaItem.BaseCalculoIcms = result.ImpostoBaseCalculoIcms;
				        notaFiscalPropriaItem.IcmsValor = result.ImpostoIcmsValor;
				        notaFiscalPropriaItem.ModalidadeSt = regraTributariaDevolucao.ModalidadeStSaida;
				        notaFiscalPropriaItem.MvaPercentual = regraTributariaDevolucao.MvaSaida;
				        notaFiscalPropriaItem.PautaValor = regraTributariaDevolucao.PautaSaida;
				        notaFiscalPropriaItem.IcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStSaida;
				        notaFiscalPropriaItem.ReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStSaida;
				        notaFiscalPropriaItem.BaseCalculoIcmsSt = result.ImpostoBaseCalculoIcmsSt;
				        notaFiscalPropriaItem.IcmsStValor = result.ImpostoIcmsStValor;
				        notaFiscalPropriaItem.CstIpi = regraTributariaDevolucao.CstIpiSaida;
				        notaFiscalPropriaItem.BaseCalculoIpi = result.ImpostoBaseCalculoIpi;
				        notaFiscalPropriaItem.IpiPercentual = regraTributariaDevolucao.AliquotaIpiSaida;
				        notaFiscalPropriaItem.IpiValor = result.ImpostoIpiValor;
				        notaFiscalPropriaItem.CstPis = regraTributariaDevolucao.CstPisSaida;
				        notaFiscalPropriaItem.BaseCalculoPis = result.ImpostoBaseCalculoPis;
				        notaFiscalPropriaItem.PisPercentual = regraTributariaDevolucao.AliquotaPisSaida;
				        notaFiscalPropriaItem.PisValor = result.ImpostoPisValor;
				        notaFiscalPropriaItem.CstCofins = regraTributariaDevolucao.CstCofinsSaida;
				        notaFiscalPropriaItem.BaseCalculoCofins = result.ImpostoBaseCalculoCofins;
				        notaFiscalPropriaItem.CofinsPercentual = regraTributariaDevolucao.AliquotaCofinsSaida;
				        notaFiscalPropriaItem.CofinsValor = result.ImpostoCofinsValor;
				    }
				    else
				    {
				        // Out-of-state counterpart of the block above, reading the SaidaFora
				        // fields of the same rule.
				        var args2 =
				            new TributacaoArgs
				            {
				                PrecoInicial = notaFiscalPropriaItem.ValorTotalLiquido,
				                Quantidade = decimal.One,
				                ImpostoFreteValor = decimal.Zero,
				                ImpostoFretePercentual = decimal.Zero,
				                ImpostoOutrasDespesasValor = decimal.Zero,
				                ImpostoOutrasDespesasPercentual = decimal.Zero,
				                ImpostoDescontosValor = decimal.Zero,
				                ImpostoDescontosPercentual = decimal.Zero,

				                ImpostoIcmsPercentual = regraTributariaDevolucao.AliquotaIcmsSaidaFora,
				                ImpostoReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsSaidaFora,
				                ImpostoReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStSaidaFora,
				                ImpostoIcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStSaidaFora,
				                ImpostoMvaStPercentual = regraTributariaDevolucao.MvaSaidaFora,
				                ImpostoPautaValor = regraTributariaDevolucao.PautaSaidaFora,
				                ImpostoIpiPercentual = regraTributariaDevolucao.AliquotaIpiSaidaFora,
				                ImpostoPisPercentual = regraTributariaDevolucao.AliquotaPisSaidaFora,
				                ImpostoCofinsPercentual = regraTributariaDevolucao.AliquotaCofinsSaidaFora,
				                RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(
				                    notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa, false).Id
				            };

				        var result = TributacaoBusiness.CalcularValores(args2);

				        // Out-of-state items take their CFOP from the rule's CfopSaidaFora.
				        notaFiscalPropriaItem.Cfop = regraTributariaDevolucao.CfopSaidaFora;

				        notaFiscalPropriaItem.CstIcms = regraTributariaDevolucao.CstIcmsSaidaFora;
				        notaFiscalPropriaItem.IcmsPercentual = regraTributariaDevolucao.AliquotaIcmsSaidaFora;
				        notaFiscalPropriaItem.ReducaoIcmsPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsSaidaFora;
				        notaFiscalPropriaItem.BaseCalculoIcms = result.ImpostoBaseCalculoIcms;
				        notaFiscalPropriaItem.IcmsValor = result.ImpostoIcmsValor;
				        notaFiscalPropriaItem.ModalidadeSt = regraTributariaDevolucao.ModalidadeStSaidaFora;
				        notaFiscalPropriaItem.MvaPercentual = regraTributariaDevolucao.MvaSaidaFora;
				        notaFiscalPropriaItem.PautaValor = regraTributariaDevolucao.PautaSaidaFora;
				        notaFiscalPropriaItem.IcmsStPercentual = regraTributariaDevolucao.AliquotaIcmsStSaidaFora;
				        notaFiscalPropriaItem.ReducaoIcmsStPercentual = regraTributariaDevolucao.AliquotaReducaoIcmsStSaidaFora;
				        notaFiscalPropriaItem.BaseCalculoIcmsSt = result.ImpostoBaseCalculoIcmsSt;
				        notaFiscalPropriaItem.IcmsStValor = result.ImpostoIcmsStValor;
				        notaFiscalPropriaItem.CstIpi = regraTributariaDevolucao.CstIpiSaidaFora;
				        notaFiscalPropriaItem.BaseCalculoIpi = result.ImpostoBaseCalculoIpi;
				        notaFiscalPropriaItem.IpiPercentual = regraTributariaDevolucao.AliquotaIpiSaidaFora;
				        notaFiscalPropriaItem.IpiValor = result.ImpostoIpiValor;
				        notaFiscalPropriaItem.CstPis = regraTributariaDevolucao.CstPisSaidaFora;
				        notaFiscalPropriaItem.BaseCalculoPis = result.ImpostoBaseCalculoPis;
				        notaFiscalPropriaItem.PisPercentual = regraTributariaDevolucao.AliquotaPisSaidaFora;
				        notaFiscalPropriaItem.PisValor = result.ImpostoPisValor;
				        notaFiscalPropriaItem.CstCofins = regraTributariaDevolucao.CstCofinsSaidaFora;
				        notaFiscalPropriaItem.BaseCalculoCofins = result.ImpostoBaseCalculoCofins;
				        notaFiscalPropriaItem.CofinsPercentual = regraTributariaDevolucao.AliquotaCofinsSaidaFora;
				        notaFiscalPropriaItem.CofinsValor = result.ImpostoCofinsValor;
				    }
				}
			}
			else
			{
				// With mirrored values, every item uses the return's CFOP from args instead of a
				// rule CFOP.
				notaFiscalPropriaItem.Cfop = args.Cfop;

				// verifica se a nota informou o número do ITEM,
				//    caso informou, será feita a pesquisa buscando a nota espelho do item, caso não se a pesquisa continua
				//    pela chave do código do produto, e caso a chave do código do produto não estiver preenchida, será buscada
				//    pelo código do tributário do produto na própria nota de fornecedor

				var nfItemEspelho = null as NotaFiscalFornecedorItemVO;

				// nItem takes priority: when it is set, only the nItem index is tried, and a miss
				// goes straight to the supplier item without trying the product code index.
				if (notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.nItem != null)
				{
					var keyNItem = FormaterUtils.FormatString("{0}{1}", notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.NotaFiscalFornecedor.PrimaryKey, notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.nItem);
					if (notaFiscalFornecedorItemEspelhoDictionaryByNItem.ContainsKey(keyNItem))
						nfItemEspelho = notaFiscalFornecedorItemEspelhoDictionaryByNItem[keyNItem];
				}
				else if (!notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.CodigoProduto.IsEmpty())
				{
					// The product code index is consulted only for supplier items with no nItem
					// and a non-empty product code.
					var keyCodigoProduto = FormaterUtils.FormatString("{0}{1}", notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.NotaFiscalFornecedor.PrimaryKey, notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.CodigoProduto);
					if (notaFiscalFornecedorItemEspelhoDictionaryByCodigoProduto.ContainsKey(keyCodigoProduto))
						nfItemEspelho = notaFiscalFornecedorItemEspelhoDictionaryByCodigoProduto[keyCodigoProduto];
				}

				// The last fallback is the supplier invoice item itself, so the copy below always
				// has a source.
				if (nfItemEspelho == null)
				{
					nfItemEspelho = notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem;
				}
				
				// CST codes and rates are copied as they are, while bases and amounts, pauta
				// included, are scaled with GetDevolucaoValorProporcional.
				notaFiscalPropriaItem.CstIcms = nfItemEspelho.CstIcms;
			    notaFiscalPropriaItem.IcmsPercentual = nfItemEspelho.IcmsPercentual;
			    notaFiscalPropriaItem.ReducaoIcmsPercentual = nfItemEspelho.ReducaoIcmsPercentual;
			    notaFiscalPropriaItem.BaseCalculoIcms = GetDevolucaoValorProporcional(nfItemEspelho.BaseCalculoIcms, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.IcmsValor = GetDevolucaoValorProporcional(nfItemEspelho.IcmsValor, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.ModalidadeSt = nfItemEspelho.ModalidadeSt;
			    notaFiscalPropriaItem.MvaPercentual = nfItemEspelho.MvaPercentual;
			    notaFiscalPropriaItem.PautaValor = GetDevolucaoValorProporcional(nfItemEspelho.PautaValor, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.IcmsStPercentual = nfItemEspelho.IcmsStPercentual;
			    notaFiscalPropriaItem.ReducaoIcmsStPercentual = nfItemEspelho.ReducaoIcmsStPercentual;
			    notaFiscalPropriaItem.BaseCalculoIcmsSt = GetDevolucaoValorProporcional(nfItemEspelho.BaseCalculoIcmsSt, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.IcmsStValor = GetDevolucaoValorProporcional(nfItemEspelho.IcmsStValor, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.CstIpi = nfItemEspelho.CstIpi;
			    notaFiscalPropriaItem.BaseCalculoIpi = GetDevolucaoValorProporcional(nfItemEspelho.BaseCalculoIpi, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.IpiPercentual = nfItemEspelho.IpiPercentual;
			    notaFiscalPropriaItem.IpiValor = GetDevolucaoValorProporcional(nfItemEspelho.IpiValor, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.CstPis = nfItemEspelho.CstPis;
			    notaFiscalPropriaItem.BaseCalculoPis = GetDevolucaoValorProporcional(nfItemEspelho.BaseCalculoPis, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.PisPercentual = nfItemEspelho.PisPercentual;
			    notaFiscalPropriaItem.PisValor = GetDevolucaoValorProporcional(nfItemEspelho.PisValor, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.CstCofins = nfItemEspelho.CstCofins;
			    notaFiscalPropriaItem.BaseCalculoCofins = GetDevolucaoValorProporcional(nfItemEspelho.BaseCalculoCofins, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			    notaFiscalPropriaItem.CofinsPercentual = nfItemEspelho.CofinsPercentual;
			    notaFiscalPropriaItem.CofinsValor = GetDevolucaoValorProporcional(nfItemEspelho.CofinsValor, notaFiscalFornecedorItemQuantidade, notaFiscalPropriaItemQuantidade);
			}

			// The accounting account is resolved from the header company and the CFOP chosen in
			// either branch, so it has to run after the branch.
			notaFiscalPropriaItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, notaPropria.Empresa, notaFiscalPropriaItem.Cfop);

			notaFiscalPropriaItem.Persisted = true;
			// Each item is saved inside the loop, before the totals below, which receive em.
			em.Save(notaFiscalPropriaItem);

		}

		// + Nota próprios
		var notaFiscalFornecedor = notaFiscalFornecedorDevolucao.NotaFiscalFornecedor;
		// Loads Numero and Chave onto the supplier invoice; Chave feeds both the reference row and
		// ChaveReferenciada just below.
		notaFiscalFornecedorDevolucao.NotaFiscalFornecedor =
			EntityUtils.FillEntity(notaFiscalFornecedorDevolucao.NotaFiscalFornecedor, ExpressionList.New(
				() => notaFiscalFornecedor.Numero,		
				() => notaFiscalFornecedor.Chave));

		// + Este trecho é responsável por gravar em tb_nfm_propria_referenciada (sustentação)

		var notaPropriaReferenciada = new NotaFiscalPropriaReferenciadaVO();
		// One reference row links the generated invoice to the supplier invoice's key.
		notaPropriaReferenciada.NotaFiscalPropria = notaPropria;
		notaPropriaReferenciada.Chave = notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Chave;
		em.Insert(notaPropriaReferenciada);

		// The header also keeps that key directly in ChaveReferenciada.
		notaPropria.ChaveReferenciada = notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Chave;

		// The header totals are taken from helpers that receive em after every item was saved; the
		// argument order differs between helpers, notaPropria then em for some and em then
		// notaPropria for others.
		notaPropria.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaPropria, em);
		notaPropria.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaPropria, em);
		notaPropria.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaPropria, em);
		notaPropria.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaPropria, em);
		notaPropria.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(notaPropria, em);
		notaPropria.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaPropria, em);
		notaPropria.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(notaPropria, em);
		notaPropria.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaPropria, em);
		notaPropria.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(notaPropria, em);
		notaPropria.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaPropria, em);
		notaPropria.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaPropria, em);
		notaPropria.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaPropria, em);
		notaPropria.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaPropria, em);
		notaPropria.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaPropria, em);
		notaPropria.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, notaPropria);
		notaPropria.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, notaPropria);
		notaPropria.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, notaPropria);
		// TotalNotaValor receives only the header and is called after every other total has been
		// set on it.
		notaPropria.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaPropria);
		// State Gerada is set only once all totals are in place.
		notaPropria.Estado = NotaFiscalPropriaEstado.Gerada;

		notaPropria.Observacao = observacao;

		// The header is saved after its items and the reference row, so it carries the final
		// totals and the observation.
		em.Save(notaPropria);

		// Confirming the return takes it out of state Aberto, so GetNotaFiscalDevolucao no longer
		// finds it and the next OperacaoDevolucao for the invoice creates a new return.
		notaFiscalFornecedorDevolucao.Estado = DevolucaoEstadoEnum.Confirmado;
		notaFiscalFornecedorDevolucao.DataUltimaAlteracao = DateTime.Now;
		notaFiscalFornecedorDevolucao.UsuarioUltimaAlteracao = usuario;
		// Links the return to the generated invoice through its primary key.
		notaFiscalFornecedorDevolucao.NotaPropriaPrimaryKey = notaPropria.PrimaryKey;
		// Only these four fields are written, leaving the return's totals and other columns as
		// they were.
		em.Save(notaFiscalFornecedorDevolucao,
			() => notaFiscalFornecedorDevolucao.Estado,
			() => notaFiscalFornecedorDevolucao.DataUltimaAlteracao,
			() => notaFiscalFornecedorDevolucao.UsuarioUltimaAlteracao,
			() => notaFiscalFornecedorDevolucao.NotaPropriaPrimaryKey
		);

		var cab = notaPropria;
		return cab;
	}

	/// <summary>
	/// Scales an amount from the invoiced quantity to the returned one and rounds to 2 places: ICMS
	/// of 18.00 on 10 units with 4 returned gives 7.20.
	/// </summary>
	private static decimal GetDevolucaoValorProporcional(decimal valor, decimal qtdNota, decimal qtdDevolvida)
	{
		return MathUtils.Round((valor / qtdNota) * qtdDevolvida, 2);
	}

	/// <summary>
	/// Sums the returned quantity over the items of this return, selected by supplier invoice keys
	/// plus Operacao.Id, in one SQL statement on its own entity manager.
	/// </summary>
	public static decimal GetQuantidadeTotalDevolucao(NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao)
	{
		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{

		var notaFiscalFornecedorDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();

		// FNULL wraps the SUM with a decimal zero, so a return with no items yields 0 instead of a
		// null value.
		var selectMonada =
			DBQuery
			.Select()
			.Field(DBFunction.Function(Function.FNULL
				, DBAggregate.Aggregate(AggregateFunction.SUM
					, DBField.Field(() => notaFiscalFornecedorDevolucaoItem.Quantidade)
				)
				, DBConst.Decimal(decimal.Zero)
			))
			.From(notaFiscalFornecedorDevolucaoItem)
			.WhereField(notaFiscalFornecedorDevolucaoItem.TableAttribute.Name,
				() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id)
			)
			.AndWhere(notaFiscalFornecedorDevolucaoItem.TableAttribute.Name,
				() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id)
			)
			.AndWhere(notaFiscalFornecedorDevolucaoItem.TableAttribute.Name,
				() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id)
			)
			.AndWhere(notaFiscalFornecedorDevolucaoItem.TableAttribute.Name,
				() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie,
				Compare.Equal,
				DBConst.String(notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie)
			)
			.AndWhere(notaFiscalFornecedorDevolucaoItem.TableAttribute.Name,
				() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero)
			)
			.AndWhere(notaFiscalFornecedorDevolucaoItem.TableAttribute.Name,
				() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.Operacao.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedorDevolucao.Operacao.Id)
			);

		// The SQL text is rendered with em's database builder, then run as a scalar on the same
		// manager.
		var selectStamement = selectMonada.ToSQLString(em.DatabaseSqlBuilder());

		var quantidadeDevolvida = DataUtils.ExecuteScalar<decimal>(em, selectStamement);

		return quantidadeDevolvida;
		}
	}

	/// <summary>
	/// Returned value is, per item, supplier net total / supplier quantity * returned quantity,
	/// summed without rounding: 100.00 for 3 units with 1 returned plus 50.00 for 2 units with 2
	/// returned gives 33.333... + 50.00 = 83.333.... This differs from the 2-place rounding used
	/// per item in GerarNotaFiscalPropria.
	/// </summary>
	public static decimal GetValorTotalDevolucao(NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao)
	{
		// Stays zero when no items match.
		decimal retorno = 0;

		var notaFiscalFornecedorDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();

		// EntityUtils.GetAll is called with no entity manager argument, with the same invoice-key
		// and Operacao.Id filters as the other return queries.
		var itensDevolvidos = EntityUtils.GetAll(notaFiscalFornecedorDevolucaoItem, ExpressionList.New(
			() => notaFiscalFornecedorDevolucaoItem.Quantidade
			,() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.ValorTotalLiquido
			,() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem.Quantidade
		), DetachedCriteria.New(
			() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id
			, () => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id
			, () => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id
			, () => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie
			, () => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero
			, () => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.Operacao.Id == notaFiscalFornecedorDevolucao.Operacao.Id
		));

		foreach (var itemDevolvido in itensDevolvidos)
			retorno += (itemDevolvido.NotaFiscalFornecedorItem.ValorTotalLiquido / itemDevolvido.NotaFiscalFornecedorItem.Quantidade) * itemDevolvido.Quantidade;

		return retorno;
	}

	/// <summary>
	/// Remaining returnable quantity of one supplier item, read on its own entity manager.
	/// </summary>
	public static decimal ItensRestantes(NotaFiscalFornecedorItemVO notaFiscalFornecedorItem, NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao)
	{
		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{
			return ItensRestantes(em, notaFiscalFornecedorItem, notaFiscalFornecedorDevolucao);
		}
	}

	/// <summary>
	/// Reads QuantidadeNaoDevolvida from the not-returned view row that matches the invoice keys,
	/// the packaging id and the item id. The invoice keys come from the return, not from the item,
	/// so both must refer to the same supplier invoice. No matching row gives zero.
	/// </summary>
	public static decimal ItensRestantes(IEntityManager em, NotaFiscalFornecedorItemVO notaFiscalFornecedorItem, NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao)
	{
		var notaFiscalFornecedorItemNaoDevolvidoVW = new NotaFiscalFornecedorItemNaoDevolvidoVW();

		var notaDevolucaoItemNaoDevolvido = EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedorItemNaoDevolvidoVW, ExpressionList.New(
			() => notaFiscalFornecedorItemNaoDevolvidoVW.QuantidadeNaoDevolvida
		), DetachedCriteria.New(
			() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id
			, () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id
			, () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id
			, () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Serie == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie
			, () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Numero == notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero
			, () => notaFiscalFornecedorItemNaoDevolvidoVW.ProdutoEmbalagem.Id == notaFiscalFornecedorItem.ProdutoEmbalagem.Id
			, () => notaFiscalFornecedorItemNaoDevolvidoVW.Id == notaFiscalFornecedorItem.Id
		));

		return
			(notaDevolucaoItemNaoDevolvido != null) 
				? notaDevolucaoItemNaoDevolvido.QuantidadeNaoDevolvida
				: decimal.Zero;
	}

	/// <summary>
	/// Counts the not-returned view rows of a supplier invoice on its own entity manager;
	/// OperacaoDevolucao uses it as its guard.
	/// </summary>
	public static int CountProdutos(NotaFiscalFornecedorVO notaFiscalFornecedor)
	{
		using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
		{
			return CountProdutos(em, notaFiscalFornecedor);
		}
	}

	/// <summary>
	/// COUNT over view ids filtered by company, person, model, series and number. Unlike the return
	/// queries there is no Operacao filter, so it covers the invoice as a whole. No rows gives 0,
	/// which the guard in OperacaoDevolucao turns into an exception.
	/// </summary>
	public static int CountProdutos(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
	{
		var notaFiscalFornecedorItemNaoDevolvidoVW = new NotaFiscalFornecedorItemNaoDevolvidoVW();

		var selectMonada =
			DBQuery
			.Select()
			.Field(DBAggregate.Aggregate(AggregateFunction.COUNT
				, DBField.Field(() => notaFiscalFornecedorItemNaoDevolvidoVW.Id)
			))
			.From(notaFiscalFornecedorItemNaoDevolvidoVW)
			.WhereField(notaFiscalFornecedorItemNaoDevolvidoVW.TableAttribute.Name,
				() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Empresa.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedor.Empresa.Id)
			)
			.AndWhere(notaFiscalFornecedorItemNaoDevolvidoVW.TableAttribute.Name,
				() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Pessoa.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedor.Pessoa.Id)
			)
			.AndWhere(notaFiscalFornecedorItemNaoDevolvidoVW.TableAttribute.Name,
				() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Modelo.Id,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedor.Modelo.Id)
			)
			.AndWhere(notaFiscalFornecedorItemNaoDevolvidoVW.TableAttribute.Name,
				() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Serie,
				Compare.Equal,
				DBConst.String(notaFiscalFornecedor.Serie)
			)
			.AndWhere(notaFiscalFornecedorItemNaoDevolvidoVW.TableAttribute.Name,
				() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Numero,
				Compare.Equal,
				DBConst.Int32(notaFiscalFornecedor.Numero)
			);

		var selectStamement = selectMonada.ToSQLString(em.DatabaseSqlBuilder());

		var quantidadeProdutos = DataUtils.ExecuteScalar<int>(em, selectStamement);

		return quantidadeProdutos;
	}


}
}
