/*
 * Builds plain-text receipts on a 48-column logical page and prints them, and finds extra
 * FastReport templates in an "RPT" folder under the working directory. The static constructor
 * loads the pt-BR FastReport locale and registers Firebird and MySQL connections once, before any
 * member runs. Every coupon starts with Init, which replaces the shared printEngine. All
 * WriteToLogicalPage overloads and the private string extensions then write through that field, so
 * they are only meaningful after Init. ImprimirCuponsVenda opens one entity manager and passes it
 * through a fixed sequence of coupon printers. The duplicate printer either hands off to a
 * VendaDPL template or builds one page per deferred payment and sends its lines to
 * ImprimirRelatorioGerencial.
 */
using Veltatec.Base.Printer;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.Operacoes.Epharma;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Resources.Utils;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        /// <summary>
        /// Shared by every writer in this class and null until the first Init. Each Init discards
        /// whatever the previous coupon wrote, so one coupon must be finished and printed before
        /// the next Init.
        /// </summary>
        private static PrintEngine printEngine;
        /// <summary>
        /// Resolved once when the type initializes, from the working directory at that moment. A
        /// later change of working directory does not move it.
        /// </summary>
        private static readonly string PATH_RPT = Path.Combine(Directory.GetCurrentDirectory(), "RPT");

        private const string PARCELA_PARAMETER_NAME = "Parcela";
        /// <summary>
        /// Page width in characters passed to CreatePage. The column layouts below, such as Total
        /// at x 36 with length 12, are laid out against this width.
        /// </summary>
        private const int NUMERO_COLUNAS = 48;

        /// <summary>
        /// Caches the directory scan for the life of the process. Templates copied into RPT after
        /// the first GetRptExtras call are not seen until restart.
        /// </summary>
        private static FileInfo[] rptExtrasLocalFiles;
        /// <summary>
        /// The subset of the cached files whose names also appear in the resource list. It stays
        /// null while the folder is empty, because GetRptExtras returns before filling it.
        /// </summary>
        private static IList<String> rptExtrasLocal;

        /// <summary>
        /// Runs once before any static member is used, so the locale and connection registrations
        /// are in place before any report is loaded.
        /// </summary>
        static PrintEngineHelper()
        {
            FastReport.Utils.Res.LoadLocale(PdvResourceUtils.GetFastReportPtBrLocale());

            // Registers the Firebird and MySQL connection types with FastReport, so templates that
            // declare those connections can be loaded.
            FastReport.Utils.RegisteredObjects.AddConnection(typeof(FastReport.Data.FirebirdDataConnection), "");
            FastReport.Utils.RegisteredObjects.AddConnection(typeof(FastReport.Data.MySqlDataConnection), "");
        }

        /// <summary>
        /// The height argument sets how many lines the page can hold. The default of 100 suits
        /// short coupons, while the duplicate passes 1000 to leave room for item and parcel lists.
        /// </summary>
        private static void Init(int height = 100)
        {
            printEngine = new PrintEngine();
            printEngine.CreatePage(NUMERO_COLUNAS, height);
        }

        /// <summary>
        /// Writes each element on its own row at column x, reading NextLine per element. It is used
        /// for text already wrapped by Split, such as the address or the amount in words.
        /// </summary>
        private static void WriteToLogicalPage(String[] values, int x, int length, Veltatec.Base.Enums.TextAlignment alignment)
        {
            foreach (String str in values)
                WriteToLogicalPage(str, x, length, alignment);
        }

        private static void WriteToLogicalPage(String[] values, int x, int length)
        {
            WriteToLogicalPage(values, x, length, Veltatec.Base.Enums.TextAlignment.Left);
        }

        /// <summary>
        /// The row is not chosen by the caller. It comes from printEngine.NextLine at the moment of
        /// the call.
        /// </summary>
        private static void WriteToLogicalPage(String value, int x, int length, Veltatec.Base.Enums.TextAlignment alignment)
        {
            printEngine.WriteToLogicalPage(value, x, printEngine.NextLine, length, alignment);
        }

        /// <summary>
        /// Forwards to the overload that takes an explicit y, supplying NextLine and left
        /// alignment.
        /// </summary>
        private static void WriteToLogicalPage(String value, int x, int length)
        {
            WriteToLogicalPage(value, x, printEngine.NextLine, length, Veltatec.Base.Enums.TextAlignment.Left);
        }

        /// <summary>
        /// The explicit-y form lets several columns share one row when the caller reads NextLine
        /// once and reuses it, as the item and parcel tables do.
        /// </summary>
        private static void WriteToLogicalPage(String value, int x, int y, int length, Veltatec.Base.Enums.TextAlignment alignment)
        {
            printEngine.WriteToLogicalPage(value, x, y, length, alignment);
        }

        private static void WriteToLogicalPage(String value, int x, int y, int length)
        {
            WriteToLogicalPage(value, x, y, length, Veltatec.Base.Enums.TextAlignment.Left);
        }

        /// <summary>
        /// Draws a separator the full page width, starting at column 1 on the next row.
        /// </summary>
        private static void PrintSimpleLine()
        {
            String simpleLine = printEngine.SimpleLine(printEngine.PageWidth);
            WriteToLogicalPage(simpleLine, 1, printEngine.NextLine, printEngine.PageWidth);
        }

        /// <summary>
        /// Same as PrintSimpleLine, but uses the engine's double-line pattern.
        /// </summary>
        private static void PrintDoubleLine()
        {
            String doubleLine = printEngine.DoubleLine(printEngine.PageWidth);
            WriteToLogicalPage(doubleLine, 1, printEngine.NextLine, printEngine.PageWidth);
        }

        /// <summary>
        /// These private extensions forward to the current printEngine, so they throw if called
        /// before the first Init.
        /// </summary>
        private static String Replicate(this String value, int length)
        {
            return printEngine.Replicate(value, length);
        }

        /// <summary>
        /// Writes text repeatedly starting at row y, totalCount times, each clipped to maxLength.
        /// betweenLine defaults to 0.
        /// </summary>
        private static void ReplicateLine(this String text, int y, int totalCount, int maxLength, int betweenLine = 0)
        {
            printEngine.ReplicateLine(text, y, totalCount, maxLength, betweenLine);
        }

        /// <summary>
        /// Wraps a long value into pieces of at most maxLength, for use with the array
        /// WriteToLogicalPage overload.
        /// </summary>
        private static String[] Split(this String value, int maxLength)
        {
            return printEngine.Split(value, maxLength);
        }

        /// <summary>
        /// Creates the folder when it is missing, so the GetFiles call in GetRptExtras finds an
        /// empty folder rather than a missing one.
        /// </summary>
        private static String GetPathRpt()
        {
            FileUtils.CreateDirectoryIfNotExists(PATH_RPT);
            return PATH_RPT;
        }

        /// <summary>
        /// Returns the names of .frx files in RPT that exactly match, including extension and case,
        /// a name from PdvResourceUtils.GetRptExtras. For example, RPT holding VendaDPL.frx and
        /// Teste.frx against a resource list containing only VendaDPL.frx yields [VendaDPL.frx].
        /// </summary>
        public static IList<String> GetRptExtras()
        {
            if (rptExtrasLocalFiles == null)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(GetPathRpt());
                rptExtrasLocalFiles = directoryInfo.GetFiles("*.frx");
            }

            // An empty folder returns a new empty array on each call without filling
            // rptExtrasLocal. The empty FileInfo array stays cached, so the folder is not scanned
            // again.
            if (rptExtrasLocalFiles.Length == 0)
                return new String[] { };

            if (rptExtrasLocal == null)
            {
                rptExtrasLocal = new List<String>();

                List<String> originalRpts = PdvResourceUtils.GetRptExtras().ToList();
                foreach (FileInfo file in rptExtrasLocalFiles)
                {
                    // Find uses ordinal string equality, so "vendadpl.frx" on disk does not match
                    // "VendaDPL.frx" from resources.
                    String originalRptFileName = originalRpts.Find(x => x == file.Name);
                    if (originalRptFileName != null)
                        rptExtrasLocal.Add(originalRptFileName);
                }
            }

            return rptExtrasLocal;
        }

        /// <summary>
        /// True when any list entry starts with the extension-less form of any requested name.
        /// "VendaDPL.frx" becomes "VendaDPL", which also matches an entry such as "VendaDPL2.frx".
        /// An empty fileNames array returns false.
        /// </summary>
        public static Boolean ContemRpt(IList<String> rptExtras, params String[] fileNames)
        {
            String[] rptArray = rptExtras.ToArray();
            foreach (String fileName in fileNames)
            {
                String fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                // StartsWith with a single string argument compares with the current culture and
                // is case-sensitive.
                String[] findElements = Array.FindAll(rptArray, (element) => element.StartsWith(fileNameWithoutExtension));
                if (findElements?.Length > 0)
                    return true;
            }

            return false;
        }

        private static Boolean UnlimitedHeight
        {
            // Reads the continuous-form printer setting from the NFC-e configuration on every
            // access.
            get { return AppConfig.Nfce.IsImpressoraFormularioContinuo; }
        }

        /// <summary>
        /// Retorna a impressora informada; caso nao seja informada, retorna a impressora padrao do sistema.
        /// Sem impressoras instaladas, retorna vazio
        /// </summary>
        public static String GetPrinterName(String printerName)
        {
            // With no printer installed, the result is empty even when a name was passed in.
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return String.Empty;

            // A non-empty name is returned as given, without checking that it is one of the
            // installed printers.
            if (!String.IsNullOrEmpty(printerName))
                return printerName;

            // A new PrinterSettings instance starts out pointing at the system default printer, so
            // its PrinterName is that default.
            return new PrinterSettings().PrinterName;
        }

        /// <summary>
        /// Same rules as the overload above, but the preferred name comes from the NFC-e printer
        /// setting instead of an argument.
        /// </summary>
        public static String GetPrinterName()
        {
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return String.Empty;

            if (!String.IsNullOrEmpty(AppConfig.Nfce.Impressora))
                return AppConfig.Nfce.Impressora;

            return new PrinterSettings().PrinterName;
        }

        /// <summary>
        /// Does nothing for a null or unsaved sale, or when no printer is installed. Otherwise
        /// every coupon below shares one entity manager, which is disposed after the last one.
        /// </summary>
        public static void ImprimirCuponsVenda(VendaVO venda, Action<String> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity), null))
            {
                // The sale coupon is printed only outside the non-fiscal environment, and only
                // when the sale has no valid NF-e.
                if (!AppConfig.Ambiente.IsNaoFiscal && !NFeHelper.ContemNFeValida(em, venda))
                    ImprimirCupomVenda(venda, onStatus);

                if (AppConfig.Venda.IsImprimirDemonstrativoDescontos)
                    ImprimirCupomVendaDemonstrativoDescontos(em, venda, onStatus);

                // Deferred-payment duplicates are skipped for delivery sales even when the setting
                // is on.
                if (AppConfig.Venda.IsImprimirDplVenda && !VendaBusiness.IsVendaDelivery(venda))
                    ImprimirCupomVendaDuplicata(em, venda, onStatus);

                // These printers run unconditionally here, so any skip decision for them is made
                // inside each one.
                ImprimirCupomVendaContraVale(em, venda, onStatus);
                ImprimirCupomVendaBoleto(em, venda, onStatus);
                ImprimirCupomVendaCredito(em, venda, onStatus);
                ImprimirCupomVendaPix(em, venda, false, onStatus);
                ImprimirCupomVendaDeposito(em, venda, false, onStatus);

                if (AppConfig.AtendimentoGourmet.ContemMensagemSaida)
                    ImprimirCupomSaidaAtendimentoGourmet(em, venda, onStatus);

                if (AppConfig.Epharma.IsHabilita)
                    ImprimirEpharmaCupom(em, venda, onStatus);

                ImprimirCupomAtendimentoMesaIngresso(em, venda, onStatus);

                ImprimirCupomVendaControleEntrega(em, venda, false, onStatus);
            }
        }

        /// <summary>
        /// Entry point for callers without an entity manager. It opens one and delegates.
        /// </summary>
        public static void ImprimirEpharmaCupom(VendaVO venda, Action<String> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity), null))
            {
                ImprimirEpharmaCupom(em, venda, onStatus);
            }
        }

        /// <summary>
        /// Loads the sale's e-Pharma transaction with its returned XML, extracts the printed-coupon
        /// text, and prints it only when that text is non-empty.
        /// </summary>
        public static void ImprimirEpharmaCupom(Veltatec.Data.Framework.Manager.IEntityManager em, VendaVO venda, Action<String> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            // This instance only serves as the target of the expression lambdas that name the
            // columns to load. It is replaced by the query result on the next line.
            var epharmaTransacao = new Domain.Entities.Operacao.Epharma.EpharmaTransacaoVO();
            epharmaTransacao = EpharmaBusiness.GetTransacaoVendaByVenda(em, venda, EpharmaBusiness.GetDefaultTransacaoExpressions(epharmaTransacao).Concat(Veltatec.Data.Framework.Criteria.ExpressionList.New(() => epharmaTransacao.XmlRetorno)));

            String xmlNSUCupomImpresso = EpharmaHelper.GetVendaCupomImpresso(epharmaTransacao);
            if (!String.IsNullOrEmpty(xmlNSUCupomImpresso))
            {
                onStatus?.Invoke($"Imprimindo cupom e-Pharma ({epharmaTransacao.NSUHost})");
                ImprimirRelatorioGerencial(xmlNSUCupomImpresso, (Int16)1, false);
            }
        }

        /// <summary>
        /// Public wrapper that checks the sale and printers and opens its own entity manager before
        /// delegating.
        /// </summary>
        public static void ImprimirCupomVendaDuplicata(VendaVO venda, Action<String> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity), null))
            {
                ImprimirCupomVendaDuplicata(em, venda, onStatus);
            }
        }

        /// <summary>
        /// Imprime cupom de venda pagar depois
        /// </summary>
        private static void ImprimirCupomVendaDuplicata(Veltatec.Data.Framework.Manager.IEntityManager em, VendaVO venda, Action<String> onStatus = null)
        {
            // The same guards as the public wrapper are repeated because ImprimirCuponsVenda calls
            // this overload directly.
            if (venda == null || !venda.Id.HasValue)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            // When a VendaDPL template is present among the RPT extras, that report replaces the
            // whole text layout below.
            if (ContemRpt(GetRptExtras(), "VendaDPL.frx"))
            {
                ImprimirVendaDpl(venda, false);
                return;
            }

            // Used only inside the expression list that selects which payment, client, sale and
            // operator fields to load.
            var vendaPagamento = new VendaPagamentoVO();
            IList<VendaPagamentoVO> listaParcelaPrazo = VendaBusiness.GetVendaPagamentoPrazoCollection(em, venda, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => vendaPagamento.Id,
                                                                                                                                                                  () => vendaPagamento.Venda.Id,
                                                                                                                                                                  () => vendaPagamento.FormaPagamento.Id,
                                                                                                                                                                  () => vendaPagamento.FormaPagamento.Descricao,
                                                                                                                                                                  () => vendaPagamento.Cliente.Id,
                                                                                                                                                                  () => vendaPagamento.Cliente.NomeRazao,
                                                                                                                                                                  () => vendaPagamento.Cliente.CpfCnpj,
                                                                                                                                                                  () => vendaPagamento.Cliente.Endereco,
                                                                                                                                                                  () => vendaPagamento.Cliente.Numero,
                                                                                                                                                                  () => vendaPagamento.Cliente.Bairro,
                                                                                                                                                                  () => vendaPagamento.Cliente.Cep,
                                                                                                                                                                  () => vendaPagamento.Cliente.Municipio,
                                                                                                                                                                  () => vendaPagamento.Cliente.Uf,
                                                                                                                                                                  () => vendaPagamento.Cliente.Limite,
                                                                                                                                                                  () => vendaPagamento.Cliente.ValorTitulosEmAberto,
                                                                                                                                                                  () => vendaPagamento.Venda.NumCOO,
                                                                                                                                                                  () => vendaPagamento.Venda.Operador.Id,
                                                                                                                                                                  () => vendaPagamento.Venda.Operador.Nome,
                                                                                                                                                                  () => vendaPagamento.Venda.DescontoValor,
                                                                                                                                                                  () => vendaPagamento.Venda.DescontoValorProdutos,
                                                                                                                                                                  () => vendaPagamento.Venda.Estado,
                                                                                                                                                                  () => vendaPagamento.Valor,
                                                                                                                                                                  () => vendaPagamento.ValorIntegral));
            // A sale with no deferred payments prints nothing.
            if (listaParcelaPrazo.Count == 0)
                return;

            // Distinct client ids, with a missing client mapped to 0. Payments for clients 5, 5
            // and none give [5, 0].
            Double[] ids = listaParcelaPrazo.Select(p => p?.Cliente?.Id ?? 0).Distinct().ToArray();
            if (ids.Length > 0)
                ClienteHelper.ReceiveClienteFinanceiros(ids);

            // The filter runs after ReceiveClienteFinanceiros, so the e-Pharma client's id is
            // still included in that call.
            if (AppConfig.Epharma.IsHabilita && AppConfig.Epharma.ClienteId.HasValue)
            {
                //Nao imprime cupom de "vendas antecipadas" do epharma, pois os títulos são baixados no envio da confirmação do epharma
                listaParcelaPrazo = listaParcelaPrazo.Where(p => p?.Cliente?.Id != AppConfig.Epharma.ClienteId).ToArray();
            }

            // These stay null when the sale has no valid NF-e, and the check before the document
            // line then skips it.
            String nfeModelo = null;
            String nfeSerie = null;
            String nfeNumero = null;

            var nfe = NFeHelper.GetNFeValida(em, venda);
            if (nfe != null)
            {
                // Converts the stored model value to the ModeloDocumento enum and prints that
                // member's description instead of the raw value.
                nfeModelo = Veltatec.Base.Utils.EnumUtils.Description(Veltatec.Base.Utils.EnumUtils.GetEnumByValue<Veltatec.NFe.Model.InfNFe.Identificacao.ModeloDocumento>(nfe.Modelo));
                nfeSerie = nfe.Serie;
                nfeNumero = nfe.NumeroNf;
            }

            // One duplicate page is printed for each remaining deferred payment. Payments with no
            // parcel rows are skipped.
            foreach (var vendaPagamentoPrazoVO in listaParcelaPrazo)
            {
                #region - Recupera Títulos de parcela de prazo
                var parcelaPrazoTitulo = new Domain.Entities.Operacao.Venda.VendaPagamentoParcelaVO();
                IList<Domain.Entities.Operacao.Venda.VendaPagamentoParcelaVO> listaVendaTitulo = VendaBusiness.GetVendaPagamentoParcelaCollection(em, vendaPagamentoPrazoVO, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => parcelaPrazoTitulo.Parcela,
                                                                                                                                                                                                                        () => parcelaPrazoTitulo.Emissao,
                                                                                                                                                                                                                        () => parcelaPrazoTitulo.Vencimento,
                                                                                                                                                                                                                        () => parcelaPrazoTitulo.Valor));
                if (listaVendaTitulo.Count == 0)
                    continue;
                #endregion

                // A fresh 1000-line page per payment. Anything left from the previous iteration is
                // discarded here.
                Init(1000);

                #region - Monta cupom para impressao
                var pageWidth = printEngine.PageWidth;

                var cliente = vendaPagamentoPrazoVO.Cliente;

                // A trimmed document of 14 characters is labeled CNPJ, and anything else CPF.
                // "12345678000199" gives CNPJ, and an 11-digit value gives CPF.
                String cpfCnpjType = (cliente.CpfCnpj.FormatString().Trim().Length == 14) ? "CNPJ" : "CPF";

                #region - Endereco
                // The street number is appended only when present. The whole line is then wrapped
                // to page width, so a long address spans several rows.
                var strEndereco = $"Endereco: {cliente.Endereco.FormatString()}";
                strEndereco += cliente.Numero.FormatString().IsEmpty() ? String.Empty : $", {cliente.Numero.FormatString().Trim()}";

                var arrayEndereco = strEndereco.Split(pageWidth);
                #endregion

                // Each part becomes an empty string when its source is empty, so absent fields
                // leave no label behind.
                var strBairro = cliente.Bairro.FormatString().IsEmpty() ? String.Empty : $"Bairro: {cliente.Bairro.FormatString().Trim()}";
                var strCep = cliente.Cep.FormatString().IsEmpty() ? String.Empty : $"CEP: {cliente.Cep.FormatCep().Trim()}";
                var strMunicipio = cliente.Municipio.FormatString().IsEmpty() ? String.Empty : $"{cliente.Municipio.FormatString().Trim()}";
                strMunicipio += cliente.Uf.FormatString().IsEmpty() ? String.Empty : $" - {cliente.Uf.FormatString().Trim()}";

                // With no CEP, the join leaves a leading space that Trim removes. Empty CEP plus
                // "Campinas" and "SP" prints "Campinas - SP", and all three empty gives an empty
                // string that is not printed.
                strCep = $"{strCep} {strMunicipio}";
                strCep = strCep.Trim();

                PrintSimpleLine();

                WriteToLogicalPage("DUPLICATA", 1, pageWidth, Veltatec.Base.Enums.TextAlignment.Center);

                PrintSimpleLine();

                WriteToLogicalPage($"Cliente: {cliente.Id} - {cliente.DefaultText.Trim()}", 1, pageWidth);
                WriteToLogicalPage($"{cpfCnpjType}: {cliente.CpfCnpj.FormatString().Trim().FormatCpfCnpj()}", 1, pageWidth);

                WriteToLogicalPage(arrayEndereco, 1, pageWidth);

                if (!strBairro.IsEmpty())
                    WriteToLogicalPage(strBairro, 1, pageWidth);

                if (!strCep.IsEmpty())
                    WriteToLogicalPage(strCep, 1, pageWidth);

                var limite = cliente.Limite;
                // Limit minus open titles. A limit of 1000 with 300 open gives 700.
                var limiteDisponivel = cliente.Limite - cliente.ValorTitulosEmAberto;

                //Adiciona valor da venda ao calcular limite disponivel, pois o mesmo ainda esta em aberto quando imprime duplicata
                //Isso apenas é necessário quando a venda não está fechada
                if (venda.Estado != VendaEstadoEnum.FINALIZADA &&
                    venda.Estado != VendaEstadoEnum.PAGA &&
                    venda.Estado != VendaEstadoEnum.TEF_APROVADO)
                {
                    // For a sale not yet finalized, paid or TEF-approved, this client's full share
                    // of the sale is also subtracted. In the example above, 150 more leaves 550.
                    var vendaTotal = VendaBusiness.GetVendaPagamentoValorIntegral(em, venda, cliente.Id.Value);
                    limiteDisponivel -= vendaTotal;
                }

                WriteToLogicalPage($"Limite atual: {limite.FormatDecimal()}", 1, pageWidth);
                WriteToLogicalPage($"Limite disponivel: {limiteDisponivel.FormatDecimal()}", 1, pageWidth);

                PrintSimpleLine();

                WriteToLogicalPage($"Venda PDV: {venda.Id}", 1, pageWidth);

                if (!String.IsNullOrEmpty(nfeModelo))
                    WriteToLogicalPage($"{nfeModelo} Nº: {nfeNumero} - Serie: {nfeSerie}", 1, pageWidth);

                WriteToLogicalPage($"Operador: {venda.Operador.Id} - {venda.Operador.DefaultText.Trim()}", 1, pageWidth);
                // The terminal shown is the local machine's DNS host name, read when the page is
                // built.
                WriteToLogicalPage($"Terminal: {Dns.GetHostName()}", 1, pageWidth);

                // In fuel-station mode the page also lists the vehicle plates and, when positive,
                // the sale discount.
                if (AppConfig.Abastecimento.IsHabilita)
                {
                    var placasVeiculo = VendaBusiness.GetIdentificacaoPlacaVeiculo(em, venda);
                    if (placasVeiculo.Count > 0)
                    {
                        foreach (var item in placasVeiculo)
                            WriteToLogicalPage(item, 1, pageWidth);
                    }

                    if (venda.DescontoRealValorTotal > 0)
                        WriteToLogicalPage($"Valor Desconto: {venda.DescontoRealValorTotal.FormatNumber(2)}", 1, pageWidth);
                }

                // The item table is printed only when the setting asks for products on the
                // duplicate.
                if (AppConfig.Venda.IsImprimirProdutosDplVenda)
                {
                    PrintSimpleLine();

                    WriteToLogicalPage("ITENS DA VENDA", 1, pageWidth, Veltatec.Base.Enums.TextAlignment.Center);

                    PrintSimpleLine();

                    var vendaItem = new Domain.Entities.Operacao.Venda.VendaItemVW();
                    IList<Domain.Entities.Operacao.Venda.VendaItemVW> listaVendaItem = VendaBusiness.GetVendaItemCollection(em, venda, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => vendaItem.Descricao,
                                                                                                                                                                                        () => vendaItem.PrecoUnitarioLiquido,
                                                                                                                                                                                        () => vendaItem.PrecoTotalLiquido,
                                                                                                                                                                                        () => vendaItem.Quantidade));
                    // y is read once per row and reused, so the four columns land on the same
                    // line.
                    int y = printEngine.NextLine;
                    WriteToLogicalPage("Descricao", 1, y, 18);
                    WriteToLogicalPage("Valor", 20, y, 8, Veltatec.Base.Enums.TextAlignment.Right);
                    WriteToLogicalPage("Qtd", 29, y, 6, Veltatec.Base.Enums.TextAlignment.Right);
                    WriteToLogicalPage("Total", 36, y, 12, Veltatec.Base.Enums.TextAlignment.Right);

                    PrintSimpleLine();

                    foreach (var item in listaVendaItem)
                    {
                        y = printEngine.NextLine;

                        String vendaItemDescricao = item.Descricao;
                        String vendaItemValorUnitario = item.PrecoUnitarioLiquido.FormatDecimal();
                        String vendaItemValorTotal = item.PrecoTotalLiquido.FormatDecimal();
                        // Quantity is formatted with up to three decimals.
                        String vendaItemQtd = item.Quantidade.FormatDoubleOrLong(3);

                        WriteToLogicalPage(vendaItemDescricao, 1, y, 18);
                        WriteToLogicalPage(vendaItemValorUnitario, 20, y, 8, Veltatec.Base.Enums.TextAlignment.Right);
                        WriteToLogicalPage(vendaItemQtd, 29, y, 6, Veltatec.Base.Enums.TextAlignment.Right);
                        WriteToLogicalPage(vendaItemValorTotal, 36, y, 12, Veltatec.Base.Enums.TextAlignment.Right);
                    }

                    //Coloca linha em branco
                    WriteToLogicalPage(String.Empty, 1, pageWidth);
                }

                PrintSimpleLine();

                // Names the payment method this page covers, by id and default text.
                WriteToLogicalPage($"* {vendaPagamentoPrazoVO.FormaPagamento.Id} - {vendaPagamentoPrazoVO.FormaPagamento.DefaultText.Trim()} *", 1, pageWidth);

                int titulosYstart = printEngine.NextLine;

                WriteToLogicalPage("Parcela", 1, titulosYstart, 7);
                WriteToLogicalPage("Emissao", 9, titulosYstart, 12);
                WriteToLogicalPage("Vencimento", 22, titulosYstart, 12);
                WriteToLogicalPage("Valor", 35, titulosYstart, 13);

                PrintSimpleLine();

                foreach (var vendaTitulo in listaVendaTitulo)
                {
                    titulosYstart = printEngine.NextLine;

                    // The parcel number is left-padded with zeros to three characters, so "1"
                    // prints as "001" and "12" as "012".
                    var parcela = vendaTitulo.Parcela.FormatInteger().PadLeft(3, '0');
                    var emissao = vendaTitulo.Emissao.FormatDate();
                    var vencimento = vendaTitulo.Vencimento.FormatDate();
                    var valor = vendaTitulo.Valor.FormatNumber(2);

                    WriteToLogicalPage(parcela, 1, titulosYstart, 7);
                    WriteToLogicalPage(emissao, 9, titulosYstart, 12);
                    WriteToLogicalPage(vencimento, 22, titulosYstart, 12);
                    WriteToLogicalPage(valor, 35, titulosYstart, 13);
                }

                PrintSimpleLine();

                WriteToLogicalPage($"Valor Total: {vendaPagamentoPrazoVO.ValorIntegral.FormatNumber(2)}", 1, pageWidth);
                // The total is written out in words and wrapped to page width, possibly over
                // several rows.
                WriteToLogicalPage(vendaPagamentoPrazoVO.ValorIntegral.ToExtenso().Split(pageWidth), 1, pageWidth);
                PrintSimpleLine();

                // Fixed acknowledgment text, with the configured company name on its own row.
                WriteToLogicalPage("Reconheco(emos) a exatidao desta duplicata de", 1, pageWidth);
                WriteToLogicalPage("venda na importancia acima que pagarei(emos) a", 1, pageWidth);
                WriteToLogicalPage(AppConfig.Empresa.Razao, 1, pageWidth);
                WriteToLogicalPage("na praca e vencimento acima citados.", 1, pageWidth);

                //Gera 7 linhas em branco antes da assinatura
                " ".ReplicateLine(printEngine.NextLine, 7, pageWidth);

                PrintSimpleLine();

                WriteToLogicalPage("Assinatura", 1, pageWidth, Veltatec.Base.Enums.TextAlignment.Center);
                #endregion

                // Sends the page's lines to ImprimirRelatorioGerencial, with the same (Int16)1 and
                // false arguments as the e-Pharma coupon.
                ImprimirRelatorioGerencial(printEngine.ToList(), (Int16)1, false);

                // Runs once per payment page, with that payment's client and parcel list.
                ImprimirFinanceiroRelacaoTitulosEmAbertoAposVenda(cliente, listaVendaTitulo);
            }
        }
    }
}
