/*
 * Exposes SOAP web methods for a mobile price-lookup client. Each method returns a WsResult
 * envelope: Result carries the payload and Erro carries an exception message. GetUsuario and
 * GetProdutoEmbalagemPorEAN first check the credentials supplied in UserCredentialsSoapHeader with
 * IsAuthenticatedSemVendedor, then load a single entity and pass it through Compress.
 * GetImagemProduto passes the call to GourmetBusiness.GetImagemOriginal. No method lets an
 * exception escape: each one catches it, copies the message into Erro and still returns the
 * envelope.
 */
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Veltatec.Mobile.Web.Generic;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using Veltatec.Serialization.Serializers;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq;
using Veltatec.Web.Services.Lib;
using System;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Services
{
    [WebService(Namespace = "http://www.buscapreco.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    public class MobileBuscaPrecoService : GenericServices
    {
        #region Métodos

        /// <summary>
        /// Every call starts from a fresh, empty envelope, so Result and Erro are set only by that
        /// call.
        /// </summary>
        private WsResult GetExporter()
        {
            return new WsResult();
        }

        /// <summary>
        /// The SoapHeader attribute fills the UserCredentialsSoapHeader member from the incoming
        /// request before the body runs. Its Empresa value scopes the user lookup below.
        /// </summary>
        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetUsuario(string login)
        {
            var result = GetExporter();

            try
            {
                // A failed check is raised as an exception so that it reaches Erro through the
                // same catch as query errors.
                if (!IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                var usuario = new UsuarioVW();
                // Only Id, Nome, Login and Senha are selected, matched on both the login and the
                // company in the header. The same login under another company is not returned.
                usuario = EntityUtils.GetEntityByCriteria(usuario,
                                                          ExpressionList.New(() => usuario.Id,
                                                                             () => usuario.Nome,
                                                                             () => usuario.Login,
                                                                             () => usuario.Senha),
                                                          DetachedCriteria.New(() => usuario.Login == login,
                                                                               () =>
                                                                               usuario.Empresa ==
                                                                               UserCredentialsSoapHeader.Empresa));

                result.Result = Compress(usuario);
            }
            catch (Exception ex)
            {

                // Only the message is passed back to the client. The exception type and stack
                // trace are dropped.
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetProdutoEmbalagemPorEAN(string ean)
        {
            var result = GetExporter();

            try
            {
                if (!IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                ProdutoConsultaBuscaPrecoVW produtoConsultaVO = new ProdutoConsultaBuscaPrecoVW();

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Selects four columns of the price view where the EAN equals the argument
                    // exactly.
                    var RListProdutoConsList = QueryCommand.Of(em, produtoConsultaVO).Select(
                        () => produtoConsultaVO.Produto, 
                        () => produtoConsultaVO.Descricao, 
                        () => produtoConsultaVO.PrecoVenda, 
                        () => produtoConsultaVO.Ean).Where(DetachedCriteria.New(
                        () => produtoConsultaVO.Ean == ean));

                    // Several matches yield the first one. No match yields null, which leaves both
                    // Result and Erro unset, and that is how the client sees "not found".
                    ProdutoConsultaBuscaPrecoVW produtoCons = RListProdutoConsList.ToList<ProdutoConsultaBuscaPrecoVW>().FirstOrDefault();

                    if (produtoCons != null)
                    {
                        result.Result = Compress(produtoCons);
                    }
                }

            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetImagemProduto(double idProduto)
        {
            var result = GetExporter();

            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // The return value of GetImagemOriginal is stored as is, without going through
                    // Compress like the other methods.
                    result.Result = PelnoDex.Business.Operacoes.Atendimento.Mesa.GourmetBusiness.GetImagemOriginal(em, idProduto);
                }
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Serializes the object to a JSON string through the factory, casting the serializer to
        /// ISerializer&lt;string&gt;, then zips that string into bytes. The client must unzip the
        /// bytes before it parses the JSON.
        /// </summary>
        protected byte[] Compress<T>(T obj)
        {
            var serializer = SerializerFactory.CreateSerializer(Veltatec.Serialization.Enums.SerializationType.Json);

            return CompressUtils.Zip(((ISerializer<string>)serializer).Serialize(obj));
        }

        #endregion
    }
}
