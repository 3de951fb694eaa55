/*
 * Wraps the back office's SOAP web methods for the point of sale as blocking calls built on
 * SoapHttpClientProtocol. Every method has the same shape. Its SoapHeader attribute attaches the
 * shared UserCredentialsValue, and its SoapDocumentMethod attribute gives the SOAP action (Ns
 * followed by the method name) and the namespace of the request and response. Its body hands the
 * arguments to Invoke, which serializes them, posts the request, waits for the reply and returns
 * the deserialized values, of which element 0 is the WsResult. Most payloads are zipped byte
 * arrays, which XmlSerializer sends as base64 text, while ids go as doubles and flags and texts as
 * plain elements. Apart from that header and the inherited connection settings, nothing is kept
 * between calls, so callers may call the methods in any order.
 */
using System.Web.Services;
using System.Web.Services.Protocols;

namespace PelnoDex.PDV.Data.Service
{
    /// <summary>
    /// SOAP client of the back office's PDVService.asmx (the PDV web server): one method per web
    /// method the sync classes call, each carrying the UserCredentials header.
    /// </summary>
    [WebServiceBinding(Name = "PDVServiceSoap", Namespace = Ns)]
    public class PDVService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every attribute below uses this value both as the prefix of the SOAPAction and as the
        /// XML namespace of the wrapper elements, so the action of ExportarVenda is this value
        /// followed by "ExportarVenda", and changing it changes every call at once.
        /// </summary>
        private const string Ns = "http://www.vendorsoft.example/";

        /// <summary>
        /// Each SoapHeader attribute names this property as a string, so renaming it breaks them
        /// all at run time. It starts as a new instance, so each call carries a header even if
        /// callers never replace it. All calls on one client read this same object, so changing its
        /// values affects every later call on that client.
        /// </summary>
        public UserCredentials UserCredentialsValue { get; set; } = new UserCredentials();

        /// <summary>
        /// The header direction is left at its default of In, so the credentials travel only in the
        /// request and nothing from the reply is written back into UserCredentialsValue.
        /// </summary>
        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarAberturaRegistradora", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarAberturaRegistradora(byte[] zippedEntitySerializableObjectCollection)
        {
            // Invoke looks up the method's metadata by this string, so it must equal the C# method
            // name, and the array must list the arguments in declaration order. A SOAP fault from
            // the server surfaces as a SoapException and a transport failure as a WebException,
            // both thrown to the caller.
            return (WsResult)Invoke("ExportarAberturaRegistradora", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarEncerramentoRegistradora", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarEncerramentoRegistradora(byte[] zippedEntitySerializableObjectCollection)
        {
            // Same single-argument shape as the opening. The zipped collection becomes one base64
            // element named after the parameter, because document-literal wrapped calls use
            // parameter names as element names.
            return (WsResult)Invoke("ExportarEncerramentoRegistradora", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeEfetuarAberturaRegistradora", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeEfetuarAberturaRegistradora(byte[] zippedEntitySerializableObject)
        {
            // Sends one zipped object rather than a collection, and whatever the server decides
            // reaches the caller only inside the returned WsResult.
            return (WsResult)Invoke("ChecarSePodeEfetuarAberturaRegistradora", new object[] { zippedEntitySerializableObject })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ImportarPdvParametros", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ImportarPdvParametros(int? configId, string descricao, string ip, byte[] zippedParametrosJson)
        {
            // Four arguments in this fixed order. configId is int?, so callers may leave it null,
            // while descricao and ip go as plain strings and only the last argument travels
            // zipped.
            return (WsResult)Invoke("ImportarPdvParametros", new object[] { configId, descricao, ip, zippedParametrosJson })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarVenda(byte[] zippedEntitySerializableObjectCollection)
        {
            // A zipped array is sent as base64 text, so the body grows to about four thirds of the
            // array's size; for example, 3,000 bytes become 4,000 characters.
            return (WsResult)Invoke("ExportarVenda", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarVenda(byte[] zippedEntitySerializableObjectCollection)
        {
            // Cancelling sales uses the same zipped-collection shape as exporting them; the two
            // differ only in the action name the server dispatches on.
            return (WsResult)Invoke("CancelarVenda", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeCancelarVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeCancelarVenda(byte[] zippedVenda)
        {
            // The element on the wire is named zippedVenda, so renaming the parameter changes the
            // request the server receives even though the C# signature still compiles.
            return (WsResult)Invoke("ChecarSePodeCancelarVenda", new object[] { zippedVenda })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeReenviarVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeReenviarVenda(byte[] zippedVenda)
        {
            // Same one-sale payload as the cancel check; only the action differs.
            return (WsResult)Invoke("ChecarSePodeReenviarVenda", new object[] { zippedVenda })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GerarChamadaSenhaAtendimento", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GerarChamadaSenhaAtendimento(byte[] zippedVenda)
        {
            return (WsResult)Invoke("GerarChamadaSenhaAtendimento", new object[] { zippedVenda })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarOrdemServico", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarOrdemServico(byte[] zippedEntitySerializableObjectCollection)
        {
            // Service orders travel in the same zipped-collection shape as sales.
            return (WsResult)Invoke("ExportarOrdemServico", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarOrdemServico", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarOrdemServico(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("CancelarOrdemServico", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeCancelarOrdemServico", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeCancelarOrdemServico(byte[] zippedVenda)
        {
            // Although this call targets a service order, the wire element is named zippedVenda
            // here too, and that name, not the kind of payload, is what the request carries.
            return (WsResult)Invoke("ChecarSePodeCancelarOrdemServico", new object[] { zippedVenda })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeReenviarOrdemServico", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeReenviarOrdemServico(byte[] zippedVenda)
        {
            return (WsResult)Invoke("ChecarSePodeReenviarOrdemServico", new object[] { zippedVenda })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GerarVale", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GerarVale(byte[] zippedVenda, string controleId, decimal valorVale, decimal valorOrigem)
        {
            // valorVale and valorOrigem are decimals, which XmlSerializer writes as xsd:decimal
            // text, so an amount such as 12.30 arrives as 12.30 without the binary rounding a
            // double would add. controleId goes as a plain string after the zipped sale.
            return (WsResult)Invoke("GerarVale", new object[] { zippedVenda, controleId, valorVale, valorOrigem })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "IniciarPreVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult IniciarPreVenda(byte[] zippedPrevendaInclusao)
        {
            // Only the zipped inclusion payload is sent and no pre-sale id is passed, so any id
            // the server assigns can reach the caller only through the WsResult.
            return (WsResult)Invoke("IniciarPreVenda", new object[] { zippedPrevendaInclusao })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarPreVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarPreVenda(double preVendaId, double operadorId, string motivo)
        {
            // Ids go as double, which is exact only up to 2^53; a larger integer id converted by
            // the caller, such as 9007199254740993, would arrive as 9007199254740992. motivo is
            // sent as plain text after both ids.
            return (WsResult)Invoke("CancelarPreVenda", new object[] { preVendaId, operadorId, motivo })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeCancelarPreVendas", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeCancelarPreVendas(double[] preVendaIds)
        {
            // The array becomes a sequence of double elements inside one wrapper, so checking
            // several pre-sales takes one round trip. An empty array still sends the wrapper, with
            // no items.
            return (WsResult)Invoke("ChecarSePodeCancelarPreVendas", new object[] { preVendaIds })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "RetornarPreVendaParaBalcao", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult RetornarPreVendaParaBalcao(double preVendaId, double operadorId)
        {
            return (WsResult)Invoke("RetornarPreVendaParaBalcao", new object[] { preVendaId, operadorId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarPreVenda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarPreVenda(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("ExportarPreVenda", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "IniciarNFe", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult IniciarNFe(double cfopId, byte[] zippedVenda)
        {
            // cfopId comes before the zipped sale both in the signature and in the Invoke array.
            // Changing the order in only one of them would hand Invoke a value of the wrong type
            // for a position, and serialization would fail.
            return (WsResult)Invoke("IniciarNFe", new object[] { cfopId, zippedVenda })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "AbandonarNFe", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult AbandonarNFe(string modelo, string serie, double? numero)
        {
            // modelo and serie are strings and numero is double?, so a caller without a number can
            // pass null.
            return (WsResult)Invoke("AbandonarNFe", new object[] { modelo, serie, numero })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarNFe", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarNFe(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("ExportarNFe", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GetAllAtendimentosGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GetAllAtendimentosGourmet()
        {
            // With no arguments, the request carries only the credentials header and an empty
            // wrapper element, but Invoke still needs the empty array.
            return (WsResult)Invoke("GetAllAtendimentosGourmet", new object[] {  })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GetAtendimentosGourmetMapa", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GetAtendimentosGourmetMapa(string filtro, bool isSomenteComanda, bool isSomenteLocalizacao)
        {
            // filtro, then the two flags in this order; the flags go as xsd:boolean true or false.
            return (WsResult)Invoke("GetAtendimentosGourmetMapa", new object[] { filtro, isSomenteComanda, isSomenteLocalizacao })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GetAtendimentosDeliveryMapa", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GetAtendimentosDeliveryMapa(string filtro, bool isSomenteSaiuEntrega)
        {
            return (WsResult)Invoke("GetAtendimentosDeliveryMapa", new object[] { filtro, isSomenteSaiuEntrega })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GetAtendimentoIdentificacaoConsumidorDelivery", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GetAtendimentoIdentificacaoConsumidorDelivery(double atendimentoId)
        {
            return (WsResult)Invoke("GetAtendimentoIdentificacaoConsumidorDelivery", new object[] { atendimentoId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GetAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GetAtendimentoGourmet(double atendimentoId)
        {
            return (WsResult)Invoke("GetAtendimentoGourmet", new object[] { atendimentoId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "GetAtendimentosGourmetPorComandas", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult GetAtendimentosGourmetPorComandas(double[] comandaIds)
        {
            // Several comandas are queried in one round trip, in the same way the pre-sale check
            // takes a double array.
            return (WsResult)Invoke("GetAtendimentosGourmetPorComandas", new object[] { comandaIds })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeEnviarAtendimentoGourmetPedido", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeEnviarAtendimentoGourmetPedido(double? atendimentoId, double? atendimentoPedidoId, byte[] zippedAtendimentoItemInclusao)
        {
            // Both ids are nullable doubles, so the caller may omit either one; the zipped item
            // payload always comes third.
            return (WsResult)Invoke("ChecarSePodeEnviarAtendimentoGourmetPedido", new object[] { atendimentoId, atendimentoPedidoId, zippedAtendimentoItemInclusao })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "EfetuarAtendimentoGourmetPedido", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult EfetuarAtendimentoGourmetPedido(byte[] zippedAtendimentoMesaInclusao)
        {
            return (WsResult)Invoke("EfetuarAtendimentoGourmetPedido", new object[] { zippedAtendimentoMesaInclusao })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "EfetuarAtendimentoGourmetPedidoFastFood", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult EfetuarAtendimentoGourmetPedidoFastFood(byte[] zippedAtendimentoMesaInclusao)
        {
            // Same payload type as EfetuarAtendimentoGourmetPedido. Only the action name separates
            // this variant, so the caller chooses the path by which method it calls.
            return (WsResult)Invoke("EfetuarAtendimentoGourmetPedidoFastFood", new object[] { zippedAtendimentoMesaInclusao })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "EnviarAtendimentoGourmetPedido", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult EnviarAtendimentoGourmetPedido(double atendimentoId, double atendimentoMesaPedidoId, bool isGerarImpressoes, bool isGerarChamadaSenha)
        {
            // Two doubles then two booleans, matched by position in that order.
            return (WsResult)Invoke("EnviarAtendimentoGourmetPedido", new object[] { atendimentoId, atendimentoMesaPedidoId, isGerarImpressoes, isGerarChamadaSenha })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarAtendimentoGourmetPedido", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarAtendimentoGourmetPedido(double atendimentoId, double atendimentoMesaPedidoId, double operadorId)
        {
            return (WsResult)Invoke("CancelarAtendimentoGourmetPedido", new object[] { atendimentoId, atendimentoMesaPedidoId, operadorId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarAtendimentoGourmetItem", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarAtendimentoGourmetItem(byte[] zippedAtendimentoMesaItemCancelado)
        {
            return (WsResult)Invoke("CancelarAtendimentoGourmetItem", new object[] { zippedAtendimentoMesaItemCancelado })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarAtendimentoGourmet(double atendimentoId, double operadorId)
        {
            return (WsResult)Invoke("CancelarAtendimentoGourmet", new object[] { atendimentoId, operadorId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "BloquearComanda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult BloquearComanda(double comandaId)
        {
            return (WsResult)Invoke("BloquearComanda", new object[] { comandaId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "AlterarComanda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult AlterarComanda(double atendimentoId, double comandaId)
        {
            return (WsResult)Invoke("AlterarComanda", new object[] { atendimentoId, comandaId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "InformarLocalizacaoComanda", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult InformarLocalizacaoComanda(double atendimentoId, double localizacaoId)
        {
            return (WsResult)Invoke("InformarLocalizacaoComanda", new object[] { atendimentoId, localizacaoId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "InformarNumeroIntegrantesAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult InformarNumeroIntegrantesAtendimentoGourmet(double atendimentoId, int? numeroIntegrantes)
        {
            // numeroIntegrantes is int?, so the count can be sent as null.
            return (WsResult)Invoke("InformarNumeroIntegrantesAtendimentoGourmet", new object[] { atendimentoId, numeroIntegrantes })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "InformarCompradorOuDescricaoAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult InformarCompradorOuDescricaoAtendimentoGourmet(double atendimentoId, string comprador)
        {
            return (WsResult)Invoke("InformarCompradorOuDescricaoAtendimentoGourmet", new object[] { atendimentoId, comprador })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "InformarObservacaoAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult InformarObservacaoAtendimentoGourmet(double atendimentoId, string observacao)
        {
            return (WsResult)Invoke("InformarObservacaoAtendimentoGourmet", new object[] { atendimentoId, observacao })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeCancelarAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeCancelarAtendimentoGourmet(byte[] zippedEntitySerializableObject)
        {
            return (WsResult)Invoke("ChecarSePodeCancelarAtendimentoGourmet", new object[] { zippedEntitySerializableObject })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSePodeEncerrarAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSePodeEncerrarAtendimentoGourmet(byte[] zippedEntitySerializableObject)
        {
            // Same single-object payload as the cancellation check above it; only the action
            // differs.
            return (WsResult)Invoke("ChecarSePodeEncerrarAtendimentoGourmet", new object[] { zippedEntitySerializableObject })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ChecarSeExisteAtendimentoGourmetPorCpfCnp", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(string cpfCnpj)
        {
            // The action and the Invoke string both spell the method
            // ChecarSeExisteAtendimentoGourmetPorCpfCnp, while the parameter is cpfCnpj. All of
            // these must stay as they are, because action and element names are matched as text.
            return (WsResult)Invoke("ChecarSeExisteAtendimentoGourmetPorCpfCnp", new object[] { cpfCnpj })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "IdentificarConsumidorAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult IdentificarConsumidorAtendimentoGourmet(byte[] zippedAtendimentoMesaIdenticaConsumidor)
        {
            return (WsResult)Invoke("IdentificarConsumidorAtendimentoGourmet", new object[] { zippedAtendimentoMesaIdenticaConsumidor })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "IdentificarConsumidorAtendimentoGourmetDelivery", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult IdentificarConsumidorAtendimentoGourmetDelivery(byte[] zippedAtendimentoIdentificaConsumidorDelivery)
        {
            return (WsResult)Invoke("IdentificarConsumidorAtendimentoGourmetDelivery", new object[] { zippedAtendimentoIdentificaConsumidorDelivery })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "IdentificarEntregadorAtendimentoDelivery", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult IdentificarEntregadorAtendimentoDelivery(double atendimentoId, double? entregadorId)
        {
            // entregadorId is double?, so the call can be made without a courier id.
            return (WsResult)Invoke("IdentificarEntregadorAtendimentoDelivery", new object[] { atendimentoId, entregadorId })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarRecebimentosAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarRecebimentosAtendimentoGourmet(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("ExportarRecebimentosAtendimentoGourmet", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "EfetuarTransferenciaAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult EfetuarTransferenciaAtendimentoGourmet(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("EfetuarTransferenciaAtendimentoGourmet", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "IsGerarImpressaoAtendimentoGourmet", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult IsGerarImpressaoAtendimentoGourmet(byte[] zippedProdutoEmbalagemIdList)
        {
            // Despite its Is prefix this is a remote call like the others, and the answer comes
            // inside the WsResult, not as a bool.
            return (WsResult)Invoke("IsGerarImpressaoAtendimentoGourmet", new object[] { zippedProdutoEmbalagemIdList })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarAfericoes", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarAfericoes(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("ExportarAfericoes", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "BloquearDesbloquearAbastecimento", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult BloquearDesbloquearAbastecimento(byte[] zippedAbastecimentoMdl)
        {
            return (WsResult)Invoke("BloquearDesbloquearAbastecimento", new object[] { zippedAbastecimentoMdl })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarSangrias", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarSangrias(byte[] zippedEntitySerializableObjectCollection)
        {
            // Sangrias and suprimentos each have their own action, but both use the same
            // zipped-collection shape.
            return (WsResult)Invoke("ExportarSangrias", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarSuprimentos", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarSuprimentos(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("ExportarSuprimentos", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarRecebimentos", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarRecebimentos(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("ExportarRecebimentos", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "CancelarRecebimentos", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult CancelarRecebimentos(byte[] zippedEntitySerializableObjectCollection)
        {
            return (WsResult)Invoke("CancelarRecebimentos", new object[] { zippedEntitySerializableObjectCollection })[0];
        }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod(Ns + "ExportarRecargaCelular", RequestNamespace = Ns, ResponseNamespace = Ns)]
        public WsResult ExportarRecargaCelular(byte[] zippedEntitySerializableObjectCollection)
        {
            // A new web method needs the same three matching names as this one, in the method, in
            // the SOAPAction suffix and in the Invoke string, plus the header attribute if the
            // call must carry credentials.
            return (WsResult)Invoke("ExportarRecargaCelular", new object[] { zippedEntitySerializableObjectCollection })[0];
        }
    }
}
