/*
 * Produces CSV exports of service-point master data: points of sale, sales channels, tabs, tab
 * locations and couriers. Each method pairs a model type with a query that an extension method
 * builds over a view or table name, then hands both to GetCsvResult. Two exports depend on company
 * settings read through PelnoDexIntegratorBusiness for EmpresaId. When a setting is off, the
 * method calls the query-less GetCsvResult overload, so no query is built.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Atendimento;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    /// <summary>
    /// Service-point master data from the PelnoDex database.
    /// </summary>
    public class AtendimentoPelnoDexRepository : PelnoDexRepository, IAtendimentoRepository
    {
        public Model.Results.CsvResult PontosDeVendasCsv()
        {
            return GetCsvResult<PontoVenda>(this.PontoVendaCsvQueryTyple(VW_CAD_PONTO_VENDA_PDV));
        }

        public Model.Results.CsvResult CanaisDeVendasCsv()
        {
            // Channels are queried only when the CRM module is released for this company.
            return PelnoDexIntegratorBusiness.IsModuloLiberado(EmpresaId, "CRM")
                    ? GetCsvResult<CanalVenda>(this.CanalVendaCsvQueryTyple(TB_CAD_CANAL_VENDA_PDV))
                    : GetCsvResult<CanalVenda>();
        }

        public Model.Results.CsvResult ComandasCsv(System.Collections.Generic.IList<double> comandaIds)
        {
            return GetCsvResult<Comanda>(this.ComandaCsvQueryTyple(VW_CAD_COMANDA_PDV, comandaIds, EmpresaId));
        }

        public Model.Results.CsvResult LocalizacoesDeComandasCsv()
        {
            // Locations are read only when the company is set to ask for a location on opening a
            // tab, and the query builder also receives EmpresaId.
            return PelnoDexIntegratorBusiness.IsPedirLocalizacaoAoAbrirComanda(EmpresaId)
                    ? GetCsvResult<LocalizacaoComanda>(this.LocalizacaoComandaCsvQueryTyple(VW_CAD_LOCALIZACAO_COMANDA_PDV, EmpresaId))
                    : GetCsvResult<LocalizacaoComanda>();
        }

        public Model.Results.CsvResult EntregadoresCsv()
        {
            return GetCsvResult<Entregador>(this.EntregadorCsvQueryTyple(VW_CAD_ENTREGADOR_PDV));
        }
    }
}
