/*
 * Turns the payment and billing data of a downloaded supplier NFe into one or more financial
 * argument sets, and passes each to OperacaoFaturamentoPagarBusiness.GerarFaturamento. Each set is
 * first given a payment form and its cost centre, both read from the database. GerarFaturamento
 * picks the source, and the GerarFaturamentoArgs overloads build the sets. GetTipoPagamento and
 * GetMeioPagamentoId translate the payment type on the way. Separately, the invoice's stored XML
 * can be written to disk in a folder for each company, launch month and model, singly or for a
 * list of notes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.InfNFe.Cobranca;
using Veltatec.NFe.Model.InfNFe.Pagamento;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
	public static partial class NotaFiscalFornecedorBusiness
	{
		/// <summary>
		/// Any exception here leaves the sets processed before the failing one already passed to
		/// GerarFaturamento.
		/// </summary>
		private static void GerarFaturamento(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor, NFeDistDFeDownloadResult downloadNFeResult)
		{
			cobr cobr = downloadNFeResult.infNFe?.cobr;
			pag pag = downloadNFeResult.infNFe?.pag;
			List<NotaFiscalFornecedorFinanceiroArgs> list = new List<NotaFiscalFornecedorFinanceiroArgs>();
			// With exactly one payment entry plus duplicates or a bill, the billing data gives the
			// instalments and that entry gives only the type. For example, one card entry with
			// duplicates of 100 and 50 becomes one Cartao set of two instalments.
			if (pag != null && pag.detPag?.Count == 1 && cobr != null && (cobr.dup != null || cobr.fat != null))
			{
				GerarFaturamentoArgs(cobr, ref list, pag.detPag.FirstOrDefault());
			}
			else if (pag?.detPag.Count > 0)
			{
				GerarFaturamentoArgs(pag, ref list);
			}
			else if (cobr != null)
			{
				GerarFaturamentoArgs(cobr, ref list);
			}
			// When no source yielded a set, nothing is queried or billed.
			if (list == null || list.Count <= 0)
			{
				return;
			}
			foreach (NotaFiscalFornecedorFinanceiroArgs item in list)
			{
				FinanceiroFormaPagamentoVO financeiroFormaPagamentoVO = new FinanceiroFormaPagamentoVO();
				// Takes the first payment form whose meio de pagamento id equals the mapped id,
				// loading only its Id, Descricao and cost centre Id.
				FinanceiroFormaPagamentoVO formaPagamento = em.GetAllList(financeiroFormaPagamentoVO, ExpressionList.New(() => financeiroFormaPagamentoVO.Id, () => financeiroFormaPagamentoVO.Descricao, () => financeiroFormaPagamentoVO.CentroCusto.Id), DetachedCriteria.New(() => financeiroFormaPagamentoVO.MeioPagamento.Id == (double)GetMeioPagamentoId(item.TipoPagamento)), 1).FirstOrDefault();
				if (formaPagamento == null)
				{
					throw new Exception(string.Concat("Forma de pagamento [", EnumUtils.Description(item.TipoPagamento), "] não cadastrada."));
				}
				if (formaPagamento.CentroCusto == null)
				{
					throw new Exception(string.Concat("Centro de Custo para a Forma de pagamento [", formaPagamento.Descricao, "] não cadastrado."));
				}
				item.FormaPagamento = formaPagamento;
				item.CentroCusto = formaPagamento.CentroCusto;
				OperacaoFaturamentoPagarBusiness.GerarFaturamento(em, notaFiscalFornecedor.Operacao, item);
			}
		}

		/// <summary>
		/// Each payment entry becomes a set with a single instalment of its vPag, due at the
		/// current time and with no document number.
		/// </summary>
		private static void GerarFaturamentoArgs(pag pag, ref List<NotaFiscalFornecedorFinanceiroArgs> notaFiscalFornecedorFinanceiroArgsList)
		{
			foreach (Veltatec.NFe.Model.InfNFe.Pagamento.detPag item in pag.detPag)
			{
				NotaFiscalFornecedorFinanceiroArgs notaFiscalFornecedorFinanceiroArgs = new NotaFiscalFornecedorFinanceiroArgs();
				notaFiscalFornecedorFinanceiroArgs.ValorTotal = ConvertibleUtils.ToDecimal(item.vPag);
				notaFiscalFornecedorFinanceiroArgs.TipoPagamento = GetTipoPagamento(item.tPag);
				notaFiscalFornecedorFinanceiroArgs.Parcelas = new List<NfeParcelaArgs>();
				NfeParcelaArgs parcela = new NfeParcelaArgs
				{
					DataVencimentoParcela = DateTime.Now,
					ValorParcela = ConvertibleUtils.ToDecimal(item.vPag)
				};
				notaFiscalFornecedorFinanceiroArgs.Parcelas.Add(parcela);
				notaFiscalFornecedorFinanceiroArgsList.Add(notaFiscalFornecedorFinanceiroArgs);
			}
		}

		/// <summary>
		/// Duplicates become instalments; without them, the bill's original value becomes one
		/// instalment. Returns with nothing added when neither is there: no duplicates, and no bill
		/// or a bill without its original value.
		/// </summary>
		private static void GerarFaturamentoArgs(cobr cobr, ref List<NotaFiscalFornecedorFinanceiroArgs> notaFiscalFornecedorFinanceiroArgsList, Veltatec.NFe.Model.InfNFe.Pagamento.detPag detPag = null)
		{
			if (cobr.dup == null && cobr.fat?.vOrig == null)
			{
				return;
			}
			NotaFiscalFornecedorFinanceiroArgs notaFiscalFornecedorFinanceiroArgs = new NotaFiscalFornecedorFinanceiroArgs();
			if (cobr.dup != null)
			{
				notaFiscalFornecedorFinanceiroArgs.Parcelas = new List<NfeParcelaArgs>();
				foreach (Veltatec.NFe.Model.InfNFe.Cobranca.dup item in cobr.dup)
				{
					// A default (unset) dVenc falls back to the current time as the due date.
					NfeParcelaArgs nfeParcelaArgs = new NfeParcelaArgs
					{
						DataVencimentoParcela = (item.dVenc != default(DateTime) ? ConvertibleUtils.ToDateTime(item.dVenc) : DateTime.Now),
						ValorParcela = item.vDup,
						NumeroDocumento = item.nDup
					};
					notaFiscalFornecedorFinanceiroArgs.Parcelas.Add(nfeParcelaArgs);
				}
			}
			// With a bill original value, ValorTotal comes from the bill even when duplicates
			// exist, so it may differ from their sum. Otherwise the duplicates are summed: 100 and
			// 50 give 150.
			if (cobr.fat != null && cobr.fat.vOrig.HasValue)
			{
				notaFiscalFornecedorFinanceiroArgs.ValorTotal = ConvertibleUtils.ToDecimal(cobr.fat.vOrig);
				notaFiscalFornecedorFinanceiroArgs.NumeroDocumento = cobr.fat.nFat;
				if (notaFiscalFornecedorFinanceiroArgs.Parcelas == null)
				{
					notaFiscalFornecedorFinanceiroArgs.Parcelas = new List<NfeParcelaArgs>();
					NfeParcelaArgs parcela = new NfeParcelaArgs
					{
						DataVencimentoParcela = DateTime.Now,
						ValorParcela = ConvertibleUtils.ToDecimal(cobr.fat.vOrig),
						NumeroDocumento = cobr.fat.nFat
					};
					notaFiscalFornecedorFinanceiroArgs.Parcelas.Add(parcela);
				}
			}
			else if (notaFiscalFornecedorFinanceiroArgs.Parcelas != null)
			{
				notaFiscalFornecedorFinanceiroArgs.ValorTotal = notaFiscalFornecedorFinanceiroArgs.Parcelas.Sum((NfeParcelaArgs x) => x.ValorParcela);
			}
			// Without a payment entry, a lone instalment is taken as Dinheiro (for example a bill
			// with no duplicates), and any other count as Duplicata.
			if (detPag != null)
			{
				notaFiscalFornecedorFinanceiroArgs.TipoPagamento = GetTipoPagamento(detPag.tPag);
			}
			else if (notaFiscalFornecedorFinanceiroArgs.Parcelas.Count == 1)
			{
				notaFiscalFornecedorFinanceiroArgs.TipoPagamento = FaturamentoTipoEnum.Dinheiro;
			}
			else
			{
				notaFiscalFornecedorFinanceiroArgs.TipoPagamento = FaturamentoTipoEnum.Duplicata;
			}
			notaFiscalFornecedorFinanceiroArgsList.Add(notaFiscalFornecedorFinanceiroArgs);
		}

		/// <summary>
		/// The ids returned here are matched against the payment form's meio de pagamento in
		/// GerarFaturamento; unlisted types give 0.
		/// </summary>
		private static int GetMeioPagamentoId(FaturamentoTipoEnum tipoPagamento)
		{
			switch (tipoPagamento)
			{
			case FaturamentoTipoEnum.Dinheiro:
				return 1;
			case FaturamentoTipoEnum.Cartao:
				return 2;
			case FaturamentoTipoEnum.Duplicata:
				return 4;
			case FaturamentoTipoEnum.Boleto:
				return 5;
			case FaturamentoTipoEnum.Cheque:
				return 6;
			case FaturamentoTipoEnum.Transferencia:
				return 7;
			case FaturamentoTipoEnum.Deposito:
				return 8;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Both card kinds map to Cartao; every other tPag without its own case becomes Duplicata.
		/// </summary>
		private static FaturamentoTipoEnum GetTipoPagamento(FormaPagamento tPag)
		{
			switch (tPag)
			{
			case FormaPagamento.Dinheiro:
				return FaturamentoTipoEnum.Dinheiro;
			case FormaPagamento.Cheque:
				return FaturamentoTipoEnum.Cheque;
			case FormaPagamento.CartaoCredito:
			case FormaPagamento.CartaoDebito:
				return FaturamentoTipoEnum.Cartao;
			case FormaPagamento.BoletoBancario:
				return FaturamentoTipoEnum.Boleto;
			default:
				return FaturamentoTipoEnum.Duplicata;
			}
		}

		/// <summary>
		/// Skips notes with a null or empty XmlProcesso and keeps files already on disk, but still
		/// returns a result for each note it writes or skips over.
		/// </summary>
		public static List<GravarDiscoXMLResult> GravarDiscoPacoteMensalXml(string serverPath, IList<NotaFiscalFornecedorVO> notaFiscalFornecedorList)
		{
			List<GravarDiscoXMLResult> list = new List<GravarDiscoXMLResult>();
			foreach (NotaFiscalFornecedorVO notaFiscalFornecedor in notaFiscalFornecedorList)
			{
				if (!string.IsNullOrEmpty(notaFiscalFornecedor.XmlProcesso))
				{
					GravarDiscoXMLResult item = GravarDiscoXMLParaDownload(serverPath, notaFiscalFornecedor, ignoreIfFileExists: true);
					list.Add(item);
				}
			}
			return list;
		}

		public static GravarDiscoXMLResult GravarDiscoXMLParaDownload(string serverPath, NotaFiscalFornecedorVO notaFiscalFornecedor, bool ignoreIfFileExists)
		{
			// Only null is rejected here; an empty XmlProcesso would be written as an empty file.
			if (notaFiscalFornecedor.XmlProcesso == null)
			{
				throw new Exception("A Nota de Fornecedor [" + notaFiscalFornecedor.Chave + "] não possui XML para ser gravada em disco.");
			}
			// Company 3 with model 55 gives serverPath\NFeXML/Empresa-3/<launch month as
			// MM-yyyy>/55/Fornecedor. The result is passed through string.Format again as a format
			// string.
			string pastaXml = string.Format($"{serverPath}\\NFeXML/Empresa-{notaFiscalFornecedor.Empresa.Id:0}/{FormaterUtils.FormatDate(notaFiscalFornecedor.DataLancamento, "MM-yyyy")}/{notaFiscalFornecedor.Modelo.Id}/Fornecedor");
			if (!Directory.Exists(pastaXml))
			{
				Directory.CreateDirectory(pastaXml);
			}
			// The file is named after the note's access key, so writing the same note again
			// targets the same file.
			string caminhoArquivo = pastaXml + "\\" + notaFiscalFornecedor.Chave + ".xml";
			// When ignoreIfFileExists is false, FileMode.Create truncates and overwrites any
			// existing file.
			if (!ignoreIfFileExists || !File.Exists(caminhoArquivo))
			{
				using (FileStream stream = new FileStream(caminhoArquivo, FileMode.Create, FileAccess.Write))
				{
					StreamWriter streamWriter = new StreamWriter(stream);
					streamWriter.Write(notaFiscalFornecedor.XmlProcesso);
					streamWriter.Close();
					streamWriter.Dispose();
				}
			}
			// The result carries the path whether or not the file was written on this call.
			return new GravarDiscoXMLResult(ConvertibleUtils.ToInteger(notaFiscalFornecedor.Empresa.Id), notaFiscalFornecedor.Modelo.Id, caminhoArquivo, "/Fornecedor");
		}
	}
}
