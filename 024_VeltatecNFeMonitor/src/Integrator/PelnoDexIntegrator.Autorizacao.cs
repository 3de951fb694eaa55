using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;

namespace Veltatec.NFe.Monitor.Integrator
{
    public partial class PelnoDexIntegrator
    {
        /// <summary>
        /// Picks up to five notes of this company and model that wait for the authority: ready to
        /// be sent, issued in contingency, sent without a final answer, or whose last attempt ended
        /// in an uncatalogued error. Ordered by series and number.
        /// </summary>
        private static IList<NotaFiscalPropriaVO> GetNFeProntaAutorizarList(string database, int empresaId, string modelo)
        {
            using (var em = CreateEntityManager(database))
            {
                var nfeElretecVO = new NotaFiscalPropriaVO();

                var select = QueryCommand
                    .Of(em, nfeElretecVO)
                    .Select(ExpressionList.New(() => nfeElretecVO.Empresa.Id
                        , () => nfeElretecVO.Modelo.Id
                        , () => nfeElretecVO.Serie
                        , () => nfeElretecVO.Numero
                        , () => nfeElretecVO.DataEmissao
                        , () => nfeElretecVO.Motivo
                        , () => nfeElretecVO.Estado
                        , () => nfeElretecVO.Chave
                        , () => nfeElretecVO.NumeroRecibo
                        , () => nfeElretecVO.Xml
                        , () => nfeElretecVO.EmitenteCpfCnpj
                        , () => nfeElretecVO.Cfop.Id
                        , () => nfeElretecVO.Operacao.Id
                        , () => nfeElretecVO.DestinatarioPessoa.Id
                    ));

                var where = select.Where(DetachedCriteria.New(() => nfeElretecVO.Empresa.Id == empresaId
                       , () => nfeElretecVO.Modelo.Id == modelo
                       , () => RestrictionExtensions.In(nfeElretecVO.Estado, NotaFiscalPropriaEstado.ProntaParaEnvio, NotaFiscalPropriaEstado.Contingencia,
                            NotaFiscalPropriaEstado.Enviada, NotaFiscalPropriaEstado.ErroNaoCatalogado)
                ));

                var orderBy = where.OrderBy(OrderBy.NewArray(() => nfeElretecVO.Serie, () => nfeElretecVO.Numero));
                var max = orderBy.Max(5);

                return max.ToArray<NotaFiscalPropriaVO>();
            }
        }

        /// <summary>
        /// A note sent without a final answer keeps its XML, so that the authority is asked about
        /// that same XML; a contingency note keeps the XML it was issued with. Any other note is
        /// (re)generated.
        /// </summary>
        private static bool PodeGerarXmlNFe(NotaFiscalPropriaVO nfeElretec)
        {
            if (nfeElretec.Estado == NotaFiscalPropriaEstado.Enviada || !string.IsNullOrEmpty(nfeElretec.NumeroRecibo))
            {
                return false;
            }

            return string.IsNullOrEmpty(nfeElretec.Xml) || nfeElretec.Estado != NotaFiscalPropriaEstado.Contingencia;
        }

        /// <summary>
        /// The e-mail addresses of all the given people, in their order.
        /// </summary>
        private static IList<PessoaEmailVO> GetPessoaEmails(IEntityManager em, IEnumerable<PessoaVO> pessoas)
        {
            return pessoas.SelectMany(pessoa => GetPessoaEmails(em, pessoa)).ToList();
        }

        /// <summary>
        /// Sends the note (or recovers an earlier sending) and records the answer on it: state,
        /// reason, receipt and, when the authority authorised or denied it, the protocol and the
        /// processed XML. A network failure leaves the note as it was, to be sent again; an
        /// InvalidOperationException from the client surfaces as a WebException, and an
        /// NFeAbortException becomes an InvalidOperationException, which stops the pass.
        /// </summary>
        private async Task<NFeAutorizacaoResult> AutorizarNFe(string database, NotaFiscalPropriaVO nfeElretec, ISefazServico service, X509Certificate2 certificado)
        {
            try
            {
                var retorno = await AutorizarNFe(service, ToEnviarNFeArgs(nfeElretec), certificado, (NFeEstado)(int)nfeElretec.Estado).ConfigureAwait(false);

                // A key returned for a contingency note replaces the stored one.
                if (!string.IsNullOrEmpty(retorno.chNFe))
                {
                    nfeElretec.Chave = retorno.chNFe;
                }

                nfeElretec.Estado = GetEstado(retorno.Estado);
                nfeElretec.Motivo = retorno.Mensagem;
                nfeElretec.NumeroRecibo = retorno.nRec ?? nfeElretec.NumeroRecibo;

                if (retorno.NFeProcXml != null)
                {
                    nfeElretec.NumeroProtocolo = retorno.nProt;
                    nfeElretec.XmlProcesso = retorno.NFeProcXml.OuterXml;
                    nfeElretec.DataAutorizacao = retorno.dhRecbto;
                }
                else if (retorno.Estado == NFeEstado.Cancelada)
                {
                    nfeElretec.NumeroProtocolo = retorno.nProt;
                    nfeElretec.NumeroProtocoloCancelamento = retorno.nProtEventoNFeCancelamento;
                    nfeElretec.XmlCancelamento = retorno.ProcEventoNFeCancelamentoXml?.OuterXml;
                }

                Save(database, nfeElretec, () => nfeElretec.Chave, () => nfeElretec.Estado, () => nfeElretec.Motivo, () => nfeElretec.NumeroRecibo,
                    () => nfeElretec.NumeroProtocolo, () => nfeElretec.XmlProcesso, () => nfeElretec.DataAutorizacao,
                    () => nfeElretec.NumeroProtocoloCancelamento, () => nfeElretec.XmlCancelamento);

                return retorno;
            }
            catch (WebException)
            {
                throw;
            }
            catch (System.InvalidOperationException ex)
            {
                throw new WebException(ex.Message);
            }
            catch (NFeAbortException ex)
            {
                throw new System.InvalidOperationException(ex.Message);
            }
        }
    }
}
