/*
 * Holds the rules for payable installments: it builds their document number, checks whether one is
 * overdue, due today, settled or cancelled, splits an amount into dated installments, and sums
 * interest. GerarDocumentoParcelas splits a value into open installments and puts any rounding
 * remainder on the last one; GerarDocumento then builds the contract header from such a list.
 * Interest is simple daily interest, computed in memory by GetValorJuros and in the database by
 * GetTotalJuros. Every member is static and keeps no state; the date checks read the local clock.
 */
using Veltatec.Business.BusinessArgs;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data;
using Veltatec.Data.SqlBuilder;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Base.Utils;
using PelnoDex.Business.Enums;
using Veltatec.Data.SqlBuilder.Query;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar
{
    public static class ContaPagarDocumentoParcelaBusiness
    {

        /// <summary>
        /// Joins the type as a number, the contract Id padded to eight digits, the installment
        /// padded to two, and "R" plus the refaturada count when it is positive. For example, type
        /// 1, contract 123, installment 3 and refaturada 2 give "10000012303R2". Longer Ids are not
        /// cut, so the number just grows, and DocumentoContratoPagar must be set.
        /// </summary>
        public static string GerarNumeroDocumento(DocumentoParcelaPagarVO parcela)
        {
            string refaturada = parcela.Refaturada > 0 ? string.Format("R{0}", parcela.Refaturada) : "";
            return string.Format("{0:0}{1:00000000}{2:00}{3}", (int)parcela.Tipo, parcela.DocumentoContratoPagar.Id, parcela.Parcela, refaturada);
        }

        /// <summary>
        /// The object overloads only cast and forward, so any argument that is not a
        /// DocumentoParcelaPagarVO throws InvalidCastException.
        /// </summary>
        public static bool IsVencida(object entity)
        {
            return ContaPagarDocumentoParcelaBusiness.IsVencida((DocumentoParcelaPagarVO)entity);
        }

        public static bool IsVencida(DocumentoParcelaPagarVO entity)
        {
            // Only the date parts are compared, so an installment due today is not yet overdue,
            // whatever its due time.
            if (entity.DataVencimento.Date < DateTime.Now.Date)
                return true;

            return false;
        }

        public static bool IsVenceHoje(object entity)
        {
            return ContaPagarDocumentoParcelaBusiness.IsVenceHoje((DocumentoParcelaPagarVO)entity);
        }

        public static bool IsVenceHoje(DocumentoParcelaPagarVO entity)
        {
            // Compares the date parts with the local date, so the due time is ignored.
            if (entity.DataVencimento.Date == DateTime.Now.Date)
                return true;

            return false;
        }

        public static bool IsLiquidada(object entity)
        {
            return ContaPagarDocumentoParcelaBusiness.IsLiquidada((DocumentoParcelaPagarVO)entity);
        }

        public static bool IsLiquidada(DocumentoParcelaPagarVO entity)
        {
            // Reads the flag on the situation, so Situacao must be loaded or this throws.
            if (entity.Situacao.Liquidado)
                return true;

            return false;
        }

        /// <summary>
        /// Takes the issue and due dates from the first installment, so the list must not be empty,
        /// because First throws on an empty list. ValorPorParcela is a plain average and is not
        /// rounded: a total of 100.01 over 3 installments gives 33.3366…
        /// </summary>
        public static DocumentoContratoPagarVO GerarDocumento(List<DocumentoParcelaPagarVO> documentoParcelas, OperacaoPagamentoVO operacaoPagamento, EmpresaVO empresa, PessoaVO pessoa)
        {
            var documentoContratoPagar = new DocumentoContratoPagarVO();
            documentoContratoPagar.OperacaoPagamento = operacaoPagamento;
            documentoContratoPagar.Pessoa = pessoa;
            documentoContratoPagar.DataEmissao = documentoParcelas.First().DataEmissao;
            documentoContratoPagar.HoraEmissao = documentoParcelas.First().HoraEmissao;
            documentoContratoPagar.DataVencimento = documentoParcelas.First().DataVencimento;
            documentoContratoPagar.HoraVencimento = documentoParcelas.First().HoraVencimento;
            documentoContratoPagar.Empresa = empresa;
            documentoContratoPagar.QuantidadeParcelas = documentoParcelas.Count;
            documentoContratoPagar.ValorTotal = documentoParcelas.Sum(x => x.ValorCapitalTotal);
            documentoContratoPagar.ValorPorParcela = documentoContratoPagar.ValorTotal / documentoParcelas.Count;
            return documentoContratoPagar;
        }

        /// <summary>
        /// quantidadeParcelas matters only when the payment form uses a maximum count; otherwise
        /// the form's own count replaces it.
        /// </summary>
        public static List<DocumentoParcelaPagarVO> GerarDocumentoParcelas(FinanceiroFormaPagamentoVO formaPagamento, decimal valor, string referencia, string observacao, int quantidadeParcelas = -1, DateTime? primeiroVencimento = null, DateTime? dataEmissao = null, FinanceiroPortadorVO portador = null)
        {
            var documentoParcelas = new List<DocumentoParcelaPagarVO>();

            int parcela = 1;
            var totalCalculado = (decimal)0;

            if (!formaPagamento.UsaMaxParcelas)
            {
                quantidadeParcelas = formaPagamento.QuantidadeParcelas;
            }
            else
            {
                // In maximum mode the requested count must lie between 1 and the form's maximum,
                // so the default of -1 is rejected here.
                if (quantidadeParcelas > formaPagamento.QuantidadeParcelas)
                    throw new Exception(string.Format("A quantidade máxima de parcelas é {0}", formaPagamento.QuantidadeParcelas));

                if (quantidadeParcelas <= 0)
                    throw new Exception(string.Format("A quantidade de parcelas não pode ser menor ou igual a zero."));
            }

            var criteria = new FinanceiroFormaPagamentoArgs()
            {
                Formula = formaPagamento.Formula,
                DiasEntreParcelas = formaPagamento.DiasEntreParcelas,
                QuantidadeParcelas = quantidadeParcelas,
                Mensal = formaPagamento.Mensal,
                UsaMaxParcelas = formaPagamento.UsaMaxParcelas
            };

            // The due dates come from the receivables date rule, counted from now and starting at
            // primeiroVencimento when it is given. The installment count is then reset to the
            // number of dates returned, so the value is split across the dates that really exist.
            var datas = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetDatas(criteria, DateTime.Now, primeiroVencimento, null);

            quantidadeParcelas = datas.Count;

            // An empty date list makes this division throw. Otherwise each installment gets the
            // rounded share: 100 over 3 gives 33.33 each.
            var valorParcela = MathUtils.Round(valor / quantidadeParcelas, 2);

            foreach (var vencimento in datas)
            {
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO
                {
                    Portador = portador,
                    Situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto),
                    DataEmissao = dataEmissao ?? DateTime.Now,
                    HoraEmissao = DateTime.Now.TimeOfDay,
                    DataVencimento = vencimento,
                    HoraVencimento = vencimento.TimeOfDay,
                    Parcela = parcela,
                    ValorLiquidado = 0,
                    ValorCapitalTotal = MathUtils.Round(valorParcela, 2),
                    ValorRestante = MathUtils.Round(valorParcela, 2),
                    Referencia = referencia,
                    Observacoes = observacao
                };

                // Adds up the rounded shares so that the rounding drift can be measured after the
                // loop.
                totalCalculado = totalCalculado + valorParcela;

                documentoParcelas.Add(documentoParcela);

                parcela++;
            }

            // The drift can be positive or negative. 100 over 3 leaves +0.01, so the last
            // installment becomes 33.34; 200 over 3 gives 66.67 × 3 = 200.01, so the last one
            // becomes 66.66.
            var diferenca = valor - totalCalculado;

            var documentoFinal = documentoParcelas.Last();

            documentoFinal.ValorCapitalTotal += MathUtils.Round(diferenca, 2);
            // Keeps the remaining value equal to the adjusted capital, because the installment has
            // not been paid at all yet.
            documentoFinal.ValorRestante = documentoFinal.ValorCapitalTotal;

            return documentoParcelas;
        }

        /// <summary>
        /// Simple interest: the base times the daily percent divided by 100, times the whole days
        /// between the dates. Partial days are dropped. For example, 1000 at 0.033% over 10 days
        /// gives 3.3. The result is 0 when dataInicial is not before dataFinal.
        /// </summary>
        public static decimal GetValorJuros(DocumentoParcelaPagarVO parcela, decimal valorBase, DateTime dataInicial, DateTime dataFinal)
        {
            if ((dataInicial >= dataFinal)) return 0;

            decimal percentual = parcela.PercentualJurosDiario / 100;

            return valorBase * percentual * (dataFinal - dataInicial).Days;
        }

        public static bool IsCancelada(DocumentoParcelaPagarVO entity)
        {
            // Matches the situation by Id against the integer value of the Cancelado enum, not by
            // a flag.
            if (entity.Situacao.Id == ConvertibleUtils.ToInteger(DocumentoSituacaoEnum.Cancelado))
                return true;

            return false;
        }

        /// <summary>
        /// Sums, in SQL, the days late × daily percent/100 × capital for open installments of the
        /// given type that are at least one day past due. Lateness is measured with the database's
        /// GETDATE, not the application clock, and the capital total stands in for the base value.
        /// </summary>
        public static decimal GetTotalJuros(DetachedCriteria criteria, DocumentoTipoEnum tipo)
        {
            // The entity manager is disposed when the block ends, after the scalar has been read.
            using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                // These empty instances are never saved; they only give the query builder table
                // names and field paths.
                var documentoContratoPagar = new DocumentoContratoPagarVO();
                var documentoParcela = new DocumentoParcelaPagarVO();
                var documentoSituacao = new DocumentoSituacaoVO();
                var cheque = new ChequeParcelaPagarVW();

                var query = DBQuery.Select()
                            .Sum(DBCalc.Times(DBCalc.Times(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()),
                                                           DBCalc.Divide(DBField.Field(() => documentoParcela.PercentualJurosDiario), DBConst.Int32(100))),
                                              DBField.Field(() => documentoParcela.ValorCapitalTotal)))
                            .From(documentoParcela)
                            .InnerJoin(documentoContratoPagar.TableAttribute.Name).On(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Id, documentoParcela.TableAttribute.Name))
                                            .And(DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoContratoPagar.TableAttribute.Name), Compare.Equal, DBField.Field(() => documentoParcela.DocumentoContratoPagar.Empresa.Id, documentoParcela.TableAttribute.Name))
                            .InnerJoin(documentoSituacao.TableAttribute.Name, DBField.Field(() => documentoSituacao.Id), Compare.Equal, DBField.Field(() => documentoParcela.Situacao.Id, documentoParcela.TableAttribute.Name))
                            .LeftJoin(cheque.TableAttribute.Name, DBField.Field(() => documentoParcela.Id), Compare.Equal, DBField.Field(() => cheque.DocumentoParcelaPagar.Id, cheque.TableAttribute.Name))
                            .Where(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => documentoParcela.DataVencimento), DBFunction.GetDate()), Compare.Greater, DBConst.Int32(0))
                            .AndWhere(() => documentoSituacao.Id, Compare.Equal, DBConst.Int32(DocumentoSituacaoEnum.Aberto))
                            .AndWhere(() => documentoParcela.Tipo, Compare.Equal, DBConst.Int32(tipo));

                // Adds any joins that the criteria's property paths need from the installment and
                // cheque entities, so their columns resolve in the appended filter.
                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, documentoParcela);
                query = DBInnerJoinResolver.Resolve(query, entityManager.Configuration, criteria, cheque);

                // The criteria are appended as raw text after the generated SQL with a leading
                // AND, so they extend the WHERE clause that the builder produced last.
                string sql = query.ToSQLString(entityManager.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());

                return Veltatec.Data.Utils.DataUtils.ExecuteScalar<decimal>(entityManager, sql);
            }
        }

        /// <summary>
        /// On each get, builds a new list of property paths over a throwaway instance. The list
        /// holds the installment's own columns plus the Id and company Id of each related
        /// operation, such as payment, cancellation, refaturação and origin, with flags and
        /// Persisted at the end.
        /// </summary>
        public static System.Collections.Generic.ICollection<System.Linq.Expressions.Expression<Func<object>>> ContaPagarDocumentoParcelaExpressionList
        {
            get
            {
                DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();
                return ExpressionList.New(() => parcela.Id, () => parcela.DocumentoContratoPagar.Id, () => parcela.DocumentoPagamentoRefaturacao.Operacao.Id,
                                  () => parcela.DocumentoPagamentoRefaturacao.Operacao.Empresa.Id, () => parcela.Parcela, () => parcela.ValorCapitalTotal,
                                  () => parcela.ValorLiquidado, () => parcela.ValorRestante, () => parcela.ValorTotalDesconto,
                                  () => parcela.PercentualTotalDesconto, () => parcela.ValorTotalJuros, () => parcela.PercentualTotalJuros,
                                  () => parcela.PercentualJurosDiario, () => parcela.DataEmissao, () => parcela.HoraEmissao,
                                  () => parcela.DataVencimento, () => parcela.HoraVencimento, () => parcela.DataPagamento,
                                  () => parcela.HoraPagamento, () => parcela.OperacaoCancelamento.Operacao.Id, () => parcela.OperacaoCancelamento.Operacao.Empresa.Id,
                                  () => parcela.DataCancelamento, () => parcela.HoraCancelamento, () => parcela.CentroCusto.Id,
                                  () => parcela.Situacao.Id, () => parcela.Tipo, () => parcela.Refaturada,
                                  () => parcela.NumeroDocumento, () => parcela.Referencia, () => parcela.Observacoes,
                                  () => parcela.OperacaoPagamento.Operacao.Id, () => parcela.OperacaoPagamento.Operacao.Empresa.Id, () => parcela.OperacaoGeradora.Id,
                                  () => parcela.OperacaoGeradora.Empresa.Id, () => parcela.DocumentoPagamentoOrigem.Operacao.Id, () => parcela.DocumentoPagamentoOrigem.Operacao.Empresa.Id,
                                  () => parcela.PrimeiroAnexo, () => parcela.DocumentoPagamento.Operacao.Id, () => parcela.DocumentoPagamento.Operacao.Empresa.Id,
                                  () => parcela.NotaFiscalFornecedorNumero, () => parcela.IsRenegociacao, () => parcela.IsRenegociada, () => parcela.IsAgendada,
                                  () => parcela.Persisted);
            }
        }
    }
}
