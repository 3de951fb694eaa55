/*
 * Runs the NF-e and NFC-e lifecycle of an ERP database against the SEFAZ services: generating and
 * sending notes, cancelling them, inutilização, completing stored PDV notes and reprinting the
 * DANFE. Each override loops over the inherited modelos and adds up what a per-model worker
 * returns. A worker reads at most five eligible rows and, for each note, builds the emitter,
 * certificate, environment and service, calls a client helper and resets the certificate. Results
 * then go to one post-processing method that writes XML files and attachments, sends e-mail,
 * prints, uploads to Dominio or notifies a user. WebException and other errors skip a single note,
 * while InvalidOperationException ends the batch.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Monitor.BusinessArgs;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Contracts;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Helpers;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Util.Utils;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Contabilista;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.IntegradorDominio;
using Safe.Domain.Entities.Operacao.Correio;
using Safe.Domain.Entities.Operacao.NFe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Seguranca;
using Veltatec.NFe.Monitor.Utils;

namespace Veltatec.NFe.Monitor.Integrator
{
    public partial class SafeIntegrator : Integrator
    {
        #region OVERRIDES ASYNC METHODS
        /// <summary>
        /// Models are processed one after another, because each worker call is awaited before the
        /// next one starts. The sum counts notes taken up, so a model with no pending notes adds 0.
        /// An InvalidOperationException from a worker escapes here, and the models after it are not
        /// processed.
        /// </summary>
        protected override async Task<int> AutorizarNFeAsync(TaskAutorizaNFe task)
        {
            int result = 0;

            foreach (string modelo in modelos)
            {
                result += await AutorizarNFe(task, modelo).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Per-model worker. A note whose XML has not been generated yet is first generated and
        /// signed, and then every note that was not skipped goes to the send step. The return value
        /// is nfeList.Count, the number of notes attempted, not the number authorized: with three
        /// notes of which one fails, 3 is still returned.
        /// </summary>
        private async Task<int> AutorizarNFe(TaskImpl task, string modelo)
        {
            string database = task.Database;

            // An empty list returns 0 before any emitter, certificate or service is read.
            IList<SafeNotaFiscalPropriaVO> nfeList = GetNFeProntaAutorizarList(database, modelo);
            if (nfeList.Count == 0)
            {
                return 0;
            }

            int empresaId = task.EmpresaId;
            Empresa preferences = task.Empresa;

            // retornoEnvio lives across the loop and is captured by the local functions at the
            // end. Its cStat is replaced only by a successful send, and error events report
            // whatever it holds at that moment.
            NFeAutorizacaoResult retornoEnvio = NFeAutorizacaoResult.Empty();
            for (int index = 0; index < nfeList.Count; index++)
            {
                // Clearing Mensagem for each note keeps AdicionarMensagem from joining messages of
                // earlier notes onto this one.
                retornoEnvio.Mensagem = string.Empty;
                
                var nfeSafe = nfeList[index];

                // These formatted strings are used only for events and messages; the raw Serie and
                // NumeroNF stay on the note.
                string serie = FormatSerie(nfeSafe.Serie); 
                string numero = FormatNumero(nfeSafe.NumeroNF);

                // PodeGerarXmlNFe holds only for a note with no NFeXml that is not marked
                // inutilizada; all other notes go straight to sending.
                if (PodeGerarXmlNFe(nfeSafe))
                {
                    // The outer try also catches a failure thrown by OnGerarNFeInit itself. Both
                    // catch blocks take every exception type, so even an InvalidOperationException
                    // here only skips this note: continue bypasses its send and the loop moves on.
                    try
                    {
                        OnGerarNFeInit(modelo, serie, numero, database, empresaId);
                        try
                        {
                            // VALIDAR DADOS EMITENTE
                            SafeNotaFiscalPropriaVO tempSafe = nfeSafe;
                            // Emitter, certificate, environment, release package and service are
                            // rebuilt for each note and each step, so a changed emitter record is
                            // read on the next note. GetEmitente throws when no company is
                            // registered, and that lands in the catch below.
                            var empresa = GetEmitente(database);
                            var certificado = GetCertificado(empresa, preferences);
                            // The environment comes from the note's signed XML when that yields
                            // one, otherwise from the emitter.
                            var ambiente = GetAmbiente(tempSafe.NFeXmlAssinado, empresa);
                            var pacoteLiberacao = GetPacoteLiberacao(empresa);
                            var service = GetService(pacoteLiberacao, ambiente, empresa.UF, preferences.GravarNFeLog);
                            try
                            {
                                // GerarXmlNFe returns the same note object after generation has
                                // updated it, so the send step below works on the generated data.
                                nfeSafe = GerarXmlNFe(database, nfeSafe, empresa, service, certificado, preferences.RequerResponsavelTecnico);
                            }
                            finally
                            {
                                // Reset in finally releases the certificate whether generation
                                // succeeds or throws.
                                certificado?.Reset();
                            }
                        }
                        catch (Exception ex)
                        {
                            // The message is appended to retornoEnvio and the generation error
                            // event is raised. Then continue skips the send for a note whose XML
                            // could not be generated.
                            AdicionarMensagem(ex);
                            OnGerarErro(serie, numero);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        AdicionarMensagem(ex);
                        OnGerarErro(serie, numero);
                        continue;
                    }

                    // Reached only when generation returned without an exception.
                    OnGerarNFeSucess(modelo, serie, numero, database, empresaId);
                }

                // The send runs for every note that was not skipped, both those generated just now
                // and those whose XML already existed.
                try
                {
                    OnAutorizarNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        // VALIDAR DADOS EMITENTE
                        SafeNotaFiscalPropriaVO tempSafe = nfeSafe;
                        var empresa = GetEmitente(database);
                        var certificado = GetCertificado(empresa, preferences);
                        var ambiente = GetAmbiente(tempSafe.NFeXmlAssinado, empresa);
                        var pacoteLiberacao = GetPacoteLiberacao(empresa);
                        var service = GetService(pacoteLiberacao, ambiente, empresa.UF, preferences.GravarNFeLog);
                        try
                        {
                            // This AutorizarNFe overload returns the result whose cStat and
                            // Mensagem drive the post-processing below.
                            retornoEnvio = await AutorizarNFe(database, nfeSafe, service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            // As in generation, the certificate is reset even when the send
                            // throws.
                            certificado?.Reset();
                        }
                    }
                    catch (WebException ex)
                    {
                        // A WebException is reported and the next note is processed.
                        AdicionarMensagem(ex);
                        OnAutorizarErro(serie, numero);
                        continue;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // InvalidOperationException is reported here and rethrown. The outer catch
                        // rethrows it again without a second report, so this batch stops, and so
                        // do the models after this one in AutorizarNFeAsync.
                        AdicionarMensagem(ex);
                        OnAutorizarErro(serie, numero);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is reported and the next note is processed.
                        AdicionarMensagem(ex);
                        OnAutorizarErro(serie, numero);
                        continue;
                    }
                    
                    // VALIDAR DADOS DA RESPOSTA DO ENVIO DO XML
                    int cStat = retornoEnvio.cStat;
                    // Mensagem passes through FormatMotivo before it is stored and shown.
                    string motivo = FormatMotivo(retornoEnvio.Mensagem);

                    // PROCESSAR O RESULTADO DO ENVIO DO ARQUIVO XML
                    await GravarXmlNFeDisco(database, empresaId, nfeSafe, preferences, cStat, motivo, task.Tarefa).ConfigureAwait(false);

                    // The success event fires only after the post-processing has returned.
                    OnAutorizarNFeSucess(modelo, serie, numero, database, empresaId, cStat, motivo);
                }
                catch (WebException ex)
                {
                    AdicionarMensagem(ex);
                    OnAutorizarErro(serie, numero);
                }
                catch (InvalidOperationException)
                {
                    // Rethrown without a report. Either the inner block already reported it, or it
                    // came from an event or post-processing call; in both cases the batch stops.
                    throw;
                }
                catch (Exception ex)
                {
                    AdicionarMensagem(ex);
                    OnAutorizarErro(serie, numero);
                }
            }

            return nfeList.Count;

            // Joins messages with NewLine(1). An empty Mensagem takes the exception text as it is;
            // otherwise the text is appended. Two failures "A" then "B" give "A", a NewLine(1)
            // break, then "B".
            void AdicionarMensagem(Exception ex)
            {
                if (StringUtils.IsEmpty(retornoEnvio.Mensagem))
                {
                    retornoEnvio.Mensagem = ex.Message;
                }
                else
                {
                    retornoEnvio.Mensagem = retornoEnvio.Mensagem + NewLine(1) + ex.Message;
                }
            }

            // Captures modelo, database and empresaId of the enclosing call, so error sites pass
            // only serie and numero.
            void OnAutorizarErro(string serie, string numero)
            {
                OnAutorizarNFeError(modelo, serie, numero, database, empresaId, retornoEnvio.cStat, retornoEnvio.Mensagem);
            }

            // Same capture as OnAutorizarErro, but it raises the generation error event instead.
            void OnGerarErro(string serie, string numero)
            {
                OnGerarNFeError(modelo, serie, numero, database, empresaId, retornoEnvio.cStat, retornoEnvio.Mensagem);
            }
        }

        /// <summary>
        /// Maps a note onto EnviarNFeArgs. Chave takes NFeNumero, XmlNFe takes the signed XML and
        /// NumeroRecibo takes NFeRecibo. Serie and Numero are converted with Convert.ToString
        /// rather than the FormatSerie and FormatNumero used for events.
        /// </summary>
        private static Veltatec.NFe.Business.BusinessArgs.EnviarNFeArgs ToEnviarNFeArgs(SafeNotaFiscalPropriaVO nfeSafe)
        {
            return new Veltatec.NFe.Business.BusinessArgs.EnviarNFeArgs
            {
                Modelo = nfeSafe.Modelo,
                Serie = Convert.ToString(nfeSafe.Serie),
                Numero = Convert.ToString(nfeSafe.NumeroNF),
                Chave = nfeSafe.NFeNumero,
                Emissao = nfeSafe.Emissao,
                XmlNFe = nfeSafe.NFeXmlAssinado,
                NumeroRecibo = nfeSafe.NFeRecibo
            };
        }
        #endregion

        #region CANCELAR NFe
        /// <summary>
        /// Same per-model loop as AutorizarNFeAsync; an InvalidOperationException stops the
        /// remaining models.
        /// </summary>
        protected override async Task<int> CancelarNFeAsync(TaskCancelaNFe task)
        {
            int result = 0;

            foreach (string modelo in modelos)
            {
                result += await CancelarNFe(task, modelo).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Cancellation worker. Each note gets a fresh emitter, certificate, environment and
        /// service, and the event is then sent through the CancelarNFe overload. The count returned
        /// is the number of notes attempted.
        /// </summary>
        private async Task<int> CancelarNFe(TaskImpl task, string modelo)
        {
            string database = task.Database;

            // The list holds at most five authorized notes flagged for cancellation; an empty list
            // returns 0 at once.
            IList<SafeNotaFiscalPropriaVO> nfeList = GetNFeProntaCancelarList(database, modelo);
            if (nfeList.Count == 0)
            {
                return 0;
            }

            int empresaId = task.EmpresaId;
            Empresa preferences = task.Empresa;

            // retornoCanelamento is shared with the local functions below and keeps its cStat from
            // the last successful call.
            NFeRecepcaoEventoCancelamentoResult retornoCanelamento = NFeRecepcaoEventoCancelamentoResult.Empty();
            foreach (var nfeSafe in nfeList)
            {
                // Cleared for each note so that messages of different notes are not joined.
                retornoCanelamento.Mensagem = string.Empty;
                
                string serie = FormatSerie(nfeSafe.Serie);
                string numero = FormatNumero(nfeSafe.NumeroNF);

                try
                {
                    OnCancelarNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        // VALIDAR DADOS EMITENTE
                        var empresa = GetEmitente(database);
                        var certificado = GetCertificado(empresa, preferences);
                        // The environment comes from the signed XML when it yields one, otherwise
                        // from the emitter.
                        var ambiente = GetAmbiente(nfeSafe.NFeXmlAssinado, empresa);
                        var pacoteLiberacao = GetPacoteLiberacao(empresa);
                        var service = GetService(pacoteLiberacao, ambiente, empresa.UF, preferences.GravarNFeLog);
                        try
                        {
                            // The emitter's CNPJ is sent with the note's protocol and key, and the
                            // overload saves the note's new state before it returns.
                            retornoCanelamento = await CancelarNFe(database, nfeSafe, empresa.Cnpj, service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }
                    }
                    catch (WebException ex)
                    {
                        // A WebException is reported and the next note is processed. This includes
                        // the WebException the overload makes from an InvalidOperationException.
                        AdicionarMensagem(ex);
                        OnCancelarErro(serie, numero);
                        continue;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // An InvalidOperationException, such as the one the overload makes from
                        // NFeAbortException, is reported once and rethrown to stop the batch.
                        AdicionarMensagem(ex);
                        OnCancelarErro(serie, numero);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions, such as a missing emitter, are reported and the loop
                        // continues.
                        AdicionarMensagem(ex);
                        OnCancelarErro(serie, numero);
                        continue;
                    }

                    // VALIDAR DADOS DA RESPOSTA DO CANCELAMENTO DO XML
                    int cStat = retornoCanelamento.cStat;
                    // Unlike the authorization path, the message is stored without FormatMotivo.
                    string xMotivo = retornoCanelamento.Mensagem;

                    // PROCESSAR O RESULTADO DO CANCELAMENTO DO ARQUIVO XML
                    await GravarXmlNFeDisco(database, empresaId, nfeSafe, preferences, cStat, xMotivo, task.Tarefa).ConfigureAwait(false);

                    OnCancelarNFeSucess(modelo, serie, numero, database, empresaId, cStat, xMotivo);
                }
                catch (WebException ex)
                {
                    AdicionarMensagem(ex);
                    OnCancelarErro(serie, numero);
                }
                catch (InvalidOperationException)
                {
                    // Rethrown without a report so the batch stops.
                    throw;
                }
                catch (Exception ex)
                {
                    AdicionarMensagem(ex);
                    OnCancelarErro(serie, numero);
                }
            }

            return nfeList.Count;

            // Same joining rule as in the authorization worker.
            void AdicionarMensagem(Exception ex)
            {
                if (StringUtils.IsEmpty(retornoCanelamento.Mensagem))
                {
                    retornoCanelamento.Mensagem = ex.Message;
                }
                else
                {
                    retornoCanelamento.Mensagem = retornoCanelamento.Mensagem + NewLine(1) + ex.Message;
                }
            }

            // Raises the cancellation error event with the shared result's cStat and the joined
            // messages.
            void OnCancelarErro(string serie, string numero)
            {
                OnCancelarNFeError(modelo, serie, numero, database, empresaId, retornoCanelamento.cStat, retornoCanelamento.Mensagem);
            }
        }

        /// <summary>
        /// Sends the cancellation event and saves the outcome on the note. On a cancelled status
        /// the note becomes Cancelada, with the event protocol, event XML, message and status.
        /// Otherwise both cancel flags are cleared and Estado returns to Autorizada. That takes the
        /// note out of GetNFeProntaCancelarList, so a rejected request is not sent again on each
        /// run.
        /// </summary>
        private async Task<NFeRecepcaoEventoCancelamentoResult> CancelarNFe(string database, SafeNotaFiscalPropriaVO nfeSafe, string cnpj, ISefazServico service, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado)
        {
            try
            {
                var retornoCanelamento = await NFeRecepcaoEventoCancelamentoHelper.CancelarNFeAsync(
                    service,
                    nfeSafe.NFeProtocolo,
                    nfeSafe.NFeNumero,
                    cnpj,
                    certificado
                ).ConfigureAwait(false);

                // SEM MOTIVO GRAVADO, GRAVAR OS DADOS DA AUTORIZAÇÃO DE USO
                if (string.IsNullOrEmpty(nfeSafe.Motivo))
                {
                    // GravarAutorizacaoUsoNFeBancoDados reads the status and receipt time from
                    // NFeXMLDestinatario and saves Estado, CodigoStatus and Motivo. A cancelled
                    // result then overwrites those three below.
                    GravarAutorizacaoUsoNFeBancoDados(database, nfeSafe);
                }

                // VALIDAR DADOS DA RESPOSTA DO CANCELAMENTO DO XML
                int cStat = retornoCanelamento.cStat;
                if (NFeStatusHelper.IsCancelada(cStat))
                {
                    nfeSafe.Estado = (int)NFeEstado.Cancelada;
                    nfeSafe.NFeProtocoloCancelamento = retornoCanelamento.nProt;
                    // The event XML is stored as its OuterXml, or as null when the result carries
                    // no process XML.
                    nfeSafe.NFeXMLCancelamento = retornoCanelamento.ProcEventoNFeCancelamentoXml?.OuterXml;
                    nfeSafe.Motivo = retornoCanelamento.Mensagem;
                    nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retornoCanelamento.cStat);

                    // Only these properties are passed to Save, so Cancelada and NFeCancelada keep
                    // their true values.
                    Save(database, nfeSafe, () => nfeSafe.NFeProtocoloCancelamento, () => nfeSafe.NFeXMLCancelamento, () => nfeSafe.Estado, () => nfeSafe.Motivo, () => nfeSafe.CodigoStatus);
                }
                else
                {
                    nfeSafe.Cancelada = false;
                    nfeSafe.NFeCancelada = false;
                    nfeSafe.Estado = (int)NFeEstado.Autorizada;

                    Save(database, nfeSafe, () => nfeSafe.Cancelada, () => nfeSafe.NFeCancelada, () => nfeSafe.Estado);
                }

                return retornoCanelamento;
            }
            catch (WebException)
            {
                // On a network failure Estado is set to Autorizada while both cancel flags stay
                // true. The note therefore still matches GetNFeProntaCancelarList on the next run,
                // and the exception is rethrown for the worker to report.
                nfeSafe.Estado = (int)NFeEstado.Autorizada;

                Save(database, nfeSafe, () => nfeSafe.Estado);
                throw;
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException gets the same state reset and is rethrown as a
                // WebException carrying its message. The worker then reports it and continues
                // instead of stopping the batch.
                nfeSafe.Estado = (int)NFeEstado.Autorizada;

                Save(database, nfeSafe, () => nfeSafe.Estado);

                throw new WebException(ex.Message);
            }
            catch (NFeAbortException ex)
            {
                // NFeAbortException saves nothing and becomes an InvalidOperationException, the
                // type each worker here rethrows to end processing.
                throw new InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Selects notes of the given model that are Autorizada and have both NFeCancelada and
        /// Cancelada true, ordered by Serie. Only the listed columns are requested by the query.
        /// </summary>
        private static IList<SafeNotaFiscalPropriaVO> GetNFeProntaCancelarList(string database, string modelo)
        {
            IList<SafeNotaFiscalPropriaVO> nfeList = null;

            using (var em = Integrator.CreateEntityManager(database, typeof(SafeEntity)))
            {
                SafeNotaFiscalPropriaVO nfeSafeVO = new SafeNotaFiscalPropriaVO();

                // Max(5) caps each model at five notes per call; the rest are left for later
                // calls.
                var q = QueryCommand.Of(em, nfeSafeVO)
                    .Select(ExpressionList.New(() => nfeSafeVO.Modelo,
                                               () => nfeSafeVO.Serie,
                                               () => nfeSafeVO.NumeroNF,
                                               () => nfeSafeVO.EntradaSaida,
                                               () => nfeSafeVO.Emissao,
                                               () => nfeSafeVO.CodigoStatus,
                                               () => nfeSafeVO.Motivo,
                                               () => nfeSafeVO.Estado,
                                               () => nfeSafeVO.NFeNumero,
                                               () => nfeSafeVO.NFeRecibo,
                                               () => nfeSafeVO.NFeProtocolo,
                                               () => nfeSafeVO.NFeXml,
                                               () => nfeSafeVO.NFeXMLDestinatario))
                    .Where(DetachedCriteria.New(() => nfeSafeVO.Modelo == modelo,
                                                () => nfeSafeVO.Estado == (int)NFeEstado.Autorizada,
                                                () => nfeSafeVO.NFeCancelada == true,
                                                () => nfeSafeVO.Cancelada == true))
                    .OrderBy(OrderBy.New(() => nfeSafeVO.Serie))
                    .Max(5);
                nfeList = q.ToArray<SafeNotaFiscalPropriaVO>();
            }

            return nfeList;
        }
        #endregion

        #region INUTILIZAR NFe
        /// <summary>
        /// Same per-model loop as the other overrides; an InvalidOperationException stops the
        /// remaining models.
        /// </summary>
        protected override async Task<int> InutilizarNFeAsync(TaskInutilizaNFe task)
        {
            int result = 0;

            foreach (var modelo in modelos)
            {
                result += await InutilizarNFe(task, modelo).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Inutilização worker. Unlike the other workers it takes the environment from the emitter
        /// alone, not from the note's XML. It returns the number of notes attempted.
        /// </summary>
        private async Task<int> InutilizarNFe(TaskImpl task, string modelo)
        {
            string database = task.Database;

            // Holds up to five pending, unprotocolled notes of this model that are marked for
            // inutilização or for cancellation; an empty list returns 0.
            IList<SafeNotaFiscalPropriaVO> nfeList = GetNFeProntaInutilizarList(database, modelo);
            if (nfeList.Count == 0)
            {
                return 0;
            }

            int empresaId = task.EmpresaId;
            Empresa preferences = task.Empresa;

            // retornoInutilizacao is shared with the local functions below and is replaced only by
            // a successful call.
            NFeInutilizacaoResult retornoInutilizacao = NFeInutilizacaoResult.Empty();
            foreach (var nfeSafe in nfeList)
            {
                retornoInutilizacao.Mensagem = string.Empty;
                
                string serie = FormatSerie(nfeSafe.Serie);
                string numero = FormatNumero(nfeSafe.NumeroNF);

                try
                {
                    OnInutilizarNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        // VALIDAR DADOS EMITENTE
                        var empresa = GetEmitente(database);
                        var certificado = GetCertificado(empresa, preferences);
                        var ambiente = GetAmbiente(empresa);
                        var pacoteLiberacao = GetPacoteLiberacao(empresa);
                        var service = GetService(pacoteLiberacao, ambiente, empresa.UF, preferences.GravarNFeLog);
                        try
                        {
                            // The overload saves the note's new state and, when the number is
                            // inutilized, deletes the note's item rows.
                            retornoInutilizacao = await InutilizarNFe(database, nfeSafe, empresa.Cnpj, service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }
                    }
                    catch (WebException ex)
                    {
                        // Reported and skipped; this includes an InvalidOperationException that
                        // the overload converted to WebException.
                        AdicionarMensagem(ex);
                        OnInutilizarErro(serie, numero);
                        continue;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Reported once and rethrown to stop the batch. An NFeAbortException
                        // reaches this point as InvalidOperationException.
                        AdicionarMensagem(ex);
                        OnInutilizarErro(serie, numero);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Other errors skip only this note.
                        AdicionarMensagem(ex);
                        OnInutilizarErro(serie, numero);
                        continue;
                    }
                    
                    // VALIDAR DADOS DA RESPOSTA DO INUTILIZAÇÃO DO XML
                    int cStat = retornoInutilizacao.cStat;
                    string xMotivo = retornoInutilizacao.Mensagem;

                    // PROCESSAR O RESULTADO DO INUTILIZAÇÃO DO ARQUIVO XML
                    await GravarXmlNFeDisco(database, empresaId, nfeSafe, preferences, cStat, xMotivo, task.Tarefa).ConfigureAwait(false);

                    OnInutilizarNFeSucess(modelo, serie, numero, database, empresaId, cStat, xMotivo);
                }
                catch (WebException ex)
                {
                    AdicionarMensagem(ex);
                    OnInutilizarErro(serie, numero);
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    AdicionarMensagem(ex);
                    OnInutilizarErro(serie, numero);
                }
            }

            return nfeList.Count;

            // Same joining rule as in the other workers.
            void AdicionarMensagem(Exception ex)
            {
                if (StringUtils.IsEmpty(retornoInutilizacao.Mensagem))
                {
                    retornoInutilizacao.Mensagem = ex.Message;
                }
                else
                {
                    retornoInutilizacao.Mensagem = retornoInutilizacao.Mensagem + NewLine(1) + ex.Message;
                }
            }

            // Raises the inutilização error event with the shared result's cStat and the joined
            // messages.
            void OnInutilizarErro(string serie, string numero)
            {
                OnInutilizarNFeError(modelo, serie, numero, database, empresaId, retornoInutilizacao.cStat, retornoInutilizacao.Mensagem);
            }
        }

        /// <summary>
        /// Requests inutilização of the note's number and maps the reply onto the note. The status
        /// checks run in order: inutilized, then authorized, cancelled and denied under another
        /// request, and anything else is recorded as ErroAutorizacao. Network and invalid-operation
        /// failures set Estado back to NaoEmitida, which keeps the note eligible for
        /// GetNFeProntaInutilizarList. NFeAbortException becomes InvalidOperationException to stop
        /// the batch.
        /// </summary>
        private async Task<NFeInutilizacaoResult> InutilizarNFe(string database, SafeNotaFiscalPropriaVO nfeSafe, string cnpj, ISefazServico service, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado)
        {
            try
            {
                // Serie is sent as text from FormaterUtils.FormatInteger and the number as an
                // Int32. Convert.ToInt32 throws if NumeroNF cannot be converted; no catch below
                // takes that exception, so the worker's general catch reports it and no state is
                // saved.
                string serie = FormaterUtils.FormatInteger(nfeSafe.Serie);
                int numero = Convert.ToInt32(nfeSafe.NumeroNF);
                string modelo = nfeSafe.Modelo;

                NFeInutilizacaoResult retornoInutilizacao = await NFeInutilizacaoHelper.InutilizarNFeAsync(
                        service,
                        serie,
                        numero,
                        cnpj,
                        certificado,
                        modelo,
                        () =>
                        {
                            if (StringUtils.IsEmpty(nfeSafe.NFeNumero))
                            {
                                return null;
                            }

                            string chaveAnoMes = NFeUtils.GetAnoMesFromChave(nfeSafe.NFeNumero);
                            string emissaoAnoMes = FormaterUtils.FormatDate(nfeSafe.Emissao, "yyMM");
                            if (chaveAnoMes == emissaoAnoMes)
                            {
                                return nfeSafe.NFeNumero;
                            }
                            return null;
                        }
                    )
                    .ConfigureAwait(false);

                // VALIDAR DADOS DA RESPOSTA DA INUTILIZAÇÃO DO XML
                int cStat = retornoInutilizacao.cStat;
                if (NFeStatusHelper.IsInutilizada(cStat))
                {
                    // SE A INUTILIZAÇÃO NÃO RETORNAR ERRO, AÇÃO APÓS A INUTILIZAÇÃO COMO APAGAR NFE ITEM
                    nfeSafe.Estado = (int)NFeEstado.Inutilizada;
                    // The inutilização protocol and process XML are stored; the XML is null when
                    // the reply has none.
                    nfeSafe.NFeProtocoloInutilizacao = retornoInutilizacao.nProtInutNFe;
                    nfeSafe.NFeXMLInutilizacao = retornoInutilizacao.ProcInutNFe?.OuterXml;
                    nfeSafe.Motivo = retornoInutilizacao.Mensagem;
                    nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retornoInutilizacao.cStat);
                    Save(database, nfeSafe, () => nfeSafe.Estado, () => nfeSafe.NFeProtocoloInutilizacao, () => nfeSafe.NFeXMLInutilizacao, () => nfeSafe.Motivo, () => nfeSafe.CodigoStatus);

                    // Item rows are matched on model, serie, number and EntradaSaida, the four key
                    // fields the list query selects, and are then deleted.
                    var nfeSafeItem = new SafeNotaFiscalPropriaItemVO();
                    var nfeSafeItemCriteria = DetachedCriteria.New(() => nfeSafeItem.Modelo == nfeSafe.Modelo,
                                                                      () => nfeSafeItem.Serie == nfeSafe.Serie,
                                                                      () => nfeSafeItem.NumeroNF == nfeSafe.NumeroNF,
                                                                      () => nfeSafeItem.EntradaSaida == nfeSafe.EntradaSaida);
                    
                    Delete(database, nfeSafeItem, nfeSafeItemCriteria);
                }
                else if (NFeStatusHelper.IsAutorizada(cStat))
                {
                    // NOTA FOI AUTORIZADA EM OUTRO PEDIDO
                    nfeSafe.Estado = (int)NFeEstado.Autorizada;
                    // The protocol here comes from nProt, not from the inutilização protocol, and
                    // it is saved together with the status and reason.
                    nfeSafe.NFeProtocolo = retornoInutilizacao.nProt;
                    nfeSafe.Motivo = retornoInutilizacao.Mensagem;
                    nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retornoInutilizacao.cStat);

                    Save(database, nfeSafe, () => nfeSafe.Estado, () => nfeSafe.NFeProtocolo, () => nfeSafe.Motivo, () => nfeSafe.CodigoStatus);
                }
                else if (NFeStatusHelper.IsCancelada(cStat))
                {
                    // NOTA FOI CANCELADA EM OUTRO PEDIDO
                    nfeSafe.Estado = (int)NFeEstado.Cancelada;
                    // Cancelada and NFeCancelada are both set true, along with the cancellation
                    // event protocol from the reply.
                    nfeSafe.NFeProtocoloCancelamento = retornoInutilizacao.nProtEventoNFeCancelamento;
                    nfeSafe.Cancelada = true;
                    nfeSafe.NFeCancelada = true;
                    nfeSafe.Motivo = retornoInutilizacao.Mensagem;
                    nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retornoInutilizacao.cStat);

                    Save(database, nfeSafe, () => nfeSafe.Estado, () => nfeSafe.NFeProtocoloCancelamento, () => nfeSafe.Cancelada, () => nfeSafe.NFeCancelada, () => nfeSafe.Motivo, () => nfeSafe.CodigoStatus);
                }
                else if (NFeStatusHelper.IsDenegada(cStat))
                {
                    // NOTA FOI DENEGADA EM OUTRO PEDIDO
                    nfeSafe.Estado = (int)NFeEstado.Denegada;
                    // A denied note stores nProt and sets NFeDenegada, and its Estado becomes
                    // Denegada.
                    nfeSafe.NFeProtocolo = retornoInutilizacao.nProt;
                    nfeSafe.NFeDenegada = true;
                    nfeSafe.Motivo = retornoInutilizacao.Mensagem;
                    nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retornoInutilizacao.cStat);

                    Save(database, nfeSafe, () => nfeSafe.Estado, () => nfeSafe.NFeProtocolo, () => nfeSafe.NFeDenegada, () => nfeSafe.Motivo, () => nfeSafe.CodigoStatus);
                }
                else
                {
                    // GRAVAR A REJEIÇÃO E O MOTIVO
                    nfeSafe.Estado = (int)NFeEstado.ErroAutorizacao;
                    nfeSafe.Motivo = retornoInutilizacao.Mensagem;
                    nfeSafe.CodigoStatus = FormaterUtils.FormatInteger(retornoInutilizacao.cStat);
                    Save(database, nfeSafe, () => nfeSafe.Estado, () => nfeSafe.Motivo, () => nfeSafe.CodigoStatus);
                }

                return retornoInutilizacao;
            }
            catch (WebException)
            {
                nfeSafe.Estado = (int)NFeEstado.NaoEmitida;
                Save(database, nfeSafe, () => nfeSafe.Estado);
                throw;
            }
            catch (InvalidOperationException ex)
            {
                nfeSafe.Estado = (int)NFeEstado.NaoEmitida;
                Save(database, nfeSafe, () => nfeSafe.Estado);

                // Converted to WebException so that the worker reports the note and continues.
                throw new WebException(ex.Message);
            }
            catch (NFeAbortException ex)
            {
                // NFeAbortException saves nothing and becomes InvalidOperationException, which the
                // worker rethrows to stop the batch.
                throw new InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Selects pending notes of one model that have an empty or null protocol and are flagged
        /// for inutilização or for cancellation, ordered by Serie, at most five. It reads only the
        /// key fields, Emissao and NFeNumero, which are what InutilizarNFe uses.
        /// </summary>
        private static IList<SafeNotaFiscalPropriaVO> GetNFeProntaInutilizarList(string database, string modelo)
        {
            IList<SafeNotaFiscalPropriaVO> nfeList = null;

            using (var em = Integrator.CreateEntityManager(database, typeof(SafeEntity)))
            {
                SafeNotaFiscalPropriaVO nfeSafeVO = new SafeNotaFiscalPropriaVO();

                // The pending state is NaoEmitida; a note further along in its lifecycle is
                // excluded.
                const int estadoPendente = (int)NFeEstado.NaoEmitida;

                DetachedCriteria w = DetachedCriteria.New(() => nfeSafeVO.Modelo == modelo,
                                                          () => nfeSafeVO.Estado == estadoPendente);

                // An empty string and null both count as having no protocol.
                Disjunction d = new Disjunction();
                d.Add(() => nfeSafeVO.NFeProtocolo == string.Empty);
                d.Add(() => nfeSafeVO.NFeProtocolo == null);
                
                // This group is added to w.Conjunction beside the model and state conditions.
                w.Conjunction.Add(d);

                // A one-condition conjunction wraps NFeInutilizada so it can sit as an alternative
                // beside the conjunction that requires both cancel flags.
                Conjunction c = new Conjunction();
                c.Add(() => nfeSafeVO.NFeInutilizada == true);

                // d is reused for the second group: NFeInutilizada, or NFeCancelada and Cancelada
                // together.
                d = new Disjunction();
                d.Add(c);
                
                c = new Conjunction();
                c.Add(() => nfeSafeVO.NFeCancelada == true);
                c.Add(() => nfeSafeVO.Cancelada == true);

                d.Add(c);
                
                // Added to w beside the protocol group.
                w.Add(d);

                var q = QueryCommand.Of(em, nfeSafeVO)
                    .Select(ExpressionList.New(() => nfeSafeVO.Modelo,
                                               () => nfeSafeVO.Serie,
                                               () => nfeSafeVO.NumeroNF,
                                               () => nfeSafeVO.EntradaSaida,
                                               () => nfeSafeVO.Emissao,
                                               () => nfeSafeVO.NFeNumero))
                    .Where(w)
                    .OrderBy(OrderBy.New(() => nfeSafeVO.Serie))
                    .Max(5);
                nfeList = q.ToArray<SafeNotaFiscalPropriaVO>();
            }

            return nfeList;
        }
        #endregion

        #region GRAVAR XML DA NFe NO DISCO
        /// <summary>
        /// Same per-model loop as the other overrides.
        /// </summary>
        protected override async Task<int> GravarXmlNFeDiscoAsync(TaskGravaXmlNFeDisco task)
        {
            int result = 0;

            foreach (string modelo in modelos)
            {
                result += await GravarXmlNFeDisco(task, modelo).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Completes authorized PDV notes that have a protocol but no CodigoStatus. A note without
        /// NFeXMLDestinatario is sent again through AutorizarNFe, and its remaining steps are
        /// skipped unless the result comes back Autorizada. The status is then read from the stored
        /// process XML and saved, which fills CodigoStatus and takes the note out of
        /// GetNFeProntaGravarXmlDiscoList, before the files and follow-ups are produced.
        /// </summary>
        async Task<int> GravarXmlNFeDisco(TaskImpl task, string modelo)
        {
            string database = task.Database;

            IList<SafeNotaFiscalPropriaVO> nfeList = GetNFeProntaGravarXmlDiscoList(database, modelo);
            if (nfeList.Count == 0)
            {
                return 0;
            }

            int empresaId = task.EmpresaId;
            Empresa preferences = task.Empresa;

            foreach (var nfeSafe in nfeList)
            {
                string serie = FormatSerie(nfeSafe.Serie);
                string numero = FormatNumero(nfeSafe.NumeroNF);

                // NOTAS FISCAIS PDV
                if (string.IsNullOrEmpty(nfeSafe.NFeXMLDestinatario))
                {
                    // Failures in this re-send are logged and do not skip the note; it still goes
                    // on to read the stored XML.
                    try
                    {
                        // VALIDAR DADOS EMITENTE
                        var empresa = GetEmitente(database);
                        var certificado = GetCertificado(empresa, preferences);
                        var ambiente = GetAmbiente(nfeSafe.NFeXmlAssinado, empresa);
                        var pacoteLiberacao = GetPacoteLiberacao(empresa);
                        var service = GetService(pacoteLiberacao, ambiente, empresa.UF, preferences.GravarNFeLog);

                        // VALIDAR DADOS DA RESPOSTA DO ENVIO DO XML
                        NFeAutorizacaoResult retornoEnvio;
                        try
                        {
                            retornoEnvio = await AutorizarNFe(database, nfeSafe, service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }

                        // Any result other than Autorizada skips the rest of this note's steps.
                        if (retornoEnvio.Estado != NFeEstado.Autorizada)
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogErrorGravarProtocoloNFeNoBancoDados(modelo, serie, numero, database, empresaId, ex);
                    }
                }

                int cStat;
                string xMotivo;

                // PROCESSAR O RESULTADO DO ENVIO DO ARQUIVO XML
                try
                {
                    (int cStat, string xMotivo) retAutorizacaoUso = GravarAutorizacaoUsoNFeBancoDados(database, nfeSafe);

                    cStat = retAutorizacaoUso.cStat;
                    xMotivo = retAutorizacaoUso.xMotivo;
                }
                catch (Exception ex)
                {
                    // When reading or saving fails, 999 and the exception text are passed on, so
                    // GravarXmlNFeDisco still runs with the error as the reason.
                    cStat = 999;
                    xMotivo = ex.Message;
                    LogErrorGravarProtocoloNFeNoBancoDados(modelo, serie, numero, database, empresaId, ex);
                }

                // task.Tarefa chooses the notification for a status that none of the file branches
                // match.
                await GravarXmlNFeDisco(database, empresaId, nfeSafe, preferences, cStat, xMotivo, task.Tarefa).ConfigureAwait(false);
            }

            // Returns the number of notes taken, including those skipped.
            return nfeList.Count;
        }

        /// <summary>
        /// Central post-processing for a result status. The checks run in order: cancelled,
        /// inutilized, inutilized under another request, authorized or denied, then everything
        /// else. Within the authorized-or-denied branch each step has its own try. A failed file
        /// write, attachment, e-mail, print or Dominio upload is logged, and the steps after it
        /// still run.
        /// </summary>
        async Task GravarXmlNFeDisco(string database, int empresaId, SafeNotaFiscalPropriaVO nfeSafe, Empresa preferences, int cStat, string xMotivo, Veltatec.NFe.Monitor.Enums.Tarefa tarefa)
        {
            string modelo = nfeSafe.Modelo;
            string serie = FormatSerie(nfeSafe.Serie);
            string numero = FormatNumero(nfeSafe.NumeroNF);

            // Read from the database for the emitter CNPJ used in file names and for the e-mail
            // and Dominio settings. It throws when no company is registered.
            var emitente = GetEmitente(database);

            // PROCESSAR XML E PDF DA NFE
            if (NFeStatusHelper.IsCancelada(cStat))
            {
                try
                {
                    // The cancellation process file gets the key, emission and emitter CNPJ along
                    // with the stored event XML.
                    Integrator.GravarProcessoCancelamentoNFeNoDisco(modelo, serie, numero, nfeSafe.NFeNumero, nfeSafe.Emissao, emitente.Cnpj, nfeSafe.NFeXMLCancelamento);
                }
                catch (Exception ex)
                {
                    LogErrorGravarProcessoCancelamentoNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }
            }
            else if (NFeStatusHelper.IsInutilizada(cStat))
            {
                try
                {
                    Integrator.GravarProcessoInutilizacaoNFeNoDisco(modelo, serie, numero, nfeSafe.Emissao, emitente.Cnpj, nfeSafe.NFeXMLInutilizacao);
                }
                catch (Exception ex)
                {
                    LogErrorGravarProcessoInutilizacaoNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }
            }
            else if (NFeStatusHelper.IsInutilizadaEmOutroPedido(cStat))
            {
                // A note inutilized under another request only produces a warning with the reason;
                // nothing is written to disk.
                LogWarnNFe(modelo, serie, numero, database, empresaId, xMotivo);
            }
            else if (NFeStatusHelper.IsAutorizada(cStat) || NFeStatusHelper.IsDenegada(cStat))
            {
                // GRAVAR XML E PDF DA NFE
                string xmlProcessoFileName = null;
                try
                {
                    // If writing fails, the file name stays null and the attachments step still
                    // runs with it.
                    xmlProcessoFileName = GravarXmlNFeDisco(nfeSafe, emitente.Cnpj, preferences.ERPPath);
                }
                catch (Exception ex)
                {
                    LogErrorGravarProcessoNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }

                ProcessoDestinatarioNFeBusinessArgs processoDestinatarioNFeBusinessArgs;
                try
                {
                    // Returns null when the emitter has no valid e-mail or no recipient was found.
                    // A thrown error is logged and treated the same way.
                    processoDestinatarioNFeBusinessArgs = GravarAnexosNFeDisco(database, nfeSafe, emitente, xmlProcessoFileName, preferences);
                }
                catch (Exception ex)
                {
                    LogErrorGravarAnexosNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                    processoDestinatarioNFeBusinessArgs = null;
                }

                // ENVIAR EMAIL DA NFE PARA O DESTINATÁRIO
                if (NFeStatusHelper.IsAutorizada(cStat) && processoDestinatarioNFeBusinessArgs?.Emails?.Any() == true)
                {
                    try
                    {
                        processoDestinatarioNFeBusinessArgs.Modelo = modelo;
                        EmailHelper.EnviarNFeDestinatario(processoDestinatarioNFeBusinessArgs, this, database, empresaId);
                    }
                    catch (Exception ex)
                    {
                        LogErrorEnviarEmailNFe(modelo, serie, numero, database, empresaId, ex);
                    }
                }

                // IMPRIMIR DANFE DA NFE
                if (NFeStatusHelper.IsAutorizada(cStat) && nfeSafe.ImprimirDanfe)
                {
                    try
                    {
                        ImprimirDanfeNFe(database, nfeSafe, preferences);
                    }
                    catch (Exception ex)
                    {
                        LogErrorImprimirDanfeNFe(modelo, serie, numero, database, empresaId, ex);
                    }
                }

                // ENVIAR XML DA NFE PARA O DOMINIO
                if (NFeStatusHelper.IsAutorizada(cStat) && IsEnviarXmlParaDominio(emitente))
                {
                    try
                    {
                        await EnviarXmlDominio(database, nfeSafe, emitente).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        LogErrorEnviarXmlNFeParaDominio(modelo, serie, numero, database, empresaId, ex);
                    }
                }

            }
            else
            {
                // ENVIAR NOTIFICAÇÃO USUARIO
                switch (tarefa)
                {
                    // For authorization, no notification is sent while IsLoteEmProcessamento holds
                    // for cStat.
                    case Veltatec.NFe.Monitor.Enums.Tarefa.AutorizacaoNFe:
                        if (!NFeStatusHelper.IsLoteEmProcessamento(cStat))
                        {
                            EnviarNotificacaoUsuario(database, preferences.UsuarioReceptorMensagens, FormatNotificacaoUsuarioAoAutorizarNFe(modelo, serie, numero, database, empresaId, xMotivo));
                        }
                        break;
                    // Cancellation and inutilização notify for any status that reaches this
                    // branch; a Tarefa not listed here sends nothing.
                    case Veltatec.NFe.Monitor.Enums.Tarefa.CancelamentoNFe:
                        EnviarNotificacaoUsuario(database, preferences.UsuarioReceptorMensagens, FormatNotificacaoUsuarioAoCancelarNFe(modelo, serie, numero, database, empresaId, xMotivo));
                        break;
                    case Veltatec.NFe.Monitor.Enums.Tarefa.InutilizacaoNFe:
                        EnviarNotificacaoUsuario(database, preferences.UsuarioReceptorMensagens, FormatNotificacaoUsuarioAoInutilizarNFe(modelo, serie, numero, database, empresaId, xMotivo));
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the stored process XML from NFeXMLDestinatario to the path that
        /// Integrator.GetXmlProcessoFileName builds from model, serie, number, key, emission, CNPJ
        /// and the ERP path. It returns that path for the attachments step.
        /// </summary>
        private static string GravarXmlNFeDisco(SafeNotaFiscalPropriaVO nfeSafe, string cnpj, string path)
        {
            // RECUPERAR DADOS DA NFE GRAVADA NO BANCO DE DADOS
            var xml = nfeSafe.NFeXMLDestinatario;

            // RECUPERAR NOME DO XML
            string xmlProcessoFileName = Integrator.GetXmlProcessoFileName(nfeSafe.Modelo, FormaterUtils.FormatInteger(nfeSafe.Serie), FormaterUtils.FormatInteger(nfeSafe.NumeroNF), nfeSafe.NFeNumero, nfeSafe.Emissao, cnpj, path);

            // Loading the XML and then saving it serializes the document again rather than copying
            // the stored text byte for byte.
            var doc = XmlUtils.LoadXml(xml);
            // XmlTextWriter creates the file, or overwrites an existing one, in UTF-8, and
            // Formatting.None adds no indentation.
            using (XmlTextWriter writer = new XmlTextWriter(xmlProcessoFileName, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.None;
                doc.Save(writer);
            }

            return xmlProcessoFileName;
        }

        /// <summary>
        /// Selects the whole entity for PDV notes of one model that are Autorizada, not inutilized
        /// or cancelled, with a non-null protocol and a null CodigoStatus, ordered by Serie and
        /// capped at five. Once GravarAutorizacaoUsoNFeBancoDados saves a CodigoStatus, the note no
        /// longer matches.
        /// </summary>
        private static IList<SafeNotaFiscalPropriaVO> GetNFeProntaGravarXmlDiscoList(string database, string modelo)
        {
            IList<SafeNotaFiscalPropriaVO> nfeList = null;

            using (var em = Integrator.CreateEntityManager(database, typeof(SafeEntity)))
            {
                SafeNotaFiscalPropriaVO nfeSafeVO = new SafeNotaFiscalPropriaVO();

                var q = QueryCommand.Of(em, nfeSafeVO)
                    .Select(ExpressionList.New(() => nfeSafeVO))
                    .Where(DetachedCriteria.New(() => nfeSafeVO.Modelo == modelo,
                                                () => nfeSafeVO.NFeInutilizada == false,
                                                () => nfeSafeVO.NFeCancelada == false,
                                                () => nfeSafeVO.PDV == true,
                                                () => nfeSafeVO.Estado == (int)NFeEstado.Autorizada,
                                                () => nfeSafeVO.CodigoStatus == null,
                                                () => nfeSafeVO.NFeProtocolo != null))
                    .OrderBy(OrderBy.New(() => nfeSafeVO.Serie))
                    .Max(5);
                nfeList = q.ToArray<SafeNotaFiscalPropriaVO>();
            }

            return nfeList;
        }

        /// <summary>
        /// Takes the note's status from its stored process XML and saves it. Estado is set to
        /// Autorizada, CodigoStatus gets cStat as text, and Motivo joins the receipt time, code and
        /// reason. With cStat 100 and xMotivo "ok", Motivo is the receipt time in the current
        /// culture's format followed by " - 100 - ok". The code and reason are returned for
        /// post-processing.
        /// </summary>
        private (int cStat, string xMotivo) GravarAutorizacaoUsoNFeBancoDados(string database, SafeNotaFiscalPropriaVO nfeSafe)
        {
            // RECUPERAR DADOS DA AUTORIZAÇÃO DE USO DA NFE GRAVADA NO BANCO DE DADOS
            (int cStat, string xMotivo, DateTime dhRecbto) autorizacaoUso = Integrator.GetAutorizacaoUsoNFeFromXml(nfeSafe.NFeXMLDestinatario);
            int cStat = autorizacaoUso.cStat;
            string xMotivo = autorizacaoUso.xMotivo;
            DateTime dhRecbto = autorizacaoUso.dhRecbto;

            nfeSafe.Estado = (int)NFeEstado.Autorizada;
            nfeSafe.CodigoStatus = Convert.ToString(cStat);
            nfeSafe.Motivo = $"{dhRecbto} - {cStat} - {xMotivo}";

            Save(database, nfeSafe, () => nfeSafe.Estado, () => nfeSafe.CodigoStatus, () => nfeSafe.Motivo);

            // RETORNAR DADOS: CODIGO STATUS E MOTIVO
            return (cStat, xMotivo);
        }
        #endregion

        #region REIMPRIMIR DANFE DA NFE
        /// <summary>
        /// Reprints are handled only for model "65". The work runs synchronously and the count is
        /// wrapped in a completed Task.
        /// </summary>
        protected override Task<int> ReimprimirNFeAsync(TaskReimprimeNFe task)
        {
            int result = ReimprimirNFe(task, "65");

            return Task.FromResult(result);
        }

        /// <summary>
        /// Prints the DANFE for each note flagged for reprint and raises init, error and success
        /// events. The success event carries status 0 and the printer message, while error events
        /// report 999. The count returned is the number of notes taken.
        /// </summary>
        private int ReimprimirNFe(TaskImpl task, string modelo)
        {
            string database = task.Database;

            IList<SafeNotaFiscalPropriaVO> nfeList = GetNFeProntaReimprimirList(database, modelo);
            if (nfeList.Count == 0)
            {
                return 0;
            }

            Empresa preferences = task.Empresa;
            int empresaId = task.EmpresaId;
            
            string retornoReimpressao = string.Empty;
            foreach (var nfe in nfeList)
            {
                // Reset for each note so that messages are not joined across notes.
                retornoReimpressao = string.Empty;
                
                string serie = FormatSerie(nfe.Serie);
                string numero = FormatNumero(nfe.NumeroNF);

                try
                {
                    OnImprimirDanfeNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        // ImprimirDanfeNFe clears ReImpressao even when printing fails, so a
                        // failing note still leaves the reprint list.
                        retornoReimpressao = ImprimirDanfeNFe(database, nfe, preferences);
                    }
                    catch (Exception ex)
                    {
                        // Reported and skipped; the success event below is not raised for this
                        // note.
                        AdicionarMensagem(ex);
                        OnImprimirErro(serie, numero);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    AdicionarMensagem(ex);
                    OnImprimirErro(serie, numero);
                }
                
                OnImprimirDanfeNFeSucess(modelo, serie, numero, database, empresaId, 0, retornoReimpressao);
            }

            return nfeList.Count;

            // Same joining rule, applied to the plain string used for reprint messages.
            void AdicionarMensagem(Exception ex)
            {
                if (StringUtils.IsEmpty(retornoReimpressao))
                {
                    retornoReimpressao = ex.Message;
                }
                else
                {
                    retornoReimpressao = retornoReimpressao + NewLine(1) + ex.Message;
                }
            }

            void OnImprimirErro(string serie, string numero)
            {
                OnImprimirDanfeNFeError(modelo, serie, numero, database, empresaId, 999, retornoReimpressao);
            }
        }

        /// <summary>
        /// Selects authorized notes of the model that have ReImpressao set and a CodigoStatus
        /// present, ordered by Serie, at most five. Venda and both XML columns are read for the
        /// print.
        /// </summary>
        private static IList<SafeNotaFiscalPropriaVO> GetNFeProntaReimprimirList(string database, string modelo)
        {
            IList<SafeNotaFiscalPropriaVO> nfeList = null;

            using (var em = CreateEntityManager(database))
            {
                SafeNotaFiscalPropriaVO nfeSafeVO = new SafeNotaFiscalPropriaVO();

                var q = QueryCommand.Of(em, nfeSafeVO)
                    .Select(ExpressionList.New(() => nfeSafeVO.Modelo,
                                               () => nfeSafeVO.Serie,
                                               () => nfeSafeVO.NumeroNF,
                                               () => nfeSafeVO.EntradaSaida,
                                               () => nfeSafeVO.NFeXmlAssinado,
                                               () => nfeSafeVO.NFeXMLDestinatario,
                                               () => nfeSafeVO.Venda))
                    .Where(DetachedCriteria.New(() => nfeSafeVO.Modelo == modelo,
                                                () => nfeSafeVO.Estado == (int)NFeEstado.Autorizada,
                                                () => nfeSafeVO.ReImpressao == true,
                                                () => nfeSafeVO.CodigoStatus != null))
                    .OrderBy(OrderBy.New(() => nfeSafeVO.Serie))
                    .Max(5);
                nfeList = q.ToArray<SafeNotaFiscalPropriaVO>();
            }

            return nfeList;
        }
        #endregion
        #region GERAR XML DA NFE        
        /// <summary>
        /// Generates and signs the note's XML inside one transaction through
        /// SafeIntegratorUtils.GerarXmlNFe. The state before generation is kept as acao; if
        /// generation changed Estado and the note had started as Gerado, Gerado is written back
        /// before commit. Any failure rolls back. The note is then saved outside that transaction
        /// as ErroAutorizacao, with the exception text cut to the Motivo column length, and the
        /// exception is rethrown to the worker.
        /// </summary>
        private SafeNotaFiscalPropriaVO GerarXmlNFe(string database, SafeNotaFiscalPropriaVO nfeSafe, EmpresaSafeVO empresa, ISefazServico service, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, bool isRequerResponsavelTecnico)
        {
            try
            {
                using (var em = CreateEntityManager(database))
                {
                    try
                    {
                        em.BeginTransaction();

                        var nfeSafeEstado = nfeSafe.Estado;
                        // Estado.Value throws when Estado is null, and that goes down the same
                        // rollback and error path.
                        var acao = EnumUtils.GetEnumByValue<NFeEstado>(nfeSafeEstado.Value);

                        SafeIntegratorUtils.GerarXmlNFe(em, nfeSafe, empresa, service, certificado, true, isRequerResponsavelTecnico);

                        nfeSafeEstado = nfeSafe.Estado;
                        if (nfeSafeEstado != (int)acao)
                        {
                            if (acao == NFeEstado.Gerado)
                            {
                                nfeSafe.Estado = (int)acao;
                                // Saved through the same transaction, so it commits together with
                                // the generated data.
                                em.Save(nfeSafe, () => nfeSafe.Estado);
                            }
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolled back before rethrowing; the error state is saved afterwards
                        // through a separate Save.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch(Exception ex)
            {
                nfeSafe.Estado = (int)NFeEstado.ErroAutorizacao;
                // FormatarMotivo trims the message to the Motivo column's length so that it fits
                // the column.
                nfeSafe.Motivo = FormatarMotivo(() => nfeSafe.Motivo, ex.Message);
                Save(database, nfeSafe, () => nfeSafe.CodigoStatus, () => nfeSafe.Motivo, () => nfeSafe.Estado);

                throw;
            }

            return nfeSafe;
        }
        /// <summary>
        /// Guards the generation step in AutorizarNFe; a null note returns false.
        /// </summary>
        private static bool PodeGerarXmlNFe(SafeNotaFiscalPropriaVO nfeSafe)
        {
            if (nfeSafe == null) return false;

            return nfeSafe.NFeXml == null && !nfeSafe.NFeInutilizada;
        }
        #endregion

        #region EMPRESA
        /// <summary>
        /// Opens its own entity manager for each call, so every caller reads the current emitter
        /// record.
        /// </summary>
        private static EmpresaSafeVO GetEmitente(string database)
        {
            using (var em = CreateEntityManager(database))
            {
                return GetEmitente(em);
            }
        }

        /// <summary>
        /// A missing emitter becomes an Exception with a user-facing message, which the workers'
        /// general catches report for each note.
        /// </summary>
        private static EmpresaSafeVO GetEmitente(IEntityManager em)
        {
            return SafeIntegratorUtils.GetEmitente(em) ?? throw new Exception("Não contém empresa cadastrada no Sistema Gestor.");
        }
        #endregion
        #region GET PACOTE LIBERACAO
        /// <summary>
        /// Pass-through to SafeIntegratorUtils.GetPacoteLiberacao.
        /// </summary>
        private static PacoteLiberacao GetPacoteLiberacao(EmpresaSafeVO emitente)
        {
            return SafeIntegratorUtils.GetPacoteLiberacao(emitente);
        }
        #endregion
        #region GET AMBIENTE
        private static TipoAmbiente GetAmbiente(EmpresaSafeVO emitente)
        {
            return SafeIntegratorUtils.GetAmbiente(emitente);
        }

        /// <summary>
        /// The string overload of GetAmbiente reads the note's XML; when it yields null, the
        /// emitter's configured environment is used.
        /// </summary>
        private static TipoAmbiente GetAmbiente(string xml, EmpresaSafeVO empresa)
        {
            return GetAmbiente(xml) ?? GetAmbiente(empresa);
        }
        #endregion
        #region GET CERTIFICADO DIGITAL
        private static System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificado(EmpresaSafeVO emitente, Empresa preferences)
        {
            return SafeIntegratorUtils.GetCertificado(emitente, preferences);
        }
        #endregion
        #region GET INTEGRADOR DOMINIO
        /// <summary>
        /// Looks up the Dominio upload record by access key, reading only the key, the send id and
        /// the processed flag. EnviarXmlDominio treats a null result as not yet sent.
        /// </summary>
        private static IntegradorDominioVO GetIntegradorDominio(string database, string chave)
        {
            using (var em = CreateEntityManager(database))
            {
                var integradorDominio = new IntegradorDominioVO();

                integradorDominio = integradorDominio.GetEntityByCriteria(em,
                                                                          ExpressionList.New(() => integradorDominio.ChaveDFe,
                                                                                             () => integradorDominio.IDEnvio,
                                                                                             () => integradorDominio.IsProcessado),
                                                                          DetachedCriteria.New(() => integradorDominio.ChaveDFe == chave));

                return integradorDominio;
            }
        }
        #endregion

        #region GRAVAR XML DA NFe NO DISCO
        /// <summary>
        /// Opens an entity manager for the recipient lookups and delegates to the overload below.
        /// </summary>
        ProcessoDestinatarioNFeBusinessArgs GravarAnexosNFeDisco(string database, SafeNotaFiscalPropriaVO nfeSafe, EmpresaSafeVO emitente, string xmlProcessoFileName, Empresa preferences)
        {
            using (var em = CreateEntityManager(database))
            {
                return GravarAnexosNFeDisco(em, nfeSafe, emitente, xmlProcessoFileName, preferences);
            }
        }

        /// <summary>
        /// Collects recipients and writes attachments. It returns null, and produces no files, when
        /// the emitter e-mail is missing or invalid or when no recipient is found. Recipients come
        /// from the process XML, from the note's client and, when enabled, from the accountant. The
        /// client and accountant fields may hold several addresses separated by ';'.
        /// </summary>
        ProcessoDestinatarioNFeBusinessArgs GravarAnexosNFeDisco(IEntityManager em, SafeNotaFiscalPropriaVO nfeSafe, EmpresaSafeVO emitente, string xmlProcessoFileName, Empresa preferences)
        {
            // VALIDAR E RECUPERAR DADOS DO EMAIL DO EMITENTE
            string emailEmitente = emitente.Email?.ToLower();

            // The emitter address is lowercased before validation and is also the sender address
            // used below.
            if (string.IsNullOrEmpty(emailEmitente) || !ValidatorHelper.ValidarEmail(emailEmitente))
            {
                return null;
            }

            // INSTANCIAR COLEÇÃO DE EMAILS
            List<EmailConfig> emails = new List<EmailConfig>();

            // RECUPERAR DADOS DA NFE GRAVADA NO BANCO DE DADOS
            var xml = nfeSafe.NFeXMLDestinatario;

            // RECUPERAR DADOS EMAIL DO DESTINATARIO A PARTIR DO XML AUTORIZADO
            string emailDestinatark = NFeUtils.GetEmailDestinatarioFromXml(xml);
            EmailHelper.AddEmail(emails, emailDestinatark);

            // RECUPERAR CLIENTE
            if (nfeSafe.Cliente != null && emitente.ClienteConsumidor != null && nfeSafe.Cliente != emitente.ClienteConsumidor)
            {
                var cliente = new ClienteSafeVO();
                // Reads only the Email of the client with that Id and takes the first row.
                cliente = em
                    .Query(cliente, ExpressionList.New(() => cliente.Email), DetachedCriteria.New(() => cliente.Id == nfeSafe.Cliente), 0, 1)
                    .ToArray<ClienteSafeVO>().FirstOrDefault();

                if (!string.IsNullOrEmpty(cliente?.Email))
                {
                    // ADD EMAIL CLIENTE
                    var emailCliente = cliente.Email.Split(';');
                    foreach (var item in emailCliente)
                    {
                        EmailHelper.AddEmail(emails, item);
                    }
                }
            }

            // RECUPERAR CONTABILISTA
            if (emitente.EnviarEmailNFeContabilista)
            {
                var contabilista = new ContabilistaVO();
                // Only the first ContabilistaVO row is used; no criteria narrow the query.
                contabilista = em
                    .Query(contabilista, ExpressionList.New(() => contabilista.Email), 1)
                    .ToArray<ContabilistaVO>().FirstOrDefault();

                if (!string.IsNullOrEmpty(contabilista?.Email))
                {
                    // ADD EMAIL CONTABILISTA
                    var emailContabilista = contabilista.Email.Split(';');
                    foreach (var item in emailContabilista)
                    {
                        EmailHelper.AddEmail(emails, item);
                    }
                }
            }

            // VALIDAR SE EXISTE ALGUM EMAIL AQUI ANTES DE CONTINUAR
            if(!emails.Any())
            {
                return null;
            }

            // RECUPERAR INFORMAÇÕES FALTANTES DA NOTA
            string modelo = nfeSafe.Modelo;
            string serie = FormaterUtils.FormatInteger(nfeSafe.Serie);
            string numero = FormaterUtils.FormatInteger(nfeSafe.NumeroNF);
            string chave = nfeSafe.NFeNumero;
            DateTime emissao = nfeSafe.Emissao;
            string cnpj = emitente.Cnpj;

            Integrator.GravarAnexosNFeNoDiscoArgs gravarAnexosNFeNoDiscoArgs = new Integrator.GravarAnexosNFeNoDiscoArgs
            {
                Modelo = modelo,
                Serie = serie,
                Numero = numero,
                Chave = chave,
                Emissao = emissao,
                Cnpj = cnpj,
                XmlProcessoNFe = xml,
                XmlProcessoFileName = xmlProcessoFileName,
                ModeloPapelDanfe = preferences.GetModeloPapelDanfe()
            };

            // Writes the XML and PDF attachments; the file names it returns are copied into the
            // args below.
            Integrator.AnexosNFeResult anexosNFeResult = GravarAnexosNFeNoDisco(gravarAnexosNFeNoDiscoArgs);

            // VALIDAR DADOS EMITENTE PARA ENVIAR EMAIL
            var emitenteNFeBusinessArgs = new EmitenteNFeBusinessArgs
            {
                Razao = emitente.Razao,
                Email = emailEmitente,
                SmtpHost = emitente.SmtpHost.FormatString(),
                SmtpUserName = emitente.SmtpUserName.FormatString(),
                SmtpPassword = emitente.SmtpPassword.FormatString(),
                SmtpPort = emitente.SmtpPort,
                SmtpEnableSsl = emitente.SmtpEnableSsl
            };

            return new ProcessoDestinatarioNFeBusinessArgs
            {
                Modelo = modelo,
                Serie = serie,
                Numero = numero,
                Chave = chave,
                XmlNFeDestinatarioFileName = anexosNFeResult.XmlNFeDestinatarioFileName,
                PdfNFeDestinatarioFileName = anexosNFeResult.PdfNFeDestinatarioFileName,
                XmlNFeFileName = anexosNFeResult.XmlNFeFileName,
                PdfNFeFileName = anexosNFeResult.PdfNFeFileName,
                Emitente = emitenteNFeBusinessArgs,
                Emails = emails
            };
        }
        #endregion

        #region ENVIAR XML DOMINIO
        /// <summary>
        /// Uploads the authorized XML to Dominio and tracks the upload in IntegradorDominioVO. If a
        /// record has a send id and IsProcessado, the call ends. If it has a send id but is not
        /// processed, only the id is sent, with a null XML, to query its state. Without a send id
        /// the XML itself is sent. The returned id and processed flag are saved on the new or
        /// existing record.
        /// </summary>
        async Task EnviarXmlDominio(string database, SafeNotaFiscalPropriaVO nfeSafe, EmpresaSafeVO emitente)
        {
            // RECUPERAR DADOS DA NFE GRAVADA NO BANCO DE DADOS
            var chave = nfeSafe.NFeNumero;
            var xml = nfeSafe.NFeXMLDestinatario;

            // VERIFICAR SE JA FOI ENVIADO O XML
            var integradorDominio = GetIntegradorDominio(database, chave);

            var idSend = integradorDominio?.IDEnvio;
            if (!string.IsNullOrEmpty(idSend))
            {
                // SE JA FOI PROCESSADO O XML NAO FAZER NADA
                if (integradorDominio.IsProcessado) return;

                // XML N PRECISA SER ENVIADO NOVAMENTE
                xml = null;
            }
            
            // BUSCAR O TIPO DO DOCUMENTO
            var tipoDoc = NFeUtils.GetModeloFromChave(chave) == "55" ? "NFe" : "NFCe";
            
            // CRIAR NOME ARQUIVO COM CHAVE NFE
            var nameFile = chave + "-" + tipoDoc + ".XML";
            
            // ENVIAR O XML PARA O DOMINIO
            (string idSendXml, bool isProcessado) = await Veltatec.NFe.Monitor.Utils.IntegratorUtils.SendXmlDominio(
                emitente.Cnpj,
                emitente.IntegradorDominioIntegracaoKey,
                nameFile,
                xml,
                idSend,
                emitente.IntegradorDominioBoxeFile).ConfigureAwait(false);

            // GRAVAR ID DO XML ENVIADO PARA CONSULTAR SE JA FOI PROCESSADO
            integradorDominio = integradorDominio ?? new IntegradorDominioVO();
            integradorDominio.ChaveDFe = chave;
            integradorDominio.Data = DateTime.Now.Date;
            integradorDominio.IDEnvio = idSendXml;
            integradorDominio.IsProcessado = isProcessado;
            integradorDominio.TipoDoc = tipoDoc;

            Save(database, integradorDominio);
        }
        #endregion

        #region ENVIAR NOTIFICAÇÃO USUÁRIO
        /// <summary>
        /// Sends an internal mail from and to the configured receiver user. An empty receiver
        /// returns at once. The login passes through NI10Utils.CriptografaSAFE and is matched
        /// against UsuarioVO.Usuario; without a match nothing is saved, but the transaction still
        /// commits. Every exception, including the rethrow after rollback, ends in LogError, so
        /// callers never see a failure.
        /// </summary>
        void EnviarNotificacaoUsuario(string database, string usuarioReceptorMensagens, string mensagem)
        {
            try
            {
                if (StringUtils.IsEmpty(usuarioReceptorMensagens))
                {
                    return;
                }

                using (var em = CreateEntityManager(database))
                {
                    try
                    {
                        em.BeginTransaction();

                        // CRIPTOGRAFAR O login DO USUÁRIO
                        String login = NI10Utils.CriptografaSAFE(usuarioReceptorMensagens);

                        // RECUPERAR USUÁRIO
                        var usuario = new UsuarioVO();

                        usuario = usuario.GetEntityByCriteria(em, DetachedCriteria.New(() => usuario.Usuario == login));

                        if (usuario != null)
                        {
                            // ENVIAR MENSAGEM INTERNA
                            CorreioInternoVO correio = new CorreioInternoVO
                            {
                                Origem = usuarioReceptorMensagens,
                                Destino = usuarioReceptorMensagens,
                                Assunto = "Monitor NFe",
                                DataEnvio = DateTime.Now.Date,
                                HoraEnvio = DateTime.Now.ToString("HH:mm:ss"),
                                Observacao = mensagem,
                                Lido = false,
                                Informado = false
                            };

                            em.Save(correio);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
        #endregion

        #region IMPRIMIR DANFE NFE
        /// <summary>
        /// Prints only when the note has a signed XML and the print call returns true, and then
        /// returns the time and printer name; otherwise it returns an empty string. The finally
        /// clears ReImpressao and saves it even if printing throws, and the exception still
        /// propagates.
        /// </summary>
        string ImprimirDanfeNFe(string database, SafeNotaFiscalPropriaVO nfeSafe, Empresa preferences)
        {
            string retorno = string.Empty;
            try
            {
                if (nfeSafe.NFeXmlAssinado != null && ImprimirDanfeNFe(database, nfeSafe, preferences, out string impressora))
                {
                    retorno = $"{DateTime.Now} - Impressão enviada para: {impressora}";
                }
            }
            finally
            {
                nfeSafe.ReImpressao = false;
                Save(database, nfeSafe, () => nfeSafe.ReImpressao);
            }

            return retorno;
        }

        /// <summary>
        /// Opens an entity manager and passes false for isImprimirDemaisDocumentosNFe.
        /// </summary>
        static bool ImprimirDanfeNFe(string database, SafeNotaFiscalPropriaVO nfeSafe, Empresa preferences, out string impressora)
        {
            using (var em = CreateEntityManager(database))
            {
                return ImprimirDanfeNFe(em, nfeSafe, false, preferences, out impressora);
            }
        }

        /// <summary>
        /// Pass-through to SafeIntegratorUtils.ImprimirDanfeNFe, which sets the printer name in
        /// impressora.
        /// </summary>
        static bool ImprimirDanfeNFe(IEntityManager em, SafeNotaFiscalPropriaVO nfeSafe, bool isImprimirDemaisDocumentosNFe, Empresa preferences, out string impressora)
        {
            return SafeIntegratorUtils.ImprimirDanfeNFe(em, nfeSafe, isImprimirDemaisDocumentosNFe, preferences, out impressora);
        }
        #endregion

        #region FUNÇÕES AUXILIARES
        /// <summary>
        /// Reads the column attribute of the property named by the expression and passes its
        /// Length, with the value, to StringUtils.StrMax so that the stored text fits that column.
        /// </summary>
        static string FormatarMotivo(System.Linq.Expressions.Expression<Func<object>> expression, string value)
        {
            var column = Veltatec.Data.Framework.Util.ManagedEntityUtils.GetColumnAttribute(expression);
            return StringUtils.StrMax(value, column.Length);
        }

        /// <summary>
        /// Requires both the integration flag and a non-empty key.
        /// </summary>
        static bool IsEnviarXmlParaDominio(EmpresaSafeVO empresa)
        {
            return empresa.IntegradorDominio && !string.IsNullOrEmpty(empresa.IntegradorDominioIntegracaoKey);
        }
        #endregion

        #region UTILITARIOS (NOVO ENTITY MANAGER, SALVAR, DELETAR)
        /// <summary>
        /// Fixes SafeEntity as the entity type when opening a manager for the database.
        /// </summary>
        static IEntityManager CreateEntityManager(string database)
        {
            return CreateEntityManager(database, typeof(SafeEntity));
        }

        /// <summary>
        /// Forwards the property expressions to Integrator.Save with SafeEntity as the type. The
        /// Dominio record is saved without any expressions.
        /// </summary>
        void Save(string database, IManagedEntity entity, params System.Linq.Expressions.Expression<Func<object>>[] expressions)
        {
            Integrator.Save(database, typeof(SafeEntity), entity, expressions);
        }

        /// <summary>
        /// Forwards the criteria to Integrator.Delete with SafeEntity as the type; it is used to
        /// remove item rows after an inutilização.
        /// </summary>
        void Delete(string database, IManagedEntity entity, DetachedCriteria criteria)
        {
            Integrator.Delete(database, typeof(SafeEntity), entity, criteria);
        }
        #endregion

        /// <summary>
        /// Returns the display name of this integrator.
        /// </summary>
        public override string ToString()
        {
            return "SAFE ERP";
        }
    }
}
