/*
 * Reverts a stock count, writes its state log rows, supplies the divergence report, and
 * recalculates the stock columns of TbCad_ProdutoEstoque. A reversal posts one opposite stock
 * movement per adjusted item, marks the count Revertido and logs it in one transaction, then runs
 * a full recalculation in another. The recalculation is layered: wrappers open a transaction or
 * turn single values into lists. The core method then re-sums each chosen movement kind from its
 * source query into its own column with Dapper and rebuilds EstoqueAtual from all columns. The
 * core runs on the caller's connection and transaction, so nothing is committed until the
 * outermost wrapper commits.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Estoque;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace PelnoDex.Business.Operacoes.Estoque
{
    public static partial class EstoqueBusiness
    {

        /// <summary>
        /// The company and user given are used for the new movements and operations, while the
        /// items are read by the count's own ids; one transaction covers the movements, the state
        /// and the log together.
        /// </summary>
        public static void BalancoReverter(EstoqueBalancoVO estoqueBalanco, EmpresaVO empresa, UsuarioVO usuario)
        {
            // This entity manager lives only for the reversal; the full recalculation at the end
            // opens its own.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    //estoque
                    EstoqueBalancoItemVO estoqueBalancoItemQueryObject = new EstoqueBalancoItemVO();
                    // Items are filtered by both count id and the count's own company id, not the
                    // company passed in, so the count must carry its company.
                    IList<EstoqueBalancoItemVO> estoqueBalancoItemList = em.GetAllList<EstoqueBalancoItemVO>(estoqueBalancoItemQueryObject,
                       ExpressionList.New
                       (
                            () => estoqueBalancoItemQueryObject.ProdutoEmbalagem.Id,
                            () => estoqueBalancoItemQueryObject.ProdutoEmbalagem.Descricao,
                            () => estoqueBalancoItemQueryObject.EstoqueAtual,
                            () => estoqueBalancoItemQueryObject.EstoqueContabilizado,
                            () => estoqueBalancoItemQueryObject.EstoqueDiferenca
                       ),
                       DetachedCriteria.New
                       (
                            () => estoqueBalancoItemQueryObject.EstoqueBalanco.Id == estoqueBalanco.Id,
                            () => estoqueBalancoItemQueryObject.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id
                       ));


                    // An empty item list aborts before any movement is written; the exception
                    // reaches the catch and the transaction is rolled back.
                    if (estoqueBalancoItemList.Count <= 0)
                    {
                        throw new Exception("Balanço sem produtos ajustados.");
                    }

                    // An item whose difference is zero falls into neither branch and posts
                    // nothing, though it still counts toward the non-empty check above.
                    foreach (EstoqueBalancoItemVO estoqueBalancoItem in estoqueBalancoItemList)
                    {

                        // A negative difference means the count lowered stock, so the reversal
                        // posts an entry of the opposite sign to restore it. Example: a difference
                        // of -5 produces an entry of quantity 5.
                        if (estoqueBalancoItem.EstoqueDiferenca < 0)
                        {
                            EntradaEstoqueVO entradaEstoque = new EntradaEstoqueVO();
                            entradaEstoque.Empresa = empresa;

                            // Each item gets its own operation, saved before the entry so the
                            // entry can reference it.
                            entradaEstoque.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario);
                            // The product description is cut to 30 characters and the quantity is
                            // shown positive, matching the quantity posted below.
                            entradaEstoque.Operacao.Descricao = String.Format("Estoque Balanço [{3}] - Reversão - Entrada de Estoque Produto[{0} - {1}] Quantidade: {2}", estoqueBalancoItem.ProdutoEmbalagem.Id, StringUtils.StrMax(estoqueBalancoItem.ProdutoEmbalagem.Descricao, 30), FormaterUtils.FormatDecimal(estoqueBalancoItem.EstoqueDiferenca * -1), estoqueBalanco.Id);
                            entradaEstoque.Observacao = entradaEstoque.Operacao.Descricao;

                            entradaEstoque.Quantidade = estoqueBalancoItem.EstoqueDiferenca * -1;
                            entradaEstoque.ProdutoEmbalagem = estoqueBalancoItem.ProdutoEmbalagem;
                            // DateTime.Now is read per movement, so the movements of one reversal
                            // can carry slightly different times.
                            entradaEstoque.DataHora = DateTime.Now;
                            
                            em.Save(entradaEstoque.Operacao);
                            // The operation and its entry are both pending until the commit below.
                            em.Save(entradaEstoque);

                        }
                        else if (estoqueBalancoItem.EstoqueDiferenca > 0)
                        {
                            // A positive difference means the count raised stock, so an exit of
                            // the same quantity takes it back. Example: a difference of 3 produces
                            // an exit of quantity 3.
                            SaidaEstoqueVO saidaEstoque = new SaidaEstoqueVO();
                            saidaEstoque.Empresa = empresa;

                            // As with entries, one operation is created per item and saved before
                            // the exit that references it.
                            saidaEstoque.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario);
                            // Same text layout as the entry, with the difference printed as it is,
                            // since it is already positive.
                            saidaEstoque.Operacao.Descricao = String.Format("Estoque Balanço [{3}] - Reversão - Saída de Estoque Produto[{0} - {1}] Quantidade: {2}", estoqueBalancoItem.ProdutoEmbalagem.Id, StringUtils.StrMax(estoqueBalancoItem.ProdutoEmbalagem.Descricao, 30), FormaterUtils.FormatDecimal(estoqueBalancoItem.EstoqueDiferenca), estoqueBalanco.Id);
                            saidaEstoque.Observacao = saidaEstoque.Operacao.Descricao;
                            saidaEstoque.Quantidade = estoqueBalancoItem.EstoqueDiferenca;
                            saidaEstoque.ProdutoEmbalagem = estoqueBalancoItem.ProdutoEmbalagem;
                            saidaEstoque.DataHora = DateTime.Now;
                            
                            em.Save(saidaEstoque.Operacao);
                            // Exits are saved in the same order as entries: operation first, then
                            // the movement.
                            em.Save(saidaEstoque);
                        }

                    }
                                                        
                    // The state is set to Revertido, matching the log; only
                    // the state column is saved.
                    estoqueBalanco.Estado = EstoqueBalancoEstadoEnum.Revertido;
                    em.Save(estoqueBalanco, ()=> estoqueBalanco.Estado);

                    // The log is written inside the same transaction, so a logging failure also
                    // rolls back the reversal.
                    BalancoRevertidoLog(em, estoqueBalanco, empresa, usuario);

                    // Committing here keeps the movements, the Revertido state and the log
                    // together; none of them is kept if any step threw.
                    em.CommitTransaction();
                }
                catch
                {
                    // The rollback covers every movement saved in the loop, and the original
                    // exception is rethrown unchanged.
                    em.RollbackTransaction();
                    throw;
                }

            }

            // The stock refresh runs after the entity manager is disposed and the transaction
            // committed, so it is outside the reversal transaction; a failure here leaves the
            // compensating entries saved.
            ExecuteProcedureAtualizarEstoque();
        }

        /// <summary>
        /// Wrappers over BalancoLog that replace any exception with a fixed message, losing the
        /// original error.
        /// </summary>
        public static void BalancoAbertoLog(IEntityManager em, EstoqueBalancoVO estoqueBalanco, EmpresaVO empresa, UsuarioVO usuario)
        {
            try
            {
                // Through the caller's entity manager the row joins the caller's transaction; any
                // error surfaces only as the fixed message.
                BalancoLog(em, estoqueBalanco, EstoqueBalancoEstadoEnum.Aberto, empresa, usuario);
            }
            catch
            {
                throw new Exception("Erro ao gerar log de Abertura de Balanço");
            }
        }

        /// <summary>
        /// Opens its own transaction for callers that have none and delegates to the overload that
        /// takes an entity manager.
        /// </summary>
        public static void BalancoCanceladoLog(EstoqueBalancoVO estoqueBalanco, EmpresaVO empresa, UsuarioVO usuario)
        {
            // Any failure, including the fixed-message exception from the inner overload, rolls
            // back the log row and is rethrown.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    // The transaction begins right before the delegate call, so the log row is the
                    // only write it covers.
                    em.BeginTransaction();
                    
                    BalancoCanceladoLog(em, estoqueBalanco, empresa, usuario);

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
        /// The entity manager belongs to the caller, so this Concluido row commits or rolls back
        /// with the caller's work.
        /// </summary>
        public static void BalancoConcluidoLog(IEntityManager em, EstoqueBalancoVO estoqueBalanco, EmpresaVO empresa, UsuarioVO usuario)
        {
            try
            {
                BalancoLog(em, estoqueBalanco, EstoqueBalancoEstadoEnum.Concluido, empresa, usuario);
            }
            catch
            {
                throw new Exception("Erro ao gerar log de Conclusão de Balanço");
            }
        }

        public static void BalancoRevertidoLog(IEntityManager em, EstoqueBalancoVO estoqueBalanco, EmpresaVO empresa, UsuarioVO usuario)
        {
            try
            {
                BalancoLog(em, estoqueBalanco, EstoqueBalancoEstadoEnum.Revertido, empresa, usuario);
            }
            catch
            {
                // This reversal log reuses the conclusion error message text.
                throw new Exception("Erro ao gerar log de Conclusão de Balanço");
            }
        }

        /// <summary>
        /// This is the overload that the self-contained BalancoCanceladoLog delegates to.
        /// </summary>
        public static void BalancoCanceladoLog(IEntityManager em, EstoqueBalancoVO estoqueBalanco, EmpresaVO empresa, UsuarioVO usuario)
        {
            try
            {
                BalancoLog(em, estoqueBalanco, EstoqueBalancoEstadoEnum.Cancelado, empresa, usuario);
            }
            catch
            {
                throw new Exception("Erro ao gerar log de Cancelamento de Balanço");
            }
        }

        /// <summary>
        /// Writes one log row recording the given state; the caller owns the transaction and
        /// commit.
        /// </summary>
        public static void BalancoLog(IEntityManager em, EstoqueBalancoVO estoqueBalanco, EstoqueBalancoEstadoEnum estado, EmpresaVO empresa, UsuarioVO usuario)
        {
            // A new row is written for every call, so logging the same state twice leaves two
            // rows.
            EstoqueBalancoLogVO estoqueBalancoLog = new EstoqueBalancoLogVO();

            estoqueBalancoLog.Empresa = empresa;
            estoqueBalancoLog.EstoqueBalanco = estoqueBalanco;
            estoqueBalancoLog.Usuario = usuario;
            // Data and DataHora both take the current time, read by two separate calls.
            estoqueBalancoLog.Data = DateTime.Now;
            estoqueBalancoLog.DataHora = DateTime.Now;
            estoqueBalancoLog.Estado = estado;

            // Saving through the caller's entity manager leaves the commit to the caller; a
            // failure here is what the wrappers above replace with their messages.
            em.Save(estoqueBalancoLog);
        }

        public static RelatorioVO GetBalancoDivergenciaReport()
        {
            // Looks up a fixed report id in the repository cache; an absent key throws from the
            // dictionary indexer.
            RelatorioVO relatorioVO = Repository.RelatoriosById[199d];
            return relatorioVO;
        }

        public static Dictionary<string, ParameterItem> GetBalancoDivergenciaParameters(EstoqueBalancoVO estoqueBalanco)
        {
            // A null count is rejected up front; a count whose Empresa is null would still fail
            // below with a null reference.
            if (estoqueBalanco == null)
            {
                throw new Exception("Estoque Balanço não válido");
            }

            // A new dictionary is built on each call, so a caller can add or change entries
            // without affecting other calls.
            Dictionary<string, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();

            // Both parameters are passed to the report as integer-formatted strings.
            parameterList.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(estoqueBalanco.Empresa.Id) });
            // The dictionary keys are the report's parameter names; Type holds the text of
            // typeof(string), "System.String".
            parameterList.Add("cEstoqueBalanco", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(estoqueBalanco.Id) });

            return parameterList;
        }

        #region Calcular Estoque

        /// <summary>
        /// When no item list is given, items are loaded by company, model, series and number of the
        /// invoice.
        /// </summary>
        public static void EntradaSaidaEstoqueNfeCalcularEstoque(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria, DateTime? dataInicial, IList<NotaFiscalPropriaItemVO> notaFiscalPropriaList = null, List<TipoOperacaoEstoqueEnum> operacaoList = null)
        {
            // A caller-supplied list is used as it is; the query below loads only each item's
            // packaging id, which is all the recalculation reads.
            if (notaFiscalPropriaList == null)
            {
                NotaFiscalPropriaItemVO notaFiscalPropriaItemQueryObject = new NotaFiscalPropriaItemVO();

                // Items are matched on the invoice's company, model, series and number together,
                // not on an invoice id.
                notaFiscalPropriaList = em.GetAllList<NotaFiscalPropriaItemVO>(notaFiscalPropriaItemQueryObject,
                                                                              ExpressionList.New
                                                                                (
                                                                                    () => notaFiscalPropriaItemQueryObject.ProdutoEmbalagem.Id
                                                                                ),
                                                                              DetachedCriteria.New
                                                                              (
                                                                                    () => notaFiscalPropriaItemQueryObject.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                    () => notaFiscalPropriaItemQueryObject.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                    () => notaFiscalPropriaItemQueryObject.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                    () => notaFiscalPropriaItemQueryObject.NotaFiscalPropria.Numero == notaFiscalPropria.Numero
                                                                              ));
            }

            // Of these defaults, only SaidaPropriaNFe and SaidaDiversa have source queries; the
            // core method drops VendasNF and SaidaPropriaNFeManual, so their columns keep their
            // values. None of them is a production kind, so the operation id passed along changes
            // no production state.
            if (operacaoList == null)
            {
                // The default operation types are the sale and return exits; callers pass a list
                // to recalculate other types.
                operacaoList = new List<TipoOperacaoEstoqueEnum>() { TipoOperacaoEstoqueEnum.VendasNF, TipoOperacaoEstoqueEnum.SaidaPropriaNFe, TipoOperacaoEstoqueEnum.SaidaPropriaNFeManual, TipoOperacaoEstoqueEnum.SaidaDiversa };
            }

            // Product ids are de-duplicated so each packaging is recalculated once even if it
            // appears on several items.
            ExecuteProcedureCalcularEstoque(em, notaFiscalPropria.Empresa, notaFiscalPropria.Operacao.Id, notaFiscalPropriaList.Select(x => x.ProdutoEmbalagem.Id).Distinct(), operacaoList, notaFiscalPropria.Cfop, dataInicial);
        }

        /// <summary>
        /// Runs the recalculation in its own transaction and rethrows on failure, like the
        /// recalculation wrappers below.
        /// </summary>
        public static void SaidaEstoqueCalcularEstoque(SaidaDiversaEstoqueVO saidaDiversaEstoque, DateTime? dataInicial, IList<SaidaDiversaEstoqueItemVO> saidaDiversaEstoqueItemList = null, TipoOperacaoEstoqueEnum[] operacaoList = null)
        {
            // For callers without an entity manager, this overload opens one and commits on
            // success.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    SaidaEstoqueCalcularEstoque(em, saidaDiversaEstoque, dataInicial, saidaDiversaEstoqueItemList, operacaoList);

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
        /// When no items are given, it loads the exit's items by exit id and company; the exit's
        /// own id goes to the core method as the operation code.
        /// </summary>
        public static void SaidaEstoqueCalcularEstoque(IEntityManager em, SaidaDiversaEstoqueVO saidaDiversaEstoque, DateTime? dataInicial, IList<SaidaDiversaEstoqueItemVO> saidaDiversaEstoqueItemList = null, TipoOperacaoEstoqueEnum[] operacaoList = null)
        {
            if (saidaDiversaEstoqueItemList == null)
            {
                SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemQueryObject = new SaidaDiversaEstoqueItemVO();
                // Only the packaging id of each item is loaded.
                saidaDiversaEstoqueItemList = em.GetAllList<SaidaDiversaEstoqueItemVO>(saidaDiversaEstoqueItemQueryObject,
                                                                              ExpressionList.New
                                                                                (
                                                                                    () => saidaDiversaEstoqueItemQueryObject.ProdutoEmbalagem.Id
                                                                                ),
                                                                              DetachedCriteria.New
                                                                              (
                                                                                    () => saidaDiversaEstoqueItemQueryObject.SaidaDiversaEstoque.Id == saidaDiversaEstoque.Id,
                                                                                    () => saidaDiversaEstoqueItemQueryObject.SaidaDiversaEstoque.Empresa.Id == saidaDiversaEstoque.Empresa.Id
                                                                              ));
            }

            if (operacaoList == null)
            {
                // Miscellaneous exits default to their own exit type; no CFOP is passed for these.
                operacaoList = new TipoOperacaoEstoqueEnum[] { TipoOperacaoEstoqueEnum.SaidaDiversa };
            }

            // With only SaidaDiversa, the operation code has no effect, since the core method uses
            // it only for production kinds.
            ExecuteProcedureCalcularEstoque(em, saidaDiversaEstoque.Empresa, saidaDiversaEstoque.Id, saidaDiversaEstoqueItemList.Select(x => x.ProdutoEmbalagem.Id).Distinct(), operacaoList, null, dataInicial);
        }

        /// <summary>
        /// Follows the same pattern for non-fiscal purchases: items by purchase id and company,
        /// then the core recalculation on the caller's transaction.
        /// </summary>
        public static void EntradaEstoqueCalcularEstoque(IEntityManager em, CompraNaoFiscalVO compraNaoFiscal, DateTime? dataInicial, IList<CompraNaoFiscalItemVO> compraNaoFiscalItemList = null, TipoOperacaoEstoqueEnum[] operacaoList = null)
        {
            if (compraNaoFiscalItemList == null)
            {
                CompraNaoFiscalItemVO compraNaoFiscalItemQueryObject = new CompraNaoFiscalItemVO();
                compraNaoFiscalItemList = em.GetAllList<CompraNaoFiscalItemVO>(compraNaoFiscalItemQueryObject,
                                                                              ExpressionList.New
                                                                                (
                                                                                    () => compraNaoFiscalItemQueryObject.ProdutoEmbalagem.Id
                                                                                ),
                                                                              DetachedCriteria.New
                                                                              (
                                                                                    () => compraNaoFiscalItemQueryObject.CompraNaoFiscal.Id == compraNaoFiscal.Id,
                                                                                    () => compraNaoFiscalItemQueryObject.CompraNaoFiscal.Empresa.Id == compraNaoFiscal.Empresa.Id
                                                                              ));

            }

            if (operacaoList == null)
            {
                // Non-fiscal purchases default to the non-fiscal purchase entry type.
                operacaoList = new TipoOperacaoEstoqueEnum[] { TipoOperacaoEstoqueEnum.CompraNaoFiscal };
            }

            // Example: a purchase with items for packagings 7, 7 and 9 recalculates the
            // CompraNaoFiscal column and EstoqueAtual of packagings 7 and 9 only.
            ExecuteProcedureCalcularEstoque(em, compraNaoFiscal.Empresa, compraNaoFiscal.Id, compraNaoFiscalItemList.Select(x => x.ProdutoEmbalagem.Id).Distinct(), operacaoList, null, dataInicial);
        }


        /// <summary>
        /// For callers with no entity manager: it opens one, runs the single-value overload inside
        /// a transaction and commits.
        /// </summary>
        public static void ExecuteProcedureCalcularEstoque(EmpresaVO empresa,
                                                           double? codigoOperacao,
                                                           IEnumerable<double?> embalagemCodigoList,
                                                           IEnumerable<TipoOperacaoEstoqueEnum> operacaoEstoqueEnumList,
                                                           EfdCfopVO cfop,
                                                           DateTime? dataInicial,
                                                           DateTime? dataFinal = null)
        {
            // The entity manager and its transaction end with this call, so the recalculation is
            // committed before the method returns.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Passing em chains to the single-value overload below and then to the list
                    // overload, all on this transaction.
                    EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, empresa, codigoOperacao, embalagemCodigoList, operacaoEstoqueEnumList, cfop, dataInicial, dataFinal);

                    em.CommitTransaction();
                }
                catch
                {
                    // This wrapper rolls back and rethrows, so a failed recalculation reaches
                    // the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// The list counterpart of the wrapper above, with the same transaction handling; it passes
        /// the lists straight to the core method.
        /// </summary>
        private static void ExecuteProcedureCalcularEstoque(EmpresaVO empresa,
                                                           IEnumerable<double?> codigoOperacaoList,
                                                           IEnumerable<double?> embalagemCodigoList,
                                                           IEnumerable<TipoOperacaoEstoqueEnum> operacaoEstoqueEnumList,
                                                           IEnumerable<EfdCfopVO> cfopList,
                                                           IEnumerable<DateTime?> dataHoraInicialList,
                                                           IEnumerable<DateTime?> dataHoraFinalList = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, empresa, codigoOperacaoList, embalagemCodigoList, operacaoEstoqueEnumList, cfopList, dataHoraInicialList, dataHoraFinalList);

                    em.CommitTransaction();
                }
                catch
                {
                    // Same as the single-value wrapper: a failure is rolled back and rethrown, so
                    // callers can detect that the recalculation did not run.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Adapts single values to the list overload. A null argument becomes an empty list rather
        /// than a list holding null, so the callee sees no filter instead of a null value.
        /// </summary>
        public static void ExecuteProcedureCalcularEstoque(IEntityManager em, 
                                                           EmpresaVO empresa, 
                                                           double? codigoOperacao,
                                                           IEnumerable<double?> embalagemCodigoList,
                                                           IEnumerable<TipoOperacaoEstoqueEnum> operacaoEstoqueEnumList,
                                                           EfdCfopVO cfop,
                                                           DateTime? dataInicial,
                                                           DateTime? dataFinal = null)
        {

            // Example: codigoOperacao 5 gives [5], while null gives [], so the production update
            // in the core method has no operation to touch.
            List<double?> codigoOperacaoList = new List<double?>();
            if (codigoOperacao != null)
            {
                codigoOperacaoList.Add(codigoOperacao);
            }

            List<EfdCfopVO> cfopList = new List<EfdCfopVO>();
            if (cfop != null)
            {
                cfopList.Add(cfop);
            }

            List<DateTime?> dataHoraInicialList = new List<DateTime?>();
            if (dataInicial != null)
            {
                dataHoraInicialList.Add(dataInicial);
            }

            List<DateTime?> dataHoraFinalList = new List<DateTime?>();
            if (dataFinal != null)
            {
                dataHoraFinalList.Add(dataFinal);
            }

            // Passing em selects the public list overload, which runs on the caller's transaction
            // instead of opening one.
            ExecuteProcedureCalcularEstoque(em, empresa, codigoOperacaoList, embalagemCodigoList, operacaoEstoqueEnumList, cfopList, dataHoraInicialList, dataHoraFinalList);
        }


        /// <summary>
        /// Stock movement kinds whose quantity is read from its source table, each with the
        /// ProdutoEstoque column it fills. The quantity is in the product's base unit (the
        /// packaging's quantity times its factor), as in the stock-by-date query.
        /// </summary>
        private static readonly Dictionary<TipoOperacaoEstoqueEnum, KeyValuePair<string, string>> SQL_MOVIMENTACAO_ESTOQUE = new Dictionary<TipoOperacaoEstoqueEnum, KeyValuePair<string, string>>
        {
            { TipoOperacaoEstoqueEnum.Vendas, new KeyValuePair<string, string>("Vendas", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_AtendimentoItem I
                INNER JOIN TbOpr_Venda V ON V.cAtendimento = I.cAtendimento AND V.cEmpresa = I.cEmpresa
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND I.Estado = 0 AND V.Estado <> 10
                AND NOT EXISTS (SELECT 1 FROM TbOpr_VendaEcf VECF WHERE VECF.cVenda = V.cVenda AND VECF.cEmpresa = V.cEmpresa)") },
            { TipoOperacaoEstoqueEnum.EntradaEstoque, new KeyValuePair<string, string>("EntradaEstoque", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_EntradaEstoque I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem") },
            { TipoOperacaoEstoqueEnum.SaidaEstoque, new KeyValuePair<string, string>("SaidasEstoque", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_SaidaEstoque I
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem") },
            { TipoOperacaoEstoqueEnum.CompraNaoFiscal, new KeyValuePair<string, string>("CompraNaoFiscal", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_CompraNaoFiscalItem I
                INNER JOIN TbOpr_CompraNaoFiscal C ON C.cEmpresa = I.cEmpresa AND C.cCompraNaoFiscal = I.cCompraNaoFiscal
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND C.IsEstoqueConfirmado = 1 AND C.Estado IN (1, 2)") },
            { TipoOperacaoEstoqueEnum.EntradaFornecedorNFe, new KeyValuePair<string, string>("EntradasNFe", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_NotaFiscalFornecedorItem I
                INNER JOIN TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
                INNER JOIN TbOpr_NotaFiscalFornecedor NF ON NF.cEmpresa = I.cEmpresa AND NF.cPessoa = I.cPessoa
                    AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo AND NF.Serie = I.Serie AND NF.Numero = I.Numero
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND NF.IsEstoqueConfirmado = 1
                AND C.IsConsumo = 0 AND C.IsComodato = 0 AND C.IsNaoContabilizaEstoqueNFFornecedor = 0 AND NF.IsNaoContabilizaEstoque = 0") },
            { TipoOperacaoEstoqueEnum.SaidaPropriaNFe, new KeyValuePair<string, string>("SaidasNFe", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_NotaFiscalPropriaItem I
                INNER JOIN TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
                INNER JOIN TbOpr_NotaFiscalPropria NF ON NF.cEmpresa = I.cEmpresa AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
                    AND NF.Serie = I.Serie AND NF.Numero = I.Numero
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND NF.Estado = 3 AND NF.IsNaoContabilizaEstoque = 0 AND C.IsEntrada = 0") },
            { TipoOperacaoEstoqueEnum.EntradaPropriaNFe, new KeyValuePair<string, string>("EntradasPropriaNFe", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_NotaFiscalPropriaItem I
                INNER JOIN TbCad_EFD_CFOP C ON C.cCfop = I.cCfop
                INNER JOIN TbOpr_NotaFiscalPropria NF ON NF.cEmpresa = I.cEmpresa AND NF.cNotaFiscalModelo = I.cNotaFiscalModelo
                    AND NF.Serie = I.Serie AND NF.Numero = I.Numero
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND NF.Estado = 3 AND NF.IsNaoContabilizaEstoque = 0 AND C.IsEntrada = 1") },
            { TipoOperacaoEstoqueEnum.SaidaDiversa, new KeyValuePair<string, string>("SaidaDiversa", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_SaidaDiversaEstoqueItem I
                INNER JOIN TbOpr_SaidaDiversaEstoque S ON S.cEmpresa = I.cEmpresa AND S.cSaidaDiversaEstoque = I.cSaidaDiversaEstoque
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND S.Estado = 2") },
            { TipoOperacaoEstoqueEnum.VendaEstorno, new KeyValuePair<string, string>("VendaEstorno", @"
                SELECT SUM(VEI.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_VendaEstornoItem VEI
                INNER JOIN TbOpr_VendaEstorno VE ON VE.cEmpresa = VEI.cEmpresa AND VE.cOperacao = VEI.cOperacao
                INNER JOIN TbOpr_AtendimentoItem AI ON AI.cAtendimentoItem = VEI.cAtendimentoItem
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = AI.cProdutoEmbalagem
                WHERE VEI.cEmpresa = @Empresa AND AI.cProdutoEmbalagem = @ProdutoEmbalagem AND VE.Estado IN (2, 3)") },
            { TipoOperacaoEstoqueEnum.CondicionalSaida, new KeyValuePair<string, string>("CondicionalSaida", @"
                SELECT SUM(CIC.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM VwOpr_CondicionalItemControle CIC
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = CIC.cProdutoEmbalagem
                WHERE CIC.cEmpresa = @Empresa AND CIC.cProdutoEmbalagem = @ProdutoEmbalagem") },
            { TipoOperacaoEstoqueEnum.CondicionalEntrada, new KeyValuePair<string, string>("CondicionalEntrada", @"
                SELECT SUM((CI.QuantidadeConfirmada + CI.QuantidadeDevolvida) * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_CondicionalItem CI
                INNER JOIN TbOpr_AtendimentoItem AI ON AI.cAtendimentoItem = CI.cAtendimentoItem
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = AI.cProdutoEmbalagem
                WHERE AI.cEmpresa = @Empresa AND AI.cProdutoEmbalagem = @ProdutoEmbalagem AND CI.IsConfirmado = 1") },
            { TipoOperacaoEstoqueEnum.FichaTecnicaEntrada, new KeyValuePair<string, string>("FichaTecnicaEntrada", @"
                SELECT SUM(I.Quantidade * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_FichaTecnicaProducaoOperacaoEntradaItem I
                INNER JOIN TbOpr_FichaTecnicaProducaoOperacao O ON O.cEmpresa = I.cEmpresa AND O.cFichaTecnicaProducaoOperacao = I.cFichaTecnicaProducaoOperacao
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND O.Estado = 1") },
            { TipoOperacaoEstoqueEnum.FichaTecnicaSaida, new KeyValuePair<string, string>("FichaTecnicaSaida", @"
                SELECT SUM(I.QuantidadeTotal * PE.QtdeEmbalagem * (PE.Fator / 100)) FROM TbOpr_FichaTecnicaProducaoOperacaoSaidaItem I
                INNER JOIN TbOpr_FichaTecnicaProducaoOperacao O ON O.cEmpresa = I.cEmpresa AND O.cFichaTecnicaProducaoOperacao = I.cFichaTecnicaProducaoOperacao
                INNER JOIN TbCad_ProdutoEmbalagem PE ON PE.cProdutoEmbalagem = I.cProdutoEmbalagem
                WHERE I.cEmpresa = @Empresa AND I.cProdutoEmbalagem = @ProdutoEmbalagem AND O.Estado = 1") },
        };

        /// <summary>
        /// The current stock: what came in (the initial stock kept by the product register, supplier and own entry invoices, stock
        /// entries, non-fiscal purchases, future-delivery credits, returns, consignment returns,
        /// production output) less what went out.
        /// </summary>
        private const string SQL_ESTOQUE_ATUAL = @"
            UPDATE TbCad_ProdutoEstoque SET EstoqueAtual =
                EstoqueInicial + EntradasNFe + EntradasPropriaNFe + EntradaEstoque + CompraNaoFiscal + EntregaFuturaFaturamento
                + VendaEstorno + CondicionalEntrada + FichaTecnicaEntrada + EntradasNFeManual
                - SaidasNFe - SaidasECF - Vendas - SaidasEstoque - SaidaDiversa - CondicionalSaida - EntregaFuturaRetirada
                - FichaTecnicaSaida - VendasNF - SaidasNFeManual
            WHERE cEmpresa = @Empresa AND cProdutoEmbalagem = @ProdutoEmbalagem";

        /// <summary>
        /// Recalculates the stock of the packagings for the movement kinds given: each kind's
        /// column is summed again from its source, then the current stock from all the columns.
        /// The whole history of the packaging is summed, so the operations, CFOPs and dates that
        /// name what changed need not narrow it. Kinds read from no source here keep their column.
        /// </summary>
        public static void ExecuteProcedureCalcularEstoque(IEntityManager em,
                                                           EmpresaVO empresa,
                                                           IEnumerable<double?> codigoOperacaoList,
                                                           IEnumerable<double?> embalagemCodigoList,
                                                           IEnumerable<TipoOperacaoEstoqueEnum> operacaoEstoqueEnumList,
                                                           IEnumerable<EfdCfopVO> cfopList,
                                                           IEnumerable<DateTime?> dataHoraInicialList,
                                                           IEnumerable<DateTime?> dataHoraFinalList = null)
        {
            // Kinds are de-duplicated, and those without a source query are dropped, keeping the
            // caller's order. Example: [Vendas, Vendas, VendasNF] becomes [Vendas].
            var tipos = operacaoEstoqueEnumList.Distinct().Where(x => SQL_MOVIMENTACAO_ESTOQUE.ContainsKey(x)).ToList();

            // The productions of the operations given, saved while processing, are processed now:
            // valid, they move the stock.
            if (tipos.Contains(TipoOperacaoEstoqueEnum.FichaTecnicaEntrada) || tipos.Contains(TipoOperacaoEstoqueEnum.FichaTecnicaSaida))
            {
                // Only non-null operation codes are used, each once; the update matches only this
                // company's productions in the Processando state, so a second run finds nothing to
                // change.
                foreach (var codigoOperacao in codigoOperacaoList.Where(x => x.HasValue).Distinct())
                {
                    // This runs before any sums, so the production sums below read the updated
                    // state within this transaction.
                    em.Connection.Execute("UPDATE TbOpr_FichaTecnicaProducaoOperacao SET Estado = @Valida WHERE cEmpresa = @Empresa AND cFichaTecnicaProducaoOperacao = @Operacao AND Estado = @Processando",
                        new { Valida = (int)FichaTecnicaOperacaoEstadoEnum.Valida, Processando = (int)FichaTecnicaOperacaoEstadoEnum.Processando, Empresa = empresa.Id, Operacao = codigoOperacao }, em.Transaction);
                }
            }

            // Null packaging ids are skipped and each id is processed once. Example: 3 packagings
            // and 2 kinds issue 3 × (2 sums + 2 updates + 1 current-stock update) = 15 statements.
            foreach (var embalagemCodigo in embalagemCodigoList.Where(x => x.HasValue).Distinct())
            {
                // The same parameter object feeds every source query and the final current-stock
                // update.
                var parametros = new { Empresa = empresa.Id, ProdutoEmbalagem = embalagemCodigo };

                foreach (var tipo in tipos)
                {
                    var sql = SQL_MOVIMENTACAO_ESTOQUE[tipo];
                    // SUM over no rows gives NULL, which becomes 0, so a packaging with no
                    // movements of this kind has its column reset to 0. Example: two items of
                    // quantity 2 in a packaging with QtdeEmbalagem 6 and Fator 100 sum to 2 × 6 ×
                    // 1 + 2 × 6 × 1 = 24.
                    decimal quantidade = em.Connection.ExecuteScalar<decimal?>(sql.Value, parametros, em.Transaction) ?? 0;

                    // The column name is the pair's Key, concatenated into the statement, while
                    // the values go as parameters. A packaging with no TbCad_ProdutoEstoque row
                    // for the company matches no row, so nothing is written.
                    em.Connection.Execute("UPDATE TbCad_ProdutoEstoque SET " + sql.Key + " = @Quantidade WHERE cEmpresa = @Empresa AND cProdutoEmbalagem = @ProdutoEmbalagem",
                        new { Quantidade = quantidade, Empresa = empresa.Id, ProdutoEmbalagem = embalagemCodigo }, em.Transaction);
                }

                // EstoqueAtual is rebuilt after all kinds, from the new sums together with the
                // columns not recalculated now. Example: EstoqueInicial 10, EntradaEstoque 5 and
                // Vendas 3, with every other column 0, give EstoqueAtual 12.
                em.Connection.Execute(SQL_ESTOQUE_ATUAL, parametros, em.Transaction);
            }
        }

        /// <summary>
        /// Recalculates the stock of every packaging of every company, for every movement kind.
        /// </summary>
        public static void ExecuteProcedureAtualizarEstoque()
        {
            // One transaction spans every company, so a failure anywhere leaves all columns as
            // they were.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Every TbCad_ProdutoEstoque row is read, as dynamic rows with cEmpresa and
                    // cProdutoEmbalagem.
                    var estoques = em.Connection.Query("SELECT cEmpresa, cProdutoEmbalagem FROM TbCad_ProdutoEstoque", null, em.Transaction).ToList();

                    // Rows are grouped by company because the core method takes one company per
                    // call.
                    foreach (var empresaEstoques in estoques.GroupBy(x => (double)x.cEmpresa))
                    {
                        var empresa = new EmpresaVO();
                        // The company carries only its id, the only property of it that the core
                        // method reads.
                        empresa.SetEntityId(empresaEstoques.Key);

                        // Every kind in the dictionary is recalculated, but the empty operation
                        // list means no production changes state, and the empty CFOP and date
                        // lists narrow nothing.
                        ExecuteProcedureCalcularEstoque(em, empresa, new double?[0], empresaEstoques.Select(x => (double?)x.cProdutoEmbalagem).ToList(),
                            SQL_MOVIMENTACAO_ESTOQUE.Keys, new EfdCfopVO[0], new DateTime?[0]);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        #endregion

    }
}
