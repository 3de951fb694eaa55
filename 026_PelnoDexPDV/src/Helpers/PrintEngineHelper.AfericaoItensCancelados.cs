/*
 * Builds two printed reports on the shared static printEngine and hands the finished page to
 * ImprimirRelatorioGerencial: a one-row calibration slip for a single fueling, and a
 * cancelled-items report read from the database for a filter. Both public methods call Init first,
 * write a header block, then column headings and rows with WriteToLogicalPage at fixed column
 * positions, and finally pass printEngine.ToList() on. The cancelled-items report splits its rows
 * by Tipo into two sections, and only the first section is grouped by sale. The private helpers
 * below load DataTables of company, customer, operator, comanda, sale and ticket-item data through
 * PdvEntityUtils.GetDataTable, selecting only the listed columns.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Printer;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelnoDex.PDV.Helpers
{
    /// <summary>
    /// Classe para controle de impressao
    /// </summary>
    public static partial class PrintEngineHelper
    {
        /// <summary>
        /// Imprimir abastecimento
        /// </summary>
        public static void ImprimirAbastecimentoAfericao(AbastecimentoTempVO abastecimentoTemp, FinanceiroRegistradoraAberturaVO abertura, SupervisorVO supervisor)
        {
            // Init runs before printEngine is read, so the page width and every later write use
            // the page it prepares.
            Init(100);
            int pageWidth = printEngine.PageWidth;
            PrintSimpleLine();
            WriteToLogicalPage("AFERICAO", 1, pageWidth, TextAlignment.Center);
            PrintSimpleLine();
            WriteToLogicalPage(string.Empty, 1, pageWidth);

            WriteToLogicalPage("Data/Hora..: " + FormaterUtils.FormatDate(abastecimentoTemp.DataHora, "dd/MM/yyyy HH:mm"), 1, pageWidth);
            WriteToLogicalPage(String.Format("Abertura...: {0} - {1}", abertura.Id, abertura.DefaultText), 1, pageWidth);
            WriteToLogicalPage("Responsavel: " + supervisor.DefaultText, 1, pageWidth);
            WriteToLogicalPage(string.Empty, 1, pageWidth);

            PrintSimpleLine();
            // NextLine is read once and reused so all four headings land on the same row; the
            // columns start at 1, 24, 32 and 41 with widths 23, 7, 8 and 8, so they end at column
            // 48.
            int currentLine = printEngine.NextLine;
            WriteToLogicalPage("Descricao", 1, currentLine, 23);
            WriteToLogicalPage("Qtd", 24, currentLine, 7, TextAlignment.Right);
            WriteToLogicalPage("Valor", 32, currentLine, 8, TextAlignment.Right);
            WriteToLogicalPage("Total", 41, currentLine, 8, TextAlignment.Right);
            PrintSimpleLine();

            // The row is read again after the separator so the data row is written below it, in
            // the same column layout as the headings.
            currentLine = printEngine.NextLine;

            // The nozzle text joins the id from AbastecimentoBusiness.GetBicoId with the nozzle
            // description and gets the 23-column description slot.
            string textCurrent = AbastecimentoBusiness.GetBicoId(abastecimentoTemp.Bico) + " - " + abastecimentoTemp.Bico.Descricao;
            string qtd = FormaterUtils.FormatDoubleOrLong(abastecimentoTemp.VolumeTotal);
            string valorUnitario = FormaterUtils.FormatNumber(abastecimentoTemp.PrecoUnitario, 2, 0, true);
            string valorTotal = FormaterUtils.FormatNumber(abastecimentoTemp.PrecoTotal, 2, 0, true);

            WriteToLogicalPage(textCurrent, 1, currentLine, 23);
            WriteToLogicalPage(qtd, 24, currentLine, 7, TextAlignment.Right);
            WriteToLogicalPage(valorUnitario, 32, currentLine, 8, TextAlignment.Right);
            WriteToLogicalPage(valorTotal, 41, currentLine, 8, TextAlignment.Right);

            // Nothing is sent to the printer until the whole page is built; the page lines are
            // passed as a list in one call.
            ImprimirRelatorioGerencial(printEngine.ToList());
        }

        /// <summary>
        /// Imprimir itens cancelados
        /// </summary>
        public static bool ImprimirItensCancelados(FiltroItensCanceladosBusinessArgs args)
        {
            Init(1000);

            IList<VendaItemCanceladoVW> itens;
            int pageWidth;
            VendaItemCanceladoVW[] itensCancelados;
            VendaItemCanceladoVW[] itensJaImpressos;
            VendaItemCanceladoVW firstItem;
            string tipoDescricao;
            IGrouping<double, VendaItemCanceladoVW>[] grupos;
            int currentLine;
            decimal totalVenda;
            decimal totalGeral;
            VendaItemCanceladoVW firstImpresso;

            // The entity manager is disposed when the block ends, including on the early return
            // when no rows are found.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                itens = VendaBusiness.GetVendaItensCancelados(em, args.RegistradoraAbertura, args.Operador, args.Registradora, args.DataInicial, args.DataFinal);
                // With no rows the method returns false before writing anything and
                // ImprimirRelatorioGerencial is never called, although Init has already run.
                if (itens.Count == 0)
                    return false;

                pageWidth = printEngine.PageWidth;
                PrintDoubleLine();
                WriteToLogicalPage("ITENS CANCELADOS", 1, pageWidth, TextAlignment.Center);
                PrintDoubleLine();

                // The period line needs both dates; a filter with only one date still reaches the
                // query but is not shown in the header.
                if (args.DataInicial.HasValue && args.DataFinal.HasValue)
                    WriteToLogicalPage(String.Format("PERIODO.....: {0} a {1}", FormaterUtils.FormatDate(args.DataInicial), FormaterUtils.FormatDate(args.DataFinal)), 1, pageWidth);
                if (args.Registradora != null)
                    WriteToLogicalPage(String.Format("REGISTRADORA: {0} ({1})", args.Registradora.Id, args.Registradora.DefaultText), 1, pageWidth);
                if (args.Operador != null)
                    WriteToLogicalPage(String.Format("OPERADOR....: {0} ({1})", args.Operador.Id, args.Operador.DefaultText), 1, pageWidth);
                if (args.RegistradoraAbertura != null)
                    WriteToLogicalPage(String.Format("ABERTURA....: {0} - {1}", args.RegistradoraAbertura.Id, args.RegistradoraAbertura.DefaultText), 1, pageWidth);
                WriteToLogicalPage(string.Empty, 1, pageWidth);

                // Only rows with Tipo 1 or Tipo 2 are printed; rows with any other Tipo are
                // fetched but left out. Tipo 1 rows are sorted by sale, Tipo 2 rows by sale and
                // then product.
                itensCancelados = itens.Where(item => item.Tipo == 1).OrderBy(item => item.VendaId).ToArray();
                itensJaImpressos = itens.Where(item => item.Tipo == 2).OrderBy(item => item.VendaId).ThenBy(item => item.ProdutoId).ToArray();

                if (itensCancelados.Length > 0)
                {
                    // The length check means this row is never null here; the section title is
                    // taken from the TipoDescricao of the first row only.
                    firstItem = itensCancelados.FirstOrDefault();
                    tipoDescricao = firstItem != null ? firstItem.TipoDescricao : string.Empty;

                    WriteToLogicalPage(tipoDescricao, 1, pageWidth, TextAlignment.Center);
                    PrintSimpleLine();

                    ColunasVendaItens();

                    PrintSimpleLine();

                    // GroupBy keeps the order in which keys first appear, so because the array is
                    // already sorted by VendaId the sales print in ascending id order.
                    grupos = itensCancelados.GroupBy(item => item.VendaId).ToArray();
                    foreach (IGrouping<double, VendaItemCanceladoVW> grupo in grupos)
                    {
                        // Inside each sale the items are printed in ProdutoId order.
                        foreach (VendaItemCanceladoVW item in grupo.OrderBy(item => item.ProdutoId).ToArray())
                        {
                            ItensVendasCanceladas(item);
                        }

                        currentLine = printEngine.NextLine;
                        // The sale subtotal sums PrecoTotalLiquido; for items of 10.50 and 4.25 it
                        // prints 14.75 in the total column, beside the label "Venda [id]"
                        // right-aligned in columns 1 to 35.
                        totalVenda = grupo.Sum(x => x.PrecoTotalLiquido);
                        WriteToLogicalPage(String.Format("Venda [{0}]", grupo.Key), 1, currentLine, 35, TextAlignment.Right);
                        WriteToLogicalPage(FormaterUtils.FormatNumber(totalVenda, 2, 0, true), 37, currentLine, 12, TextAlignment.Right);
                        WriteToLogicalPage(string.Empty /* linha vazia */, 1, pageWidth);
                    }

                    // The grand total covers every Tipo 1 row and is printed alone in the total
                    // column, with no label.
                    totalGeral = itensCancelados.Sum(x => x.PrecoTotalLiquido);
                    WriteToLogicalPage(FormaterUtils.FormatNumber(totalGeral, 2, 0, true), 37, printEngine.NextLine, 12, TextAlignment.Right);
                }

                if (itensJaImpressos.Length > 0)
                {
                    // A blank line separates this section from the one above, and it is also
                    // written when there was no Tipo 1 section.
                    WriteToLogicalPage(string.Empty /* linha vazia */, 1, pageWidth);

                    firstImpresso = itensJaImpressos.FirstOrDefault();
                    tipoDescricao = firstImpresso != null ? firstImpresso.TipoDescricao : string.Empty;

                    WriteToLogicalPage(tipoDescricao, 1, pageWidth, TextAlignment.Center);
                    PrintSimpleLine();

                    ColunasVendaItens();

                    PrintSimpleLine();

                    // These rows are not grouped by sale, so this section has no per-sale
                    // subtotals, only the overall total below.
                    foreach (VendaItemCanceladoVW item in itensJaImpressos)
                    {
                        ItensVendasCanceladas(item);
                    }

                    // totalGeral is reused here and now holds only the Tipo 2 sum.
                    totalGeral = itensJaImpressos.Sum(x => x.PrecoTotalLiquido);
                    WriteToLogicalPage(FormaterUtils.FormatNumber(totalGeral, 2, 0, true), 37, printEngine.NextLine, 12, TextAlignment.Right);
                }
            }

            // Printing happens after the entity manager is disposed; the rows were already loaded
            // into the list and arrays.
            ImprimirRelatorioGerencial(printEngine.ToList());

            // True tells the caller that a report was built and sent.
            return true;

            // Item columns: product (1-22), quantity (23-28), unit price (29-36) and the total
            // under the sale subtotals (37-48).
            void ColunasVendaItens()
            {
                // All four headings share one row, and ItensVendasCanceladas uses the same starts
                // and widths so values line up under them.
                var linha = printEngine.NextLine;
                WriteToLogicalPage("Produto", 1, linha, 22);
                WriteToLogicalPage("Qtd", 23, linha, 6, TextAlignment.Right);
                WriteToLogicalPage("Unit.", 29, linha, 8, TextAlignment.Right);
                WriteToLogicalPage("Total", 37, linha, 12, TextAlignment.Right);
            }

            // Writes one item on a new row: product id and description in 22 columns, quantity in
            // 6, net unit price in 8 and net total in 12, matching the headings and the subtotal
            // column.
            void ItensVendasCanceladas(VendaItemCanceladoVW item)
            {
                var linha = printEngine.NextLine;
                WriteToLogicalPage($"{item.ProdutoId} {item.ProdutoDescricao}", 1, linha, 22);
                WriteToLogicalPage(FormaterUtils.FormatDoubleOrLong(item.Quantidade), 23, linha, 6, TextAlignment.Right);
                WriteToLogicalPage(FormaterUtils.FormatNumber(item.PrecoUnitarioLiquido, 2, 0, true), 29, linha, 8, TextAlignment.Right);
                WriteToLogicalPage(FormaterUtils.FormatNumber(item.PrecoTotalLiquido, 2, 0, true), 37, linha, 12, TextAlignment.Right);
            }
        }

        #region Methods

        /// <summary>
        /// Selects the company parameter columns with no filter criteria; the last argument is
        /// passed through to PdvEntityUtils unchanged.
        /// </summary>
        private static DataTable GetEmpresaDataTable(IEntityManager em)
        {
            SistemaEmpresaParametroVO empresa = new SistemaEmpresaParametroVO();
            return PdvEntityUtils.GetDataTable(em, empresa, ExpressionList.New(() => empresa.Cnpj, () => empresa.Razao, () => empresa.Fantasia, () => empresa.Ie, () => empresa.Endereco, () => empresa.Cep, () => empresa.Numero, () => empresa.Complemento, () => empresa.Bairro, () => empresa.MunicipioNome, () => empresa.Uf, () => empresa.Fone, () => empresa.GourmetMensagemSaida), 1);
        }

        /// <summary>
        /// When the caller passes no column list, a default set of identity, address and phone
        /// columns is used; the query is always filtered by clienteId.
        /// </summary>
        private static DataTable GetClienteDataTable(IEntityManager em, double clienteId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            ClienteVO cliente = new ClienteVO();

            if (expressionsUsed == null)
            {
                expressionsUsed = ExpressionList.New(() => cliente.Id, () => cliente.NomeRazao, () => cliente.ApelidoFantasia, () => cliente.CpfCnpj, () => cliente.RgIe, () => cliente.Endereco, () =>
                    cliente.Cep, () => cliente.Numero, () => cliente.Complemento, () => cliente.Bairro, () => cliente.Municipio, () => cliente.Uf, () => cliente.Fone);
            }

            return PdvEntityUtils.GetDataTable(em, cliente, expressionsUsed, DetachedCriteria.New(() => cliente.Id == clienteId));
        }

        /// <summary>
        /// Besides the operator's own id and name, the list follows the Vendedor and Registradora
        /// references so their id and description come back in the same row.
        /// </summary>
        private static DataTable GetOperadorDataTable(IEntityManager em, double operadorId)
        {
            OperadorVO operador = new OperadorVO();

            var expressionsUsed = ExpressionList.New(() => operador.Id, () => operador.Nome, () => operador.Vendedor.Id, () => operador.Vendedor.Descricao, () => operador.Registradora.Id, () => operador.Registradora.Descricao);

            DetachedCriteria where = DetachedCriteria.New(() => operador.Id == operadorId);

            return PdvEntityUtils.GetDataTable(em, operador, expressionsUsed, where);
        }

        /// <summary>
        /// By default only the comanda's id and description are selected, filtered by comandaId.
        /// </summary>
        private static DataTable GetComandaDataTable(IEntityManager em, double comandaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            ComandaVO comanda = new ComandaVO();

            if (expressionsUsed == null)
            {
                expressionsUsed = ExpressionList.New(() => comanda.Id, () => comanda.Descricao);
            }

            return PdvEntityUtils.GetDataTable(em, comanda, expressionsUsed, DetachedCriteria.New(() => comanda.Id == comandaId));
        }

        private static DataTable GetVendaDataTable(IEntityManager em, VendaVO venda, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            // A null sale or a sale without an Id returns null instead of a table, so callers must
            // handle null.
            if (venda == null || !venda.Id.HasValue)
                return null;

            // A separate instance is used to build the column expressions; the passed sale only
            // supplies its Id for the filter.
            VendaVO vendaRelatorio = new VendaVO();

            if (expressionsUsed == null)
            {
                // The default list takes the sale's header data: operator, seller and register
                // references, date, notes, totals, discounts, surcharges, source ids, state and
                // buyer.
                expressionsUsed = ExpressionList.New(() => vendaRelatorio.Id, () => vendaRelatorio.Operador.Id, () => vendaRelatorio.Operador.Nome, () => vendaRelatorio.Vendedor.Id, () => vendaRelatorio.Vendedor.Descricao, () => vendaRelatorio.Registradora.Id, () => vendaRelatorio.Registradora.Descricao, () => vendaRelatorio.DataHora, () => vendaRelatorio.Observacoes, () => vendaRelatorio.ValorTotal, () => vendaRelatorio.DescontoValor, () => vendaRelatorio.DescontoPercentual, () => vendaRelatorio.DescontoValorProdutos, () => vendaRelatorio.DescontoPercentualProdutos, () => vendaRelatorio.AcrescimoValor, () => vendaRelatorio.AcrescimoPercentual, () => vendaRelatorio.PreVendaId, () => vendaRelatorio.DavId, () => vendaRelatorio.ComandaId, () => vendaRelatorio.PontoVendaId, () => vendaRelatorio.CanalVendaId, () => vendaRelatorio.Estado, () => vendaRelatorio.Comprador);
            }

            return PdvEntityUtils.GetDataTable(em, vendaRelatorio, expressionsUsed, DetachedCriteria.New(() => vendaRelatorio.Id == venda.Id));
        }

        /// <summary>
        /// Retorna o datatable da venda itens de ingresso
        /// </summary>
        private static DataTable GetVendaItemIngressoDataTable(IEntityManager em, VendaVO venda, int vendaItem, int id)
        {
            // Same guard as GetVendaDataTable: without a saved sale no query runs and null is
            // returned.
            if (venda == null || !venda.Id.HasValue)
                return null;

            VendaItemIngressoVW vendaItemIngresso = new VendaItemIngressoVW();

            var expressionsUsed = ExpressionList.New(() => vendaItemIngresso.VendaId, () => vendaItemIngresso.VendaItem, () => vendaItemIngresso.ProdutoId, () => vendaItemIngresso.Descricao, () => vendaItemIngresso.Ean, () => vendaItemIngresso.Preco, () =>
                vendaItemIngresso.Id, () => vendaItemIngresso.CodigoBarras, () => vendaItemIngresso.DataHora, () => vendaItemIngresso.PontoVendaId, () => vendaItemIngresso.PontoVendaDescricao);

            // The filter needs all three keys to match: the sale id, the item number within the
            // sale and the ticket id.
            DetachedCriteria where = DetachedCriteria.New(() => vendaItemIngresso.VendaId == venda.Id, () => vendaItemIngresso.VendaItem == vendaItem, () => vendaItemIngresso.Id == id);

            return PdvEntityUtils.GetDataTable(em, vendaItemIngresso, expressionsUsed, where);
        }

        /// <summary>
        /// Retorna o nome da coluna 
        /// </summary>
        private static string GetColumnName(System.Linq.Expressions.Expression<Func<object>> expression)
        {
            // The expression is turned into its full property access path, and that path is then
            // mapped to the column name used on the server.
            return Veltatec.Data.Framework.Util.ManagedEntityUtils.ParseServerMapping(ExpressionProcessor.GetFullQualifiedAccessPath(expression));
        }

        #endregion
    }
}
