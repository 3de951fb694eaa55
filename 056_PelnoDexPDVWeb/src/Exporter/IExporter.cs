/*
 * Declares gourmet and delivery service queries, each scoped by a company id and returning a
 * WsResult. The map queries also take a text filter and flags that narrow the results.
 */
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Exporter
{
    public interface IExporter
    {
        WsResult GetAtendimentoGourmet(int empresaId, double atendimentoId);
        WsResult GetAtendimentosGourmetPorComandas(int empresaId, double[] comandaIds);
        WsResult GetAllAtendimentosGourmet(int empresaId);
        WsResult GetAtendimentosGourmetMapa(int empresaId, string filtro, bool isSomenteComanda, bool isSomenteLocalizacao);
        WsResult GetAtendimentosDeliveryMapa(int empresaId, string filtro, bool isSomenteSaiuEntrega);
        WsResult GetAtendimentoIdentificacaoConsumidorDelivery(int empresaId, double atendimentoId);
    }
}
