// Stand-in for the vendor's release service (LiberacaoService.asmx, SOAP): the ERP asks it to release a
// contract period; the stand-in releases nothing, every request is refused.
using System;
using System.Collections.Generic;

namespace ApiServers
{
    public class LiberacaoApi
    {
        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["POST LiberacaoService"] = (arg, body) => Recusar();
        }

        /// <summary>
        /// The IsLiberado answer with its error set and no release password.
        /// </summary>
        private static Reply Recusar()
        {
            return new Reply
            {
                ContentType = "text/xml",
                Body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                       "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                       "<IsLiberadoResponse xmlns=\"http://tempuri.org/\"><IsLiberadoResult>" +
                       "<Count>0</Count><Erro>Sistema não liberado.</Erro>" +
                       "</IsLiberadoResult></IsLiberadoResponse></soap:Body></soap:Envelope>"
            };
        }
    }
}
