using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using System;

namespace Veltatec.NFe.Business.Service {

    /// <summary>
    /// Class WsServicePL_009o.
    /// </summary>
    public class WsServicePL_009o : WsServicePL_009 {

        /// <summary>
        /// Initializes a new instance of the <see cref="WsServicePL_009o"/> class.
        /// </summary>
        /// <param name="ambiente">The ambiente.</param>
        /// <param name="estado">Estado.</param>
        /// <param name="isGravarLogRequestResponse">If set to <c>true</c> [is gravar log request response].</param>
        public WsServicePL_009o(TipoAmbiente ambiente, Estado estado, string serverPath, Boolean isGravarLogRequestResponse)
            : base(PacoteLiberacao.PL_009O, ambiente, estado, serverPath, isGravarLogRequestResponse) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WsServicePL_009o"/> class.
        /// </summary>
        /// <param name="ambiente">The ambiente.</param>
        /// <param name="uf">Estado.</param>
        /// <param name="isGravarLogRequestResponse">If set to <c>true</c> [is gravar log request response].</param>
        public WsServicePL_009o(TipoAmbiente ambiente, String uf, string serverPath, Boolean isGravarLogRequestResponse) : this(ambiente, WsService.GetEstadoPorNome(uf), serverPath, isGravarLogRequestResponse) { }
    }
}
