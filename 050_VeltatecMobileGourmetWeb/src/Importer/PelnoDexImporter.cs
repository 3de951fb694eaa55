/*
 * Adapts the gourmet web-service operations for table and comanda service to the PelnoDex data
 * model. Each override first calls the base Importer method to get a WsResult, then opens an
 * entity manager for PelnoDexEntity and starts a transaction. It finds or loads entities through
 * GourmetBusiness and EntityUtils and saves only the changed properties. It commits and then fills
 * the result. Any exception rolls the transaction back and stores a message from GetErrorMetodo in
 * Erro. Printing through ImprimirComandaPendenteDelegate starts only after the commit, so the data
 * it receives is already saved.
 */
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Web.Services.Lib;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Domain.Enums.Atendimento.Comanda;
using System;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using System.Threading;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Mobile.Gourmet.Web.Extensions;
using static Veltatec.Data.EntityManagerHelper;

namespace Veltatec.Mobile.Gourmet.Web.Importer
{
    /// <summary>
    /// Each override keeps the base method's signature, so callers of Importer reach this data
    /// model without changes.
    /// </summary>
    public class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Adds a quantity of one product packaging to the comanda's order. An empty CPF, or a zero
        /// pontoVendaId or localizacaoId, means that value is left out. On success Result holds the
        /// atendimento id, Count is 1 and Extra holds the Sucesso code. On failure Count is ComErro
        /// and Extra holds a reason code or message.
        /// </summary>
        public override WsResult GravarAtendimentoItem(double empresaId, double vendedorId, double comandaId, double produtoEmbalagemId, decimal quantidade, bool isFinalizarPedido, double localizacaoId, double pontoVendaId, string cpf, string observacao, byte[] atendimentoAdicionalListZipped = null)
        {
            // The base result is reused as the return value, and its Result, Count, Extra and Erro
            // are overwritten below as needed.
            var result = base.GravarAtendimentoItem(empresaId: empresaId, vendedorId: vendedorId, comandaId: comandaId, produtoEmbalagemId: produtoEmbalagemId, quantidade: quantidade, isFinalizarPedido: isFinalizarPedido, localizacaoId: localizacaoId, pontoVendaId: pontoVendaId, cpf: cpf, observacao: observacao, atendimentoAdicionalListZipped: atendimentoAdicionalListZipped);

            // The add-on list arrives compressed and is unpacked here, before the transaction
            // starts; it is converted to VO objects further down.
            var atendimentoAdicionalList = Decompress<IList<Shared.Models.Operacoes.Atendimento.AtendimentoItemAdicionalDto>>(atendimentoAdicionalListZipped);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // All lookups and the insert share this transaction, so any throw below
                    // reaches the catch and undoes everything written so far.
                    _entityManager.BeginTransaction();
                    ClienteVO cliente = null;
                    // A CPF with no matching client stores the CpfInvalido code in Extra before
                    // throwing. The catch does not touch Extra, so the caller can tell this case
                    // from other errors.
                    if (!string.IsNullOrEmpty(cpf))
                    {
                        cliente = GourmetBusiness.GetClientePorCpf(_entityManager, cpf);
                        if (cliente == null)
                        {
                            result.Extra = ((int)Enums.Extra.AtendimentoItem.CpfInvalido).ToString();
                            throw new Exception("Não existe cliente com o CPF informado");
                        }
                            
                    }
                    var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                    PontoVendaVO pontoVenda = null;
                    // A point of sale is looked up only for a nonzero id. An unknown id puts a
                    // readable message in Extra, not a numeric code.
                    if (pontoVendaId != 0)
                    {
                        pontoVenda = GourmetBusiness.GetPontoVenda(_entityManager, pontoVendaId);
                        if (pontoVenda == null)
                        {
                            result.Extra = $"Não há ponto de venda com o código {pontoVendaId}";
                            throw new Exception("Ponto de venda inexistente");
                        }
                    }
                    else
                        pontoVenda = null;
                    LocalizacaoComandaVO localizacaoComanda = null;
                    // The location is searched by id and by empresa together. A location from
                    // another empresa therefore comes back null and is rejected. Only Id, Numero
                    // and Descricao are loaded.
                    if (localizacaoId != 0)
                    {
                        localizacaoComanda = new LocalizacaoComandaVO();
                        localizacaoComanda = EntityUtils.GetEntityByCriteria<LocalizacaoComandaVO>(_entityManager, localizacaoComanda,
                                                                                                   ExpressionList.New(() => localizacaoComanda.Id, () => localizacaoComanda.Numero, () => localizacaoComanda.Descricao),
                                                                                                   DetachedCriteria.New(() => localizacaoComanda.Id == localizacaoId, () => localizacaoComanda.Empresa.Id == empresaId));
                        if (localizacaoComanda == null)
                        {
                            result.Extra = $"Não há localização com o código {localizacaoId}";
                            throw new Exception("Localização inexistente");
                        }
                    }
                    var atendimentoItemAdicionalList = atendimentoAdicionalList.ToAtendimentoItemAdicionalVoList();

                    // Returns a tuple. Item1 carries the atendimento, the mesa order and the
                    // default printer. Item2 is a message and Item3 is an exception, both filled
                    // when the insert fails.
                    var incluirItemResult = GourmetBusiness.IncluirAtedimentoItem(_entityManager, empresa, vendedorId, comandaId, produtoEmbalagemId, quantidade,
                                                                                  isFinalizarPedido, cliente, observacao, pontoVenda, localizacaoComanda, atendimentoItemAdicionalList);
                    // A failure reported in the tuple is turned into a throw, so the catch below
                    // rolls back and sets Count like any other error, while Extra keeps Item2.
                    if (incluirItemResult.Item3 != null)
                    {
                        result.Extra = incluirItemResult.Item2;
                        throw incluirItemResult.Item3;
                    }

                    // The commit comes before printing starts, so a printing problem cannot undo
                    // the saved item.
                    _entityManager.CommitTransaction();

                    var incluirItemResult_ = incluirItemResult.Item1;
                    // Printing starts only when the order is being finalized, a default printer
                    // came back and a print delegate is set.
                    if (isFinalizarPedido && incluirItemResult_.ImpressoraPadrao != null && ImprimirComandaPendenteDelegate != null)
                    {
                        // The print runs on its own thread, so the response does not wait for the
                        // printer. The captured values were taken from Item1 before the thread
                        // starts.
                        var thread = new Thread(() => ImprimirComandaPendenteDelegate(empresa, incluirItemResult_.ImpressoraPadrao, incluirItemResult_.Atendimento, incluirItemResult_.AtendimentoMesaPedido, ImpressaoComandaTipoEnum.Automatica));
                        thread.Start();
                    }

                    result.Result = incluirItemResult_.Atendimento.Id;
                    result.Count = 1;
                    result.Extra = ((int)Enums.Extra.AtendimentoItem.Sucesso).ToString();
                }
                catch (Exception ex)
                {
                    // Extra is left as it was set before the throw, for example the CpfInvalido
                    // code or the point-of-sale message.
                    _entityManager.RollbackTransaction();
                    result.Erro = GetErrorMetodo("GravarAtendimentoItem", ex.Message);
                    result.Count = (int)Enums.Count.ComErro;
                }
            }
            return result;
        }

        /// <summary>
        /// Cancels the comanda's current mesa order. Every item is marked cancelled and logged, and
        /// the order records who cancelled it and when. If the atendimento has no other order left
        /// that is not cancelled, the atendimento is cancelled too. Totals are recalculated in
        /// every case.
        /// </summary>
        public override WsResult CancelarAtendimentoMesa(double empresaId, double vendedorId, double atendimentoId, double comandaId)
        {
            var result = base.CancelarAtendimentoMesa(empresaId: empresaId, vendedorId: vendedorId, atendimentoId: atendimentoId, comandaId: comandaId);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    _entityManager.BeginTransaction();

                    var comanda = EntityUtils.NewLoaded<ComandaVO>(comandaId);
                    var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                    // The logged-in user comes from the empresa and vendedor pair and is written
                    // to the cancellation fields and item logs.
                    var usuario = GourmetBusiness.GetUsuarioLogado(_entityManager, empresaId, vendedorId);
                    var vendedor = EntityUtils.NewLoaded<VendedorVO>(vendedorId);

                    // The atendimento is found through the comanda. atendimentoId is used only in
                    // the later query that counts the remaining orders.
                    var atendimento = GourmetBusiness.GetAtendimento(_entityManager, empresa, usuario, vendedor, comanda);

                    // Early returns build a fresh WsResult holding only Erro, so fields set by the
                    // base call are not returned.
                    if (atendimento == null) return MakeErrorResult("Atendimento inválido.");
                    
                    // isGerarSeNaoExistir is false, so a missing order gives null rather than a
                    // new one.
                    var atendimentoMesaPedido = GourmetBusiness.GetAtendimentoMesaPedido(_entityManager, empresa, usuario, vendedor, atendimento, null, false, isGerarSeNaoExistir: false);
                    if (atendimentoMesaPedido == null) return MakeErrorResult("Pedido inválido.");

                    var atendimentoItemList = GourmetBusiness.GetAtendimentoItems(_entityManager, atendimentoMesaPedido);
                    foreach (var atendimentoItem in atendimentoItemList)
                    {
                        // Only Estado is written for each item, and each change gets a
                        // Cancelamento log entry.
                        atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;
                        _entityManager.Save(atendimentoItem, () => atendimentoItem.Estado);
                        AtendimentoBusiness.GerarLogItem(_entityManager, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento, false);
                    }

                    atendimentoMesaPedido.UsuarioCancelamento = usuario;
                    atendimentoMesaPedido.DataCancelamento = DateTime.Now;
                    atendimentoMesaPedido.IsCancelado = true;
                    _entityManager.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.UsuarioCancelamento, () => atendimentoMesaPedido.DataCancelamento, () => atendimentoMesaPedido.IsCancelado);

                    var atendimentoMesaPedidoVO = new AtendimentoMesaPedidoVO();
                    // This query runs after the order above was saved as cancelled. It lists the
                    // orders of this atendimento and empresa that are not cancelled, while the
                    // atendimento is still Aberto. Example: with two orders, cancelling one leaves
                    // one row, so the atendimento stays open.
                    var atendimentoMesaPedidoList = _entityManager.GetAll(atendimentoMesaPedidoVO,
                                                      ExpressionList.New(() => atendimentoMesaPedidoVO.Id),
                                                      DetachedCriteria.New(() => atendimentoMesaPedidoVO.Atendimento.Id == atendimentoId,
                                                                           () => atendimentoMesaPedidoVO.Atendimento.Empresa.Id == empresaId,
                                                                           () => (int)atendimentoMesaPedidoVO.Atendimento.Estado == (int)AtendimentoEstadoEnum.Aberto,
                                                                           () => atendimentoMesaPedidoVO.IsCancelado != true));
                    // Zero rows means no order remains active, so the atendimento itself gets the
                    // cancelled state, a timestamp and the user.
                    if (atendimentoMesaPedidoList.Count == 0)
                    {
                        atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
                        atendimento.DataHoraCancelamento = DateTime.Now;
                        atendimento.UsuarioCancelamento = usuario;
                        _entityManager.Save(atendimento, () => atendimento.Estado, () => atendimento.DataHoraCancelamento, () => atendimento.UsuarioCancelamento);
                    }

                    // Totals are recalculated even when the atendimento was cancelled just above.
                    GourmetBusiness.CalcularTotaisAtendimento(_entityManager, atendimento, atendimentoMesaPedido);

                    _entityManager.CommitTransaction();

                    result.Count = 1;
                }
                catch (Exception ex)
                {
                    _entityManager.RollbackTransaction();
                    result.Erro = GetErrorMetodo("CancelarAtendimentoMesa", ex.Message);
                    result.Count = (int)Enums.Count.ComErro;
                }
            }

            return result;
        }

        /// <summary>
        /// Cancels one item of an atendimento and recalculates its totals. An item already
        /// cancelled is reported as success without writing anything.
        /// </summary>
        public override WsResult CancelarAtendimentoItem(double empresaId, double vendedorId, double atendimentoId, double atendimentoItemId)
        {
            var result = base.CancelarAtendimentoItem(empresaId: empresaId, vendedorId: vendedorId, atendimentoId: atendimentoId, atendimentoItemId: atendimentoItemId);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    _entityManager.BeginTransaction();

                    var vendedor = EntityUtils.NewLoaded<VendedorVO>(vendedorId);
                    var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                    var usuario = GourmetBusiness.GetUsuarioLogado(_entityManager, empresaId, vendedorId);

                    // The item is fetched by both atendimento id and item id. Its Atendimento
                    // reference supplies the atendimento used for totals.
                    var atendimentoItem = GourmetBusiness.GetAtendimentoItem(_entityManager, atendimentoId, atendimentoItemId);

                    var atendimento = atendimentoItem.Atendimento;
                    if (atendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado)
                    {
                        // Items with an AtendimentoKit go to CancelarItensKit with the empresa and
                        // user. Other items are cancelled and logged here.
                        if (atendimentoItem.AtendimentoKit != null)
                        {
                            GourmetBusiness.CancelarItensKit(_entityManager, empresa, usuario, atendimentoItem);
                        }
                        else
                        {
                            atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;
                            _entityManager.Save(atendimentoItem, () => atendimentoItem.Estado);
                            AtendimentoBusiness.GerarLogItem(_entityManager, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento, false);
                        }

                        // The open order is needed only for the totals. If there is none, an error
                        // result is returned after the item change.
                        var atendimentoMesaPedido = GourmetBusiness.GetAtendimentoMesaPedido(_entityManager, empresa, usuario, vendedor, atendimento, null, false, isGerarSeNaoExistir: false);
                        if (atendimentoMesaPedido == null) return MakeErrorResult("Não existe pedido aberto para este atendimento.");
                        GourmetBusiness.CalcularTotaisAtendimento(_entityManager, atendimento, atendimentoMesaPedido);


                        // The commit sits inside the branch, so the already-cancelled path never
                        // commits.
                        _entityManager.CommitTransaction();
                    }
                    result.Count = 1;
                }
                catch (Exception ex)
                {
                    _entityManager.RollbackTransaction();
                    result.Erro = GetErrorMetodo("CancelarAtendimentoItem", ex.Message);
                    result.Count = (int)Enums.Count.ComErro;
                }
            }

            return result;
        }

        /// <summary>
        /// Marks the comanda's open order as sent and sets its items to Valido. It then
        /// recalculates totals and records a comanda print. After the commit it calls the print
        /// delegate directly. Result holds the atendimento id, and Count is not set on either path.
        /// </summary>
        public override WsResult EnviarAtendimentoMesa(double empresaId, double vendedorId, double atendimentoId, double comandaId)
        {
            var result = base.EnviarAtendimentoMesa(empresaId: empresaId, vendedorId: vendedorId, atendimentoId: atendimentoId, comandaId: comandaId);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    _entityManager.BeginTransaction();

                    var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                    var vendedor = EntityUtils.NewLoaded<VendedorVO>(vendedorId);
                    var usuario = GourmetBusiness.GetUsuarioLogado(_entityManager, empresaId, vendedorId);
                    // The comanda is built in memory with its primary key taken from comandaId and
                    // its Empresa set, so GetAtendimento can match on both.
                    var comanda = new ComandaVO();
                    Veltatec.Data.Framework.Util.ManagedEntityUtils.SetPrimaryKey(comanda, comandaId.ToString());
                    comanda.Empresa = empresa;

                    var atendimento = GourmetBusiness.GetAtendimento(_entityManager, empresa, usuario, vendedor, comanda);
                    if (atendimento == null)
                        return MakeErrorResult("Não existe atendimento aberto para esta comanda.");

                    var atendimentoMesaPedido = GourmetBusiness.GetAtendimentoMesaPedido(_entityManager, empresa, usuario, vendedor, atendimento, null, false, isGerarSeNaoExistir: false);
                    if (atendimentoMesaPedido == null)
                        return MakeErrorResult("Não existe comanda aberta para este atendimento.");

                    atendimentoMesaPedido.DataEnvio = DateTime.Now;
                    atendimentoMesaPedido.IsEnviado = true;
                    // Item states change before the order's DataEnvio and IsEnviado are saved, all
                    // within the same transaction.
                    GourmetBusiness.AlterarEstadoAtendimentoItens(_entityManager, atendimentoMesaPedido, AtendimentoItemEstadoEnum.Valido);
                    _entityManager.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.DataEnvio, () => atendimentoMesaPedido.IsEnviado);

                    GourmetBusiness.CalcularTotaisAtendimento(_entityManager, atendimento, atendimentoMesaPedido);

                    // GravarImpressaoComanda gives the printer for this order. The null check
                    // below also covers a null return.
                    ImpressoraComandaVO impressoraComanda = null;
                    if (atendimentoMesaPedido.IsEnviado)
                    {
                        impressoraComanda = GourmetBusiness.GravarImpressaoComanda(_entityManager, usuario, atendimentoMesaPedido);
                    }
                    _entityManager.CommitTransaction();

                    if (impressoraComanda != null && ImprimirComandaPendenteDelegate != null)
                    {
                        // Unlike in GravarAtendimentoItem, this print runs on the request thread,
                        // so the response waits for it.
                        ImprimirComandaPendenteDelegate(empresa, impressoraComanda, atendimento, atendimentoMesaPedido, ImpressaoComandaTipoEnum.Automatica);
                    }

                    result.Result = atendimento.Id;
                }
                catch (Exception ex)
                {
                    _entityManager.RollbackTransaction();
                    result.Erro = GetErrorMetodo("EnviarAtendimentoMesa", ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets IsBloqueado on the comanda with this id in this empresa. Result is the value
        /// returned by Save.
        /// </summary>
        public override WsResult BloquearComanda(double empresaId, double vendedorId, double comandaId)
        {
            var result = base.BloquearComanda(empresaId: empresaId, vendedorId: vendedorId, comandaId: comandaId);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    _entityManager.BeginTransaction();

                    var comanda = new ComandaVO();
                    // Only Id is loaded, and the empresa filter keeps another empresa's comanda
                    // with the same id out.
                    comanda = EntityUtils.GetEntityByCriteria<ComandaVO>(_entityManager, comanda, ExpressionList.New(() => comanda.Id),
                                                                         DetachedCriteria.New(() => comanda.Id == comandaId, () => comanda.Empresa.Id == empresaId));

                    comanda.IsBloqueado = true;

                    var retorno = _entityManager.Save(comanda, () => comanda.IsBloqueado);

                    _entityManager.CommitTransaction();

                    result.Result = retorno;
                }
                catch (Exception ex)
                {
                    _entityManager.RollbackTransaction();
                    // This uses the Exception overload, which keeps only ex.Message.
                    result.Erro = GetErrorMetodo("BloquearComanda", ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets or clears the location of an atendimento. A localizacaoId of 0 leaves the location
        /// null, which clears it. An atendimentoId of 0, or an unknown one, skips the update with
        /// no error. Result is the compressed location, or the compressed null when it was cleared.
        /// </summary>
        public override WsResult SetLocalizacaoComanda(double empresaId, double atendimentoId, double localizacaoId)
        {
            var result = base.SetLocalizacaoComanda(empresaId: empresaId, atendimentoId: atendimentoId, localizacaoId: localizacaoId);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    _entityManager.BeginTransaction();

                    LocalizacaoComandaVO localizacao = null;
                    if (localizacaoId != 0)
                    {
                        localizacao = new LocalizacaoComandaVO();
                        localizacao = EntityUtils.GetEntityByCriteria<LocalizacaoComandaVO>(_entityManager, localizacao,
                                                                                            ExpressionList.New(() => localizacao.Id, () => localizacao.Numero, () => localizacao.Descricao),
                                                                                            DetachedCriteria.New(() => localizacao.Id == localizacaoId, () => localizacao.Empresa.Id == empresaId));
                        if (localizacao == null)
                        {
                            // Nothing has been written yet at this point, so committing before the
                            // error return saves nothing.
                            _entityManager.CommitTransaction();
                            return MakeErrorResult($"Localização '{localizacaoId}' inválida.");
                        }
                    }

                    if (atendimentoId != 0)
                    {
                        var atendimento = new AtendimentoVO();
                        atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(_entityManager, atendimento, ExpressionList.New(() => atendimento.Id),
                                                                                     DetachedCriteria.New(() => atendimento.Id == atendimentoId, () => atendimento.Empresa.Id == empresaId));
                        if (atendimento != null)
                        {
                            // Only LocalizacaoComanda is saved; the atendimento was loaded with Id
                            // alone.
                            atendimento.LocalizacaoComanda = localizacao;
                            _entityManager.Save(atendimento, () => atendimento.LocalizacaoComanda);
                        }
                    }

                    _entityManager.CommitTransaction();

                    // The location sent back holds only the Id, Numero and Descricao loaded above.
                    result.Result = Compress(localizacao);
                }
                catch (Exception ex)
                {
                    _entityManager.RollbackTransaction();
                    result.Erro = GetErrorMetodo("SetLocalizacaoComanda", ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Stores free text in the Comprador field of the atendimento with this id in this empresa.
        /// Result is the value returned by Save, and an unknown id gives an error result.
        /// </summary>
        public override WsResult InformarCompradorDescricaoAtendimento(double empresaId, double atendimentoId, string comprador)
        {
            var result = base.InformarCompradorDescricaoAtendimento(empresaId: empresaId, atendimentoId: atendimentoId, comprador: comprador);

            using (var _entityManager = CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    _entityManager.BeginTransaction();

                    var atendimento = new AtendimentoVO();
                    atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(_entityManager, atendimento, ExpressionList.New(() => atendimento.Id),
                                                                                 DetachedCriteria.New(() => atendimento.Id == atendimentoId, () => atendimento.Empresa.Id == empresaId));
                    if (atendimento == null)
                    {
                        // The transaction has no writes yet, so the commit here only closes it
                        // before the error return.
                        _entityManager.CommitTransaction();
                        return MakeErrorResult($"Atendimento '{atendimentoId}' inválido.");
                    }
                    atendimento.Comprador = comprador;

                    var retorno = _entityManager.Save(atendimento, () => atendimento.Comprador);

                    _entityManager.CommitTransaction();

                    result.Result = retorno;
                }
                catch (Exception ex)
                {
                    _entityManager.RollbackTransaction();
                    result.Erro = GetErrorMetodo("InformarCompradorDescricaoAtendimento", ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a new WsResult with only Erro set; Result, Count and Extra keep their default
        /// values.
        /// </summary>
        protected WsResult MakeErrorResult(string message)
        {
            var result = new WsResult();
            result.Erro = message;
            return result;
        }

        /// <summary>
        /// Example: GetErrorMetodo("BloquearComanda", "x") gives "WS (BloquearComanda)." followed
        /// by a newline and "x".
        /// </summary>
        protected String GetErrorMetodo(String methodName, String message)
        {
            return "WS (" + methodName + ").\n" + message;
        }

        /// <summary>
        /// Only the message is kept; the exception type, inner exceptions and stack trace are
        /// dropped.
        /// </summary>
        protected string GetErrorMetodo(string methodName, Exception ex) => GetErrorMetodo(methodName, ex.Message);
    }
}
