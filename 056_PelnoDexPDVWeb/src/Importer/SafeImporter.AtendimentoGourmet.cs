/*
 * Applies gourmet operations sent by the PDV (comanda, table, delivery and order changes) to one
 * company's management database. Each public method overrides the Importer base. Most follow one
 * pattern: open an entity manager for empresaId, begin a transaction, load the target venda,
 * comanda or atendimento de mesa, set and save only the named fields, fill WsResult.Result and
 * Count, then commit. An inner catch rolls back and rethrows, and an outer catch turns any
 * exception into the value returned by ResultComErro. Methods taking zipped bytes first call the
 * base implementation and continue only when it reports no Erro and its Result has the expected
 * payload type.
 */
using System;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;

using Veltatec.Base.Utils;

using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;

using Safe.Data.Utils;

using Safe.Domain.Entities.Cadastro.Atendimento;

using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        #region ImportMesaComanda

        /// <summary>
        /// Marks a comanda as blocked and returns its id with Count 1. Any failure, including
        /// GetComanda not finding it, rolls back and comes back as an error result.
        /// </summary>
        public override WsResult BloquearComanda(int empresaId, double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        // The transaction is opened before the read so the load and the save of
                        // Bloqueada commit or roll back together.
                        em.BeginTransaction();

                        MesaVO comanda = GetComanda(em, comandaId);

                        comanda.Bloqueada = true;

                        // Only Bloqueada is named in the save, so the other comanda fields loaded
                        // by GetComanda are not listed for writing.
                        em.Save(comanda, () => comanda.Bloqueada);

                        result.Result = comandaId;
                        result.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolling back here and rethrowing keeps the outer catch as the single
                        // place where exceptions become a WsResult error.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("BloquearComanda", ex);
            }

            return result;
        }

        /// <summary>
        /// Moves an open atendimento de mesa to another comanda. The new comanda must not already
        /// be tied to a venda, and the atendimento must exist and not be closed.
        /// </summary>
        public override WsResult AlterarComanda(int empresaId, double atendimentoId, double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        MesaVW comandaVW = new MesaVW();

                        // comandaVW is created first so the ExpressionList lambdas have a variable
                        // to name. The query result then replaces it, and only Id, Descricao and
                        // the linked venda id are requested.
                        comandaVW = GetComandaVW(em, comandaId, ExpressionList.New(() => comandaVW.Id, () => comandaVW.Descricao, 
                                                                                  () => comandaVW.AtendimentoMesa.Venda.Id));

                        // A comanda whose AtendimentoMesa already points to a venda is in use. The
                        // exception reports that venda's id, and no change is saved.
                        if (comandaVW.AtendimentoMesa.Venda != null)
                        {
                            throw new InvalidOperationException(string.Format("Comanda '{0}' ({1}) está vinculada ao atendimento '{2}' no Sistema Gestor.", comandaVW.Id, comandaVW.DefaultText, comandaVW.AtendimentoMesa.Venda.Id));
                        }

                        AtendimentoMesaVO atendimentoMesaSafe = new AtendimentoMesaVO();

                        // The atendimento is looked up by the PDV atendimento id as a venda id,
                        // loading only the mesa id and the Fechada flag needed for the checks and
                        // the save.
                        atendimentoMesaSafe = SafeIntegratorBusiness.GetAtendimentoMesaByVendaId(em, atendimentoId, ExpressionList.New(() => atendimentoMesaSafe.Mesa.Id, () => atendimentoMesaSafe.Fechada));

                        if (atendimentoMesaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                        }
                        else if (atendimentoMesaSafe.Fechada)
                        {
                            // NewLine() splits the message into two lines, so a closed atendimento
                            // is refused before any field is changed.
                            throw new InvalidOperationException(string.Format("O atendimento '{0}' encontra-se Fechado.{1}Não é possível alterar a comanda.", atendimentoId, NewLine()));
                        }

                        // The comanda object is built from the id and description already read,
                        // rather than loaded a second time.
                        MesaVO comanda = SafeIntegratorBusiness.NewComandaLoaded(comandaVW.Id, comandaVW.Descricao);

                        atendimentoMesaSafe.Mesa = comanda;

                        // Only the Mesa reference is saved, which relinks the atendimento to the
                        // new comanda.
                        em.Save(atendimentoMesaSafe, () => atendimentoMesaSafe.Mesa);

                        result.Result = atendimentoId;
                        result.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("AlterarComanda", ex);
            }

            return result;
        }

        /// <summary>
        /// Performs no database work: it echoes atendimentoId with Count 1, so the caller always
        /// sees success.
        /// </summary>
        public override WsResult InformarLocalizacaoComanda(int empresaId, double atendimentoId, double localizacaoId)
        {
            WsResult result = new WsResult();

            result.Result = atendimentoId;
            result.Count = 1;

            return result;
        }

        #endregion ImportMesaComanda

        #region ImportGourmet

        /// <summary>
        /// Stores the number of people at the table on the atendimento de mesa found by venda id.
        /// </summary>
        public override WsResult InformarNumeroIntegrantesAtendimentoGourmet(int empresaId, double atendimentoId, int? numeroIntegrantes)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        AtendimentoMesaVO atendimentoMesaSafe = SafeIntegratorBusiness.GetAtendimentoMesaByVendaId(em, atendimentoId);

                        if (atendimentoMesaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                        }

                        // The nullable count goes through ToInteger before it is stored in
                        // QtdCliente, so that helper decides what a null count becomes.
                        atendimentoMesaSafe.QtdCliente = numeroIntegrantes.ToInteger();

                        em.Save(atendimentoMesaSafe, () => atendimentoMesaSafe.QtdCliente);

                        result.Result = atendimentoId;
                        result.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarNumeroIntegrantesAtendimentoGourmet", ex);
            }

            return result;
        }

        /// <summary>
        /// Writes the buyer name or description into the venda's Comprador field.
        /// </summary>
        public override WsResult InformarCompradorOuDescricaoAtendimentoGourmet(int empresaId, double atendimentoId, string comprador)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // As in AlterarComanda, the empty instance exists so the lambda can name
                        // vendaSafe.Id. Only the id is loaded before the update.
                        PdvVendaVO vendaSafe = new PdvVendaVO();

                        vendaSafe = SafeIntegratorBusiness.GetVenda(em, atendimentoId, ExpressionList.New(() => vendaSafe.Id));

                        if (vendaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                        }

                        // Comprador is set through StrMax with a limit of 100, unlike Observacoes
                        // in the next method, which stores the text as received.
                        vendaSafe.Comprador = StringUtils.StrMax(comprador, 100);

                        em.Save(vendaSafe, () => vendaSafe.Comprador);

                        result.Result = atendimentoId;
                        result.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarCompradorOuDescricaoAtendimentoGourmet", ex);
            }

            return result;
        }

        /// <summary>
        /// Writes the free-text observation of the atendimento into the venda's Observacoes field.
        /// </summary>
        public override WsResult InformarObservacaoAtendimentoGourmet(int empresaId, double atendimentoId, string observacao)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        PdvVendaVO vendaSafe = new PdvVendaVO();

                        vendaSafe = SafeIntegratorBusiness.GetVenda(em, atendimentoId, ExpressionList.New(() => vendaSafe.Id));

                        if (vendaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                        }

                        // Null or empty text is assigned as is, so it replaces any earlier
                        // observation.
                        vendaSafe.Observacoes = observacao;

                        em.Save(vendaSafe, () => vendaSafe.Observacoes);

                        result.Result = atendimentoId;
                        result.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarCompradorOuDescricaoAtendimentoGourmet", ex);
            }

            return result;
        }

        #endregion ImportGourmet

        #region ImportGourmetIdentificaConsumidor

        /// <summary>
        /// Identifies the consumer of a table or comanda atendimento and returns the id of the
        /// resulting venda.
        /// </summary>
        public override WsResult IdentificarConsumidorAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor)
        {
            // The base call runs first on the zipped bytes. Its outcome is checked below before
            // any database work starts.
            WsResult wsResult = base.IdentificarConsumidorAtendimentoGourmet(empresaId, zippedAtendimentoIdentificaConsumidor);

            try
            {
                // An error text from the base call is rethrown so it reaches the caller through
                // the same ResultComErro path as local failures.
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    throw new InvalidOperationException(wsResult.Erro);
                }

                // The pattern match both checks the payload type and binds it. Any other Result
                // type, or null, is treated as invalid export data.
                if (!(wsResult.Result is AtendimentoIdentificaConsumidorGourmet atendimentoIdentificaConsumidor))
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        double vendedorId = atendimentoIdentificaConsumidor.VendedorId;

                        double operadorId = atendimentoIdentificaConsumidor.OperadorId;

                        // A comanda is required on this path: a null ComandaId makes Value throw,
                        // which rolls back and is returned as an error.
                        double comandaId = atendimentoIdentificaConsumidor.ComandaId.Value;

                        MesaVO comandaSafe = GetComanda(em, comandaId);

                        // SafeIntegratorBusiness receives the seller, the operator, the loaded
                        // comanda and the whole payload, and returns the venda that now carries
                        // the consumer.
                        PdvVendaVO vendaSafe = SafeIntegratorBusiness.IdentificarConsumidorAtendimento(em, vendedorId, operadorId, comandaSafe, atendimentoIdentificaConsumidor);

                        // The result is the venda id from the management database, not the comanda
                        // id that was sent.
                        wsResult.Result = vendaSafe.Id.Value;
                        wsResult.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("IdentificarConsumidorAtendimentoGourmet", ex);
            }

            return wsResult;
        }

        #endregion ImportGourmetIdentificaConsumidor

        #region ImportGourmetIdentificaConsumidorDelivery

        /// <summary>
        /// Delivery variant of consumer identification. It differs in filling a missing document
        /// and in allowing no comanda.
        /// </summary>
        public override WsResult IdentificarConsumidorAtendimentoGourmetDelivery(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor)
        {
            WsResult wsResult = base.IdentificarConsumidorAtendimentoGourmetDelivery(empresaId, zippedAtendimentoIdentificaConsumidor);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    throw new InvalidOperationException(wsResult.Erro);
                }

                if (!(wsResult.Result is AtendimentoIdentificaConsumidorDelivery atendimentoIdentificaConsumidor))
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // A delivery payload without a CPF/CNPJ gets a generated one before it is used.
                // A document sent by the caller is kept.
                if (string.IsNullOrEmpty(atendimentoIdentificaConsumidor.CpfCnpj))
                    atendimentoIdentificaConsumidor.CpfCnpj = DocumentoUtils.GerarCpf(null);

                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        double vendedorId = atendimentoIdentificaConsumidor.VendedorId;

                        double operadorId = atendimentoIdentificaConsumidor.OperadorId;

                        // The comanda id stays nullable here and is handed to GetComandaDelivery,
                        // which decides how a missing comanda is resolved.
                        double? comandaId = atendimentoIdentificaConsumidor.ComandaId;

                        MesaVO comandaSafe = GetComandaDelivery(em, comandaId);

                        PdvVendaVO vendaSafe = SafeIntegratorBusiness.IdentificarConsumidorAtendimento(em, vendedorId, operadorId, comandaSafe, atendimentoIdentificaConsumidor);

                        wsResult.Result = vendaSafe.Id.Value;
                        wsResult.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("IdentificarConsumidorAtendimentoGourmetDelivery", ex);
            }

            return wsResult;
        }

        #endregion ImportGourmetIdentificaConsumidorDelivery

        #region ImportGourmetIdentificaEntregadorDelivery

        /// <summary>
        /// Records the delivery person on the venda of an atendimento.
        /// </summary>
        public override WsResult IdentificarEntregadorAtendimentoDelivery(int empresaId, double atendimentoId, double? entregadorId)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        PdvVendaVO vendaSafe = new PdvVendaVO();

                        // This uses the class's own GetVenda rather than the
                        // SafeIntegratorBusiness one used above, again loading only the id.
                        vendaSafe = GetVenda(em, atendimentoId, ExpressionList.New(() => vendaSafe.Id));

                        if (vendaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                        }

                        // entregadorId is nullable and assigned directly, so a null value clears
                        // the delivery person.
                        vendaSafe.Entregador = entregadorId;

                        em.Save(vendaSafe, () => vendaSafe.Entregador);

                        result.Result = atendimentoId;
                        result.Count = 1;

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("IdentificarEntregadorAtendimentoDelivery", ex);
            }

            return result;
        }

        #endregion ImportGourmetIdentificaEntregadorDelivery

        #region ImportGourmetEnviaPedido

        /// <summary>
        /// Adds items to a gourmet order. After the base call yields an
        /// AtendimentoMesaItemInclusao, the typed overload does the work and its return value
        /// becomes Result.
        /// </summary>
        public override WsResult EfetuarAtendimentoGourmetPedido(int empresaId, byte[] zippedAtendimentoItemInclusao)
        {
            WsResult result = base.EfetuarAtendimentoGourmetPedido(empresaId, zippedAtendimentoItemInclusao);

            try
            {
                if (!string.IsNullOrEmpty(result.Erro))
                {
                    throw new Exception(result.Erro);
                }

                if (!(result.Result is AtendimentoMesaItemInclusao atendimentoMesaItemInclusao))
                {
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // This wrapper opens no entity manager or transaction itself; any database
                // handling belongs to the typed overload.
                result.Result = this.EfetuarAtendimentoGourmetPedido(empresaId, atendimentoMesaItemInclusao);
                result.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("EfetuarAtendimentoGourmetPedido", ex);
            }

            return result;
        }

        /// <summary>
        /// Performs no checks: it always answers true with Count 1, whatever ids or payload are
        /// sent.
        /// </summary>
        public override WsResult ChecarSePodeEnviarAtendimentoGourmetPedido(int empresaId, double? atendimentoId, double? atendimentoPedidoId, byte[] zippedAtendimentoItemInclusao)
        {
            WsResult result = new WsResult();

            result.Result = true;
            result.Count = 1;

            return result;
        }

        /// <summary>
        /// Confirms a pending order through SafeIntegratorBusiness, passing the empresa id rather
        /// than an entity manager, so no transaction is opened in this method.
        /// </summary>
        public override WsResult EnviarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, bool isGerarImpressoes, bool isGerarChamadaSenha)
        {
            WsResult result = new WsResult();

            try
            {
                SafeIntegratorBusiness.ConfirmarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoPedidoId, isGerarImpressoes);

                result.Result = atendimentoId;
                result.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("EnviarAtendimentoGourmetPedido", ex);
            }

            return result;
        }

        /// <summary>
        /// Cancels one whole order of an atendimento through SafeIntegratorBusiness and returns the
        /// atendimento id.
        /// </summary>
        public override WsResult CancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, double operadorId)
        {
            WsResult result = new WsResult();

            try
            {
                SafeIntegratorBusiness.CancelarAtendimentoGourmetPedido(empresaId, atendimentoId, atendimentoPedidoId);

                result.Result = atendimentoId;
                result.Count = 1;
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmetPedido", ex);
            }

            return result;
        }

        #endregion ImportGourmetEnviaPedido

        #region ImportGourmetCancela

        /// <summary>
        /// Cancels one item. If it is the last valid or pending item of its order, the whole order
        /// is cancelled; otherwise only the item is removed and the venda totals are recalculated.
        /// </summary>
        public override WsResult CancelarAtendimentoGourmetItem(int empresaId, byte[] zippedAtendimentoItemCancelado)
        {
            WsResult result = base.CancelarAtendimentoGourmetItem(empresaId, zippedAtendimentoItemCancelado);

            try
            {
                if (!string.IsNullOrEmpty(result.Erro))
                {
                    throw new Exception(result.Erro);
                }

                if (!(result.Result is AtendimentoMesaItemCancelado atendimentoMesaItemCancelado))
                {
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The atendimento id in the payload is used as the key to the venda.
                        PdvVendaVO vendaSafe = GetVenda(em, atendimentoMesaItemCancelado.AtendimentoId);

                        if (vendaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoMesaItemCancelado.AtendimentoId));
                        }

                        double vendaId = vendaSafe.Id.Value;

                        PdvVendaItemVO vendaItemSafe = new PdvVendaItemVO();

                        // The item is looked up by venda id and item id, loading its order link
                        // and validity flag for the branch below.
                        vendaItemSafe = SafeIntegratorBusiness.GetVendaItem(em, vendaId, atendimentoMesaItemCancelado.ItemId, 
                                                                          ExpressionList.New(
                                                                            () => vendaItemSafe.Id, 
                                                                            () => vendaItemSafe.Venda, 
                                                                            () => vendaItemSafe.AtendimentoMesaPedidoPDV, 
                                                                            () => vendaItemSafe.AtendimentoMesaPedidoPDVValido));

                        if (vendaItemSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Item '{0}' (Atendimento: {1}) inválido no Sistema Gestor.", atendimentoMesaItemCancelado.ItemId, atendimentoMesaItemCancelado.AtendimentoId));
                        }

                        // The order id comes from the item itself; a null link makes Value throw,
                        // which rolls back the transaction.
                        double atendimentoMesaPedidoId = vendaItemSafe.AtendimentoMesaPedidoPDV.Value;

                        PdvAtendimentoMesaPedidoVO atendimentoMesaPedidoSafe = SafeIntegratorBusiness.GetAtendimentoMesaPedido(em, vendaId, atendimentoMesaPedidoId);

                        if (atendimentoMesaPedidoSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Pedido '{0}' (Atendimento: {1}) inválido no Sistema Gestor.", atendimentoMesaPedidoId, vendaId));
                        }

                        // This decides whether removing the item would leave the order with other
                        // valid or pending items.
                        bool hasMultiplosValidos = SafeIntegratorBusiness.HasMultiplosAtendimentoItemValidoOuPendenteByPedidoMesa(em, vendaId, atendimentoMesaPedidoId);

                        if (!hasMultiplosValidos)
                        {
                            // With no other valid item, cancelling the order takes the place of
                            // deleting the single item, and false is passed as the last argument.
                            SafeIntegratorBusiness.CancelarAtendimentoGourmetPedido(em, vendaSafe, atendimentoMesaPedidoSafe, false);
                        }
                        else
                        {
                            bool pedidoItemValido = Convert.ToBoolean(vendaItemSafe.AtendimentoMesaPedidoPDVValido);

                            // The item is deleted before the totals are read, so the three sums
                            // below already leave it out.
                            em.Delete(vendaItemSafe);

                            // Net total, general discount and surcharge are each recalculated from
                            // the remaining items as mesa-atendimento sums. All three are then
                            // saved in one call.
                            vendaSafe.ValorTotal = SafeIntegratorBusiness.GetVendaItemValorTotalLiquido(em, vendaSafe, isAtendimentoMesa: true);
                            vendaSafe.DescontoValor = SafeIntegratorBusiness.GetVendaItemValorTotalDescontoGeral(em, vendaSafe, isAtendimentoMesa: true);
                            vendaSafe.AcrescimoValor = SafeIntegratorBusiness.GetVendaItemValorTotalJurosGeral(em, vendaSafe, isAtendimentoMesa: true);

                            em.Save(vendaSafe, () => vendaSafe.ValorTotal, () => vendaSafe.DescontoValor, () => vendaSafe.AcrescimoValor);
                        }

                        // Commit happens before the result is filled, so Result and Count are set
                        // only for a change that was committed.
                        em.CommitTransaction();

                        result.Result = vendaId;
                        result.Count = 1;
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmetItem", ex);
            }

            return result;
        }

        /// <summary>
        /// Cancels an entire gourmet atendimento: its open orders, its venda and, when one exists,
        /// its atendimento de mesa. It refuses ventas that are missing or already cancelled.
        /// </summary>
        public override WsResult CancelarAtendimentoGourmet(int empresaId, double atendimentoId, double operadorId)
        {
            WsResult result = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();

                        PdvVendaVO vendaSafe = GetVenda(em, atendimentoId);

                        if (vendaSafe == null)
                        {
                            throw new InvalidOperationException(string.Format("Atendimento '{0}' inválido no Sistema Gestor.", atendimentoId));
                        }
                        else if (vendaSafe.Cancelada)
                        {
                            throw new InvalidOperationException(string.Format("O atendimento '{0}' encontra-se Cancelado no Sistema Gestor.", atendimentoId));
                        }

                        PdvOperadorVW operador = GetOperador(em, operadorId);

                        // This instance is not loaded from the database. It only carries the
                        // values the update command below will set.
                        PdvAtendimentoMesaPedidoVO atendimentoMesaPedido = new PdvAtendimentoMesaPedidoVO
                        {
                            Cancelado = true
                          , DataCancelamento = DateTime.Now
                          , UsuarioCancelamento = operador.DefaultText
                        };

                        // The update writes cancellation date, flag and operator text on every
                        // order of this venda still marked Cancelado == false. Orders cancelled
                        // earlier keep their original date and user.
                        UpdateCommand updateCommand = UpdateCommand.Update(em, atendimentoMesaPedido, true)
                            .Set(() => atendimentoMesaPedido.DataCancelamento
                               , () => atendimentoMesaPedido.Cancelado
                               , () => atendimentoMesaPedido.UsuarioCancelamento)
                            .Where(DetachedCriteria.New(
                                       () => atendimentoMesaPedido.VendaId == vendaSafe.Id
                                     , () => atendimentoMesaPedido.Cancelado == false)
                            );

                        updateCommand.Execute();

                        // The venda is cancelled after its orders, with the operator's user name
                        // and a fixed reason text.
                        CancelarVenda(em, vendaSafe, GetUsuarioNome(em, operadorId), "Cancelamento Pedido Gourmet PDV");

                        AtendimentoMesaVO atendimentoMesa = SafeIntegratorBusiness.GetAtendimentoMesaByVendaId(em, vendaSafe.Id.Value);

                        // When no atendimento de mesa is tied to the venda, only the orders and
                        // the venda are cancelled.
                        if (atendimentoMesa != null)
                        {
                            // One timestamp feeds both fields so date and time agree. For example,
                            // 14:07:42 stores today's date in DataFin and "14:07" in HoraFin,
                            // dropping the seconds.
                            DateTime dataHora = DateTime.Now;

                            atendimentoMesa.Fechada = true;
                            atendimentoMesa.DataFin = dataHora.Date;
                            atendimentoMesa.HoraFin = dataHora.ToString("HH:mm");

                            em.Save(atendimentoMesa, () => atendimentoMesa.Fechada, () => atendimentoMesa.DataFin, () => atendimentoMesa.HoraFin);
                        }

                        em.CommitTransaction();

                        // Unlike the other methods, which return the id as is, this one returns
                        // the atendimento id passed through Compress.
                        result.Result = Compress(atendimentoId);
                        result.Count = 1;
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmet", ex);
            }

            return result;
        }

        #endregion ImportGourmetCancela
    }
}
