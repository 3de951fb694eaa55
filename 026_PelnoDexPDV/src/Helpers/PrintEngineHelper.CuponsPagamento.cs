/*
 * Prints the non-fiscal slips (cupons) for a sale's contra-vale, boleto, credit and Pix payments.
 * Each public method checks the sale, opens an entity manager that lasts only for the call, and
 * hands it to a private overload. The overload returns quietly when the machine has no installed
 * printer, queries one kind of payment, and skips payments for which
 * VendaBusiness.ContemVendaPagamentoParcela is false (Pix is the exception). Contra-vale and
 * credit slips are written line by line into the shared printEngine, after Init(100), and then
 * sent to a print call. Boleto, Pix and the second credit path hand each payment to a separate
 * ImprimirCupom* method. The onStatus callback is optional and is raised just before each print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Net.NetworkInformation;
using Veltatec.Base.Enums;
using Veltatec.Base.Printer;
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Util.Lib.Windows;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        /// <summary>
        /// ImprimirCupomVendaContraVale
        /// </summary>
        /// <param name="venda"></param>
        /// <param name="onStatus"></param>
        public static void ImprimirCupomVendaContraVale(VendaVO venda, Action<string> onStatus = null)
        {
            // A null sale, or a sale with no Id, prints nothing and does not create an entity
            // manager.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            // The using block disposes the entity manager after the private overload returns, and
            // also if it throws, so no connection outlives the print.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomVendaContraVale(em, venda, onStatus);
            }
        }

        /// <summary>
        /// ImprimirCupomVendaContraVale
        /// </summary>
        private static void ImprimirCupomVendaContraVale(IEntityManager em, VendaVO venda, Action<string> onStatus = null)
        {
            // The check is repeated because the private overload relies on venda.Id for every
            // query below.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            // PrinterSettings.InstalledPrinters lists the printers installed on this Windows
            // machine. If there are none, the method returns before any query runs, and the caller
            // gets no error or status message.
            Boolean hasPrinter = PrinterSettings.InstalledPrinters.Count > 0;

            if (!hasPrinter)
            {
                return;
            }

            #region Comandos Impressora

            // Runs once, before any payment is read. Every contra-vale slip in the loop below is
            // written into printEngine after this single call.
            Init(100);

            #endregion

            #region Busca Venda Pagamento

            VendaPagamentoVO vendaPagamentoVO = new VendaPagamentoVO();
            // The lambdas over the throwaway vendaPagamentoVO only name the properties the query
            // should fill; the instance itself is never read again.
            IList<VendaPagamentoVO> vendaPagamentoTrocoCollection = VendaBusiness.GetVendaPagamentoTrocoValeCollection(em, venda, ExpressionList.New(
                () => vendaPagamentoVO.Id,
                () => vendaPagamentoVO.Venda.Id,
                () => vendaPagamentoVO.Venda.Estado,
                () => vendaPagamentoVO.Venda.DataHora,
                () => vendaPagamentoVO.Venda.NumCOO,
                () => vendaPagamentoVO.Cliente.NomeRazao,
                () => vendaPagamentoVO.Venda.Operador.Nome,
                () => vendaPagamentoVO.FormaPagamento.Id,
                () => vendaPagamentoVO.FormaPagamento.Descricao,
                () => vendaPagamentoVO.FormaPagamento.MeioPagamento,
                () => vendaPagamentoVO.Valor,
                () => vendaPagamentoVO.ValorIntegral,
                () => vendaPagamentoVO.IdOrigemControle)
            );

            // A sale with no troco-vale payments prints nothing.
            if (vendaPagamentoTrocoCollection.Count == 0)
            {
                return;
            }

            #endregion

            // Each payment gets its own layout and its own DeviceBusiness print call, so a sale
            // with two vale payments produces two slips.
            foreach (VendaPagamentoVO vendaPagamento in vendaPagamentoTrocoCollection)
            {
                #region Verifica se Venda Pagamento contém uma Venda Pagamento Parcela - IMPORTANTE

                // A payment for which VendaBusiness.ContemVendaPagamentoParcela reports false is
                // skipped entirely, with no status message and no print.
                if (!VendaBusiness.ContemVendaPagamentoParcela(em, vendaPagamento))
                {
                    continue;
                }

                #endregion

                #region Busca Valor de Pagamento

                // Valor is the amount printed as "Valor Pagamento". ValorIntegral below is
                // compared against it to pick where the vale amounts come from.
                Decimal valorPagamento = vendaPagamento.Valor;

                #endregion

                #region Busca Valor Disponível Vale no Sistema Gestor

                Decimal valorOrigem = 0;
                Decimal valorVale = 0;
                // The amount already used is looked up from the sale argument and the payment's
                // IdOrigemControle. It feeds only the second branch below.
                Decimal valorValeUtilizado = VendaBusiness.GetValeValorUtilizado(venda, vendaPagamento.IdOrigemControle);

                // When ValorIntegral and Valor differ, both printed amounts come from the payment
                // itself. For example, ValorIntegral 100 and Valor 60 give Valor Origem 100 and
                // Valor Vale 40.
                if (vendaPagamento.ValorIntegral != vendaPagamento.Valor)
                {
                    valorOrigem = vendaPagamento.ValorIntegral;
                    valorVale = vendaPagamento.ValorIntegral - vendaPagamento.Valor;
                }
                else
                {
                    // When the two are equal, the balance comes from
                    // VendaHelper.GetValeSaldoNoSistemaGestor for IdOrigemControle instead.
                    // Example: a balance of 80 with 30 already used.
                    valorOrigem = VendaHelper.GetValeSaldoNoSistemaGestor(vendaPagamento.IdOrigemControle);
                    valorVale = valorOrigem;

                    // For a cancelled sale the used part is subtracted from the vale (80 - 30 =
                    // 50) and Valor Origem stays 80.
                    if (vendaPagamento.Venda.Estado == VendaEstadoEnum.Cancelada)
                    {
                        valorVale = valorOrigem - valorValeUtilizado;
                    }
                    else
                    {
                        // For a sale that is not cancelled, the vale stays at the balance (80) and
                        // the used part is added back to the origin (80 + 30 = 110).
                        valorOrigem = valorOrigem + valorValeUtilizado;
                    }
                }

                #endregion

                #region Busca Títulos Origem Utilizados e Gera Cupom da Venda Pagamento

                // The width is read from printEngine for each payment and used for every line and
                // split in this slip.
                int pageWidth = printEngine.PageWidth;

                FinanceiroMeioPagamentoVO financeiroMeioPagamento = vendaPagamento.FormaPagamento.MeioPagamento;

                // A HashSet means two card or cheque rows that yield the same title print only
                // once under "Doc(s) Origem".
                HashSet<String> titulosOrigem = new HashSet<String>();

                // Titles are built only for card or cheque payment methods. For any other method,
                // titulosOrigem stays empty and the "Doc(s) Origem" block is left out.
                if (financeiroMeioPagamento.Cartao)
                {
                    VendaPagamentoCartaoVO vendaPagamentoCartao = new VendaPagamentoCartaoVO();

                    IList<VendaPagamentoCartaoVO> vendaPagamentoCartaoCollection = VendaBusiness.GetVendaPagamentoCartaoCollection(em, vendaPagamento, ExpressionList.New(
                         () => vendaPagamentoCartao.NrDoc,
                         () => vendaPagamentoCartao.NrAutorizacao)
                    );

                    // Card rows with neither NrDoc nor NrAutorizacao are dropped here. The result
                    // is rebound as an array, which still satisfies IList.
                    vendaPagamentoCartaoCollection = vendaPagamentoCartaoCollection
                        .Where(p => (!String.IsNullOrEmpty(p.NrDoc) ||
                                     !String.IsNullOrEmpty(p.NrAutorizacao)))
                        .ToArray();

                    foreach (VendaPagamentoCartaoVO vendaPagamentoCartaoItem in vendaPagamentoCartaoCollection)
                    {
                        // The title is built by appending only the parts that are present, for
                        // example "DOC: 123 AUT: 9".
                        String tituloOrigem = String.Empty;

                        if (!String.IsNullOrEmpty(vendaPagamentoCartaoItem.NrDoc))
                        {
                            tituloOrigem += "DOC: " + vendaPagamentoCartaoItem.NrDoc;
                        }

                        if (!String.IsNullOrEmpty(vendaPagamentoCartaoItem.NrAutorizacao))
                        {
                            tituloOrigem += " AUT: " + vendaPagamentoCartaoItem.NrAutorizacao;
                        }

                        // Removes the leading space left when only the authorisation is present: "
                        // AUT: 9" becomes "AUT: 9".
                        tituloOrigem = tituloOrigem.TrimStart();

                        if (!String.IsNullOrEmpty(tituloOrigem))
                        {
                            titulosOrigem.Add(tituloOrigem);
                        }
                    }
                }
                else if (financeiroMeioPagamento.Cheque)
                {
                    // Cheque rows request the bank Id, branch, account and cheque number; these
                    // are the only parts used in the title.
                    VendaPagamentoChequeParcelaVO vendaPagamentoChequeParcela = new VendaPagamentoChequeParcelaVO();

                    IList<VendaPagamentoChequeParcelaVO> vendaPagamentoChequeParcelaCollection = VendaBusiness.GetVendaPagamentoChequeParcelaCollection(em, vendaPagamento, ExpressionList.New(
                        () => vendaPagamentoChequeParcela.Banco.Id,
                        () => vendaPagamentoChequeParcela.Agencia,
                        () => vendaPagamentoChequeParcela.NumeroConta,
                        () => vendaPagamentoChequeParcela.NumeroCheque)
                    );

                    // A cheque row is kept if it has a bank or any non-empty branch, account or
                    // cheque number.
                    vendaPagamentoChequeParcelaCollection = vendaPagamentoChequeParcelaCollection
                        .Where(p => ((p.Banco != null ||
                        !String.IsNullOrEmpty(p.Agencia) ||
                        !String.IsNullOrEmpty(p.NumeroConta)) ||
                        !String.IsNullOrEmpty(p.NumeroCheque)))
                        .ToArray();

                    foreach (VendaPagamentoChequeParcelaVO vendaPagamentoChequeParcelaItem in vendaPagamentoChequeParcelaCollection)
                    {
                        String tituloOrigem = String.Empty;

                        // A bank contributes "BCO: " plus its Id, so a row with bank 1 and agência
                        // 0001 yields "BCO: 1 AG: 0001".
                        if (vendaPagamentoChequeParcelaItem.Banco != null)
                        {
                            tituloOrigem += String.Format("BCO: {0}", vendaPagamentoChequeParcelaItem.Banco.Id);
                        }

                        if (!String.IsNullOrEmpty(vendaPagamentoChequeParcelaItem.Agencia))
                        {
                            tituloOrigem += " AG: " + vendaPagamentoChequeParcelaItem.Agencia;
                        }

                        if (!String.IsNullOrEmpty(vendaPagamentoChequeParcelaItem.NumeroConta))
                        {
                            tituloOrigem += " CC: " + vendaPagamentoChequeParcelaItem.NumeroConta;
                        }

                        if (!String.IsNullOrEmpty(vendaPagamentoChequeParcelaItem.NumeroCheque))
                        {
                            tituloOrigem += " CH: " + vendaPagamentoChequeParcelaItem.NumeroCheque;
                        }

                        // Without a bank the title starts with " AG: ..."; trimming the start
                        // gives "AG: ...".
                        tituloOrigem = tituloOrigem.TrimStart();

                        if (!String.IsNullOrEmpty(tituloOrigem))
                        {
                            titulosOrigem.Add(tituloOrigem);
                        }
                    }
                }

                #region Cria Cupom

                // Header lines for date, PDV sale Id and payment form. Each is written with 1 and
                // pageWidth, the arguments every line in this file uses.
                WriteToLogicalPage(String.Concat("Data: ", FormaterUtils.FormatDate(vendaPagamento.Venda.DataHora)), 1, pageWidth);
                WriteToLogicalPage(String.Format("Venda PDV: {0}", vendaPagamento.Venda.Id), 1, pageWidth);
                WriteToLogicalPage(String.Format("Forma Pgto: {0} ({1})", vendaPagamento.FormaPagamento.Id, vendaPagamento.FormaPagamento.DefaultText), 1, pageWidth);

                // The "Doc(s) Origem" heading is printed only when at least one card or cheque
                // title was built.
                if (titulosOrigem.Count > 0)
                {
                    WriteToLogicalPage("Doc(s) Origem:", 1, pageWidth);

                    foreach (String titulo in titulosOrigem)
                    {
                        // Each title is trimmed again and prefixed with " * " so it prints as a
                        // bullet under the heading.
                        WriteToLogicalPage(String.Concat(" * ", titulo.Trim()), 1, pageWidth);
                    }
                }

                // The client line is optional: it is printed only when the payment carries a
                // Cliente.
                if (vendaPagamento.Cliente != null)
                {
                    WriteToLogicalPage(String.Format("Cliente: {0} ({1})", vendaPagamento.Cliente.Id, vendaPagamento.Cliente.DefaultText), 1, pageWidth);
                }

                // All three amounts are formatted with FormaterUtils.FormatNumber(value, 2, 0,
                // true), the same arguments used for every amount in this file.
                WriteToLogicalPage(String.Concat("Valor Origem: ", FormaterUtils.FormatNumber(valorOrigem, 2, 0, true)), 1, pageWidth);
                WriteToLogicalPage(String.Concat("Valor Pagamento: ", FormaterUtils.FormatNumber(valorPagamento, 2, 0, true)), 1, pageWidth);
                WriteToLogicalPage(String.Concat("Valor Vale: ", FormaterUtils.FormatNumber(valorVale, 2, 0, true)), 1, pageWidth);
                PrintSimpleLine();
                // The string NumericUtils.ToExtenso returns for the vale amount is broken to the
                // page width by Split, then framed by the separator lines above and below.
                WriteToLogicalPage(Split(NumericUtils.ToExtenso(valorVale), pageWidth), 1, pageWidth);
                PrintSimpleLine();

                // Space-text padding written at printEngine.NextLine separates the amount block
                // from the centred operator footer. The credit layouts below end the same way.
                ReplicateLine(" ", printEngine.NextLine, 5, pageWidth, 0);
                PrintSimpleLine();

                WriteToLogicalPage(String.Concat("Operador: ", vendaPagamento.Venda.Operador.DefaultText), 1, pageWidth, TextAlignment.Center);

                // The status message goes out after the layout is complete and before the print
                // call.
                if (onStatus != null)
                {
                    onStatus("Imprimindo cupom de Vale");
                }

                #endregion

                #endregion

                #region Imprime na Impressora

                // The text of every line printEngine holds is passed to
                // DeviceBusiness.ImprimirCupomVendaPDV with false, once per payment, inside the
                // loop.
                DeviceBusiness.ImprimirCupomVendaPDV(em, ToText(printEngine.ToList()), false);

                #endregion
            }
        }

        /// <summary>
        /// ImprimirCupomVendaBoleto
        /// </summary>
        /// <param name="venda"></param>
        /// <param name="onStatus">Callback para quando imprimir boleto</param>
        public static void ImprimirCupomVendaBoleto(VendaVO venda, Action<string> onStatus = null)
        {
            // As with the contra-vale entry, an empty sale returns before an entity manager is
            // created.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            // The entity manager is disposed once all boleto slips for the sale have been printed.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomVendaBoleto(em, venda, onStatus);
            }
        }

        /// <summary>
        /// ImprimirCupomVendaBoleto
        /// </summary>
        /// <param name="venda"></param>
        private static void ImprimirCupomVendaBoleto(IEntityManager em, VendaVO venda, Action<string> onStatus = null)
        {
            // Unlike the contra-vale and credit overloads, this one never calls Init and writes no
            // lines itself.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            #region Verificacao da Impressora

            Boolean hasPrinter = PrinterSettings.InstalledPrinters.Count > 0;

            if (!hasPrinter)
            {
                return;
            }

            #endregion

            #region Busca Venda Pagamento Boleto

            VendaPagamentoVO vendaPagamentoVO = new VendaPagamentoVO();

            // Only the payment Id, sale Id, payment form, operator with its register Id, and
            // ValorIntegral are requested. The operator and ValorIntegral are the values passed on
            // for each payment.
            IList<VendaPagamentoVO> vendaPagamentoBoletoCollection = VendaBusiness.GetVendaPagamentoBoletoCollection(em, venda, ExpressionList.New(
                () => vendaPagamentoVO.Id,
                () => vendaPagamentoVO.Venda.Id,
                () => vendaPagamentoVO.FormaPagamento.Id,
                () => vendaPagamentoVO.Venda.Operador.Id,
                () => vendaPagamentoVO.Venda.Operador.Registradora.Id,
                () => vendaPagamentoVO.ValorIntegral)
            );

            if (vendaPagamentoBoletoCollection.Count == 0)
            {
                return;
            }

            #endregion

            // Each qualifying boleto payment produces one ImprimirCupomBoleto call.
            foreach (VendaPagamentoVO vendaPagamento in vendaPagamentoBoletoCollection)
            {
                #region Verifica se Venda Pagamento contém uma Venda Pagamento Parcela - IMPORTANTE

                // Payments without a parcela are skipped before any status message is raised.
                if (!VendaBusiness.ContemVendaPagamentoParcela(em, vendaPagamento))
                {
                    continue;
                }

                #endregion


                if (onStatus != null)
                {
                    onStatus("Imprimindo cupom de Boleto");
                }

                // Only the operator and ValorIntegral reach the slip, so its layout lives entirely
                // in ImprimirCupomBoleto.
                ImprimirCupomBoleto(em, vendaPagamento.Venda.Operador, vendaPagamento.ValorIntegral);
            }
        }

        #region ImprimirCupomVendaCredito

        /// <summary>
        /// ImprimirCupomVendaCredito
        /// </summary>
        /// <param name="venda"></param>
        public static void ImprimirCupomVendaCredito(VendaVO venda, Action<string> onStatus = null)
        {
            // An empty sale returns at once; otherwise a scoped entity manager serves both credit
            // passes below.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ImprimirCupomVendaCredito(em, venda, onStatus);
            }
        }

        /// <summary>
        /// ImprimirCupomVendaCredito
        /// </summary>
        /// <param name="venda"></param>
        private static void ImprimirCupomVendaCredito(IEntityManager em, VendaVO venda, Action<string> onStatus = null)
        {
            // The method makes two passes over the same sale: first troco-credit payments, then
            // credit payments.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            #region Descarta Venda com Comanda

            // When VendaBusiness.IsPreVendaGerada is true, nothing is printed here; the Pix
            // overload returns the same way. The check runs before the printer check.
            if (VendaBusiness.IsPreVendaGerada(venda))
            {
                return;
            }

            #endregion

            #region Verifica Impressora

            Boolean hasPrinter = PrinterSettings.InstalledPrinters.Count > 0;

            if (!hasPrinter)
            {
                return;
            }

            #endregion

            #region Comandos Impressora

            // Init runs once for both passes, so every slip written in the two loops below follows
            // this single call.
            Init(100);

            #endregion

            #region Busca Venda Pagamento Crédito de Troco

            VendaPagamentoVO vendaPagamentoVO = new VendaPagamentoVO();

            // This query fills Valor and ValorIntegral, whose difference is the printed credit.
            IList<VendaPagamentoVO> vendaPagamentoTrocoCreditoAReceberCollection = VendaBusiness.GetVendaPagamentoTrocoCreditoCollection(em, venda, ExpressionList.New(
                () => vendaPagamentoVO.Id,
                () => vendaPagamentoVO.Venda.Id,
                () => vendaPagamentoVO.FormaPagamento.Id,
                () => vendaPagamentoVO.Venda.Operador.Nome,
                () => vendaPagamentoVO.Venda.DataHora,
                () => vendaPagamentoVO.Venda.NumCOO,
                () => vendaPagamentoVO.Cliente.NomeRazao,
                () => vendaPagamentoVO.Valor,
                () => vendaPagamentoVO.ValorIntegral)
            );

            #endregion

            #region Cria Impressão Para Crédito de Troco

            // An empty result skips this pass; the second pass below still runs.
            if (vendaPagamentoTrocoCreditoAReceberCollection.Count > 0)
            {
                foreach (VendaPagamentoVO vendaPagamento in vendaPagamentoTrocoCreditoAReceberCollection)
                {
                    #region Verifica se Venda Pagamento contém uma Venda Pagamento Parcela - IMPORTANTE

                    // Payments without a parcela are dropped before any line is written for them.
                    if (!VendaBusiness.ContemVendaPagamentoParcela(em, vendaPagamento))
                    {
                        continue;
                    }

                    #endregion

                    Double? numeroVenda = vendaPagamento.Venda.Id;
                    DateTime dataHoraVenda = vendaPagamento.Venda.DataHora;

                    ClienteVO cliente = vendaPagamento.Cliente;

                    // Valor is printed as the origin sale amount and ValorIntegral as the amount
                    // paid. For example, 120 and 150 give a credit of 30.
                    Decimal valorVendaOriginal = vendaPagamento.Valor;
                    Decimal valorPagamento = vendaPagamento.ValorIntegral;
                    Decimal valorCredito = valorPagamento - valorVendaOriginal;

                    #region Imprime na Impressora

                    int pageWidth = printEngine.PageWidth;

                    // The layout opens with a centred "CUPOM DE CREDITO" title between two
                    // separator lines.
                    PrintSimpleLine();

                    WriteToLogicalPage("CUPOM DE CREDITO", 1, pageWidth, TextAlignment.Center);

                    PrintSimpleLine();

                    WriteToLogicalPage(String.Concat("Data: ", FormaterUtils.FormatDate(dataHoraVenda)), 1, pageWidth);

                    // Client Id and DefaultText are joined with " - " here, while the contra-vale
                    // slip uses parentheses.
                    WriteToLogicalPage(String.Format("Cliente: {0} - {1}", cliente.Id, cliente.DefaultText), 1, pageWidth);

                    WriteToLogicalPage(String.Format("Venda PDV Origem: {0}", numeroVenda), 1, pageWidth);
                    WriteToLogicalPage(String.Concat("Valor Venda PDV Origem: ", FormaterUtils.FormatNumber(valorVendaOriginal, 2, 0, true)), 1, pageWidth);
                    WriteToLogicalPage(String.Concat("Valor Pagamento: ", FormaterUtils.FormatNumber(valorPagamento, 2, 0, true)), 1, pageWidth);
                    WriteToLogicalPage(String.Concat("Valor Credito: ", FormaterUtils.FormatNumber(valorCredito, 2, 0, true)), 1, pageWidth);

                    PrintSimpleLine();

                    // The ToExtenso text of the credit is split to the page width, as the vale
                    // amount is on the contra-vale slip.
                    WriteToLogicalPage(Split(NumericUtils.ToExtenso(valorCredito), pageWidth), 1, pageWidth);

                    PrintSimpleLine();

                    // Space padding followed by a separator sits above the centred operator line.
                    ReplicateLine(" ", printEngine.NextLine, 5, pageWidth, 0);
                    PrintSimpleLine();

                    WriteToLogicalPage(String.Concat("Operador: ", vendaPagamento.Venda.Operador.DefaultText), 1, pageWidth, TextAlignment.Center);

                    if (onStatus != null)
                    {
                        onStatus("Imprimindo cupom de Crédito");
                    }

                    // The lines accumulated in printEngine are sent through
                    // ImprimirRelatorioGerencial, once per troco-credit payment.
                    ImprimirRelatorioGerencial(printEngine.ToList());

                    #endregion
                }
            }

            #endregion

            #region Busca Venda Pagamento Crédito

            VendaPagamentoVO vendaPagamentoVO2 = new VendaPagamentoVO();

            // The second query also fills the sale state, Cliente.Credito and the operator's
            // register, which the cancelled-sale rule and ImprimirCupomCredito use.
            IList<VendaPagamentoVO> vendaPagamentoCreditoAReceberCollection = VendaBusiness.GetVendaPagamentoCreditoCollection(em, venda, ExpressionList.New(
                () => vendaPagamentoVO2.Id,
                () => vendaPagamentoVO2.Venda.Id,
                () => vendaPagamentoVO2.FormaPagamento.Id,
                () => vendaPagamentoVO2.Venda.Operador.Nome,
                () => vendaPagamentoVO2.Venda.Operador.Registradora.Id,
                () => vendaPagamentoVO2.Venda.Operador.Registradora.Descricao,
                () => vendaPagamentoVO2.Venda.DataHora,
                () => vendaPagamentoVO2.Venda.NumCOO,
                () => vendaPagamentoVO2.Venda.Estado,
                () => vendaPagamentoVO2.Cliente.NomeRazao,
                () => vendaPagamentoVO2.Cliente.Credito,
                () => vendaPagamentoVO2.Valor,
                () => vendaPagamentoVO2.ValorIntegral)
            );

            #endregion

            #region Cria Impressão Para Crédito

            if (vendaPagamentoCreditoAReceberCollection.Count > 0)
            {
                foreach (VendaPagamentoVO vendaPagamento in vendaPagamentoCreditoAReceberCollection)
                {
                    // Payments without a client are skipped first, because every later step reads
                    // cliente.Credito, Id and DefaultText.
                    ClienteVO cliente = vendaPagamento.Cliente;

                    if (cliente == null)
                    {
                        continue;
                    }

                    #region Verifica se Venda Pagamento contém uma Venda Pagamento Parcela - IMPORTANTE

                    // A client payment without a parcela is skipped before either print happens.
                    if (!VendaBusiness.ContemVendaPagamentoParcela(em, vendaPagamento))
                    {
                        continue;
                    }

                    #endregion

                    #region Imprime

                    // Each payment here raises "Imprimindo cupom de Crédito" twice: once before
                    // ImprimirCupomCredito and once before the report print below.
                    if (onStatus != null)
                    {
                        onStatus("Imprimindo cupom de Crédito");
                    }

                    // ImprimirCupomCredito is called with the operator and ValorIntegral before
                    // this method writes its own credit layout, so each payment leads to two print
                    // calls.
                    ImprimirCupomCredito(em, vendaPagamento.Venda.Operador, vendaPagamento.ValorIntegral);

                    #endregion

                    Double? numeroVenda = vendaPagamento.Venda.Id;
                    DateTime dataHoraVenda = vendaPagamento.Venda.DataHora;
                    Decimal valorPagamento = vendaPagamento.ValorIntegral;
                    // For a sale that is not cancelled, the printed "Valor Credito Atual" is the
                    // client's Credito as loaded.
                    Decimal valorCreditoAtualCliente = cliente.Credito;

                    if (vendaPagamento.Venda.Estado == VendaEstadoEnum.Cancelada)
                    {
                        // For a cancelled sale, the payment is taken off the client's credit and
                        // the result is floored at zero. A credit of 200 with a payment of 50
                        // prints 150; a credit of 40 with a payment of 50 prints 0.
                        valorCreditoAtualCliente = (cliente.Credito - valorPagamento) > 0 ? (cliente.Credito - valorPagamento) : 0;
                    }

                    #region Imprime na Impressora

                    int pageWidth = printEngine.PageWidth;

                    PrintSimpleLine();

                    WriteToLogicalPage("CUPOM DE CREDITO", 1, pageWidth, TextAlignment.Center);

                    PrintSimpleLine();

                    WriteToLogicalPage(String.Concat("Data: ", FormaterUtils.FormatDate(dataHoraVenda)), 1, pageWidth);

                    WriteToLogicalPage(String.Format("Cliente: {0} - {1}", cliente.Id, cliente.DefaultText), 1, pageWidth);

                    WriteToLogicalPage(String.Format("Venda PDV Origem: {0}", numeroVenda), 1, pageWidth);
                    WriteToLogicalPage(String.Concat("Valor Pagamento: ", FormaterUtils.FormatNumber(valorPagamento, 2, 0, true)), 1, pageWidth);
                    WriteToLogicalPage(String.Concat("Valor Credito Atual: ", FormaterUtils.FormatNumber(valorCreditoAtualCliente, 2, 0, true)), 1, pageWidth);

                    // When the current credit is zero, the ToExtenso block and its two separators
                    // are left out, and the slip goes straight to the padding.
                    if (valorCreditoAtualCliente > 0)
                    {
                        PrintSimpleLine();

                        WriteToLogicalPage(Split(NumericUtils.ToExtenso(valorCreditoAtualCliente), pageWidth), 1, pageWidth);

                        PrintSimpleLine();
                    }

                    // The footer is the same as on the troco-credit slip: padding, a separator,
                    // then the centred operator name.
                    ReplicateLine(" ", printEngine.NextLine, 5, pageWidth, 0);
                    PrintSimpleLine();

                    WriteToLogicalPage(String.Concat("Operador: ", vendaPagamento.Venda.Operador.DefaultText), 1, pageWidth, TextAlignment.Center);

                    if (onStatus != null)
                    {
                        onStatus("Imprimindo cupom de Crédito");
                    }

                    // As in the first pass, the current printEngine lines are printed once per
                    // payment through ImprimirRelatorioGerencial.
                    ImprimirRelatorioGerencial(printEngine.ToList());

                    #endregion
                }
            }

            #endregion
        }

        #endregion


        #region ImprimirCupomVendaPix

        /// <summary>
        /// ImprimirCupomVendaPix - Imprime o cupom não fiscal
        /// </summary>
        /// <param name="venda"></param>
        /// <param name="isImprimirFaturamento">Parâmetro que indica que deve ser impresso venda a faturar</param>
        private static void ImprimirCupomVendaPix(IEntityManager em, VendaVO venda, Boolean isImprimirFaturamento, Action<string> onStatus = null)
        {
            // isImprimirFaturamento decides whether Pix payments linked to a billing origin are
            // printed as well.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            #region Descarta Venda com Comanda

            // When IsPreVendaGerada is true, no Pix slip is printed, matching the credit overload.
            if (VendaBusiness.IsPreVendaGerada(venda))
            {
                return;
            }

            #endregion

            #region Verificacao da Impressora

            Boolean hasPrinter = PrinterSettings.InstalledPrinters.Count > 0;

            if (!hasPrinter)
            {
                return;
            }

            #endregion

            #region Busca Venda Pagamento PIX

            VendaPagamentoPixVW vendaPagamentoVO = new VendaPagamentoPixVW();

            // The properties to fill are named over a VendaPagamentoPixVW instance, while the
            // results are typed as VendaPagamentoVO.
            IList<VendaPagamentoVO> vendaPagamentoPixCollection = VendaBusiness.GetVendaPagamentoPixCollection(em, venda, ExpressionList.New(
                () => vendaPagamentoVO.Venda.Operador.Nome,
                () => vendaPagamentoVO.Venda.Operador.Registradora.Id,
                () => vendaPagamentoVO.Venda.Operador.Registradora.Descricao,
                () => vendaPagamentoVO.IdOrigemAtendimentoFaturamento,
                () => vendaPagamentoVO.DescricaoPagador,
                () => vendaPagamentoVO.Valor,
                () => vendaPagamentoVO.IdePix)
            );

            // With the flag false, only payments whose IdOrigemAtendimentoFaturamento is null or
            // empty are kept; a payment with "A1" would be dropped. The public overload passes
            // true, so from there every Pix payment is kept.
            if (!isImprimirFaturamento)
            {
                vendaPagamentoPixCollection = vendaPagamentoPixCollection
                    .Where(p => String.IsNullOrEmpty(p.IdOrigemAtendimentoFaturamento))
                    .ToArray();
            }

            #endregion            

            if (vendaPagamentoPixCollection.Count > 0)
            {
                // Unlike the other loops in this file, there is no parcela check and no Init: each
                // Pix payment goes straight to ImprimirCupomPix.
                foreach (VendaPagamentoVO vendaPagamento in vendaPagamentoPixCollection)
                {
                    if (onStatus != null)
                    {
                        onStatus("Imprimindo cupom de Pix");
                    }

                    // The whole payment and the entity manager are handed on, so that method
                    // builds the Pix slip from the loaded properties.
                    ImprimirCupomPix(em, vendaPagamento);
                }
            }
        }

        /// <summary>
        /// ImprimirCupomVendaPix
        /// </summary>
        /// <param name="venda"></param>
        public static void ImprimirCupomVendaPix(VendaVO venda, Action<string> onStatus = null)
        {
            // An empty sale returns before the entity manager is created.
            if (venda == null || venda.Id == null)
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // Passes true for isImprimirFaturamento, so Pix payments tied to a billing origin
                // are printed too.
                ImprimirCupomVendaPix(em, venda, true, onStatus);
            }
        }

        #endregion
    }
}
