/*
 * Prints sale-related output: a cancelled sale item as two text rows on the print engine's logical
 * page, payment reports filled with sale and payment parameters, and a re-invoiced duplicate
 * receipt for the unpaid balance of settled receivables. Report definitions load from embedded
 * resources or from files. When isMySql is set, the loaders pass the stream through
 * ConverterRelatorioParaMySql, which rewrites connection type names and returns a new in-memory
 * stream. Small context classes hold the entity manager, payment and status callback that the
 * notification and voucher-report code reads.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using FastReport.WinForms.Utils;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Resources;
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        #region Funções

        /// <summary>
        /// Writes the item on one row and the cancellation date, time and user on the row below,
        /// each field at a fixed position and size so successive items line up column by column.
        /// </summary>
        internal static void ImprimirItemCancelado(VendaItemCanceladoVW vendaItem)
        {
            // NextLine is read once per row so every field of that row shares one line number;
            // reading it again below moves output to the next row.
            var lineNumber = printEngine.NextLine;

            var dateTime = FormaterUtils.FormatDateTime(vendaItem.DataHoraCancelamento);
            var user = FormaterUtils.FormatString(vendaItem.UsuarioCancelamento);

            var productId = Convert.ToString(vendaItem.ProdutoId);
            var description = vendaItem.ProdutoDescricao;

            var unitPrice = FormaterUtils.FormatNumber(vendaItem.PrecoUnitarioLiquido, 2);

            var totalPrice = FormaterUtils.FormatNumber(vendaItem.PrecoTotalLiquido, 2);

            // Quantity is formatted with 3 as the precision argument, while the prices use 2.
            var qty = FormaterUtils.FormatDoubleOrLong(vendaItem.Quantidade, 3);

            //Linha com os dados referentes à descrição do item cancelado.
            WriteToLogicalPage(productId, 1, lineNumber, 8, TextAlignment.Right);
            WriteToLogicalPage(description, 10, lineNumber, 13);
            WriteToLogicalPage(unitPrice, 26, lineNumber, 7, TextAlignment.Right);
            WriteToLogicalPage(qty, 34, lineNumber, 6, TextAlignment.Right);
            WriteToLogicalPage(totalPrice, 41, lineNumber, 8, TextAlignment.Right);

            lineNumber = printEngine.NextLine;

            //Linha com os dados referentes à data e hora bem como o usuário responsável pelo cancelamento do item da venda.
            WriteToLogicalPage(dateTime, 10, lineNumber, 20);
            WriteToLogicalPage(user, 31, lineNumber, 18);
        }

        /// <summary>
        /// Identifies the sale and payment through five report parameters, then prints to the
        /// printer returned by GetPrinterName and returns the boolean result of Print.
        /// </summary>
        private static bool ImprimirRelatorioPagamento(int? parcela, ref PrintEngineHelper.rg reportScope, ref PrintEngineHelper.rh vendaScope, ref PrintEngineHelper.ri pagamentoScope)
        {
            var formaPagamentoId = Convert.ToString(pagamentoScope.vendaPagamento.FormaPagamento.Id);
            var vendaPagamentoId = Convert.ToString(pagamentoScope.vendaPagamento.Id);
            var sequencia = Convert.ToString(pagamentoScope.vendaPagamento.Sequencia);
            reportScope.report.SetParameterValue("cEmpresa", vendaScope.cEmpresa);
            reportScope.report.SetParameterValue("cVenda", vendaScope.cVenda);
            reportScope.report.SetParameterValue("cFormaPagamento", formaPagamentoId);
            reportScope.report.SetParameterValue("cVendaPagamento", vendaPagamentoId);
            reportScope.report.SetParameterValue("Sequencia", sequencia);
            // When parcela is null the installment parameter is not touched, so the report keeps
            // whatever value it already held.
            if (parcela.HasValue)
            {
                reportScope.report.SetParameterValue(PARCELA_PARAMETER_NAME, parcela.Value);
            }

            return PrintUtils.Print(reportScope.report, PrintEngineHelper.GetPrinterName(), PrintEngineHelper.UnlimitedHeight, 1, false);
        }

        /// <summary>
        /// Sets the same parameters as ImprimirRelatorioPagamento, but takes the printer and the
        /// destination type from vendaScope instead of GetPrinterName.
        /// </summary>
        private static bool ImprimirRelatorioPagamentoDestino(int? parcela, ref PrintEngineHelper.rk reportScope, ref PrintEngineHelper.rl vendaScope, ref PrintEngineHelper.rm pagamentoScope)
        {
            var formaPagamentoId = Convert.ToString(pagamentoScope.vendaPagamento.FormaPagamento.Id);
            var vendaPagamentoId = Convert.ToString(pagamentoScope.vendaPagamento.Id);
            var sequencia = Convert.ToString(pagamentoScope.vendaPagamento.Sequencia);
            reportScope.report.SetParameterValue("cEmpresa", vendaScope.cEmpresa);
            reportScope.report.SetParameterValue("cVenda", vendaScope.cVenda);
            reportScope.report.SetParameterValue("cFormaPagamento", formaPagamentoId);
            reportScope.report.SetParameterValue("cVendaPagamento", vendaPagamentoId);
            reportScope.report.SetParameterValue("Sequencia", sequencia);
            if (parcela.HasValue)
            {
                reportScope.report.SetParameterValue(PARCELA_PARAMETER_NAME, parcela.Value);
            }

            return PrintUtils.Print(reportScope.report, vendaScope.impressora, PrintEngineHelper.UnlimitedHeight, vendaScope.destinoImpressaoTipo, 1);
        }

        /// <summary>
        /// Prints a duplicate receipt only for what is still owed on the operation; it returns
        /// silently when nothing is owed or no title is partially paid. scope.operacaoId.Value
        /// throws if operacaoId has no value.
        /// </summary>
        private static void ImprimirRefaturaDuplicata(ref PrintEngineHelper.pp scope)
        {
            var contasReceberBaixa = new FinanceiroContasReceberBaixaVO();

            // The expression list names the six fields that the sum and the filter below rely on.
            var result = FinanceiroContasReceberBusiness.GetTituloBaixadoCollection(scope.operacaoId.Value,
          ExpressionList.New(
              () => contasReceberBaixa.Emissao,
              () => contasReceberBaixa.Vencimento,
              () => contasReceberBaixa.Valor,
              () => contasReceberBaixa.ValorPago,
              () => contasReceberBaixa.ValorPagoJuros,
              () => contasReceberBaixa.ValorPagoMulta));

            // Remaining balance is face value plus interest plus fine minus paid, summed over all
            // titles; e.g. titles (100, 2, 1, paid 50) and (100, 0, 0, paid 100) give 53 + 0 = 53.
            var valorRestante = result.Sum(t => t.Valor + t.ValorPagoJuros + t.ValorPagoMulta - t.ValorPago);

            if (valorRestante <= 0) return;

            // Picks the last title that is partly but not fully paid; in the example that is the
            // first title, because 0 < 50 < 103.
            var ultimoTituloBaixado = result.LastOrDefault(t => t.ValorPago > 0 && t.ValorPago < (t.Valor + t.ValorPagoJuros + t.ValorPagoMulta));
            if (ultimoTituloBaixado == null) return;

            // Overwrites the fetched title's face value so the printed receipt shows the remaining
            // 53 instead of the original 100.
            ultimoTituloBaixado.Valor = valorRestante;

            ImprimirCupomRecebimentoRefaturaDuplicata(scope.cliente, ultimoTituloBaixado, null);
        }

        #endregion Funções

        /// <summary>
        /// Reads the report definition line by line and changes connection type names to
        /// MySqlDataConnection; because of the else-if, a line is checked for MsSqlDataConnection
        /// only when it does not mention FirebirdDataConnection. The using block disposes the input
        /// stream.
        /// </summary>
        internal static Stream ConverterRelatorioParaMySql(Stream stream)
        {
            var writer = new StringBuilder();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains("FirebirdDataConnection"))
                    {
                        line = line.Replace("FirebirdDataConnection", "MySqlDataConnection");
                    }
                    else if (line.Contains("MsSqlDataConnection"))
                    {
                        line = line.Replace("MsSqlDataConnection", "MySqlDataConnection");
                    }

                    // Removes the marker wherever it appears, so a line "MYSQL...SELECT" becomes
                    // "SELECT".
                    if (line.Contains("MYSQL..."))
                    {
                        line = line.Replace("MYSQL...", string.Empty);
                    }

                    // AppendLine ends every line, including the last, with Environment.NewLine, so
                    // line endings may differ from the input.
                    writer.AppendLine(line);
                }
            }

            // The rebuilt text is encoded as UTF-8 into a new MemoryStream positioned at its
            // start.
            var byteArray = Encoding.UTF8.GetBytes(writer.ToString());
            return new MemoryStream(byteArray);
        }
        /// <summary>
        /// The resource name is the assembly name, then ".RPT.", then reportName; for an assembly
        /// named A and report R.frx this gives "A.RPT.R.frx". An unknown name raises
        /// InvalidOperationException rather than returning null.
        /// </summary>
        private static Stream CarregarRelatorioResource(ref PrintEngineHelper.px reportScope)
        {
            var resourceAssembly = typeof(Main).Assembly;
            var resourceName = $"{resourceAssembly.GetName().Name}.RPT.{reportScope.reportName}";
            var stream = ResourceUtils.GetResourceStream(resourceAssembly, resourceName);
            if (stream == null)
            {
                throw new InvalidOperationException($"Resource '{resourceName}' inválido.");
            }

            if (reportScope.isMySql)
            {
                stream = PrintEngineHelper.ConverterRelatorioParaMySql(stream);
            }

            return stream;
        }
        /// <summary>
        /// File.OpenRead throws if the file cannot be opened. When conversion runs, the file stream
        /// is closed and a memory stream is returned in its place.
        /// </summary>
        private static Stream CarregarRelatorioArquivo(string fileName, ref PrintEngineHelper.px reportScope)
        {
            Stream stream = File.OpenRead(fileName);
            if (reportScope.isMySql)
            {
                stream = PrintEngineHelper.ConverterRelatorioParaMySql(stream);
            }

            return stream;
        }
        private struct AtendimentoGourmetSaidaArgs
        {
            public double AtendimentoId { get; set; }

            public double ComandaId { get; set; }

            public double ClienteId { get; set; }
        }

        private sealed class DuplicataStatusContext
        {
            public Action<string> onStatus;
            public VendaPagamentoVO vendaPagamentoVO;

            internal void NotificarImpressaoDuplicata()
            {
                // The null-conditional call lets the status message be skipped when no callback
                // was assigned.
                onStatus?.Invoke("Imprimindo cupom de Duplicata");
            }
        }

        private sealed class RelatorioGerencialValeContext
        {
            public VendaPagamentoVO vendaPagamentoVO;
            public IEntityManager em;

            /// <summary>
            /// Builds a data set with the company table and a one-row Detalhe table holding the
            /// text in its Relatorio column, then prints the voucher report to the printer returned
            /// by GetPrinterName. The result of Print is ignored.
            /// </summary>
            internal void ImprimirRelatorioGerencialVale(string texto, ref PrintEngineHelper.qg scope)
            {
                // With no printers installed nothing is built or printed.
                if (PrinterSettings.InstalledPrinters.Count == 0) return;

                var dsRelGerencial = new DataSet("RelatorioGerencial");
                dsRelGerencial.Tables.Add(PrintEngineHelper.GetEmpresaDataTable(em));

                var detail = new DataTable("Detalhe")
                {
                    Columns = { new DataColumn("Relatorio", typeof(string)) }
                };

                var row = detail.NewRow();
                row[0] = texto;
                detail.Rows.Add(row);

                dsRelGerencial.Tables.Add(detail);
                // The using block disposes the loaded report after printing, even if Print throws.
                using (var report = PrintEngineHelper.LoadReport("RelatorioGerencialVale.frx", dsRelGerencial))
                {
                    report.SetParameterValue("LinhasEntreCupons", PrintEngineHelper.GetLinhasEntreCupons());
                    // The Id parameter comes from the payment in scope, not from this context's
                    // vendaPagamentoVO field.
                    report.SetParameterValue("Id", scope.vendaPagamento.IdOrigemControle);
                    PrintUtils.Print(report, PrintEngineHelper.GetPrinterName(), PrintEngineHelper.UnlimitedHeight, 1, false);
                }
            }
        }

        private sealed partial class FechamentoRegistradoraContext
        {
            public IEntityManager em;
            public int width;
            public FinanceiroRegistradoraAberturaVO abertura;
            public double aberturaId;
            public VendedorVO frentista;
        }
    }
}
