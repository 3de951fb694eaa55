using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using PelnoDex.PDV.Web.Results;
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace PelnoDex.PDV.Web.Services
{
    /// <summary>
    /// SOAP service do PDV — expõe métodos de importação/exportação de dados entre o servidor e as estações PDV locais.
    /// </summary>

    [WebService(Namespace = "http://www.vendorsoft.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class PDVService : GenericService
    {
        /// <summary>
        /// Exporta os dados de abertura da registradora para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados de abertura da registradora.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarAberturaRegistradora(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                // Validation runs before UserCredentialsSoapHeader.Empresa is read. If it throws,
                // the catch turns the failure into a WsResult, so the importer is never reached.
                // Every method in this service follows this order.
                ValidarUserCredentials();
                // The station calls this method Exportar, and the server side calls it Importar,
                // because each is named from the point of view of whoever sends or receives the
                // data. The Empresa from the header scopes every import.
                return GetImporter().ImportarAberturaRegistradora(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                // The literal must match the web method's name, because it is the only label
                // attached to the error. Renaming a method without updating this string mislabels
                // its failures. Exceptions never escape as SOAP faults; the client always receives
                // a WsResult.
                return ResultComErro("ExportarAberturaRegistradora", ex);
            }

        }

        /// <summary>
        /// Exporta os dados de encerramento da registradora para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados de encerramento da registradora.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarEncerramentoRegistradora(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarEncerramentoRegistradora(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarEncerramentoRegistradora", ex);
            }

        }

        /// <summary>
        /// Verifica se o PDV pode efetuar uma nova abertura de registradora no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObject">Objeto serializável com os dados do PDV.</param>
        /// <returns>Resultado indicando se a abertura é permitida.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeEfetuarAberturaRegistradora(byte[] zippedEntitySerializableObject)
        {
            try
            {
                ValidarUserCredentials();
                // This is a read-only check. Its result tells the station whether the matching
                // Exportar call is allowed, but it does not reserve anything on the server.
                return GetImporter().ChecarSePodeEfetuarAberturaRegistradora(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObject);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeEfetuarAberturaRegistradora", ex);
            }

        }

        /// <summary>
        /// Importa os parâmetros de configuração do PDV conectado ao servidor.
        /// </summary>
        /// <param name="configId">Identificador da configuração do PDV.</param>
        /// <param name="descricao">Descrição da estação PDV.</param>
        /// <param name="ip">Endereço IP da estação PDV.</param>
        /// <param name="zippedParametrosJson">Parâmetros do PDV serializados em JSON e compactados.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ImportarPdvParametros(Int32? configId, String descricao, String ip, byte[] zippedParametrosJson)
        {
            try
            {
                ValidarUserCredentials();
                // configId is nullable and forwarded unchanged, so the importer must handle the
                // case where the station has no configuration yet.
                return GetImporter().ImportarPdvParametros(UserCredentialsSoapHeader.Empresa, configId, descricao, ip, zippedParametrosJson);
            }
            catch (Exception ex)
            {
                return ResultComErro("ImportarPdvParametros", ex);
            }

        }

        #region VENDA

        /// <summary>
        /// Exporta os dados de uma venda para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da venda.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarVenda(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarVenda(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarVenda", ex);
            }

        }

        /// <summary>
        /// Cancela uma venda no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados do cancelamento da venda.</param>
        /// <returns>Resultado da operação de cancelamento.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarVenda(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().CancelarVenda(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarVenda", ex);
            }

        }

        /// <summary>
        /// Verifica se uma venda pode ser cancelada no servidor.
        /// </summary>
        /// <param name="zippedVenda">Objeto serializável com os dados da venda.</param>
        /// <returns>Resultado indicando se o cancelamento é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeCancelarVenda(byte[] zippedVenda)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ChecarSePodeCancelarVenda(UserCredentialsSoapHeader.Empresa, zippedVenda);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeCancelarVenda", ex);
            }

        }

        /// <summary>
        /// Verifica se uma venda pode ser reenviada para o servidor.
        /// </summary>
        /// <param name="zippedVenda">Objeto serializável com os dados da venda.</param>
        /// <returns>Resultado indicando se o reenvio é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeReenviarVenda(byte[] zippedVenda)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ChecarSePodeReenviarVenda(UserCredentialsSoapHeader.Empresa, zippedVenda);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeReenviarVenda", ex);
            }

        }

        /// <summary>
        /// Gera uma chamada de senha para atendimento com base em uma venda.
        /// </summary>
        /// <param name="zippedVenda">Objeto serializável com os dados da venda.</param>
        /// <returns>Resultado com a chamada de senha gerada.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GerarChamadaSenhaAtendimento(byte[] zippedVenda)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().GerarChamadaSenhaAtendimento(UserCredentialsSoapHeader.Empresa, zippedVenda);
            }
            catch (Exception ex)
            {
                return ResultComErro("GerarChamadaSenhaAtendimento", ex);
            }

        }

        /// <summary>
        /// Exporta os dados de uma ordem de serviço para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da ordem de serviço.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarOrdemServico(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarOrdemServico(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarOrdemServico", ex);
            }

        }

        /// <summary>
        /// Cancela uma ordem de serviço no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da ordem de serviço.</param>
        /// <returns>Resultado da operação de cancelamento.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarOrdemServico(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().CancelarOrdemServico(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarOrdemServico", ex);
            }

        }

        /// <summary>
        /// Verifica se uma ordem de serviço pode ser cancelada no servidor.
        /// </summary>
        /// <param name="zippedVenda">Objeto serializável com os dados da ordem de serviço.</param>
        /// <returns>Resultado indicando se o cancelamento é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeCancelarOrdemServico(byte[] zippedVenda)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ChecarSePodeCancelarOrdemServico(UserCredentialsSoapHeader.Empresa, zippedVenda);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeCancelarOrdemServico", ex);
            }

        }

        /// <summary>
        /// Verifica se uma ordem de serviço pode ser reenviada para o servidor.
        /// </summary>
        /// <param name="zippedVenda">Objeto serializável com os dados da ordem de serviço.</param>
        /// <returns>Resultado indicando se o reenvio é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeReenviarOrdemServico(byte[] zippedVenda)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ChecarSePodeReenviarOrdemServico(UserCredentialsSoapHeader.Empresa, zippedVenda);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeReenviarOrdemServico", ex);
            }

        }

        /// <summary>
        /// Gera um vale com base nos dados de uma venda.
        /// </summary>
        /// <param name="zippedVenda">Objeto serializável com os dados da venda.</param>
        /// <param name="controleId">Identificador do controle de vale.</param>
        /// <param name="valorVale">Valor do vale a ser gerado.</param>
        /// <param name="valorOrigem">Valor de origem da venda.</param>
        /// <returns>Resultado com o vale gerado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GerarVale(byte[] zippedVenda, string controleId, decimal valorVale, decimal valorOrigem)
        {
            try
            {
                ValidarUserCredentials();
                // valorVale and valorOrigem are decimals and are forwarded as received. This layer
                // does not compare them or check their range.
                return GetImporter().GerarVale(UserCredentialsSoapHeader.Empresa, zippedVenda, controleId, valorVale, valorOrigem);
            }
            catch (Exception ex)
            {
                return ResultComErro("GerarVale", ex);
            }

        }

        /// <summary>
        /// Inicia uma pré-venda no servidor.
        /// </summary>
        /// <param name="zippedPrevendaInclusao">Objeto serializável com os dados da inclusão da pré-venda.</param>
        /// <returns>Resultado da operação de inclusão.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult IniciarPreVenda(byte[] zippedPrevendaInclusao)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().IniciarPreVenda(UserCredentialsSoapHeader.Empresa, zippedPrevendaInclusao);
            }
            catch (Exception ex)
            {
                return ResultComErro("IniciarPreVenda", ex);
            }

        }

        /// <summary>
        /// Cancela uma pré-venda no servidor.
        /// </summary>
        /// <param name="preVendaId">Identificador da pré-venda.</param>
        /// <param name="operadorId">Identificador do operador que está cancelando.</param>
        /// <param name="motivo">Motivo do cancelamento.</param>
        /// <returns>Resultado da operação de cancelamento.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarPreVenda(Double preVendaId, Double operadorId, String motivo)
        {
            try
            {
                ValidarUserCredentials();
                // The ids arrive as Double because that is how the importer expects them, so they
                // are not converted to an integer type here.
                return GetImporter().CancelarPreVenda(UserCredentialsSoapHeader.Empresa, preVendaId, operadorId, motivo);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarPreVenda", ex);
            }

        }

        /// <summary>
        /// Verifica se as pré-vendas informadas podem ser canceladas no servidor.
        /// </summary>
        /// <param name="preVendaIds">Array de identificadores de pré-vendas.</param>
        /// <returns>Resultado indicando se o cancelamento é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeCancelarPreVendas(Double[] preVendaIds)
        {
            try
            {
                ValidarUserCredentials();
                // An empty or null array is passed through unchecked, and the importer decides the
                // outcome.
                return GetImporter().ChecarSePodeCancelarPreVendas(UserCredentialsSoapHeader.Empresa, preVendaIds);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeCancelarPreVendas", ex);
            }

        }

        /// <summary>
        /// Retorna uma pré-venda para o balcão no servidor.
        /// </summary>
        /// <param name="preVendaId">Identificador da pré-venda.</param>
        /// <param name="operadorId">Identificador do operador.</param>
        /// <returns>Resultado da operação de retorno.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult RetornarPreVendaParaBalcao(Double preVendaId, Double operadorId)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().RetornarPreVendaParaBalcao(UserCredentialsSoapHeader.Empresa, preVendaId, operadorId);
            }
            catch (Exception ex)
            {
                return ResultComErro("RetornarPreVendaParaBalcao", ex);
            }

        }

        /// <summary>
        /// Exporta os dados de uma pré-venda para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da pré-venda.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarPreVenda(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarPreVenda(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarPreVenda", ex);
            }

        }

        /// <summary>
        /// Inicia a emissão de uma NF-e no servidor.
        /// </summary>
        /// <param name="cfopId">Identificador do CFOP.</param>
        /// <param name="zippedVenda">Objeto serializável com os dados da venda.</param>
        /// <returns>Resultado da operação de inicialização da NF-e.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult IniciarNFe(Double cfopId, byte[] zippedVenda)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().IniciarNFe(UserCredentialsSoapHeader.Empresa, cfopId, zippedVenda);
            }
            catch (Exception ex)
            {
                return ResultComErro("IniciarNFe", ex);
            }

        }

        /// <summary>
        /// Abandona a emissão de uma NF-e no servidor.
        /// </summary>
        /// <param name="modelo">Modelo da NF-e.</param>
        /// <param name="serie">Série da NF-e.</param>
        /// <param name="numero">Número da NF-e.</param>
        /// <returns>Resultado da operação de abandono.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult AbandonarNFe(String modelo, String serie, Double? numero)
        {
            try
            {
                ValidarUserCredentials();
                // numero is nullable, so a NF-e can be identified by modelo and serie alone when
                // no number has been assigned.
                return GetImporter().AbandonarNFe(UserCredentialsSoapHeader.Empresa, modelo, serie, numero);
            }
            catch (Exception ex)
            {
                return ResultComErro("AbandonarNFe", ex);
            }

        }

        /// <summary>
        /// Exporta os dados de uma NF-e para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da NF-e.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarNFe(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarNFe(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarNFe", ex);
            }

        }

        #endregion
        #region GOURMET

        /// <summary>
        /// Obtém todos os atendimentos gourmet abertos no servidor.
        /// </summary>
        /// <returns>Resultado com a lista de atendimentos gourmet.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetAllAtendimentosGourmet()
        {
            try
            {
                ValidarUserCredentials();
                // Query methods use the exporter; methods that change data use the importer.
                return GetExporter().GetAllAtendimentosGourmet(UserCredentialsSoapHeader.Empresa);
            }
            catch (Exception ex)
            {
                return ResultComErro("GetAllAtendimentosGourmet", ex);
            }

        }

        /// <summary>
        /// Obtém os atendimentos gourmet em formato de mapa conforme filtros informados.
        /// </summary>
        /// <param name="filtro">Texto de filtro para busca.</param>
        /// <param name="isSomenteComanda">Indica se deve retornar apenas atendimentos comandados.</param>
        /// <param name="isSomenteLocalizacao">Indica se deve retornar apenas atendimentos com localização.</param>
        /// <returns>Resultado com os atendimentos gourmet filtrados.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetAtendimentosGourmetMapa(String filtro, Boolean isSomenteComanda, Boolean isSomenteLocalizacao)
        {
            try
            {
                ValidarUserCredentials();
                return GetExporter().GetAtendimentosGourmetMapa(UserCredentialsSoapHeader.Empresa, filtro, isSomenteComanda, isSomenteLocalizacao);
            }
            catch (Exception ex)
            {
                return ResultComErro("GetAtendimentosGourmetMapa", ex);
            }

        }

        /// <summary>
        /// Obtém os atendimentos de delivery em formato de mapa conforme filtros informados.
        /// </summary>
        /// <param name="filtro">Texto de filtro para busca.</param>
        /// <param name="isSomenteSaiuEntrega">Indica se deve retornar apenas atendimentos que já saíram para entrega.</param>
        /// <returns>Resultado com os atendimentos de delivery filtrados.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetAtendimentosDeliveryMapa(String filtro, Boolean isSomenteSaiuEntrega)
        {
            try
            {
                ValidarUserCredentials();
                return GetExporter().GetAtendimentosDeliveryMapa(UserCredentialsSoapHeader.Empresa, filtro, isSomenteSaiuEntrega);
            }
            catch (Exception ex)
            {
                return ResultComErro("GetAtendimentosDeliveryMapa", ex);
            }

        }

        /// <summary>
        /// Obtém os dados de identificação do consumidor de um atendimento delivery.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento delivery.</param>
        /// <returns>Resultado com os dados do consumidor do atendimento.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetAtendimentoIdentificacaoConsumidorDelivery(Double atendimentoId)
        {
            try
            {
                ValidarUserCredentials();
                return GetExporter().GetAtendimentoIdentificacaoConsumidorDelivery(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("GetAtendimentoIdentificacaoConsumidorDelivery", ex);
            }

        }

        /// <summary>
        /// Obtém os dados de um atendimento gourmet específico.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <returns>Resultado com os dados do atendimento gourmet.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetAtendimentoGourmet(Double atendimentoId)
        {
            try
            {
                ValidarUserCredentials();
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("GetAtendimentoGourmet", ex);
            }

        }

        /// <summary>
        /// Obtém os atendimentos gourmet a partir de uma lista de identificadores de comanda.
        /// </summary>
        /// <param name="comandaIds">Array de identificadores de comanda.</param>
        /// <returns>Resultado com os atendimentos gourmet encontrados.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetAtendimentosGourmetPorComandas(Double[] comandaIds)
        {
            try
            {
                ValidarUserCredentials();
                // Both null and empty comandaIds arrays reach the exporter without a guard.
                return GetExporter().GetAtendimentosGourmetPorComandas(UserCredentialsSoapHeader.Empresa, comandaIds);
            }
            catch (Exception ex)
            {
                return ResultComErro("GetAtendimentosGourmetPorComandas", ex);
            }

        }

        /// <summary>
        /// Verifica se é possível enviar um pedido para um atendimento gourmet existente.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="atendimentoPedidoId">Identificador do pedido gourmet.</param>
        /// <param name="zippedAtendimentoItemInclusao">Objeto serializável com os dados do item do pedido.</param>
        /// <returns>Resultado indicando se o envio do pedido é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeEnviarAtendimentoGourmetPedido(Double? atendimentoId, Double? atendimentoPedidoId, byte[] zippedAtendimentoItemInclusao)
        {
            try
            {
                ValidarUserCredentials();
                // Both ids are nullable, so this check also covers a new atendimento or pedido
                // that has no id yet.
                return GetImporter().ChecarSePodeEnviarAtendimentoGourmetPedido(UserCredentialsSoapHeader.Empresa, atendimentoId, atendimentoPedidoId, zippedAtendimentoItemInclusao);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeEnviarAtendimentoGourmetPedido", ex);
            }
        }

        /// <summary>
        /// Efetua um pedido de atendimento gourmet no servidor.
        /// </summary>
        /// <param name="zippedAtendimentoMesaInclusao">Objeto serializável com os dados do pedido gourmet a ser efetuado.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult EfetuarAtendimentoGourmetPedido(byte[] zippedAtendimentoMesaInclusao)
        {
            try
            {
                ValidarUserCredentials();
                // This is the only step that changes data. The reload below only reads, so a
                // failure after this point leaves the pedido saved even though the caller receives
                // an error.
                var result = GetImporter().EfetuarAtendimentoGourmetPedido(UserCredentialsSoapHeader.Empresa, zippedAtendimentoMesaInclusao);
                // Only a null or empty Erro counts as success. Any text in Erro returns the
                // importer's result unchanged and skips the reload.
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }

                // The unboxing cast succeeds only if Result holds a boxed Double. A boxed Int32, a
                // Decimal or null throws here, and the catch below reports it as an error for a
                // pedido that was already saved.
                Double atendimentoId = ((Double)result.Result);
                // The atendimento is read back after the change so the station receives the
                // server's current state instead of rebuilding it locally.
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("EfetuarAtendimentoGourmetPedido", ex);
            }

        }

        /// <summary>
        /// Efetua um pedido de fast food no servidor.
        /// </summary>
        /// <param name="zippedAtendimentoMesaInclusao">Objeto serializável com os dados do pedido fast food a ser efetuado.</param>
        /// <returns>Resultado da operação de fast food.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult EfetuarAtendimentoGourmetPedidoFastFood(byte[] zippedAtendimentoMesaInclusao)
        {
            try
            {
                ValidarUserCredentials();
                // This calls the same importer method as EfetuarAtendimentoGourmetPedido but skips
                // the Erro check and the reload. The caller receives the raw importer result,
                // whose Result is the atendimento id rather than the atendimento data.
                var result = GetImporter().EfetuarAtendimentoGourmetPedido(UserCredentialsSoapHeader.Empresa, zippedAtendimentoMesaInclusao);
                return result;
            }
            catch (Exception ex)
            {
                return ResultComErro("EfetuarAtendimentoGourmetPedidoFastFood", ex);
            }

        }

        /// <summary>
        /// Envia um pedido de atendimento gourmet existente para o servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="atendimentoMesaPedidoId">Identificador do pedido de mesa.</param>
        /// <param name="isGerarImpressoes">Indica se deve gerar impressões do pedido.</param>
        /// <param name="isGerarChamadaSenha">Indica se deve gerar chamada de senha.</param>
        /// <returns>Resultado da operação com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult EnviarAtendimentoGourmetPedido(Double atendimentoId, Double atendimentoMesaPedidoId, Boolean isGerarImpressoes, Boolean isGerarChamadaSenha)
        {
            try
            {
                ValidarUserCredentials();
                // The atendimento id comes from the caller here, not from the importer's Result.
                // This is why no cast is needed before the reload.
                var result = GetImporter().EnviarAtendimentoGourmetPedido(UserCredentialsSoapHeader.Empresa, atendimentoId, atendimentoMesaPedidoId, isGerarImpressoes,isGerarChamadaSenha);
                // Same success rule as the other gourmet methods: a non-empty Erro returns before
                // any read, so the caller never gets a stale atendimento alongside an error.
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                // This reloads with the same atendimentoId that was passed in, so the pedido's
                // change is visible in the returned data.
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("EnviarAtendimentoGourmetPedido", ex);
            }

        }

        /// <summary>
        /// Cancela um pedido de atendimento gourmet no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="atendimentoMesaPedidoId">Identificador do pedido de mesa a ser cancelado.</param>
        /// <param name="operadorId">Identificador do operador que está cancelando.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarAtendimentoGourmetPedido(Double atendimentoId, Double atendimentoMesaPedidoId, Double operadorId)
        {
            try
            {
                ValidarUserCredentials();
                // On success, the whole atendimento is returned rather than just the cancelled
                // pedido, so the station can refresh every pedido and total at once.
                var result = GetImporter().CancelarAtendimentoGourmetPedido(UserCredentialsSoapHeader.Empresa, atendimentoId, atendimentoMesaPedidoId, operadorId);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmetPedido", ex);
            }

        }

        /// <summary>
        /// Cancela um item de atendimento gourmet no servidor.
        /// </summary>
        /// <param name="zippedAtendimentoMesaItemCancelado">Objeto serializável com os dados do item a ser cancelado.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarAtendimentoGourmetItem(byte[] zippedAtendimentoMesaItemCancelado)
        {
            try
            {
                ValidarUserCredentials();
                // The item payload carries its own atendimento. The importer returns the
                // atendimento id in Result, and the reload below depends on that id.
                var result = GetImporter().CancelarAtendimentoGourmetItem(UserCredentialsSoapHeader.Empresa, zippedAtendimentoMesaItemCancelado);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                // Same boxed-Double requirement as the pedido flow. The cancellation has already
                // been applied when this cast runs.
                Double atendimentoId = ((Double)result.Result);
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmetItem", ex);
            }

        }

        /// <summary>
        /// Cancela um atendimento gourmet completo no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet a ser cancelado.</param>
        /// <param name="operadorId">Identificador do operador que está cancelando.</param>
        /// <returns>Resultado da operação de cancelamento.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarAtendimentoGourmet(Double atendimentoId, Double operadorId)
        {
            try
            {
                ValidarUserCredentials();
                // Unlike cancelling a single pedido, this does not reload the atendimento, because
                // after cancellation there is no open atendimento to return.
                return GetImporter().CancelarAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId, operadorId);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Bloqueia uma comanda gourmet no servidor.
        /// </summary>
        /// <param name="comandaId">Identificador da comanda a ser bloqueada.</param>
        /// <returns>Resultado com os atendimentos gourmet da comanda bloqueada.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult BloquearComanda(Double comandaId)
        {
            try
            {
                ValidarUserCredentials();
                // Blocking works by comanda, not by atendimento, so the reload below queries by
                // comanda.
                var result = GetImporter().BloquearComanda(UserCredentialsSoapHeader.Empresa, comandaId);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                // The single comandaId is wrapped in a one-element array to reuse the batch
                // lookup. The result can hold zero or several atendimentos for that comanda.
                return GetExporter().GetAtendimentosGourmetPorComandas(UserCredentialsSoapHeader.Empresa, new Double[] { comandaId });
            }
            catch (Exception ex)
            {
                return ResultComErro("BloquearComanda", ex);
            }

        }

        /// <summary>
        /// Altera a comanda associada a um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="comandaId">Identificador da nova comanda.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult AlterarComanda(Double atendimentoId, Double comandaId)
        {
            try
            {
                ValidarUserCredentials();
                // The atendimento id stays the same after the comanda changes, so the reload uses
                // the id the caller passed.
                var result = GetImporter().AlterarComanda(UserCredentialsSoapHeader.Empresa, atendimentoId,comandaId);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("AlterarComanda", ex);
            }
        }

        /// <summary>
        /// Informa a localização de uma comanda em um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="localizacaoId">Identificador da localização.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult InformarLocalizacaoComanda(Double atendimentoId, Double localizacaoId)
        {
            try
            {
                ValidarUserCredentials();
                var result = GetImporter().InformarLocalizacaoComanda(UserCredentialsSoapHeader.Empresa, atendimentoId, localizacaoId);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarLocalizacaoComanda", ex);
            }
        }

        /// <summary>
        /// Informa o número de integrantes de um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="numeroIntegrantes">Número de integrantes do atendimento.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult InformarNumeroIntegrantesAtendimentoGourmet(Double atendimentoId, Int32? numeroIntegrantes)
        {
            try
            {
                ValidarUserCredentials();
                var result = GetImporter().InformarNumeroIntegrantesAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId, numeroIntegrantes);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarNumeroIntegrantesAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Informa o comprador ou descrição de um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="comprador">Nome do comprador ou descrição do atendimento.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult InformarCompradorOuDescricaoAtendimentoGourmet(Double atendimentoId, String comprador)
        {
            try
            {
                ValidarUserCredentials();
                var result = GetImporter().InformarCompradorOuDescricaoAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId, comprador);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarCompradorOuDescricaoAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Informa a observação de um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento gourmet.</param>
        /// <param name="observacao">Texto de observação do atendimento.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult InformarObservacaoAtendimentoGourmet(Double atendimentoId, String observacao)
        {
            try
            {
                ValidarUserCredentials();
                var result = GetImporter().InformarObservacaoAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId, observacao);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("InformarObservacaoAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Verifica se um atendimento gourmet pode ser cancelado no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObject">Objeto serializável com os dados do atendimento gourmet.</param>
        /// <returns>Resultado indicando se o cancelamento é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeCancelarAtendimentoGourmet(byte[] zippedEntitySerializableObject)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ChecarSePodeCancelarAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObject);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeCancelarAtendimentoGourmet", ex);
            }

        }

        /// <summary>
        /// Verifica se um atendimento gourmet pode ser encerrado no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObject">Objeto serializável com os dados do atendimento gourmet.</param>
        /// <returns>Resultado indicando se o encerramento é permitido.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSePodeEncerrarAtendimentoGourmet(byte[] zippedEntitySerializableObject)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ChecarSePodeEncerrarAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObject);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSePodeEncerrarAtendimentoGourmet", ex);
            }

        }

        /// <summary>
        /// Verifica se existe um atendimento gourmet por CPF ou CNPJ no servidor.
        /// </summary>
        /// <param name="cpfCnpj">CPF ou CNPJ a ser verificado.</param>
        /// <returns>Resultado indicando se o atendimento existe.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(String cpfCnpj)
        {
            try
            {
                ValidarUserCredentials();
                // cpfCnpj is forwarded as typed, with no formatting or validation at this layer.
                return GetImporter().ChecarSeExisteAtendimentoGourmetPorCpfCnp(UserCredentialsSoapHeader.Empresa, cpfCnpj);
            }
            catch (Exception ex)
            {
                return ResultComErro("ChecarSeExisteAtendimentoGourmetPorCpfCnp", ex);
            }

        }

        /// <summary>
        /// Identifica o consumidor de um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="zippedAtendimentoMesaIdenticaConsumidor">Objeto serializável com os dados do consumidor.</param>
        /// <returns>Resultado da operação com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult IdentificarConsumidorAtendimentoGourmet(byte[] zippedAtendimentoMesaIdenticaConsumidor)
        {
            try
            {
                ValidarUserCredentials();
                // The consumer payload identifies the atendimento only inside the zipped data. The
                // importer returns its id in Result for the reload.
                var result = GetImporter().IdentificarConsumidorAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, zippedAtendimentoMesaIdenticaConsumidor);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                // Same boxed-Double requirement as the other reloads that read the id from Result.
                Double atendimentoId = ((Double)result.Result);
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("IdentificarConsumidorAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Identifica o consumidor de um atendimento gourmet delivery no servidor.
        /// </summary>
        /// <param name="zippedAtendimentoIdentificaConsumidorDelivery">Objeto serializável com os dados do consumidor delivery.</param>
        /// <returns>Resultado da operação de identificação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult IdentificarConsumidorAtendimentoGourmetDelivery(byte[] zippedAtendimentoIdentificaConsumidorDelivery)
        {
            try
            {
                ValidarUserCredentials();
                // Unlike the table flow, this returns the importer's result directly, without
                // reloading the atendimento.
                return GetImporter().IdentificarConsumidorAtendimentoGourmetDelivery(UserCredentialsSoapHeader.Empresa, zippedAtendimentoIdentificaConsumidorDelivery);
            }
            catch (Exception ex)
            {
                return ResultComErro("IdentificarConsumidorAtendimentoGourmetDelivery", ex);
            }

        }

        /// <summary>
        /// Identifica o entregador de um atendimento delivery no servidor.
        /// </summary>
        /// <param name="atendimentoId">Identificador do atendimento delivery.</param>
        /// <param name="entregadorId">Identificador do entregador.</param>
        /// <returns>Resultado com o atendimento gourmet atualizado.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult IdentificarEntregadorAtendimentoDelivery(Double atendimentoId, Double? entregadorId)
        {
            try
            {
                ValidarUserCredentials();
                // entregadorId is nullable and is passed through as-is. Whether null removes an
                // entregador is decided by the importer.
                var result = GetImporter().IdentificarEntregadorAtendimentoDelivery(UserCredentialsSoapHeader.Empresa, atendimentoId, entregadorId);
                if (!String.IsNullOrEmpty(result.Erro))
                {
                    return result;
                }
                return GetExporter().GetAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, atendimentoId);
            }
            catch (Exception ex)
            {
                return ResultComErro("IdentificarEntregadorAtendimentoDelivery", ex);
            }
        }

        /// <summary>
        /// Exporta os recebimentos de um atendimento gourmet para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados dos recebimentos.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarRecebimentosAtendimentoGourmet(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarRecebimentosAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarRecebimentosAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Efetua a transferência de itens de um atendimento gourmet no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da transferência.</param>
        /// <returns>Resultado da operação de transferência.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult EfetuarTransferenciaAtendimentoGourmet(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                // The transfer can affect more than one atendimento, so no single atendimento is
                // reloaded. The station must query again to see the new state.
                return GetImporter().EfetuarTransferenciaAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("EfetuarTransferenciaAtendimentoGourmet", ex);
            }
        }

        /// <summary>
        /// Verifica se deve gerar impressão para itens de um atendimento gourmet.
        /// </summary>
        /// <param name="zippedProdutoEmbalagemIdList">Lista de identificadores de produto embalagem serializados e compactados.</param>
        /// <returns>Resultado indicando se deve gerar impressão.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult IsGerarImpressaoAtendimentoGourmet(byte[] zippedProdutoEmbalagemIdList)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().IsGerarImpressaoAtendimentoGourmet(UserCredentialsSoapHeader.Empresa, zippedProdutoEmbalagemIdList);
            }
            catch (Exception ex)
            {
                return ResultComErro("IsGerarImpressaoAtendimentoGourmet", ex);
            }

        }

        #endregion

        #region ACOMPANHANTE

        /// <summary>
        /// Exporta os dados de aferição para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados de aferição.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarAfericoes(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarAfericoes(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarAfericoes", ex);
            }
        }

        /// <summary>
        /// Bloqueia ou desbloqueia um abastecimento no servidor.
        /// </summary>
        /// <param name="zippedAbastecimentoMdl">Objeto serializável com os dados do abastecimento.</param>
        /// <returns>Resultado da operação de bloqueio ou desbloqueio.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult BloquearDesbloquearAbastecimento(byte[] zippedAbastecimentoMdl)
        {
            try
            {
                ValidarUserCredentials();
                // The same call handles both blocking and unblocking. Which one happens is decided
                // by the data inside the payload.
                return GetImporter().BloquearDesbloquearAbastecimento(UserCredentialsSoapHeader.Empresa, zippedAbastecimentoMdl);
            }
            catch (Exception ex)
            {
                return ResultComErro("BloquearDesbloquearAbastecimento", ex);
            }
        }

        /// <summary>
        /// Exporta os dados de sangrias do caixa para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados de sangria.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarSangrias(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarSangrias(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarSangrias", ex);
            }
        }

        /// <summary>
        /// Exporta os dados de suprimentos de caixa para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados de suprimento.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarSuprimentos(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarSuprimentos(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarSuprimentos", ex);
            }
        }

        /// <summary>
        /// Exporta os dados de recebimentos para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados de recebimentos.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarRecebimentos(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarRecebimentos(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarRecebimentos", ex);
            }
        }

        /// <summary>
        /// Cancela recebimentos no servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados dos recebimentos a serem cancelados.</param>
        /// <returns>Resultado da operação de cancelamento.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult CancelarRecebimentos(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().CancelarRecebimentos(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("CancelarRecebimentos", ex);
            }
        }

        /// <summary>
        /// Exporta os dados de recarga de celular para o servidor.
        /// </summary>
        /// <param name="zippedEntitySerializableObjectCollection">Objeto serializável com os dados da recarga de celular.</param>
        /// <returns>Resultado da operação de importação.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult ExportarRecargaCelular(byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                ValidarUserCredentials();
                return GetImporter().ImportarRecargaCelular(UserCredentialsSoapHeader.Empresa, zippedEntitySerializableObjectCollection);
            }
            catch (Exception ex)
            {
                return ResultComErro("ExportarRecargaCelular", ex);
            }
        }

        #endregion
    }


}
