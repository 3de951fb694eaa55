/*
 * Moves a pre-sale back to the counter inside a single transaction on the company's entity
 * manager. It first requires the company's F9 sale setting, then reads the sale and its items,
 * deletes the sale's existing product-sale rows, recreates one row per sale item under a fresh IP
 * number for the sale's seller, and clears the sale's pre-sale, closed and cancelled flags. Any
 * failure rolls the transaction back and is rethrown to the outer handler, which turns it into an
 * error result. Stock is updated by sale only after the commit, once the entity manager is
 * disposed.
 */
using System;
using System.Collections.Generic;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Safe.Business;
using Safe.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.SqlBuilder;
using Veltatec.Serialization;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Safe.Data.Utils;
using Veltatec.Data.Utils;
using System.Linq.Expressions;
using PelnoDex.PDV.Web.Config;
using Safe.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Web.Results;
using PelnoDex.Business;

using PelnoDex.PDV.Web.Repository;
using Safe.Domain.Entities.Cadastro.Empresa;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// Returns an empty WsResult on success; any exception, including the F9 check, comes back
        /// as an error result instead of escaping the method.
        /// </summary>
        public override WsResult RetornarPreVendaParaBalcao(int empresaId, double preVendaId, double operadorId)
        {
            WsResult retorno = new WsResult();

            try
            {
                // Declared outside the using block because the stock update after the transaction
                // still needs it.
                PdvVendaVO vendaSafe = null;
                using (IEntityManager entityManager = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        #region valida se o método F9 está marcado antes de desfazer a venda
                        EmpresaSafeVO empresa = new EmpresaSafeVO();
                        // The instance is created first so the lambda has an object to point at;
                        // the list names the one field read, VendaF9.
                        empresa = GetEmpresa(entityManager, new List<Expression<Func<object>>>()
                        {
                            () => empresa.VendaF9
                        });

                        if (empresa.VendaF9 == false)
                        {
                            // Thrown inside the transaction, so the rollback runs before the outer
                            // catch reports it.
                            throw new InvalidOperationException("Retorno para o balcão somente com o método 'Venda com F9' no Sistema Gestor.");
                        }
                        #endregion

                        vendaSafe = new PdvVendaVO();
                        // The listed fields are the ones requested; Vendedor is needed below to
                        // scope the IP lookup and to fill the new rows.
                        vendaSafe = GetVenda(entityManager, preVendaId, new List<Expression<Func<object>>>()
                        {
                            () => vendaSafe.Id,
                            () => vendaSafe.Data,
                            () => vendaSafe.NumCoo,
                            () => vendaSafe.CaixaConta,
                            () => vendaSafe.Cancelada,
                            () => vendaSafe.ValorTotal,
                            () => vendaSafe.Vendedor,
                        });

                        // When no sale comes back nothing is written, yet the transaction still
                        // commits and the stock update still runs.
                        if (vendaSafe != null)
                        {
                            #region Faz o mesmo que o SpPreVendaRetornaIp porem retirando os campos de Garantia e CFOP (ambos nao utilizados no PDV)
                            PdvVendaItemVO vendaItemSafeVO = new PdvVendaItemVO();

                            PdvVendaItemVO[] vendaItem = entityManager.GetAllArray(vendaItemSafeVO, new List<Expression<Func<object>>>()
                            {
                                () => vendaItemSafeVO.VendedorComissao,
                                () => vendaItemSafeVO.Produto,
                                () => vendaItemSafeVO.Numero,
                                () => vendaItemSafeVO.Descricao,
                                () => vendaItemSafeVO.Quantidade,
                                () => vendaItemSafeVO.PrecoVenda,
                                () => vendaItemSafeVO.PrecoTabela,
                                () => vendaItemSafeVO.DescontoValor,
                                () => vendaItemSafeVO.DescontoPercentual
                            }, DetachedCriteria.New(
                                () => vendaItemSafeVO.Venda == vendaSafe.Id));

                            double proximoIp;
                            ProdutoVendaVO produtoVenda = new ProdutoVendaVO();

                            // The sale's old rows are removed before the maximum is taken, so they
                            // don't count toward the next IP for this seller.
                            entityManager.Delete(produtoVenda, DetachedCriteria.New(
                                   () => produtoVenda.Venda == vendaSafe.Id));

                            // obtém o último IP da tabela produtovenda
                            proximoIp = ConvertibleUtils.ToDouble(EntityUtils.GetMaxValue<decimal>(entityManager, produtoVenda, () => produtoVenda.IP,
                                DetachedCriteria.New(() => produtoVenda.Vendedor == vendaSafe.Vendedor))) + 1;
                            // When the seller's maximum IP is zero the sum is 1 and numbering
                            // starts at 101; a maximum of 250 gives 251. The value is not
                            // incremented inside the loop, so every recreated row gets the same
                            // IP.
                            proximoIp = (proximoIp == 1 ? 101 : proximoIp);

                            foreach (PdvVendaItemVO itemVenda in vendaItem)
                            {
                                Decimal DescontoValor = new Decimal();
                                Decimal DescontoPercentual = new Decimal();

                                // A discount is copied only when the table price exceeds the sale
                                // price: table 10 and sale 9 keeps the item's discount values,
                                // while table 10 and sale 10 stores zero for both.
                                if (itemVenda.PrecoTabela > itemVenda.PrecoVenda)
                                {
                                    DescontoValor = itemVenda.DescontoValor;
                                    DescontoPercentual = itemVenda.DescontoPercentual;
                                }

                                produtoVenda = new ProdutoVendaVO()
                                {
                                    IP = proximoIp,
                                    Venda = preVendaId,
                                    Vendedor = vendaSafe.Vendedor,
                                    VendedorComissao = itemVenda.VendedorComissao,
                                    Produto = itemVenda.Produto,
                                    CodNumero = itemVenda.Numero,
                                    Descricao = itemVenda.Descricao,
                                    Qtd = itemVenda.Quantidade,
                                    Preco = itemVenda.PrecoVenda,
                                    DescontoValor = DescontoValor,
                                    DescontoPercentual = DescontoPercentual,
                                };
                                entityManager.Save(produtoVenda);
                            }

                            // Clearing the three flags leaves the sale neither a pre-sale, closed
                            // nor cancelled; the field list on Save writes only these columns.
                            vendaSafe.PreVenda = false;
                            vendaSafe.Fechada = false;
                            vendaSafe.Cancelada = false;

                            entityManager.Save(vendaSafe, new List<Expression<Func<object>>>()
                            {   () => vendaSafe.PreVenda,
                                () => vendaSafe.Fechada,
                                () => vendaSafe.Cancelada,
                            });
                            #endregion
                        }

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        // Rethrown after the rollback so the outer catch builds the error result
                        // from the original exception.
                        throw;
                    }
                }


                // Runs outside the transaction, so if it fails the changes above stay committed
                // and only the error result reports it.
                SafeIntegratorBusiness.SpAtualizaEstoquePorVenda(empresaId, vendaSafe);
            }
            catch (Exception e)
            {
                // The method name passed here labels the error in the returned result.
                return ResultComErro("RetornarPreVendaParaBalcao", e);
            }

            return retorno;
        }
    }
}
