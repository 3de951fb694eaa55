/*
 * Prints point-of-sale and restaurant coupons through FastReport templates (.frx) loaded by
 * LoadReport or LoadAndPrinReport. Many entry points first return silently when the sale has no
 * Id, when no printer is installed, or when a feature condition fails. Overloads without an
 * IEntityManager open one, pass it to the overload that takes it, and dispose it afterwards.
 * Coupons that need database data get a DataSet of tables built through that manager, and other
 * coupons receive only report parameters such as ids. Each report is disposed after printing to
 * GetPrinterName().
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SqlCommand = Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.PDV.Helpers {
	/// <summary>
	/// Serviço de impressão.
	/// </summary>
	public static partial class PrintEngineHelper {
		/// <summary>
		/// Builds a single-row table from an atendimento already in memory, so no database query is
		/// needed; the table name comes from the entity's TableAttribute.
		/// </summary>
		private static DataTable GetAtendimentoDataTable(AtendimentoTempVW atendimento) {
			var dataTable = new DataTable(atendimento.TableAttribute.Name);
			dataTable.Columns.AddRange(new[]{
					new DataColumn(GetColumnName(() => atendimento.Id), typeof(Double)),
					new DataColumn(GetColumnName(() => atendimento.Vendedor.Id), typeof(Double)),
					new DataColumn(GetColumnName(() => atendimento.Vendedor.Descricao), typeof(String)),
					new DataColumn(GetColumnName(() => atendimento.DataHora), typeof(DateTime)),
					new DataColumn(GetColumnName(() => atendimento.Comanda.Id), typeof(Double)),
					new DataColumn(GetColumnName(() => atendimento.Comanda.Descricao), typeof(String)),
					new DataColumn(GetColumnName(() => atendimento.ValorTotal), typeof(Decimal)),
					new DataColumn(GetColumnName(() => atendimento.NumeroIntegrantes), typeof(Int32)),
					new DataColumn(GetColumnName(() => atendimento.Observacoes), typeof(String)),
					new DataColumn(GetColumnName(() => atendimento.Comprador), typeof(String)),
					new DataColumn(GetColumnName(() => atendimento.Entregador.Id), typeof(Double)),
					new DataColumn(GetColumnName(() => atendimento.Entregador.Nome), typeof(String)),
			});
			// Values are written by position through i, so the assignment order below must match
			// the column order above; a reordered column would put a value in the wrong field.
			var i = 0;
			DataRow dataRow = dataTable.NewRow();
			dataRow[i++] = atendimento.Id;
			dataRow[i++] = atendimento.Vendedor.Id;
			dataRow[i++] = atendimento.Vendedor.Descricao;
			dataRow[i++] = atendimento.DataHora;
			dataRow[i++] = atendimento.Comanda.Id;
			dataRow[i++] = atendimento.Comanda.Descricao;
			dataRow[i++] = atendimento.ValorTotal;
			// A missing party size is printed as 1.
			dataRow[i++] = atendimento.NumeroIntegrantes ?? 1;
			dataRow[i++] = atendimento.Observacoes;
			dataRow[i++] = atendimento.Comprador;
			// The cast makes both sides object, so an absent Entregador stores DBNull.Value in the
			// Double column instead of a null.
			dataRow[i++] = (object)atendimento.Entregador?.Id ?? DBNull.Value;
			dataRow[i] = atendimento.Entregador?.Nome;
			dataTable.Rows.Add(dataRow);
			return dataTable;
		}

		/// <summary>
		/// Imprimir cupom de Venda no formato de folha A4
		/// </summary>
		public static void ImprimirVendaA4(VendaVO venda) {
			// Returns when venda is null or its Id has no value.
			if(venda?.Id == null) {
				return;
			}
			// The template takes the sale id under the parameter name cVenda.
			var parameters = new Dictionary<String, Object> {{"cVenda", venda.Id.Value}};
			LoadAndPrinReport("VendaA4.frx", parameters, 1, true);
		}

		/// <summary>
		/// Prints the standard sale coupon, reporting a status text that names the sale type first.
		/// </summary>
		public static void ImprimirCupomVenda(VendaVO venda, Action<String> onStatus = null) {
			if(venda?.Id == null) {
				return;
			}
			var parameters = new Dictionary<String, Object> {{"cVenda", venda.Id.Value}};
			// The sale type text is used only in the status message.
			var tipoVenda = VendaBusiness.FormatTipoVenda(venda);
			onStatus?.Invoke($"Imprimindo cupom de {tipoVenda}");
			LoadAndPrinReport("Venda.frx", parameters);
		}

		private static FastReport.Report LoadReportCupomSaidaAtendimentoGourmet(DataSet dataSet) {
			return LoadReport("CupomAtendimentoMesaSaida.frx", dataSet);
		}

		/// <summary>
		/// Imprimir cupom de saída de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomSaidaAtendimentoGourmet(VendaVO venda, Action<String> onStatus = null) {
			if(venda?.Id == null) {
				return;
			}
			// No installed printer means no coupon, and no error is raised.
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			if(!VendaBusiness.IsAtendimentoGourmet(venda)) {
				return;
			}
			// The manager lives only for this print and is disposed when the overload returns.
			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity))) {
				PrintEngineHelper.ImprimirCupomSaidaAtendimentoGourmet(em, venda, onStatus);
			}
		}

		/// <summary>
		/// Imprimir cupom de saída de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomSaidaAtendimentoGourmet(IEntityManager em, VendaVO venda, Action<String> onStatus = null) {
			// The same guards run again here because this overload is public and can be called
			// directly with a caller's manager.
			if(venda?.Id == null) {
				return;
			}
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			if(!VendaBusiness.IsAtendimentoGourmet(venda)) {
				return;
			}
			// The sale's own table comes first; PreVendaId, ComandaId and Cliente.Id must hold
			// values, since .Value on an empty nullable throws.
			var argsList = new List<AtendimentoGourmetSaidaArgs>();
			argsList.Add(new AtendimentoGourmetSaidaArgs {
				AtendimentoId = venda.PreVendaId.Value,
				ComandaId = venda.ComandaId.Value,
				ClienteId = venda.Cliente.Id.Value,
			});
			// Merged atendimentos are looked up by the sale's Id, loading only the atendimento,
			// client and comanda ids.
			var AId = venda.Id.Value;
			var atendimentoMeclado = new AtendimentoMescladoVO();
			// Each merged atendimento adds one more coupon; a table merged with two others yields
			// three exit coupons.
			foreach(AtendimentoMescladoVO atendimentoMescladoVO in Business.Operacoes.Atendimento.AtendimentoGourmetBusiness.GetAtendimentosMesclados(em, AId, ExpressionList.New(()=> atendimentoMeclado.AtendimentoId, ()=> atendimentoMeclado.Cliente.Id, ()=> atendimentoMeclado.Comanda.Id))) {
				argsList.Add(new AtendimentoGourmetSaidaArgs {
					AtendimentoId = atendimentoMescladoVO.AtendimentoId,
					ClienteId = atendimentoMescladoVO.Cliente.Id.Value,
					ComandaId = atendimentoMescladoVO.Comanda.Id.Value,
				});
			}
			// Printing is delegated to the private loop that prints one coupon per entry.
			PrintEngineHelper.ImprimirCupomSaidaAtendimentoGourmet(em, argsList, onStatus);
		}

		/// <summary>
		/// Imprimir cupom de saída de mesa de restaurante após o cancelamento do atendimento.
		/// </summary>
		public static void ImprimirCupomSaidaAtendimentoGourmetAposCancelamentoAtendimento(AtendimentoTempVW atendimento, Action<String> onStatus = null) {
			// This path depends on the ContemMensagemSaida setting; when it is off, nothing is
			// printed after a cancellation.
			if(!AppConfig.AtendimentoGourmet.ContemMensagemSaida) {
				return;
			}
			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity))) {
				var argsList = new List<AtendimentoGourmetSaidaArgs>();
				// Only the cancelled atendimento is printed; no merged atendimentos are looked up
				// on this path.
				argsList.Add(new AtendimentoGourmetSaidaArgs {
						AtendimentoId = atendimento.Id.Value,
						ClienteId = atendimento.Cliente.Id.Value,
						ComandaId = atendimento.Comanda.Id.Value,
					});
				PrintEngineHelper.ImprimirCupomSaidaAtendimentoGourmet(em, argsList, onStatus);
			}
		}

		/// <summary>
		/// Imprimir cupom de saída de mesa de restaurante.
		/// </summary>
		private static void ImprimirCupomSaidaAtendimentoGourmet(IEntityManager em, IEnumerable<AtendimentoGourmetSaidaArgs> argsList, Action<String> onStatus = null) {
			// Checked here too, since both public paths reach this loop.
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			foreach(AtendimentoGourmetSaidaArgs args in argsList) {
				// A fresh DataSet is built for every entry, so each coupon carries only its own
				// client and comanda tables.
				DataSet dataSet = new DataSet("Comanda");
				dataSet.Tables.Add(GetEmpresaDataTable(em));
				dataSet.Tables.Add(GetClienteDataTable(em, args.ClienteId));
				dataSet.Tables.Add(GetComandaDataTable(em, args.ComandaId));
				// The template is loaded and disposed once per entry.
				using(var report = LoadReportCupomSaidaAtendimentoGourmet(dataSet)) {
					onStatus?.Invoke($"Imprimindo cupom de Saída - Comanda {args.ComandaId}");
					// The atendimento id goes through PadLeftZero(10) before it reaches the
					// template.
					report.SetParameterValue("AtendimentoId", args.AtendimentoId.PadLeftZero(10));
					report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
					FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
				}
			}
		}

		private static FastReport.Report LoadReportCupomAtendimentoGourmet(AtendimentoMesaConferenciaTipoEnum atendimentoMesaConferenciaTipo) {
			// Padrao selects CupomAtendimentoMesa.frx, and any other enum value selects the
			// grouped template.
			String cFileName = atendimentoMesaConferenciaTipo == AtendimentoMesaConferenciaTipoEnum.Padrao ? "CupomAtendimentoMesa.frx" : "CupomAtendimentoMesaAgrupado.frx";
			return LoadReport(cFileName);
		}

		/// <summary>
		/// Imprimir cupom de atendimento de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomAtendimentoGourmet(Double atendimentoId, AtendimentoMesaConferenciaTipoEnum atendimentoMesaConferenciaTipo, Int16 vias = 1, Boolean showDialog = false) {
			// Uses Sistema.Global.FrmMain as the owner form.
			ImprimirCupomAtendimentoGourmet(Sistema.Global.FrmMain, atendimentoId, atendimentoMesaConferenciaTipo, vias, showDialog);
		}

		/// <summary>
		/// Imprimir cupom de atendimento de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomAtendimentoGourmet(Form owner, Double atendimentoId, AtendimentoMesaConferenciaTipoEnum atendimentoMesaConferenciaTipo, Int16 vias = 1, Boolean showDialog = false) {
			// The template takes the id as text under cAtendimento; the owner, vias and showDialog
			// values are passed on to PrinReport.
			using(var report = LoadReportCupomAtendimentoGourmet(atendimentoMesaConferenciaTipo)) {
				report.SetParameterValue("cAtendimento", Convert.ToString(atendimentoId));
				PrinReport(owner, report, vias, showDialog);
			}
		}

		/// <summary>
		/// Imprimir cupom de comanda de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomComanda(Double atendimentoId, Double atendimentoMesaPedidoId) {
			// Both ids are sent as text parameters; the template reads its own data from them.
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			using(var report = LoadReport("CupomComanda.frx")) {
				report.SetParameterValue("cAtendimento", Convert.ToString(atendimentoId));
				report.SetParameterValue("cAtendimentoMesaPedido", Convert.ToString(atendimentoMesaPedidoId));
				FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
			}
		}
		
		/// <summary>
		/// Imprimir cupom de comanda do auto atendimento de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomComandaAutoAtendimento(Double atendimentoId, Double atendimentoMesaPedidoId) {
			// Same flow as ImprimirCupomComanda, with the self-service template.
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			using(var report = LoadReport("CupomComandaAutoAtendimento.frx")) {
				report.SetParameterValue("cAtendimento", Convert.ToString(atendimentoId));
				report.SetParameterValue("cAtendimentoMesaPedido", Convert.ToString(atendimentoMesaPedidoId));
				FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
			}
		}

		private static FastReport.Report LoadReportCupomAtendimentoGourmetPagamento(DataSet dataSet) {
			return LoadReport("CupomAtendimentoMesaPagamento.frx", dataSet);
		}

		/// <summary>
		/// Imprimir cupom de pagamento de mesa de restaurante. 
		/// </summary>
		public static void ImprimirCupomPagamentoAtendimentoGourmet(AtendimentoTempVW atendimento, PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento.OperadorVO operador,
			IList<PagamentoNaoFiscalBusinessArgs> pagamentoList) {
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			// Company, client, atendimento and operator tables are combined with a payment table
			// in one DataSet for the payment template.
			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity))) {
				DataSet dataSet = new DataSet("Comanda");
				dataSet.Tables.Add(GetEmpresaDataTable(em));
				dataSet.Tables.Add(GetClienteDataTable(em, atendimento.Cliente.Id.ToDouble()));
				dataSet.Tables.Add(GetAtendimentoDataTable(atendimento));
				dataSet.Tables.Add(GetOperadorDataTable(em, operador.Id.ToDouble()));
				// Payment lines are written by position: 0 is the payment method description and 1
				// is the amount.
				var pagamenoDataTable = new DataTable("Pagamento");
				pagamenoDataTable.Columns.AddRange(new[]{
						new DataColumn("Descricao", typeof(String)),
						new DataColumn("Valor", typeof(Decimal)),
				});
				// An empty payment list still adds the table, with no rows.
				foreach(PagamentoNaoFiscalBusinessArgs pagamentoNaoFiscalBusinessArgs in pagamentoList) {
					DataRow dataRow = pagamenoDataTable.NewRow();
					dataRow[0] = pagamentoNaoFiscalBusinessArgs.MeioPagamento.Descricao;
					dataRow[1] = pagamentoNaoFiscalBusinessArgs.ValorPagamento;
					pagamenoDataTable.Rows.Add(dataRow);
				}
				dataSet.Tables.Add(pagamenoDataTable);
				// The same report is printed once per entry, changing only the Via parameter, so
				// two copies come out labelled for the establishment and the consumer.
				var viaList = new String[]{"Via Estabelecimento", "Via Consumidor"};
				// Loaded once and reused for both copies.
				using(var report = LoadReportCupomAtendimentoGourmetPagamento(dataSet)) {
					report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
					foreach(var via in viaList) {
						report.SetParameterValue("Via", via);
						FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
					}
				}
			}
		}

		/// <summary>
		/// Imprimir cupom de venda para produtos marcados com ficha.
		/// </summary>
		public static void ImprimirCupomVendaFicha(VendaVO venda, Boolean isReimpressao, Action<String> onStatus = null) {
			if(venda?.Id == null) {
				return;
			}
			// Disposed after the overload below finishes.
			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity))) {
				PrintEngineHelper.ImprimirCupomVendaFicha(em, venda, isReimpressao, onStatus);
			}
		}

		/// <summary>
		/// Imprimir cupom de venda para produtos marcados com ficha.
		/// </summary>
		public static void ImprimirCupomVendaFicha(IEntityManager em, VendaVO venda, Boolean isReimpressao, Action<String> onStatus = null) {
			if(venda?.Id == null) {
				return;
			}
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			var vendaItem = new VendaItemVW();
			// Loads this sale's items flagged IsComandaIndividual, ordered by Id, with only sale
			// id, quantity and product id.
			var at = em.GetAllList<VendaItemVW>(vendaItem, 
				SqlCommand.OrderBy.New(() =>vendaItem.Id), // ordenacao
				ExpressionList.New(() =>vendaItem.Venda.Id, ()=>vendaItem.Quantidade, () =>vendaItem.ProdutoId), // campos
				DetachedCriteria.New(()=>vendaItem.Venda.Id == venda.Id, ()=> vendaItem.IsComandaIndividual == true)
			); 
			// With no such items the template is never loaded.
			if(at.Count == 0) {
				return;
			}
			using(FastReport.Report report = LoadReport("CupomVendaFicha.frx")) {
				report.SetParameterValue("LinhasEntreCupons", FormaterUtils.FormatInteger(AppConfig.NaoFiscal.LinhasEntreCupons));
				report.SetParameterValue("IsReimpressao", isReimpressao);
				// Distinct product ids, so each product gets one run of tickets however many item
				// rows it has.
				var produtoIds = new HashSet<Double>(at.Select(x => x.ProdutoId));
				foreach(Double produtoId in produtoIds) {
					// Quantities of a product are summed and then rounded half to even by
					// Convert.ToInt32: rows of 2 and 1.5 give 3.5, so 4 tickets; a total of 2.5
					// gives 2 tickets; 0 gives none.
					var itemCount = Convert.ToInt32(at.Where(x => x.ProdutoId==produtoId).Sum(x => x.Quantidade));
					// Tickets are numbered 1 to itemCount through ItemSeq, with ItemTotal set to
					// itemCount, so a total of 3 prints 1 of 3, 2 of 3 and 3 of 3.
					for(var item = 0; item<itemCount; item++) {
						onStatus?.Invoke($"Imprimindo Ficha de {produtoId}");
						var itemSeq = item+1;
						// Parameters are set before every Print because the single loaded report
						// is reused for all tickets.
						report.SetParameterValue("cVenda", venda.Id);
						report.SetParameterValue("cProduto", produtoId);
						report.SetParameterValue("ItemSeq", itemSeq);
						report.SetParameterValue("ItemTotal", itemCount);
						FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
					}
				}
			}
		}

		private static FastReport.Report LoadReportCupomAtendimentoMesaIngresso(DataSet dataSet) {
			return LoadReport("CupomAtendimentoMesaIngresso.frx", dataSet);
		}

		/// <summary>
		/// Imprimir cupom de atendimento de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomAtendimentoMesaIngresso(VendaVO venda, Action<String> onStatus = null) {
			if(venda?.Id == null) {
				return;
			}
			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity))) {
				PrintEngineHelper.ImprimirCupomAtendimentoMesaIngresso(em, venda, onStatus);
			}
		}

		/// <summary>
		/// Imprimir cupom de atendimento de mesa de restaurante.
		/// </summary>
		public static void ImprimirCupomAtendimentoMesaIngresso(IEntityManager em, VendaVO venda, Action<String> onStatus = null) {
			if(venda?.Id == null) {
				return;
			}
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			// Tickets print only when the restaurant feature is enabled and GrupoObrigatorioId has
			// a value.
			if(!AppConfig.Restaurante.IsHabilita || !AppConfig.Restaurante.GrupoObrigatorioId.HasValue) {
				return;
			}
			var vendaItemIngresso = new VendaItemIngressoVW();
			// Tickets are ordered by sale item and then by ticket Id, loading barcode and ids
			// only.
			var vendaItemIngressoList = em.GetAllList<VendaItemIngressoVW>(vendaItemIngresso,
				SqlCommand.OrderBy.NewArray(() => vendaItemIngresso.VendaItem, () => vendaItemIngresso.Id),
				ExpressionList.New(()=> vendaItemIngresso.VendaId, ()=> vendaItemIngresso.VendaItem, ()=> vendaItemIngresso.Id, ()=> vendaItemIngresso.CodigoBarras),
				DetachedCriteria.New(()=> vendaItemIngresso.VendaId == venda.Id));
			if(vendaItemIngressoList.Count == 0) {
				return;
			}
			// Each ticket row gets its own DataSet and template instance and prints as a separate
			// coupon.
			foreach(VendaItemIngressoVW vendaItemIngressoVW in vendaItemIngressoList) {
				DataSet dataSet = new DataSet("AtendimentoMesaIngresso");
				dataSet.Tables.Add(GetEmpresaDataTable(em));
				dataSet.Tables.Add(GetVendaItemIngressoDataTable(em, venda, vendaItemIngressoVW.VendaItem, vendaItemIngressoVW.Id));
				using(var report = LoadReportCupomAtendimentoMesaIngresso(dataSet)) {
					onStatus?.Invoke($"Imprimindo Ingresso {vendaItemIngressoVW.CodigoBarras}");
					report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
					FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
				}
			}
		}

		private static FastReport.Report LoadReportVendaCancelamento(DataSet dataSet) {
			return LoadReport("VendaCancelamento.frx", dataSet);
		}

		/// <summary>
		/// Imprimir cupom de cancelamento de Venda.
		/// </summary>
		public static void ImprimirCupomVendaCancelamento(VendaVO venda) {
			// The null and printer guards live in the overload, which receives this manager.
			using(IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity))) {
				PrintEngineHelper.ImprimirCupomVendaCancelamento(em, venda);
			}
		}

		/// <summary>
		/// Imprimir cupom de cancelamento de Venda.
		/// </summary>
		public static void ImprimirCupomVendaCancelamento(IEntityManager em, VendaVO venda) {
			// Returns when venda is null or its Id has no value.
			if(venda?.Id == null) {
				return;
			}
			if(PrinterSettings.InstalledPrinters.Count == 0) {
				return;
			}
			DataSet dataSet = new DataSet("VendaCancelamento");
			dataSet.Tables.Add(GetEmpresaDataTable(em));
			// The sale table is limited to Id, ValorTotal and MotivoCancelamento.
			dataSet.Tables.Add(GetVendaDataTable(em, venda, ExpressionList.New(()=> venda.Id, ()=> venda.ValorTotal, ()=> venda.MotivoCancelamento)));
			using(var report = LoadReportVendaCancelamento(dataSet)) {
				report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
				FastReport.WinForms.Utils.PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
			}
		}

		private static FastReport.Report LoadReportVendaDpl() {
			// The file name is combined with GetPathRpt() before it is passed to LoadReport.
			String cFileName = Path.Combine(GetPathRpt(), "VendaDPL.frx");
			return LoadReport(cFileName);
		}
	}
}
