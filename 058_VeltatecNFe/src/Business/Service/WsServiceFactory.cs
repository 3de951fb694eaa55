/*
 * Chooses a web-service implementation for a release package and passes the environment, state
 * code, server path and logging flag to its constructor. The integer overload only turns the state
 * code into text and delegates.
 */
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using System.Xml.Serialization;

namespace Veltatec.NFe.Business.Service {
    public static class WsServiceFactory {
        public static IWsService CreateService(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, int uf, string serverPath, bool isGravarLogRequestResponse) {
            // For example, a state code of 35 is passed on as "35".
            return CreateService(pacoteLiberacao, ambiente, System.Convert.ToString(uf), serverPath, isGravarLogRequestResponse);
        }

        public static IWsService CreateService(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, string uf, string serverPath, bool isGravarLogRequestResponse) {
            switch(pacoteLiberacao) {
                case PacoteLiberacao.PL_009G:
                    return new WsServicePL_009g(ambiente, uf, serverPath, isGravarLogRequestResponse);

                case PacoteLiberacao.PL_009K:
                    return new WsServicePL_009k(ambiente, uf, serverPath, isGravarLogRequestResponse);

                // Any package other than PL_009G or PL_009K, including PL_009O, gets the PL_009o
                // service.
                default:
                    return new WsServicePL_009o(ambiente, uf, serverPath, isGravarLogRequestResponse);

            }
        }
    }
}
