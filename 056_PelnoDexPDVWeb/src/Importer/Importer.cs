/*
 * Base importer that takes zipped payloads sent from the point of sale, decodes them and returns
 * the result inside a WsResult, turning any decoding exception into an error message instead of
 * throwing it. Payloads are decoded in one of two ways. Entity payloads are unzipped, read as an
 * EntitySerializableObject or a collection of them, and converted to PdvEntity instances. Typed
 * payloads go straight through Decompress<T>. Operations the base cannot handle throw
 * NotImplementedException until a subclass overrides them. The protected helpers serve subclasses:
 * NF-e signature stripping and state checks, payment lookups by composite key, text and COO-number
 * formatting, and EntidadesVendaPdv, which sorts a decoded entity list into typed buckets.
 */
using Veltatec.Api.Client.Dtos;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts;
using Veltatec.Integrator.Lib.Enums;
using Veltatec.NFe.Model.Enums;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using StringUtils = Veltatec.Base.Utils.StringUtils;

namespace PelnoDex.PDV.Web.Importer
{
    /// <summary>
    /// Every public operation is virtual, and each default only decodes its payload. A concrete
    /// importer overrides the operations it really processes, and can call the base version first
    /// to get the decoded entity or entity list.
    /// </summary>
    public abstract class Importer : IImporter
    {
        /// <summary>
        /// Shared error text for subclasses that reject data they cannot export; nothing in this
        /// class reads it.
        /// </summary>
        protected const string INFORMACAO_INVALIDA_EXPORTACAO = "Informação inválida para exportação.";

        // Services

        public virtual WsResult ImportarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The default ignores empresaId and returns the decoded entity list in Result, or the
            // exception message in Erro if the payload cannot be unzipped or deserialized.
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult CancelarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ChecarSePodeCancelarVenda(int empresaId, byte[] zippedVenda)
        {
            // Single-object variant: Result holds one PdvEntity instead of a list, so a caller
            // must cast according to the operation it called.
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult CancelarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ChecarSePodeReenviarVenda(int empresaId, byte[] zippedVenda)
        {
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult IniciarPreVenda(int empresaId, byte[] zippedPrevendaInclusao)
        {
            var wsResult = new WsResult();

            try
            {
                // Pre-sale payloads are not entity graphs: they decompress straight into a
                // PreVendaIncluisao. On failure only Erro is set, and Result keeps whatever a new
                // WsResult starts with.
                wsResult.Result = Decompress<PreVendaIncluisao>(zippedPrevendaInclusao);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult CancelarPreVenda(int empresaId, double preVendaId, double operadorId, string motivo)
        {
            return null;
        }

        public virtual WsResult ChecarSePodeCancelarPreVendas(int empresaId, double[] preVendaIds)
        {
            return null;
        }

        public virtual WsResult RetornarPreVendaParaBalcao(int empresaId, double preVendaId, double operadorId)
        {
            // Unsupported in the base. Calling it without an override raises
            // NotImplementedException with a message built from the method name; nameof keeps that
            // name correct if the method is renamed.
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(RetornarPreVendaParaBalcao)));
        }

        public virtual WsResult ImportarPreVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ImportarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ChecarSePodeCancelarOrdemServico(int empresaId, byte[] zippedVenda)
        {
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult ChecarSePodeReenviarOrdemServico(int empresaId, byte[] zippedVenda)
        {
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult GerarVale(int empresaId, byte[] zippedVenda, string controleId, decimal valorVale, decimal valorOrigem)
        {
            // Only the sale payload is decoded here. controleId, valorVale and valorOrigem are
            // left for an override to use.
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult IniciarNFe(int empresaId, double cfopId, byte[] zippedVenda)
        {
            // cfopId is not used by the default. The result is the decoded sale entity, the same
            // as ChecarSePodeCancelarVenda.
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult AbandonarNFe(int empresaId, string modelo, string serie, double? numero)
        {
            // Returns an empty result with no error and no decoding, so with the base behaviour
            // abandoning an NF-e always reports success.
            return new WsResult();
        }

        public virtual WsResult ImportarNFe(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult GerarChamadaSenhaAtendimento(int empresaId, byte[] zippedVenda)
        {
            return DeserializeSerializableObject(zippedVenda);
        }

        public virtual WsResult BloquearComanda(int empresaId, double comandaId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(BloquearComanda)));
        }

        public virtual WsResult AlterarComanda(int empresaId, double atendimentoId, double comandaId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(AlterarComanda)));
        }

        public virtual WsResult InformarLocalizacaoComanda(int empresaId, double atendimentoId, double localizacaoId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(InformarLocalizacaoComanda)));
        }

        public virtual WsResult InformarNumeroIntegrantesAtendimentoGourmet(int empresaId, double atendimentoId, int? numeroIntegrantes)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(InformarNumeroIntegrantesAtendimentoGourmet)));
        }

        public virtual WsResult InformarCompradorOuDescricaoAtendimentoGourmet(int empresaId, double atendimentoId, string comprador)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(InformarCompradorOuDescricaoAtendimentoGourmet)));
        }

        public virtual WsResult InformarObservacaoAtendimentoGourmet(int empresaId, double atendimentoId, string observacao)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(InformarObservacaoAtendimentoGourmet)));
        }

        public virtual WsResult IdentificarConsumidorAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor)
        {
            var wsResult = new WsResult();

            try
            {
                // The gourmet and delivery variants below differ only in the target type:
                // AtendimentoIdentificaConsumidorGourmet here,
                // AtendimentoIdentificaConsumidorDelivery in the next method.
                wsResult.Result = Decompress<AtendimentoIdentificaConsumidorGourmet>(zippedAtendimentoIdentificaConsumidor);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult IdentificarConsumidorAtendimentoGourmetDelivery(int empresaId, byte[] zippedAtendimentoIdentificaConsumidor)
        {
            var wsResult = new WsResult();

            try
            {
                wsResult.Result = Decompress<AtendimentoIdentificaConsumidorDelivery>(zippedAtendimentoIdentificaConsumidor);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult IdentificarEntregadorAtendimentoDelivery(int empresaId, double atendimentoId, double? entregadorId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(IdentificarEntregadorAtendimentoDelivery)));
        }

        public virtual WsResult EfetuarTransferenciaAtendimentoGourmet(int empresaId, byte[] zippedAtendimentoTransferencia)
        {
            var wsResult = new WsResult();

            try
            {
                // Table transfers decode to AtendimentoMesaTransferencia. A payload of a different
                // type surfaces as Erro text rather than an exception.
                wsResult.Result = Decompress<AtendimentoMesaTransferencia>(zippedAtendimentoTransferencia);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult EfetuarAtendimentoGourmetPedido(int empresaId, byte[] zippedAtendimentoItemInclusao)
        {
            var wsResult = new WsResult();

            try
            {
                wsResult.Result = Decompress<AtendimentoMesaItemInclusao>(zippedAtendimentoItemInclusao);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult ChecarSePodeEnviarAtendimentoGourmetPedido(int empresaId, double? atendimentoId, double? atendimentoPedidoId, byte[] zippedAtendimentoItemInclusao)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(ChecarSePodeEnviarAtendimentoGourmetPedido)));
        }

        public virtual WsResult EnviarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, bool isGerarImpressoes, bool isGerarChamadaSenha)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(EnviarAtendimentoGourmetPedido)));
        }

        public virtual WsResult CancelarAtendimentoGourmetPedido(int empresaId, double atendimentoId, double atendimentoPedidoId, double operadorId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(CancelarAtendimentoGourmetPedido)));
        }

        public virtual WsResult CancelarAtendimentoGourmetItem(int empresaId, byte[] zippedAtendimentoItemCancelado)
        {
            var wsResult = new WsResult();

            try
            {
                wsResult.Result = Decompress<AtendimentoMesaItemCancelado>(zippedAtendimentoItemCancelado);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult CancelarAtendimentoGourmet(int empresaId, double atendimentoId, double operadorId)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(CancelarAtendimentoGourmet)));
        }

        public virtual WsResult ChecarSePodeCancelarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(ChecarSePodeCancelarAtendimentoGourmet)));
        }

        public virtual WsResult ChecarSePodeEncerrarAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObject)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(ChecarSePodeEncerrarAtendimentoGourmet)));
        }

        public virtual WsResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(int empresaId, string cpfCnpj)
        {
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(ChecarSeExisteAtendimentoGourmetPorCpfCnp)));
        }

        public virtual WsResult ImportarRecebimentosAtendimentoGourmet(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult CancelarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            //O método deserialize o ZippedEntity e converte em EntitySerializableObject
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult IsGerarImpressaoAtendimentoGourmet(int empresaId, byte[] zippedProdutoEmbalagemIdList)
        {
            var wsResult = new WsResult();

            try
            {
                // The payload is a plain array of packaging ids, decoded as double[] to match the
                // double ids used throughout this interface.
                wsResult.Result = Decompress<double[]>(zippedProdutoEmbalagemIdList);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult GerarNovaSolicitacaoLiberacaoRemotaSupervisor(int empresaId, byte[] zippedLiberacaoRemotaSupervisorSolicitacao)
        {
            var wsResult = new WsResult();

            try
            {
                // Decodes to the API client DTO, not to a PDV entity, so callers receive
                // LiberacaoRemotaSupervisorDtoRequest in Result.
                wsResult.Result = Decompress<LiberacaoRemotaSupervisorDtoRequest>(zippedLiberacaoRemotaSupervisorSolicitacao);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        // WsCaixa Services

        public virtual WsResult ImportarSangrias(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // Cash-register operations, from here down, use the same collection pipeline as sales;
            // only an override tells them apart.
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ImportarSuprimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ImportarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ImportarEncerramentoRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ChecarSePodeEfetuarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObject)
        {
            // Checking whether a register may open decodes a single entity, unlike the opening
            // import itself, which decodes a collection.
            return DeserializeSerializableObject(zippedEntitySerializableObject);
        }

        // WsFinanceiro Services

        public virtual WsResult ImportarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult ImportarRecargaCelular(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        // WsPostoCombustivel Services

        public virtual WsResult ImportarAfericoes(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return DeserializeSerializableObjectCollection(zippedEntitySerializableObjectCollection);
        }

        public virtual WsResult BloquearDesbloquearAbastecimento(int empresaId, byte[] zippedAbastecimentoMdl)
        {
            var wsResult = new WsResult();

            try
            {
                // Locking and unlocking a fuelling decodes to AbastecimentoDto. configId-style
                // arguments do not apply here; only the payload matters.
                wsResult.Result = Decompress<AbastecimentoDto>(zippedAbastecimentoMdl);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        public virtual WsResult ImportarPdvParametros(int empresaId, int? configId, string descricao, string ip, byte[] zippedParametrosJson)
        {
            var wsResult = new WsResult();

            try
            {
                // Result is the unzipped payload itself, with no further deserialization.
                // configId, descricao and ip are not read by the default.
                wsResult.Result = CompressUtils.UnZip(zippedParametrosJson);
            }
            catch (Exception ex)
            {
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        // Métodos Auxiliares

        protected static WsResult DeserializeSerializableObjectCollection(byte[] zippedEntitySerializableObjectCollection)
        {
            // Central wrapper for collection payloads: it never throws, so every caller must check
            // Erro before using Result.
            var wsResult = new WsResult();

            try
            {
                wsResult.Result = SerializableObjectCollectionDeserialize(zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                // Result is cleared explicitly, so a failed call carries null whatever value
                // WsResult initialises Result with.
                wsResult.Result = null;
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        protected static WsResult DeserializeSerializableObject(byte[] zippedEntitySerializableObject)
        {
            var wsResult = new WsResult();

            try
            {
                // Same contract as the collection wrapper, but Result receives a single PdvEntity.
                wsResult.Result = SerializableObjectDeserialize(zippedEntitySerializableObject);
            }
            catch (Exception ex)
            {
                wsResult.Result = null;
                wsResult.Erro = ex.Message;
            }

            return wsResult;
        }

        protected static PdvEntity SerializableObjectDeserialize(byte[] zippedEntitySerializableObject)
        {
            // Three stages, each of which may throw: unzip the bytes, read them as an
            // EntitySerializableObject, then convert that to the runtime PdvEntity type. The
            // wrappers above turn any of these exceptions into Erro.
            var entityXml = CompressUtils.UnZip(zippedEntitySerializableObject);

            var entity = IntegratorUtils.Deserialize<EntitySerializableObject>(entityXml);

            var entityDeserialized = EntitySerializer.EntitySerializableObjectDeserialize<PdvEntity>(entity);

            return entityDeserialized;
        }

        private static IList<PdvEntity> SerializableObjectCollectionDeserialize(byte[] zippedEntitySerializableObjectCollection)
        {
            // Same three stages as SerializableObjectDeserialize, applied to a whole
            // EntitySerializableObjectCollection. The list order comes from EntitySerializer.
            var entityCollectionXml = CompressUtils.UnZip(zippedEntitySerializableObjectCollection);
            var entityCollection = IntegratorUtils.Deserialize<EntitySerializableObjectCollection>(entityCollectionXml);
            var entityCollectionDeserialized = EntitySerializer.EntitySerializableObjectCollectionDeserialize<PdvEntity>(entityCollection);
            return entityCollectionDeserialized;
        }

        protected static byte[] Compress<T>(T obj)
        {
            // Thin wrappers, so subclasses compress and decompress typed objects with the same
            // IntegratorUtils format the PDV uses.
            return IntegratorUtils.Compress(obj);
        }

        protected static T Decompress<T>(byte[] bytes)
        {
            return IntegratorUtils.Decompress<T>(bytes);
        }

        protected static bool ValidarXmlNFe(NfeVO nfe)
        {
            // Validation-only overload: it discards the signature-free XML and keeps just the
            // boolean.
            return ValidarXmlNFe(nfe, out _);
        }

        protected static bool ValidarXmlNFe(NfeVO nfe, out string xmlNFe)
        {
            // Set first, so every false return leaves the out value null.
            xmlNFe = null;

            // A null NfeVO and an NfeVO with empty XmlNFe are both treated as invalid.
            if (string.IsNullOrEmpty(nfe?.XmlNFe))
            {
                return false;
            }

            var xmlDocument = XmlUtils.LoadXml(nfe.XmlNFe);

            // Matches elements named Signature anywhere in the document. Only the first match is
            // removed, and a document without one is rejected.
            var xmlNodeList = xmlDocument.GetElementsByTagName("Signature");

            if (xmlNodeList.Count <= 0)
            {
                return false;
            }

            var signatureNode = xmlNodeList[0];

            if (signatureNode.ParentNode == null)
            {
                return false;
            }

            // Removes the node only from the in-memory document. nfe.XmlNFe is a string and stays
            // unchanged, still including the signature.
            signatureNode.ParentNode.RemoveChild(signatureNode);

            xmlNFe = xmlDocument.OuterXml;
            // Once the signature has been stripped, the method returns true and xmlNFe holds the
            // serialized document without it.
            return (xmlNFe != null);
        }

        protected static WsResult ResultComErro(string methodName, Exception ex)
        {
            // Example: methodName "ImportarVenda" with message "Falha" gives "WS (ImportarVenda)."
            // followed by one line break and "Falha". Result is an empty string rather than null,
            // and ErroTipo carries the full exception type name, such as
            // System.InvalidOperationException.
            var erroMsg = "WS (" + methodName + ")." + NewLine() + ex.Message;

            return new WsResult
            {
                Erro = erroMsg,
                Result = string.Empty,
                ErroTipo = ex.GetType().FullName
            };
        }

        protected static string FormatMotivoCancelamento(string motivoCancelamento, string observacoes)
        {
            // With no reason given, the notes are returned as they are, which may be null.
            if (string.IsNullOrEmpty(motivoCancelamento))
                return observacoes;

            // Only the reason is trimmed. Example: reason " Troca " with notes "Cliente" gives
            // "Cliente - Motivo do Cancelamento: Troca". With null or empty notes the result is
            // just "Motivo do Cancelamento: Troca".
            var motivoCancelamentoObservacoes = "Motivo do Cancelamento: " + motivoCancelamento.Trim();

            observacoes = observacoes ?? string.Empty;

            if (observacoes.Length > 0)
            {
                observacoes = observacoes + " - " + motivoCancelamentoObservacoes;
            }
            else
            {
                observacoes = motivoCancelamentoObservacoes;
            }

            // TrimStart drops leading whitespace carried in from the notes. Trailing whitespace in
            // the notes, before the separator, is kept.
            return observacoes.TrimStart();
        }

        protected static string NewLine(int total = 1) => StringUtils.NewLine(total);

        protected static NFeEstado? GetEstadoNFe(int? estadoId)
        {
            // A missing state id maps to null, which ValidarEstadoNFe treats as "nothing to
            // check".
            if (estadoId == null)
                return null;

            return EnumUtils.GetEnumByValue<NFeEstado>(estadoId.Value);
        }

        protected static void ValidarEstadoNFe(int? estadoId, string modelo, string serie, double numero, bool isChecarInutilizadaOuCancelada)
        {
            // The checks run in a fixed order and the first match throws. States not named below
            // pass silently.
            NFeEstado? estado = GetEstadoNFe(estadoId);

            if (estado == null)
                return;

            // An NF-e being sent blocks the operation whatever isChecarInutilizadaOuCancelada
            // says, and the message asks the user to retry later.
            if (estado == NFeEstado.Enviada)
            {
                throw new InvalidOperationException(string.Format("Contém uma NF-e modelo {0} série {1} número {2} sendo enviada para a SEFAZ no Sistema Gestor.{3}Tente novamente mais tarde.", modelo, serie, numero, NewLine()));
            }

            // Voided-numbering and cancelled notes block only when the caller asks for that check.
            // Otherwise they fall through to the next test and pass.
            if (CollectionUtils.In(estado, new NFeEstado?[] { NFeEstado.Inutilizada, NFeEstado.Cancelada }) && isChecarInutilizadaOuCancelada)
            {
                // The state is shown through its enum description, not its name, inside quotes in
                // the message.
                throw new InvalidOperationException(string.Format("Contém uma NF-e modelo {0} série {1} número {2} '{3}' no Sistema Gestor.", modelo, serie, numero, EnumUtils.Description(estado)));
            }

            // An uncatalogued SEFAZ error always blocks, like Enviada.
            if (estado == NFeEstado.ErroNaoCatalogado)
            {
                throw new InvalidOperationException(string.Format("Contém uma NF-e modelo {0} série {1} número {2} com falha não gerenciada pela SEFAZ no Sistema Gestor.", modelo, serie, numero));
            }
        }

        protected static void ThrowNFeComDuplicidade(string modelo, string serie, double numero)
        {
            // Always throws, so a caller can use it as the last statement of a branch that found
            // the same modelo, série and número more than once.
            throw new InvalidOperationException(string.Format("Contém NF-e modelo {0} série {1} número {2} com duplicidade no Sistema Gestor.", modelo, serie, numero));
        }

        protected static IList<VendaPagamentoParcelaVO> GetVendaPagamentoParcelas(IEnumerable<VendaPagamentoParcelaVO> collection, VendaPagamentoVO vendaPagamento)
        {
            // A parcel belongs to a payment only when sale id, payment method id and payment id
            // all match. Every element needs VendaPagamento, with its Venda and FormaPagamento,
            // set, or the lambda throws NullReferenceException.
            var query = collection.Where(p =>
                    p.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id &&
                    p.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id &&
                    p.VendaPagamento.Id == vendaPagamento.Id);

            // ToArray materializes the matches, so the returned list does not change if the source
            // set is changed later. An empty array means no parcels.
            return query.ToArray();
        }

        protected static VendaPagamentoCartaoVO GetVendaPagamentoCartao(IEnumerable<VendaPagamentoCartaoVO> collection, VendaPagamentoVO vendaPagamento)
        {
            // Same three-key match, but at most one card record is expected. FirstOrDefault
            // returns null when none matches and ignores any extra matches.
            var query = collection.FirstOrDefault(p =>
                    p.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id &&
                    p.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id &&
                    p.VendaPagamento.Id == vendaPagamento.Id);

            return query;
        }

        protected static IList<VendaPagamentoChequeParcelaVO> GetVendaPagamentoChequeParcelaCollection(IEnumerable<VendaPagamentoChequeParcelaVO> collection, VendaPagamentoVO vendaPagamento)
        {
            // Cheque parcels use the same three-key match and are returned as an array, empty when
            // there are none.
            var query = collection.Where(p =>
                p.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id &&
                p.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id &&
                p.VendaPagamento.Id == vendaPagamento.Id);

            return query.ToArray();
        }

        protected static VendaPagamentoChequeParcelaVO GetVendaPagamentoChequeParcela(IEnumerable<VendaPagamentoChequeParcelaVO> collection, VendaPagamentoVO vendaPagamento, int parcela)
        {
            // Adds the parcel number as a fourth key. Example: parcela 2 returns the second cheque
            // of that payment, or null if it is missing.
            var query = collection.FirstOrDefault(p =>
                    p.VendaPagamento.Venda.Id == vendaPagamento.Venda.Id &&
                    p.VendaPagamento.FormaPagamento.Id == vendaPagamento.FormaPagamento.Id &&
                    p.VendaPagamento.Id == vendaPagamento.Id &&
                    p.Parcela == parcela);

            return query;
        }

        protected static string GetVendaItemDescricao(string descricao, string produtoDescricao, double produtoId)
        {
            // Fallback chain: the item description, then the product description, then the product
            // id. Example: "  " and null with id 123 give "123".
            descricao = descricao?.Trim();

            if (string.IsNullOrEmpty(descricao))
            {
                descricao = produtoDescricao?.Trim();
            }

            if (string.IsNullOrEmpty(descricao))
            {
                // Convert.ToString on a double uses the current culture, so a fractional id would
                // be written with the locale's decimal separator.
                descricao = Convert.ToString(produtoId);
            }

            return descricao;
        }

        protected static double? GetRegistradoraAberturaId(VendaVO vendaPdv)
        {
            // Null when the sale has no register opening. Otherwise it is the Gestor-side opening
            // id, which may itself be null.
            return vendaPdv.RegistradoraAbertura?.RegistradoraAberturaGestorId;
        }

        protected static int GerarNumCoo(int numCoo, int sequencia)
        {
            // Builds the number by text concatenation, not arithmetic. Example: numCoo 1234 with
            // sequencia 5 padded to "05" gives "123405", which parses to 123405.
            var numCooStr = Convert.ToString(numCoo);
            // Convert.ToInt32 throws OverflowException when the joined digits exceed 2147483647.
            // For example, an eight-digit numCoo of 99999999 plus two more digits goes past that
            // limit.
            return Convert.ToInt32(numCooStr + StringUtils.PadLeftZero(sequencia, 2));
        }

        /// <summary>
        /// Pairs one payment with the set of its parcel records, so a subclass can pass both
        /// together while building payment operations.
        /// </summary>
        protected class OperacaoPagamentoArgs
        {
            public OperacaoPagamentoVO OperacaoPagamento { get; set; }
            /// <summary>
            /// Only the getter is public; the set is created once in the constructor, so callers
            /// add to it and never replace it.
            /// </summary>
            public HashSet<OperacaoPagamentoGenericVO> OperacaoPagamentoParcelas { get; }

            public OperacaoPagamentoArgs()
            {
                OperacaoPagamentoParcelas = new HashSet<OperacaoPagamentoGenericVO>();
            }

            /// <summary>
            /// Chains to the parameterless constructor so the parcel set exists before the payment
            /// is assigned.
            /// </summary>
            public OperacaoPagamentoArgs(OperacaoPagamentoVO operacaoPagamento) : this()
            {
                OperacaoPagamento = operacaoPagamento;
            }
        }

        /// <summary>
        /// Sorts the flat entity list of one sale into typed slots: single values for the sale,
        /// NF-e, consumer, vehicle and delivery order, and hash sets for repeated records.
        /// Duplicates in the sets collapse according to each type's equality.
        /// </summary>
        protected sealed class EntidadesVendaPdv
        {
            /// <summary>
            /// Read once from Preferences when the object is built, and then used to decide whether
            /// cancelled items are dropped.
            /// </summary>
            private readonly ApplicationType applicationType;

            /// <summary>
            /// Never null after construction: it is either the VendaVO found in the list or an
            /// empty placeholder.
            /// </summary>
            public VendaVO Venda { get; private set; }
            public HashSet<VendaItemGeralVW> VendaItemCollection { get; }
            public HashSet<VendaPagamentoVO> VendaPagamentoCollection { get; }
            public HashSet<VendaPagamentoParcelaVO> VendaPagamentoParcelaCollection { get; }
            public HashSet<VendaPagamentoCartaoVO> VendaPagamentoCartaoCollection { get; }
            public HashSet<VendaPagamentoChequeParcelaVO> VendaPagamentoChequeParcelaCollection { get; }
            public HashSet<VendaItemAbastecimentoVO> AbastecimentoCollection { get; }
            public HashSet<AtendimentoMescladoVO> AtendimentoMesaMescladoCollection { get; }
            public VendaIdentificaConsumidorVO IdentificaConsumidor { get; private set; }
            public VendaIdentificaVeiculoVO IdentificaVeiculo { get; private set; }
            /// <summary>
            /// Unlike the other sets, this one has a public setter, so a caller can replace it
            /// after construction.
            /// </summary>
            public HashSet<VendaItemIngressoVO> VendaItemIngressoCollection { get; set; }
            public NfeVO Nfe { get; private set; }
            public PedidoAceitoVO PedidoAceitoDelivery { get; private set; }
            public HashSet<PedidoAceitoItemVO> PedidoAceitoItemDeliveryCollection { get; }

            public EntidadesVendaPdv(IList<PdvEntity> entities)
            {
                // The sets are created before OrganizarEntidades runs, because the sorting loop
                // adds to them directly.
                applicationType = Preferences.ApplicationType;

                VendaItemCollection = new HashSet<VendaItemGeralVW>();
                VendaPagamentoCollection = new HashSet<VendaPagamentoVO>();
                VendaPagamentoParcelaCollection = new HashSet<VendaPagamentoParcelaVO>();
                VendaPagamentoCartaoCollection = new HashSet<VendaPagamentoCartaoVO>();
                VendaPagamentoChequeParcelaCollection = new HashSet<VendaPagamentoChequeParcelaVO>();
                AbastecimentoCollection = new HashSet<VendaItemAbastecimentoVO>();
                AtendimentoMesaMescladoCollection = new HashSet<AtendimentoMescladoVO>();
                VendaItemIngressoCollection = new HashSet<VendaItemIngressoVO>();
                PedidoAceitoItemDeliveryCollection = new HashSet<PedidoAceitoItemVO>();

                OrganizarEntidades(entities);
            }

            private void OrganizarEntidades(IList<PdvEntity> entities)
            {
                // The placeholder lets the cancelled-item test read Venda.Tipo safely even before
                // the real sale entity appears in the list.
                Venda = new VendaVO();

                foreach (var entity in entities)
                {
                    // If the list holds several VendaVO entities, the last one wins. The same
                    // holds for the other single-value slots below.
                    if (entity is VendaVO venda)
                    {
                        Venda = venda;
                    }
                    else if (entity is VendaItemGeralVW vendaItem)
                    {
                        // Cancelled items are dropped for quotes (Orcamento) and whenever the
                        // application type is Safe, and kept otherwise. The test reads Venda as it
                        // stands at that point in the loop, so an item listed before its VendaVO
                        // is checked against the placeholder's default Tipo.
                        if (vendaItem.Cancelado &&
                            (Venda.Tipo == VendaTipoEnum.Orcamento || IsSafeErp()))
                        {
                            continue;
                        }

                        VendaItemCollection.Add(vendaItem);
                    }
                    else if (entity is VendaPagamentoVO vendaPagamento)
                    {
                        VendaPagamentoCollection.Add(vendaPagamento);
                    }
                    else if (entity is VendaPagamentoCartaoVO vendaPagamentoCartao)
                    {
                        VendaPagamentoCartaoCollection.Add(vendaPagamentoCartao);
                    }
                    else if (entity is VendaPagamentoChequeParcelaVO vendaPagamentoChequeParcela)
                    {
                        VendaPagamentoChequeParcelaCollection.Add(vendaPagamentoChequeParcela);
                    }
                    else if (entity is VendaPagamentoParcelaVO vendaPagamentoParcela)
                    {
                        VendaPagamentoParcelaCollection.Add(vendaPagamentoParcela);
                    }
                    else if (entity is NfeVO nfe)
                    {
                        // Nfe, IdentificaConsumidor, IdentificaVeiculo and PedidoAceitoDelivery
                        // stay null when the list has no entity of that type.
                        Nfe = nfe;
                    }
                    else if (entity is VendaIdentificaConsumidorVO identificaConsumidor)
                    {
                        IdentificaConsumidor = identificaConsumidor;
                    }
                    else if (entity is VendaItemIngressoVO vendaItemIngresso)
                    {
                        VendaItemIngressoCollection.Add(vendaItemIngresso);
                    }
                    else if (entity is VendaItemAbastecimentoVO abastecimento)
                    {
                        AbastecimentoCollection.Add(abastecimento);
                    }
                    else if (entity is AtendimentoMescladoVO atendimento)
                    {
                        AtendimentoMesaMescladoCollection.Add(atendimento);
                    }
                    else if (entity is VendaIdentificaVeiculoVO identificaVeiculo)
                    {
                        IdentificaVeiculo = identificaVeiculo;
                    }
                    else if (entity is PedidoAceitoVO pedidoAceitoDelivery)
                    {
                        PedidoAceitoDelivery = pedidoAceitoDelivery;
                    }
                    else if (entity is PedidoAceitoItemVO pedidoAceitoItemDelivery)
                    {
                        PedidoAceitoItemDeliveryCollection.Add(pedidoAceitoItemDelivery);
                    }
                }
            }

            /// <summary>
            /// Compares against the value captured in the constructor, so a later change to
            /// Preferences does not affect this instance.
            /// </summary>
            private bool IsSafeErp() => applicationType == ApplicationType.Safe;
        }
    }
}
