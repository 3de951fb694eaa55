/*
 * Prints customer open-receivables summaries, TEF card receipts, free-text management reports, Pix
 * QR codes and delivery order receipts. The open-titles report is drawn line by line on the shared
 * printEngine (Init, WriteToLogicalPage, PrintSimpleLine). printEngine.ToList() then feeds the
 * management-report path, which wraps the text in a one-row DataSet beside the company table and
 * prints RelatorioGerencial.frx. Templates come from a file in the GetPathRpt() folder when
 * present, otherwise from an embedded resource named after the assembly plus ".RPT." plus the
 * template name. Many entry points return silently when Windows reports no installed printer.
 */
using FastReport;
using FastReport.WinForms.Utils;
using FastReport.Data;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Database;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Resources;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        #region Titulos em Aberto

        /// <summary>
        /// Runs after a sale and only when the configuration enables it. It fetches the customer's
        /// open receivables and turns each sale installment into an unsaved receivable view with no
        /// fine or interest, so ValorTotal equals Valor. It then prints both together.
        /// </summary>
        private static void ImprimirFinanceiroRelacaoTitulosEmAbertoAposVenda(ClienteVO cliente, IList<VendaPagamentoParcelaVO> vendaPagamentoParcelas)
        {
            if (!AppConfig.Venda.IsImprimirTitulosAbertosDplVenda)
                return;

            IList<FinanceiroContasReceberVW> financeiroContasReceberCollection;
            try
            {
                financeiroContasReceberCollection = ContasReceberHelper.ReceiveAndGetFinanceiroContasReceberCollection(cliente);
            }
            catch (OperationCanceledException)
            {
                // Se o usuário não autorizou o recebimento, apenas não imprime
                return;
            }

            // Carregar os títulos da venda do cliente
            IEnumerable<FinanceiroContasReceberVW> contasReceberCollectionInner =
                vendaPagamentoParcelas.Select(vendaPagamentoParcela => new FinanceiroContasReceberVW
                {
                    Cliente = EntityUtils.NewLoaded<ClienteVW>(cliente.Id),
                    Emissao = vendaPagamentoParcela.Emissao,
                    Vencimento = vendaPagamentoParcela.Vencimento,
                    Valor = vendaPagamentoParcela.Valor,
                    ValorTotal = vendaPagamentoParcela.Valor,
                    TaxaMulta = 0,
                    TaxaJuros = 0,
                    ValorMulta = 0,
                    ValorJuros = 0
                });

            // Existing receivables come first and the sale's installments follow, which is the
            // order they print in. AddRange here is also what runs the lazy Select projection
            // above.
            List<FinanceiroContasReceberVW> financeiroContasReceberCollectionInner = new List<FinanceiroContasReceberVW>();
            financeiroContasReceberCollectionInner.AddRange(financeiroContasReceberCollection);
            financeiroContasReceberCollectionInner.AddRange(contasReceberCollectionInner);

            // When this setting is on, only the customer header and a single summed value are
            // printed instead of the per-title table.
            var isImprimirApenasTotais = AppConfig.Venda.IsImprimirTitulosAbertosTotalDplVenda;
            ImprimirFinanceiroRelacaoTitulosEmAberto(financeiroContasReceberCollectionInner, isImprimirApenasTotais, TipoImpressaoTitulosEmAberto.Venda);
        }

        /// <summary>
        /// Entry for the receivables screen, always printing the full table. The inner method
        /// prints nothing for a Recebimento list holding exactly one title.
        /// </summary>
        public static void ImprimirFinanceiroRelacaoTitulosEmAberto(IList<FinanceiroContasReceberVW> financeiroContasReceberCollection)
        {
            ImprimirFinanceiroRelacaoTitulosEmAberto(financeiroContasReceberCollection, false, TipoImpressaoTitulosEmAberto.Recebimento);
        }

        /// <summary>
        /// Draws the report on printEngine and sends it as a one-copy management report. It returns
        /// early when no printer is installed, when the list is empty, or when a Recebimento print
        /// has a single title. For example, a Recebimento list with one title prints nothing, while
        /// a Venda list with one title prints.
        /// </summary>
        private static void ImprimirFinanceiroRelacaoTitulosEmAberto(ICollection<FinanceiroContasReceberVW> financeiroContasReceberCollection,
                                                                     bool isImprimirApenasTotais,
                                                                     TipoImpressaoTitulosEmAberto tipo,
                                                                     Action<string> onStatus = null)
        {
            // && binds tighter than ||, so the third test is the pair "Recebimento and exactly one
            // title".
            if (PrinterSettings.InstalledPrinters.Count == 0 || financeiroContasReceberCollection.Count == 0 || tipo == TipoImpressaoTitulosEmAberto.Recebimento && financeiroContasReceberCollection.Count == 1)
                return;

            // Inicializar impressão
            Init(1000);
            // Full page width, used for lines that span the whole ticket.
            int COLUNA_MAX = printEngine.PageWidth;

            // Buscar dados do cliente
            double? clienteId = financeiroContasReceberCollection.FirstOrDefault()?.Cliente.Id;
            // Only the first title's customer is looked up, and that customer heads the whole
            // list. The empty-list case was already excluded above, so this throws only when that
            // customer has no Id.
            if (clienteId == null)
                throw new InvalidOperationException("Cliente inválido.");

            var cliente = new ClienteVW();
            // The expression list limits the query to NomeRazao, Limite and LimiteDisponivel. The
            // local cliente exists only as a target for those expressions.
            ClienteVW clienteToPrint = ClienteBusiness.GetClienteById(clienteId.Value, ExpressionList.New<object>(() => cliente.NomeRazao, () => cliente.Limite, () => cliente.LimiteDisponivel));

            // Informações do cliente
            PrintSimpleLine();
            WriteToLogicalPage($"Cliente: {clienteToPrint.Id} - {clienteToPrint.DefaultText}", 1, printEngine.NextLine, COLUNA_MAX);
            WriteToLogicalPage("Limite atual: " + FormaterUtils.FormatDecimal(clienteToPrint.Limite), 1, printEngine.NextLine, COLUNA_MAX);
            WriteToLogicalPage("Limite disponivel: " + FormaterUtils.FormatDecimal(clienteToPrint.LimiteDisponivel), 1, printEngine.NextLine, COLUNA_MAX);

            // The totals-only mode sums the raw Valor, while the detailed table below prefers
            // ValorRefaturado when it is positive. The two modes can therefore show different
            // totals for the same titles.
            if (isImprimirApenasTotais)
            {
                decimal valorTotalDosTitulos = financeiroContasReceberCollection.Sum(x => x.Valor);
                WriteToLogicalPage("Valor Total dos Titulos em Aberto: " + FormaterUtils.FormatNumber(valorTotalDosTitulos, 2, 0, true), 1, printEngine.NextLine, COLUNA_MAX);
            }
            else
            {
                // Informações dos títulos
                PrintSimpleLine();
                WriteToLogicalPage("TITULOS EM ABERTO", 1, COLUNA_MAX, TextAlignment.Center);
                PrintSimpleLine();
                // One line number is captured so all four headers share a row: positions 1, 13, 25
                // and 36 with widths 11, 11, 11 and 12. The value rows and the total row below
                // reuse the same positions.
                int linha = printEngine.NextLine;
                WriteToLogicalPage("Emissao", 1, linha, 11);
                WriteToLogicalPage("Vencimento", 13, linha, 11);
                WriteToLogicalPage("Valor", 25, linha, 11, TextAlignment.Right);
                WriteToLogicalPage("C/ Juros", 36, linha, 12, TextAlignment.Right);
                PrintSimpleLine();
                decimal valorTotal = 0, valorComJurosTotal = 0;
                foreach (FinanceiroContasReceberVW financeiroContaReceber in financeiroContasReceberCollection)
                {
                    linha = printEngine.NextLine;
                    // A positive ValorRefaturado replaces both columns. With Valor 100, ValorTotal
                    // 105 and ValorRefaturado 0 the row shows 100 and 105. With ValorRefaturado 90
                    // it shows 90 and 90.
                    decimal valor = financeiroContaReceber.ValorRefaturado > 0 ? financeiroContaReceber.ValorRefaturado : financeiroContaReceber.Valor;
                    decimal valorComJuros = financeiroContaReceber.ValorRefaturado > 0 ? financeiroContaReceber.ValorRefaturado : financeiroContaReceber.ValorTotal;
                    valorTotal += valor;
                    valorComJurosTotal += valorComJuros;
                    WriteToLogicalPage(FormaterUtils.FormatDate(financeiroContaReceber.Emissao), 1, linha, 11);
                    WriteToLogicalPage(FormaterUtils.FormatDate(financeiroContaReceber.Vencimento), 13, linha, 11);
                    WriteToLogicalPage(FormaterUtils.FormatNumber(valor, 2, 0, true), 25, linha, 11, TextAlignment.Right);
                    WriteToLogicalPage(FormaterUtils.FormatNumber(valorComJuros, 2, 0, true), 36, linha, 12, TextAlignment.Right);
                }
                // The running sums print under the two value columns, after a separator.
                PrintSimpleLine();
                linha = printEngine.NextLine;
                WriteToLogicalPage(FormaterUtils.FormatNumber(valorTotal, 2, 0, true), 25, linha, 11, TextAlignment.Right);
                WriteToLogicalPage(FormaterUtils.FormatNumber(valorComJurosTotal, 2, 0, true), 36, linha, 12, TextAlignment.Right);
            }

            // Optional progress callback, invoked once just before the text is sent to the
            // printer.
            if (onStatus != null)
                onStatus("Imprimindo Título(s) em Aberto");

            // The lines accumulated on printEngine since Init become the text of a single-copy
            // management report.
            ImprimirRelatorioGerencial(printEngine.ToList(), 1);
        }

        #endregion

        #region Cupom TEF

        /// <summary>
        /// The DataSet overload reads from the given tables instead of querying the database.
        /// </summary>
        private static Report LoadReportCupomTef(DataSet dataSet) => LoadReport("CupomTEF.frx", dataSet);

        /// <summary>
        /// Loads only the first-copy receipt text of the sale's TEF payments and prints each
        /// non-empty one as via 1. A null sale, or one without an Id, prints nothing.
        /// </summary>
        public static void ImprimirCupomTef1aVia(VendaVO venda)
        {
            if (venda == null || venda.Id == null)
                return;

            var vendaPagamento = new VendaPagamentoCartaoVO();
            var vendaPagamentoCollection = VendaBusiness.GetVendaPagamentoTefCollection(venda, ExpressionList.New<object>(() => vendaPagamento.ImagemComprovante1aVia));
            foreach (var pagamento in vendaPagamentoCollection.Where(pagamento => !string.IsNullOrEmpty(pagamento.ImagemComprovante1aVia)))
            {
                ImprimirCupomTef(pagamento.ImagemComprovante1aVia, 1);
            }
        }

        /// <summary>
        /// Same as the sale overload, but the TEF payments are looked up by operation id. A null id
        /// prints nothing.
        /// </summary>
        public static void ImprimirCupomTef1aVia(double? operacaoId)
        {
            if (operacaoId == null)
                return;

            var operacaoPagamento = new OperacaoPagamentoCartaoVO();
            var operacaoPagamentoCollection = OperacaoBusiness.GerarOperacaoPagamentoTefCollection(operacaoId, ExpressionList.New<object>(() => operacaoPagamento.ImagemComprovante1aVia));
            foreach (var pagamento in operacaoPagamentoCollection.Where(pagamento => !string.IsNullOrEmpty(pagamento.ImagemComprovante1aVia)))
            {
                ImprimirCupomTef(pagamento.ImagemComprovante1aVia, 1);
            }
        }

        /// <summary>
        /// Second-copy counterpart of ImprimirCupomTef1aVia: loads ImagemComprovante2aVia and
        /// prints each non-empty one as via 2.
        /// </summary>
        public static void ImprimirCupomTef2aVia(VendaVO venda)
        {
            if (venda == null || venda.Id == null)
                return;

            var vendaPagamento = new VendaPagamentoCartaoVO();
            var vendaPagamentoCollection = VendaBusiness.GetVendaPagamentoTefCollection(venda, ExpressionList.New<object>(() => vendaPagamento.ImagemComprovante2aVia));
            foreach (var pagamento in vendaPagamentoCollection.Where(pagamento => !string.IsNullOrEmpty(pagamento.ImagemComprovante2aVia)))
            {
                ImprimirCupomTef(pagamento.ImagemComprovante2aVia, 2);
            }
        }

        /// <summary>
        /// Second-copy counterpart keyed by operation id, printing via 2.
        /// </summary>
        public static void ImprimirCupomTef2aVia(double? operacaoId)
        {
            if (operacaoId == null)
                return;

            var operacaoPagamento = new OperacaoPagamentoCartaoVO();
            var operacaoPagamentoCollection = OperacaoBusiness.GerarOperacaoPagamentoTefCollection(operacaoId, ExpressionList.New<object>(() => operacaoPagamento.ImagemComprovante2aVia));
            foreach (var pagamento in operacaoPagamentoCollection.Where(pagamento => !string.IsNullOrEmpty(pagamento.ImagemComprovante2aVia)))
            {
                ImprimirCupomTef(pagamento.ImagemComprovante2aVia, 2);
            }
        }

        /// <summary>
        /// Each receipt line gets a line break after it, including the last. An empty array yields
        /// an empty receipt text.
        /// </summary>
        public static void ImprimirCupomTef(string[] comprovante, int via)
        {
            var comprovanteSb = new StringBuilder();
            for (int i = 0; i < comprovante.Length; i++)
            {
                comprovanteSb.AppendLine(comprovante[i]);
            }
            ImprimirCupomTef(comprovanteSb.ToString(), via);
        }

        /// <summary>
        /// Builds a DataSet named "ComprovanteTEF" with the company table and a one-row "Detalhe"
        /// table whose single "Comprovante" column holds the whole receipt text. Via and
        /// LinhasEntreCupons are passed as formatted strings, and one copy is printed to the
        /// configured printer with no dialog.
        /// </summary>
        public static void ImprimirCupomTef(string comprovante, int via)
        {
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            // The entity manager is needed only to build the company table and is disposed after
            // printing finishes.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var dataSet = new DataSet("ComprovanteTEF");
                dataSet.Tables.Add(GetEmpresaDataTable(em));
                var dataTableDetalhe = new DataTable("Detalhe");
                dataTableDetalhe.Columns.AddRange(new DataColumn[] { new DataColumn("Comprovante", typeof(string)) });
                var dataRowDetalhe = dataTableDetalhe.NewRow();
                dataRowDetalhe[0] = comprovante;
                dataTableDetalhe.Rows.Add(dataRowDetalhe);
                dataSet.Tables.Add(dataTableDetalhe);

                using (var report = LoadReportCupomTef(dataSet))
                {
                    report.SetParameterValue("Via", FormaterUtils.FormatInteger(via));
                    report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
                    PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, false);
                }
            }
        }

        #endregion

        #region Relatorio Gerencial

        /// <summary>
        /// Joins the lines with a line break after each one. An empty list gives an empty string.
        /// </summary>
        private static string ToText(this IList<string> relatorio)
        {
            var texto = new StringBuilder();

            foreach (var line in relatorio)
            {
                texto.AppendLine(line);
            }

            return texto.ToString();
        }

        private static Report LoadReportRelatorioGerencial(DataSet dataSet) => LoadReport("RelatorioGerencial.frx", dataSet);

        /// <summary>
        /// The overloads without an owner use Global.FrmMain, and the list overloads join their
        /// lines through ToText before reaching the string overload.
        /// </summary>
        public static void ImprimirRelatorioGerencial(string relatorio, short vias = 1, bool showDialog = false)
            => ImprimirRelatorioGerencial(Global.FrmMain, relatorio, vias, showDialog);

        public static void ImprimirRelatorioGerencial(IList<string> relatorio, short vias = 1, bool showDialog = false)
            => ImprimirRelatorioGerencial(Global.FrmMain, relatorio, vias, showDialog);

        public static void ImprimirRelatorioGerencial(Form owner, IList<string> relatorio, short vias = 1, bool showDialog = false)
            => ImprimirRelatorioGerencial(owner, relatorio.ToText(), vias, showDialog);

        /// <summary>
        /// Same one-row DataSet shape as the TEF receipt, but with a "Relatorio" column. Unlike the
        /// TEF path there is no installed-printer check here, and vias and showDialog are handed on
        /// to PrinReport.
        /// </summary>
        public static void ImprimirRelatorioGerencial(Form owner, string texto, short vias = 1, bool showDialog = false)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var dataSet = new DataSet("RelatorioGerencial");
                dataSet.Tables.Add(GetEmpresaDataTable(em));
                var dataTable = new DataTable("Detalhe");
                dataTable.Columns.AddRange(new DataColumn[] { new DataColumn("Relatorio", typeof(string)) });
                var dataRow = dataTable.NewRow();
                dataRow[0] = texto;
                dataTable.Rows.Add(dataRow);
                dataSet.Tables.Add(dataTable);

                using (var report = LoadReportRelatorioGerencial(dataSet))
                {
                    report.SetParameterValue("LinhasEntreCupons", GetLinhasEntreCupons());
                    PrinReport(owner, report, vias, showDialog);
                }
            }
        }

        #endregion

        #region Qr Code Pix

        /// <summary>
        /// Prints a Pix QR code image with title, info and amount parameters. It returns early
        /// without a printer or with null or empty image bytes. The last Print argument, in the
        /// position LoadAndPrinReport uses for showDialog, is true.
        /// </summary>
        public static void ImprimirQrCodePix(string titulo, string info, decimal valor, byte[] bytes)
        {
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            if (bytes == null || bytes.Length == 0)
                return;

            // Printing happens inside this using block. GDI+ needs the stream behind a FromStream
            // image to stay open for as long as the image is used.
            using (var ms = new MemoryStream(bytes))
            {
                Image image = Image.FromStream(ms);
                if (image == null)
                    return;

                var parameters = new Dictionary<string, object>() { { "Titulo", titulo }, { "Info", info }, { "Valor", valor } };

                using (var report = LoadReport("QrCodePix.frx"))
                {
                    report.SetParameters(parameters);
                    // The image is set only when the template contains an object named "poQrCode".
                    // Otherwise the report prints without it.
                    var poQrCode = (PictureObject)report.FindObject("poQrCode");
                    if (poQrCode != null)
                        poQrCode.Image = image;
                    PrintUtils.Print(report, GetPrinterName(), UnlimitedHeight, 1, true);
                }
            }
        }

        #endregion

        #region ZeDelivery

        /// <summary>
        /// Passes only the order Id as "cPedidoAceito", and the template queries the database
        /// itself. The order is marked as printed only after printing returns, so an exception
        /// while printing leaves it unmarked.
        /// </summary>
        public static void ImprimirZeDeliveryPedidoAceito(PedidoAceitoVO pedidoAceito, string impressora, int vias, bool showDialog)
        {
            if (pedidoAceito == null)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            var parameters = new Dictionary<string, object>() { { "cPedidoAceito", pedidoAceito.Id } };
            LoadAndPrinReport("CupomZeDeliveryPedido.frx", parameters, (short)vias, showDialog, impressora);

            DeliveryBusiness.AtribuirPedidoAceitoImpressao(pedidoAceito);
        }

        #endregion

        #region VipCommerce

        /// <summary>
        /// Same flow as the ZeDelivery receipt with the VipCommerce template: print by order Id,
        /// then mark the order as printed.
        /// </summary>
        public static void ImprimirVipCommercePedidoAceito(PedidoAceitoVO pedidoAceito, string impressora, int vias, bool showDialog)
        {
            if (pedidoAceito == null)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            var parameters = new Dictionary<string, object>() { { "cPedidoAceito", pedidoAceito.Id } };
            LoadAndPrinReport("CupomVipCommercePedido.frx", parameters, (short)vias, showDialog, impressora);

            DeliveryBusiness.AtribuirPedidoAceitoImpressao(pedidoAceito);
        }

        #endregion

        #region Auxiliars

        /// <summary>
        /// Loads a template that binds to the given DataSet. A file in the report folder takes
        /// precedence; otherwise the embedded resource is used, and a missing resource throws. For
        /// "CupomTEF.frx" in an assembly named N, the resource looked up is "N.RPT.CupomTEF.frx".
        /// </summary>
        private static Report LoadReport(string reportName, DataSet dataSet)
        {
            FileInfo file = new FileInfo(Path.Combine(GetPathRpt(), reportName));
            Report report = new Report();
            if (file.Exists)
            {
                report.Load(file.FullName);
            }
            else
            {
                var assembly = typeof(Resources.Main).Assembly;
                string rpt = assembly.GetName().Name + ".RPT." + reportName;
                using (var rptStream = ResourceUtils.GetResourceStream(assembly, rpt))
                {
                    if (rptStream == null)
                        throw new Exception("Resource '" + rpt + "' inválido.");

                    report.Load(rptStream);
                }
            }

            // The template sees the DataSet's tables by their names, such as "Detalhe".
            report.RegisterData(dataSet);

            return report;
        }

        /// <summary>
        /// Loads a template that queries the database itself. The template must declare at least
        /// one connection, because the first one is given the application's connection string.
        /// </summary>
        private static Report LoadReport(string reportName)
        {
            bool isMySql = DatabaseDialect.IsMySqlDialect;

            var report = new Report();
            FileInfo fileReport = new FileInfo(Path.Combine(GetPathRpt(), reportName));
            if (fileReport.Exists)
            {
                using (var stream = GetOrUpdateReportLocal(fileReport.FullName))
                {
                    report.Load(stream);
                }
            }
            else
            {
                using (var stream = GetReport())
                {
                    report.Load(stream);
                }
            }

            report.Dictionary.Connections[0].ConnectionString = DatabaseHelper.ConnectionString;

            return report;


            // For non-MySQL dialects the local file is used as is. Under MySQL, a local file that
            // differs from the embedded template is ignored in favour of the resource. A local
            // file identical to it is loaded and then deleted.
            Stream GetOrUpdateReportLocal(string reportFullName)
            {
                // FileShare.Delete lets the File.Delete below succeed while this stream is still
                // open.
                var streamLocal = new FileStream(reportFullName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
                if (!isMySql)
                    return streamLocal;

                Stream stream = GetReport();

                // A length mismatch already proves the contents differ, so the byte comparison is
                // skipped.
                if (streamLocal.Length != stream.Length)
                    return stream;

                var streamLocalBuffer = new byte[streamLocal.Length];
                streamLocal.Read(streamLocalBuffer, 0, (int)streamLocal.Length);

                var streamBuffer = new byte[stream.Length];
                stream.Read(streamBuffer, 0, (int)stream.Length);

                // Both were read to their end for the comparison: the one returned is rewound.
                if (!streamLocalBuffer.SequenceEqual(streamBuffer))
                {
                    stream.Position = 0;
                    return stream;
                }

                // Content matches, so the local copy is removed. The open handle can still read
                // the data for this load.
                File.Delete(reportFullName);

                streamLocal.Position = 0;
                return streamLocal;
            }

            // Resolves the embedded template by assembly name plus ".RPT." plus the template name
            // and throws when it is absent. Callers dispose the returned stream.
            Stream GetReport()
            {
                var assembly = typeof(Resources.Main).Assembly;
                string rpt = assembly.GetName().Name + ".RPT." + reportName;
                Stream stream2 = ResourceUtils.GetResourceStream(assembly, rpt);
                if (stream2 == null)
                    throw new Exception("Resource '" + rpt + "' inválido.");
                return stream2;
            }
        }

        /// <summary>
        /// printTickets prints on the roll (ticket) layout, the page growing to fit, whatever the
        /// printer's form.
        /// </summary>
        public static void LoadAndPrinReport(string reportName, IDictionary<string, object> parameters, short vias = 1, bool showDialog = false, string printerName = null, bool printTickets = false)
        {
            // With showDialog set, printing proceeds even when no printer is installed, so the
            // user can pick one in the dialog. An empty printerName falls back to the configured
            // printer.
            if (PrinterSettings.InstalledPrinters.Count == 0 && !showDialog)
                return;

            if (string.IsNullOrEmpty(printerName))
                printerName = GetPrinterName();

            using (var report = LoadReport(reportName))
            {
                report.SetParameters(parameters);
                PrintUtils.Print(report, printerName, printTickets || UnlimitedHeight, vias, showDialog);
            }
        }

        /// <summary>
        /// Uses Global.FrmMain as the owner so any print dialog has a parent window.
        /// </summary>
        public static void PrinReport(Report report, short vias = 1, bool showDialog = false)
            => PrinReport(Global.FrmMain, report, vias, showDialog);

        public static void PrinReport(IWin32Window owner, Report report, short vias = 1, bool showDialog = false)
        {
            PrintUtils.Print(report, owner, GetPrinterName(), UnlimitedHeight, vias, showDialog);
        }

        /// <summary>
        /// Applies every pair in the dictionary's enumeration order. A null dictionary throws when
        /// the foreach starts.
        /// </summary>
        private static void SetParameters(this Report report, IDictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> item in parameters)
            {
                report.SetParameterValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// The configured spacing between receipts is passed to templates as a formatted integer
        /// string, like the other parameters here.
        /// </summary>
        private static string GetLinhasEntreCupons() => FormaterUtils.FormatInteger(AppConfig.NaoFiscal.LinhasEntreCupons);

        /// <summary>
        /// True only when the report declares a parameter whose FullName equals
        /// PARCELA_PARAMETER_NAME. A null report gives false.
        /// </summary>
        private static bool ContemParametroParcela(Report report)
        {
            if (report == null)
                return false;

            var list = report.Parameters.Cast<Parameter>();
            return list.Any(p => p.FullName == PARCELA_PARAMETER_NAME);
        }

        /// <summary>
        /// Installments are queried, loading only the Parcela field, only when the report uses the
        /// installment parameter. Otherwise an empty array is returned and no query runs.
        /// </summary>
        private static IList<VendaPagamentoParcelaVO> GetParcelas(VendaPagamentoVO vendaPagamento, bool contemParcela)
        {
            if (contemParcela)
            {
                var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
                return VendaBusiness.GetVendaPagamentoParcelaCollection(vendaPagamento, ExpressionList.New<object>(() => vendaPagamentoParcela.Parcela));
            }
            else
            {
                return new VendaPagamentoParcelaVO[0];
            }
        }

        /// <summary>
        /// Writes the item table header on one printEngine line: Codigo right-aligned at 1,
        /// Descricao at 10, then Valor, Qtd and Total right-aligned at 26, 34 and 41.
        /// </summary>
        internal static void ImprimirCabecalhoItens()
        {
            var linha = printEngine.NextLine;
            WriteToLogicalPage("Codigo", 1, linha, 8, TextAlignment.Right);
            WriteToLogicalPage("Descricao", 10, linha, 13);
            WriteToLogicalPage("Valor", 26, linha, 7, TextAlignment.Right);
            WriteToLogicalPage("Qtd", 34, linha, 6, TextAlignment.Right);
            WriteToLogicalPage("Total", 41, linha, 8, TextAlignment.Right);
        }

        #endregion
    }
}
