/*
 * Prints the calculated totals of a cash register closing (fechamento) for one opening (abertura)
 * record. A local function asks the business layer for the closing view of that opening. The
 * method then writes one line per calculated value and a final total line through the shared print
 * engine. It throws when no totals come back.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Model;
using System.Windows.Forms;
using Veltatec.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using log4net;
using Veltatec.NFe.Model;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using Veltatec.Base.Enums;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using PelnoDex.PDV.Domain;

namespace PelnoDex.PDV.Helpers
{
    public static partial class PrintEngineHelper
    {
        #region Relatorio Fechamento
        /// <summary>
        /// width is the printable line width in columns. The value column starts at column 31 and
        /// takes the remaining width - 30 columns; with the default 80, values are right-aligned
        /// across columns 31 to 80.
        /// </summary>
        public static void ExecuteReportFechamento(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, int width = 80, bool print = true)
        {
            // Builds the closing view by passing em, the opening and a list of property
            // expressions (conference, calculated and difference values for each payment type) to
            // the business call. It returns whatever that call yields, which can be null.
            FinanceiroRegistradoraAberturaVW GetAberturaEncerramento()
            {
                FinanceiroRegistradoraAberturaVW aberturaEncerramento = new FinanceiroRegistradoraAberturaVW();

                // atualiza ValoresConferencia e ValoresCalculados
                aberturaEncerramento = FinanceiroRegistradoraMovimentoBusiness.GetAberturaEncerramento(em, abertura, ExpressionList.New(
                    () => aberturaEncerramento.ValorConferenciaDinheiro,
                    () => aberturaEncerramento.ValorConferenciaCartao,
                    () => aberturaEncerramento.ValorConferenciaPrazo,
                    () => aberturaEncerramento.ValorConferenciaCheque,
                    () => aberturaEncerramento.ValorConferenciaVale,
                    () => aberturaEncerramento.ValorConferenciaBoleto,
                    () => aberturaEncerramento.ValorConferenciaCredito,
                    () => aberturaEncerramento.ValorConferenciaPix,
                    () => aberturaEncerramento.ValorConferenciaDeposito,
                    () => aberturaEncerramento.ValorConferenciaTroca,
                    () => aberturaEncerramento.ValorCalculadoDinheiro,
                    () => aberturaEncerramento.ValorCalculadoCartao,
                    () => aberturaEncerramento.ValorCalculadoPrazo,
                    () => aberturaEncerramento.ValorCalculadoCheque,
                    () => aberturaEncerramento.ValorCalculadoVale,
                    () => aberturaEncerramento.ValorCalculadoBoleto,
                    () => aberturaEncerramento.ValorCalculadoCredito,
                    () => aberturaEncerramento.ValorCalculadoPix,
                    () => aberturaEncerramento.ValorCalculadoDeposito,
                    () => aberturaEncerramento.ValorCalculadoTroca,
                    () => aberturaEncerramento.ValorDiferencaDinheiro,
                    () => aberturaEncerramento.ValorDiferencaCartao,
                    () => aberturaEncerramento.ValorDiferencaPrazo,
                    () => aberturaEncerramento.ValorDiferencaCheque,
                    () => aberturaEncerramento.ValorDiferencaVale,
                    () => aberturaEncerramento.ValorDiferencaBoleto,
                    () => aberturaEncerramento.ValorDiferencaCredito,
                    () => aberturaEncerramento.ValorDiferencaPix,
                    () => aberturaEncerramento.ValorDiferencaDeposito,
                    () => aberturaEncerramento.ValorDiferencaTroca
                    ));

                return aberturaEncerramento;
            }

            // The local function is only declared above; this line is where the business query
            // actually runs.
            FinanceiroRegistradoraAberturaVW aberturaCalculada = GetAberturaEncerramento();

            // A null result means there are no totals to print, so the report stops with an
            // exception before any line is written.
            if (aberturaCalculada == null)
            {
                throw new InvalidOperationException("Totais calculados inválidos.");
            }

            Dictionary<string, decimal> valoresCalculados = aberturaCalculada.GetValoresCalculados();
            foreach (KeyValuePair<string, decimal> kv in valoresCalculados)
            {
                // The row is read once so that the label and its value land on the same printed
                // line.
                int currentLine = printEngine.NextLine;
                WriteToLogicalPage(kv.Key.ToUpper(), 1, currentLine, 30);
                // Each value is formatted with two decimals and gets a trailing " +", marking it
                // as one addend of the total printed below.
                WriteToLogicalPage(FormaterUtils.FormatNumber(kv.Value, 2) + " +", 31, currentLine, width - 30, TextAlignment.Right);
            }

            // The total uses its own NextLine row and spans the full width, right-aligned, so its
            // " =" sits under the " +" markers above.
            WriteToLogicalPage(FormaterUtils.FormatNumber(aberturaCalculada.ValorCalculadoTotal, 2) + " =", 1, printEngine.NextLine, width, TextAlignment.Right);
        }
        #endregion
    }
}
