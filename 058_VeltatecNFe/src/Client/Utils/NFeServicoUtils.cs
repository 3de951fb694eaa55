/*
 * Probes SEFAZ web service endpoints over HTTPS with a client certificate and reports a tuple of
 * success flag, status code, reason text and exception. The status query first probes the
 * authorization WSDL URL. Only when that HTTP GET succeeds does it call the service's status
 * operation. The two public WSDL checks choose their URL through NFeServiceUrlHelper and share one
 * private probe that sends the GET.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.Servicos.Status;
using Veltatec.NFe.Url;
using Veltatec.NFe.Wsdl;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.NFe.Client.Utils
{
    public static class NFeServicoUtils
    {
        public static async Task<(bool isSuccessful, int cStatResponse, string xMotivoResponse, Exception exceptionResponse)> NFeStatusServicoAsync
        (ISefazServico service, string modelo, X509Certificate2 certificado)
        {
            // The gate probes the authorization WSDL, not the status WSDL. On failure, its HTTP
            // code or connection error is passed back unchanged.
            var (isSuccessful, cStatResponse, xMotivoResponse, exceptionResponse) = await ChecarAutorizacaoWsdlAsync(service, modelo, certificado);

            if (!isSuccessful)
                return (isSuccessful, cStatResponse, xMotivoResponse, exceptionResponse);

            // This call is synchronous and not wrapped in a try, so any exception it throws
            // reaches the caller.
            var retConsStatServ = service.NFeStatusServico(modelo, certificado).RetornoServico;
            var cStat = retConsStatServ.cStat;
            var xMotivo = retConsStatServ.xMotivo;
            // Only cStat 107 counts as success. Any other code is still returned with its xMotivo
            // and a null exception.
            isSuccessful = retConsStatServ.cStat == 107;

            return (isSuccessful, cStat, xMotivo, null);
        }

        public static async Task<(bool isSuccessful, int cStatResponse, string xMotivoResponse, Exception exceptionResponse)> ChecarStatusServicoWsdlAsync(ISefazServico service, string modelo, X509Certificate2 certificado)
                            => await ChecarWdslUrlAsync(service, NFeServiceUrlHelper.GetStatusServicoWsdl(service, modelo), certificado);

        public static async Task<(bool isSuccessful, int cStatResponse, string xMotivoResponse, Exception exceptionResponse)> ChecarAutorizacaoWsdlAsync(ISefazServico service, string modelo, X509Certificate2 certificado, CancellationToken cancellationToken = default)
                            => await ChecarWdslUrlAsync(service, NFeServiceUrlHelper.GetAutorizacaoWsdlUrl(service, modelo), certificado, cancellationToken);

        private static async Task<(bool isSuccessful, int cStatResponse, string xMotivoResponse, Exception exceptionResponse)> ChecarWdslUrlAsync(ISefazServico service, string url, X509Certificate2 certificado, CancellationToken cancellationToken = default)
        {
            Exception exceptionResponse = null;
            var estado = service.Estado;

            // The timeout is 1 second, or 2 for GO and MA. A request that runs past it throws, and
            // the catch below turns that into cStat 0.
            var seconds = 1;
            if (estado == Estado.GO || estado == Estado.MA)
                seconds = 2;

            // The handler and client are created and disposed on each call, so the certificate is
            // attached only to this probe.
            using (var clientHandler = new HttpClientHandler())
            {
                clientHandler.ClientCertificates.Add(certificado);

                using (var client = new HttpClient(clientHandler))
                {
                    client.Timeout = TimeSpan.FromSeconds(seconds);

                    try
                    {
                        using (var request = new HttpRequestMessage(HttpMethod.Get, NFeServicoSoap12.GetUrl(url)))
                        using (var response = await client.SendAsync(request, cancellationToken))
                        {
                            // Here cStatResponse holds the HTTP status code, such as 200 or 404,
                            // not a SEFAZ cStat, and xMotivo is that code's description.
                            var cStatResponse = (int)response.StatusCode;
                            var isSuccessful = response.IsSuccessStatusCode;
                            var xMotivoResponse = ((HttpStatusCode)cStatResponse).Description();

                            return (isSuccessful, cStatResponse, xMotivoResponse, exceptionResponse);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any thrown exception, including a timeout or cancellation, gives cStat 0
                        // and a message naming the URL, with the exception returned.
                        var cStatResponse = 0;
                        var isSuccessful = false;
                        var xMotivoResponse = "Não foi possível estabelecer conexão com a Sefaz." + StringUtils.NewLine(1) + "URL: '" + url + "'.";
                        exceptionResponse = e;

                        return (isSuccessful, cStatResponse, xMotivoResponse, exceptionResponse);
                    }
                }
            }
        }
    }
}
