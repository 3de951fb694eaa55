/*
 * Gates web service results behind a SOAP header login check. A derived service hands its WsResult
 * to GetEntitiesResult. That WsResult comes back unchanged only if the header has the fixed login
 * and the current password and the result has empty error text. Otherwise a new WsResult carrying
 * only the error message is returned.
 */
using Veltatec.Web.Services.Lib.Protocols;
using System;
using System.Web.Services;

namespace Veltatec.Web.Services.Lib.Generic {
    public class GenericService : WebService {
        #region [ Constants ]

        protected const string SOAP_HEADER_MEMBER_NAME = "UserCredentialsSoapHeader";
        protected const string AUTHENTICATION_FAILED = "Houve falha na autenticação do uso do serviço web";
        protected const string DEFAULT_NAME_SPACE = "http://www.company.example/";

        #endregion

        #region [ Properties ]

        public UserCredentials UserCredentialsSoapHeader { get; set; }

        #endregion

        #region [ Methods ]

        protected bool IsAuthenticated() {
            bool isAuthenticated = false;

            if (UserCredentialsSoapHeader != null)
                isAuthenticated = (UserCredentialsSoapHeader.UserName == UserCredentials.VELTATEC_USER_LOGIN) && (UserCredentialsSoapHeader.Password == UserCredentials.GetVeltatecPassword());

            return isAuthenticated;
        }

        protected WsResult GetEntitiesResult(WsResult wsResult) {
            WsResult result = new WsResult();
                        
            try {
                if (!IsAuthenticated()) throw new Exception(AUTHENTICATION_FAILED);
                if (wsResult.Erro.Length > 0) throw new Exception(wsResult.Erro);

                result = wsResult;
            } catch (Exception customer) {
                result.Erro = customer.Message;
            }

            return result;
        }

        #endregion
    }
}
