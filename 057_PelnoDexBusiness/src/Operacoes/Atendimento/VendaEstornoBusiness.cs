/*
 * Opens, inspects and cancels the VendaEstornoVO of a sale. OperacaoEstorno reuses the open record
 * for the sale's atendimento or creates one, and the query helpers measure what was returned and
 * what can still be returned. Cancelling runs in a fixed order: the generated NotaFiscalPropria is
 * cancelled or voided, every financial movement of the relevant operation gets a counter-entry,
 * and the estorno is marked Cancelado. Most public methods come in pairs: a wrapper that creates
 * its own IEntityManager, often with a transaction it commits or rolls back, and an overload that
 * takes a manager so callers can chain steps inside one transaction. No state is kept between
 * calls.
 */
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.RetirarItem;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;
using System.Collections.Generic;
using System.Linq;
using Linq = System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static class VendaEstornoBusiness
    {
        #region RelatorioVO

        /// <summary>
        /// Returns the report entry stored under key 209 in Repository.RelatoriosById, as is.
        /// </summary>
        public static RelatorioVO GetRelatorioEstornoVenda()
        {
            RelatorioVO result = Repository.RelatoriosById[209];
            return result;

        }

        #endregion

        #region Operacao

        /// <summary>
        /// Returns the open estorno of the sale's atendimento when one exists, so repeated calls
        /// reuse it instead of creating duplicates. Otherwise it requires at least one item still
        /// not returned and creates a new record in Aberto state. The existence check and the count
        /// each run on their own entity manager, before the transaction below begins.
        /// </summary>
        public static VendaEstornoVO OperacaoEstorno(EmpresaVW empresaVW, UsuarioVO usuario, VendaVO venda)
        {
            VendaEstornoVO VendavendaEstornoVo = GetVendaEstorno(venda);

            if (!(VendavendaEstornoVo is null))
            {
                return VendavendaEstornoVo;
            }

            // CountProdutos counts rows of the not-returned view for this atendimento. Zero means
            // there is nothing to return, either because the sale had no products or because every
            // product was already returned.
            if (CountProdutos(venda) <= 0)
            {
                throw new Exception("Esta venda não contém produtos ou todos os produtos já foram devolvidos.");
            }

            // The operation and the estorno are written in one transaction, so a failure in either
            // save leaves neither of them stored.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    VendaEstornoVO vendavendaEstornoVo = new VendaEstornoVO();


                    // The estorno's person is the NF-e recipient when the sale has a
                    // NotaFiscalPropria with a DestinatarioPessoa; otherwise it is the client of
                    // the atendimento.
                    if (venda.NotaFiscalPropria is not null &&
                        venda.NotaFiscalPropria.DestinatarioPessoa is not null)
                    {
                        vendavendaEstornoVo.Pessoa = venda.NotaFiscalPropria.DestinatarioPessoa;
                    }
                    else
                    {
                        vendavendaEstornoVo.Pessoa = venda.Atendimento.Cliente.Pessoa;
                    }


                    vendavendaEstornoVo.Venda = venda;
                    vendavendaEstornoVo.Operacao = OperacaoBusiness.GerarOperacao(empresaVW, usuario, true);
                    vendavendaEstornoVo.Operacao.Descricao = string.Format("Estorno de Venda: {0}", venda.DefaultText);
                    // Both totals start at zero and are not updated anywhere in this method.
                    vendavendaEstornoVo.QuantidadeTotalDevolvida = 0;
                    vendavendaEstornoVo.ValorTotalDevolvido = 0;
                    vendavendaEstornoVo.Estado = EstornoEstadoEnum.Aberto;
                    vendavendaEstornoVo.UsuarioUltimaAlteracao = usuario;
                    vendavendaEstornoVo.DataUltimaAlteracao = DateTime.Now;

                    // The operation is saved first so that the estorno saved next can reference
                    // its key.
                    em.Save(vendavendaEstornoVo.Operacao);
                    em.Save(vendavendaEstornoVo);

                    em.CommitTransaction();

                    return vendavendaEstornoVo;
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the lookup on a new entity manager. The catch only rethrows, so exceptions reach
        /// the caller unchanged once the manager is disposed.
        /// </summary>
        public static VendaEstornoVO GetVendaEstorno(VendaVO venda, IEnumerable<Linq.Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    VendaEstornoVO vendaEstorno = GetVendaEstorno(em, venda, expressions);
                    return vendaEstorno;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds the Aberto estorno whose sale has the same atendimento id and empresa id as venda,
        /// so another VendaVO of the same atendimento also matches. Without expressions the whole
        /// entity is loaded; with expressions only the listed fields are filled. OperacaoEstorno
        /// treats a null result as "no open estorno".
        /// </summary>
        public static VendaEstornoVO GetVendaEstorno(IEntityManager em, VendaVO venda, IEnumerable<Linq.Expression<Func<object>>> expressions = null)
        {
            VendaEstornoVO vendaEstorno = new VendaEstornoVO();

            if (expressions is null)
                return EntityUtils.GetEntityByCriteria(em, vendaEstorno, ExpressionList.New(
                                                                            Linq.ExpressionUtils.Expr(() => vendaEstorno)),
                                                                            DetachedCriteria.New(
                                                                                Linq.ExpressionUtils.Expr(() => vendaEstorno.Venda.Atendimento.Id == venda.Atendimento.Id),
                                                                                Linq.ExpressionUtils.Expr(() => vendaEstorno.Venda.Empresa.Id == venda.Empresa.Id),
                                                                                Linq.ExpressionUtils.Expr(() => vendaEstorno.Estado == EstornoEstadoEnum.Aberto)));

            return EntityUtils.GetEntityByCriteria(em, vendaEstorno, expressions, DetachedCriteria.New(
                                                                            Linq.ExpressionUtils.Expr(() => vendaEstorno.Venda.Atendimento.Id == venda.Atendimento.Id),
                                                                            Linq.ExpressionUtils.Expr(() => vendaEstorno.Venda.Empresa.Id == venda.Empresa.Id),
                                                                            Linq.ExpressionUtils.Expr(() => vendaEstorno.Estado == EstornoEstadoEnum.Aberto)));
        }

        /// <summary>
        /// Cancels or voids a returned NF-e and reverses the financial movements of that NF-e's
        /// operation, both in one transaction. It returns the two messages joined together. It does
        /// not change any VendaEstornoVO; the CancelarVendaEstorno overloads are the path that also
        /// marks the estorno Cancelado.
        /// </summary>
        public static string CancelarDevolucao(NotaFiscalPropriaVO nfe, UsuarioVO usuario, string serverPath)
        {
            string result;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // The NF-e's own operation is the one whose credit, voucher, register,
                    // treasury and bank movements are reversed below.
                    OperacaoVO operacao = nfe.Operacao;

                    string mensagem = string.Format("Cancelamento da devolução do Nfe de chave [{0}] ", nfe.Chave);

                    // The NF-e is handled first. If cancelling or voiding it throws, no
                    // counter-entry is written and the whole transaction rolls back.
                    string msgCancelarNotaFiscalPropria = CancelarNotaFiscalPropriaDevolucao(em, nfe, usuario, serverPath);
                    string msgCancelarVendaEstornoFinanceiro = CancelarVendaEstornoFinanceiro(em, operacao, usuario, mensagem);

                    result = $"{msgCancelarNotaFiscalPropria}{msgCancelarVendaEstornoFinanceiro}";

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the check on a new entity manager, with no transaction, and disposes the manager
        /// afterwards.
        /// </summary>
        public static bool HasRetirarPendente(VendaVO venda, ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (IEntityManager em2 = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return HasRetirarPendente(em2, venda, produtoEmbalagem);
            }
        }

        /// <summary>
        /// Works in two steps. The first query returns IFNULL(SUM(Id), 0) over the
        /// RetirarOperacaoItemVO rows of this sale, its empresa and the atendimento client's
        /// person, so it yields 0 when no row matches. Only a positive result leads to the second
        /// lookup. That lookup reads QuantidadeRestante from the control view filtered by person,
        /// product packaging and empresa, not by sale. A remaining quantity above zero gives true.
        /// </summary>
        public static bool HasRetirarPendente(IEntityManager em, VendaVO venda, ProdutoEmbalagemVO produtoEmbalagem)
        {
            RetirarOperacaoItemVO retirarOperacaoItem = new RetirarOperacaoItemVO();
            var query = DBQuery.Select().
                               Field(DBFunction.Function(Function.IFNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => retirarOperacaoItem.Id)), DBConst.Decimal(0))).
                               From(retirarOperacaoItem).
                               WhereField(retirarOperacaoItem.TableAttribute.Name, () => retirarOperacaoItem.Pessoa.Id, Compare.Equal, DBConst.Int32(venda.Atendimento.Cliente.Pessoa.Id)).
                               AndWhere(retirarOperacaoItem.TableAttribute.Name, () => retirarOperacaoItem.Venda.Id, Compare.Equal, DBConst.Int32(venda.Id)).
                               AndWhere(retirarOperacaoItem.TableAttribute.Name, () => retirarOperacaoItem.Venda.Empresa.Id, Compare.Equal, DBConst.Int32(venda.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());
            var respository = DataUtils.ExecuteScalar<decimal>(em, sql);

            // For example, a sale with no pickup rows gives 0 and returns false without looking at
            // the packaging. With pickup rows present, a view row showing 2 remaining returns
            // true, and a row showing 0 returns false.
            if (respository > 0)
            {
                RetirarOperacaoItemControleVW retirarOperacaoItemControle = new RetirarOperacaoItemControleVW();
                RetirarOperacaoItemControleVW operacaoItemControle = EntityUtils.GetEntityByCriteria(em, retirarOperacaoItemControle
                                                                                                    , ExpressionList.New(Linq.ExpressionUtils.Expr(() => retirarOperacaoItemControle.QuantidadeRestante))
                                                                                                    , DetachedCriteria.New(
                                                                                                        Linq.ExpressionUtils.Expr(() => retirarOperacaoItemControle.Pessoa.Id == venda.Atendimento.Cliente.Pessoa.Id),
                                                                                                        Linq.ExpressionUtils.Expr(() => retirarOperacaoItemControle.ProdutoEmbalagem.Id == produtoEmbalagem.Id),
                                                                                                        Linq.ExpressionUtils.Expr(() => retirarOperacaoItemControle.Empresa.Id == venda.Empresa.Id)
                                                                                                        ));
                if (operacaoItemControle.QuantidadeRestante > 0)
                {
                    return true;
                }
            }
            return false;

        }

        #endregion

        #region VendaEstornoItemVO

        /// <summary>
        /// Opens its own manager to load one item by its primary key string. The catch only
        /// rethrows.
        /// </summary>
        public static VendaEstornoItemVO GetVendaEstornoItem(string primaryKey, IEnumerable<Linq.Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    VendaEstornoItemVO vendaEstornoItem = GetVendaEstornoItem(em, primaryKey, expressions);
                    return vendaEstornoItem;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// DetachedCriteria.NewFromKeys builds the filter from the key string for the item's table.
        /// Without expressions the full item is loaded; with expressions only the requested fields
        /// are filled.
        /// </summary>
        public static VendaEstornoItemVO GetVendaEstornoItem(IEntityManager em, string primaryKey, IEnumerable<Linq.Expression<Func<object>>> expressions = null)
        {
            VendaEstornoItemVO notaFiscalDevolucaoItem = new VendaEstornoItemVO();

            if (expressions is null)
                return EntityUtils.GetEntityByCriteria(em, notaFiscalDevolucaoItem, ExpressionList.New(Linq.ExpressionUtils.Expr(() => notaFiscalDevolucaoItem)),
                                                                        DetachedCriteria.NewFromKeys(notaFiscalDevolucaoItem, primaryKey));

            return EntityUtils.GetEntityByCriteria(em, notaFiscalDevolucaoItem, expressions, DetachedCriteria.NewFromKeys(notaFiscalDevolucaoItem, primaryKey));
        }

        /// <summary>
        /// Sums Quantidade over every item whose estorno has the same operation id and sale empresa
        /// as vendaEstorno. Items are matched through the estorno's operation, not through the
        /// estorno's key. IFNULL turns the case with no items into 0 instead of NULL.
        /// </summary>
        public static decimal GetQuantidadeTotalEstorno(VendaEstornoVO vendaEstorno)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                VendaEstornoItemVO vendaEstornoItem = new VendaEstornoItemVO();

                var query = DBQuery.Select().
                                    Field(DBFunction.Function(Function.IFNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => vendaEstornoItem.Quantidade)), DBConst.Decimal(0))).
                                    From(vendaEstornoItem).
                                    WhereField(vendaEstornoItem.TableAttribute.Name, () => vendaEstornoItem.VendaEstorno.Venda.Empresa.Id, Compare.Equal, DBConst.Int32(vendaEstorno.Venda.Empresa.Id)).
                                    AndWhere(vendaEstornoItem.TableAttribute.Name, () => vendaEstornoItem.VendaEstorno.Operacao.Id, Compare.Equal, DBConst.Int32(vendaEstorno.Operacao.Id));

                var sql = query.ToSQLString(em.DatabaseSqlBuilder());

                decimal result = DataUtils.ExecuteScalar<decimal>(em, sql);
                return result;
            }
        }

        /// <summary>
        /// Loads only Quantidade and ValorTotalLiquido for the items of this estorno's operation
        /// and empresa. It calls EntityUtils.GetAll without an explicit entity manager.
        /// </summary>
        public static decimal GetValorTotalEstorno(VendaEstornoVO vendaEstorno)
        {
            decimal result = 0;
            VendaEstornoItemVO vendaEstornoItem = new VendaEstornoItemVO();
            var itens = EntityUtils.GetAll(vendaEstornoItem, ExpressionList.New(
                                                            Linq.ExpressionUtils.Expr(() => vendaEstornoItem.Quantidade),
                                                            Linq.ExpressionUtils.Expr(() => vendaEstornoItem.ValorTotalLiquido)),

                                                            DetachedCriteria.New(
                                                                Linq.ExpressionUtils.Expr(() => vendaEstornoItem.VendaEstorno.Venda.Empresa.Id == vendaEstorno.Venda.Empresa.Id),
                                                                Linq.ExpressionUtils.Expr(() => vendaEstornoItem.VendaEstorno.Operacao.Id == vendaEstorno.Operacao.Id)));
            foreach (VendaEstornoItemVO item in itens)
            {
                // Each item adds its unit value times its quantity, which equals its
                // ValorTotalLiquido up to decimal rounding. For example, 2 units with a net total
                // of 30.00 give 15.00 × 2 = 30.00. The result is 0 when no item matches.
                result += (item.ValorTotalLiquido / item.Quantidade) * item.Quantidade;
            }



            return result;
        }

        /// <summary>
        /// Wraps the overload below in a new, disposed entity manager.
        /// </summary>
        public static decimal ItensRestantes(AtendimentoItemVO atendimentoItem, VendaEstornoVO vendaEstorno)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return ItensRestantes(em, atendimentoItem, vendaEstorno);
            }
        }
        /// <summary>
        /// Reads QuantidadeNaoDevolvida for one atendimento item from the not-returned view. The
        /// row is matched by item id, atendimento id and the atendimento's empresa. When no row
        /// matches, the method returns 0.
        /// </summary>
        public static decimal ItensRestantes(IEntityManager em, AtendimentoItemVO atendimentoItem, VendaEstornoVO vendaEstorno)
        {
            VendaEstornoItemNaoDevolvidoVW vendaEstornoItemNaoDevolvidoVW = new VendaEstornoItemNaoDevolvidoVW();
            VendaEstornoItemNaoDevolvidoVW qtdaEstornaItem =
                EntityUtils.GetEntityByCriteria(em, vendaEstornoItemNaoDevolvidoVW, ExpressionList.New(
                    Linq.ExpressionUtils.Expr(() => vendaEstornoItemNaoDevolvidoVW.QuantidadeNaoDevolvida)),
                    DetachedCriteria.New(
                       Linq.ExpressionUtils.Expr(() => vendaEstornoItemNaoDevolvidoVW.Atendimento.Empresa.Id == vendaEstorno.Venda.Atendimento.Empresa.Id),
                       Linq.ExpressionUtils.Expr(() => vendaEstornoItemNaoDevolvidoVW.Atendimento.Id == vendaEstorno.Venda.Atendimento.Id),
                       Linq.ExpressionUtils.Expr(() => vendaEstornoItemNaoDevolvidoVW.Id == atendimentoItem.Id)));
            return qtdaEstornaItem is not null ? qtdaEstornaItem.QuantidadeNaoDevolvida : 0;

        }

        /// <summary>
        /// Wraps the overload below in its own entity manager. OperacaoEstorno uses the result to
        /// refuse estornos when nothing is left to return.
        /// </summary>
        public static int CountProdutos(VendaVO venda)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return CountProdutos(em, venda);
            }
        }

        /// <summary>
        /// Counts the view rows of the atendimento. The empresa filter compares the view's
        /// atendimento empresa with venda.Empresa. SQL COUNT returns 0 rather than NULL when no row
        /// matches, so this query needs no IFNULL.
        /// </summary>
        public static int CountProdutos(IEntityManager em, VendaVO venda)
        {
            VendaEstornoItemNaoDevolvidoVW vendaEstornoItemNaoDevolvidoVW = new VendaEstornoItemNaoDevolvidoVW();
            var query = DBQuery.Select().
                                Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => vendaEstornoItemNaoDevolvidoVW.Id))).
                                From(vendaEstornoItemNaoDevolvidoVW).
                                WhereField(vendaEstornoItemNaoDevolvidoVW.TableAttribute.Name, () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Id, Compare.Equal, DBConst.Int32(venda.Atendimento.Id)).
                                AndWhere(vendaEstornoItemNaoDevolvidoVW.TableAttribute.Name, () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(venda.Empresa.Id));

            var sql = query.ToSQLString(em.DatabaseSqlBuilder());

            int resut = DataUtils.ExecuteScalar<int>(em, sql);
            return resut;
        }


        #endregion

        #region CancelarVendaEstorno

        /// <summary>
        /// Runs the full cancellation in one transaction. The NF-e step, the financial
        /// counter-entries and the state change are committed together or rolled back together.
        /// </summary>
        public static string CancelarVendaEstorno(UsuarioVO usuario, VendaEstornoVO vendaEstorno, string serverPath)
        {
            string result;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    result = CancelarVendaEstorno(em, usuario, vendaEstorno, serverPath);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the NF-e message, which is empty when there is no NF-e, followed by the
        /// financial message.
        /// </summary>
        public static string CancelarVendaEstorno(IEntityManager em, UsuarioVO usuario, VendaEstornoVO vendaEstorno, string serverPath)
        {
            string mensagem;
            string mensagemNfe = string.Empty;
            OperacaoVO operacao;

            // Without a generated NF-e, the estorno's own operation is reversed and the message
            // names the sale id. With an NF-e, the note is first cancelled or voided, and then its
            // operation is reversed, with the message naming the note key.
            if (vendaEstorno.NotaFiscalPropriaGerada is null)
            {
                operacao = vendaEstorno.Operacao;
                mensagem = string.Format("Cancelamento do estorno da venda [{0}] ", vendaEstorno.Venda.Id);
            }
            else
            {
                operacao = vendaEstorno.NotaFiscalPropriaGerada.Operacao;
                mensagem = string.Format("Cancelamento da devolução do Nfe de chave [{0}] ", vendaEstorno.NotaFiscalPropriaGerada.Chave);
                mensagemNfe = CancelarNotaFiscalPropriaDevolucao(em, vendaEstorno.NotaFiscalPropriaGerada, usuario, serverPath);
            }

            // The financial reversal runs before the state change. If the reversal throws, for
            // example for insufficient credit, the estorno stays Aberto once the caller rolls
            // back.
            string mensagemFinanceiro = CancelarVendaEstornoFinanceiro(em, operacao, usuario, mensagem);
            CancelarVendaEstorno(em, vendaEstorno, usuario);

            string result = $"{mensagemNfe}{mensagemFinanceiro}";

            return result;
        }

        /// <summary>
        /// Sets Cancelado together with the cancel time and user. Only those three fields are
        /// saved; the rest of the stored row is left untouched.
        /// </summary>
        public static void CancelarVendaEstorno(IEntityManager em, VendaEstornoVO vendaEstorno, UsuarioVO usuario)
        {
            vendaEstorno.Estado = EstornoEstadoEnum.Cancelado;
            vendaEstorno.DataCancelamento = DateTime.Now;
            vendaEstorno.UsuarioCancelamento = usuario;
            em.Save(vendaEstorno,
               Linq.ExpressionUtils.Expr(() => vendaEstorno.Estado),
               Linq.ExpressionUtils.Expr(() => vendaEstorno.DataCancelamento),
               Linq.ExpressionUtils.Expr(() => vendaEstorno.UsuarioCancelamento));
        }

        /// <summary>
        /// FillEntity reloads the NF-e with NotaFiscalPropriaExpressionList, so Estado and the
        /// fields used by the next calls are loaded. An Autorizada note is cancelled; a note in any
        /// other state goes to InutilizarNota. The returned text is whatever that call returns.
        /// </summary>
        public static string CancelarNotaFiscalPropriaDevolucao(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropriaDevolucao, UsuarioVO usuario, string serverPath)
        {
            notaFiscalPropriaDevolucao = EntityUtils.FillEntity(notaFiscalPropriaDevolucao, em, NotaFiscalPropriaBusiness.NotaFiscalPropriaExpressionList);
            if (notaFiscalPropriaDevolucao.Estado == NotaFiscalPropriaEstado.Autorizada)
                return NotaFiscalPropriaBusiness.CancelarNota(em, notaFiscalPropriaDevolucao, usuario, serverPath);
            return NotaFiscalPropriaBusiness.InutilizarNota(em, notaFiscalPropriaDevolucao, usuario, serverPath);

        }


        /// <summary>
        /// Undoes the money effects of one operation in five passes: customer credit, vouchers,
        /// cash register, treasury and bank account. Each pass reads the movements recorded under
        /// operacao and its empresa, then writes opposite entries under the same operation,
        /// prefixing mensagem to the original Observacao. Only the caller's transaction discards
        /// entries already written when a later check throws. result is assigned, not appended, so
        /// the returned text names only the last kind of counter-entry written. For example, a
        /// credit plus a treasury reversal return only the treasury line.
        /// </summary>
        public static string CancelarVendaEstornoFinanceiro(IEntityManager em, OperacaoVO operacao, UsuarioVO usuario, string mensagem)
        {
            string result = string.Empty;
            //Estorno Crédito
            CreditoMovimentacaoVO creditoMovimentacaoVO = new CreditoMovimentacaoVO();
            // Only credit movements with no ValeCredito are read here. Vouchers are read
            // separately below through their OperacaoOrigem.
            var creditoMovimentacoes =
                em.GetAllList(creditoMovimentacaoVO,
                ExpressionList.New(Linq.ExpressionUtils.Expr(() => creditoMovimentacaoVO)),
                DetachedCriteria.New(Linq.ExpressionUtils.Expr(() => creditoMovimentacaoVO.Operacao.Id == operacao.Id),
                Linq.ExpressionUtils.Expr(() => creditoMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id),
                Linq.ExpressionUtils.Expr(() => creditoMovimentacaoVO.ValeCredito == null)));


            if (creditoMovimentacoes.Count > 0)
            {
                // The person's current balance must cover the summed Saldo of these movements, or
                // nothing is reversed. For example, movements of 40 and 60 total 100, which
                // exceeds a balance of 80, so the method throws. The person comes from the first
                // movement, so every movement is checked against that one person's balance.
                decimal totalMovimentacao = creditoMovimentacoes.Sum(x => x.Saldo);
                PessoaVO pessoa = creditoMovimentacoes.First().Pessoa;
                decimal saldoCredito = CreditoBusiness.GetSaldo(em, null, pessoa);
                if (totalMovimentacao > saldoCredito)
                {
                    throw new Exception("Este cliente não possui saldo de Crédito suficiente para este estorno ser cancelado.");
                }

                // Each movement gets one counter-entry that copies its person, Saldo, CentroCusto
                // and NumeroDocumento, with the flag set to true and the current time.
                foreach (CreditoMovimentacaoVO credito in creditoMovimentacoes)
                {
                    //contra partida
                    result = "\nGerado contra partida de movimentação de Crédito";
                    CreditoBusiness.InserirMovimentacao(em, operacao.Empresa, usuario, operacao, credito.Pessoa, credito.Saldo, credito.CentroCusto, string.Format("{0}{1}", mensagem, credito.Observacao), credito.NumeroDocumento, true, DateTime.Now);

                }
            }

            //Estorno Vale
            ValeCreditoVO vale = new ValeCreditoVO();

            var vales =
                em.GetAllList(vale,
                ExpressionList.New(Linq.ExpressionUtils.Expr(() => vale)),
                DetachedCriteria.New(Linq.ExpressionUtils.Expr(() => vale.OperacaoOrigem.Id == operacao.Id),
                Linq.ExpressionUtils.Expr(() => vale.OperacaoOrigem.Empresa.Id == operacao.Empresa.Id)));

            // A voucher created by this operation can be cancelled only while its remaining
            // balance is at least its face value. For example, ValorVale 50 with a balance of 30
            // throws and stops the whole cancellation; vouchers cancelled earlier in this loop
            // stay cancelled until the caller rolls back.
            foreach (ValeCreditoVO item in vales)
            {
                var saldo = CreditoBusiness.GetValeCreditoSaldo(em, item.Empresa, item.IdControle);
                if (saldo < item.ValorVale)
                {
                    throw new Exception("O saldo do vale deste estorno já foi utilizado, não será possível cancelar este estorno.");
                }

                CreditoBusiness.CancelarValeManual(em, item.Empresa, usuario, item);

            }

            //Estorno Registradora
            RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoVO = new RegistradoraMovimentacaoEspecieVO();

            // Loads only the listed fields, including the RegistradoraAbertura id and the register
            // id, which decide where each counter-entry goes.
            var registradoraMovimentacaos =
                em.GetAllList(registradoraMovimentacaoVO,
                ExpressionList.New(Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Pessoa.Id),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.CentroCusto.Id),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.NumeroDocumento),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Debito),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Credito),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Saldo),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Observacao),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.RegistradoraAbertura.Id),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.RegistradoraAbertura.DataAbertura),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.RegistradoraAbertura.DataEncerramento),
                                     Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.RegistradoraAbertura.Registradora.Id)),

                DetachedCriteria.New(Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Operacao.Id == operacao.Id),
                Linq.ExpressionUtils.Expr(() => registradoraMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id)));

            // Read once, before the loop. It is used only when a movement's register session is no
            // longer the one returned as open.
            var tesouraria = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(operacao.Empresa, usuario);

            foreach (RegistradoraMovimentacaoEspecieVO registradoraMov in registradoraMovimentacaos)
            {
                result = "\nGerado contra partida de movimentação de Registradora";
                // The register's current opening is looked up for the register of the original
                // movement.
                RegistradoraAberturaVO registradoraAberturaVO = PelnoDex.Business.Operacoes.Financeiro.Registradora.RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraMov.RegistradoraAbertura.Registradora, null);

                // The counter-entry goes back into the register only when that register still
                // reports the same session in which the movement was made. Otherwise it goes to
                // the user's default treasury, and without a default treasury the method throws.
                // For example, 50 received in session 7 while the register now reports session 9
                // becomes a -50 treasury entry.
                if ((registradoraAberturaVO is not null) && (registradoraAberturaVO.Id == registradoraMov.RegistradoraAbertura.Id))
                {
                    // Saldo × -1 reverses the sign of the original net effect, so 50 becomes -50.
                    // The second amount is passed as 0m.
                    RegistradoraBusiness.InserirMovimentacaoEspecie(em, operacao.Empresa, usuario, operacao, registradoraMov.Pessoa, registradoraAberturaVO, registradoraMov.Saldo * -1, 0m, registradoraMov.CentroCusto, string.Format("{0}{1}", mensagem, registradoraMov.Observacao), registradoraMov.NumeroDocumento, true, DateTime.Now, false, null);
                }
                else
                {
                    if (tesouraria is null)
                    {
                        throw new Exception("Não é possível cancelar uma venda caso o usuário não tenha um tesouraria padrão.");
                    }
                    else
                    {

                        result = "\nGerado contra partida de movimentação de Tesouraria";
                        //contrapartida
                        TesourariaBusiness.InserirMovimentacaoEspecie(em, operacao.Empresa, usuario, operacao, registradoraMov.Pessoa, tesouraria, registradoraMov.Saldo * -1, registradoraMov.CentroCusto, string.Format("{0}{1}", mensagem, registradoraMov.Observacao), registradoraMov.NumeroDocumento, true, DateTime.Now);
                    }

                }

            }

            //Estorno Tesouraria
            TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoVO = new TesourariaMovimentacaoEspecieVO();

            var tesourarias =
                em.GetAllList(tesourariaMovimentacaoVO,
                ExpressionList.New(Linq.ExpressionUtils.Expr(() => tesourariaMovimentacaoVO)),
                DetachedCriteria.New(Linq.ExpressionUtils.Expr(() => tesourariaMovimentacaoVO.Operacao.Id == operacao.Id),
                Linq.ExpressionUtils.Expr(() => tesourariaMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id)));

            // Each treasury movement is reversed into the same Tesouraria it affected, with its
            // negated Saldo.
            foreach (TesourariaMovimentacaoEspecieVO tesourariaMov in tesourarias)
            {
                result = "\nGerado contra partida de movimentação de Tesouraria";
                //contrapartida
                TesourariaBusiness.InserirMovimentacaoEspecie(em, operacao.Empresa, usuario, operacao, tesourariaMov.Pessoa, tesourariaMov.Tesouraria, tesourariaMov.Saldo * -1, tesourariaMov.CentroCusto, string.Format("{0}{1}", mensagem, tesourariaMov.Observacao), tesourariaMov.NumeroDocumento, true, DateTime.Now);
            }

            //Estorno ContaBancaria
            ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoVO = new ContaBancariaMovimentacaoEspecieVO();

            var contaBancarias =
                em.GetAllList(contaBancariaMovimentacaoVO,
                ExpressionList.New(Linq.ExpressionUtils.Expr(() => contaBancariaMovimentacaoVO)),
                DetachedCriteria.New(Linq.ExpressionUtils.Expr(() => contaBancariaMovimentacaoVO.Operacao.Id == operacao.Id),
                Linq.ExpressionUtils.Expr(() => contaBancariaMovimentacaoVO.Operacao.Empresa.Id == operacao.Empresa.Id)));

            // Each bank movement is reversed into the same ContaBancaria, with its negated Saldo
            // and the original person, cost center and document number.
            foreach (ContaBancariaMovimentacaoEspecieVO contaMov in contaBancarias)
            {
                result = "\nGerado contra partida de movimentação de Conta Bancária";
                //contrapartida
                ContaBancariaBusiness.InserirMovimentacaoEspecie(em, operacao.Empresa, usuario, operacao, contaMov.Pessoa, contaMov.ContaBancaria, contaMov.Saldo * -1, contaMov.CentroCusto, string.Format("{0}{1}", mensagem, contaMov.Observacao), contaMov.NumeroDocumento, true, DateTime.Now);
            }

            // A non-empty message gets a trailing newline; an empty one stays empty, so callers
            // that concatenate messages add no blank line.
            string mensagemRetorno = result == string.Empty ? result : $"{result}\n";

            return mensagemRetorno;
        }


        #endregion

        #region Retornar informações detalhadas sobre estorno e devolução

        /// <summary>
        /// A read-only query wrapped in a transaction: it commits on success and rolls back before
        /// rethrowing.
        /// </summary>
        public static Dictionary<string, List<DetalheEstornoDevolucao>> GetEstornoDevolucaoDetalhes(VendaVO venda)
        {
            Dictionary<string, List<DetalheEstornoDevolucao>> result;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    result = GetEstornoDevolucaoDetalhes(em, venda);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds display entries for every estorno of the sale, whatever its Estado, matched by
        /// sale id and empresa. It returns null for a null sale or when no estorno exists, not an
        /// empty dictionary. Otherwise the dictionary holds a single key, "Estorno", with one entry
        /// per estorno in query order.
        /// </summary>
        public static Dictionary<string, List<DetalheEstornoDevolucao>> GetEstornoDevolucaoDetalhes(IEntityManager em, VendaVO venda)
        {
            if (venda is null) return null;

            var vendaEstornoVO = new VendaEstornoVO();
            var vendaEstornos = em.GetAllList(vendaEstornoVO,
                                              ExpressionList.New(
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.Operacao.Id),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.Operacao.Data),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.Operacao.Hora),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.Estado),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.ValorTotalDevolvido),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Id),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Empresa.Id),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Modelo.Id),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Serie),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Numero),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Chave),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.DataEmissao),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.TotalNotaValor),
                                                  Linq.ExpressionUtils.Expr(() => vendaEstornoVO.NotaFiscalPropriaGerada.Estado))
                                                  ,
                                            DetachedCriteria.New(
                                                Linq.ExpressionUtils.Expr(() => vendaEstornoVO.Venda.Id == venda.Id),
                                                Linq.ExpressionUtils.Expr(() => vendaEstornoVO.Venda.Empresa.Id == venda.Empresa.Id)));
            if (vendaEstornos.Count < 1) return null;

            var detalhesRetorno = new Dictionary<string, List<DetalheEstornoDevolucao>>();

            var listDetalheEstornoDevolucao = new List<DetalheEstornoDevolucao>();
            foreach (VendaEstornoVO vendaEstorno in vendaEstornos)
            {
                // Hora is read through Hours and Minutes and padded to two digits, so 9 hours 5
                // minutes prints as 09:05. Data uses the dd/MM/yyyy pattern.
                var detalheEstornoDevolucao = new DetalheEstornoDevolucao
                {
                    PrimaryKey = vendaEstorno.PrimaryKey,
                    Descricao = string.Format("Estorno: {0}", vendaEstorno.Operacao.Id),
                    DataEstorno = string.Format("Data Estorno: {0} {1:00}:{2:00}", vendaEstorno.Operacao.Data.ToString("dd/MM/yyyy"), vendaEstorno.Operacao.Hora.Hours, vendaEstorno.Operacao.Hora.Minutes),
                    Situacao = vendaEstorno.Estado,
                    Valor = vendaEstorno.ValorTotalDevolvido,
                    Operacao = vendaEstorno.Operacao
                };

                // An estorno with a generated NF-e gets a nested entry with that note's model,
                // series, number, key, emission time, state and total. Otherwise
                // DetalheNotaFiscalPropriaGerada is left unset.
                if (vendaEstorno.NotaFiscalPropriaGerada is not null)
                {
                    var detalheNfeDevolucao = new DetalheNotaFiscalPropria
                    {
                        PrimaryKey = vendaEstorno.NotaFiscalPropriaGerada.PrimaryKey,
                        Descricao = string.Format("NFe de Devolução Modelo: {0}, Série: {1}, Número: {2}, Chave: {3}", vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id, vendaEstorno.NotaFiscalPropriaGerada.Serie, vendaEstorno.NotaFiscalPropriaGerada.Numero, vendaEstorno.NotaFiscalPropriaGerada.Chave),
                        DataEmissao = string.Format("Emissão: {0}", vendaEstorno.NotaFiscalPropriaGerada.DataEmissao.ToString("dd/MM/yyyy HH:mm")),
                        Situacao = vendaEstorno.NotaFiscalPropriaGerada.Estado,
                        Valor = vendaEstorno.NotaFiscalPropriaGerada.TotalNotaValor,
                        Operacao = vendaEstorno.NotaFiscalPropriaGerada.Operacao
                    };

                    detalheEstornoDevolucao.DetalheNotaFiscalPropriaGerada = detalheNfeDevolucao;
                }

                listDetalheEstornoDevolucao.Add(detalheEstornoDevolucao);
            }

            detalhesRetorno.Add("Estorno", listDetalheEstornoDevolucao);

            return detalhesRetorno;
        }

        #endregion
    }
}
