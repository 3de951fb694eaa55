using Veltatec.Base;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Integrator.Lib;
using FastReport;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Promocao;
using PelnoDex.PDV.Business.Models.Operacoes.Venda;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Model.Models;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ZXing;
using ZXing.Common;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        #region Movimentacao da Regitradora

        /// <summary>
        /// Metodo para impressao da movimentacacao da registradora
        /// </summary>
        /// <param name="em">Gerenciador de entidades</param>
        /// <param name="abertura">Abertura da registradora</param>
        /// <param name="lancamentoCollection">Lancamentos de entradas e saidas</param>
        /// <param name="tipoImpressao">Tipo de impressao</param>
        /// <param name="showDialog">Mensagem de impressao</param>
        private static void ImprimirFinanceiroRegistradoraMovimentacao(
            IEntityManager em,
            FinanceiroRegistradoraAberturaVO abertura,
            SupervisorVO supervisor,
            IList<FinanceiroRegistradoraLancamentoVW> lancamentoCollection,
            RegistradoraMovimentacaoTipoImpressaoEnum tipoImpressao,
            VendedorVO frentista,
            bool showDialog = false)
        {
            // Resets the shared print engine before any line is written, so the report never
            // carries lines from an earlier print. The argument is passed through as is.
            Init(5000);
            double aberturaId = abertura.Id.Value;
            FinanceiroRegistradoraVO registradora = abertura.Registradora;
            OperadorVO operador = abertura.Operador;
            DateTime dataHoraAbertura = abertura.DataHoraAbertura;
            DateTime? dataHoraEncerramento = abertura.DataHoraEncerramento;

            #region inicio

            // Recuperando largura da pagina
            int width = printEngine.PageWidth;

            // Cabecalho
            PrintDoubleLine();
            WriteToLogicalPage("MOVIMENTACAO DA REGISTRADORA", 1, width, TextAlignment.Center);
            PrintDoubleLine();
            WriteToLogicalPage(string.Format("REGISTRADORA: {0} - {1}", registradora.Id, registradora.DefaultText), 1, width);
            WriteToLogicalPage(string.Format("OPERADOR....: {0} - {1}", operador.Id, operador.DefaultText), 1, width);
            WriteToLogicalPage(string.Format("ABERTURA....: {0} - {1}", FormaterUtils.FormatDate(dataHoraAbertura, "dd/MM/yyyy HH:mm"), aberturaId), 1, width);
            if (dataHoraEncerramento != null)
                WriteToLogicalPage(string.Format("ENCERRAMENTO: {0}", FormaterUtils.FormatDate(dataHoraEncerramento, "dd/MM/yyyy HH:mm")), 1, width);
            if (abertura.RegistradoraAberturaGestorId != null)
                WriteToLogicalPage(string.Format("ID GESTOR...: {0}", abertura.RegistradoraAberturaGestorId), 1, width);
            WriteToLogicalPage(string.Format("TERMINAL....: {0}", Dns.GetHostName()), 1, width);

            // Imprimir saldo
            bool imprimirRegistradoraSaldo = true;
            // Blind closing check: when the register is already closed, the supervisor exists and
            // has not released the balance, and the setting is on, every computed total is hidden.
            // The operator still sees the declared amounts further down, but never the computed
            // balance they could be compared against. A null supervisor makes the middle test
            // false, so the balance is then printed.
            if (dataHoraEncerramento != null
                && supervisor?.LiberarImpressaoSaldoRegistradora == false
                && AppConfig.Financeiro.IsNaoImprimirMovRegistradoraConferenciaCega)
            {
                imprimirRegistradoraSaldo = false;
            }

            // The report has four layouts, chosen in this order. "Saldos" prints only the entry,
            // exit and balance block and skips the empty check, so it also prints zeros for an
            // empty register. With no entries at all, every other type prints only "SEM
            // MOVIMENTACAO". The partial types print only the per-attendant fuelling. Anything
            // else (final or analytic) prints the full report.
            if (tipoImpressao == RegistradoraMovimentacaoTipoImpressaoEnum.Saldos)
            {
                PrintDoubleLine();
                WriteToLogicalPage("SALDOS", 1, width, TextAlignment.Center);
                PrintDoubleLine();
                ImprimirRegistradoraSaldos();
            }
            else if (lancamentoCollection.Count == 0)
            {
                // With an empty collection the closing check and the fuel section are never
                // reached, even for a closed register, because both sit inside the last branch.
                WriteToLogicalPage("SEM MOVIMENTACAO", 1, printEngine.NextLine, width, TextAlignment.Center);
            }
            else if (tipoImpressao.In(RegistradoraMovimentacaoTipoImpressaoEnum.Parcial, RegistradoraMovimentacaoTipoImpressaoEnum.ParcialFrentista))
            {
                // Movimentacao Parcial
                ImprimirRegistradoraMovimentoParcial();
            }
            else
            {
                #region finalizar

                // Everything inside this block is money the blind check must hide. The closing
                // check and the fuel totals below sit outside it, so they still print when the
                // balance is hidden.
                if (imprimirRegistradoraSaldo)
                {
                    #region Entradas e Despesas

                    // Entradas e despesas
                    var entradas = lancamentoCollection
                        .Where(lancamento => lancamento.Tipo.Equals("E"))
                        .OrderBy(lancamento => lancamento.CentroCustoGrupo)
                        .ToArray();

                    var despesas = lancamentoCollection
                        .Where(lancamento => lancamento.Tipo.Equals("S"))
                        .OrderBy(lancamento => lancamento.CentroCustoGrupo)
                        .ToArray();

                    // Imprimindo entradas
                    if (entradas.Length > 0)
                    {
                        PrintSimpleLine();
                        WriteToLogicalPage("ENTRADAS", 1, printEngine.NextLine, width, TextAlignment.Center);
                        PrintSimpleLine();

                        for (var i = 0; i < entradas.Length; i++)
                        {
                            var currentLine = printEngine.NextLine;
                            var lancamento = entradas[i];

                            // Income lines do not wrap. A description longer than 30 columns is
                            // left to WriteToLogicalPage to cut.
                            WriteToLogicalPage(lancamento.CentroCustoDescricao, 1, currentLine, 30);

                            WriteToLogicalPage(
                                string.Concat(
                                    FormaterUtils.FormatNumber(lancamento.Valor, 2, 0, true), " +"),
                                31, currentLine, width - 30, TextAlignment.Right);
                        }

                        decimal subTotalProduto = (decimal)entradas.Sum(x => x.Valor);
                        WriteToLogicalPage(
                            string.Concat(FormaterUtils.FormatNumber(subTotalProduto, 2, 0, true), " ="),
                            1, printEngine.NextLine, width, TextAlignment.Right);
                    }

                    // Imprimindo despesas
                    if (despesas.Length > 0)
                    {
                        PrintSimpleLine();
                        WriteToLogicalPage("SAIDAS", 1, printEngine.NextLine, width, TextAlignment.Center);
                        PrintSimpleLine();

                        for (var i = 0; i < despesas.Length; i++)
                        {
                            var lancamento = despesas[i];

                            int nextLine = printEngine.NextLine;
                            // Long cost-centre names wrap onto extra 30-column lines. A new line
                            // is taken only after a full 30-character piece, so the amount lands
                            // on the line of the last, shorter piece. If the last piece is exactly
                            // 30 characters, the amount falls on a fresh blank line. A null or
                            // empty description falls back to the cost-centre group.
                            var descricoes = lancamento.CentroCustoDescricao?.Split(30);
                            if (descricoes == null || descricoes.Length == 0)
                            {
                                WriteToLogicalPage(lancamento.CentroCustoGrupo, 1, nextLine, 30);
                            }
                            else
                            {
                                for (var j = 0; j < descricoes.Length; j++)
                                {
                                    var descricao = descricoes[j];
                                    WriteToLogicalPage(descricao, 1, nextLine, 30);
                                    if (descricao.Length == 30)
                                        nextLine = printEngine.NextLine;
                                }
                            }

                            WriteToLogicalPage(
                                string.Concat(
                                    FormaterUtils.FormatNumber(lancamento.Valor, 2, 0, true), " -"),
                                31, nextLine, width - 30, TextAlignment.Right);
                        }

                        decimal subTotalProduto = (decimal)despesas.Sum(x => x.Valor);
                        WriteToLogicalPage(
                            string.Concat(FormaterUtils.FormatNumber(subTotalProduto, 2, 0, true), " ="),
                            1, printEngine.NextLine, width, TextAlignment.Right);
                    }

                    #endregion

                    if (tipoImpressao == RegistradoraMovimentacaoTipoImpressaoEnum.Analitico)
                    {
                        #region Detalhado Venda

                        var vendaCollection = FinanceiroRegistradoraMovimentoBusiness
                            .GetMovimentacaoVendaCollection(em, aberturaId);
                        if (vendaCollection.Count > 0)
                        {
                            PrintDoubleLine();
                            WriteToLogicalPage("DETALHAMENTO DE VENDAS", 1, printEngine.NextLine, width, TextAlignment.Center);
                            PrintDoubleLine();

                            int nextLine = printEngine.NextLine;
                            WriteToLogicalPage("Venda", 1, nextLine, 8, TextAlignment.Right);
                            WriteToLogicalPage("Tipo", 10, nextLine, 28, TextAlignment.Left);
                            WriteToLogicalPage("Valor", 36, nextLine, 12, TextAlignment.Right);
                            printEngine.SimpleLine(width);

                            decimal subTotal = 0;
                            foreach (var venda in vendaCollection)
                            {
                                string valueVenda = FormaterUtils.FormatInteger(venda.VendaId);
                                string valueTipo = venda.CentroCustoDescricao;

                                // The client code is appended only for named clients. Null and the
                                // configured walk-in consumer client print without it.
                                if (venda.ClienteId != null && venda.ClienteId != AppConfig.Ambiente.ClienteConsumidorId)
                                {
                                    valueTipo = string.Format("{0} ({1})", valueTipo, venda.ClienteId);
                                }

                                string valueValor = FormaterUtils.FormatNumber(venda.Valor, 2, 0, true);

                                nextLine = printEngine.NextLine;
                                WriteToLogicalPage(valueVenda, 1, nextLine, 8, TextAlignment.Right);
                                WriteToLogicalPage(valueTipo, 10, nextLine, 28, TextAlignment.Left);
                                WriteToLogicalPage(valueValor, 36, nextLine, 12, TextAlignment.Right);

                                subTotal += venda.Valor;
                            }

                            WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                            WriteToLogicalPage(FormaterUtils.FormatNumber(subTotal, 2, 0, true), 36, printEngine.NextLine, 12, TextAlignment.Right);
                        }

                        #endregion
                    }

                    #region Totalizadores de Venda

                    var vendaTotalCollection = FinanceiroRegistradoraMovimentoBusiness.GetRegistradoraVendasTotaisCollection(em, aberturaId);
                    if (vendaTotalCollection.Count > 0)
                    {
                        PrintDoubleLine();
                        WriteToLogicalPage("TOTALIZADORES DE VENDAS", 1, printEngine.NextLine, width, TextAlignment.Center);
                        PrintDoubleLine();

                        int nextLine = printEngine.NextLine;
                        WriteToLogicalPage("VALOR BRUTO", 1, nextLine, 30, TextAlignment.Right);
                        WriteToLogicalPage("VALOR LIQ", 31, nextLine, width - 30, TextAlignment.Right);

                        for (int i = 0; i < vendaTotalCollection.Count; i++)
                        {
                            nextLine = printEngine.NextLine;
                            var vendaTotalVO = vendaTotalCollection[i];
                            string valueTipoDescricao = vendaTotalVO.MeioPagamentoDescricao.Trim();
                            // A card operator marks a card payment, but Pix can carry an operator
                            // too, so Pix is excluded here and handled in its own branch. Card
                            // lines get CRE or DEB and TEF or POS from the flags.
                            if (vendaTotalVO.OperadoraCartaoId != null
                                && !vendaTotalVO.IsPix)
                            {
                                valueTipoDescricao += string.Format(
                                    " {0} {1} {2}",
                                    vendaTotalVO.IsCartaoCredito ? "CRE" : "DEB",
                                    vendaTotalVO.IsTef ? "TEF" : "POS",
                                    vendaTotalVO.OperadoraCartaoDescricao);
                            }
                            else if (vendaTotalVO.IsPix)
                            {
                                // The TEF test comes before the dynamic flag, so a Pix through TEF
                                // always reads "DINÂMICO TEF", whatever IsPixDinamico holds.
                                if (vendaTotalVO.IsTef)
                                {
                                    valueTipoDescricao += " DINÂMICO TEF";
                                }
                                else if (vendaTotalVO.IsPixDinamico)
                                {
                                    valueTipoDescricao += " DINÂMICO";
                                }
                                else
                                {
                                    valueTipoDescricao += " ESTÁTICO";
                                }
                            }

                            WriteToLogicalPage(valueTipoDescricao + string.Format(" ({0})", vendaTotalVO.Contador), 1, nextLine, 30);
                            // The gross amount gets its own line only when it differs from the
                            // net. The net then moves down to that second line, so single-line
                            // entries mean gross equals net.
                            if (vendaTotalVO.ValorBruto != vendaTotalVO.Valor)
                            {
                                nextLine = printEngine.NextLine;
                                WriteToLogicalPage(FormaterUtils.FormatNumber(vendaTotalVO.ValorBruto, 2, 0, true), 1, nextLine, 30, TextAlignment.Right);
                            }
                            WriteToLogicalPage(FormaterUtils.FormatNumber(vendaTotalVO.Valor, 2, 0, true) + " +", 31, nextLine, width - 30, TextAlignment.Right);
                        }

                        decimal subTotal = vendaTotalCollection.Sum(x => x.Valor);
                        decimal subTotalBruto = vendaTotalCollection.Sum(x => x.ValorBruto);
                        nextLine = printEngine.NextLine;
                        WriteToLogicalPage(FormaterUtils.FormatNumber(subTotalBruto, 2, 0, true), 1, nextLine, 30, TextAlignment.Right);
                        WriteToLogicalPage(FormaterUtils.FormatNumber(subTotal, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);
                    }

                    #endregion Totalizadores de Venda

                    #region Totalizadores de cancelamentos

                    // The last argument picks the kind of cancellation: 1 is whole sales and 2 is
                    // single items, as the labels show. Each call returns one total or null, and
                    // null means that line is left out.
                    var itensCanceladosCollection = VendaBusiness.GetVendaItensCanceladosTotaisByAberturaId(em, aberturaId, 1);
                    var itensCanceladosItemCollection = VendaBusiness.GetVendaItensCanceladosTotaisByAberturaId(em, aberturaId, 2);

                    // A blank spacer is printed only if at least one of the two totals exists.
                    if (itensCanceladosCollection != null || itensCanceladosItemCollection != null)
                    {
                        WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);

                        if (itensCanceladosCollection != null)
                        {
                            int nextLine = printEngine.NextLine;
                            WriteToLogicalPage(string.Format("{0} ({1})", "CANCELAMENTOS DE VENDAS", itensCanceladosCollection.Contador), 1, nextLine, 30);
                            WriteToLogicalPage(FormaterUtils.FormatNumber(itensCanceladosCollection.PrecoTotalLiquido, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);
                        }
                        if (itensCanceladosItemCollection != null)
                        {
                            int nextLine = printEngine.NextLine;
                            WriteToLogicalPage(string.Format("{0} ({1})", "CANCELAMENTOS DE ITENS", itensCanceladosItemCollection.Contador), 1, nextLine, 30);
                            WriteToLogicalPage(FormaterUtils.FormatNumber(itensCanceladosItemCollection.PrecoTotalLiquido, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);
                        }
                    }

                    #endregion Totalizadores de cancelamentos

                    #region Totalizadores Descontos e Acrescimos

                    var vendaTaxaCollection = VendaBusiness.GetVendaTotaisJurosAcrescimo(em, aberturaId);
                    if (vendaTaxaCollection.Count > 0)
                    {
                        // The section prints only when there is a discount or a surcharge above
                        // zero. When both are zero, the gross and net totals are not printed
                        // either.
                        decimal ValorTotalDescontos = vendaTaxaCollection.Sum(x => x.DescontoTotalValor);
                        decimal ValorTotalAcrescimos = vendaTaxaCollection.Sum(x => x.AcrescimoTotalValor);

                        if (ValorTotalDescontos > 0 || ValorTotalAcrescimos > 0)
                        {
                            decimal ValorVendasTotalBruto = vendaTaxaCollection.Sum(x => x.ValorTotal);
                            // The names run opposite to the labels below. ValorTotal is taken as
                            // the net amount, so adding back the discounts and taking away the
                            // surcharges gives the gross. Example: total 100.00, discounts 10.00,
                            // surcharges 4.00 gives 106.00, printed as "TOTAL VENDA BRUTA". The
                            // 100.00 is printed as "TOTAL VENDA LIQUIDA".
                            decimal ValorVendasTotalLiquido = (ValorVendasTotalBruto + ValorTotalDescontos) - ValorTotalAcrescimos;

                            WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);

                            int nextLine = printEngine.NextLine;
                            // "BRUTA" is paired with the value computed as gross
                            // (ValorVendasTotalLiquido), and "LIQUIDA" with the raw ValorTotal. If
                            // either label or variable is renamed, keep these pairings together.
                            WriteToLogicalPage("TOTAL VENDA BRUTA", 1, nextLine, 30);
                            WriteToLogicalPage(FormaterUtils.FormatNumber(ValorVendasTotalLiquido, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);
                            nextLine = printEngine.NextLine;
                            WriteToLogicalPage("TOTAL VENDA LIQUIDA", 1, nextLine, 30);
                            WriteToLogicalPage(FormaterUtils.FormatNumber(ValorVendasTotalBruto, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);

                            if (ValorTotalDescontos > 0)
                            {
                                nextLine = printEngine.NextLine;
                                WriteToLogicalPage("DESCONTOS DE VENDAS", 1, nextLine, 30);
                                WriteToLogicalPage(FormaterUtils.FormatNumber(ValorTotalDescontos, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);

                                // The wholesale, Scanntech and agreement breakdowns print only
                                // under a positive discount total, each one only when its own sum
                                // is positive. They are indented and carry no "=" because they are
                                // part of the discount line, not added to it.
                                decimal TotalDescontosScanntech = vendaTaxaCollection.Sum(x => x.DescontoScanntechValor);
                                decimal TotalDescontosAtacado = vendaTaxaCollection.Sum(x => x.DescontoAtacadoValor);
                                decimal TotalDescontosConvenio = vendaTaxaCollection.Sum(x => x.DescontoConvenioValor);

                                if (TotalDescontosAtacado > 0)
                                {
                                    nextLine = printEngine.NextLine;
                                    WriteToLogicalPage(" ***ATACADO", 1, nextLine, 30);
                                    WriteToLogicalPage(FormaterUtils.FormatNumber(TotalDescontosAtacado, 2, 0, true) + "  ", 31, nextLine, width - 30, TextAlignment.Right);
                                }
                                if (TotalDescontosScanntech > 0)
                                {
                                    nextLine = printEngine.NextLine;
                                    WriteToLogicalPage(" ***SCANNTECH", 1, nextLine, 30);
                                    WriteToLogicalPage(FormaterUtils.FormatNumber(TotalDescontosScanntech, 2, 0, true) + "  ", 31, nextLine, width - 30, TextAlignment.Right);
                                }
                                if (TotalDescontosConvenio > 0)
                                {
                                    nextLine = printEngine.NextLine;
                                    WriteToLogicalPage(" ***CONVENIO", 1, nextLine, 30);
                                    WriteToLogicalPage(FormaterUtils.FormatNumber(TotalDescontosConvenio, 2, 0, true) + "  ", 31, nextLine, width - 30, TextAlignment.Right);
                                }
                            }

                            if (ValorTotalAcrescimos > 0)
                            {
                                nextLine = printEngine.NextLine;
                                WriteToLogicalPage("ACRESCIMOS DE VENDAS", 1, nextLine, 30);
                                WriteToLogicalPage(FormaterUtils.FormatNumber(ValorTotalAcrescimos, 2, 0, true) + " =", 31, nextLine, width - 30, TextAlignment.Right);
                            }
                        }
                    }

                    #endregion Totalizadores Descontos e Acrescimos

                    #region Totalizadores de Itens Vendidos
                    // This is controlled by a setting and reads the item view straight for this
                    // opening, ordered by product code.
                    if (AppConfig.Financeiro.IsImprimirTotaisVendaMovRegistradora)
                    {
                        var vendaItemTotal = new VendaItemTotalVW();

                        var totalizadorVendaItemCollection = em.GetAllArray(vendaItemTotal,
                                       OrderBy.New(() => vendaItemTotal.ProdutoId),
                                       ExpressionList.New(() => vendaItemTotal),
                                       DetachedCriteria.New(() => vendaItemTotal.RegistradoraAberturaId == abertura.Id));

                        if (totalizadorVendaItemCollection.Length > 0)
                        {
                            PrintDoubleLine();

                            WriteToLogicalPage("TOTALIZADORES DE ITENS VENDIDOS", 1, printEngine.NextLine, width, TextAlignment.Center);
                            PrintDoubleLine();

                            var nextLine = printEngine.NextLine;
                            WriteToLogicalPage("Codigo", 1, nextLine, 8, TextAlignment.Right);
                            WriteToLogicalPage("Descricao", 10, nextLine, 20, TextAlignment.Left);
                            WriteToLogicalPage("Qtde", 32, nextLine, 6, TextAlignment.Right);
                            WriteToLogicalPage("Valor", 40, nextLine, 8, TextAlignment.Right);
                            printEngine.SimpleLine(width);

                            foreach (var totalItem in totalizadorVendaItemCollection)
                            {
                                var itemProdutoId = totalItem.ProdutoId.ToString();
                                var itemDescricao = totalItem.ProdutoDescricao;
                                var itemQtde = FormaterUtils.FormatDoubleOrLong(totalItem.Quantidade, 2);
                                var itemValor = FormaterUtils.FormatNumber(totalItem.PrecoVendaTotal, 2, 0, true);

                                nextLine = printEngine.NextLine;
                                WriteToLogicalPage(itemProdutoId, 1, nextLine, 8, TextAlignment.Right);
                                WriteToLogicalPage(itemDescricao, 10, nextLine, 20, TextAlignment.Left);
                                WriteToLogicalPage(itemQtde, 32, nextLine, 6, TextAlignment.Right);
                                WriteToLogicalPage(itemValor, 40, nextLine, 8, TextAlignment.Right);
                            }
                        }
                    }
                    #endregion Totalizadores de Vendas

                    #region Detalhamento Vales
                    // Voucher details come from the management system, so this section is skipped
                    // when the station is offline. It is also skipped when that lookup returns
                    // null or nothing.
                    if (AppConfig.Ambiente.IsOnline)
                    {
                        IList<string> valeIds = VendaBusiness.GetVendaPagamentoValeIdOrigemControleList(em, abertura.Id.Value);
                        if (valeIds.Count > 0)
                        {
                            IList<ValeDetalheResponse> detalhesVale = VendaHelper.GetValeDetalhesNoSistemaGestor(valeIds);

                            if (detalhesVale != null && detalhesVale.Count > 0)
                            {
                                PrintDoubleLine();
                                WriteToLogicalPage("DETALHAMENTO DE VALES", 1, printEngine.NextLine, width, TextAlignment.Center);
                                PrintDoubleLine();

                                int nextLine = printEngine.NextLine;
                                WriteToLogicalPage("Emissao", 1, nextLine, 8);
                                WriteToLogicalPage("Controle", 10, nextLine, 14);
                                WriteToLogicalPage("Valor Orig", 26, nextLine, 10, TextAlignment.Right);
                                WriteToLogicalPage("Saldo", 38, nextLine, 10, TextAlignment.Right);
                                printEngine.SimpleLine(width);

                                foreach (var vale in detalhesVale)
                                {
                                    nextLine = printEngine.NextLine;
                                    WriteToLogicalPage(FormaterUtils.FormatDate(vale.Emissao, "dd/MM/yy"), 1, nextLine, 8);
                                    // The voucher's own ToString is used as its control number in
                                    // a 14-column field.
                                    WriteToLogicalPage(vale.ToString(), 10, nextLine, 14);
                                    WriteToLogicalPage(FormaterUtils.FormatDecimal(vale.ValorVale), 26, nextLine, 10, TextAlignment.Right);
                                    WriteToLogicalPage(FormaterUtils.FormatDecimal(vale.ValorRestante), 38, nextLine, 10, TextAlignment.Right);
                                }
                            }
                        }
                    }
                    #endregion Detalhamento Vales

                    #region Detalhamento Recebimentos

                    if (tipoImpressao == RegistradoraMovimentacaoTipoImpressaoEnum.Analitico)
                    {
                        var contasReceberBaixa = new FinanceiroContasReceberBaixaVO();
                        // Only the client, due date and amount paid are loaded, which is why the
                        // client name is looked up apart from them.
                        IList<FinanceiroContasReceberBaixaVO> recebimentoCollection = FinanceiroRegistradoraMovimentoBusiness
                            .GetMovimentacaoRecebimentoCollection(em, aberturaId, ExpressionList.New(
                                () => contasReceberBaixa.ClienteId,
                                () => contasReceberBaixa.Vencimento,
                                () => contasReceberBaixa.ValorPago));
                        if (recebimentoCollection.Count > 0)
                        {
                            PrintDoubleLine();
                            WriteToLogicalPage("DETALHAMENTO DE RECEBIMENTOS", 1, printEngine.NextLine, width, TextAlignment.Center);
                            PrintDoubleLine();

                            int nextLine = printEngine.NextLine;
                            WriteToLogicalPage("Vencto", 1, nextLine, 8, TextAlignment.Right);
                            WriteToLogicalPage("Cod", 10, nextLine, 6, TextAlignment.Right);
                            WriteToLogicalPage("Nome/Razão", 18, nextLine, 18, TextAlignment.Left);
                            WriteToLogicalPage("Valor", 36, nextLine, 12, TextAlignment.Right);
                            printEngine.SimpleLine(width);

                            decimal subTotal = default(decimal);
                            double? lastClienteId = default(double?);
                            string valueClienteNome = string.Empty;
                            foreach (var baixa in recebimentoCollection)
                            {
                                string valueVencimento = FormaterUtils.FormatDate(baixa.Vencimento, "dd/MM/yy");
                                // The client name is looked up only when the client changes from
                                // the row before. This saves lookups only if the rows come grouped
                                // by client; otherwise the same client is fetched again. A client
                                // that is not found prints with an empty name.
                                if (baixa.ClienteId != lastClienteId)
                                {
                                    lastClienteId = baixa.ClienteId;
                                    valueClienteNome = string.Empty;

                                    ClienteVO cliente = new ClienteVO();
                                    // A null ClienteId would throw here on the cast to double.
                                    cliente = ClienteBusiness.GetClienteVOById((double)lastClienteId,
                                        ExpressionList.New(() => cliente.NomeRazao));

                                    if (cliente != null)
                                        valueClienteNome = cliente.NomeRazao;
                                }
                                string valueValor = FormaterUtils.FormatNumber(baixa.ValorPago, 2, 0, true);

                                nextLine = printEngine.NextLine;
                                WriteToLogicalPage(valueVencimento, 1, nextLine, 8, TextAlignment.Right);
                                WriteToLogicalPage(Veltatec.Base.Utils.StringUtils.PadLeftZero(ConvertibleUtils.ToDouble(lastClienteId), 6), 10, nextLine, 6, TextAlignment.Right);
                                WriteToLogicalPage(valueClienteNome, 18, nextLine, 18, TextAlignment.Left);
                                WriteToLogicalPage(valueValor, 36, nextLine, 12, TextAlignment.Right);

                                subTotal += baixa.ValorPago;
                            }

                            WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                            WriteToLogicalPage(FormaterUtils.FormatNumber(subTotal, 2, 0, true), 36, printEngine.NextLine, 12, TextAlignment.Right);
                        }
                    }

                    #endregion Detalhamento Recebimentos
                }

                #endregion finalizar

                #region Conferencia de valores

                // The closing check needs the register's closing view. It is read through a new
                // entity manager, not the em passed in. A closed register without that view row is
                // treated as a faulty closing and aborts the print, so nothing is sent to the
                // printer.
                if (dataHoraEncerramento != null)
                {
                    FinanceiroRegistradoraAberturaVW regAberturaVW = EntityManagerHelper.NewEm().GetById<FinanceiroRegistradoraAberturaVW>(abertura.Id);
                    if (regAberturaVW == null)
                    {
                        throw new Exception(string.Format("Abertura da registradora '{0}' com encerramento não efetuado corretamente.", registradora.Id));
                    }

                    // The computed totals and the differences are left out under the blind check.
                    // The declared totals always print for a closed register.
                    if (imprimirRegistradoraSaldo)
                    {
                        PrintDoubleLine();
                        WriteToLogicalPage("CONFERENCIA", 1, width, TextAlignment.Center);
                        PrintDoubleLine();
                        WriteToLogicalPage("TOTAIS CALCULADOS", 1, width, TextAlignment.Center);
                        PrintSimpleLine();
                        ImprimirRegistradoraSaldos();
                    }

                    PrintSimpleLine();
                    WriteToLogicalPage("TOTAIS INFORMADOS", 1, width, TextAlignment.Center);
                    PrintSimpleLine();

                    int nextLine;
                    Dictionary<string, decimal> valoresInformados = regAberturaVW.GetValoresInformados();
                    foreach (var item in valoresInformados)
                    {
                        nextLine = printEngine.NextLine;
                        WriteToLogicalPage(item.Key.ToUpper(), 1, nextLine, 30);
                        WriteToLogicalPage(FormaterUtils.FormatNumber(item.Value, 2, 0, true) + " +", 31, nextLine, width - 30, TextAlignment.Right);
                    }
                    WriteToLogicalPage(FormaterUtils.FormatNumber(regAberturaVW.ValorConferenciaTotal, 2, 0, true) + " =", 1, printEngine.NextLine, width, TextAlignment.Right);

                    // The difference section appears only when some payment type's declared
                    // amount differs from the computed one. Each entry printed is the difference
                    // for one payment type as the view supplies it.
                    Dictionary<string, decimal> valoresComDiferenca = regAberturaVW.GetValoresComDiferenca();
                    if (imprimirRegistradoraSaldo && valoresComDiferenca.Count > 0)
                    {
                        PrintSimpleLine();
                        WriteToLogicalPage("DIFERENCA", 1, width, TextAlignment.Center);
                        PrintSimpleLine();
                        foreach (var item in valoresComDiferenca)
                        {
                            nextLine = printEngine.NextLine;
                            WriteToLogicalPage(item.Key.ToUpper(), 1, nextLine, 30);
                            WriteToLogicalPage(
                                FormaterUtils.FormatNumber(item.Value, 2, 0, true) + " +", 31, nextLine,
                                width - 30, TextAlignment.Right);
                        }
                    }
                }

                #endregion Conferencia de valores

                #region Combustiveis Vendidos

                // The fuel section prints whether or not the blind check hid the money totals,
                // since it holds volumes. The per-attendant part is added only when its own
                // setting is on.
                if (AppConfig.Abastecimento.IsHabilita)
                {
                    IList<AbastecimentoBicoMovimentacaoVW> bicoCollection = AbastecimentoBusiness.GetAbastecimentoMovimentacaoCollection(em, aberturaId);
                    if (bicoCollection.Count > 0)
                    {
                        WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                        PrintDoubleLine();
                        WriteToLogicalPage("COMBUSTIVEIS", 1, printEngine.NextLine, width, TextAlignment.Center);
                        PrintDoubleLine();

                        var nextLine = printEngine.NextLine;
                        WriteToLogicalPage("BC", 1, nextLine, 2, TextAlignment.Right);
                        WriteToLogicalPage("Inicial", 3, nextLine, 13, TextAlignment.Right);
                        WriteToLogicalPage("Final", 17, nextLine, 13, TextAlignment.Right);
                        WriteToLogicalPage("Afer.", 30, nextLine, 8, TextAlignment.Right);
                        WriteToLogicalPage("Vol. Total", 39, nextLine, 10, TextAlignment.Right);
                        PrintSimpleLine();

                        // Ordenar por bico
                        bicoCollection = bicoCollection.OrderBy(x => AbastecimentoBusiness.GetBicoId(x.Bico)).ToArray();

                        foreach (var bico in bicoCollection)
                        {
                            // Nozzles are sorted and shown by the number GetBicoId derives from
                            // the nozzle field, in a 2-column slot.
                            var itemBomba = AbastecimentoBusiness.GetBicoId(bico.Bico);
                            var itemEncInicial = FormaterUtils.FormatNumber(bico.EncerranteInicial, 2, 0, true);
                            var itemEncFinal = FormaterUtils.FormatNumber(bico.EncerranteFinal, 2, 0, true);
                            var itemAfericao = FormaterUtils.FormatNumber(bico.VolumeTotalAfericao, 2, 0, true);
                            var itemVolTotal = FormaterUtils.FormatNumber(bico.VolumeTotal, 2, 0, true);

                            nextLine = printEngine.NextLine;
                            WriteToLogicalPage(itemBomba, 1, nextLine, 2, TextAlignment.Right);
                            WriteToLogicalPage(itemEncInicial, 3, nextLine, 13, TextAlignment.Right);
                            WriteToLogicalPage(itemEncFinal, 17, nextLine, 13, TextAlignment.Right);
                            WriteToLogicalPage(itemAfericao, 30, nextLine, 8, TextAlignment.Right);
                            WriteToLogicalPage(itemVolTotal, 39, nextLine, 10, TextAlignment.Right);
                        }

                        // Only the calibration volume and the total volume are added up. Opening
                        // and closing meter readings are per nozzle and have no total.
                        decimal subTotalAfericao = bicoCollection.Sum(x => x.VolumeTotalAfericao);
                        decimal subTotal = bicoCollection.Sum(x => x.VolumeTotal);
                        PrintSimpleLine();
                        nextLine = printEngine.NextLine;
                        WriteToLogicalPage(FormaterUtils.FormatNumber(subTotalAfericao, 2, 0, true), 30, nextLine, 8, TextAlignment.Right);
                        WriteToLogicalPage(FormaterUtils.FormatNumber(subTotal, 2, 0, true), 39, nextLine, 10, TextAlignment.Right);
                        if (AppConfig.Financeiro.IsImprimirAbastecimentoPorFrentistaMovRegistradora)
                        {
                            ImprimirRegistradoraMovimentoParcial();
                        }
                    }
                }

                #endregion Combustiveis Vendidos
            }

            ImprimirRelatorioGerencial(printEngine.ToList(), 1, showDialog);

            #endregion final

            // This recomputes entries minus exits from the listed entries. Example: entries
            // 500.00, exits 120.00 gives a balance of 380.00. It is used both for the "Saldos"
            // layout and as the computed side of the closing check.
            void ImprimirRegistradoraSaldos()
            {
                // Totais
                var entradas = lancamentoCollection
                    .Where(lancamento => lancamento.Tipo.Equals("E"));
                var despesas = lancamentoCollection
                    .Where(lancamento => lancamento.Tipo.Equals("S"));

                decimal valorEntrada = (decimal)entradas.Sum(x => x.Valor);
                decimal valorDespesa = (decimal)despesas.Sum(x => x.Valor);
                decimal valorSaldo = valorEntrada - valorDespesa;

                var nextLine = printEngine.NextLine;
                WriteToLogicalPage("TOTAL ENTRADAS ", 1, nextLine, 24);
                WriteToLogicalPage(FormaterUtils.FormatNumber(valorEntrada, 2, 0, true), 24, nextLine, 18, TextAlignment.Right);

                nextLine = printEngine.NextLine;
                WriteToLogicalPage("TOTAL SAIDAS", 1, nextLine, 24);
                WriteToLogicalPage(FormaterUtils.FormatNumber(valorDespesa, 2, 0, true), 24, nextLine, 18, TextAlignment.Right);

                nextLine = printEngine.NextLine;
                WriteToLogicalPage("SALDO", 1, nextLine, 24);
                WriteToLogicalPage(FormaterUtils.FormatNumber(valorSaldo, 2, 0, true), 24, nextLine, 18, TextAlignment.Right);
            }

            // This prints fuelling per attendant and per nozzle, and only when fuelling is
            // enabled. When an attendant is passed in, the attendant section is filtered to them.
            // The nozzle and attendant section is not filtered.
            void ImprimirRegistradoraMovimentoParcial()
            {
#if false // another version of the fuel section: FrentistaVendaMovVW, its filter and query, and a per-nozzle-and-attendant movement view exist nowhere (AbastecimentoBicoMovimentacaoVW here is the per-nozzle one)
                #region Abastecimentos por frentista

                IList<FrentistaVendaMovVW> frentistaVendaMovCollection = new List<FrentistaVendaMovVW>();
                AbastecimentoBicoMovimentacaoVW[] frentistaMovimentacaoCollection = null;

                if (AppConfig.Abastecimento.IsHabilita)
                {
                    var filterFinRegFrentistaRelatorio = new FinanceiroRegistradoraRelatorioMovimentoFrentistaFilter();
                    // The filter is passed in new, with no fields set.
                    frentistaVendaMovCollection = GetFrentistaCollection(em, filterFinRegFrentistaRelatorio);

                    if (frentista != null)
                    {
                        frentistaVendaMovCollection = frentistaVendaMovCollection
                            .Where(x => x.FrentistaId == frentista.Id)
                            .ToList();
                    }

                    string proprietarioLabel = "PROPRIETARIO";
                    string caixaLabel = "CAIXA";

                    if (frentistaVendaMovCollection.Count > 0)
                    {
                        PrintDoubleLine();
                        WriteToLogicalPage("ABASTECIMENTOS POR COLABORADOR", 1, width, TextAlignment.Center);
                        PrintDoubleLine();

                        var nextLine = printEngine.NextLine;
                        WriteToLogicalPage("Id", 1, nextLine, 4, TextAlignment.Right);
                        WriteToLogicalPage("NOME", 6, nextLine, 24);
                        WriteToLogicalPage("VLDA", 31, nextLine, 9, TextAlignment.Right);
                        WriteToLogicalPage("VENDA", 40, nextLine, 7, TextAlignment.Right);
                        PrintSimpleLine();

                        decimal totalFrentistaItem = 0;

                        for (var i = 0; i < frentistaVendaMovCollection.Count; i++)
                        {
                            FrentistaVendaMovVW funcionarioMov = frentistaVendaMovCollection[i];
                            nextLine = printEngine.NextLine;
                            // Attendant id 0 is printed as the owner label, both in the 4-column
                            // code slot, where the label gets cut, and in the name.
                            WriteToLogicalPage(
                                funcionarioMov.FrentistaId == 0 ? proprietarioLabel : StringUtils.PadLeftZero(funcionarioMov.FrentistaId),
                                1, nextLine, 4, TextAlignment.Right);
                            WriteToLogicalPage(
                                funcionarioMov.FrentistaId == 0 ? proprietarioLabel : funcionarioMov.FrentistaNome,
                                6, nextLine, 24);
                            WriteToLogicalPage(
                                FormaterUtils.FormatNumber(funcionarioMov.ValorDesconto, 2, 0, true),
                                31, nextLine, 9, TextAlignment.Right);
                            WriteToLogicalPage(
                                FormaterUtils.FormatNumber(funcionarioMov.ValorTotal, 2, 0, true),
                                40, nextLine, 7, TextAlignment.Right);
                            totalFrentistaItem += funcionarioMov.ValorTotal;
                        }

                        // When attendant id 1 is in the list, an extra line with the cashier label
                        // follows the rows.
                        var caixaFrenista = frentistaVendaMovCollection.FirstOrDefault(x => x.FrentistaId == 1);
                        if (caixaFrenista != null)
                        {
                            nextLine = printEngine.NextLine;
                            WriteToLogicalPage(caixaFrenista.FrentistaId == 1 ? caixaLabel : string.Empty, 1, nextLine, 4, TextAlignment.Right);
                        }

                        // The total adds up the sale values only. The discount column is not
                        // totalled.
                        WriteToLogicalPage(FormaterUtils.FormatNumber(totalFrentistaItem, 2, 0, true), 1, printEngine.NextLine, width, TextAlignment.Right);
                    }

                    // Movimentacao por bico (bico / frentista / qtd / valor)
                    frentistaMovimentacaoCollection = AbastecimentoBusiness.GetAbastecimentoBicoVendedorMovimentacaoCollection(em, aberturaId);
                    if (frentistaMovimentacaoCollection.Length > 0)
                    {
                        #region Combustiveis por frentista

                        PrintDoubleLine();
                        WriteToLogicalPage("ABASTECIMENTOS POR COMBUSTÍVEL", 1, width, TextAlignment.Center);
                        PrintDoubleLine();

                        var nextLine = printEngine.NextLine;
                        WriteToLogicalPage("Bico", 1, nextLine, 6, TextAlignment.Center);
                        WriteToLogicalPage("Vendedor", 8, nextLine, 20);
                        WriteToLogicalPage("Qtd", 21, nextLine, 7, TextAlignment.Right);
                        WriteToLogicalPage("Valor", 33, nextLine, 7, TextAlignment.Right);
                        PrintSimpleLine();

                        for (var i = 0; i < frentistaMovimentacaoCollection.Length; i++)
                        {
                            var movimentacao = frentistaMovimentacaoCollection[i];

                            string descricao = movimentacao.FrentistaId == 0 ? proprietarioLabel : movimentacao.FrentistaNome;
                            string codigo = movimentacao.FrentistaId == 0 ? proprietarioLabel : StringUtils.PadLeftZero(movimentacao.FrentistaId);
                            string totalQuantidade = FormaterUtils.FormatNumber(movimentacao.Quantidade, 2, 0, true);
                            string totalValor = FormaterUtils.FormatNumber(movimentacao.Valor, 2, 0, true);

                            nextLine = printEngine.NextLine;
                            // D2 pads the nozzle number to two digits, for example 3 becomes "03".
                            // This needs Bico to be an integer type.
                            WriteToLogicalPage($"{movimentacao.Bico:D2}", 1, nextLine, 6, TextAlignment.Center);
                            WriteToLogicalPage(codigo, 8, nextLine, 4, TextAlignment.Right);
                            WriteToLogicalPage(descricao, 13, nextLine, 14);
                            WriteToLogicalPage(totalQuantidade, 21, nextLine, 7, TextAlignment.Right);
                            WriteToLogicalPage(totalValor, 33, nextLine, 7, TextAlignment.Right);
                        }

                        // Only the quantity is totalled here. The value column gets no total line.
                        WriteToLogicalPage(FormaterUtils.FormatNumber(frentistaMovimentacaoCollection.Sum(x => x.Quantidade), 2, 0, true), 1, printEngine.NextLine, width, TextAlignment.Right);

                        #endregion Combustivel por frentista
                    }
                }

                #endregion Abastecimento por frentista
#endif
            }
        }

        #endregion
    }
}
