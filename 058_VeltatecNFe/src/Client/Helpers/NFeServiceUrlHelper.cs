/*
 * Resolves the WSDL address for each SEFAZ service type from the environment and state configured
 * on an ISefazServico, plus the document model. Each public extension fixes one TipoServico and
 * delegates to the private GetWsdlUrl. GetWsdlUrl asks NFeServiceUrl.GetNFeServiceUrl for the
 * matching entry and returns only its WsdlUrl.
 */
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Url.Enums;
using Veltatec.NFe.Url.Urls;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeServiceUrlHelper
    {
        public static string GetRecepcaoEventoWsdlUrl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.RecepcaoEvento, modelo);
        }

        public static string GetInutilizacaoWsdl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.Inutilizacao, modelo);
        }

        public static string GetConsultaWsdl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.Consulta, modelo);
        }

        public static string GetAutorizacaoWsdlUrl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.Autorizacao, modelo);
        }

        public static string GetRetAutorizacaoWsdl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.RetAutorizacao, modelo);
        }

        public static string GetStatusServicoWsdl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.StatusServico, modelo);
        }

        public static string GetNFeDistribuicaoDFeWsdl(this ISefazServico service, string modelo)
        {
            return GetWsdlUrl(service, TipoServico.NFeDistribuicaoDFe, modelo);
        }

        private static string GetWsdlUrl(this ISefazServico service, TipoServico tipoServico, string modelo)
        {
            // The environment enum is cast to int for the lookup. The lookup combines it with the
            // service type, the service's state and the modelo string, such as "55".
            var wsdlUrl = NFeServiceUrl
                          .GetNFeServiceUrl((int) service.Ambiente, tipoServico, service.Estado, modelo)
                          .WsdlUrl;

            return wsdlUrl;
        }
    }
}
