/*
 * Performs electronic invoice web service operations: status query, lot submission and receipt
 * query, situation query, number voiding, events and document distribution. Each operation builds
 * its request XML through WsService1 and resolves the endpoint through NFeServiceURL from
 * Ambiente, Estado and modelo. It then gets a SOAP client from CreateWsClient, calls the web
 * method by reflection and deserializes the returned node into a result wrapper. Client classes
 * are generated at runtime from the service WSDL, compiled into a DLL cached under ServerPath and
 * loaded from there on later calls. Ambiente, Estado, ServerPath and the version strings are state
 * shared by every call, so they must be set before any operation runs.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Veltatec.Base.Utils;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Exceptions;
using Veltatec.NFe.Business.Service.WsResults;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Model.Servicos.Enums;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Model.Servicos.Inutilizacao;
using Veltatec.NFe.Model.Servicos.Recepcao;
using Veltatec.NFe.Model.Servicos.Status;
using Veltatec.NFe.Util.Utils;

namespace Veltatec.NFe.Business.Service
{
    public class WsService : IWsService
    {
        /// <summary>
        /// Timeout in milliseconds, so 10000 is ten seconds. It applies to every WSDL and schema
        /// download and is the default for the status, receipt, voiding, correction and
        /// manifestation calls.
        /// </summary>
        public const int CLIENT_TIME_OUT = 10000;

        /// <summary>
        /// WebClient that attaches the signing certificate to each request it creates. It is used
        /// only to download the WSDL and its imported schemas.
        /// </summary>
        private sealed class NFeWebClient : WebClient
        {
            private readonly X509Certificate certificate;

            public NFeWebClient(X509Certificate certificate) => this.certificate = certificate;

            protected override WebRequest GetWebRequest(Uri address)
            {
                // The cast needs the address to produce an HttpWebRequest, so WSDL and schema
                // locations must be http or https URLs.
                var webRequest = (HttpWebRequest)base.GetWebRequest(address);
                webRequest.ClientCertificates.Add(certificate);
                // The download timeout is always CLIENT_TIME_OUT, whatever timeout the web call
                // itself is given.
                webRequest.Timeout = CLIENT_TIME_OUT;
                return webRequest;
            }
        }

        public TipoAmbiente Ambiente { get; set; }

        public PacoteLiberacao PacoteLiberacao { get; set; }

        /// <summary>
        /// Only derived classes set Estado. It chooses the endpoint and is written into most
        /// request XMLs.
        /// </summary>
        public Estado Estado { get; protected set; }

        /// <summary>
        /// Root folder for the NFeAssemblys proxy cache and the NFeLog request and response files.
        /// It is also passed to every WsService1 call.
        /// </summary>
        public string ServerPath { get; protected set; }

        /// <summary>
        /// When true, SalvarArquivoXml writes each request and response to disk. Otherwise the
        /// logging hooks do nothing.
        /// </summary>
        public bool IsGravarLogRequestResponse { get; protected set; }

        public string VersaoNFe { get; protected set; }

        public string VersaoAutorizacao { get; protected set; }

        public string VersaoConsultaProtocolo { get; protected set; }

        public string VersaoStatusServico { get; protected set; }

        public string VersaoRecepcaoEventoCancNFe { get; protected set; }

        public string VersaoRecepcaoEventoCCe { get; protected set; }

        public string VersaoRecepcaoEventoManifestaDest { get; protected set; }

        public string VersaoRecepcaoEventoNFeDistDFe { get; protected set; }

        public string VersaoInutilizacao { get; protected set; }

        public WsService()
        {
            // ServicePointManager.SecurityProtocol is process-wide, so every construction resets
            // the allowed protocols for all connections in the process, not just for this
            // instance.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // Default layout versions sent in each request. The events use their own versions, and
            // distribution uses 1.01. Derived classes can change them through the protected
            // setters.
            VersaoNFe = "3.10";
            VersaoConsultaProtocolo = "3.10";
            VersaoAutorizacao = "3.10";
            VersaoStatusServico = "3.10";
            VersaoInutilizacao = "3.10";
            VersaoRecepcaoEventoCancNFe = "1.00";
            VersaoRecepcaoEventoCCe = "1.00";
            VersaoRecepcaoEventoManifestaDest = "1.00";
            VersaoRecepcaoEventoNFeDistDFe = "1.01";
        }

        /// <summary>
        /// The public operations only forward to the protected or private Get methods, where the
        /// request building and the web call happen.
        /// </summary>
        public WsRetConsStatServ ConsultarStatusServidor(string modelo, X509Certificate2 certificado)
        {
            return GetConsultarStatusServidor(modelo, certificado);
        }

        public WsRetConsSitNFe ConsultarSituacaoNFe(string chNFe, X509Certificate2 certificado)
        {
            return GetConsultarSituacaoNFe(chNFe, certificado);
        }

        /// <summary>
        /// timeout is in milliseconds and is passed directly to the generated client.
        /// </summary>
        public WsRetEnviNFe EnviarLoteNFe(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int timeout)
        {
            return GetEnviarLoteNFe(idLote, indSinc, nfeXml, modelo, certificado, timeout);
        }

        public WsRetConsReciNFe ConsultarLoteNFe(string nRec, string modelo, X509Certificate2 certificado)
        {
            return GetConsultarLoteNFe(nRec, modelo, certificado);
        }

        public WsRetInutNFe InutilizarNFe(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado)
        {
            return GetInutilizarNFe(cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado);
        }

        /// <summary>
        /// Cancellation is the only event call that takes a caller timeout. Correction and
        /// manifestation always use CLIENT_TIME_OUT.
        /// </summary>
        public WsRetEnvEvento CancelarNFe(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idlote, X509Certificate2 certificado, int timeout)
        {
            return GetRecepcaoEventoCancelamentoNFe(nProt, xJust, cnpj, chNFe, nSeqEvento, idlote, certificado, timeout);
        }

        public WsRetEnvEvento CartaCorrecaoNFe(string xCorrecao, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado)
        {
            return GetRecepcaoEventoCartaCorrecaoNFe(xCorrecao, cnpj, chNFe, nSeqEvento, idLote, certificado);
        }

        public WsRetEnvEvento ManifestacaoDestinatarioNFe(string xJust, string cnpj, string chNFe, int nSeqEvento, long idLote, TipoEventoManifestacaoDestinatario tipoEvento, X509Certificate2 certificado)
        {
            return GetRecepcaoEventoManifestacaoDestinatarioNFe(xJust, cnpj, tipoEvento, chNFe, nSeqEvento, idLote, certificado);
        }

        public WsRetDistDFeInt DistribuicaoDFeInteresse(string cnpj, string chNFe, string ultNSU, X509Certificate2 certificado)
        {
            return GetDistribuicaoDFeInteresse(cnpj, chNFe, ultNSU, certificado);
        }

        /// <summary>
        /// Virtual so derived classes can replace it. The base version passes VersaoNFe to
        /// WsService1.
        /// </summary>
        public virtual XmlDocument GerarNFeProcXml(string nfeXml, protNFe protNFe)
        {
            return WsService1.GerarNFeProcXml(nfeXml, protNFe, VersaoNFe);
        }

        /// <summary>
        /// Passes the current VersaoNFe, Ambiente, PacoteLiberacao, concrete type and ServerPath,
        /// so it depends on the same instance state as the web calls.
        /// </summary>
        public virtual GerarAssinarValidarNFeXmlResult GerarAssinarValidarNFeXml(InfNFeArgs args, X509Certificate2 certificado)
        {
            return WsService1.GerarAssinarValidarNFeXml(VersaoNFe, Ambiente, PacoteLiberacao, args, certificado, GetType(), ServerPath);
        }

        /// <summary>
        /// These WSDL getters only resolve a URL for the current Ambiente and Estado. They make no
        /// network call and need no certificate.
        /// </summary>
        public string GetRecepcaoEventoWsdlUrl(string modelo)
        {
            return GetWsdlUrl(TipoServico.RecepcaoEvento, modelo);
        }

        public string GetInutilizacaoWsdl(string modelo)
        {
            return GetWsdlUrl(TipoServico.Inutilizacao, modelo);
        }

        public string GetConsultaWsdl(string modelo)
        {
            return GetWsdlUrl(TipoServico.ConsultaProtocolo, modelo);
        }

        public string GetAutorizacaoWsdlUrl(string modelo)
        {
            return GetWsdlUrl(TipoServico.Autorizacao, modelo);
        }

        public string GetRetAutorizacaoWsdl(string modelo)
        {
            return GetWsdlUrl(TipoServico.RetAutorizacao, modelo);
        }

        public string GetStatusServicoWsdl(string modelo)
        {
            return GetWsdlUrl(TipoServico.StatusServico, modelo);
        }

        public string GetNFeDistribuicaoDFeWsdl(string modelo)
        {
            return GetWsdlUrl(TipoServico.NFeDistribuicaoDFe, modelo);
        }

        /// <summary>
        /// Downloads the WSDL, adds the schemas it imports, generates SOAP 1.2 client code and
        /// compiles it to outputAssembly on disk. Any import warning or compile error throws, so
        /// CreateWsClient never reaches the load step after a failed import.
        /// </summary>
        private void ImportarWsdl(string wsdlUrl, X509Certificate2 certificado, string assembliesPath, string outputAssembly)
        {
            using (NFeWebClient wsdlClient = new NFeWebClient(certificado))
            {
                using (Stream stream = wsdlClient.OpenRead(wsdlUrl))
                {
                    ServiceDescription description = ServiceDescription.Read(stream);
                    ServiceDescriptionImporter serviceDescriptionImport = new ServiceDescriptionImporter();
                    // Only SOAP 1.2 bindings are imported. A WSDL without one yields import
                    // warnings and therefore an exception below.
                    serviceDescriptionImport.ProtocolName = "Soap12";
                    serviceDescriptionImport.Style = ServiceDescriptionImportStyle.Client;
                    serviceDescriptionImport.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties;

                    // No app settings file or base URL is given, so the generated code contains
                    // only what is read from the WSDL and the schemas added below.
                    serviceDescriptionImport.AddServiceDescription(description, null, null);

                    foreach (XmlSchema schema in description.Types.Schemas)
                    {
                        // Includes holds include, import and redefine entries, and only imports
                        // are fetched. The schemas fetched here are not scanned for further
                        // imports.
                        foreach (XmlSchemaObject xmlSchemaObject in schema.Includes)
                        {
                            XmlSchemaImport import = xmlSchemaObject as XmlSchemaImport;
                            if (import != null)
                            {
                                Uri u = new Uri(wsdlUrl);
                                // A relative SchemaLocation such as "a.xsd" resolves against the
                                // directory of wsdlUrl. An absolute location is used unchanged.
                                // The download uses the same certificate client.
                                Uri u2 = new Uri(u, import.SchemaLocation);

                                using (Stream stream2 = wsdlClient.OpenRead(u2))
                                {
                                    XmlSchema importXmlSchema = XmlSchema.Read(stream2, null);
                                    serviceDescriptionImport.Schemas.Add(importXmlSchema);
                                }
                            }
                        }
                    }

                    // The CodeNamespace has no name, so generated types sit in the global
                    // namespace. Their FullName is then the bare class name, which CreateWsClient
                    // compares with ServiceName.
                    var codeNamespace = new CodeNamespace();
                    var compileUnit = new CodeCompileUnit();
                    compileUnit.Namespaces.Add(codeNamespace);

                    ServiceDescriptionImportWarnings warning = serviceDescriptionImport.Import(codeNamespace, compileUnit);
                    // ServiceDescriptionImportWarnings is a flags enum. Any nonzero flag aborts,
                    // and the message lists the flag names.
                    if (warning > 0)
                    {
                        throw new InvalidOperationException(string.Format("Warning Web Service Description: {0}.", warning));
                    }

                    using (CodeDomProvider codeDomProvider = CodeDomProvider.CreateProvider("CSharp"))
                    {
                        var referencedAssemblies = new[] { "System.Web.Services.dll", "System.Xml.dll" };
                        // keepFiles is false, so the compiler's intermediate files are created in
                        // assembliesPath and deleted afterwards.
                        var tempFileCollection = new TempFileCollection(assembliesPath, false);
                        var compilerParameters = new CompilerParameters(referencedAssemblies)
                        {
                            OutputAssembly = outputAssembly,
                            CompilerOptions = "/optimize",
                            GenerateExecutable = false,
                            GenerateInMemory = false,
                            TempFiles = tempFileCollection
                        };

                        CompilerResults compilerResults = codeDomProvider.CompileAssemblyFromDom(compilerParameters, compileUnit);
                        if (compilerResults.Errors.Count > 0)
                        {
                            // Collects every compiler error, one per line, under a header with the
                            // target path, then throws them as one exception.
                            var result = new StringBuilder("Erros encontrados ao complilar Web Service Description: " + compilerResults.PathToAssembly + "." + NewLine(2));
                            foreach (CompilerError compilerError in compilerResults.Errors)
                            {
                                result.AppendLine(compilerError.ToString());
                            }

                            throw new InvalidOperationException(result.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a configured proxy for nfeService. Each generated DLL is named after the service
        /// key and this assembly's version, so it is compiled once per key and version and reused
        /// after that. Any failure ends as a SoapException, WebException or
        /// InvalidOperationException.
        /// </summary>
        private SoapHttpClientProtocol CreateWsClient(NFeServiceURL nfeService, X509Certificate2 certificado, int timeout)
        {
            try
            {
                // Checked before any disk or network work. The certificate is needed both to
                // download the WSDL and to call the service.
                if (certificado == null)
                {
                    throw new InvalidOperationException("Certificado digital não definido.");
                }

                if (string.IsNullOrEmpty(ServerPath))
                {
                    throw new InvalidOperationException("'ServerPath' não definido.");
                }

                // The version becomes part of every cached DLL name. A new build therefore
                // compiles fresh proxies, and the cleanup below can find proxies from older
                // builds.
                var versao = AssemblyUtils.GetVersion(Assembly.GetExecutingAssembly(), true);

                var assembliesPath = Path.Combine(ServerPath, "NFeAssemblys");
                if (!Directory.Exists(assembliesPath))
                {
                    try
                    {
                        Directory.CreateDirectory(assembliesPath);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Falha ao criar diretório '" + assembliesPath + "'.", ex);
                    }
                }

                // For example, key K with version v2 gives K_v2.dll inside
                // ServerPath/NFeAssemblys.
                var assemblyKey = nfeService.Key + "_" + versao + ".dll";
                var outputAssembly = Path.Combine(assembliesPath, assemblyKey);
                var outputAssemblyFileInfo = new FileInfo(outputAssembly);
                // An existing file is treated as valid and loaded without checking it. A changed
                // WSDL is not fetched again until the version changes or the file is deleted.
                if (!outputAssemblyFileInfo.Exists)
                {
                    // remove assemblies antigos do diretório
                    var assDirInfo = new DirectoryInfo(assembliesPath);
                    // Deletes any file matching *_v* whose name does not contain the current
                    // version. With version v2, A_v1.dll is removed and B_v2.dll is kept. A failed
                    // delete, for example of a DLL already loaded into the process, is ignored.
                    var assFiles = assDirInfo.GetFiles("*_v*");
                    foreach (var assFile in assFiles)
                    {
                        if (!assFile.Name.Contains(versao))
                        {
                            try
                            {
                                assFile.Delete();
                            }
                            catch
                            {
                                // ignora erros
                            }
                        }
                    }

                    var wsdlUrl = nfeService.WsdlUrlToImport;
                    try
                    {
                        // Each catch keeps the exception type. SoapException keeps its Code,
                        // WebException keeps Status and Response, and anything else becomes
                        // InvalidOperationException. All three add the WSDL URL to the message.
                        ImportarWsdl(wsdlUrl, certificado, assembliesPath, outputAssemblyFileInfo.FullName);
                    }
                    catch (SoapException ex)
                    {
                        throw new SoapException("Falha ao importar WSDL." + NewLine() + ExceptionUtils.GetMessages(ex) + NewLine() + "URL: " + wsdlUrl, ex.Code);
                    }
                    catch (WebException ex)
                    {
                        throw new WebException("Falha ao importar WSDL." + NewLine() + ExceptionUtils.GetMessages(ex) + NewLine() + "URL: " + wsdlUrl, ex, ex.Status, ex.Response);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Falha ao importar WSDL." + NewLine() + ExceptionUtils.GetMessages(ex) + NewLine() + "URL: " + wsdlUrl, ex);
                    }
                }

                // LoadFrom for a path already loaded returns the loaded assembly, so repeated
                // calls do not load the file again. Loaded assemblies stay in the process.
                var assembly = Assembly.LoadFrom(outputAssemblyFileInfo.FullName);
                var asmTypes = assembly.GetTypes();
                var serviceName = nfeService.ServiceName;
                Type type = assembly.GetType(serviceName);
                // If ServiceName does not match, an assembly holding exactly one type falls back
                // to that type. With several types, the error lists all of them to help fix the
                // name.
                if (type == null && asmTypes.Length == 1)
                {
                    type = assembly.GetType(asmTypes[0].FullName);
                }

                if (type == null)
                {
                    var types = new StringBuilder();
                    foreach (var asmType in asmTypes)
                    {
                        types.AppendLine(asmType.FullName);
                    }
                    throw new InvalidOperationException(string.Format("Serviço '{0}' em '{1}' não encontrado.{2}Tipos existentes:{3}{4}", serviceName, assemblyKey, NewLine(2), NewLine(1), types));
                }

                // The cast throws InvalidCastException if the type does not derive from
                // SoapHttpClientProtocol. The outer catch turns that into an
                // InvalidOperationException.
                var ws = (SoapHttpClientProtocol)Activator.CreateInstance(type);
                if (ws == null)
                {
                    throw new InvalidOperationException("Serviço '" + serviceName + "' inválido em '" + assemblyKey + "'.");
                }

                ws.ClientCertificates.Add(certificado);
                // The endpoint comes from nfeService.Url and overrides whatever address the WSDL
                // declared. The timeout is in milliseconds.
                ws.Url = nfeService.Url;
                ws.Timeout = timeout;
                return ws;
            }
            catch (SoapException)
            {
                throw;
            }
            catch (WebException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(ExceptionUtils.GetMessages(ex), ex);
            }
        }

        /// <summary>
        /// Calls a web method on the generated client by name. The return value must be an XmlNode,
        /// because the result is cast to one. A missing method raises AbortException, which passes
        /// through without extra wrapping.
        /// </summary>
        private XmlNode ClientInvokeMember(SoapHttpClientProtocol client, string methodName, object[] args)
        {
            try
            {
                Type clientType = client.GetType();

                // GetMethod looks up by name only, so a name the generated class overloads throws
                // AmbiguousMatchException. That exception reaches the generic catch below.
                if (clientType.GetMethod(methodName) == null)
                {
                    throw new AbortException("Método '" + methodName + "' inválido em " + clientType.FullName + ".");
                }

                try
                {
                    return (XmlNode)clientType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, client, args);
                }
                catch (TargetInvocationException tiEx)
                {
                    // Reflection wraps the service's exceptions in TargetInvocationException.
                    // Rethrowing the inner exception lets SOAP faults and network errors reach
                    // their own catches instead of the generic one.
                    throw tiEx.InnerException ?? tiEx;
                }
            }
            catch (AbortException)
            {
                throw;
            }
            catch (SoapException ex)
            {
                var clientId = client.GetType().Name;
                var message = "Falha ao consumir webservice: " + clientId + NewLine() + ExceptionUtils.GetMessages(ex) + NewLine() + "URL: " + client.Url;
                throw new SoapException(message, ex.Code, ex);
            }
            catch (WebException ex)
            {
                var clientId = client.GetType().Name;
                var message = "Falha ao consumir webservice: " + clientId + NewLine() + ExceptionUtils.GetMessages(ex) + NewLine() + "URL: " + client.Url;
                throw new WebException(message, ex, ex.Status, ex.Response);
            }
            catch (Exception ex)
            {
                var clientId = client.GetType().Name;
                var message = "Falha ao consumir webservice: " + clientId + NewLine() + ExceptionUtils.GetMessages(ex) + NewLine() + "URL: " + client.Url;
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// onRequest runs before the call and onResponse only after it succeeds. When the call
        /// throws, no response hook runs. Either hook may be null.
        /// </summary>
        private XmlNode ClientInvokeMember(SoapHttpClientProtocol client, string methodName, XmlNode nfeDadosMsg, Action<XmlNode> onRequest, Action<XmlNode> onResponse)
        {
            onRequest?.Invoke(nfeDadosMsg);

            var nodeResult = ClientInvokeMember(client, methodName, new object[] { nfeDadosMsg });

            onResponse?.Invoke(nodeResult);

            return nodeResult;
        }

        /// <summary>
        /// Same as the plain overload, except for method names containing zip in any case. If the
        /// client exposes that exact name, the request XML is zipped, Base64 encoded and sent as a
        /// string to the name cut off before zip.
        /// </summary>
        private XmlNode ClientInvokeMemberLoteNFe(SoapHttpClientProtocol client, string methodName, XmlNode nfeDadosMsg, Action<XmlNode> onRequest, Action<XmlNode> onResponse)
        {
            onRequest?.Invoke(nfeDadosMsg);

            object[] args;
            string newMethodName;
            try
            {
                //methodName: "nfeAutorizacaoLote" foi modificado para "nfeAutorizacaoLoteZip"
                const string suffixWithOutZip = "zip";
                // For nfeAutorizacaoLoteZip the match is at index 18, so the string is passed to
                // nfeAutorizacaoLote. Without a match, or if the client lacks the full name, the
                // XmlNode goes unchanged to methodName.
                var index = methodName.IndexOf(suffixWithOutZip, StringComparison.OrdinalIgnoreCase);
                if (index >= 0 && client.GetType().GetMethod(methodName) != null)
                {
                    var nfeDadosMsgInBase64 = Convert.ToBase64String(CompressUtils.Zip(nfeDadosMsg.OuterXml));
                    args = new object[] { nfeDadosMsgInBase64 };
                    newMethodName = methodName.Substring(0, index);
                }
                else
                {
                    args = new object[] { nfeDadosMsg };
                    newMethodName = methodName;
                }
            }
            catch
            {
                args = new object[] { nfeDadosMsg };
                newMethodName = methodName;
            }

            // onRequest has already received the uncompressed XML, so the logged request is always
            // the readable form.
            var nodeResult = ClientInvokeMember(client, newMethodName, args);

            onResponse?.Invoke(nodeResult);

            return nodeResult;
        }

        /// <summary>
        /// Status do Serviço - Retorno
        /// </summary>
        /// <returns>Objeto com os campos do retorno da consulta do status do serviço.</returns>
        protected WsRetConsStatServ GetConsultarStatusServidor(string modelo, X509Certificate2 certificado)
        {
            // The request is built before the client, so errors in the request XML surface before
            // any WSDL download or compile.
            var consStatServXml = WsService1.GetConsStatServXml((int)Ambiente, Estado, VersaoStatusServico, GetType(), ServerPath, false);

            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.StatusServico, Estado, modelo);

            using (var client = CreateWsClient(nfeService, certificado, CLIENT_TIME_OUT))
            {
                // Log names use the local time to the second. Two status checks in the same second
                // share file names, and the later one overwrites the earlier.
                var dataId = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);

                var nodeResult = ClientInvokeMember(client, nfeService.MethodName, consStatServXml,
                    node => SalvarArquivoXml(dataId + "-ped-sta.xml", node),
                    node => SalvarArquivoXml(dataId + "-sta.xml", node)
                );

                var consStatServ = SerializerUtils.XmlDeserialize<RetConsStatServ>(nodeResult.OuterXml);

                return new WsRetConsStatServ(consStatServXml, nodeResult, consStatServ);
            }
        }

        /// <summary>
        /// Sends a lot and returns its reply, which may be a lot receipt or a processed result
        /// depending on the response root.
        /// </summary>
        protected WsRetEnviNFe GetEnviarLoteNFe(long idLote, IndicadorSincronizacao indSinc, string nfeXml, string modelo, X509Certificate2 certificado, int timeout)
        {
            // Model 55 in BA is always sent asynchronously, and model 65 is always sent
            // synchronously. For example, model 65 with ASincrono is sent as Sincrono.
            if (modelo == "55" && Estado == Estado.BA && indSinc == IndicadorSincronizacao.Sincrono)
            {
                indSinc = IndicadorSincronizacao.ASincrono;
            }

            if (modelo == "65" && indSinc == IndicadorSincronizacao.ASincrono)
            {
                indSinc = IndicadorSincronizacao.Sincrono;
            }

            var enviNFeXml = WsService1.GetEnviNFeXml(Estado, VersaoAutorizacao, idLote, indSinc, nfeXml, GetType(), ServerPath, false);

            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.Autorizacao, Estado, modelo);

            using (var client = CreateWsClient(nfeService, certificado, timeout))
            {
                // The access key is read from the invoice XML only to name the log files for this
                // lot.
                var chNFe = NFeUtils.GetChaveFromXml(nfeXml);

                var nodeResult = ClientInvokeMemberLoteNFe(client, nfeService.MethodName, enviNFeXml,
                    node => SalvarArquivoXml(chNFe + "-ped-env-lot.xml", node),
                    node => SalvarArquivoXml(chNFe + "-env-lot.xml", node)
                );

                // A response rooted at RetEnviNFe's root element is read as RetEnviNFe. Any other
                // root is read as RetConsReciNFe. Both go to the caller through IRetEnviNFe.
                var rootAttributeName = NFeUtils.GetRootAttributeName(typeof(RetEnviNFe));
                IRetEnviNFe retEnviNFe;
                if (nodeResult.Name == rootAttributeName)
                {
                    retEnviNFe = SerializerUtils.XmlDeserialize<RetEnviNFe>(nodeResult.OuterXml);
                }
                else
                {
                    retEnviNFe = SerializerUtils.XmlDeserialize<RetConsReciNFe>(nodeResult.OuterXml);
                }

                return new WsRetEnviNFe(enviNFeXml, nodeResult, retEnviNFe);
            }
        }

        /// <summary>
        /// Consultar Lote da NF-e - Retorno
        /// </summary>
        /// <param name="nRec">O número do recibo do lote de NF-e retornado quando do envio do lote de NF-e</param>
        /// <param name="modelo">Modelo NFe</param>
        /// <param name="certificado">Certificado</param>
        protected WsRetConsReciNFe GetConsultarLoteNFe(string nRec, string modelo, X509Certificate2 certificado)
        {
            var consReciNFeXml = WsService1.GetConsReciNFeXml(VersaoAutorizacao, (int)Ambiente, nRec, GetType(), ServerPath, false);

            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.RetAutorizacao, Estado, modelo);

            using (var client = CreateWsClient(nfeService, certificado, CLIENT_TIME_OUT))
            {
                var nodeResult = ClientInvokeMember(client, nfeService.MethodName, consReciNFeXml,
                    node => SalvarArquivoXml(nRec + "-ped-rec.xml", node),
                    node => SalvarArquivoXml(nRec + "-rec.xml", node)
                );

                // Full deserialization happens only when the root matches and cStat is not 105.
                var rootAttributeName = NFeUtils.GetRootAttributeName(typeof(RetConsReciNFe));
                RetConsReciNFe retConsReciNFe = null;
                if (nodeResult.Name == rootAttributeName)
                {
                    var cStat = ConvertibleUtils.ToInteger(XmlUtils.GetElementValueByTagName(nodeResult, "cStat", true));
                    //Lote em Processamento
                    if (cStat != 105) // AGUARDANDO PROCESSAMENTO
                    {
                        retConsReciNFe = SerializerUtils.XmlDeserialize<RetConsReciNFe>(nodeResult.OuterXml);
                    }
                }

                // A response with a different root, or with cStat 105, is replaced by a synthetic
                // result with cStat 105 and the local receive time. Callers therefore treat both
                // cases as still in processing.
                if (retConsReciNFe == null)
                {
                    retConsReciNFe = new RetConsReciNFe
                    {
                        cStat = 105,
                        xMsg = "Lote em processamento",
                        dhRecbto = DateTime.Now
                    };
                }

                return new WsRetConsReciNFe(consReciNFeXml, nodeResult, retConsReciNFe);
            }
        }

        protected WsRetConsSitNFe GetConsultarSituacaoNFe(string chNFe, X509Certificate2 certificado)
        {
            // The model comes from the access key, so this operation needs no modelo parameter.
            var modelo = NFeUtils.GetModeloFromChave(chNFe);

            var consSitNFeXml = WsService1.GetConsSitNFeXml(VersaoConsultaProtocolo, (int)Ambiente, chNFe, GetType(), ServerPath, false);

            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.ConsultaProtocolo, Estado, modelo);

            // One minute converted to 60000 milliseconds, longer than the default for the other
            // queries.
            using (var client = CreateWsClient(nfeService, certificado, ConvertibleUtils.ToInteger(TimeSpan.FromMinutes(1).TotalMilliseconds)))
            {
                var nodeResult = ClientInvokeMember(client, nfeService.MethodName, consSitNFeXml,
                    node => SalvarArquivoXml(chNFe + "-ped-sit.xml", node),
                    node => SalvarArquivoXml(chNFe + "-sit.xml", node)
                );

                var retConsSitNFe = SerializerUtils.XmlDeserialize<RetConsSitNFe>(nodeResult.OuterXml);

                return new WsRetConsSitNFe(consSitNFeXml, nodeResult, retConsSitNFe);
            }
        }

        private WsRetInutNFe GetInutilizarNFe(string cnpj, string modelo, string serie, int nNFIni, int nNFFin, string xJust, X509Certificate2 certificado)
        {
            // The certificate is passed in because this request is built with it. Only this
            // builder gets true as its last argument.
            var pedInutNFeXml = WsService1.GetInutNFeXml(VersaoInutilizacao, (int)Ambiente, Estado, cnpj, modelo, serie, nNFIni, nNFFin, xJust, certificado, GetType(), ServerPath, true);

            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.Inutilizacao, Estado, modelo);

            using (var client = CreateWsClient(nfeService, certificado, CLIENT_TIME_OUT))
            {
                // The identifier is read back from the built request and used only for log file
                // names.
                var numId = NFeUtils.GetInutilizacaoIdFromXml(pedInutNFeXml);

                var nodeResult = ClientInvokeMember(client, nfeService.MethodName, pedInutNFeXml,
                    node => SalvarArquivoXml(numId + "-ped-inu.xml", node),
                    node => SalvarArquivoXml(numId + "-inu.xml", node)
                );

                var retInutNFe = SerializerUtils.XmlDeserialize<RetInutNFe>(nodeResult.OuterXml);

                return new WsRetInutNFe(pedInutNFeXml, nodeResult, retInutNFe);
            }
        }

        /// <summary>
        /// Common path for all event types. The estado parameter can differ from the instance
        /// Estado, as it does for manifestation, and chooses the endpoint.
        /// </summary>
        private WsRetEnvEvento GetRecepcaoEventoNFe(XmlDocument envEventoXml, X509Certificate2 certificado, string modelo, Estado estado, int timeout)
        {
            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.RecepcaoEvento, estado, modelo);

            using (var client = CreateWsClient(nfeService, certificado, timeout))
            {
                var numId = NFeUtils.GetEventoIdFromXml(envEventoXml);

                var nodeResult = ClientInvokeMember(client, nfeService.MethodName, envEventoXml,
                    node => SalvarArquivoXml(numId + "-ped-eve.xml", node),
                    node => SalvarArquivoXml(numId + "-eve.xml", node)
                );

                var retEnvEvento = SerializerUtils.XmlDeserialize<RetEnvEvento>(nodeResult.OuterXml);

                return new WsRetEnvEvento(envEventoXml, nodeResult, retEnvEvento);
            }
        }

        private WsRetEnvEvento GetRecepcaoEventoCancelamentoNFe(string nProt, string xJust, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado, int timeout)
        {
            var envEventoXml = WsService1.GetEnvEventoCancelamentoXml(VersaoRecepcaoEventoCancNFe, nProt, xJust, Estado, (int)Ambiente, cnpj, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);

            // The model comes from the access key, as in the situation query.
            var modelo = NFeUtils.GetModeloFromChave(chNFe);

            return GetRecepcaoEventoNFe(envEventoXml, certificado, modelo, Estado, timeout);
        }

        private WsRetEnvEvento GetRecepcaoEventoCartaCorrecaoNFe(string xCorrecao, string cnpj, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado)
        {
            var envEventoXml = WsService1.GetEnvEventoEventoCartaCorrecaoXml(VersaoRecepcaoEventoCCe, xCorrecao, Estado, (int)Ambiente, cnpj, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);

            var modelo = NFeUtils.GetModeloFromChave(chNFe);

            return GetRecepcaoEventoNFe(envEventoXml, certificado, modelo, Estado, CLIENT_TIME_OUT);
        }

        private WsRetEnvEvento GetRecepcaoEventoManifestacaoDestinatarioNFe(string xJust, string cnpj, TipoEventoManifestacaoDestinatario tipoEvento, string chNFe, int nSeqEvento, long idLote, X509Certificate2 certificado)
        {
            // Manifestation goes to RS when the instance is RS and to AN otherwise. The same value
            // is used for the request XML and for the endpoint.
            var estado = Estado == Estado.RS ? Estado.RS : Estado.AN;

            var envEventoXml = WsService1.GetEnvEventoManifestacaoDestinatarioXml(VersaoRecepcaoEventoManifestaDest, xJust, estado, (int)Ambiente, cnpj, tipoEvento, chNFe, nSeqEvento, idLote, certificado, ServerPath, false);

            var modelo = NFeUtils.GetModeloFromChave(chNFe);

            return GetRecepcaoEventoNFe(envEventoXml, certificado, modelo, estado, CLIENT_TIME_OUT);
        }

        private WsRetDistDFeInt GetDistribuicaoDFeInteresse(string cnpj, string chNFe, string ultNSU, X509Certificate2 certificado)
        {
            // The request carries the instance Estado, but the endpoint below is always AN with
            // model 55, whatever the issuer's model.
            var pedDistDFeIntXml = WsService1.GetDistDFeIntXml(VersaoRecepcaoEventoNFeDistDFe, (int)Ambiente, Estado, cnpj, chNFe, ultNSU, ServerPath, false);

            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, TipoServico.NFeDistribuicaoDFe, Estado.AN, "55");

            // Fixed 60000 milliseconds, equal to the one minute used for the situation query.
            using (var client = CreateWsClient(nfeService, certificado, 60000))
            {
                // Named by the timestamp in seconds, so two distribution queries in the same
                // second overwrite each other's log files.
                var dataId = string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);

                var nodeResult = ClientInvokeMember(client, nfeService.MethodName, pedDistDFeIntXml,
                    node => SalvarArquivoXml(dataId + "-ped-distDFeInt.xml", node),
                    node => SalvarArquivoXml(dataId + "-distDFeInt.xml", node)
                );

                var retDistDFeInt = SerializerUtils.XmlDeserialize<RetDistDFeInt>(nodeResult.OuterXml);

                return new WsRetDistDFeInt(pedDistDFeIntXml, nodeResult, retDistDFeInt);
            }
        }

        /// <summary>
        /// Converts a numeric state code to Estado through the GetEnumByValue extension.
        /// </summary>
        protected static Estado GetEstadoPorId(int uf)
        {
            return uf.GetEnumByValue<Estado>();
        }

        /// <summary>
        /// Converts a state name to Estado through the GetEnumByName extension.
        /// </summary>
        protected static Estado GetEstadoPorNome(string uf)
        {
            return uf.GetEnumByName<Estado>();
        }

        /// <summary>
        /// Returns WsdlUrl, which may differ from the WsdlUrlToImport that CreateWsClient
        /// downloads.
        /// </summary>
        private string GetWsdlUrl(TipoServico tipoServico, string modelo)
        {
            var nfeService = NFeServiceURL.GetNFeServiceURL((int)Ambiente, tipoServico, Estado, modelo);
            return nfeService.WsdlUrl;
        }

        /// <summary>
        /// Writes one XML node to ServerPath/NFeLog/month-year/nomeArquivo, creating the folders
        /// when needed. An existing file of the same name is overwritten. Errors are written to the
        /// console and swallowed, so logging never makes a web call fail.
        /// </summary>
        private void SalvarArquivoXml(string nomeArquivo, XmlNode xml)
        {
            try
            {
                if (IsGravarLogRequestResponse && !string.IsNullOrEmpty(ServerPath) && !string.IsNullOrEmpty(nomeArquivo) && xml != null)
                {
                    var pathFull = Path.Combine(ServerPath, "NFeLog");
                    if (!Directory.Exists(pathFull))
                    {
                        Directory.CreateDirectory(pathFull);
                    }

                    // MM-yyyy gives one subfolder per month and year, so each month's logs are
                    // kept together.
                    pathFull = Path.Combine(pathFull, FormaterUtils.FormatDate(DateTime.Now, "MM-yyyy"));
                    if (!Directory.Exists(pathFull))
                    {
                        Directory.CreateDirectory(pathFull);
                    }

                    using (var sw = new StreamWriter(Path.Combine(pathFull, nomeArquivo)))
                    {
                        sw.WriteLine(xml.OuterXml);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Falha ao gravar arquivo '" + nomeArquivo + "': " + ex.Message);
            }
        }

        private string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        public override string ToString()
        {
            // Builds a label from the descriptions of Estado, Ambiente and PacoteLiberacao plus
            // VersaoNFe.
            return EnumUtils.Description(Estado) + " - " + EnumUtils.Description(Ambiente) + " - " + VersaoNFe + " (" + EnumUtils.Description(PacoteLiberacao) + ")";
        }
    }
}
