/*
 * Exposes the mobile gourmet operations as an ASMX web service, callable over SOAP and, through
 * ScriptService, from script clients. Read operations go to a new exporter and write operations to
 * a new importer. Most calls pass the company, and often the seller, taken from
 * UserCredentialsSoapHeader. Nearly every method builds a WsResult, checks authentication,
 * forwards to the exporter or importer, and turns any exception into the result's Erro text
 * instead of a fault. GravarAtendimentoItem and EnviarAtendimentoMesa also hand the importer the
 * local ImprimirComandaPendente callback so pending orders can be printed while saving.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using Veltatec.Web.Services.Lib;
using Veltatec.Mobile.Web.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Comanda;

using Veltatec.Mobile.Gourmet.Web.Exporter;
using Veltatec.Mobile.Gourmet.Web.Importer;
using PelnoDex.Web.Relatorios.Operacoes.Comanda;

namespace PelnoDex.Web.Services
{
    /// <summary>
    /// The binding conforms to WS-I Basic Profile 1.1, and ScriptService lets the same web methods
    /// be called from script as well as SOAP.
    /// </summary>
    [WebService(Namespace = "http://www.mobile-service.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ScriptService()]
    public class MobileGourmetService : GenericServices
    {
        /// <summary>
        /// A new exporter is built on every call, so no exporter state is shared between requests
        /// or between methods.
        /// </summary>
        private IExporter GetExporter()
        {
            return new PelnoDexExporter();
        }

        /// <summary>
        /// A new importer is built on every call, so a delegate assigned to one instance affects
        /// only that request.
        /// </summary>
        private IImporter GetImporter()
        {
            return new PelnoDexImporter();
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetVendedor(double vendedorId)
        {
            WsResult result = new WsResult();

            try
            {
                // Uses IsAuthenticatedSemVendedor rather than IsAuthenticated, as GetEmpresa and
                // GetPontoVenda also do, because the seller comes from the argument and not the
                // header.
                if (!IsAuthenticatedSemVendedor()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // The company comes from the credentials header and is cast to double, while the
                // seller id comes from the caller.
                result = GetExporter().GetVendedor((double)UserCredentialsSoapHeader.Empresa, vendedorId);
            }
            catch (Exception ex)
            {
                // If the exporter throws, result is still the empty WsResult created above, so the
                // caller gets no data and only this message.
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetAllComandas(string searchValue, bool isSearchMesa = false)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // The exporter takes company, seller, search text and the table-search flag in
                // that order; the default isSearchMesa = false selects the non-table search.
                result = GetExporter().GetAllComandas((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, searchValue, isSearchMesa);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetComanda(double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Here the comanda id comes before the seller id, unlike GetAllComandas, which
                // puts the seller first; keep this order when editing.
                result = GetExporter().GetComanda((double)UserCredentialsSoapHeader.Empresa, comandaId, (double)UserCredentialsSoapHeader.Vendedor);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetComandaBloqueio(string parametroPesquisa)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // The search text is forwarded unchanged together with company and seller from the
                // header.
                result = GetExporter().GetComandaBloqueio((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, parametroPesquisa);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult ValidaComanda(double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Argument order matches GetComanda: company, comanda, then the seller from the
                // header.
                result = GetExporter().ValidaComanda((double)UserCredentialsSoapHeader.Empresa, comandaId, (double)UserCredentialsSoapHeader.Vendedor);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetComandaItens(double comandaId, double vendedorId, int? skip, int? max)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // The seller id comes from the caller rather than the header; the nullable skip
                // and max values are passed through untouched for paging.
                result = GetExporter().GetComandaItens((double)UserCredentialsSoapHeader.Empresa, comandaId, vendedorId, skip, max);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetProdutoGrupos()
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Only this lookup passes no company or seller, so the group list does not depend
                // on the caller's credentials beyond authentication.
                result = GetExporter().GetProdutoGrupos();
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetAllProdutos(double grupoId, string searchValue)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Products are filtered by the header's company plus the group id and search text
                // from the caller.
                result = GetExporter().GetAllProdutos((double)UserCredentialsSoapHeader.Empresa, grupoId, searchValue);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetProduto(double produtoId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Company from the header, product id from the caller.
                result = GetExporter().GetProduto((double)UserCredentialsSoapHeader.Empresa, produtoId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetImagemProduto(double produtoId, string checksum)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Server.MapPath("~") gives the physical path of the application root, which the
                // exporter receives along with the caller's checksum.
                var serverRoot = Server.MapPath("~");
                result = GetExporter().GetImagemProduto((double)UserCredentialsSoapHeader.Empresa, produtoId, checksum, serverRoot);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetProdutoAdicionalCategoriaEmbalagemList(double produtoAdicionalCategoriaId) {
            // Same pattern as the other readers, written in compact brace style.
            WsResult result = new WsResult();
            try {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Company from the header and the category id from the caller are the only inputs.
                result = GetExporter().GetProdutoAdicionalCategoriaEmbalagemList((double)UserCredentialsSoapHeader.Empresa, produtoAdicionalCategoriaId);
            } catch (Exception ex) {
                result.Erro = ex.Message;
            }
            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetImagemProdutoGrupo(double grupoId, string checksum)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // The application root path is passed as in GetImagemProduto, here with a group
                // id.
                var serverRoot = Server.MapPath("~");
                result = GetExporter().GetImagemProdutoGrupo((double)UserCredentialsSoapHeader.Empresa, grupoId, checksum, serverRoot);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetImagemCliente(double clienteId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Company from the header, client id from the caller.
                result = GetExporter().GetImagemCliente((double)UserCredentialsSoapHeader.Empresa, clienteId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetEmpresa(double empresaId)
        {
            WsResult result = new WsResult();

            try
            {
                // Authenticated without a seller check, and the company id is taken from the
                // argument instead of the header.
                if (!IsAuthenticatedSemVendedor()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Any company id the caller supplies is passed through; the header company is not
                // used here.
                result = GetExporter().GetEmpresa(empresaId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult ValidarWebService()
        {
            WsResult result = new WsResult();

            try
            {
                // Performs no authentication, so it only reports that the service is reachable by
                // returning Result = true.
                result.Result = true;
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetPontoVenda(double pontoVendaId)
        {
            WsResult result = new WsResult();

            try
            {
                // Like GetEmpresa, this uses the seller-free check and the caller's id rather than
                // header values.
                if (!IsAuthenticatedSemVendedor()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                result = GetExporter().GetPontoVenda(pontoVendaId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetClientePorCpf(string cpf)
        {
            // The check runs before the try block, so a failed authentication escapes as a thrown
            // exception (a SOAP fault) instead of filling Erro.
            if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");

            WsResult result = new WsResult();

            try
            {
                // Only the CPF string is forwarded; no company or seller from the header is
                // passed.
                result = GetExporter().GetClientePorCpf(cpf);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GetPreferenciasUsuario()
        {
            // As in GetClientePorCpf, authentication failure is thrown out of the method rather
            // than reported in the result.
            if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");

            WsResult result = new WsResult();

            try
            {
                // Preferences are looked up by the header's company and seller.
                result = GetExporter().GetPreferenciasUsuario((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult ValidarIngresso(string ean)
        {
            // Authentication failure is thrown out of the method here too, not caught below.
            if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");

            WsResult result = new WsResult();

            try
            {
                // The EAN is forwarded with company and seller from the header.
                result = GetExporter().ValidarIngresso((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, ean);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Passed to the importer as a callback; it prints only for PedidoRetirada and
        /// PedidoDelivery, and any other print type returns without doing anything.
        /// </summary>
        private static void ImprimirComandaPendente(EmpresaVO empresa, ImpressoraComandaVO impressoraComanda, AtendimentoVO atendimento, AtendimentoMesaPedidoVO atendimentoMesaPedido, ImpressaoComandaTipoEnum impressaoComandaTipo) {
            switch (impressaoComandaTipo) {
                case ImpressaoComandaTipoEnum.PedidoRetirada:
                case ImpressaoComandaTipoEnum.PedidoDelivery:
                    // Both pickup and delivery orders go to the same report routine with the
                    // company, printer, service and table-order data the importer supplies.
                    ComandaReportUtils.ImprimirComandaPendente(empresa, impressoraComanda, atendimento, atendimentoMesaPedido);
                    break;
                // Every other print type is ignored without raising an error.
                default:
                    break;
            }
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult GravarAtendimentoItem(
            double comandaId,
            double produtoEmbalagemId,
            decimal quantidade,
            bool isFinalizarPedido,
            double vendedorId = 0,
            double pontoVendaId = 0,
            double localizacaoId = 0,
            string cpf = null,
            string observacao = null,
            byte[] atendimentoAdicionalListZipped = null
        )
        {
            // Optional parameters let callers omit the seller, point of sale, location, CPF, note
            // and the zipped add-on list.
            WsResult result = new WsResult();
            
            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // A seller id of zero means none was supplied, so the header seller is used; for
                // example vendedorId = 0 with header Vendedor = 7 gives 7, while vendedorId = 3
                // stays 3.
                vendedorId = vendedorId != 0 ? vendedorId : UserCredentialsSoapHeader.Vendedor;
                IImporter importerAction = GetImporter();
                // The callback must be assigned before GravarAtendimentoItem runs, so the importer
                // has a print routine to call while saving.
                importerAction.ImprimirComandaPendenteDelegate = ImprimirComandaPendente;
                // Note the argument order: localizacaoId is passed before pontoVendaId, the
                // reverse of this method's parameter list, and the zipped add-on bytes go through
                // as received.
                result = importerAction.GravarAtendimentoItem((double)UserCredentialsSoapHeader.Empresa, vendedorId, comandaId, produtoEmbalagemId, quantidade, isFinalizarPedido, localizacaoId, pontoVendaId, cpf, observacao, atendimentoAdicionalListZipped);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }
            
            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult BloquearComanda(double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Company and seller come from the header; only the comanda id comes from the
                // caller.
                result = GetImporter().BloquearComanda((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, comandaId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult CancelarAtendimentoMesa(double atendimentoId, double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Cancels using the service and comanda ids from the caller, scoped by header
                // company and seller.
                result = GetImporter().CancelarAtendimentoMesa((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, atendimentoId, comandaId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult CancelarAtendimentoItem(double atendimentoId, double atendimentoItemId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Item cancellation takes the service id and the item id, with company and seller
                // from the header.
                result = GetImporter().CancelarAtendimentoItem((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, atendimentoId, atendimentoItemId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult EnviarAtendimentoMesa(double atendimentoId, double comandaId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                IImporter importerAction = GetImporter();
                // Same callback wiring as GravarAtendimentoItem, set on this request's own
                // importer before sending.
                importerAction.ImprimirComandaPendenteDelegate = ImprimirComandaPendente;
                // Company and seller from the header, then the service and comanda ids from the
                // caller.
                result = importerAction.EnviarAtendimentoMesa((double)UserCredentialsSoapHeader.Empresa, (double)UserCredentialsSoapHeader.Vendedor, atendimentoId, comandaId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult SetLocalizacaoComanda(double atendimentoId, double localizacaoId)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // Only the company is taken from the header; no seller is passed for a location
                // change.
                result = GetImporter().SetLocalizacaoComanda((double)UserCredentialsSoapHeader.Empresa, atendimentoId, localizacaoId);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }

        [WebMethod]
        [SoapHeader("UserCredentialsSoapHeader")]
        public WsResult InformarCompradorDescricaoAtendimento(double atendimentoId, string comprador)
        {
            WsResult result = new WsResult();

            try
            {
                if (!IsAuthenticated()) throw new Exception("Houve falha na autenticação do uso do serviço web");
                // The buyer description string is forwarded with the header company and the
                // service id.
                result = GetImporter().InformarCompradorDescricaoAtendimento((double)UserCredentialsSoapHeader.Empresa, atendimentoId, comprador);
            }
            catch (Exception ex)
            {
                result.Erro = ex.Message;
            }

            return result;
        }
    }
}
