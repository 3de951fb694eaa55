/*
 * Starts, prices and confirms a payment of accounts-payable instalments through three steps that
 * share the payment lines saved in the database. IniciarPagamento checks the instalments and saves
 * an operation, a payment header and one payment line per instalment, each with capital and
 * interest worked out as of now. GravarValores reloads those lines by operation and company,
 * applies the discount and the scaled interest, and puts the gap between the requested total and
 * the sum of the lines onto a single line. ConfirmarPagamento reloads the lines and spreads
 * args.ValorPago over them in list order: each line is settled in full, only the last may be
 * short, and any surplus is added to the interest of the last line processed. The *Pagar values
 * written by the first two steps are what confirmation reads, so the steps must run in that order.
 * The overloads without a manager open their own transaction and roll it back on any exception.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    /// <summary>
    /// Class: ContasPagarPagamentoBusiness
    /// Logica de negocio do pagamento da conta a pagar
    /// </summary>
    public static partial class ContasPagarPagamentoBusiness
    {
        /// <summary>
        /// Iniciar Pagamento
        /// </summary>
        /// <param name="em">Manager de entidades</param>
        /// <param name="parcelasContaPagarList">Parcelas de contas a pagar</param>
        /// <param name="empresa">Empresa</param>
        /// <param name="usuario">Usuario</param>
        /// <param name="IsRenegociada">Documento marcado para embutir os juros.</param>
        /// <returns></returns>
        public static DocumentoPagamentoVO IniciarPagamento(IEntityManager em, IList<DocumentoParcelaPagarVO> parcelasContaPagarList, EmpresaVO empresa, UsuarioVO usuario, bool IsRenegociada)
        {
            try
            {
                // The company preference decides whether one payment may cover instalments of
                // different people; it drives both the header's person and the same-person check
                // below.
                bool IsBaixaPessoasDiferentes = PreferenciaEmpresaFinanceiroBusiness.IsBaixaPessoasDiferentes(em, empresa);

                // Verificar se as parcelas proveem da mesma pessoa
                PessoaVO pessoaUnica = parcelasContaPagarList.First().DocumentoContratoPagar.Pessoa;

                // With the preference on and no renegotiation, the header starts without a person.
                // With the preference off, or when renegotiating, it keeps the first instalment's
                // person.
                if (IsBaixaPessoasDiferentes && !IsRenegociada)
                {
                    pessoaUnica = null;
                }

                // Groups instalments by their contract's person and keeps one key per group, so
                // the count below is the number of distinct people as the grouping sees them.
                var pessoas = parcelasContaPagarList.GroupBy(x => x.DocumentoContratoPagar.Pessoa, y => y.DocumentoContratoPagar.Pessoa.Id, (z, t) => z);

                // A single person always wins, even when the preference cleared pessoaUnica above:
                // two instalments of the same person give that person to the header.
                if (pessoas.Count() == 1)
                {
                    pessoaUnica = pessoas.First();
                }

                foreach (var pagamentoParcela in parcelasContaPagarList)
                {
                    // The check applies only when the preference is off. pessoaUnica is then never
                    // null, so a second person anywhere in the list stops the whole payment before
                    // anything is saved.
                    if (!IsBaixaPessoasDiferentes && pessoaUnica != null && pagamentoParcela.DocumentoContratoPagar.Pessoa.Id != pessoaUnica.Id)
                    {
                        throw new Exception("Todas as parcelas devem pertencer a mesma pessoa.");
                    }

                    // Verificar se a parcela esta aberta
                    if (pagamentoParcela.Situacao.Id != (DocumentoSituacaoEnum.Aberto).ToInteger())
                    {
                        // Only instalments still in the Aberto situation may start a payment; one
                        // instalment in any other state aborts the call.
                        throw new Exception("Todas as parcelas devem estar em aberto.");
                    }
                }

                // Gerar operacao
                OperacaoVO operacaoVO = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                // The operation is saved before the header because the header and, through it,
                // every payment line refer to it; GravarValores later finds the lines by this
                // operation's Id and company.
                operacaoVO.Descricao = "Pagamento de Documentos";

                // Salvar a entidade
                em.Save(operacaoVO);

                // Criar a entidade
                DocumentoPagamentoVO pagamentoContaPagar = new DocumentoPagamentoVO();
                pagamentoContaPagar.Operacao = operacaoVO;
                // Null here means the payment spans several people.
                pagamentoContaPagar.Pessoa = pessoaUnica;
                // Date and time come from separate calls to DateTime.Now, so they can differ
                // slightly, and the same is true for each line below.
                pagamentoContaPagar.DataPagamento = DateTime.Now;
                pagamentoContaPagar.HoraPagamento = DateTime.Now.TimeOfDay;

                // Salvar a entidade
                em.Save(pagamentoContaPagar);

                // Salvar os itens
                foreach (var item in parcelasContaPagarList)
                {
                    DocumentoPagamentoParcelaVO pagamentoParcela = new DocumentoPagamentoParcelaVO();

                    // These are provisional figures with no discount and interest taken as of this
                    // moment; GravarValores recomputes and overwrites them.
                    decimal valorCapitalPagar = MathUtils.Round(item.ValorCapitalTotal, 2);
                    // Interest is computed on the full capital from the due date to now and
                    // rounded to two places before the sum, so the line total is exactly capital
                    // plus interest.
                    decimal valorJurosPagar = MathUtils.Round(ContaPagarDocumentoParcelaBusiness.GetValorJuros(item, item.ValorCapitalTotal, item.DataVencimento, DateTime.Now), 2);
                    decimal valorTotalPagar = valorCapitalPagar + valorJurosPagar;

                    // DocumentoPagamentoParcelaVO
                    pagamentoParcela.DocumentoPagamento = pagamentoContaPagar;
                    pagamentoParcela.DocumentoParcelaPagar = item;
                    pagamentoParcela.DataPagamento = DateTime.Now;
                    pagamentoParcela.HoraPagamento = DateTime.Now.TimeOfDay;
                    pagamentoParcela.ValorCapitalPagar = valorCapitalPagar;
                    pagamentoParcela.ValorJurosPagar = valorJurosPagar;
                    pagamentoParcela.ValorTotalPagar = valorTotalPagar;

                    // Salvar a entidade
                    em.Save(pagamentoParcela);
                }

                // Salvar a entidade
                em.Save(pagamentoContaPagar);

                // The header is saved a second time after its lines; the returned object is the
                // one the lines reference.
                return pagamentoContaPagar;
            }
            catch
            {
                // Only rethrows, so every exception, including the one First() raises on an empty
                // list, reaches the caller unchanged and nothing here undoes saves already made
                // with em.
                throw;
            }
        }

        /// <summary>
        /// Runs GravarValores in a fresh entity manager and transaction: all line and instalment
        /// updates commit together, or none do if any step, including the final total check,
        /// throws.
        /// </summary>
        public static IList<DocumentoPagamentoParcelaVO> GravarValores(ConfirmarPagamentoArgs args)
        {
            IList<DocumentoPagamentoParcelaVO> pagamentoParcelas;

            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    pagamentoParcelas = GravarValores(manager, args);

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();

                    throw;
                }
            }

            return pagamentoParcelas;
        }

        /// <summary>
        /// Recomputes every payment line of args.Pagamento's operation from the user's choices: a
        /// percentage discount per line, interest scaled to the amount the user chose, and a final
        /// adjustment so the lines add up exactly to args.ValorTotal.
        /// </summary>
        public static IList<DocumentoPagamentoParcelaVO> GravarValores(IEntityManager em, ConfirmarPagamentoArgs args)
        {
            DocumentoPagamentoParcelaVO pagamentoParcelaVO = new DocumentoPagamentoParcelaVO();
            
            // Only the listed instalment columns are loaded, which are the ones the interest
            // calculation and the daily-rate update below read.
            IList<DocumentoPagamentoParcelaVO> pagamentoParcelas = em.GetAllList(pagamentoParcelaVO, ExpressionList.New(
                () => pagamentoParcelaVO.DocumentoParcelaPagar.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.JurosPessoa,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.ValorRestante,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DataVencimento,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.Situacao.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.PercentualTotalJuros,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.PercentualJurosDiario
            ), DetachedCriteria.New(
                () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Id == args.Pagamento.Operacao.Id,
                () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Empresa.Id == args.Pagamento.Operacao.Empresa.Id
            ));

            // Starts at the requested total and loses each line's total, so after the loop it
            // holds what the lines still need to add up to args.ValorTotal; it may be negative.
            decimal ValorTotalVerificador = args.ValorTotal;
            decimal ValorTotalConfimarPagamento = 0;
            decimal descontoCapital = 0;
            decimal ValorJurosTotal = 0;

            // Last() throws when the operation has no lines. Otherwise this is the fallback target
            // for the adjustment when no line ends up with positive interest.
            DocumentoPagamentoParcelaVO ultimoPagamentoParcela = pagamentoParcelas.Last();
            // Despite its name, the loop reassigns this on every pass, so after the loop it is the
            // last line in the list; it receives the fixed discount.
            DocumentoPagamentoParcelaVO primeiroPagamentoParcela = null;

            foreach (var pagamentoParcela in pagamentoParcelas)
            {
                var item = pagamentoParcela.DocumentoParcelaPagar;
                // Percentage discount on the full capital, e.g. capital 200.00 at 5 percent gives
                // 10.00.
                decimal ValorDesconto = MathUtils.Round(pagamentoParcela.DocumentoParcelaPagar.ValorCapitalTotal *
                    (args.PercentualDescontoCapital / 100), 2);
                descontoCapital += ValorDesconto;

                decimal ValorCapital = MathUtils.Round(pagamentoParcela.DocumentoParcelaPagar.ValorCapitalTotal - ValorDesconto, 2);
                // Interest comes from the full capital, not the discounted one, measured from the
                // due date to now.
                decimal ValorJuros = MathUtils.Round(ContaPagarDocumentoParcelaBusiness.GetValorJuros(item, item.ValorCapitalTotal, item.DataVencimento, DateTime.Now), 2);

                // When a maximum is given, the computed interest is scaled by args.ValorJuros /
                // args.ValorJurosMaximo. When it is zero or less, the computed interest is kept
                // whole.
                if (args.ValorJurosMaximo > 0)
                {
                    // For example, computed interest 6.00 with ValorJuros 15 and ValorJurosMaximo
                    // 30 gives 6.00 * 0.5 = 3.00.
                    ValorJuros = MathUtils.Round(ValorJuros * (((args.ValorJuros * 100) / args.ValorJurosMaximo) / 100), 2);
                    ValorJurosTotal += ValorJuros;
                }

                // Verificar se o ultimo pagamento tem juros diferente de 0
                primeiroPagamentoParcela = pagamentoParcela;
                // By the end, ultimoPagamentoParcela is the last line with positive interest, or
                // the list's last line if none had any.
                if (ValorJuros > 0)
                {
                    ultimoPagamentoParcela = pagamentoParcela;
                }

                // Each line total is capital minus discount plus interest, the same rule
                // ConfirmarPagamento uses to settle a line.
                decimal ValorPorParcela = ValorCapital + ValorJuros;

                // Processar parcelas pagar caso tenha desconto ou juros
                ValorTotalVerificador -= ValorPorParcela;

                ValorTotalConfimarPagamento += ValorPorParcela;

                // Receber e atualizar o percentual de juros diario
                int DiasDeAtraso = (DateTime.Now - item.DataVencimento).Days;

                // Days counts whole elapsed days, so an instalment due less than a full day ago
                // counts as not late.
                if (DiasDeAtraso > 0)
                {
                    // This stores the implied daily rate, derived back from the interest actually
                    // charged. For example, interest of 3.00 on capital 100.00 over 10 days late
                    // gives 0.3 per day. ValorCapital is capital after discount; when a 100%
                    // discount makes it zero, the instalment keeps its stored rate.
                    if (ValorCapital != 0)
                        pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario = MathUtils.Round(ValorJuros * 100 / ValorCapital, 5) / DiasDeAtraso;
                }
                else
                {
                    // An instalment that is not late is stored with no daily rate.
                    pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario = 0;
                }

                // Only the daily-rate column is written; the other instalment fields loaded above
                // stay untouched.
                em.Save(pagamentoParcela.DocumentoParcelaPagar, () => pagamentoParcela.DocumentoParcelaPagar.PercentualJurosDiario);

                // Pagamento
                pagamentoParcela.ValorCapitalPagar = pagamentoParcela.DocumentoParcelaPagar.ValorCapitalTotal;
                // ValorCapitalPagar keeps the full capital and the discount is stored apart, so
                // ConfirmarPagamento pays capital minus discount.
                pagamentoParcela.ValorDescontoPagar = ValorDesconto;
                pagamentoParcela.ValorJurosPagar = ValorJuros;
                pagamentoParcela.ValorTotalPagar = ValorPorParcela;
                pagamentoParcela.PercentualDescontoPagar = args.PercentualDescontoCapital;
                pagamentoParcela.PercentualJurosPagar = args.PercentualJuros;
                // The paid fields are zeroed here and filled only by ConfirmarPagamento.
                pagamentoParcela.ValorCapitalPago = 0;
                pagamentoParcela.ValorDescontoPago = 0;
                pagamentoParcela.ValorJurosPago = 0;
                pagamentoParcela.ValorTotalPago = 0;

                // Salvar
                em.Save(pagamentoParcela);
            }

            // The part of the requested discount that the percentage did not cover, e.g.
            // ValorDescontoCapital 12.00 with 10.00 from percentages leaves 2.00.
            decimal descontoRestante = args.ValorDescontoCapital - descontoCapital;// Descontos gerais
            if (ultimoPagamentoParcela != null)
            {
                // The interest takes the gap plus the leftover discount, so the line still nets to
                // its new total once that discount is added to primeiroPagamentoParcela. For one
                // line with capital 100, interest 5 and requested total 103 with a 2.00 discount,
                // the gap is -2, interest stays 5 and the total becomes 103.
                ultimoPagamentoParcela.ValorJurosPagar += (ValorTotalVerificador - (descontoRestante * -1));
                // The total takes only the gap, so the sum of line totals becomes exactly
                // args.ValorTotal.
                ultimoPagamentoParcela.ValorTotalPagar += ValorTotalVerificador;

                // Salvar
                em.Save(ultimoPagamentoParcela);

                // After this addition the running sum equals args.ValorTotal, the same figure the
                // check below compares it with.
                ValorTotalConfimarPagamento += ValorTotalVerificador;
            }

            // Atualizar o desconto
            primeiroPagamentoParcela.ValorDescontoPagar += descontoRestante;

            // Salvar
            em.Save(primeiroPagamentoParcela);

            // Verificacao se as parcelas foram processadas corretamente
            if (ValorTotalConfimarPagamento != args.ValorTotal)
            {
                // Thrown inside the transaction opened by the other overload, so all the line and
                // instalment saves made above are rolled back.
                throw new Exception("Valor processado não é igual ao valor total.");
            }

            return pagamentoParcelas;
        }

        /// <summary>
        /// Confirmar pagamento
        /// </summary>
        /// <param name="em">EntityManager</param>
        /// <param name="args">Argumentos do pagamento</param>
        /// <returns></returns>
        public static void ConfirmarPagamento(IEntityManager em, ConfirmarPagamentoArgs args)
        {
            // Both situations are looked up once, before the loop, and reused for every
            // instalment.
            DocumentoSituacaoVO situacaoLiquidado = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Liquidado);
            DocumentoSituacaoVO situacaoLiquidadoParcialmente = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.LiquidadoParcialmente);

            DocumentoPagamentoParcelaVO pagamentoParcelaVO = new DocumentoPagamentoParcelaVO();
            // Adicionar colunas necessarias para realizar a consulta
            IList<DocumentoPagamentoParcelaVO> pagamentoParcelas = GetPagamentoParcelas(em, args.Pagamento, ExpressionList.New(
                () => pagamentoParcelaVO, // Este nao carrega automaticamente
                () => pagamentoParcelaVO.ValorTotalPagar,
                () => pagamentoParcelaVO.ValorCapitalPagar,
                () => pagamentoParcelaVO.ValorDescontoPagar,
                () => pagamentoParcelaVO.ValorJurosPagar,
                () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Id,
                () => pagamentoParcelaVO.DocumentoPagamento.Operacao.Empresa.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DataVencimento,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DataEmissao,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.Refaturada,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.Tipo,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.Parcela,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoPagamento.Operacao.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoPagamento.Operacao.Empresa.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.OperacaoPagamento.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.OperacaoGeradora.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.OperacaoGeradora.Empresa.Id,
                  () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.Empresa.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.DocumentoContratoPagar.OperacaoPagamento.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.CentroCusto.Id,
                () => pagamentoParcelaVO.DocumentoParcelaPagar.CentroCusto.Descricao
            ));

            // Pagamento parcial
            bool IsPagamentoParcial = false;

            // Total que esta sendo pago
            decimal ValorTotalDoPagamento = args.ValorPago;

            decimal ValorLiquidadoParaTotalConta = 0;
            decimal ValorLiquidadoParaPagamento = 0;
            decimal ValorRestante = 0;

            // Pega a primeira parcela para inserir as informações da conta
            DocumentoPagamentoParcelaVO primeiroPagamentoParcela = pagamentoParcelas.First();

            // The index and last position let the loop allow a short payment only on the final
            // line.
            int i = 0;
            int ultimoIndice = pagamentoParcelas.Count - 1;

            foreach (var pagamentoParcela in pagamentoParcelas)
            {
                // Verificar se o valor que esta sendo pago ja atingiu todas as parcelas (NÃO PODE CAIR AQUI NUNCA)
                if (ValorTotalDoPagamento <= 0)
                {
                    // Reached when the amount paid is used up before a later line, e.g. a payment
                    // of 100 against lines of 60 and 40 with 1 extra interest leaves nothing for a
                    // third line.
                    throw new Exception("O valor pago deve atingir todas as parcelas.");
                }

                // Armazenar o pagamento parcela
                primeiroPagamentoParcela = pagamentoParcela;

                decimal valorCapitalPago = 0;
                decimal valorDescontoPago = 0;
                decimal valorJurosPago = 0;
                decimal valorLiquidadoParaPagamentoParcela = 0;

                // Verificar se o valor a pagar eh menor que o valorTotal da parcela
                // O valor total pagar ja inclue o desconto de capital e juros
                if (ValorTotalDoPagamento < pagamentoParcela.ValorTotalPagar)
                {
                    // A shortfall on any line but the last aborts the confirmation, so at most one
                    // instalment is ever partly paid.
                    if (i < ultimoIndice)
                    {
                        throw new Exception("Não possível realizar o pagamento parcial de mais de uma parcela.");
                    }

                    // Once set, the flag makes this line LiquidadoParcialmente and ends the loop
                    // after its saves.
                    IsPagamentoParcial = true;

                    // Processar de forma diferente, o total a pagar eh menor que o valor que vai ser pago, chamando de pagamento parcial
                    // Realizar a verificação se o valor a pagar não eh menor que o (capital - desconto de capital)
                    // se for menor, então o valor de desconto e os juros estão incluidos no valor de pagamento do capital
                    if (ValorTotalDoPagamento < (pagamentoParcela.ValorCapitalPagar - pagamentoParcela.ValorDescontoPagar))
                    {
                        // When the money does not even cover capital minus discount, all of it
                        // counts as capital and both the discount and the interest stay at zero,
                        // e.g. 60.00 paid against capital 100.00 gives capital paid 60.00.
                        valorCapitalPago = ValorTotalDoPagamento;
                    }
                    else
                    {
                        // Manter o capital completo, descontar o desconto fixo e pegar o restante substraindo nos juros
                        valorCapitalPago = pagamentoParcela.ValorCapitalPagar;
                        // Here the money covers capital minus discount, so the whole discount is
                        // granted and only the rest counts as interest.
                        valorDescontoPago = pagamentoParcela.ValorDescontoPagar;
                        // - Atualiza o juros
                        if (ValorTotalDoPagamento - (valorCapitalPago - valorDescontoPago) > 0)
                        {
                            // Calcula o juros
                            valorJurosPago = ValorTotalDoPagamento - (valorCapitalPago - valorDescontoPago);
                        }
                        else
                        {
                            // Reached only when the amount exactly equals capital minus discount,
                            // since the branch above ensures it is not smaller.
                            valorJurosPago = 0;
                        }
                    }
                }
                else
                {
                    // Manter o capital completo, descontar o desconto fixo e manter os juros
                    valorCapitalPago = pagamentoParcela.ValorCapitalPagar;
                    valorDescontoPago = pagamentoParcela.ValorDescontoPagar;
                    // A line settled in full takes exactly the amounts GravarValores planned.
                    valorJurosPago = pagamentoParcela.ValorJurosPagar;
                }

                // Total que vai ser atualizado na conta
                valorLiquidadoParaPagamentoParcela = (valorCapitalPago - valorDescontoPago) + valorJurosPago;

                // Atualizar pagamento parcelas
                pagamentoParcela.DataPagamento = args.Pagamento.DataPagamento;
                // The date comes from the payment header but the time from the clock, so the two
                // can describe different days.
                pagamentoParcela.HoraPagamento = DateTime.Now.TimeOfDay;
                pagamentoParcela.ValorCapitalPago = valorCapitalPago;
                pagamentoParcela.ValorDescontoPago = valorDescontoPago;
                pagamentoParcela.ValorJurosPago = valorJurosPago;
                pagamentoParcela.ValorTotalPago = valorLiquidadoParaPagamentoParcela;

                // Atualizar o documento        
                pagamentoParcela.DocumentoParcelaPagar.DocumentoPagamento = args.Pagamento;
                pagamentoParcela.DocumentoParcelaPagar.DataPagamento = args.Pagamento.DataPagamento;
                pagamentoParcela.DocumentoParcelaPagar.HoraPagamento = DateTime.Now.TimeOfDay;
                // The liquidated amount is the capital minus discount plus interest just worked
                // out, e.g. capital 100, no discount, interest 4 gives 104.
                pagamentoParcela.DocumentoParcelaPagar.ValorLiquidado = valorLiquidadoParaPagamentoParcela;
                // Set to zero for partial payments too; the unpaid remainder is passed to
                // ProcessarPagamentoParcial instead of staying on this instalment.
                pagamentoParcela.DocumentoParcelaPagar.ValorRestante = 0;
                pagamentoParcela.DocumentoParcelaPagar.ValorTotalDesconto = valorDescontoPago;
                pagamentoParcela.DocumentoParcelaPagar.PercentualTotalDesconto = args.PercentualDescontoCapital;
                pagamentoParcela.DocumentoParcelaPagar.ValorTotalJuros = valorJurosPago;
                pagamentoParcela.DocumentoParcelaPagar.PercentualTotalJuros = args.PercentualJuros;

                // A renegotiated instalment is flagged on itself and on the payment header and
                // records no liquidated value.
                if (args.IsRenegociacao)
                {
                    pagamentoParcela.DocumentoParcelaPagar.IsRenegociacao = args.IsRenegociacao;
                    pagamentoParcela.DocumentoParcelaPagar.DocumentoPagamento.IsRenegociacao = args.IsRenegociacao;
                    pagamentoParcela.DocumentoParcelaPagar.ValorLiquidado = 0;
                }

                // Verificar se esta parcela não foi totalmente paga
                if (!IsPagamentoParcial)
                {
                    // Only a fully settled line reduces the money left for the following lines.
                    pagamentoParcela.DocumentoParcelaPagar.Situacao = situacaoLiquidado;
                    ValorTotalDoPagamento -= valorLiquidadoParaPagamentoParcela;
                }
                else
                {
                    // Calcula o valor restante
                    ValorRestante = pagamentoParcela.ValorTotalPagar - valorLiquidadoParaPagamentoParcela;

                    // Gerar parcela pagar para o restante
                    ProcessarPagamentoParcial(em, pagamentoParcela, ValorRestante);
                    // ProcessarPagamentoParcial runs before the situation is set and before this
                    // instalment is saved, with the remainder planned total minus amount paid,
                    // e.g. 110 - 104 = 6.
                    pagamentoParcela.DocumentoParcelaPagar.Situacao = situacaoLiquidadoParcialmente;
                    // Zeroing the money left means no surplus is added to this line after the
                    // loop.
                    ValorTotalDoPagamento = 0;
                }

                // Pagamento parcela
                em.Save(pagamentoParcela, () => pagamentoParcela.DataPagamento, () => pagamentoParcela.HoraPagamento, () => pagamentoParcela.ValorCapitalPago,
                    () => pagamentoParcela.ValorDescontoPago, () => pagamentoParcela.ValorJurosPago, () => pagamentoParcela.ValorTotalPago);

                // Documento Pagar
                em.Save(pagamentoParcela.DocumentoParcelaPagar, () => pagamentoParcela.DocumentoParcelaPagar.DocumentoPagamento,
                    () => pagamentoParcela.DocumentoParcelaPagar.DataPagamento,
                    () => pagamentoParcela.DocumentoParcelaPagar.HoraPagamento,
                    () => pagamentoParcela.DocumentoParcelaPagar.ValorLiquidado,
                    () => pagamentoParcela.DocumentoParcelaPagar.ValorRestante,
                    () => pagamentoParcela.DocumentoParcelaPagar.ValorTotalDesconto,
                    () => pagamentoParcela.DocumentoParcelaPagar.PercentualTotalDesconto,
                    () => pagamentoParcela.DocumentoParcelaPagar.ValorTotalJuros,
                    () => pagamentoParcela.DocumentoParcelaPagar.PercentualTotalJuros,
                    () => pagamentoParcela.DocumentoParcelaPagar.Situacao,
                    () => pagamentoParcela.DocumentoParcelaPagar.IsRenegociacao
                );

                // The reference was just set to args.Pagamento, so this writes the header's
                // renegotiation flag once for each line.
                if (pagamentoParcela.DocumentoParcelaPagar.DocumentoPagamento != null)
                {
                    em.Save(pagamentoParcela.DocumentoParcelaPagar.DocumentoPagamento, () => pagamentoParcela.DocumentoParcelaPagar.DocumentoPagamento.IsRenegociacao);
                }

                ValorLiquidadoParaPagamento += valorLiquidadoParaPagamentoParcela;
                i++;

                // A partial line is always the last one, so this break only ends the loop early.
                if (IsPagamentoParcial)
                {
                    // Prevenção caso tenha vindo pagamentos para cobrir o de renegociação
                    break;
                }
            }

            // Atualizar o valor pago
            primeiroPagamentoParcela.ValorTotalPago += ValorTotalDoPagamento;
            primeiroPagamentoParcela.ValorJurosPago += ValorTotalDoPagamento;

            // The same surplus raises the instalment's liquidated value and total interest so they
            // match the payment line.
            primeiroPagamentoParcela.DocumentoParcelaPagar.ValorLiquidado += ValorTotalDoPagamento;
            primeiroPagamentoParcela.DocumentoParcelaPagar.ValorTotalJuros += ValorTotalDoPagamento;

            // A renegotiation keeps zero liquidated even after the surplus was added.
            if (args.IsRenegociacao)
            {
                primeiroPagamentoParcela.DocumentoParcelaPagar.ValorLiquidado = 0;
            }

            // Salvar a contas pagar
            em.Update(primeiroPagamentoParcela);
            // Update writes both whole objects after the earlier column-limited saves, carrying
            // the surplus to the database.
            em.Update(primeiroPagamentoParcela.DocumentoParcelaPagar);

            // Somar o restante
            ValorLiquidadoParaPagamento += ValorTotalDoPagamento;

            // The header totals are copied from args and set only in memory; nothing in this
            // method saves args.Pagamento after these assignments.
            args.Pagamento.ValorCapital = args.ValorCapital;
            args.Pagamento.ValorDesconto = args.ValorDescontoCapital;
            args.Pagamento.PercentualDesconto = args.PercentualDescontoCapital;

            args.Pagamento.ValorJuros = args.ValorJuros;
            args.Pagamento.PercentualJuros = args.PercentualJuros;

            args.Pagamento.ValorTotal = args.ValorTotal;
            // The sum actually settled over all lines, including any surplus, which may differ
            // from args.ValorTotal.
            args.Pagamento.ValorTotalPago = ValorLiquidadoParaPagamento;
        }

        /// <summary>
        /// Runs the manager overload of ProcessarPagamentoParcial inside its own entity manager and
        /// transaction, committing on success and rolling back and rethrowing on any exception.
        /// </summary>
        public static void ProcessarPagamentoParcial(DocumentoPagamentoParcelaVO pagamentoParcela, decimal valorRefaturado)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    ProcessarPagamentoParcial(manager, pagamentoParcela, valorRefaturado);

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();

                    throw;
                }
            }
        }
    }
}
