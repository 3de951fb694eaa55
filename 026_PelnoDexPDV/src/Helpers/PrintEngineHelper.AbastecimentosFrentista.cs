/*
 * Prints two sections of a shift closing report onto a print engine's logical page. The first
 * section is fuel sales for the opening identified by aberturaId, grouped by attendant, then fuel
 * type, then payment method. The second section is calibration (aferição) totals grouped by
 * attendant, then responsible user. One configuration flag picks the layout for both sections. In
 * the detailed layout each product row shows volume and value. In the summary layout each payment
 * method or responsible user gets a single value row. An optional frentista narrows the sales
 * section to one attendant and drops its grand total; the calibration section is never filtered.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        private sealed partial class AbastecimentosFrentistaPrinter
        {
            /// <summary>
            /// Reads em, aberturaId, frentista, printEngine and width from the enclosing instance.
            /// Each section is printed only when its query returns rows. The page columns are
            /// fixed: labels sit at column 2 with width 20, volumes at 23 with width 13 (ending
            /// exactly at 36), and values at 36 with width 13, right aligned.
            /// </summary>
            internal void Print()
            {
                // When true, both sections use the summary layout. That layout omits product rows
                // and every volume column, and widens the label to 34 characters so it fills the
                // space up to the value column.
                bool isImprimirResumoAbasteciemntoPorPagamento = AppConfig.Financeiro.IsImprimirAbastecimentoPorFrentistaMovRegistradoraTotais;
                // Fetches the per-payment sales totals for this opening. Every subtotal below is
                // computed from this list with Sum, so the printed figures always add up to it.
                IList<VendaItemAbastecimentoPagamentoTotalVW> vendasAbastecimentosPorPagamento = VendaBusiness.GetVendaItemAbastecimentosPagamentoTotal(em, aberturaId);

                // Keeps only the given attendant's rows. ToArray keeps the result an IList, so the
                // Count check below still works.
                if (frentista != null)
                    vendasAbastecimentosPorPagamento = vendasAbastecimentosPorPagamento.Where(v => v.VendedorId == frentista.Id).ToArray();

                // With no rows, nothing is printed for this section: no banner, no header, no
                // totals. The method then continues straight to calibrations.
                if (vendasAbastecimentosPorPagamento.Count > 0)
                {
                    WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                    PrintDoubleLine();
                    WriteToLogicalPage("TOTAIS POR FRENTISTA", 1, printEngine.NextLine, width, TextAlignment.Center);
                    PrintDoubleLine();

                    // The row position is stored in linha so that several cells can be written on
                    // the same physical row. Calls that read printEngine.NextLine directly each
                    // start their own row.
                    int linha = printEngine.NextLine;

                    // The detailed layout needs separate product and quantity headers. The summary
                    // layout replaces both with a single wide payment method header.
                    if (!isImprimirResumoAbasteciemntoPorPagamento)
                    {
                        WriteToLogicalPage("Comb/Prod", 2, linha, 20);
                        WriteToLogicalPage("Qtd Total", 23, linha, 13, TextAlignment.Right);
                    }
                    else
                    {
                        WriteToLogicalPage("Forma Pagamento", 2, linha, 34);
                    }

                    // Both layouts share the value column header, so it is written once after the
                    // branch.
                    WriteToLogicalPage("Valor Total", 36, linha, 13, TextAlignment.Right);
                    PrintSimpleLine();

                    // Buckets rows per attendant. Each bucket is a non-empty list, which
                    // guarantees that FirstOrDefault inside the loop finds a row for the name
                    // line.
                    var abastecimentosPorFrentista = vendasAbastecimentosPorPagamento.GroupBy(item => item.VendedorId).ToDictionary(g => g.Key, g => g.ToList());

                    int count = 0;

                    // These two totals are reused for payment, attendant and grand totals. Every
                    // use reassigns them with a fresh Sum instead of adding to them, so no value
                    // carries over between levels.
                    decimal abastecimentosPagamentosTotalPreco = default(decimal);
                    decimal abastecimentosPagamentosTotalVolume = default(decimal);

                    // monta relatório para cada frentista
                    foreach (var abastecimentosFrentista in abastecimentosPorFrentista.Values)
                    {
                        decimal vendasAbastecimentosPrecoTipo = default(decimal);

                        // Any row of the bucket supplies the attendant id and description, because
                        // all rows in it share the same VendedorId.
                        var abastecimentoFrentista = abastecimentosFrentista.FirstOrDefault();

                        WriteToLogicalPage(string.Format("* Frentista: {0} - {1} ", abastecimentoFrentista.VendedorId, abastecimentoFrentista.VendedorDescricao), 1, printEngine.NextLine, width);
                        WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);

                        // Worked example for attendant 7. Gasolina has Dinheiro at 10 L / 50.00
                        // and Cartão at 20 L / 100.00; Etanol has Dinheiro at 5 L / 20.00. The
                        // detailed layout prints Gasolina, then each payment name with its product
                        // rows and a subtotal, then a type total of 150.00. Etanol follows with
                        // 20.00. The attendant total is 35 L / 170.00.
                        var abastecimentosPorTipo = abastecimentosFrentista.GroupBy(item => item.TipoId).ToDictionary(g => g.Key, g => g.ToList());

                        foreach (var abastecimentoTipo in abastecimentosPorTipo.Values)
                        {
                            var abastecimento = abastecimentoTipo.FirstOrDefault();

                            WriteToLogicalPage(" * " + abastecimento.TipoDescricao.ToUpper(), 1, printEngine.NextLine, width);

                            //  agrupa as formas de pagamento do abastecimento
                            var formasPagamentos = abastecimentoTipo.GroupBy(i => i.FormaPagamentoId).ToArray();

                            // GroupBy yields the payment groups in the order each method first
                            // appears in this type's rows.
                            foreach (var formaPagamento in formasPagamentos)
                            {
                                var abastecimentoPorFormaPagamento = formaPagamento.FirstOrDefault();
                                string formaPagamentoDescricao = abastecimentoPorFormaPagamento.FormaPagamentoDescricao;

                                // Detailed layout: prints the payment method name on its own line,
                                // then one row per product with volume and value, then an
                                // unlabeled subtotal row with only numbers in the volume and value
                                // columns.
                                if (!isImprimirResumoAbasteciemntoPorPagamento)
                                {
                                    WriteToLogicalPage(formaPagamentoDescricao, 1, printEngine.NextLine, width);

                                    foreach (var temp in formaPagamento)
                                    {
                                        var produto = temp.ProdutoDescricao;
                                        var volume = FormaterUtils.FormatNumber(temp.VolumeTotalPagamento, 3, 0, false);
                                        var preco = FormaterUtils.FormatNumber(temp.PrecoTotalPagamento, 2, 0, true);

                                        linha = printEngine.NextLine;
                                        WriteToLogicalPage(produto, 2, linha, 20);
                                        WriteToLogicalPage(volume, 23, linha, 13, TextAlignment.Right);
                                        WriteToLogicalPage(preco, 36, linha, 13, TextAlignment.Right);
                                    }

                                    // Subtotal for this payment method only, for example 10 L /
                                    // 50.00 for Gasolina paid in Dinheiro.
                                    abastecimentosPagamentosTotalPreco = formaPagamento.Sum(x => x.PrecoTotalPagamento);
                                    abastecimentosPagamentosTotalVolume = formaPagamento.Sum(x => x.VolumeTotalPagamento);

                                    linha = printEngine.NextLine;
                                    WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalVolume, 3, 0, false), 23, linha, 13, TextAlignment.Right);
                                    WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalPreco, 2, 0, true), 36, linha, 13, TextAlignment.Right);
                                }
                                else
                                {
                                    // Summary layout: the payment name and its value share one
                                    // row, and volume is never computed.
                                    abastecimentosPagamentosTotalPreco = formaPagamento.Sum(x => x.PrecoTotalPagamento);

                                    linha = printEngine.NextLine;
                                    WriteToLogicalPage(formaPagamentoDescricao, 1, linha, 34);
                                    WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalPreco, 2, 0, true), 36, linha, 13, TextAlignment.Right);
                                }
                            }

                            // imprime total por tipo
                            vendasAbastecimentosPrecoTipo = abastecimentoTipo.Sum(x => x.PrecoTotalPagamento);

                            // The fuel type total is printed in the value column only, in both
                            // layouts, with no label on its row.
                            linha = printEngine.NextLine;
                            WriteToLogicalPage(FormaterUtils.FormatNumber(vendasAbastecimentosPrecoTipo, 2, 0, true), 36, linha, 13, TextAlignment.Right);
                        }

                        // Counts attendants printed so far. The check at the end of the loop uses
                        // it to skip the blank spacer after the last attendant.
                        count++;

                        // imprime total do frentista
                        WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);

                        // The attendant total is summed over all of that attendant's rows,
                        // regardless of fuel type or payment method.
                        abastecimentosPagamentosTotalPreco = abastecimentosFrentista.Sum(x => x.PrecoTotalPagamento);
                        abastecimentosPagamentosTotalVolume = abastecimentosFrentista.Sum(x => x.VolumeTotalPagamento);

                        linha = printEngine.NextLine;

                        // Volume appears in totals only in the detailed layout. The summary
                        // layout's header has no volume column for it to sit under.
                        if (!isImprimirResumoAbasteciemntoPorPagamento)
                            WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalVolume, 3, 0, false), 23, linha, 13, TextAlignment.Right);

                        WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalPreco, 2, 0, true), 36, linha, 13, TextAlignment.Right);

                        // Adds a spacer line only between attendants, so the section does not end
                        // with a blank line.
                        if (count < abastecimentosPorFrentista.Count)
                            WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                    }

                    // imprime total geral
                    if (frentista == null)
                    {
                        // Grand total over every fetched sales row. It is printed only when no
                        // attendant filter is set, so a single-attendant report ends at that
                        // attendant's total.
                        abastecimentosPagamentosTotalPreco = vendasAbastecimentosPorPagamento.Sum(x => x.PrecoTotalPagamento);
                        abastecimentosPagamentosTotalVolume = vendasAbastecimentosPorPagamento.Sum(x => x.VolumeTotalPagamento);

                        PrintSimpleLine();
                        linha = printEngine.NextLine;

                        if (!isImprimirResumoAbasteciemntoPorPagamento)
                            WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalVolume, 3, 0, false), 23, linha, 13, TextAlignment.Right);

                        WriteToLogicalPage(FormaterUtils.FormatNumber(abastecimentosPagamentosTotalPreco, 2, 0, true), 36, linha, 13, TextAlignment.Right);
                    }
                }

                // aferições --> agrupando por frentista
                IList<AbastecimentoAfericaoTotalVW> vendasAfericoesAbastecimentos = VendaBusiness.GetAbastecimentosAfericaoTotal(em, aberturaId);

                // Calibrations come from a separate query keyed only by em and aberturaId. This
                // section is independent of whether any sales were printed.
                if (vendasAfericoesAbastecimentos.Count > 0)
                {
                    WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                    PrintDoubleLine();
                    WriteToLogicalPage("AFERICOES POR FRENTISTA/RESPOSAVEL", 1, printEngine.NextLine, width, TextAlignment.Center);
                    PrintDoubleLine();

                    int linhaAfericao = printEngine.NextLine;

                    // The detailed header has three columns: fuel, volume and value. The summary
                    // header shows only the responsible user and the value.
                    if (!isImprimirResumoAbasteciemntoPorPagamento)
                    {
                        WriteToLogicalPage("Combustivel", 2, linhaAfericao, 20);
                        WriteToLogicalPage("Volume Total", 23, linhaAfericao, 13, TextAlignment.Right);
                        WriteToLogicalPage("Valor Total", 36, linhaAfericao, 13, TextAlignment.Right);
                    }
                    else
                    {
                        WriteToLogicalPage("Responsavel", 2, linhaAfericao, 34);
                        WriteToLogicalPage("Valor Total", 36, linhaAfericao, 13, TextAlignment.Right);
                    }

                    PrintSimpleLine();

                    // An array is used here so that Length can drive the spacer check at the end
                    // of each attendant.
                    var afericoesPorFrentista = vendasAfericoesAbastecimentos.GroupBy(item => item.VendedorId).ToArray();

                    int countAfericao = 0;

                    decimal precoTotal = default(decimal);
                    decimal volumeTotal = default(decimal);

                    foreach (var afericoesFrentista in afericoesPorFrentista)
                    {
                        var afericaoFrentista = afericoesFrentista.FirstOrDefault();

                        WriteToLogicalPage(string.Format("* Frentista: {0} - {1} ", afericaoFrentista.VendedorId, afericaoFrentista.VendedorDescricao), 1, printEngine.NextLine, width);

                        // Within one attendant, rows are split by the responsible user, so each
                        // user gets their own product rows and subtotal.
                        var usuarios = afericoesFrentista.GroupBy(i => i.Usuario).ToArray();

                        foreach (var usuario in usuarios)
                        {
                            var afericaoUsuario = usuario.FirstOrDefault();
                            string responsavel = afericaoUsuario.Usuario;

                            // Mirrors the sales layout, with the responsible user taking the place
                            // of the payment method. It prints the user's name, then one row per
                            // product, then an unlabeled volume and value subtotal.
                            if (!isImprimirResumoAbasteciemntoPorPagamento)
                            {
                                WriteToLogicalPage(responsavel, 1, printEngine.NextLine, width);

                                foreach (var temp in usuario)
                                {
                                    var produto = temp.ProdutoDescricao;
                                    var volume = FormaterUtils.FormatNumber(temp.VolumeTotal, 3, 0, false);
                                    var preco = FormaterUtils.FormatNumber(temp.PrecoTotal, 2, 0, true);

                                    linhaAfericao = printEngine.NextLine;
                                    WriteToLogicalPage(produto, 2, linhaAfericao, 20);
                                    WriteToLogicalPage(volume, 23, linhaAfericao, 13, TextAlignment.Right);
                                    WriteToLogicalPage(preco, 36, linhaAfericao, 13, TextAlignment.Right);
                                }

                                // Subtotal for this responsible user within the current attendant.
                                // Like the sales totals, precoTotal and volumeTotal are reassigned
                                // at each level rather than accumulated.
                                precoTotal = usuario.Sum(x => x.PrecoTotal);
                                volumeTotal = usuario.Sum(x => x.VolumeTotal);

                                linhaAfericao = printEngine.NextLine;
                                WriteToLogicalPage(FormaterUtils.FormatNumber(volumeTotal, 3, 0, false), 23, linhaAfericao, 13, TextAlignment.Right);
                                WriteToLogicalPage(FormaterUtils.FormatNumber(precoTotal, 2, 0, true), 36, linhaAfericao, 13, TextAlignment.Right);
                            }
                            else
                            {
                                // Summary layout: the user's name and value share one row.
                                precoTotal = usuario.Sum(x => x.PrecoTotal);

                                linhaAfericao = printEngine.NextLine;
                                WriteToLogicalPage(responsavel, 1, linhaAfericao, 34);
                                WriteToLogicalPage(FormaterUtils.FormatNumber(precoTotal, 2, 0, true), 36, linhaAfericao, 13, TextAlignment.Right);
                            }
                        }

                        countAfericao++;

                        // imprime total do frentista
                        WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);

                        // The attendant's calibration total is summed over all of that attendant's
                        // rows, regardless of responsible user.
                        precoTotal = afericoesFrentista.Sum(x => x.PrecoTotal);
                        volumeTotal = afericoesFrentista.Sum(x => x.VolumeTotal);

                        linhaAfericao = printEngine.NextLine;

                        if (!isImprimirResumoAbasteciemntoPorPagamento)
                            WriteToLogicalPage(FormaterUtils.FormatNumber(volumeTotal, 3, 0, false), 23, linhaAfericao, 13, TextAlignment.Right);

                        WriteToLogicalPage(FormaterUtils.FormatNumber(precoTotal, 2, 0, true), 36, linhaAfericao, 13, TextAlignment.Right);

                        // Skips the spacer after the last attendant, in the same way as the sales
                        // section.
                        if (countAfericao < afericoesPorFrentista.Length)
                            WriteToLogicalPage(string.Empty, 1, printEngine.NextLine, width);
                    }

                    // imprime total geral
                    precoTotal = vendasAfericoesAbastecimentos.Sum(x => x.PrecoTotal);
                    // The grand calibration total covers every fetched row. Unlike the sales
                    // section, it is printed even when frentista is set.
                    volumeTotal = vendasAfericoesAbastecimentos.Sum(x => x.VolumeTotal);

                    PrintSimpleLine();
                    linhaAfericao = printEngine.NextLine;

                    // As in the sales totals, the volume figure is printed only in the detailed
                    // layout.
                    if (!isImprimirResumoAbasteciemntoPorPagamento)
                        WriteToLogicalPage(FormaterUtils.FormatNumber(volumeTotal, 3, 0, false), 23, linhaAfericao, 13, TextAlignment.Right);

                    WriteToLogicalPage(FormaterUtils.FormatNumber(precoTotal, 2, 0, true), 36, linhaAfericao, 13, TextAlignment.Right);
                }
            }
        }
    }
}
