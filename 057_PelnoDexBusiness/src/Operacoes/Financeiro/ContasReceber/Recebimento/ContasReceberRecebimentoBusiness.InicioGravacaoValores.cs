/*
 * Opens a receipt for receivable installments and later sets the amounts to be received on it.
 * IniciarRecebimento checks the installments, then saves a new operation, a receipt header and one
 * receipt line per installment, priced at the current moment. GravarValores reloads the lines of
 * the receipt in its arguments and rewrites each line's amounts. It uses the confirmed discount
 * percentage and the interest and fine ratios, or the value received on a bank slip, and puts
 * rounding leftovers on single lines so that the line totals match the confirmed total. Each
 * overload that creates its own entity manager wraps the overload that takes one in a single
 * transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Business.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Fiscal.Enums;
using PelnoDex.Business.Operacoes.Generic;
using Veltatec.Domain.Contracts;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Creates its own entity manager and transaction around the overload that takes one, so
        /// either the operation, header and lines are all committed or none are.
        /// </summary>
        public static DocumentoRecebimentoVO IniciarRecebimento(List<DocumentoParcelaReceberVO> parcelasContaReceber, EmpresaVO empresa, UsuarioVO usuario, bool isBaixaPessoasDiferentes = false, bool IsRenegociada = false)
        {
            DocumentoRecebimentoVO recebimentoEmPagamento;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    
                    recebimentoEmPagamento = IniciarRecebimento(em, parcelasContaReceber, empresa, usuario, isBaixaPessoasDiferentes, IsRenegociada);

                    em.CommitTransaction();
                    
                }
                catch
                {
                    // Rolls back before rethrowing, so no partial operation or header survives a
                    // failure, and the caller still gets the original exception.
                    em.RollbackTransaction();
                    throw;
                }
                
            }

            return recebimentoEmPagamento;
        }

        /// <summary>
        /// Runs inside the caller's entity manager and transaction and leaves committing to the
        /// caller.
        /// </summary>
        public static DocumentoRecebimentoVO IniciarRecebimento(IEntityManager em, List<DocumentoParcelaReceberVO> parcelaContaReceberList, EmpresaVO empresa, UsuarioVO usuario, bool isBaixaPessoasDiferentes = false, bool IsRenegociada = false)
        {
            // This check must come before First() below, which would throw on an empty list.
            if (parcelaContaReceberList.Count == 0)
            {
                throw new Exception("Não é possível iniciar o recebimento quando não há nenhuma parcela envolvida.");
            }

            ClienteVW cliente = parcelaContaReceberList.First().DocumentoContratoReceber.Cliente;

            // When installments of different people are settled together and the receipt is not a
            // renegotiation, the header gets no client. Each line still uses its own installment's
            // client for interest and fine.
            if (isBaixaPessoasDiferentes && !IsRenegociada)
                cliente = null;

            // Validation happens before anything is saved. A single installment whose situation id
            // is not 1 rejects the whole batch.
            if (parcelaContaReceberList.Any(p => p.Situacao.Id != 1))
                throw new InvalidOperationException("Todas as parcelas devem estar em aberto.");

            // The operation is saved first because the header references it.
            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            operacao.Descricao = "Recebimento de Documentos";
            em.Save(operacao);

            DocumentoRecebimentoVO recebimentoEmPagamento = new DocumentoRecebimentoVO();
            recebimentoEmPagamento.Operacao = operacao;
            recebimentoEmPagamento.Cliente = (ClienteVO)cliente;
            // Date and time are stored in separate fields, both taken from the local clock.
            recebimentoEmPagamento.DataRecebimento = DateTime.Now.Date;
            recebimentoEmPagamento.HoraRecebimento = DateTime.Now.TimeOfDay;
            em.Save(recebimentoEmPagamento);

            foreach (var parcelaContaReceber in parcelaContaReceberList)
            {
                // Reusing the local does not change the header, whose Cliente was already assigned
                // and saved above.
                cliente = parcelaContaReceber.DocumentoContratoReceber.Cliente;

                DocumentoRecebimentoParcelaVO recebimentoParcela = new DocumentoRecebimentoParcelaVO();
                decimal valorCapital = MathUtils.Round(parcelaContaReceber.ValorCapitalTotal, 2);
                // Interest and fine use DateTime.Now as the payment date. GravarValores recomputes
                // them with the confirmed receipt date.
                decimal valorJuros = MathUtils.Round(ContaReceberDocumentoParcelaBusiness.GetValorJuros(em, parcelaContaReceber.DocumentoContratoReceber.Empresa, (ClienteVO)cliente, parcelaContaReceber.ValorCapitalTotal, parcelaContaReceber.DataVencimento, DateTime.Now, parcelaContaReceber.Tipo), 2);
                decimal valorMulta = MathUtils.Round(ContaReceberDocumentoParcelaBusiness.GetValorMulta(em, parcelaContaReceber.DocumentoContratoReceber.Empresa, (ClienteVO)cliente, parcelaContaReceber.ValorCapitalTotal, parcelaContaReceber.DataVencimento, DateTime.Now, parcelaContaReceber.Tipo), 2);
                // Each part is rounded before summing, so capital 100.004, interest 1.235 and fine
                // 2.00 give a total of 100.00 + 1.24 + 2.00 = 103.24, assuming MathUtils.Round
                // rounds half up.
                decimal valorTotal = valorCapital + valorJuros + valorMulta;

                recebimentoParcela.DocumentoRecebimento = recebimentoEmPagamento;
                recebimentoParcela.DocumentoParcelaReceber = parcelaContaReceber;
                recebimentoParcela.DataRecebimento = DateTime.Now.Date;
                recebimentoParcela.HoraRecebimento = DateTime.Now.TimeOfDay;
                recebimentoParcela.ValorCapitalReceber = valorCapital;
                recebimentoParcela.ValorJurosReceber = valorJuros;
                recebimentoParcela.ValorMultaReceber = valorMulta;
                recebimentoParcela.ValorTotalReceber = valorTotal;
                em.Save(recebimentoParcela);
            }

            // Saves the header again after its lines exist and returns it.
            em.Save(recebimentoEmPagamento);

            return recebimentoEmPagamento;
        }

        /// <summary>
        /// Same transaction pattern as the first IniciarRecebimento overload: commit on success,
        /// rollback and rethrow on any failure.
        /// </summary>
        public static void GravarValores(ConfirmarRecebimentoArgs args, Dictionary<string, BoletoRetornoRecebimentoArgs> boletosParaLiquidacao = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    GravarValores(em, args, boletosParaLiquidacao);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs in the caller's transaction. The lines it reads must already exist for
        /// args.Recebimento, as created by IniciarRecebimento.
        /// </summary>
        public static void GravarValores(IEntityManager em, ConfirmarRecebimentoArgs args, Dictionary<string, BoletoRetornoRecebimentoArgs> boletosParaLiquidacao = null)
        {
            DocumentoRecebimentoParcelaVO parcelaEx = new DocumentoRecebimentoParcelaVO();
            // Through the empty instance parcelaEx, the lambdas name the installment fields that
            // GetRecebimentoParcelas receives: capital, liquidated value, due date, company id and
            // client id.
            IList<DocumentoRecebimentoParcelaVO> recebimentoParcelas = GetRecebimentoParcelas(em, args.Recebimento, () => parcelaEx.DocumentoParcelaReceber.ValorCapitalTotal, () => parcelaEx.DocumentoParcelaReceber.ValorLiquidado, () => parcelaEx.DocumentoParcelaReceber.DataVencimento, () => parcelaEx.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id, () => parcelaEx.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id);

            // Starts at the confirmed total and is reduced by every line's total, so what remains
            // after the loop is the rounding leftover.
            decimal totalReceber = args.ValorTotal;
            decimal totalReceberValorCapital = 0, totalReceberValorJuros = 0, totalReceberValorMulta = 0;

            //só para controle de diferenças
            decimal totalGravadoValorCapital = 0, totalGravadoValorJuros = 0, totalGravadoValorMulta = 0;
            //ultima parcela com juros ou multa para adicionar diferença
            DocumentoRecebimentoParcelaVO parcelaUltimaJuros = recebimentoParcelas.Last();
            // parcelaUltimaJuros starts as the last line, and Last() throws if the receipt has no
            // lines. It ends as the last line with positive interest or fine.
            // ultimoRecebimentoParcela ends as the last line processed.
            DocumentoRecebimentoParcelaVO ultimoRecebimentoParcela = null;

            foreach (DocumentoRecebimentoParcelaVO recebimentoParcela in recebimentoParcelas)
            {
                DocumentoParcelaReceberVO parcelacontaReceberNovo = recebimentoParcela.DocumentoParcelaReceber;
                // valorCapital holds the discount here, not the capital. For example, 150.00 at
                // 10% gives 15.00 of discount and a net capital of 135.00.
                decimal valorCapital = MathUtils.Round(recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal * (args.PercentualDescontoCapital / 100), 2);
                totalGravadoValorCapital += valorCapital;
                decimal valorCapitalBruto = MathUtils.Round(recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal - valorCapital, 2);
                decimal valorJuros = 0, valorMulta = 0;      

                valorJuros = MathUtils.Round(ContaReceberDocumentoParcelaBusiness.GetValorJuros(em, parcelacontaReceberNovo.DocumentoContratoReceber.Empresa, (ClienteVO)parcelacontaReceberNovo.DocumentoContratoReceber.Cliente, parcelacontaReceberNovo.ValorCapitalTotal, parcelacontaReceberNovo.DataVencimento, args.DataRecebimento ?? DateTime.Now, parcelacontaReceberNovo.Tipo), 2);
                if (args.ValorJurosMaximo > 0)
                {
                    // Scales the computed interest by ValorJuros / ValorJurosMaximo. For example,
                    // 4.00 computed with a maximum of 8.00 and a confirmed 6.00 gives 4.00 × 0.75
                    // = 3.00.
                    valorJuros = MathUtils.Round(valorJuros * (args.ValorJuros * 100 / args.ValorJurosMaximo / 100), 2);
                }
                else
                {
                    // A maximum of zero or less zeroes the interest and also keeps the ratio from
                    // dividing by zero.
                    valorJuros = 0;
                }

                totalGravadoValorJuros += valorJuros;

                valorMulta = MathUtils.Round(ContaReceberDocumentoParcelaBusiness.GetValorMulta(em, parcelacontaReceberNovo.DocumentoContratoReceber.Empresa, (ClienteVO)parcelacontaReceberNovo.DocumentoContratoReceber.Cliente, parcelacontaReceberNovo.ValorCapitalTotal, parcelacontaReceberNovo.DataVencimento, args.DataRecebimento ?? DateTime.Now, parcelacontaReceberNovo.Tipo), 2);
                if (args.ValorMultaMaximo > 0)
                {
                    // The fine is scaled the same way, by ValorMulta / ValorMultaMaximo.
                    valorMulta = MathUtils.Round(valorMulta * (args.ValorMulta * 100 / args.ValorMultaMaximo / 100), 2);
                }
                else
                {
                    valorMulta = 0;
                }

                totalGravadoValorMulta += valorMulta;

                ultimoRecebimentoParcela = recebimentoParcela;

                // This choice uses the interest and fine computed above, before any bank slip
                // override below.
                if (valorJuros > 0 || valorMulta > 0)
                    parcelaUltimaJuros = recebimentoParcela;
                
                decimal valorTotal = valorCapitalBruto + valorJuros + valorMulta;

                // For an installment found by primary key in the bank slip returns, the received
                // value replaces the computed total. The running totals keep the discount,
                // interest and fine computed above.
                if (boletosParaLiquidacao != null && boletosParaLiquidacao.ContainsKey(recebimentoParcela.DocumentoParcelaReceber.PrimaryKey))
                {
                    valorTotal = boletosParaLiquidacao[recebimentoParcela.DocumentoParcelaReceber.PrimaryKey].ValorRecebido;
                    valorJuros = valorMulta = valorCapital = 0;
                    // Anything received above the capital becomes interest, and any shortfall
                    // becomes discount. For example, capital 100.00 received as 103.50 gives
                    // interest 3.50, received as 98.00 gives discount 2.00, and an exact match
                    // gives zero for both.
                    if ((valorTotal - recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal) > 0)
                    {
                        valorJuros = valorTotal - recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal;
                    }
                    else if ((valorTotal - recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal) < 0)
                    {
                        valorCapital = recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal - valorTotal;
                    }

                }

                totalReceber -= valorTotal;
                // Despite its name, this accumulates line totals. It is compared with
                // args.ValorTotal after the leftover is added.
                totalReceberValorCapital += valorTotal;
                

                // The amount to receive keeps the full capital, and the discount is stored
                // separately in ValorDescontoReceber.
                recebimentoParcela.ValorCapitalReceber = recebimentoParcela.DocumentoParcelaReceber.ValorCapitalTotal;
                recebimentoParcela.ValorDescontoReceber = valorCapital;
                recebimentoParcela.ValorJurosReceber = valorJuros;
                recebimentoParcela.ValorMultaReceber = valorMulta;
                recebimentoParcela.ValorTotalReceber = valorTotal;
                recebimentoParcela.PercentualDescontoReceber = args.PercentualDescontoCapital;
                recebimentoParcela.PercentualJurosReceber = args.PercentualJuros;
                recebimentoParcela.PercentualMultaReceber = args.PercentualMulta;
                // Received amounts are reset to zero, so this step only prepares what is to be
                // received.
                recebimentoParcela.ValorCapitalRecebido = 0;
                recebimentoParcela.ValorDescontoRecebido = 0;
                recebimentoParcela.ValorJurosRecebido = 0;
                recebimentoParcela.ValorMultaRecebido = 0;
                recebimentoParcela.ValorTotalRecebido = 0;
                // Saves only the listed fields of the line.
                em.Save(recebimentoParcela,
                    () => recebimentoParcela.ValorCapitalReceber,
                    () => recebimentoParcela.ValorDescontoReceber,
                    () => recebimentoParcela.ValorJurosReceber,
                    () => recebimentoParcela.ValorMultaReceber,
                    () => recebimentoParcela.ValorTotalReceber,
                    () => recebimentoParcela.PercentualDescontoReceber,
                    () => recebimentoParcela.PercentualJurosReceber,
                    () => recebimentoParcela.PercentualMultaReceber,
                    () => recebimentoParcela.ValorCapitalRecebido,
                    () => recebimentoParcela.ValorDescontoRecebido,
                    () => recebimentoParcela.ValorJurosRecebido,
                    () => recebimentoParcela.ValorMultaRecebido,
                    () => recebimentoParcela.ValorTotalRecebido);
            }

            //diferenca capital
            decimal diferencaCapital = args.ValorDescontoCapital - totalGravadoValorCapital;
            //adicionar diferencca de juros na ultima parcela com valor
            if (parcelaUltimaJuros != null)
            {
                // Interest grows by the total leftover plus the discount difference. For example,
                // a leftover of 0.01 with a confirmed discount of 25.00 against 24.99 recorded
                // gives 0.02 more interest, while the line total grows only by the 0.01 leftover.
                parcelaUltimaJuros.ValorJurosReceber += totalReceber - (diferencaCapital * -1);
                parcelaUltimaJuros.ValorTotalReceber += totalReceber;
                em.Save(parcelaUltimaJuros,
                    () => parcelaUltimaJuros.ValorJurosReceber,
                    () => parcelaUltimaJuros.ValorMultaReceber,
                    () => parcelaUltimaJuros.ValorTotalReceber);
                // The line totals plus the leftover equal args.ValorTotal again, which the check
                // below relies on.
                totalReceberValorCapital += totalReceber;
            }

            //adicionar diferença de desconto na ultima parcela
            ultimoRecebimentoParcela.ValorDescontoReceber += diferencaCapital;
            // The rounding difference between the confirmed discount and the sum of the rounded
            // per-line discounts is stored here, even if this line differs from the one that took
            // the leftover.
            em.Save(ultimoRecebimentoParcela,
                () => ultimoRecebimentoParcela.ValorDescontoReceber);
            // Any mismatch throws, and the wrapping transaction rolls back every line saved above.
            if (totalReceberValorCapital != args.ValorTotal)
            {
                throw new Exception("Valor processado não é igual ao valor total.");
            }
        }

    }
}
