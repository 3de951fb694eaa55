/*
 * Declares the import operations of the web service, covering sales, service orders, cash
 * movements, register opening and closing, pre-sales, NF-e, vouchers, ticket calls and gourmet or
 * delivery service. Every method takes the company id first and returns a WsResult. Bulk data
 * arrives as zipped byte arrays, while many single-record changes pass plain ids. Several
 * ChecarSePode methods sit beside the operation on the same subject and take a similar payload.
 */
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Importer
{
    public interface IImporter
    {
        /// <summary>
        /// Takes the sales as a zipped serialized entity collection, and leaves unpacking and
        /// deserializing to the implementation.
        /// </summary>
        WsResult ImportarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult CancelarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        /// <summary>
        /// Takes a payload named as one zipped sale, unlike the collection taken by the import and
        /// cancel methods.
        /// </summary>
        WsResult ChecarSePodeCancelarVenda(int empresaId, byte[] zippedVenda);
        WsResult ChecarSePodeReenviarVenda(int empresaId, byte[] zippedVenda);

        WsResult ImportarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ChecarSePodeCancelarOrdemServico(int empresaId, byte[] zippedVenda);
        WsResult CancelarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ChecarSePodeReenviarOrdemServico(int empresaId, byte[] zippedVenda);

        WsResult ImportarSangrias(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ImportarSuprimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ImportarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult CancelarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ImportarRecargaCelular(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ImportarAfericoes(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        /// <summary>
        /// The payload is one zipped fueling model. No parameter here chooses between blocking and
        /// unblocking, so that must come from the payload.
        /// </summary>
        WsResult BloquearDesbloquearAbastecimento(int empresaId, byte[] zippedAbastecimentoMdl);

        WsResult ImportarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        WsResult ImportarEncerramentoRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection);
        /// <summary>
        /// Takes a single zipped entity, not a collection, unlike the opening and closing imports
        /// above.
        /// </summary>
        WsResult ChecarSePodeEfetuarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObject);

        WsResult IniciarPreVenda(int empresaId, byte[] zippedPrevendaInclusao);
        /// <summary>
        /// Cancels by id and passes the operator and a reason as plain values, with no zipped
        /// payload.
        /// </summary>
        WsResult CancelarPreVenda(int empresaId, double preVendaId, double operadorId, string motivo);
        /// <summary>
        /// Checks several pre-sales in one call through an array of ids.
        /// </summary>
        WsResult ChecarSePodeCancelarPreVendas(int empresaId, double[] preVendaIds);
        WsResult RetornarPreVendaParaBalcao(int empresaId, double preVendaId, double operadorId);
        WsResult ImportarPreVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection);

        /// <summary>
        /// Takes the CFOP id alongside the zipped sale.
        /// </summary>
        WsResult IniciarNFe(int empresaId, double cfopId, byte[] zippedVenda);
        /// <summary>
        /// Identifies the invoice by model and series, and the number is nullable, so callers may
        /// omit it.
        /// </summary>
        WsResult AbandonarNFe(int empresaId, string modelo, string serie, double? numero);
        WsResult ImportarNFe(int empresaId, byte[] zippedEntitySerializableObjectCollection);

        /// <summary>
        /// Pairs the zipped sale with a control id and two decimal amounts: the voucher value and
        /// the origin value.
        /// </summary>
        WsResult GerarVale(int empresaId, byte[] zippedVenda, string controleId, decimal valorVale, decimal valorOrigem);

        WsResult GerarChamadaSenhaAtendimento(int empresaId, byte[] zippedVenda);

        WsResult BloquearComanda(int empresaId, double comandaId);
        WsResult AlterarComanda(int empresaId, double atendimentoId, double comandaId);

        WsResult InformarLocalizacaoComanda(int empresaId, double atendimentoId, double localizacaoId);
        /// <summary>
        /// numeroIntegrantes accepts null, so the call can be made without a count.
        /// </summary>
        WsResult InformarNumeroIntegrantesAtendimentoGourmet(int empresaId, double atendimentoId, int? numeroIntegrantes);
        WsResult InformarCompradorOuDescricaoAtendimentoGourmet(int empresaId, double atendimentoId, string comprador);
        WsResult InformarObservacaoAtendimentoGourmet(int empresaId, double atendimentoId, string observacao);
        WsResult IdentificarConsumidorAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor);
        WsResult IdentificarConsumidorAtendimentoGourmetDelivery(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor);
        /// <summary>
        /// entregadorId is nullable, so the call can be made without a courier id.
        /// </summary>
        WsResult IdentificarEntregadorAtendimentoDelivery(int empresaId, double atendimentoId, double? entregadorId);
        WsResult EfetuarTransferenciaAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoTransferencia);

        WsResult EfetuarAtendimentoGourmetPedido(int empresaId, byte[] zippedAtendimentoItemInclusao);
        /// <summary>
        /// Both ids accept null, and the zipped item payload is passed alongside them.
        /// </summary>
        WsResult ChecarSePodeEnviarAtendimentoGourmetPedido(int empresaId, double? atendimentoId, double? atendimentoPedidoId, byte[] zippedAtendimentoItemInclusao);
        /// <summary>
        /// The two flags decide whether printouts and a ticket call are generated when the order is
        /// sent.
        /// </summary>
        WsResult EnviarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, bool isGerarImpressoes, bool isGerarChamadaSenha);
        WsResult CancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, double operadorId);
        WsResult CancelarAtendimentoGourmetItem(int empresaId, byte[] zippedAtendimentoItemCancelado);
        WsResult CancelarAtendimentoGourmet(int empresaId, double atendimentoId, double operadorId);
        WsResult ChecarSePodeCancelarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject);
        WsResult ChecarSePodeEncerrarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject);
        WsResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(int empresaId, string cpfCnpj);
        /// <summary>
        /// Returns a WsResult like the rest and takes a zipped list of packaging ids.
        /// </summary>
        WsResult IsGerarImpressaoAtendimentoGourmet(int empresaId, byte[] zippedProdutoEmbalagemIdList);
        WsResult ImportarRecebimentosAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObjectCollection);

        /// <summary>
        /// configId is nullable, and the description, IP and zipped parameter JSON travel with it.
        /// </summary>
        WsResult ImportarPdvParametros(int empresaId, int? configId, string descricao, string ip, byte[] zippedParametrosJson);
    }
}
