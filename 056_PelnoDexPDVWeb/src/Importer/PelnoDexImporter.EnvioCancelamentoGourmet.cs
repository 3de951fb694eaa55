/*
 * Exposes web-service operations that check, confirm and cancel gourmet table orders, cancel
 * single items, and cancel whole services. Each operation wraps its work in a try/catch and turns
 * any exception into an error result through ResultComErro, passing the operation name. The item
 * and service cancellations open an entity manager, run every change inside one transaction, and
 * roll back and rethrow on any failure. Zipped payloads are decoded by the matching base-class
 * call, and its result object is reused. The stock check only reads data and never opens a
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Comanda;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter: Importer
    {
        /// <summary>
        /// Decides whether an order may be sent by comparing requested quantities with current
        /// stock. It leaves Result true when stock is enough or the stock check is turned off.
        /// Otherwise it sets Result to false and lists each short product in Mensagem.
        /// </summary>
        public override WsResult ChecarSePodeEnviarAtendimentoGourmetPedido(int empresaId, double? atendimentoId, double? atendimentoPedidoId, byte[] zippedAtendimentoItemInclusao)
        {
            WsResult wsResult = new WsResult();
            try
            {
                // 1. Consolidando itens que estão sendo adicionados ao atendimento. //

                Dictionary<double, decimal> quantidadePorProdutoItensForm = new Dictionary<double, decimal>();
                // Both stay null when no payload is sent, so the price table then comes only from
                // the company default.
                AtendimentoMesaItemInclusao atendimentoMesaItemInclusao = null;
                double? tabelaPrecoId = null;
                if (zippedAtendimentoItemInclusao != null)
                {
                    // The base call decodes the zipped payload. Its WsResult replaces the fresh
                    // one, so every field set later lands on the decoded result object.
                    wsResult = base.EfetuarAtendimentoGourmetPedido(empresaId, zippedAtendimentoItemInclusao);
                    if (!string.IsNullOrEmpty(wsResult.Erro))
                        throw new InvalidOperationException(wsResult.Erro);

                    atendimentoMesaItemInclusao = wsResult.Result as AtendimentoMesaItemInclusao;
                    if (atendimentoMesaItemInclusao == null)
                        throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                    tabelaPrecoId = atendimentoMesaItemInclusao.TabelaPrecoId;
                    // Sums quantities per ProdutoId, so two form lines for product 10 with
                    // quantities 2 and 1 become one entry, 10 → 3.
                    foreach (AtendimentoMesaItem atendimentoMesaItemForm in atendimentoMesaItemInclusao.AtendimentoMesaItens)
                    {
                        if (quantidadePorProdutoItensForm.ContainsKey(atendimentoMesaItemForm.ProdutoId))
                            quantidadePorProdutoItensForm[atendimentoMesaItemForm.ProdutoId] += atendimentoMesaItemForm.Quantidade;
                        else
                            quantidadePorProdutoItensForm.Add(atendimentoMesaItemForm.ProdutoId, atendimentoMesaItemForm.Quantidade);
                    }
                }

                // 2. Consolidando itens do atendimento //
                wsResult.Result = true;
                // Only reads data. No transaction is opened, because nothing here is saved.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                   EmpresaVW empresaElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.NewEmpresaVwLoaded(empresaId);
                   bool realizarAtendimentoSemEstoque = PreferenciaEmpresaAtendimentoBusiness.IsRealizarAtendimentoSemEstoque(entityManager, empresaElretec);
                   // When the company allows service without stock, every check below is skipped
                   // and Result stays true.
                   if (!realizarAtendimentoSemEstoque)
                   {
                       AtendimentoVO atendimentoElretec = null;
                       // Both ids are needed to load an existing order. The lookup fetches only
                       // the id fields listed, plus the seller and user ids.
                       if (atendimentoPedidoId.HasValue && atendimentoId.HasValue)
                       {
                           AtendimentoMesaPedidoVO atendimentoMesaPedidoElretec = new AtendimentoMesaPedidoVO();
                           atendimentoMesaPedidoElretec = GourmetBusiness.GetAtendimentoMesaPedido(entityManager, empresaId, atendimentoId.Value, atendimentoPedidoId.Value,
                               ExpressionList.New(() => atendimentoMesaPedidoElretec.Id,
                                                  () => atendimentoMesaPedidoElretec.Atendimento.Id,
                                                  () => atendimentoMesaPedidoElretec.Atendimento.Empresa.Id,
                                                  () => atendimentoMesaPedidoElretec.Vendedor.Id,
                                                  () => atendimentoMesaPedidoElretec.Usuario.Id));
                           if (atendimentoMesaPedidoElretec == null || atendimentoMesaPedidoElretec.Atendimento == null)
                               throw AtendimentoInvalidoException(atendimentoId);

                           // The payload quantities are discarded here and rebuilt from the
                           // order's pending items. From this point the keys are ProdutoEmbalagem
                           // ids.
                           IList<AtendimentoItemVO> atendimentoItens = IntegratorBusiness.PelnoDexIntegratorBusiness.GetAtendimentoItensPendentesByAtendimentoMesa(entityManager, atendimentoMesaPedidoElretec);
                           quantidadePorProdutoItensForm = new Dictionary<double, decimal>();
                           foreach (AtendimentoItemVO atendimentoItem in atendimentoItens)
                           {
                               double produtoEmbalagemId = atendimentoItem.ProdutoEmbalagem.Id.Value;
                               // Same summing as for the form: pending items with the same
                               // packaging add up under one key.
                               if (quantidadePorProdutoItensForm.ContainsKey(produtoEmbalagemId))
                                   quantidadePorProdutoItensForm[produtoEmbalagemId] += atendimentoItem.Quantidade;
                               else
                                   quantidadePorProdutoItensForm.Add(produtoEmbalagemId, atendimentoItem.Quantidade);
                           }
                           atendimentoElretec = atendimentoMesaPedidoElretec.Atendimento;
                       }

                       // Runs when only the service id is given, or when the order lookup did not
                       // set the service. The loaded service is used later to count open items on
                       // its comanda.
                       if (atendimentoElretec == null && atendimentoId.HasValue)
                       {
                           atendimentoElretec = new AtendimentoVO();
                           atendimentoElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.GetAtendimento(entityManager, empresaId, atendimentoId.Value,
                                ExpressionList.New(() => atendimentoElretec.Id, 
                                                   () => atendimentoElretec.Empresa.Id));
                           if (atendimentoElretec == null)
                               throw AtendimentoInvalidoException(atendimentoId);
                       }

                       // A price table from the payload wins over the company default. With
                       // neither one available, the check fails with an error instead of guessing
                       // a table.
                       tabelaPrecoId = tabelaPrecoId ?? PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(entityManager, empresaElretec)?.Id;
                       if (!tabelaPrecoId.HasValue)
                           throw new InvalidOperationException("É necessário configurar uma Tabela de Preço padrão no Sistema Gestor.");

                       StringBuilder produtosEmbalagensInsaficiente = new StringBuilder();
                       // The consolidated keys select which products the stock query returns. Only
                       // packaging id, description, EAN and current stock are loaded.
                       double[] produtosEmbalagensIds = quantidadePorProdutoItensForm.Select(x => x.Key).ToArray();
                       ProdutoConsultaVW produtoConsultaElretec = new ProdutoConsultaVW();
                       IList<ProdutoConsultaVW> produtosConsultaElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.GetProdutosConsulta(entityManager, empresaId, tabelaPrecoId.Value, produtosEmbalagensIds,
                           ExpressionList.New(() => produtoConsultaElretec.ProdutoEmbalagem.Id,
                                              () => produtoConsultaElretec.ProdutoEmbalagem.Descricao,
                                              () => produtoConsultaElretec.ProdutoEmbalagem.Ean,
                                              () => produtoConsultaElretec.EstoqueAtual));

                       // This preference decides how far the open-item count reaches, as the next
                       // branch shows.
                       bool pedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos = PreferenciaEmpresaAtendimentoBusiness.IsPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos(entityManager, empresaElretec);
                       foreach (ProdutoConsultaVW produtoConsultaElretecItem in produtosConsultaElretec)
                       {
                           // Rows without packaging data cannot be matched to a requested
                           // quantity, so they are skipped.
                           if (produtoConsultaElretecItem.ProdutoEmbalagem == null)
                               continue;

                           ProdutoEmbalagemVO produtoEmbalagem = produtoConsultaElretecItem.ProdutoEmbalagem;
                           decimal qtdeEmbalagensEmAbertoNoAtendimentoMesmaEmbalagem = 0;
                           // With the preference on, open items are counted through the company
                           // for this packaging. Otherwise they are counted only on this service's
                           // comanda, and the count is 0 when no service was loaded.
                           if (pedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos)
                               qtdeEmbalagensEmAbertoNoAtendimentoMesmaEmbalagem = AtendimentoBusiness.AtendimentoItensEmAbertoCount(entityManager, empresaElretec, produtoEmbalagem);
                           else
                           {
                               if (atendimentoElretec != null)
                                   qtdeEmbalagensEmAbertoNoAtendimentoMesmaEmbalagem = AtendimentoBusiness.AtendimentoItensEmAbertoComandaCount(entityManager, atendimentoElretec, produtoEmbalagem);
                           }

                           // The indexer expects every returned packaging id to be a requested
                           // key. A missing key throws, and the catch below turns that into an
                           // error result.
                           decimal quantidadeSolicitada = quantidadePorProdutoItensForm[produtoEmbalagem.Id.Value];
                           // Already-open items use up stock too. Example: stock 5, requested 3,
                           // open 4 gives 5 < 7, so the product is short, and the message reports
                           // 5 − 4 = 1 as the available stock.
                           if (produtoConsultaElretecItem.EstoqueAtual < quantidadeSolicitada + qtdeEmbalagensEmAbertoNoAtendimentoMesmaEmbalagem)
                           {
                               produtoConsultaElretecItem.EstoqueAtual -= qtdeEmbalagensEmAbertoNoAtendimentoMesmaEmbalagem;
                               produtosEmbalagensInsaficiente.AppendFormat("Produto '{0}' ({1}) com estoque ({2}) insuficiente.{3}", produtoEmbalagem.Id, produtoEmbalagem.Descricao, produtoConsultaElretecItem.EstoqueAtual, NewLine(1));
                           }

                       }
                       // Any shortfall line turns the answer into false. The collected lines, with
                       // the trailing newline trimmed, become the message.
                       if (produtosEmbalagensInsaficiente.Length > 0)
                       {
                           wsResult.Result = false;
                           wsResult.Mensagem = produtosEmbalagensInsaficiente.ToString().Trim();
                       }
                   }
                }
                // Count is 1 on every path that does not throw, whether the answer is true or
                // false.
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                // Every exception, including the validation ones thrown above, becomes an error
                // result tagged with this operation name.
                return ResultComErro("ChecarSePodeEnviarAtendimentoGourmetPedido", ex);
            }
            return wsResult;
        }

        /// <summary>
        /// Confirms a previously checked order through the integrator business, passing the print
        /// and ticket-call flags. On success it returns the service id.
        /// </summary>
        public override WsResult EnviarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, bool isGerarImpressoes, bool isGerarChamadaSenha)
        {
            WsResult wsResult = new WsResult();
            try
            {
                IntegratorBusiness.PelnoDexIntegratorBusiness.ConfirmarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoPedidoId, isGerarImpressoes, isGerarChamadaSenha);
                wsResult.Result = atendimentoId;
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("EnviarAtendimentoGourmetPedido", ex);
            }
            return wsResult;
        }
        /// <summary>
        /// Cancels one order of a service through the integrator business, on behalf of the given
        /// operator. On success it returns the service id.
        /// </summary>
        public override WsResult CancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, double operadorId)
        {
            WsResult wsResult = new WsResult();
            try
            {
                IntegratorBusiness.PelnoDexIntegratorBusiness.CancelarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoPedidoId, operadorId);
                wsResult.Result = atendimentoId;
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmetPedido", ex);
            }
            return wsResult;
        }

        /// <summary>
        /// Cancels one item from a zipped payload. If the item is the only valid or pending one in
        /// its order, the whole order is cancelled instead.
        /// </summary>
        public override WsResult CancelarAtendimentoGourmetItem(int empresaId, byte[] zippedAtendimentoItemCancelado)
        {
            // The base call decodes the payload before the try block. Its error text is rethrown
            // below, so decoding errors still reach ResultComErro.
            WsResult wsResult = base.CancelarAtendimentoGourmetItem(empresaId, zippedAtendimentoItemCancelado);
            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new Exception(wsResult.Erro);

                AtendimentoMesaItemCancelado atendimentoMesaItemCancelado = wsResult.Result as AtendimentoMesaItemCancelado;
                if (atendimentoMesaItemCancelado == null)
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);

                // The service lookup, the item update, the log entry, the totals and the printing
                // all run in one transaction, so a failure at any step undoes all of them.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        AtendimentoVO atendimentoElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.GetAtendimento(entityManager, empresaId, atendimentoMesaItemCancelado.AtendimentoId);
                        if (atendimentoElretec == null)
                            throw new InvalidOperationException($"Atendimento '{atendimentoMesaItemCancelado.AtendimentoId}' inválido no Sistema Gestor.");

                        AtendimentoItemVO atendimentoItemElretec = new AtendimentoItemVO();
                        // Loads the item with its state and its order chain, down to the company,
                        // seller and user ids. The code below needs these to reach the company and
                        // the order without further queries.
                        atendimentoItemElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.GetAtendimentoItem(entityManager, atendimentoElretec, atendimentoMesaItemCancelado.ItemId,
                            ExpressionList.New(() => atendimentoItemElretec.Id,
                                               () => atendimentoItemElretec.Estado,
                                               () => atendimentoItemElretec.AtendimentoMesaPedido.Id,
                                               () => atendimentoItemElretec.AtendimentoMesaPedido.Atendimento.Id,
                                               () => atendimentoItemElretec.AtendimentoMesaPedido.Atendimento.Empresa.Id,
                                               () => atendimentoItemElretec.AtendimentoMesaPedido.Vendedor.Id,
                                               () => atendimentoItemElretec.AtendimentoMesaPedido.Usuario.Id));

                        if (atendimentoItemElretec == null)
                            throw new InvalidOperationException($"Item '{atendimentoMesaItemCancelado.ItemId}' (Atendimento: {atendimentoMesaItemCancelado.AtendimentoId}) inválido no Sistema Gestor.");

                        EmpresaVO empresaElretec = atendimentoItemElretec.AtendimentoMesaPedido.Atendimento.Empresa;
                        AtendimentoMesaPedidoVO atendimentoMesaPedidoElretec = atendimentoItemElretec.AtendimentoMesaPedido;
                        bool isImprimirCancelameno = PreferenciaEmpresaComandaBusiness.IsImprimirCancelamentoComandaGourmet(entityManager, empresaElretec);
                        UsuarioVO usuarioElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.NewUsuarioLoaded(atendimentoMesaItemCancelado.OperadorId);

                        // When the order has no other valid or pending item, cancelling this one
                        // would leave the order empty, so the whole order is cancelled, with
                        // printing as the preference says.
                        if (!IntegratorBusiness.PelnoDexIntegratorBusiness.HasMultiplosAtendimentoItemValidoOuPendenteByPedidoMesa(entityManager, atendimentoMesaPedidoElretec))
                        {
                            IntegratorBusiness.PelnoDexIntegratorBusiness.CancelarAtendimentoGourmetPedido(entityManager, atendimentoElretec, atendimentoMesaPedidoElretec, isImprimirCancelameno, usuarioElretec);
                        }
                        else
                        {
                            // The state is captured before it is overwritten two lines below. This
                            // keeps a second cancellation of the same item from printing again.
                            bool isCancelarPrimeiraVezItem = atendimentoItemElretec.Estado == AtendimentoItemEstadoEnum.Valido;

                            atendimentoItemElretec.Estado = AtendimentoItemEstadoEnum.Cancelado;
                            // Saves only the state column of the item.
                            entityManager.Save(atendimentoItemElretec, () => atendimentoItemElretec.Estado);

                            // The log entry records the cancellation by this operator and is saved
                            // in the same transaction.
                            AtendimentoItemLogVO atendimentoItemLogElretec = AtendimentoBusiness.GerarLogItem(entityManager, empresaElretec, usuarioElretec, atendimentoItemElretec, AtendimentoItemLogTipoEnum.Cancelamento, true);

                            entityManager.Save(atendimentoItemLogElretec);

                            // Totals are recomputed after the item is saved as cancelled, so they
                            // no longer include it. Only the two total columns are then saved.
                            atendimentoElretec.ValorTotalBruto = AtendimentoBusiness.GetValorTotalBruto(entityManager, atendimentoElretec);
                            atendimentoElretec.ValorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(entityManager, atendimentoElretec);

                            entityManager.Save(atendimentoElretec, () => atendimentoElretec.ValorTotalBruto, () => atendimentoElretec.ValorTotalLiquido);

                            // Delivery comandas have their billing record removed after the totals
                            // change. A service without a comanda skips this step.
                            if (atendimentoElretec.Comanda?.IsEntrega ?? false)
                            {
                                IntegratorBusiness.PelnoDexIntegratorBusiness.ExcluirAtendimentoFaturamento(entityManager, atendimentoElretec);
                            }

                            // Prints a cancelled-comanda slip only for an item that was Valido
                            // before this call and only when the company enables cancellation
                            // printing.
                            if (isCancelarPrimeiraVezItem && isImprimirCancelameno)
                            {
                                var usuarioElretecCancelarEntregaItem = IntegratorBusiness.PelnoDexIntegratorBusiness.NewUsuarioLoaded(atendimentoMesaItemCancelado.OperadorId);
                                GourmetBusiness.GravarImpressaoComanda(entityManager, usuarioElretecCancelarEntregaItem, atendimentoMesaPedidoElretec, atendimentoItemElretec, ImpressaoComandaTipoEnum.ComandaCancelada);
                            }
                        }

                        // Commit happens only after all steps succeed. Result is set after the
                        // commit, so it is never filled for a rolled-back cancellation.
                        entityManager.CommitTransaction();

                        wsResult.Result = (double)atendimentoElretec.Id.Value;
                        wsResult.Count = 1;
                    }
                    catch
                    {
                        // Rolls back on any failure and rethrows, so the outer catch still builds
                        // the error result.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmetItem", ex);
            }
            return wsResult;
        }

        /// <summary>
        /// Cancels an open service in a single transaction. This covers its open orders, the
        /// service itself, a cancelled sale and an optional RALBETO notice.
        /// </summary>
        public override WsResult CancelarAtendimentoGourmet(int empresaId, double atendimentoId, double operadorId)
        {
            WsResult wsResult = new WsResult();
            try
            {
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        // Lookup and state checks run inside the transaction, so the rejections
                        // below roll back nothing.
                        AtendimentoVO atendimentoElretec = GetAtendimento(entityManager, empresaId, atendimentoId);
                        if (atendimentoElretec == null)
                            throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
                        // Only an open service can be cancelled. Any other state is rejected with
                        // its description in the message.
                        if (atendimentoElretec.Estado != AtendimentoEstadoEnum.Aberto)
                            throw new InvalidOperationException($"Atendimento '{atendimentoElretec.Id}' encontra-se no estado '{atendimentoElretec.Estado.Description()}' no Sistema Gestor.");
                        // Further business checks on the table service run before anything is
                        // changed.
                        IntegratorBusiness.PelnoDexIntegratorBusiness.ChecarSePodeConcluirOuCancelarAtendimentoMesa(entityManager, atendimentoElretec);
                        VendaVO vendaElretec = new VendaVO();
                        // A service that already has a sale is rejected. This way the cancelled
                        // sale created below is the only sale linked to it.
                        vendaElretec = GetVenda(entityManager, empresaId, atendimentoElretec, ExpressionList.New(() => vendaElretec.Id));

                        if (vendaElretec != null)
                            throw new InvalidOperationException($"Atendimento '{atendimentoId}' contém venda no Sistema Gestor.");

                        EmpresaVO empresaElretec = atendimentoElretec.Empresa;
                        UsuarioVO usuarioElretec = IntegratorBusiness.PelnoDexIntegratorBusiness.NewUsuarioLoaded(operadorId);
                        bool isImprimirCancelameno = PreferenciaEmpresaComandaBusiness.IsImprimirCancelamentoComandaGourmet(entityManager, empresaElretec);
                        ComandaVO comandaElretec = atendimentoElretec.Comanda;

                        AtendimentoMesaPedidoVO atendimentoMesaPedidoElretec = new AtendimentoMesaPedidoVO();
                        // Loads the service's orders that are not yet cancelled, filtered by both
                        // service id and company id. Each one is then cancelled with the same
                        // print preference and operator.
                        AtendimentoMesaPedidoVO[] atendimentoMesaPedidos = entityManager.GetAllArray(atendimentoMesaPedidoElretec,
                            ExpressionList.New(() => atendimentoMesaPedidoElretec.Id, () => atendimentoMesaPedidoElretec.Usuario.Id, () => atendimentoMesaPedidoElretec.Atendimento.Id, () => atendimentoMesaPedidoElretec.Atendimento.Empresa.Id),
                            DetachedCriteria.New(() => atendimentoMesaPedidoElretec.Atendimento.Id == atendimentoElretec.Id,
                                                 () => atendimentoMesaPedidoElretec.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id,
                                                 () => atendimentoMesaPedidoElretec.IsCancelado == false));
                        foreach (var atendimentoMesaPedido in atendimentoMesaPedidos)
                        {
                            IntegratorBusiness.PelnoDexIntegratorBusiness.CancelarAtendimentoGourmetPedido(entityManager, atendimentoElretec, atendimentoMesaPedido, isImprimirCancelameno, usuarioElretec);
                        }

                        // Marks the service cancelled by this operator at the current local time,
                        // and saves only the listed columns.
                        atendimentoElretec.Estado = AtendimentoEstadoEnum.Cancelado;
                        atendimentoElretec.Observacoes = "Cancelamento Atendimento Gourmet PDV";
                        atendimentoElretec.IsPdv = true;
                        atendimentoElretec.UsuarioCancelamento = usuarioElretec;
                        atendimentoElretec.DataHoraCancelamento = DateTime.Now;
                        entityManager.Save(atendimentoElretec, () => atendimentoElretec.Estado, () => atendimentoElretec.Observacoes, () => atendimentoElretec.IsPdv, () => atendimentoElretec.UsuarioCancelamento, () => atendimentoElretec.DataHoraCancelamento);

                        // GERAR VENDA DO ATENDIMENTO
                        vendaElretec = new VendaVO();
                        // The cancelled sale takes its date and time from the service's opening
                        // moment. Its cancellation user and time are copied from the service
                        // values set just above.
                        vendaElretec.Empresa = empresaElretec;
                        vendaElretec.Operacao = atendimentoElretec.Operacao;
                        vendaElretec.Atendimento = atendimentoElretec;
                        vendaElretec.DataHora = atendimentoElretec.DataHora;
                        vendaElretec.Data = atendimentoElretec.DataHora.Date;
                        vendaElretec.Hora = atendimentoElretec.DataHora.TimeOfDay;
                        vendaElretec.UsuarioCancelamento = atendimentoElretec.UsuarioCancelamento;
                        vendaElretec.DataHoraCancelamento = atendimentoElretec.DataHoraCancelamento;
                        vendaElretec.Estado = VendaEstadoEnum.Cancelada;
                        entityManager.Save(vendaElretec, () => vendaElretec.Empresa, () => vendaElretec.Operacao, () => vendaElretec.Atendimento,
                           () => vendaElretec.Estado, () => vendaElretec.DataHora, () => vendaElretec.Data, () => vendaElretec.Hora, () => vendaElretec.UsuarioCancelamento, () => vendaElretec.DataHoraCancelamento, () => vendaElretec.Estado);

                        // The RALBETO notice is optional and follows a company preference.
                        bool isEnviarRalbetoCancelamentoComanda = PreferenciaEmpresaComandaBusiness.IsEnviarRalbetoCancelamentoComanda(entityManager, empresaElretec);
                        if (isEnviarRalbetoCancelamentoComanda)
                        {
                            // The RALBETO is queued inside the same transaction, so a rollback removes
                            // it as well. It carries the net total as it stands at this point.
                            RalbetoBusiness.InserirRalbetoAutomaticoCancelamentoComanda(entityManager, empresaElretec, usuarioElretec, atendimentoElretec, comandaElretec, atendimentoElretec.ValorTotalLiquido);
                        }

                        // The compressed service id is placed in Result before the commit. If the
                        // commit throws, the catch returns an error result instead.
                        wsResult.Result = Compress(atendimentoId);
                        wsResult.Count = 1;

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure, the commit included, rolls back the order cancellations,
                        // the service update, the sale and the RALBETO, and is then rethrown.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch turns the rethrown exception into an error result named after
                // this operation.
                return ResultComErro("CancelarAtendimentoGourmet", ex);
            }
            return wsResult;
        }
    }
}
