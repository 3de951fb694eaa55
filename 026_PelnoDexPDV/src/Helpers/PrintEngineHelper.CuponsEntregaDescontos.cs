/*
 * Prints point-of-sale coupons for a sale (one per deposit payment, copies of a delivery slip, and
 * a list of discounted items) and hands cash-register movement and closing prints to a shared
 * overload. Public overloads without an entity manager open one over PdvEntity, dispose it when
 * printing ends, and delegate to the overloads that take IEntityManager. The sale-based methods
 * return silently when the sale is null or has no Id, or when the machine has no installed
 * printer. Each coupon starts with Init(100), is filled through WriteToLogicalPage,
 * PrintSimpleLine and ReplicateLine on the shared static printEngine, and is sent with
 * ImprimirRelatorioGerencial(printEngine.ToList(), ...), so one coupon must be finished and sent
 * before the next Init.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using System;
using System.Drawing.Printing;
using System.Linq;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        /// <summary>
        /// Loads the sale's deposit payments, keeps or drops those tied to a billing origin
        /// depending on isImprimirFaturamento, and prints one deposit coupon per remaining payment
        /// through ImprimirCupomDeposito with its operator, payer description and amount.
        /// </summary>
        private static void ImprimirCupomVendaDeposito(IEntityManager em, VendaVO venda, bool isImprimirFaturamento, Action<string> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            // With no installed printer nothing is printed and no error is raised, so callers
            // cannot tell a skipped print from a done one.
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            var vendaPagamentoVO = new VendaPagamentoVO();

            // The expression list limits which properties are loaded; vendaPagamentoVO is only a
            // template for the lambdas. The loop reads Venda.Operador, DescricaoPagador and Valor,
            // so any new property used below must be added here as well.
            var vendaPagamentoCollection = VendaBusiness.GetVendaPagamentoDepositoCollection(em, venda, ExpressionList.New
                (
                    () => vendaPagamentoVO.Venda.Operador.Nome,
                    () => vendaPagamentoVO.Venda.Operador.Registradora.Id,
                    () => vendaPagamentoVO.Venda.Operador.Registradora.Descricao,
                    () => vendaPagamentoVO.IdOrigemAtendimentoFaturamento,
                    () => vendaPagamentoVO.DescricaoPagador,
                    () => vendaPagamentoVO.Valor
                ));

            // Example: payments A (no IdOrigemAtendimentoFaturamento) and B (origin set) leave
            // only A when the flag is false; with true both are printed.
            if (!isImprimirFaturamento)
                vendaPagamentoCollection = vendaPagamentoCollection.Where(p => string.IsNullOrEmpty(p.IdOrigemAtendimentoFaturamento)).ToArray();

            if (vendaPagamentoCollection.Count > 0)
            {
                // Status is reported before each coupon, so two payments produce two status
                // messages and two coupons.
                foreach (var item in vendaPagamentoCollection)
                {
                    if (onStatus == null) { /* Do Nothing */ } else onStatus("Imprimindo cupom de Despósito");

                    ImprimirCupomDeposito(em, item.Venda.Operador, item.DescricaoPagador, item.Valor);
                }
            }
        }

        /// <summary>
        /// Always passes true, so deposits that came from billing are printed as well.
        /// </summary>
        public static void ImprimirCupomVendaDeposito(VendaVO venda, Action<string> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomVendaDeposito(em, venda, true, onStatus);
            }
        }

        /// <summary>
        /// Passes isReimpressao as true, so every copy printed through this overload carries the
        /// reprint title.
        /// </summary>
        public static void ImprimirCupomVendaControleEntrega(VendaVO venda, Action<string> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomVendaControleEntrega(em, venda, true, onStatus);
            }
        }

        /// <summary>
        /// Builds and prints VendaQtdeViasControleEntrega copies of the delivery slip, with the
        /// sale header, customer address, volumes, products and observation.
        /// </summary>
        public static void ImprimirCupomVendaControleEntrega(IEntityManager em, VendaVO venda, bool isReimpressao, Action<string> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;
            
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;

            var controleEntrega = VendaBusiness.GetControleEntrega(em, venda);
            
            var consumidor = VendaBusiness.GetConsumidorIdentificado(em, venda);

            // A sale without delivery control or without an identified consumer gets no slip.
            if (controleEntrega == null || consumidor == null)
                return;

            var operador = new OperadorVO();

            // The operator is reloaded with only its Id, name and register fields; the template
            // object is replaced by the returned one.
            operador = VendedorBusiness.GetOperadorById(em, venda.Operador.Id, ExpressionList.New
                (
                    () => operador.Id,
                    () => operador.Nome,
                    () => operador.Registradora.Id,
                    () => operador.Registradora.Descricao
                ));
            
            // A configured count of zero or less skips the loop, so no copy is printed.
            var viasControleEntrega = AppConfig.Venda.VendaQtdeViasControleEntrega;

            // Every copy rebuilds the whole page from Init, so each via is sent as its own report;
            // only the title differs between copies.
            for (var via = 1; via <= viasControleEntrega; via++)
            {
                Init(100);

                var colunasTotais = printEngine.PageWidth;

                string tituloPage;

                // Example: via 2 on a reprint gives "CUPOM DE ENTREGA (REIMPRESSAO) - 2º VIA".
                if (isReimpressao)
                    tituloPage = $"CUPOM DE ENTREGA (REIMPRESSAO) - {via}º VIA";

                else
                    tituloPage = $"CUPOM DE ENTREGA - {via}º VIA";

                PrintSimpleLine();

                WriteToLogicalPage(tituloPage, 1, colunasTotais, TextAlignment.Center);

                PrintSimpleLine();

                WriteToLogicalPage($"Venda PDV: {venda.Id}", 1, colunasTotais);
                WriteToLogicalPage($"Data/Hora Venda PDV: {venda.DataHora.FormatDate("dd/MM/yyyy HH:mm")}", 1, colunasTotais);

                // Operator and register lines are written only when the loaded data has an Id.
                if (operador?.Id != null)
                    WriteToLogicalPage($"Operador: {operador.Id} ({operador.DefaultText})", 1, colunasTotais);

                if (operador?.Registradora?.Id != null)
                    WriteToLogicalPage($"Registradora: {operador.Registradora.Id} ({operador.Registradora.DefaultText})", 1, colunasTotais);

                // The terminal shown is the host name of the machine running the print.
                var terminal = System.Net.Dns.GetHostName();

                WriteToLogicalPage($"Terminal: {terminal}", 1, colunasTotais);

                ReplicateLine(" ", printEngine.NextLine, 1, colunasTotais);

                var consumidorNomeRazao = "Nome: " + consumidor.NomeRazao;

                // Long texts are passed through Split with the page width and written as the
                // resulting array of lines.
                var splitFirtLineToUse = Split(consumidorNomeRazao, colunasTotais);


                // The address line is always printed even when empty; the number is appended only
                // when present, as in "Endereco: Rua A, 10".
                var enderecoLine = $"Endereco: {consumidor.Endereco}";

                if (!string.IsNullOrEmpty(consumidor.Numero))
                    enderecoLine += $", {consumidor.Numero}";

                var splitSndLineToUse = Split(enderecoLine, colunasTotais);

                var splitTrdLinesToUse = new string[0];

                if (!string.IsNullOrEmpty(consumidor.Bairro))
                {
                    var trdLine = "Bairro: " + consumidor.Bairro;

                    splitTrdLinesToUse = Split(trdLine, colunasTotais);
                }


                // Optional lines stay null or empty arrays when their data is missing, and the
                // checks below skip them.
                string fnsLine = null;

                if (!string.IsNullOrEmpty(consumidor.Fone))
                    fnsLine = $"Fone: {consumidor.Fone.FormatPhone()}";


                string qttVolumesLine = null;

                if (controleEntrega.QuantidadeCaixas.HasValue)
                    qttVolumesLine = $"Qtde. Volumes: {controleEntrega.QuantidadeCaixas}";
                
                
                var splitVolumesLines = new string[0];

                if (!string.IsNullOrEmpty(controleEntrega.NumerosCaixas))
                {
                    var numbersVolumesLine = "Nr. dos Volumes: " + controleEntrega.NumerosCaixas;

                    splitVolumesLines = Split(numbersVolumesLine, colunasTotais);
                }

                var splitObservationLines = new string[0];

                if (!string.IsNullOrEmpty(controleEntrega.Obs))
                {
                    var observationLine = "Obs: " + controleEntrega.Obs;

                    splitObservationLines = Split(observationLine, colunasTotais);
                }

                // Output order is name, address, neighborhood, phone, volume count and volume
                // numbers; the observation, though prepared here, is written after the products.
                WriteToLogicalPage(splitFirtLineToUse, 1, colunasTotais);
                WriteToLogicalPage(splitSndLineToUse, 1, colunasTotais);

                if (splitTrdLinesToUse.Length > 0)
                    WriteToLogicalPage(splitTrdLinesToUse, 1, colunasTotais);

                if (!string.IsNullOrEmpty(fnsLine))
                    WriteToLogicalPage(fnsLine, 1, colunasTotais);

                if (!string.IsNullOrEmpty(qttVolumesLine))
                    WriteToLogicalPage(qttVolumesLine, 1, colunasTotais);

                if (splitVolumesLines.Length > 0)
                    WriteToLogicalPage(splitVolumesLines, 1, colunasTotais);

                // The item list is queried again on every via because the call sits inside the
                // copy loop.
                var itemCollection = VendaBusiness.GetVendaItensAImprimirCupomEntrega(em, venda);

                if (itemCollection.Count > 0)
                {
                    PrintSimpleLine();

                    WriteToLogicalPage("Produto(s):", 1, colunasTotais);

                    foreach (var item in itemCollection)
                    {
                        // NextLine is read once so quantity and description share a row: quantity
                        // right-aligned from column 1 over 10 columns, description from column 12
                        // over 25.
                        var nextLine = printEngine.NextLine;

                        var itemQtdToUse = item.Quantidade.FormatInteger();

                        WriteToLogicalPage(itemQtdToUse, 1, nextLine, 10, TextAlignment.Right);

                        WriteToLogicalPage(item.Descricao, 12, nextLine, 25);
                    }
                }

                // The separator before the observation appears only when a product list came
                // before it.
                if (splitObservationLines.Length > 0)
                {
                    if (itemCollection.Count > 0)
                        PrintSimpleLine();

                    WriteToLogicalPage(splitObservationLines, 1, colunasTotais);
                }

                // The slip ends with blank rows alternating with full-width dotted rows and a
                // final single-dot row.
                var paddingBottom1StLine = " ";

                ReplicateLine(paddingBottom1StLine, printEngine.NextLine, 2, colunasTotais);

                var paddingBottom2ndLine = Replicate(".", colunasTotais);

                ReplicateLine(paddingBottom2ndLine, printEngine.NextLine, 1, colunasTotais);

                var paddingBottom3StLine = " ";

                ReplicateLine(paddingBottom3StLine, printEngine.NextLine, 2, colunasTotais);

                var paddingBottomTrdLine = Replicate(".", colunasTotais);

                ReplicateLine(paddingBottomTrdLine, printEngine.NextLine, 1, colunasTotais);

                var paddingBottomLastLine = ".";

                ReplicateLine(paddingBottomLastLine, printEngine.NextLine, 1, colunasTotais);

                if (onStatus == null) { /* Do Nothing */ } else onStatus($"Imprimindo cupom de Entrega {via}º via");

                ImprimirRelatorioGerencial(printEngine.ToList(), 1, false);
            }
        }

        /// <summary>
        /// Opens its own entity manager and disposes it after the discount coupon is printed.
        /// </summary>
        public static void ImprimirCupomVendaDemonstrativoDescontos(VendaVO venda, Action<string> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomVendaDemonstrativoDescontos(em, venda, onStatus);
            }
        }

        /// <summary>
        /// Prints a single coupon with the total saved and one row per discounted item showing its
        /// number, description and discount value.
        /// </summary>
        public static void ImprimirCupomVendaDemonstrativoDescontos(IEntityManager em, VendaVO venda, Action<string> onStatus = null)
        {
            if (venda == null || !venda.Id.HasValue)
                return;

            if (PrinterSettings.InstalledPrinters.Count == 0)
                return;
            
            var itemComDescontoCollection = VendaBusiness.GetVendaItensComDescontoEmGeral(em, venda);

            // Returns early when no item has a discount.
            if (itemComDescontoCollection.Count == 0)
                return;

            // Example: item discounts of 1.50 and 2.00 give 3.50 in the header; a total of zero or
            // less prints nothing.
            var valorDescontoTotal = itemComDescontoCollection.Sum(x => x.DescontoValorTotal);

            if (valorDescontoTotal <= 0M)
                return;

            Init(100);

            var colunasTotais = printEngine.PageWidth;

            // The total is formatted as currency with two decimals after the "***VOCE ECONOMIZOU"
            // prefix.
            var valorEconomizadoLine = $"***VOCE ECONOMIZOU {Veltatec.Base.Utils.FormaterUtils.FormatCurrency(valorDescontoTotal, 2)}";

            PrintSimpleLine();

            WriteToLogicalPage(valorEconomizadoLine, 1, colunasTotais);

            var subTituloLine = string.Empty;

            WriteToLogicalPage(subTituloLine, 1, colunasTotais);

            var tituloLine = "ITEM(S) COM DESCONTO";

            WriteToLogicalPage(tituloLine, 1, colunasTotais, TextAlignment.Center);

            PrintSimpleLine();

            // Header cells share one row: Item from column 1, Descricao from column 6, Desconto
            // right-aligned from column 40 over 8 columns.
            var nextLine = printEngine.NextLine;

            WriteToLogicalPage("Item", 1, nextLine, 4);
            WriteToLogicalPage("Descricao", 6, nextLine, 37);
            WriteToLogicalPage("Desconto", 40, nextLine, 8, TextAlignment.Right);

            PrintSimpleLine();

            foreach (var item in itemComDescontoCollection)
            {
                nextLine = printEngine.NextLine;

                var descricaoDescontoSimValor = Veltatec.Base.Utils.FormaterUtils.FormatDecimal(item.DescontoValorTotal);

                // Item Id is zero-padded to three digits, so 7 prints as "007"; description starts
                // at column 5 and the value is right-aligned at column 40.
                WriteToLogicalPage(item.Id.FormatInteger().PadLeftZero(3), 1, nextLine, 3);
                WriteToLogicalPage(item.Descricao, 5, nextLine, 37);
                WriteToLogicalPage(descricaoDescontoSimValor, 40, nextLine, 8, TextAlignment.Right);
            }

            var paddingBottomLine = string.Empty;

            WriteToLogicalPage(paddingBottomLine, 1, colunasTotais);

            if (onStatus == null) { /* Do Nothing */ } else onStatus("Imprimindo cupom de Item(s) c/ Desconto(s)");

            ImprimirRelatorioGerencial(printEngine.ToList(), 1, false);
        }

        /// <summary>
        /// Loads the register launches for the opening and prints the movement report for an
        /// attendant, passing a typed null supervisor to pick the shared overload.
        /// </summary>
        public static void ImprimirFinanceiroRegistradoraMovimentacao(FinanceiroRegistradoraAberturaVO abertura,
                                                                     RegistradoraMovimentacaoTipoImpressaoEnum tipoImpressao,
                                                                     VendedorVO frentista,
                                                                     bool showDialog = false)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var registradoraLancamentoCollection = FinanceiroRegistradoraMovimentoBusiness.GetRegistradoraLancamentoCollection(em, abertura);

                ImprimirFinanceiroRegistradoraMovimentacao(em, abertura, (SupervisorVO)null, registradoraLancamentoCollection, tipoImpressao, frentista, showDialog);
            }
        }

        /// <summary>
        /// Same loading as the movement print, but for closing: passes the supervisor and a typed
        /// null attendant to the shared overload.
        /// </summary>
        public static void ImprimirFinanceiroRegistradoraEncerramento(FinanceiroRegistradoraAberturaVO abertura,
                                                                      SupervisorVO supervisor,
                                                                      RegistradoraMovimentacaoTipoImpressaoEnum tipoImpressao,
                                                                      bool showDialog = false)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var registradoraLancamentoCollection = FinanceiroRegistradoraMovimentoBusiness.GetRegistradoraLancamentoCollection(em, abertura);

                ImprimirFinanceiroRegistradoraMovimentacao(em, abertura, supervisor, registradoraLancamentoCollection, tipoImpressao, (VendedorVO)null, showDialog);
            }
        }
    }
}
