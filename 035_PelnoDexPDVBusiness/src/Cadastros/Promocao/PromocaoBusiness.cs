/*
 * Clears the promotion tables and reads promotion data for a sale through stored procedures. Each
 * delete method comes in two forms. One opens its own entity manager and transaction. The other
 * uses the caller's manager and leaves the transaction to the caller. The payment-plan check and
 * the Scanntech discount both pass the sale id to a procedure and reduce the rows it returns, one
 * to a list of items and the other to a summed total.
 */
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Promocao;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Business.BusinessResult;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using System.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;
using System;

namespace PelnoDex.PDV.Business.Cadastros.Promocao
{
    public static class PromocaoBusiness
    {
        #region Métodos estáticos públicos
        /// <summary>
        /// Runs the three deletes in one transaction, so either all promotion tables are cleared or
        /// none are; any failure rolls back and rethrows the original exception.
        /// </summary>
        public static void DeleteAllPromocoes()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    DeleteAllPromocoes(em);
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
        /// Starts no transaction of its own, so whether the three deletes are atomic depends on the
        /// caller's entity manager.
        /// </summary>
        public static void DeleteAllPromocoes(IEntityManager em)
        {
            em.DeleteAll(new PromocaoVO());
            em.DeleteAll(new PromocaoProdutoVO());
            em.DeleteAll(new PromocaoPlanoVO());
        }


        /// <summary>
        /// Same transaction pattern as DeleteAllPromocoes, applied to the three Scanntech promotion
        /// tables.
        /// </summary>
        public static void DeleteAllPromocoesScanntech()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    DeleteAllPromocoesScanntech(em);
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
        /// Uses the caller's entity manager and opens no transaction, as the plain promotion
        /// overload does.
        /// </summary>
        public static void DeleteAllPromocoesScanntech(IEntityManager em)
        {
            em.DeleteAll(new PromocaoScanntechVO());
            em.DeleteAll(new PromocaoScanntechItemVO());
            em.DeleteAll(new PromocaoScanntechProdutoVO());
        }

        /// <summary>
        /// Returns true when the procedure reports at least one promoted product in the sale that
        /// the given payment plan does not allow; the out list carries those products with their
        /// prices and quantity.
        /// </summary>
        public static bool ComtemProdutoNaoPermitidoPorFormaPagamento(VendaVO venda, FinanceiroFormaPagamentoVO formaPagamento, out IList<PromocaoProdutoPlanoNaoPermitidoResult> promocaoProdutoPlanoNaoPermitidoList)
        {
            // A missing sale or plan, or one without an Id, gives an empty array and false without
            // opening the database.
            if (venda?.Id == null || formaPagamento?.Id == null)
            {
                promocaoProdutoPlanoNaoPermitidoList = new PromocaoProdutoPlanoNaoPermitidoResult[0];
                return false;
            }

            promocaoProdutoPlanoNaoPermitidoList = new List<PromocaoProdutoPlanoNaoPermitidoResult>();

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                List<System.Data.Common.DbParameter> parameters = new List<System.Data.Common.DbParameter>();
                DataUtils.AddInputParameter(parameters, em, "@pVendaId", DbType.Double, venda.Id);
                DataUtils.AddInputParameter(parameters, em, "@pPlanoId", DbType.Double, formaPagamento.Id);

                using (var reader = DataUtils.ExecuteProcedureReader(em, "SpCad_PromocaoProdutosNaoPermitidos", parameters))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // Rows whose product id is null are skipped, so they neither appear in the
                        // list nor make the result true.
                        if (reader["cProduto"] != DBNull.Value)
                        {
                            promocaoProdutoPlanoNaoPermitidoList.Add(new PromocaoProdutoPlanoNaoPermitidoResult
                            {
                                ProdutoId = Convert.ToDouble(reader["cProduto"]),
                                Descricao = Convert.ToString(reader["descricao"]),
                                PrecoVenda = Convert.ToDecimal(reader["precoVenda"]),
                                PrecoPromocao = Convert.ToDecimal(reader["precoPromocao"]),
                                Quantidade = Convert.ToDecimal(reader["quantidade"]),
                            });
                        }
                    }
                }
            }

            // True only if at least one row with a product id was added above.
            return (promocaoProdutoPlanoNaoPermitidoList.Count > 0);
        }

        /// <summary>
        /// Uses the caller's entity manager, so it can share that manager's transaction. Returns
        /// zero when the sale has no Id or no Scanntech register id.
        /// </summary>
        public static decimal GetDescontoPromocaoScanntechValorTotal(IEntityManager em, VendaVO venda)
        {
            if (venda?.Id == null || venda.ScanntechCaixaId == null)
            {
                return Decimal.Zero;
            }

            decimal totalVendaItensScanntechDesconto = default;
            List<System.Data.Common.DbParameter> parameters = new List<System.Data.Common.DbParameter>();
            DataUtils.AddInputParameter(parameters, em, "@pVendaId", DbType.Double, venda.Id);

            using (var reader = DataUtils.ExecuteProcedureReader(em, "SpOpr_PromocaoScanntechCalculaDesconto", parameters))
            {
                // Adds up DescontoValorTotal over every returned row and skips nulls; rows of
                // 2.50, null and 1.00 give 3.50.
                while (reader.HasRows && reader.Read())
                {
                    object teste = reader["DescontoValorTotal"];
                    if (teste != DBNull.Value)
                    {
                        totalVendaItensScanntechDesconto += Convert.ToDecimal(teste);
                    }
                }
            }

            // A negative sum is clamped, so callers never get a negative discount; a total of
            // -0.40 returns 0.
            if (totalVendaItensScanntechDesconto < Decimal.Zero)
            {
                return Decimal.Zero;
            }

            return totalVendaItensScanntechDesconto;
        }

        #endregion
    }
}
