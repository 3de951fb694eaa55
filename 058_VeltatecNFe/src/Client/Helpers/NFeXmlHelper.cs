/*
 * Builds, signs and validates NF-e XML. It fills the argument objects from the service's settings,
 * delegates to XmlDocumentHelper, and wraps the returned key and both XML documents in an
 * NFeXmlResult. ValidarNFeXml only validates an existing document, using the service's version,
 * type and XSD path.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Veltatec.NFe.Client.Helpers
{
    public static class NFeXmlHelper
    {
        public static void ValidarNFeXml(this ISefazServico service, XmlDocument nfeXml)
        {
            XmlDocumentHelper.ValidarNFeXml(service.VersaoNFe, service.GetType(), service.ServerPath, nfeXml);
        }

        public static NFeXmlResult GerarAssinarValidarNFeXml(this ISefazServico service, InfArgs args, Model.NFe nfe, string chNFe = null)
        {
            // Any version, environment, path, type or package already set on args is overwritten
            // with the service's values, so the caller's args object is changed by this call.
            args.Versao = service.VersaoNFe;
            args.TipoAmbiente = service.Ambiente;
            args.ServerPath = service.ServerPath;
            args.Type = service.GetType();
            args.PacoteLiberacao = service.PacoteLiberacao;

            // The helper returns the access key it used or generated, together with the unsigned
            // and the signed documents.
            var (retChNFe, nfeXml, nfeXmlAssinado) = XmlDocumentHelper.GerarAssinarValidarNFeXml(args, nfe, chNFe);

            var result = new NFeXmlResult
                         {
                             Versao = EnumUtils.Description(service.VersaoNFe),
                             chNFe = retChNFe,
                             NFeXml = nfeXml,
                             NFeXmlAssinado = nfeXmlAssinado
                         };

            return result;
        }

        /// <summary>
        /// Differs from the overload above by taking the certificate instead of a prebuilt NFe
        /// model. The helper receives only the InfNFeArgs, so no chNFe can be supplied.
        /// </summary>
        public static NFeXmlResult GerarAssinarValidarNFeXml(this ISefazServico service, InfNFeArgs args, X509Certificate2 certificado)
        {
            args.Versao = service.VersaoNFe;
            args.TipoAmbiente = service.Ambiente;
            args.ServerPath = service.ServerPath;
            args.Type = service.GetType();
            args.PacoteLiberacao = service.PacoteLiberacao;
            args.Certificado = certificado;

            var (retChNFe, nfeXml, nfeXmlAssinado) = XmlDocumentHelper.GerarAssinarValidarNFeXml(args);

            var result = new NFeXmlResult
                         {
                             Versao = EnumUtils.Description(service.VersaoNFe),
                             chNFe = retChNFe,
                             NFeXml = nfeXml,
                             NFeXmlAssinado = nfeXmlAssinado
                         };

            return result;
        }
    }
}
