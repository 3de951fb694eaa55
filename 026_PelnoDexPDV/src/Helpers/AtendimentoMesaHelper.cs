/*
 * Drives table and comanda service for the point of sale. Most operations either receive fresh
 * data from the Sistema Gestor through DataSyncHelper and then read the local copy through
 * ComandaBusiness or AtendimentoGourmetBusiness, or send a command through DataSyncHelper and then
 * read the affected atendimento back. Input-box helpers loop on the UI until the operator enters a
 * usable comanda, location or head count, and re-check against the server where the choice must be
 * current. The integrity checks run their lookups inside RunTask, check the gestor's verdict on
 * the calling thread and finally ask for a supervisor when the comanda is blocked. The class keeps
 * no state of its own; it reads AppConfig and the data layer.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Win.UI.Enums;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Atendimento;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Model.Enums;
using PelnoDex.PDV.Model.Models.Cadastros.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Data;
using PelnoDex.PDV.Domain.Contracts;
using Veltatec.Data.Framework;
using static PelnoDex.PDV.Sistema.Global;

namespace PelnoDex.PDV.Helpers
{
    public static class AtendimentoMesaHelper
    {
        #region Métodos Básicos

        public static void ReceiveComandas(Form owner)
        {
            // Refreshes every comanda through ReceiveWithoutThrowException, which takes the owner
            // form and a trailing true flag. Unlike the other receives in this class, no local
            // read follows.
            DataSyncHelper.ReceiveWithoutThrowException(owner, receive => receive.ReceberComandas(), 5000, () => "Falha ao atualizar comandas", true);
        }

        public static ComandaVO ReceiveAndGetComanda(ComandaVO comanda)
        {
            // A null comanda, or one without an id, yields null instead of throwing, so callers
            // can pass a missing or unsaved comanda and test the result.
            if (comanda?.Id == null)
                return null;

            return ReceiveAndGetComanda((double)comanda.Id);
        }

        public static ComandaVO ReceiveAndGetComanda(double comandaId)
        {
            // Receives only this comanda. If the receive reports failure the local table is not
            // read and null is returned, so null covers both "not refreshed" and "not found".
            bool result = DataSyncHelper.Receive(receive => receive.ReceberComandas(new[] {comandaId}), 100000, () => $"Falha ao atualizar comanda '{comandaId}'");

            if (!result)
                return null;

            return ComandaBusiness.GetComanda(comandaId);
        }

        #region ReceiveAndGetComandas

        public static IList<ComandaVO> ReceiveAndGetComandas(IList<double> comandaIds, int max, out int totalRegistros)
        {
            // Assigned first because an out parameter must be set on every path, including the
            // early return after a failed receive.
            totalRegistros = 0;

            bool result = DataSyncHelper.Receive(receive => receive.ReceberComandas(comandaIds), 100000, () => "Falha ao atualizar comandas");

            if (!result)
                return new ComandaVO[0];

            // The same counter is handed to GetComandas by ref together with the max limit, so
            // after a successful receive it holds whatever that call leaves there; after a failed
            // receive it stays 0.
            return ComandaBusiness.GetComandas(comandaIds, max, ref totalRegistros);
        }

        public static IList<ComandaVO> ReceiveAndGetComandas(string filtro, int skip, int max, out int totalRegistros)
        {
            // Tries the local data first. Example: filter '12' with local matches returns them
            // with no sync. Filter '12' with no local match returns an empty array. An empty
            // filter on an empty local table triggers a full receive of comandas and a second
            // query.
            IList<ComandaVO> comandas = ComandaBusiness.GetComandas(filtro, skip, max, out totalRegistros);

            if (comandas.Count > 0)
                return comandas;

            // A filtered search that finds nothing locally never goes to the server, so only the
            // unfiltered listing can fill an empty local table.
            if (!string.IsNullOrEmpty(filtro))
                return new ComandaVO[0];

            bool result = DataSyncHelper.Receive(receive => receive.ReceberComandas(), 100000, () => "Falha ao atualizar comandas");

            // On a failed receive, totalRegistros keeps the value set by the first local query.
            if (!result)
                return new ComandaVO[0];

            return ComandaBusiness.GetComandas(filtro, skip, max, out totalRegistros);
        }

        #endregion

        #region ReceiveAndGetAtendimentoPorComanda[Id]

        public static AtendimentoTempVW ReceiveAndGetAtendimentoPorComanda(ComandaVO comanda)
        {
            // Throws for a null comanda. Id.Value still requires the comanda to carry an id.
            ChecarSeComandaEstaNula(comanda);

            return ReceiveAndGetAtendimentoPorComandaId(comanda.Id.Value);
        }

        public static AtendimentoTempVW ReceiveAndGetAtendimentoPorComandaId(double comandaId)
        {
            var comandaIds = new[] { comandaId };

            // Receives the gourmet atendimentos of this single comanda, then reads the atendimento
            // locally by comanda id. A failed receive returns null without the local read.
            bool result = DataSyncHelper.Receive(receive => receive.ReceberAtendimentosGourmetPorComandas(comandaIds), 100000, () => "Falha ao obter atendimentos no Sistema Gestor");

            if (!result) return null;

            return AtendimentoGourmetBusiness.GetAtendimentoPorComandaId(comandaId);
        }

        public static IList<AtendimentoTempVW> ReceiveAndGetAtendimentosPorComandaIds(IList<double> comandaIds)
        {
            bool result = DataSyncHelper.Receive(receive => receive.ReceberAtendimentosGourmetPorComandas(comandaIds), 100000, () => "Falha ao obter atendimentos no Sistema Gestor");

            // A failed receive yields an empty array rather than null, so callers can iterate the
            // result without a null check.
            return result ? AtendimentoGourmetBusiness.GetAtendimentosPorComandaIds(comandaIds) : new AtendimentoTempVW[0];
        }

        #endregion

        #region ReceiveAndGetAtendimentostGourmetMapa

        public static IList<AtendimentoMesaMapa> ReceiveAndGetAtendimentostGourmetMapa(string filtro, bool isFiltrarComanda, bool isFiltrarLocalizacao)
        {
            // The map list is returned straight from the receive call; unlike the lookups above,
            // no local read follows.
            return DataSyncHelper.Receive(receive => receive.ReceberAtendimentosGourmetMapa(filtro, isFiltrarComanda, isFiltrarLocalizacao), 100000, () => "Falha ao obter atendimentos gourmet no Sistema Gestor");
        }

        public static IList<AtendimentoMesaMapa> ReceiveAndGetAtendimentosDeliveryMapa(string filtro, bool isSomenteSaiuEntrega)
        {
            // Same pattern as the gourmet map, with the filter and the isSomenteSaiuEntrega flag
            // forwarded unchanged.
            return DataSyncHelper.Receive(receive => receive.ReceberAtendimentosDeliveryMapa(filtro, isSomenteSaiuEntrega), 100000, () => "Falha ao obter atendimentos delivery no Sistema Gestor");
        }

        #endregion

        #region ReceiveAndGetAtendimento[Id][Valido]

        public static AtendimentoTempVW ReceiveAndGetAtendimentoPorId(double atendimentoId)
        {
            // Receives one atendimento by id and then reads it locally. Null when the receive
            // fails.
            bool result = DataSyncHelper.Receive(receive => receive.ReceberAtendimentoGourmet(atendimentoId), 100000, () => $"Falha ao obter atendimento '{atendimentoId}' no Sistema Gestor");

            if (!result)
                return null;

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        public static AtendimentoTempVW ReceiveAndGetAtendimento(AtendimentoTempVO atendimento)
        {
            // Checks the argument before Id.Value is read, so a null atendimento gives a clear
            // message instead of a null reference.
            ChecarSeAtendimentoEstaNulo(atendimento);

            return ReceiveAndGetAtendimentoPorId(atendimento.Id.Value);
        }

        public static AtendimentoTempVW ReceiveAndGetAtendimentoValido(AtendimentoTempVO atendimento)
        {
            var atendimentoVW = ReceiveAndGetAtendimento(atendimento);

            // The refreshed copy must exist and carry both a comanda and a cliente. The original
            // id is passed so the message can name the atendimento even when the refresh returned
            // null.
            ChecarSeAtendimentoEstaValido(atendimentoVW, (double)atendimento.Id);

            return atendimentoVW;
        }

        #endregion

        #region ReceiveAndGetAtendimentoItensPorAtendimento

        public static IList<AtendimentoItemTempVW> ReceiveAndGetAtendimentoItensPorAtendimento(AtendimentoTempVO atendimento)
        {
            // Precondition: the atendimento and its Id must be non-null, or this cast fails before
            // any receive.
            double atendimentoId = (double)atendimento.Id;

            // Receives the whole atendimento, not just its items, then reads the items locally. A
            // failed receive gives an empty item array.
            bool result = DataSyncHelper.Receive(receive => receive.ReceberAtendimentoGourmet(atendimentoId), 100000, () => $"Falha ao obter atendimento '{atendimentoId}' no Sistema Gestor");

            if (!result)
                return new AtendimentoItemTempVW[0];

            return AtendimentoGourmetBusiness.GetAtendimentoItens(atendimentoId);
        }

        #endregion

        public static void ReceiveAtendimentos()
        {
            // Bulk refresh of all gourmet atendimentos. The Receive result is discarded and no
            // local read follows.
            DataSyncHelper.Receive(receive => receive.ReceberAtendimentosGourmet(), 100000, () => "Falha ao obter atendimentos no Sistema Gestor");
        }

        public static IList<ProdutoAdicionalCategoriaItem> GetProdutoAdicionalCategoriaItens(double produtoAdicionalCategoriaId)
        {
            // Returns the category items exactly as received; no local copy is read.
            return DataSyncHelper.Receive(receive => receive.GetProdutoAdicionalCategoriaItens(produtoAdicionalCategoriaId), 100000, () => "Falha ao obter lista de itens de categoria de produto adicional no Sistema Gestor");
        }

        public static IList<ProdutoAdicionalCategoriaItem> GetProdutoAdicionalCategoriaModificadorItens(double produtoAdicionalCategoriaId, double produtoAdicionalCategoriaModificadorId)
        {
            // Same as the category items above, narrowed by the modifier id as well.
            return DataSyncHelper.Receive(receive => receive.GetProdutoAdicionalCategoriaModificadorItens(produtoAdicionalCategoriaId, produtoAdicionalCategoriaModificadorId), 100000, () => "Falha ao obter lista de itens de categoria de produto modificador no Sistema Gestor");
        }

        #endregion

        #region Cancelar

        #region AtendimentoItem

        public static AtendimentoTempVW CancelarAtendimentoItem(AtendimentoMesaItemCancelado atendimentoGourmetItemCancelado)
        {
            // Sends the cancellation, then reads the atendimento again by MesaId. The caller below
            // fills MesaId with the comanda id, so this lookup is by comanda, not by atendimento.
            DataSyncHelper.Send(send => send.CancelarAtendimentoGourmetItem(atendimentoGourmetItemCancelado), 15000, () => "Falha ao cancelar item do atendimento no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimentoPorComandaId(atendimentoGourmetItemCancelado.MesaId);
        }

        public static AtendimentoTempVW CancelarAtendimentoItem(IWin32Window owner, AtendimentoTempVW atendimento, UcGridItemAtendimentoItem gridItemAtendimentoItem)
        {
            var atendimentoPedido = new AtendimentoMesaPedidoTempVW();

            // ExpressionList.New takes lambdas over the placeholder instance declared just above,
            // and the lookup assigns its result back to that same variable. Only the listed
            // fields, here DataHoraEnvio, are loaded. The same partial-load pattern appears in the
            // other lookups in this class.
            atendimentoPedido = AtendimentoGourmetBusiness.GetAtendimentoPedido((int)atendimento.Id.Value, gridItemAtendimentoItem.ItemId
                , ExpressionList.New(() => atendimentoPedido.DataHoraEnvio));

            double produtoId = gridItemAtendimentoItem.ProdutoId;
            string produtoDescricao = gridItemAtendimentoItem.ProdutoDescricao;
            string precoTotal = FormaterUtils.FormatCurrency(gridItemAtendimentoItem.PrecoTotal);
            double itemId = gridItemAtendimentoItem.ItemId;
            decimal quantidade = gridItemAtendimentoItem.Quantidade;

            // Builds the text shown in the supervisor prompt: a title, two line breaks, then one
            // line each for Item, Produto (id and description), Quantidade and the formatted
            // Valor.
            var builder = new System.Text.StringBuilder();

            builder.AppendFormat("Cancelamento de Item do Atendimento{0}", NewLine(2));
            builder.AppendFormat("Item: {0}{1}Produto: {2} ({3}){1}Quantidade: {4}{1}Valor: {5}", itemId, NewLine(1), produtoId, produtoDescricao, quantidade, precoTotal);

            // Cancelling an item needs a supervisor with the CancelarAtendimentoGourmetItem
            // credential. If authentication is refused, nothing is sent and null is returned.
            if (!AutenticarSupervisorCancelamentoItem(owner, builder.ToString()))
                return null;

            var operador = AppConfig.Ambiente.Operador;

            // MesaId is filled with the comanda id. OperadorId records the logged-in operator, not
            // the supervisor who authorised the cancellation.
            var atendimentoMesaItemCancelado = new AtendimentoMesaItemCancelado
            {
                MesaId = atendimento.Comanda.Id.Value,
                AtendimentoId = atendimento.Id.Value,
                ItemId = gridItemAtendimentoItem.ItemId,
                OperadorId = operador.Id
            };

            return CancelarAtendimentoItem(atendimentoMesaItemCancelado);
        }

        #endregion
        #region Atendimento (Pedido ou Item)

        private static bool ChecarSePodeEfetuarAtendimentoGourmetPedidoNoSistemaGestor(AtendimentoMesaItemInclusao atendimentoMesaInclusao, Func<string, bool> OnChecaSePodeEfetuar = null)
        {
            // The send returns a success flag and a message. On refusal, a supplied callback
            // receives the message and its answer becomes the result, so it can override the
            // refusal. Without a callback, the message is thrown as an exception.
            var (result, message) = DataSyncHelper.Send(send => send.ChecarSePodeEfetuarAtendimentoGourmetPedido(atendimentoMesaInclusao), 5000, () => "Falha ao checar se pode efetuar pedido no Sistema Gestor");

            if (!result && OnChecaSePodeEfetuar != null)
                return OnChecaSePodeEfetuar.Invoke(message);

            if (!result)
                throw ExceptionHelper.Exception(message);

            return result;
        }

        /// <summary>
        /// Efetua atendimento (pedido ou item) no Sistema Gestor via Socket
        /// </summary>
        /// <param name="atendimentoMesaInclusao"></param>
        /// <returns></returns>
        public static AtendimentoTempVW EfetuarAtendimentoPedidoNoSistemaGestor(AtendimentoMesaItemInclusao atendimentoMesaInclusao, Func<string, bool> OnChecaSePodeEfetuar = null)
        {
            // The pre-check runs only for finalized pedidos. When it refuses and the callback does
            // not override, nothing is sent and null is returned.
            if (atendimentoMesaInclusao.IsPedidoFinalizado && !ChecarSePodeEfetuarAtendimentoGourmetPedidoNoSistemaGestor(atendimentoMesaInclusao, OnChecaSePodeEfetuar))
                return null;

            DataSyncHelper.Send(send => send.EfetuarAtendimentoGourmetPedido(atendimentoMesaInclusao), 15000, () => "Falha ao efetuar pedido no Sistema Gestor");

            // Reads the result back by the inclusion's comanda id, so AtendimentoMesa.ComandaId
            // must have a value.
            return AtendimentoGourmetBusiness.GetAtendimentoPorComandaId(atendimentoMesaInclusao.AtendimentoMesa.ComandaId.Value);
        }

        public static AtendimentoTempVW EfetuarAtendimentoPedidoNoSistemaGestor(IList<EfetuaPedidoMesaBusinessArgs> efetuaPedidoMesaBusinessArgsList, bool isGerarImpressoes, bool isPedidoFinalizado)
        {
            // Only the result of the last args is returned; an empty list leaves it null.
            AtendimentoTempVW atendimentoTempVW = null;

            foreach (var args in efetuaPedidoMesaBusinessArgsList)
            {
                // Each args becomes its own inclusion and its own send. They all share the same
                // print and finalized flags and the environment price table.
                var atendimentoMesaInclusao = new AtendimentoMesaItemInclusao
                {
                    IsGerarImpressoes = isGerarImpressoes,
                    IsPedidoFinalizado = isPedidoFinalizado,
                    AtendimentoMesa = args.AtendimentoMesa,
                    AtendimentoMesaItens = args.AtendimentoMesaItens.Values.ToArray(),
                    TabelaPrecoId = AppConfig.Ambiente.TabelaPreco.Id
                };

                // The method group resolves to AutenticarSupervisor(string). A refusal from the
                // gestor therefore shows its message in a supervisor prompt, and the pedido is
                // sent only if a supervisor authenticates.
                atendimentoTempVW = EfetuarAtendimentoPedidoNoSistemaGestor(atendimentoMesaInclusao, AutenticarSupervisor);
            }

            return atendimentoTempVW;
        }

        #endregion
        #region Atendimento de Pedido

        private static bool ChecarSeEnviarAtendimentoPedidoNoSistemaGestor(double atendimentoId, double atendimentoMesaPedidoId, Func<string, bool> OnChecaSePodeEnviar)
        {
            // Unlike the inclusion check, this send returns an Exception object. The callback
            // receives its Message; without a callback the same exception object is thrown.
            var (result, exception) = DataSyncHelper.Send(send => send.ChecarSePodeEnviarAtendimentoGourmetPedido(atendimentoId, atendimentoMesaPedidoId), 5000, () => "Falha ao checar se pode concluir atendimento no Sistema Gestor");

            if (!result && OnChecaSePodeEnviar != null)
                return OnChecaSePodeEnviar.Invoke(exception.Message);

            if (!result)
                throw exception;

            return result;
        }

        /// <summary>
        /// Envia atendimento de pedido no Sistema Gestor via Socket
        /// </summary>
        /// <param name="atendimentoId"></param>
        /// <param name="atendimentoMesaPedidoId"></param>
        /// <returns></returns>
        public static AtendimentoTempVW EnviarAtendimentoPedidoNoSistemaGestor(double atendimentoId, double atendimentoMesaPedidoId, bool isGerarImpressoes, bool isGerarChamadaSenha, Func<string, bool> OnChecaSePodeEnviar)
        {
            // A refused check, with a callback that answers false, returns null without sending.
            if (!ChecarSeEnviarAtendimentoPedidoNoSistemaGestor(atendimentoId, atendimentoMesaPedidoId, OnChecaSePodeEnviar))
                return null;

            DataSyncHelper.Send(send => send.EnviarAtendimentoGourmetPedido(atendimentoId, atendimentoMesaPedidoId, isGerarImpressoes, isGerarChamadaSenha), 15000, () => "Falha ao enviar pedido no Sistema Gestor");

            // The result is read back by atendimento id, which this overload already has.
            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        /// <summary>
        /// Envia atendimento de pedido no Sistema Gestor via Socket
        /// </summary>
        /// <param name="atendimentoPedido"></param>
        /// <returns></returns>
        public static AtendimentoTempVW EnviarAtendimentoPedidoNoSistemaGestor(AtendimentoMesaPedidoTempVO atendimentoPedido, bool isGerarImpressoes, bool isGerarChamadaSenha, Func<string, bool> OnChecaSePodeEnviar)
        {
            // A null pedido throws here, before its AtendimentoId and Id are passed to the
            // id-based overload.
            ChecarSeAtendimentoPedidoEstaNulo(atendimentoPedido);

            return EnviarAtendimentoPedidoNoSistemaGestor(atendimentoPedido.AtendimentoId, atendimentoPedido.Id, isGerarImpressoes, isGerarChamadaSenha, OnChecaSePodeEnviar);
        }

        public static AtendimentoTempVW CancelarAtendimentoPedidoNoSistemaGestor(double atendimentoId, double atendimentoMesaPedidoId)
        {
            // The cancelling operator is read from AppConfig at send time. This method performs no
            // supervisor check of its own.
            DataSyncHelper.Send(send => send.CancelarAtendimentoGourmetPedido(atendimentoId, atendimentoMesaPedidoId, AppConfig.Ambiente.Operador.Id), 15000, () => "Falha ao cancelar pedido no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        /// <summary>
        /// Cancelar atendimento de pedido no Sistema Gestor via Socket
        /// </summary>
        /// <param name="atendimentoPedido"></param>
        /// <returns></returns>
        public static AtendimentoTempVW CancelarAtendimentoPedidoNoSistemaGestor(AtendimentoMesaPedidoTempVO atendimentoPedido)
        {
            // A null pedido throws before its ids are unwrapped for the id-based overload.
            ChecarSeAtendimentoPedidoEstaNulo(atendimentoPedido);

            return CancelarAtendimentoPedidoNoSistemaGestor(atendimentoPedido.AtendimentoId, atendimentoPedido.Id);
        }

        #endregion
        #region Atendimento

        public static void CancelarAtendimentoNoSistemaGestor(AtendimentoTempVW atendimento)
        {
            // The cancellation is sent first; the exit receipt is printed only after the send
            // returns.
            DataSyncHelper.Send(send => send.CancelarAtendimentoGourmet(atendimento, AppConfig.Ambiente.Operador.Id), 15000, () => "Falha ao cancelar atendimento no Sistema Gestor");

            // Print errors are logged and swallowed, so a printer problem does not turn a
            // cancellation that was already sent into a failure for the caller.
            try
            {
                PrintEngineHelper.ImprimirCupomSaidaAtendimentoGourmetAposCancelamentoAtendimento(atendimento);

            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao imprimir Cupom de Saida do atendimento {atendimento.Id}");
            }
            
        }

        #endregion
        #region Atendimento Delivery
        /// <summary>
        /// Identificar consumidor no atendimento delivery no sistema gestor via Socket
        /// </summary>
        /// <param name="identificacaoConsumidor"></param>
        public static AtendimentoTempVW IdentificarConsumidorAtendimentoDeliveryNoSistemaGestor(AtendimentoIdentificaConsumidorDelivery identificacaoConsumidor)
        {
            // The send yields the atendimento id as a nullable double. With a value, the
            // atendimento is received fresh by that id; otherwise null is returned.
            var atendimentoId = DataSyncHelper.Send(send => send.IdentificarConsumidorAtendimentoGourmetDelivery(identificacaoConsumidor), 15000, () => "Falha ao identificar consumidor no atendimento delivery no Sistema Gestor");

            if (!atendimentoId.HasValue)
                return null;

            return ReceiveAndGetAtendimentoPorId(atendimentoId.Value);
        }

        public static AtendimentoIdentificaConsumidorDelivery ReceiveAtendimentoIdentificacaoConsumidorDeliveryNoSistemaGestor(double atendimentoId)
        {
            // Returns the identification exactly as received, with no local read.
            return DataSyncHelper.Receive(receive => receive.ReceberAtendimentoIdentificacaoConsumidorDelivery(atendimentoId), 100000, () => "Falha ao obter identificação do consumidor do atendimento delivery no Sistema Gestor");
        }

        #endregion
        #region Bloquear

        public static AtendimentoTempVW BloquearComanda(ComandaVO comanda)
        {
            ChecarSeComandaEstaNula(comanda);

            // Cast after the null check. It still throws if the comanda has no id.
            double comandaId = (double)comanda.Id;

            DataSyncHelper.Send(send => send.BloquearComanda(comandaId), 5000, () => "Falha ao bloquear comanda no Sistema Gestor");

            // Returns whatever atendimento is read locally for that comanda after the block is
            // sent.
            return AtendimentoGourmetBusiness.GetAtendimentoPorComandaId(comandaId);
        }

        #endregion
        #region Alterar Comanda

        public static AtendimentoTempVW AlterarComandaNoSistemaGestor(AtendimentoTempVW atendimento, ComandaVO comanda)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);
            ChecarSeComandaEstaNula(comanda);

            // Both arguments are checked for null before their Id.Value reads. The atendimento
            // keeps its id across the comanda change, so it is read back by that id.
            double atendimentoId = (double)atendimento.Id.Value;
            double comandaId = (double)comanda.Id.Value;

            DataSyncHelper.Send(send => send.AlterarComanda(atendimentoId, comandaId), 5000, () => "Falha ao alterar comanda no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        #endregion

        #region Transferência

        public static ComandaVO EfetuarAtendimentoTranferencia(ComandaVO comandaDestino, AtendimentoTempVW atendimento, IList<AtendimentoItemTempVW> atendimentoItens)
        {
            // Uses the main form as owner for the progress dialog.
            return EfetuarAtendimentoTranferencia(PDV.Sistema.Global.FrmMain, comandaDestino, atendimento, atendimentoItens);
        }

        public static ComandaVO EfetuarAtendimentoTranferencia(IWin32Window owner, ComandaVO comandaDestino, AtendimentoTempVW atendimento, IList<AtendimentoItemTempVW> atendimentoItens)
        {
            // The transfer header copies the source atendimento's comanda and vendedor. The
            // operator is the one VendedorBusiness links to that vendedor when it finds one,
            // otherwise the logged-in operator.
            var comanda = atendimento.Comanda;
            var vendedor = atendimento.Vendedor;
            var operador = VendedorBusiness.GetOperadorById(vendedor.Id) ?? AppConfig.Ambiente.Operador;
            var pontoVendaPadraoId = AppConfig.Venda.PontoVendaPadraoId;
            var atendimentoMesa = new AtendimentoMesa
            {
                AtendimentoId = atendimento.Id,
                ComandaId = comanda.Id,
                VendedorId = vendedor.Id,
                OperadorId = operador.Id,
                PontoVendaId = pontoVendaPadraoId == null ? null : (double?)pontoVendaPadraoId.Value
            };
            // Each transferred item gets the environment price table id, but keeps its own
            // PrecoVenda as unit price and its original item number.
            double tabelaPrecoId = AppConfig.Ambiente.TabelaPreco.Id;
            var atendimentoMesaItens = new List<AtendimentoMesaItem>();
            foreach (var item in atendimentoItens)
            {
                var atendimentoMesaItem = new AtendimentoMesaItem
                {
                    ItemId = (double)item.Item,
                    ProdutoId = item.Produto.Id,
                    ProdutoEan = item.Ean,
                    ProdutoDescricao = item.Descricao,
                    TabelaPrecoId = tabelaPrecoId,
                    PrecoUnitario = item.PrecoVenda,
                    Quantidade = item.Quantidade,
                    ProdutoPrincipalId = item.ProdutoPrincipalId
                };

                atendimentoMesaItens.Add(atendimentoMesaItem);
            }

            // The send and the follow-up receive run inside RunTask behind a progress message. A
            // null comandaDestino sends a null ComandaDestinoId, and the comanda returned is the
            // one whose id the gestor reports.
            var comandaDestinoAtual = RunTask(owner, "Efetuando transferência de item(s) de comanda", () =>
            {
                var atendimentoMesaTransferencia = new AtendimentoMesaTransferencia
                {
                    ComandaDestinoId = comandaDestino?.Id,
                    AtendimentoMesa = atendimentoMesa,
                    AtendimentoMesaItens = atendimentoMesaItens
                };

                var comandaId = EfetuarAtendimentoTransferenciaNoSistemaGestor(atendimentoMesaTransferencia);

                // Refreshes the comanda whose id the send returned. Null if that receive fails.
                return ReceiveAndGetComanda(comandaId);
            });

            return comandaDestinoAtual;
        }

        public static double EfetuarAtendimentoTransferenciaNoSistemaGestor(AtendimentoMesaTransferencia atendimentoMesaTransferencia)
        {
            // A null comanda id is treated as failure, and the accompanying message becomes the
            // exception text.
            var (comandaId, mensagem) = DataSyncHelper.Send(send => send.EfetuarTransferenciaAtendimentoGourmet(atendimentoMesaTransferencia), 15000, () => "Falha ao efetuar transferência de item(s) de comanda no Sistema Gestor");

            if (!comandaId.HasValue)
                throw ExceptionHelper.Exception(mensagem);

            return comandaId.Value;
        }

        #endregion

        public static AtendimentoTempVW InformarLocalizacaoComandaNoSistemaGestor(AtendimentoTempVO atendimento, LocalizacaoComandaVO localizacao)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);
            // Both arguments are checked before their ids are unwrapped for the id-based overload.
            ChecarSeLocalizacaoEstaNula(localizacao);

            return InformarLocalizacaoComandaNoSistemaGestor(atendimento.Id.Value, localizacao.Id.Value);
        }

        public static AtendimentoTempVW InformarLocalizacaoComandaNoSistemaGestor(double atendimentoId, double localizacaoId)
        {
            // Sends the location and reads the atendimento back. The Informar methods below follow
            // the same send-then-read pattern.
            DataSyncHelper.Send(send => send.InformarLocalizacaoComanda(atendimentoId, localizacaoId), 5000, () => "Falha ao informar localização de comanda no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        public static AtendimentoTempVW InformarNumeroIntegrantesAtendimento(AtendimentoTempVW atendimento, int? numeroIntegrantes)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            double atendimentoId = (double)atendimento.Id.Value;

            // A null head count is forwarded unchanged.
            DataSyncHelper.Send(send => send.InformarNumeroIntegrantesAtendimentoGourmet(atendimentoId, numeroIntegrantes), 5000, () => "Falha ao informar número de integrantes do atendimento no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        public static AtendimentoTempVW InformarCompradorOuDescricaoAtendimento(AtendimentoTempVO atendimento, string comprador)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            return InformarCompradorOuDescricaoAtendimento(atendimento.Id.Value, comprador);
        }

        public static AtendimentoTempVW InformarCompradorOuDescricaoAtendimento(double atendimentoId, string comprador)
        {
            // The comprador text goes out unchanged, null included, and the atendimento is read
            // back by id.
            DataSyncHelper.Send(send => send.InformarCompradorOuDescricaoAtendimentoGourmet(atendimentoId, comprador), 5000, () => "Falha ao informar comprador/descrição do atendimento no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        public static AtendimentoTempVW InformarObservacaoAtendimento(AtendimentoTempVW atendimento, string observacao)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            return InformarObservacaoAtendimento(atendimento.Id.Value, observacao);
        }

        public static AtendimentoTempVW InformarObservacaoAtendimento(double atendimentoId, string observacao)
        {
            // The observation is forwarded unchanged, and the atendimento is read back by id.
            DataSyncHelper.Send(send => send.InformarObservacaoAtendimentoGourmet(atendimentoId, observacao), 5000, () => "Falha ao informar observação do atendimento no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        public static AtendimentoTempVW IdentificarEntregadorAtendimentoDelivery(AtendimentoTempVW atendimento, double? entregadorId)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            return IdentificarEntregadorAtendimentoDelivery(atendimento.Id.Value, entregadorId);
        }

        public static AtendimentoTempVW IdentificarEntregadorAtendimentoDelivery(double atendimentoId, double? entregadorId)
        {
            // A null entregadorId is forwarded unchanged, then the atendimento is read back by id.
            DataSyncHelper.Send(send => send.IdentificarEntregadorAtendimentoDelivery(atendimentoId, entregadorId), 5000, () => "Falha ao identificar entregador do atendimento no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimento(atendimentoId);
        }

        private static AtendimentoMesaChecagemIntegridadeResult ChecarSePodeCancelarAtendimentoGourmetSistemaGestor(AtendimentoTempVO atendimento)
        {
            // Returns the gestor's integrity result without interpreting it.
            // ChecarValidarChecagemIntegridadeResult decides whether it blocks the operation.
            var checagemIntegridade = DataSyncHelper.Send(send => send.ChecarSePodeCancelarAtendimentoGourmet(atendimento), 5000, () => "Falha ao checar se pode cancelar atendimento no Sistema Gestor");

            return checagemIntegridade;
        }

        public static void ChecarSePodeEncerrarAtendimentoGourmetNoSistemaGestor(double? atendimentoId)
        {
            // No id means nothing to check, so the call returns without effect.
            if (!atendimentoId.HasValue)
                return;

            var atendimento = new AtendimentoTempVW();

            // Loads only Id and ValorTotal; this partially loaded object is what the gestor check
            // receives.
            atendimento = AtendimentoGourmetBusiness.GetAtendimento(atendimentoId.Value, ExpressionList.New(
                () => atendimento.Id
                , () => atendimento.ValorTotal
                ));

            var checagemIntegridade = ChecarSePodeEncerrarAtendimentoGourmetNoSistemaGestor(atendimento);

            ChecarValidarChecagemIntegridadeResult(checagemIntegridade);
        }

        private static AtendimentoMesaChecagemIntegridadeResult ChecarSePodeEncerrarAtendimentoGourmetNoSistemaGestor(AtendimentoTempVO atendimento)
        {
            // Same contract as the cancel check: the raw result is returned for
            // ChecarValidarChecagemIntegridadeResult to judge.
            var checagemIntegridade = DataSyncHelper.Send(send => send.ChecarSePodeEncerrarAtendimentoGourmet(atendimento), 5000, () => "Falha ao checar se pode concluir atendimento no Sistema Gestor");

            return checagemIntegridade;
        }

        private static void ChecarValidarChecagemIntegridadeResult(AtendimentoMesaChecagemIntegridadeResult checagemIntegridade)
        {
            // A null result passes silently. Any status other than PedidoAberto throws with the
            // gestor's own message and aborts the caller's operation.
            if (checagemIntegridade == null)
                return;

            if (checagemIntegridade.ChecagemIntegridadeAtendimentoMesa != AtendimentoMesaChecagemIntegridadeEnum.PedidoAberto)
                throw new InvalidOperationException(checagemIntegridade.Mensagem);
        }

        public static AtendimentoMesaChecagemCpfCnpjResult ChecarSeExisteAtendimentoPorCpfCnp(string cpfCnpj)
        {
            // Returns the gestor's result unchanged; the CPF/CNPJ text appears in the failure
            // message.
            var checagemResult = DataSyncHelper.Send(send => send.ChecarSeExisteAtendimentoGourmetPorCpfCnp(cpfCnpj), 5000, () => $"Falha ao checar se existe atendimento para '{cpfCnpj}' no Sistema Gestor");

            return checagemResult;
        }

        public static AtendimentoTempVW IdentificarConsumidorAtendimento(AtendimentoIdentificaConsumidorGourmet identificaConsumidor)
        {
            // Reads the atendimento back by the identification's ComandaId, which must have a
            // value.
            DataSyncHelper.Send(send => send.IdentificarConsumidorAtendimentoGourmet(identificaConsumidor), 15000, () => "Falha ao identificar consumidor do atendimento no Sistema Gestor");

            return AtendimentoGourmetBusiness.GetAtendimentoPorComandaId(identificaConsumidor.ComandaId.Value);
        }
        public static double? EfetuarRecebimentoParcialAtendimento(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, IList<OperacaoPagamentoGenericVO> operacaoPagamentoList, FinanceiroRegistradoraMovimentacaoVO movimentacao, AtendimentoPagamentoVO atendimentoPagamento)
        {
            // Sends the receipt with a trailing false flag and hands back the nullable id the send
            // returns, unchanged.
            var recebimentoAtendimentoId = DataSyncHelper.Send(send
                => send.EnviarRecebimentoAtendimentoGourmet(lancamentoNaoFiscal, operacaoPagamentoList, movimentacao, atendimentoPagamento, false), 15000, () => "Falha ao efetuar recebimento parcial de atendimento Sistema Gestor");

            return recebimentoAtendimentoId;
        }
        #endregion
        #region FastFood

        public static void EfetuarAtendimentoPedidoFastFood(VendaVO venda)
        {
            var vendaItemVW = new VendaItemVW();

            // Loads only the sale items whose AtendimentoIdOrigem and ItemIdOrigem are both null,
            // projecting the fields needed to rebuild them as pedido items.
            var vendaItemList = EntityUtils.GetAll(
                vendaItemVW
              , ExpressionList.New(
                  () => vendaItemVW.Produto.Id
                , () => vendaItemVW.Ean
                , () => vendaItemVW.Descricao
                , () => vendaItemVW.Quantidade
                , () => vendaItemVW.PrecoUnitarioLiquido
                , () => vendaItemVW.ProdutoPrincipalId
                , () => vendaItemVW.Observacao
                )
              , DetachedCriteria.New(
                    () => vendaItemVW.Venda.Id == venda.Id
                  , () => vendaItemVW.AtendimentoIdOrigem == null
                  , () => vendaItemVW.ItemIdOrigem == null
                )
            );

            // A sale with no such items sends nothing.
            if (vendaItemList.Count == 0)
                return;

            // The distinct product ids are sent to ask the gestor whether a print is needed; false
            // ends the flow without creating a pedido. Example: items for products 5, 5 and 8 send
            // [5, 8].
            var produtoIdList = vendaItemList.Select(item => item.Produto.Id).Distinct().ToArray();

            var result = DataSyncHelper.Send(send => send.IsGerarImpressaoAtendimentoGourmet(produtoIdList), 15000, () => "Falha ao checar se deve gerar impressão de comanda no Sistema Gestor");

            if (!result)
                return;

            EfetuarAtendimentoGourmetPedidoFastFoodNoSistemaGestor(venda, vendaItemList);
        }

        private static void EfetuarAtendimentoGourmetPedidoFastFoodNoSistemaGestor(VendaVO venda, IList<VendaItemVW> vendaItemList)
        {
            AtendimentoMesaItemInclusao atendimentoMesaItemInclusao = null;

            // The entity manager is used only to read each item's adicionais, and it is disposed
            // before the send below.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // The fast-food pedido has no comanda. It carries the operator's vendedor and the
                // sale's id, serial number and movement date instead.
                var atendimentoMesa = new AtendimentoMesa
                {
                    ComandaId = null,
                    VendedorId = AppConfig.Ambiente.Operador.Vendedor.Id,
                    OperadorId = AppConfig.Ambiente.Operador.Id,
                    PontoVendaId = AppConfig.Venda.PontoVendaPadraoId == null ? null : (double?)AppConfig.Venda.PontoVendaPadraoId.Value,
                    VendaId = venda.Id,
                    NumeroSerie = venda.NumeroSerie,
                    DataMovimento = venda.DataMovimento
                };

                var atendimentoMesaItens = new AtendimentoMesaItem[vendaItemList.Count];

                var i = 0;

                foreach (var item in vendaItemList)
                {
                    var vendaItemAdicionalVO = new VendaItemAdicionalVO();

                    // Adicionais are read per sale item, filtered by both the sale id and the item
                    // id.
                    var vendaItemAdicionalList = manager.GetAllArray(vendaItemAdicionalVO, ExpressionList.New(() => vendaItemAdicionalVO)
                      , DetachedCriteria.New(() => vendaItemAdicionalVO.VendaItem.Venda.Id == item.Venda.Id, () => vendaItemAdicionalVO.VendaItem.Id == item.Id));

                    var atendimentoMesaItemAdicionalList = new List<AtendimentoMesaItemAdicional>();

                    foreach (var vendaItemAdicional in vendaItemAdicionalList)
                    {
                        var atendimentoMesaItemAdicional = new AtendimentoMesaItemAdicional
                        {
                            ProdutoAdicionalCategoriaItemId = vendaItemAdicional.ProdutoAdicionalCategoriaItemId,
                            ProdutoBaseId = vendaItemAdicional.ProdutoBaseId,
                            QtdeEmbalagem = vendaItemAdicional.QtdeEmbalagem,
                            ProdutoAdicionalCategoriaItemModificadorId = vendaItemAdicional.ProdutoAdicionalCategoriaItemModificadorId,
                            ProdutoModificadorId = vendaItemAdicional.ProdutoModificadorId,
                            QtdeEmbalagemModificador = vendaItemAdicional.QtdeEmbalagemModificador,
                            ProdutoAdicionalTipoId = vendaItemAdicional.ProdutoAdicionalTipoId,
                            Quantidade = vendaItemAdicional.Quantidade,
                            Valor = vendaItemAdicional.Valor,
                            ValorTotal = vendaItemAdicional.ValorTotal
                        };

                        atendimentoMesaItemAdicionalList.Add(atendimentoMesaItemAdicional);
                    }

                    // ItemId is renumbered 1..n in load order rather than taken from the sale
                    // item. Example: three sale items become items 1, 2 and 3, each with its own
                    // adicionais list, which may be empty.
                    var atendimentoMesaItem = new AtendimentoMesaItem
                    {
                        ItemId = i + 1,
                        ProdutoId = item.Produto.Id,
                        ProdutoEan = item.Ean,
                        ProdutoDescricao = item.Descricao,
                        TabelaPrecoId = AppConfig.Ambiente.TabelaPreco.Id,
                        Quantidade = item.Quantidade,
                        PrecoUnitario = item.PrecoUnitarioLiquido,
                        ProdutoPrincipalId = item.ProdutoPrincipalId,
                        Observacao = item.Observacao,
                        AtendimentoMesaItemAdicionais = atendimentoMesaItemAdicionalList
                    };

                    atendimentoMesaItens[i] = atendimentoMesaItem;

                    i++;
                }

                // Printing and finalization are fixed to true here, while the comanda flow takes
                // both flags from its caller.
                atendimentoMesaItemInclusao = new AtendimentoMesaItemInclusao
                {
                    IsGerarImpressoes = true, //Gera Impressoes
                    IsPedidoFinalizado = true,
                    AtendimentoMesa = atendimentoMesa,
                    AtendimentoMesaItens = atendimentoMesaItens,
                    TabelaPrecoId = AppConfig.Ambiente.TabelaPreco.Id
                };
            }

            // The send returns the atendimento id, which VendaBusiness then records on the sale.
            var atendimentoId = DataSyncHelper.Send(send => send.EfetuarAtendimentoGourmetPedidoFastFood(atendimentoMesaItemInclusao), 15000, () => "Falha ao efetuar pedido no Sistema Gestor");

            VendaBusiness.AtribuirAtendimentoGourmetIdNaVenda(venda, atendimentoId);
        }

        #endregion

        #region Utils

        public static ComandaVO GetComandaInputBox(string title) =>
            GetComandaInputBox(title, null);

        /// <summary>
        /// Uses the main form as owner.
        /// </summary>
        public static ComandaVO GetComandaInputBox(string title, ComandaVO comandaAtual) =>
            GetComandaInputBox(PDV.Sistema.Global.FrmMain, title, comandaAtual);

        public static ComandaVO GetComandaInputBox(IWin32Window owner, string title, ComandaVO comandaAtual)
        {
            // Prefills the box with the current comanda id, if there is one.
            var value = comandaAtual == null ? string.Empty : $"{comandaAtual.Id}";

            while (true)
            {
                // Cancel or an empty entry returns null. Every other failure warns and reopens the
                // box with what the operator typed, because value is passed by ref.
                if (ControlUtils.InputBox(owner, title, "Código da Comanda:", value: ref value) != DialogResult.OK || string.IsNullOrEmpty(value))
                    return null;

                // Example: 'abc' warns as invalid; the current comanda's own id warns that it must
                // differ; an unknown id warns not found; a delivery-only comanda warns. Only a
                // known, non-delivery, different comanda is returned.
                if (!double.TryParse(value, out var comandaId))
                {
                    ControlUtils.ShowWarning(owner, GetComandaInvalidaInfo(value));
                    continue;
                }

                if (comandaAtual != null && comandaAtual.Id == comandaId)
                {
                    ControlUtils.ShowWarning(owner, GetComandaDeveSerDiferenteInfo(comandaAtual));
                    continue;
                }

                // Reads the local copy only. The blocked flag is not checked here, unlike in the
                // free-comanda prompt below.
                var comanda = ComandaBusiness.GetComanda(comandaId);

                if (comanda == null)
                {
                    ControlUtils.ShowWarning(owner, GetComandaNaoLocalizadaInfo(value));
                    continue;
                }

                if (comanda.IsEntrega)
                {
                    ControlUtils.ShowWarning(owner, GetComandaSomenteDeEntregaInfo(comanda));
                    continue;
                }

                return comanda;
            }
        }

        public static ComandaVO GetComandaLivreNaoBloqueadaInputBox(string title, ComandaVO comandaAtual) =>
            GetComandaLivreNaoBloqueadaInputBox(PDV.Sistema.Global.FrmMain, title, comandaAtual);

        /// <summary>
        /// Adds server-side checks to the plain prompt. The comanda must not be blocked, any
        /// atendimento on it must belong to a consumer client, and it must not be reserved for a
        /// non-consumer client.
        /// </summary>
        public static ComandaVO GetComandaLivreNaoBloqueadaInputBox(IWin32Window owner, string title, ComandaVO comandaAtual)
        {
            var value = comandaAtual == null ? string.Empty : $"{comandaAtual.Id}";

            // Declared outside the loop because the refreshed copy assigned inside is what the
            // method returns after the loop ends.
            ComandaVO comanda;

            while (true)
            {
                if (ControlUtils.InputBox(owner, title, "Código da Comanda:", value: ref value) != DialogResult.OK || string.IsNullOrEmpty(value))
                    return null;

                if (!double.TryParse(value, out var comandaId))
                {
                    ControlUtils.ShowWarning(owner, GetComandaInvalidaInfo(value));
                    continue;
                }

                if (comandaAtual != null && comandaAtual.Id == comandaId)
                {
                    ControlUtils.ShowWarning(owner, GetComandaDeveSerDiferenteInfo(comandaAtual));
                    continue;
                }

                comanda = ComandaBusiness.GetComanda(comandaId);

                if (comanda == null)
                {
                    ControlUtils.ShowWarning(owner, GetComandaNaoLocalizadaInfo(value));
                    continue;
                }

                if (comanda.IsEntrega)
                {
                    ControlUtils.ShowWarning(owner, GetComandaSomenteDeEntregaInfo(comanda));
                    continue;
                }

                // The blocked flag is read from the server copy, not the local one. If the refresh
                // fails this becomes null, and the operator is warned and asked again.
                comanda = RunTask(owner, "Atualizando comanda", () => ReceiveAndGetComanda(comanda));

                if (comanda == null)
                {
                    ControlUtils.ShowWarning(owner, GetComandaNaoLocalizadaInfo(value));
                    continue;
                }

                if (comanda.IsBloqueada)
                {
                    ControlUtils.ShowWarning(owner, GetComandaEstaBloqueadaInfo(comanda));
                    continue;
                }

                // The atendimento is also received from the gestor. A comanda already in use by a
                // consumer client is accepted; only a non-consumer client's atendimento rejects
                // it.
                var atendimento = RunTask(owner, "Atualizando atendimento", () => ReceiveAndGetAtendimentoPorComanda(comanda));

                if (atendimento != null && !ClienteHelper.IsClienteConsumidor(atendimento.Cliente))
                {
                    ControlUtils.ShowWarning(owner, GetComandaPossuiAtendiementoDeClienteNaoConsumidorInfo(comanda, atendimento.Cliente));
                    continue;
                }

                // A comanda tied to a specific non-consumer client is rejected even when it has no
                // atendimento.
                var cliente = ClienteBusiness.GetClienteByComanda(comanda);

                if (cliente != null && !ClienteHelper.IsClienteConsumidor(cliente))
                {
                    ControlUtils.ShowWarning(owner, GetComandaExclusivaDeClienteInfo(comanda, cliente));
                    continue;
                }

                // The only exit other than cancelling. comanda now holds the refreshed server
                // copy.
                break;
            }

            return comanda;
        }

        #region Localizacao

        public static LocalizacaoComandaVO GetLocalizacaoInputBox(LocalizacaoComandaVO localizacaoAtual = null) =>
            GetLocalizacaoInputBox(PDV.Sistema.Global.FrmMain, localizacaoAtual: localizacaoAtual);

        /// <summary>
        /// Obtem localização de comanda via input box
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="localizacaoAtual"></param>
        /// <returns></returns>
        public static LocalizacaoComandaVO GetLocalizacaoInputBox(IWin32Window owner, LocalizacaoComandaVO localizacaoAtual = null)
        {
            // Prefills the box with the current location id, if there is one.
            var value = localizacaoAtual == null ? string.Empty : $"{localizacaoAtual.Id}";

            while (true)
            {
                if (ControlUtils.InputBox(owner, "Localização", "Código da Localização:", value: ref value) != DialogResult.OK || string.IsNullOrEmpty(value))
                    return null;

                if (!double.TryParse(value, out var localizacaoId))
                {
                    ControlUtils.ShowWarning(owner, $"Localização '{value}' inválida.");
                    continue;
                }

                // Entering the current location returns null, the same result as cancelling.
                if (localizacaoAtual != null && localizacaoAtual.Id == localizacaoId)
                    return null;

                // Looks the location up locally; an unknown one warns and the loop reopens the
                // box.
                var localizacao = ComandaBusiness.GetLocalizacaoComanda(localizacaoId);

                if (localizacao != null)
                    return localizacao;

                ControlUtils.ShowWarning(owner, $"Localização '{value}' não localizada.");
            }
        }

        #endregion

        /// <summary>
        /// Obtém o Número de Integrantes via input box
        /// </summary>
        /// <param name="numeroIntegrantesAtual"></param>
        /// <returns></returns>
        public static int GetNumeroIntegrantesInputBox(int? numeroIntegrantesAtual)
        {
            return GetNumeroIntegrantesInputBox(PDV.Sistema.Global.FrmMain, numeroIntegrantesAtual);
        }

        public static int GetNumeroIntegrantesInputBox(IWin32Window owner, int? numeroIntegrantesAtual)
        {
            // Prefills the box with the current count, if there is one.
            var value = numeroIntegrantesAtual.HasValue ? Convert.ToString(numeroIntegrantesAtual) : string.Empty;

            int numeroIntegrantes;

            while (true)
            {
                // Cancel or an empty entry returns 0; a parsed entry never returns 0 because of
                // the clamp below.
                if (ControlUtils.InputBox(owner, "Atendimento", "Número de Integrantes:", value: ref value) != DialogResult.OK || string.IsNullOrEmpty(value))
                    return 0;

                if (int.TryParse(value, out numeroIntegrantes))
                    break;

                ControlUtils.ShowWarning(owner, $"Número de Integrantes '{value}' inválido.");
            }

            // Zero and negative entries are raised to 1. Example: '-2' gives 1, '0' gives 1, '4'
            // gives 4, and '4.5' fails parsing and asks again.
            return numeroIntegrantes <= 0 ? 1 : numeroIntegrantes;
        }

        /// <summary>
        /// Obtém atendimento gourmet para comanda
        /// </summary>
        /// <returns></returns>
        public static AtendimentoTempVW GetAtendimentoValido(ComandaVO comanda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // Throws for a null comanda and again when no atendimento is found, so a returned
            // atendimento is never null.
            ChecarSeComandaEstaNula(comanda);

            var atendimento = GetAtendimentoPorComanda(comanda, expressions);

            ChecarSeComandaPossuiAtendimentoValido(comanda, atendimento);

            return atendimento;
        }

        public static AtendimentoTempVW GetAtendimentoPorComanda(ComandaVO comanda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // A null comanda or missing id gives null without any lookup. This read is local only,
            // with no receive.
            if (comanda?.Id == null)
                return null;

            return AtendimentoGourmetBusiness.GetAtendimentoPorComanda(comanda, expressions);
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        public static bool IsBloquearAtendimentoConsumidor(AtendimentoTempVO atendimento)
        {
            if (atendimento == null)
                return false;

            return IsBloquearAtendimentoConsumidor(atendimento.Cliente);
        }

        public static bool IsBloquearAtendimentoConsumidor(ClienteVO cliente)
        {
            // Blocking applies only when the AppConfig flag is on and the client is missing or a
            // consumer. Example: flag on and no client gives true; flag on and a named
            // non-consumer client gives false; flag off always gives false.
            return (cliente == null || ClienteHelper.IsClienteConsumidor(cliente)) && AppConfig.AtendimentoGourmet.IsBloquearAtendimentoConsumidor;
        }

        #region Métodos de cálculos de valores dos serviços

        /// <summary>
        /// Obtém o valor total Dos Serviços
        /// </summary>
        public static decimal GetServicosValorTotal(AtendimentoTempVW atendimento) => AtendimentoGourmetBusiness.GetServicosValorTotal(atendimento,
            AppConfig.Restaurante.TaxaGarcom,
            AppConfig.Restaurante.CouvertArtistico,
            AppConfig.Restaurante.TaxaEntregaPercentual,
            AppConfig.Restaurante.TaxaEntregaValor);

        /// <summary>
        /// Overload for totals computed outside an atendimento: the same restaurant rates from
        /// AppConfig, plus an explicit delivery flag.
        /// </summary>
        public static decimal GetServicosValorTotal(decimal atendimentoValorTotal, bool isEntrega) => AtendimentoGourmetBusiness.GetServicosValorTotal(atendimentoValorTotal,
            AppConfig.Restaurante.TaxaGarcom,
            AppConfig.Restaurante.CouvertArtistico,
            AppConfig.Restaurante.TaxaEntregaPercentual,
            AppConfig.Restaurante.TaxaEntregaValor,
            isEntrega);

        /// <summary>
        /// Obtém o valor total incluindo os serviços
        /// </summary>
        public static decimal GetValorTotalComServicos(AtendimentoTempVW atendimento) => AtendimentoGourmetBusiness.GetValorTotal(atendimento, GetServicosValorTotal(atendimento));

        /// <summary>
        /// Obtém o valor total liquido incluindo os serviços
        /// </summary>
        public static decimal GetValorTotalLiquidoComServicos(AtendimentoTempVW atendimento) => AtendimentoGourmetBusiness.GetValorTotalLiquido(atendimento, GetServicosValorTotal(atendimento));

        #endregion

        #region Validações

        /// <summary>
        /// Efetua todas as validações dos serviços
        /// </summary>
        public static void ValidarAtendimentoEncerramento(AtendimentoTempVW atendimento) => AtendimentoGourmetBusiness.ValidarAtendimento(atendimento, GetServicosValorTotal(atendimento), false);

        /// <summary>
        /// Efetua todas as validações dos serviços
        /// </summary>
        public static void ValidarAtendimentoCancelamento(AtendimentoTempVW atendimento) => AtendimentoGourmetBusiness.ValidarAtendimento(atendimento, GetServicosValorTotal(atendimento), true);

        /// <summary>
        /// Checa se existe itens com grupo obrigatórios no Atendimento
        /// </summary>
        /// <param name="atendimento"></param>
        public static void ChecarSeExisteItemComGrupoObrigatorioAtendimento(AtendimentoTempVW atendimento)
        {
            // The configured mandatory group id may be null and is passed through unchanged.
            double? agrupadorSomenteXMLObrigatorio = AppConfig.Restaurante.GrupoObrigatorioId;

            AtendimentoGourmetBusiness.ChecarSeExisteItemComGrupoObrigatorioAtendimento(agrupadorSomenteXMLObrigatorio, atendimento);
        }

        #endregion

        #region Mensagens
        #region Comanda

        /// <summary>
        /// The message builders return text only. The comanda-based ones format the comanda through
        /// GetComandaInfo, so every warning shows it the same way.
        /// </summary>
        public static string GetComandaInvalidaInfo(string comandaId) => $"Comanda '{comandaId}' inválida.";

        public static string GetComandaNaoLocalizadaInfo(string comandaId) => $"Comanda '{comandaId}' não localizada.";

        public static string GetComandaDeveSerDiferenteInfo(ComandaVO comanda) => $"Comanda deve ser diferente de {GetComandaInfo(comanda)}.";

        public static string GetComandaEstaBloqueadaInfo(ComandaVO comanda) => $"Comanda {GetComandaInfo(comanda)} está bloqueada.";

        public static string GetComandaSomenteDeEntregaInfo(ComandaVO comanda) => $"Comanda {GetComandaInfo(comanda)} é somente para Delivery.";

        public static string GetComandaEstaIncluidaNaVendaInfo(ComandaVO comanda) => $"Comanda {GetComandaInfo(comanda)} já foi incluída na venda.";

        public static string GetComandaExclusivaDeClienteInfo(ComandaVO comanda, ClienteVO cliente)
        {
            return $"Comanda {GetComandaInfo(comanda)} é exclusiva do cliente '{cliente.Id}' ({cliente.DefaultText}).";
        }

        public static string GetComandaPossuiAtendiementoDeClienteNaoConsumidorInfo(ComandaVO comanda, ClienteVO cliente)
        {
            return $"Comanda {GetComandaInfo(comanda)} possui atendimento para o cliente '{cliente.Id}' ({cliente.DefaultText}).";
        }

        public static string GetComandaNaoPossuiAtendiementoOuItensInfo(ComandaVO comanda) => $"Comanda {GetComandaInfo(comanda)} não contém item(s) ou atendimento.";

        #endregion
        #region Exceptions

        /// <summary>
        /// Most factories here return the exception rather than throw it, and callers write throw
        /// with the result.
        /// </summary>
        public static InvalidOperationException NecessarioIdentificarClienteException(AtendimentoTempVO atendimento)
        {
            // Reads atendimento.Comanda, so the atendimento must not be null.
            return NecessarioIdentificarClienteException(atendimento.Comanda);
        }

        public static InvalidOperationException NecessarioIdentificarClienteException(ComandaVO comanda)
        {
            return new InvalidOperationException($"É necessário identificar um cliente para comanda {GetComandaInfo(comanda)}.");
        }

        public static InvalidOperationException ComandaNaoPossuiAtendimentoValidoException(ComandaVO comanda)
        {
            return new InvalidOperationException($"Comanda {GetComandaInfo(comanda)} não contém atendimento válido.");
        }

        public static InvalidOperationException ComandaNaoPossuiPedidoValidoException(ComandaVO comanda)
        {
            return new InvalidOperationException($"Comanda {GetComandaInfo(comanda)} não contém pedido válido.");
        }

        public static InvalidOperationException ComandaEstaBloqueadaException(ComandaVO comanda)
        {
            return new InvalidOperationException(GetComandaEstaBloqueadaInfo(comanda));
        }

        public static InvalidOperationException AtendimentoComInformacoesDesatualizadasException(string text)
        {
            // text names the operation. Example: 'encerramento' yields a message asking the user
            // to refresh, check the data and repeat the encerramento.
            return new InvalidOperationException($"Informações do atendimento estão desatualizadas.{NewLine(1)}Atualize, confira os dados e efetue o {text} novamente.");            
        }

        public static InvalidOperationException AtendimentoComValorEmAbertoInvalidoException(decimal valorEmAberto)
        {
            return new InvalidOperationException($"Valor em Aberto '{FormaterUtils.FormatCurrency(valorEmAberto)}' do atendimento está inválido.");
        }
        public static InvalidOperationException ComandaContemPedidoNaoEnviadoException(ComandaVO comanda, VendedorVO vendedor, AtendimentoMesaPedidoTempVO atendimentoPedidoNaoEnviado)
        {
            return new InvalidOperationException(AtendimentoGourmetBusiness.GetComandaContemPedidoNaoEnviadoInfo(comanda, vendedor, atendimentoPedidoNaoEnviado));
        }

        public static InvalidOperationException ComandaNaoPossuiAtendiementoOuItensException(double comandaId)
        {
            // Looks up the comanda so the message can use its formatted info. An unknown id falls
            // back to the raw number in the text.
            var comanda = ComandaBusiness.GetComanda(comandaId);

            if (comanda?.Id != null)
                return ComandaNaoPossuiAtendiementoOuItensException(comanda);

            return new InvalidOperationException($"Comanda '{comandaId}' não contém item(s) ou atendimento.");
        }

        public static InvalidOperationException ComandaNaoPossuiAtendiementoOuItensException(ComandaVO comanda)
        {
            throw new InvalidOperationException(GetComandaNaoPossuiAtendiementoOuItensInfo(comanda));
        }

        public static InvalidOperationException ComandaContemPedidoSemItensException(ComandaVO comanda)
        {
            return new InvalidOperationException($"Comanda {GetComandaInfo(comanda)} contém pedido sem item(s).");
        }

        public static InvalidOperationException SelecaoDeComandasNaoPossuiAtendiementoOuItensException()
        {
            return new InvalidOperationException($"Seleção não contém item(s) ou atendimento.");
        }

        #endregion
        #region Cheks

        /// <summary>
        /// Checa se a comanda possui atendimento válido
        /// </summary>
        /// <param name="comanda"></param>
        /// <param name="atendimento"></param>
        public static void ChecarSeComandaPossuiAtendimentoValido(ComandaVO comanda, AtendimentoTempVO atendimento)
        {
            // Only nullness is checked; the comanda is used just for the message.
            if (atendimento == null)
                throw ComandaNaoPossuiAtendimentoValidoException(comanda);
        }

        /// <summary>
        /// Checa se a comanda possui atendimento com itens
        /// </summary>
        /// <param name="comanda"></param>
        /// <param name="atendimentoItens"></param>
        public static void ChecarSeComandaPossuiAtendimentoComItens(ComandaVO comanda, IList<AtendimentoItemTempVW> atendimentoItens)
        {
            // Precondition: the list must be non-null. An empty list throws.
            if (atendimentoItens.Count == 0)
                throw new InvalidOperationException($"Comanda {GetComandaInfo(comanda)} não contém atendimento com item(s).");
        }

        /// <summary>
        /// Checa se a comanda está ocupada
        /// </summary>
        /// <param name="comanda"></param>
        /// <param name="atendimento"></param>
        public static void ChecarSeComandaEstaOcupada(ComandaVO comanda, AtendimentoTempVW atendimento)
        {
            // Any atendimento at all counts as occupied, whatever its client.
            if (atendimento != null)
                throw new InvalidOperationException($"Comanda {GetComandaInfo(comanda)} está ocupada. Atendimento '{atendimento.Id}'.");
        }

        /// <summary>
        /// Checa se a comanda está ocupada por outro cliente que não seja consumidor
        /// </summary>
        /// <param name="comanda"></param>
        /// <param name="atendimento"></param>
        /// <param name="cliente"></param>
        public static void ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(ComandaVO comanda, AtendimentoTempVW atendimento, ClienteVO cliente)
        {
            // Skips when either client is unknown. When the atendimento already belongs to this
            // same client, the comanda is not treated as occupied.
            if (atendimento?.Cliente == null || cliente == null)
                return;

            if (atendimento.Cliente.Id != cliente.Id)
                ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(comanda, atendimento);
        }

        public static void ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(ComandaVO comanda, ClienteVO cliente)
        {
            // Finds the atendimento of this client, not of the comanda, and rejects it when that
            // atendimento's client is a non-consumer.
            var atendimento = AtendimentoGourmetBusiness.GetAtendimentoPorCliente(cliente);

            ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(comanda, atendimento);
        }

        public static void ChecarSeComandaEstaOcupadaPorClienteNaoConsumidor(ComandaVO comanda, AtendimentoTempVW atendimento)
        {
            // A null atendimento passes. Otherwise the atendimento's client is tested as is.
            if (atendimento != null && !ClienteHelper.IsClienteConsumidor(atendimento.Cliente))
                throw new InvalidOperationException(GetComandaPossuiAtendiementoDeClienteNaoConsumidorInfo(comanda, atendimento.Cliente));
        }

        /// <summary>
        /// Checa se a comanda possui cliente exclusivo
        /// </summary>
        /// <param name="comanda"></param>
        public static void ChecarSeComandaPossuiClienteExcluisivo(ComandaVO comanda)
        {
            var cliente = ClienteBusiness.GetClienteByComanda(comanda);

            // No linked client, or a consumer client, leaves the comanda free for anyone.
            if (cliente?.Id == null)
                return;

            if (ClienteHelper.IsClienteConsumidor(cliente))
                return;

            throw new InvalidOperationException(GetComandaExclusivaDeClienteInfo(comanda, cliente));
        }

        /// <summary>
        /// Checa se a comanda possui cliente exclusivo
        /// </summary>
        /// <param name="comanda"></param>
        /// <param name="clienteComanda"></param>
        /// <param name="cliente"></param>
        public static void ChecarSeComandaPossuiClienteExcluisivo(ComandaVO comanda, ClienteVO clienteComanda, ClienteVO cliente)
        {
            // Example: a comanda reserved for non-consumer client 7 passes for cliente 7 and
            // throws for cliente 9, naming client 7. A consumer reservation, or any missing id,
            // passes.
            if (clienteComanda?.Id == null || cliente?.Id == null)
                return;

            if (ClienteHelper.IsClienteConsumidor(clienteComanda))
                return;

            if (cliente.Id != clienteComanda.Id)
                throw new InvalidOperationException(GetComandaExclusivaDeClienteInfo(comanda, clienteComanda));
        }

        /// <summary>
        /// Checa se pode utilizar a comanda
        /// </summary>
        /// <param name="comanda"></param>
        public static void ChecarSePodeUtilizarComanda(ComandaVO comanda, bool isChecarOcupada = true)
        {
            // Refreshes the comanda from the gestor first, so the blocked, delivery and
            // exclusivity checks see current data. A failed refresh surfaces as the null-comanda
            // error.
            var comandaResult = ReceiveAndGetComanda(comanda);

            ChecarSeComandaEstaNula(comandaResult);
            ChecarSeComandaEstaBloqueada(comandaResult);
            ChecarSeComandaSomenteDeEntrega(comandaResult);
            ChecarSeComandaPossuiClienteExcluisivo(comandaResult);

            // Received in both cases; only the occupancy check depends on isChecarOcupada.
            var atendimentoResult = ReceiveAndGetAtendimentoPorComanda(comandaResult);

            if (isChecarOcupada)
                ChecarSeComandaEstaOcupada(comandaResult, atendimentoResult);
        }

        /// <summary>
        /// Checa se o atendimento está com informações desatualizadas no encerramento
        /// </summary>
        /// <param name="atendimentoAtual"></param>
        /// <param name="atendimentoResult"></param>
        public static void ChecarSeAtendimentoComInformacoesDesatualizadasNoEncerramento(AtendimentoTempVW atendimentoAtual, AtendimentoTempVW atendimentoResult)
        {
            // Compares the caller's copy with a freshly received one; a mismatch throws with
            // 'encerramento' as the operation name.
            if (!IsInformacoesEstaoAtualizadas(atendimentoAtual, atendimentoResult))
                throw AtendimentoComInformacoesDesatualizadasException("encerramento");
        }

        /// <summary>
        /// Checa se o atendimento está com informações desatualizadas no cancelamento
        /// </summary>
        /// <param name="atendimentoAtual"></param>
        /// <param name="atendimentoResult"></param>
        public static void ChecarSeAtendimentoComInformacoesDesatualizadasNoCancelamento(AtendimentoTempVW atendimentoAtual, AtendimentoTempVW atendimentoResult)
        {
            // Same comparison as for encerramento, reported with 'cancelamento' as the operation
            // name.
            if (!IsInformacoesEstaoAtualizadas(atendimentoAtual, atendimentoResult))
                throw AtendimentoComInformacoesDesatualizadasException("cancelamento");
        }

        private static bool IsInformacoesEstaoAtualizadas(AtendimentoTempVW atendimentoAtual, AtendimentoTempVW atendimentoResult)
        {
            // Only the total value and the item count are compared. Example: local 50.00 with 3
            // items against server 50.00 with 4 items counts as outdated; any change that keeps
            // both values equal passes.
            return atendimentoAtual.ValorTotal == atendimentoResult.ValorTotal && atendimentoAtual.QuantidadeTotalItens == atendimentoResult.QuantidadeTotalItens;
        }

        public static void ChecarSeAtendimentoEstaNulo(AtendimentoTempVO atendimento)
        {
            if (atendimento == null)
                throw new InvalidOperationException($"Atendimento não pode ser nulo.");
        }

        public static void ChecarSeAtendimentoEstaValido(AtendimentoTempVO atendimento, double atendimentoId)
        {
            // Checked in order: missing atendimento, then missing comanda, then missing cliente.
            // The first failure throws.
            if (atendimento == null)
                throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido.");

            if (atendimento.Comanda == null)
                throw new InvalidOperationException($"Atendimento '{atendimento.Id}' com comanda inválida.");

            if (atendimento.Cliente == null)
                throw new InvalidOperationException($"Atendimento '{atendimento.Id}' com cliente inválido.");
        }

        public static void ChecarSeAtendimentoPedidoEstaNulo(AtendimentoMesaPedidoTempVO atendimentoPedido)
        {
            if (atendimentoPedido == null)
                throw new InvalidOperationException($"Atendimento Pedido não pode ser nulo.");
        }

        public static void ChecarSeComandaEstaNula(ComandaVO comanda)
        {
            if (comanda == null)
                throw new InvalidOperationException($"Comanda não pode ser nula.");
        }

        public static void ChecarSeComandaEstaBloqueada(ComandaVO comanda)
        {
            // A null comanda passes; only an explicit IsBloqueada of true throws.
            if (comanda?.IsBloqueada == true)
                throw ComandaEstaBloqueadaException(comanda);
        }

        /// <summary>
        /// Uses the comanda embedded in the atendimento; a null atendimento passes.
        /// </summary>
        public static void ChecarSeComandaEstaBloqueada(AtendimentoTempVO atendimento) => ChecarSeComandaEstaBloqueada(atendimento?.Comanda);

        public static void ChecarSeComandaSomenteDeEntrega(ComandaVO comanda)
        {
            // A null comanda passes; only an explicit IsEntrega of true throws.
            if (comanda?.IsEntrega == true)
                throw new InvalidOperationException(GetComandaSomenteDeEntregaInfo(comanda));
        }

        public static void ChecarSeComandaDeveSerDiferente(ComandaVO comanda, ComandaVO comandaAtual)
        {
            // Both arguments are dereferenced. Two comandas without ids compare equal and throw.
            double? comandaId = comanda.Id;
            double? comandaAtualId = comandaAtual.Id;

            if (comandaId == comandaAtualId)
                throw new InvalidOperationException(GetComandaDeveSerDiferenteInfo(comandaAtual));
        }

        public static void ChecarSeLocalizacaoEstaNula(LocalizacaoComandaVO localizacao)
        {
            if (localizacao == null)
                throw new InvalidOperationException($"Localização de Comanda não pode ser nula.");
        }

        /// <summary>
        /// Checa se o atendimento possui comanda que já está incluída na venda
        /// </summary>
        /// <param name="atendimento"></param>
        /// <param name="venda"></param>
        public static void ChecarSeContemComandaNaVenda(AtendimentoTempVW atendimento, VendaVO venda)
        {
            // Skips when either side has no id. Otherwise the business layer decides whether this
            // comanda is already in the sale.
            if (atendimento?.Comanda?.Id == null || venda?.Id == null)
                return;

            var comanda = atendimento.Comanda;

            if (AtendimentoGourmetBusiness.ContemComandaNaVenda(venda, comanda))
                throw new InvalidOperationException(GetComandaEstaIncluidaNaVendaInfo(comanda));
        }

        /// <summary>
        /// Checa se o atendimento possui comanda que está compativel com a venda
        /// </summary>
        /// <param name="atendimento"></param>
        /// <param name="venda"></param>
        public static void ChecarSeComandaEstaCompativelComVenda(AtendimentoTempVW atendimento, VendaVO venda)
        {
            if (atendimento?.Comanda?.Id == null || venda?.Id == null)
                return;

            // Only sales that are gourmet atendimentos are compared, and the sale's comanda is
            // loaded with just IsEntrega, so venda.ComandaId must have a value. Example: a
            // delivery sale with a table comanda throws 'é delivery'; a table sale with a delivery
            // comanda throws 'não é delivery'.
            if (VendaBusiness.IsAtendimentoGourmet(venda))
            {
                var comandaVenda = new ComandaVO();

                comandaVenda = ComandaBusiness.GetComanda(venda.ComandaId.Value, ExpressionList.New(
                    () => comandaVenda.IsEntrega));

                var comanda = atendimento.Comanda;

                if (comandaVenda.IsEntrega != comanda.IsEntrega)
                    throw new InvalidOperationException($"A venda atual {(comandaVenda.IsEntrega ? "é" : "não é")} delivery, não permite essa operação.");
            }
        }

        public static void ChecarSeNecessarioIdentificarCliente(AtendimentoTempVW atendimento, VendaVO venda)
        {
            // Throws when the atendimento's client would be blocked as a consumer and the sale has
            // no identified consumer. The atendimento is dereferenced, so it must not be null.
            if (IsBloquearAtendimentoConsumidor(atendimento.Cliente) && !VendaBusiness.ContemConsumidorIdentificado(venda))
                throw NecessarioIdentificarClienteException(atendimento);
        }

        public static void ChecarSeVendedorEstaNulo(VendedorVO vendedor)
        {
            if (vendedor == null)
                throw new InvalidOperationException($"Vendedor não pode ser nulo.");
        }
        #endregion

        /// <summary>
        /// Both formatters delegate to AtendimentoGourmetBusiness, so comanda and vendedor texts
        /// match the business layer's messages.
        /// </summary>
        public static string GetComandaInfo(ComandaVO comanda) => AtendimentoGourmetBusiness.GetComandaInfo(comanda);

        public static string GetVendedorInfo(VendedorVO vendedor) => AtendimentoGourmetBusiness.GetVendedorInfo(vendedor);
        #endregion
        #region Utils
        /// <summary>
        /// Obtém último pedido (MesaPedido) de atendimento do vendedor que esteja em aberto
        /// </summary>
        /// <param name="atendimento"></param>
        /// <param name="vendedor"></param>
        /// <returns></returns>
        private static (AtendimentoMesaPedidoTempVO atendimentoPedido, bool hasItem) GetUltimoAtendimentoPedidoAberto(AtendimentoTempVW atendimento, VendedorVO vendedor)
        {
            // Casts the view to its base VO type before handing it to the business lookup.
            return AtendimentoGourmetBusiness.GetUltimoAtendimentoPedidoAberto((AtendimentoTempVO)atendimento, vendedor);
        }

        public static AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoValido(AtendimentoTempVW atendimento, VendedorVO vendedor, bool validar = true)
        {
            // A null vendedor throws before any lookup.
            ChecarSeVendedorEstaNulo(vendedor);

            var (atendimentoPedido, hasItem) = GetUltimoAtendimentoPedidoAberto(atendimento, vendedor);

            // With validar false both checks are skipped, so the result may be null or a pedido
            // without items. Example: with validar true, no open pedido throws 'não contém pedido
            // válido' and a pedido without items throws 'contém pedido sem item(s)'.
            if (atendimentoPedido == null && validar)
                throw ComandaNaoPossuiPedidoValidoException(atendimento.Comanda);

            if (!hasItem && validar)
                throw ComandaContemPedidoSemItensException(atendimento.Comanda);
            
            return atendimentoPedido;
        }

        public static AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoValido(AtendimentoTempVW atendimento)
        {
            // Uses the atendimento's own vendedor.
            return GetUltimoAtendimentoPedidoAbertoValido(atendimento, atendimento.Vendedor);
        }

        public static AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoValido(ComandaVO comanda, VendedorVO vendedor, bool validar = true)
        {
            // Resolves the atendimento locally first and throws if the comanda has none.
            return GetUltimoAtendimentoPedidoAbertoValido(GetAtendimentoValido(comanda), vendedor, validar);
        }

        public static (AtendimentoMesaPedidoTempVO atendimentoPedido, bool hasItem) GetUltimoAtendimentoPedidoAbertoVendedorLogado(AtendimentoTempVW atendimento)
        {
            // Uses the logged-in operator's vendedor and returns the raw pair without validation.
            return GetUltimoAtendimentoPedidoAberto(atendimento, AppConfig.Ambiente.Operador.Vendedor);
        }

        public static AtendimentoMesaPedidoTempVO GetUltimoAtendimentoPedidoAbertoVendedorLogadoValido(AtendimentoTempVW atendimento)
        {
            // Validating variant for the logged-in operator's vendedor.
            return GetUltimoAtendimentoPedidoAbertoValido(atendimento, AppConfig.Ambiente.Operador.Vendedor);
        }

        #endregion
        #region AutenticarSupervisor

        public static bool AutenticarSupervisor(IWin32Window owner, string title, string extra)
        {
            // The owner is cast to Control, so it must be a control or form. The dialog is run
            // through InvokeIfRequired on that control.
            return ((Control)owner).InvokeIfRequired(
                   form => FrmAutenticaPessoa.AutenticarSupervisor(form, title, extra)
                );
        }

        public static bool AutenticarSupervisor(string title, string extra)
        {
            // Uses the main form as owner.
            return AutenticarSupervisor(PDV.Sistema.Global.FrmMain, title, extra);
        }

        public static bool AutenticarSupervisor(string extra)
        {
            // The title defaults to 'Atendimento'. This single-string overload is the one that
            // matches Func<string, bool> callbacks, as used when sending pedidos.
            return AutenticarSupervisor("Atendimento", extra);
        }

        public static bool AutenticarSupervisorSeComandaEstivarBloqueada(AtendimentoTempVW atendimento, string operacao)
        {
            // Reads atendimento.Comanda, so the atendimento must not be null.
            return AutenticarSupervisorSeComandaEstivarBloqueada(atendimento.Comanda, operacao);
        }

        public static bool AutenticarSupervisorSeComandaEstivarBloqueada(ComandaVO comanda, string operacao)
        {
            // A null or unblocked comanda needs no supervisor and returns true. A blocked one
            // prompts with the operation name, two line breaks and the comanda info.
            if (comanda?.IsBloqueada != true)
                return true;

            return AutenticarSupervisor(operacao + NewLine(2) + "Comanda Bloqueada: " + GetComandaInfo(comanda));
        }

        public static AtendimentoTempVW GetAtendimentoIntegroAoInclusaoNaVenda(ComandaVO comanda, VendaVO venda)
        {
            // Receives the atendimento for the comanda inside RunTask. The validation overload
            // then throws if none was found.
            var atendimento = RunTask("Atulizando comanda", () => ReceiveAndGetAtendimentoPorComanda(comanda));

            var result = ValidarIntegridadeAtendimentoAoIncluirNaVenda(comanda, atendimento, venda);

            if (!result)
                return null;

            return atendimento;
        }

        public static bool ValidarIntegridadeAtendimentoAoIncluirNaVenda(AtendimentoTempVW atendimento, VendaVO venda)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            // The local checks run inside the task in a fixed order: client identification,
            // comanda already in the sale, delivery compatibility, mandatory group, closing
            // validation. The gestor is asked last, and its verdict is returned out of the task
            // and checked here.
            var checagemIntegridade = RunTask("Checando integridade do atendimento", () =>
            {
                ChecarSeNecessarioIdentificarCliente(atendimento, venda);
                ChecarSeContemComandaNaVenda(atendimento, venda);
                ChecarSeComandaEstaCompativelComVenda(atendimento, venda);
                ChecarSeExisteItemComGrupoObrigatorioAtendimento(atendimento);
                ValidarAtendimentoEncerramento(atendimento);

                return ChecarSePodeEncerrarAtendimentoGourmetNoSistemaGestor((AtendimentoTempVO)atendimento);
            });

            ChecarValidarChecagemIntegridadeResult(checagemIntegridade);

            // After every check passes, a blocked comanda still needs a supervisor. A false result
            // comes from that prompt being refused.
            return AutenticarSupervisorSeComandaEstivarBloqueada(atendimento, "Inclusão de Comanda na Venda");
        }

        public static bool ValidarIntegridadeAtendimentoAoIncluirNaVenda(ComandaVO comanda, AtendimentoTempVW atendimento, VendaVO venda)
        {
            // A missing atendimento is reported as a comanda without items or atendimento.
            if (atendimento == null)
                throw ComandaNaoPossuiAtendiementoOuItensException(comanda);

            return ValidarIntegridadeAtendimentoAoIncluirNaVenda(atendimento, venda);
        }

        /// <summary>
        /// Uses the default title 'Encerramento do Atendimento'.
        /// </summary>
        public static bool ChecarIntegridadeAtendimentoEncerramento(AtendimentoTempVW atendimento) => ChecarIntegridadeAtendimentoEncerramento(atendimento, "Encerramento do Atendimento");

        public static bool ChecarIntegridadeAtendimentoEncerramento(AtendimentoTempVW atendimento, string title)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            var checagemIntegridade = RunTask("Checando integridade do atendimento", () =>
            {
                // Receives the atendimento again and compares it with the caller's copy, so an
                // encerramento on stale totals is refused before the gestor is asked. The
                // mandatory-group and closing validations use the caller's copy, not the refreshed
                // one.
                var atendimentoResult = ReceiveAndGetAtendimentoValido(atendimento);

                ChecarSeExisteItemComGrupoObrigatorioAtendimento(atendimento);
                ChecarSeAtendimentoComInformacoesDesatualizadasNoEncerramento(atendimento, atendimentoResult);
                ValidarAtendimentoEncerramento(atendimento);

                return ChecarSePodeEncerrarAtendimentoGourmetNoSistemaGestor((AtendimentoTempVO)atendimento);
            });

            // The gestor's verdict is checked outside the task; the supervisor prompt for a
            // blocked comanda comes only after it passes.
            ChecarValidarChecagemIntegridadeResult(checagemIntegridade);

            return AutenticarSupervisorSeComandaEstivarBloqueada(atendimento, title);
        }

        public static bool ChecarIntegridadeAtendimentoCancelamento(AtendimentoTempVW atendimento, bool contemItens)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            var checagemIntegridade = RunTask("Checando integridade do atendimento", () =>
            {
                var atendimentoResult = ReceiveAndGetAtendimentoValido(atendimento);

                ChecarSeAtendimentoComInformacoesDesatualizadasNoCancelamento(atendimento, atendimentoResult);

                // The cancellation value checks run only when the atendimento has items; an empty
                // one goes straight to the gestor check.
                if (contemItens)
                    ValidarAtendimentoCancelamento(atendimento);

                return ChecarSePodeCancelarAtendimentoGourmetSistemaGestor(atendimento);
            });

            // Even after the gestor allows the cancellation, a blocked comanda still requires a
            // supervisor.
            ChecarValidarChecagemIntegridadeResult(checagemIntegridade);

            return AutenticarSupervisorSeComandaEstivarBloqueada(atendimento, "Cancelamento do Atendimento");
        }

        public static bool ChecarIntegridadeAtendimentoPagamento(AtendimentoTempVW atendimento)
        {
            ChecarSeAtendimentoEstaNulo(atendimento);

            var checagemIntegridade = RunTask("Checando integridade do atendimento", () =>
            {
                // Partial payment reuses the encerramento staleness check and the gestor verdict,
                // but skips the mandatory-group and value validations.
                var atendimentoResult = ReceiveAndGetAtendimentoValido(atendimento);

                ChecarSeAtendimentoComInformacoesDesatualizadasNoEncerramento(atendimento, atendimentoResult);

                return ChecarSePodeEncerrarAtendimentoGourmetNoSistemaGestor((AtendimentoTempVO)atendimento);
            });

            ChecarValidarChecagemIntegridadeResult(checagemIntegridade);

            return AutenticarSupervisorSeComandaEstivarBloqueada(atendimento, "Pagamento Parcial do Atendimento");
        }

        #endregion

        public static string GetAtendimentoTipoPagamentoDescription(ComandaVO comanda)
        {
            // Delivery comandas are labelled as billing (Faturamento), the others as payment
            // (Pagamento); the atendimento overload also appends the id.
            return AtendimentoGourmetBusiness.IsEntrega(comanda) ? "Faturamento Atendimento" : "Pagamento Atendimento";
        }

        public static string GetAtendimentoTipoPagamentoDescription(AtendimentoTempVO atendimento)
        {
            if (AtendimentoGourmetBusiness.IsEntrega(atendimento))
                return $"Faturamento Atendimento {atendimento.Id}";
            else
                return $"Pagamento Atendimento {atendimento.Id}";
        }

        public static (decimal valorTotalPedidos, decimal valorTotalFaturamentos, decimal valorTotalServicos, decimal valorTotalLiquido, decimal quantidadeTotalItens) GetAtendimentoTotais(AtendimentoTempVW atendimento)
        {
            // Recomputes the totals from the pedidos instead of trusting atendimento.ValorTotal.
            // The item quantity and the billed total are taken straight from the atendimento.
            var atendimentoPedidos = AtendimentoGourmetBusiness.GetAtendimentoPedidos(atendimento);

            var valorTotalPedidos = atendimentoPedidos.Sum(x => x.PrecoTotalLiquido);
            var valorTotalFaturamentos = atendimento.ValorTotalFaturamentos;
            // Services are computed on the pedido sum. Example: pedidos of 40.00 and 60.00 give
            // valorTotalPedidos 100.00, services are derived from 100.00 with the atendimento's
            // delivery flag, and the net combines pedidos, services and billed amounts.
            var valorTotalServicos = GetServicosValorTotal(valorTotalPedidos, AtendimentoGourmetBusiness.IsEntrega(atendimento));
            var quantidadeTotalItens = atendimento.QuantidadeTotalItens;
            var valorTotalLiquido = AtendimentoGourmetBusiness.GetValorTotalLiquido(valorTotalPedidos, valorTotalServicos, valorTotalFaturamentos);

            return (valorTotalPedidos, valorTotalFaturamentos, valorTotalServicos, valorTotalLiquido, quantidadeTotalItens);
        }

        public static decimal[] GetQuantidade(decimal quantidade)
        {
            var quantidadeResult = new[] { quantidade };

            // Splits a whole quantity above one into unit entries when the config asks for items
            // to be launched individually. Example: 3 gives [1, 1, 1]; 2.5, 1 or 0 give a single
            // entry with the original value; with the flag off, 3 gives [3].
            if (quantidade > decimal.One && quantidade % decimal.One == 0 && AppConfig.AtendimentoGourmet.IsLancarItensIndividualmente)
            {
                quantidadeResult = new decimal[(int)quantidade];

                for (var i = 0; i < quantidade; i++)
                    quantidadeResult[i] = 1;
            }

            return quantidadeResult;
        }

        /// <summary>
        /// The ownerless overload passes a null form to the item dialog.
        /// </summary>
        public static IList<EfetuaPedidoMesaBusinessArgs> GerarEfetuaPedidoGourmetArgs(double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade, ComandaVO comanda, LocalizacaoComandaVO localizacao = null) =>
            GerarEfetuaPedidoGourmetArgs(null, produtoId, imagem, produto, quantidade, comanda, localizacao);

        public static IList<EfetuaPedidoMesaBusinessArgs> GerarEfetuaPedidoGourmetArgs(Form owner, double produtoId, Image imagem, ProdutoVW produto, decimal? quantidade, ComandaVO comanda, LocalizacaoComandaVO localizacao = null)
        {
            // Rejects a blocked comanda, and also a blocked comanda seen through its existing
            // atendimento, before any product lookup.
            ChecarSeComandaEstaBloqueada(comanda);

            var atendimento = GetAtendimentoPorComanda(comanda);

            if (atendimento != null)
                ChecarSeComandaEstaBloqueada(atendimento);

            var tabelaPrecoId = AppConfig.Ambiente.TabelaPreco.Id;

            // Without a product or a positive quantity, the product is reloaded by code with the
            // fields the item dialog and pricing use, and any product passed in is replaced.
            if (produto == null || quantidade == null || quantidade <= 0)
            {
                produto = new ProdutoVW();

                produto = ProdutoBusiness.GetProdutoByCodigo(produtoId, tabelaPrecoId, ExpressionList.New(
                    () => produto.Ean,
                    () => produto.Descricao,
                    () => produto.PrecoTabela,
                    () => produto.Unidade,
                    () => produto.IsEstoqueFracionado,
                    () => produto.IsKit,
                    () => produto.ImagemChecksum,
                    () => produto.ProdutoAdicionalCategoriaId,
                    () => produto.DescontoMaximoPercentual,
                    () => produto.EstoqueAtual));
            }

            if (produto == null)
                throw new InvalidOperationException($"Produto '{produtoId}' inválido.");

            var operador = AppConfig.Ambiente.Operador;

            var vendedor = operador.Vendedor;

            decimal quantidadeResult, precoAdicionalTotal, descontoRemovedorTotal, precoModificadorTotal;
            string observacao;
            IList<AtendimentoMesaItemAdicional> atendimentoMesaItemAdicionalList;


            // Direct path: a positive quantity skips the dialog, so no adicionais, observation or
            // price changes apply and the table price is kept.
            if (quantidade != null && quantidade > 0)
            {
                quantidadeResult = (decimal)quantidade;
                precoAdicionalTotal = 0;
                descontoRemovedorTotal = 0;
                precoModificadorTotal = 0;
                observacao = null;
                atendimentoMesaItemAdicionalList = null;
            }
            //Atendimento de Pedido
            else if (FrmAtendimentoMesaIncluiItem.IncluirItem(owner, comanda, vendedor, produto, imagem, out quantidadeResult, out decimal precoFinal,
                out precoAdicionalTotal, out descontoRemovedorTotal, out precoModificadorTotal, out vendedor, out observacao, out atendimentoMesaItemAdicionalList) && quantidadeResult > 0)
            {
                // The dialog path may change the quantity, the price and the vendedor. Its final
                // price overwrites PrecoTabela so the item below is priced with it. Cancelling, or
                // choosing zero, returns an empty list.
                produto.PrecoTabela = precoFinal;
            }
            else
            {
                return new EfetuaPedidoMesaBusinessArgs[0];
            }
            // Checked after the dialog, because the dialog can replace the vendedor.
            if (vendedor == null)
                throw new InvalidOperationException($"Operador '{operador.Id}' ({operador.DefaultText}) não contém vendedor padrão.");

            var efetuaPedidoMesaBusinessArgsList = new List<EfetuaPedidoMesaBusinessArgs>();

            // One args object per split quantity. The list overload of
            // EfetuarAtendimentoPedidoNoSistemaGestor later sends each one separately.
            foreach (var quantidadeResultItem in GetQuantidade(quantidadeResult))
            {
                var produtoPedidoArgsList = new List<ProdutoPedidoArgs>();

                if (!produto.IsKit)
                {
                    produtoPedidoArgsList.Add(new ProdutoPedidoArgs
                    {
                        Produto = produto,
                        Quantidade = quantidadeResultItem,
                        PrecoVenda = produto.PrecoTabela,
                        Observacao = observacao,
                        PrecoAdicionalTotal = precoAdicionalTotal,
                        DescontoRemovedorTotal = descontoRemovedorTotal,
                        PrecoModificadorTotal = precoModificadorTotal,
                        AtendimentoMesaItemAdicionalList = atendimentoMesaItemAdicionalList
                    });
                }
                //Item principal do Kit
                else
                {
                    // A kit is replaced by its components. Each is loaded with the same price
                    // table, marked with '*' in its description, priced from the kit item and
                    // linked back through ProdutoPrincipalId. Example: a kit of A×3 and B×1
                    // ordered at quantity 2 with individual launching gives two args, each with A
                    // 3 and B 1; without it, one args with A 6 and B 2.
                    using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                    {
                        var itensKitList = ProdutoBusiness.GetAllProdutoKiCollection(manager, produto.Id);

                        // A kit without components aborts the whole generation.
                        if (itensKitList.Count == 0)
                            throw new InvalidOperationException($"Produto '{produto.Id}' ({produto.DefaultText}) é Kit, porém não contém seus respectivos itens.");

                        //Itens do Kit
                        foreach (var item in itensKitList)
                        {
                            var produtoKitVW = ProdutoBusiness.GetProdutoByCodigo(manager, item.ProdutoId, tabelaPrecoId);

                            if (produtoKitVW == null)
                                throw new InvalidOperationException($"Produto Kit '{item.ProdutoId}' inválido.");

                            produtoKitVW.Descricao += "*";

                            produtoPedidoArgsList.Add(new ProdutoPedidoArgs
                            {
                                Produto = produtoKitVW,
                                Quantidade = quantidadeResultItem * item.Quantidade,
                                PrecoVenda = item.PrecoVenda,
                                Observacao = observacao,
                                ProdutoPrincipalId = produto.Id
                            });
                        }
                    }
                }

                // The atendimento id is null when the comanda has no atendimento locally; the
                // location id is null when none was given.
                double? atendimentoId = atendimento?.Id;
                double? localizacaoId = localizacao?.Id;

                var efetuaPedidoMesaBusinessArgs = new EfetuaPedidoMesaBusinessArgs();

                if (efetuaPedidoMesaBusinessArgs.AtendimentoMesa == null)
                {
                    efetuaPedidoMesaBusinessArgs.AtendimentoMesa = new AtendimentoMesa
                    {
                        AtendimentoId = atendimentoId,
                        ComandaId = comanda.Id,
                        LocalizacaoComandaId = localizacaoId,
                        VendedorId = vendedor.Id,
                        OperadorId = operador.Id,
                        PontoVendaId = AppConfig.Venda.PontoVendaPadraoId == null ? null : (double?)AppConfig.Venda.PontoVendaPadraoId.Value,
                    };
                }

                for (var i = 0; i < produtoPedidoArgsList.Count; i++)
                {
                    var produtoPedidoArgs = produtoPedidoArgsList[i];

                    // Every line, kit components included, must have a positive price. Zero or a
                    // negative price aborts the whole generation.
                    if (produtoPedidoArgs.PrecoVenda <= decimal.Zero)
                        throw new InvalidOperationException($"Produto '{produtoPedidoArgs.Produto.Id}' ({produtoPedidoArgs.Produto.DefaultText}) não contém preço de venda.");

                    var atendimentoMesaItem = new AtendimentoMesaItem
                    {
                        ProdutoId = produtoPedidoArgs.Produto.Id,
                        ProdutoEan = produtoPedidoArgs.Produto.Ean,
                        ProdutoDescricao = produtoPedidoArgs.Produto.Descricao,
                        TabelaPrecoId = tabelaPrecoId,
                        Quantidade = produtoPedidoArgs.Quantidade,
                        PrecoUnitario = produtoPedidoArgs.PrecoVenda,
                        ProdutoPrincipalId = produtoPedidoArgs.ProdutoPrincipalId,
                        Observacao = produtoPedidoArgs.Observacao,
                        AtendimentoMesaItemAdicionais = produtoPedidoArgs.AtendimentoMesaItemAdicionalList
                    };

                    // Items are keyed by their position in the list.
                    // EfetuarAtendimentoPedidoNoSistemaGestor later sends the Values of this
                    // collection as AtendimentoMesaItens.
                    efetuaPedidoMesaBusinessArgs.Add(i, atendimentoMesaItem);
                }

                efetuaPedidoMesaBusinessArgsList.Add(efetuaPedidoMesaBusinessArgs);
            }

            return efetuaPedidoMesaBusinessArgsList;
        }

        private static bool AutenticarSupervisorCancelamentoItem(IWin32Window owner, string extra)
        {
            // Item cancellation demands the CancelarAtendimentoGourmetItem credential, which the
            // general AutenticarSupervisor overloads do not pass.
            return FrmAutenticaPessoa.AutenticarSupervisor(owner, "Atendimento", extra, SupervisorCredencialEnum.CancelarAtendimentoGourmetItem);
        }

        #endregion
        #region RunTask

        /// <summary>
        /// Each task helper shows msg while BackgroundWorkerHelper runs the function, always with
        /// the same 0.01 argument. The ownerless overload uses the main form.
        /// </summary>
        private static T RunTask<T>(IWin32Window owner, string msg, Func<T> function) => BackgroundWorkerHelper.RunTask(owner, msg, function, 0.01);

        private static T RunTask<T>(string msg, Func<T> function) => RunTask(PDV.Sistema.Global.FrmMain, msg, function);

        /// <summary>
        /// Action variant with the same message and argument, for work that returns nothing.
        /// </summary>
        private static void RunTask(IWin32Window owner, string msg, Action action) => BackgroundWorkerHelper.RunTask(owner, msg, action, 0.01);
        #endregion
    }
}
