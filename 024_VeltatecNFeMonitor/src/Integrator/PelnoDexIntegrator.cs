/*
 * Drives the electronic invoice lifecycle for one company database. Each pass picks notes waiting
 * for generation and authorization, cancellation, number voiding or XML archiving, calls the tax
 * authority service for each note, and stores the returned state and protocol on the row. The
 * status code then goes to GravarXmlNFeDisco, which writes files, prepares e-mail records or sends
 * user notifications, and stock is recalculated for the matching final state. Every task override
 * loops over the models in modelos and adds up the number of notes fetched per model, not the
 * number that succeeded. Per-note steps open short-lived entity managers for lookups and make the
 * web call with no manager open. Errors on one note are appended to the result message, raised as
 * error events and skipped, except InvalidOperationException, which ends the whole pass; the
 * cancel and void calls convert the client's abort exception into that type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Client.Exceptions;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Monitor.BusinessArgs;
using Veltatec.NFe.Monitor.Config;
using Veltatec.NFe.Monitor.Contracts;
using Veltatec.NFe.Monitor.Enums;
using Veltatec.NFe.Monitor.Helpers;
using Veltatec.NFe.Monitor.Utils;
using Veltatec.NFe.Util;
using Veltatec.NFe.Util.Utils;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.Notificacao;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Contabilista;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Contracts;
using static Veltatec.NFe.Client.Helpers.NFeRecepcaoEventoCancelamentoHelper;
using static Veltatec.NFe.Client.Helpers.NFeInutilizacaoHelper;
using static Veltatec.NFe.Client.Helpers.NFeStatusHelper;
using static Veltatec.NFe.Monitor.BusinessArgs.ProcessoDestinatarioNFeBusinessArgs;
using static Veltatec.NFe.Monitor.Helpers.EmailHelper;
using static Veltatec.NFe.Monitor.Utils.CertificadoUtils;
using static Veltatec.NFe.Util.Utils.NFeUtils;

namespace Veltatec.NFe.Monitor.Integrator
{
    public partial class PelnoDexIntegrator : Integrator
    {
        /// <summary>
        /// Runs generation and authorization once for each model in modelos and adds up the
        /// per-model counts. The total is the number of notes fetched, not the number authorized,
        /// so failed notes still count. An InvalidOperationException from any note escapes this
        /// loop, so models after it are not processed in that pass.
        /// </summary>
        protected override async Task<int> AutorizarNFeAsync(TaskAutorizaNFe task)
        {
            int result = 0;

            foreach (var modelo in modelos)
            {
                var autorizarNFe = await AutorizarNFe(task, modelo).ConfigureAwait(false);
                result += autorizarNFe;
            }

            return result;
        }

        /// <summary>
        /// Processes the ready notes of one model in list order. Each note goes first through
        /// generation, when PodeGerarXmlNFe allows it, and then through authorization with its own
        /// manager, service and certificate. A failure on one note is appended to retornoEnvio,
        /// raised as an error event and skipped. Only InvalidOperationException during
        /// authorization is rethrown after its event, which abandons the rest of the list. The
        /// return value is nfeList.Count even when every note failed.
        /// </summary>
        private async Task<int> AutorizarNFe(TaskImpl task, string modelo)
        {
            var database = task.Database;
            var empresaId = task.EmpresaId;
            var nfeList = GetNFeProntaAutorizarList(database, empresaId, modelo);
            if (nfeList.Count == 0) return 0;

            var preferences = task.Empresa;
            // One result object is carried across iterations. It holds the error text built by
            // AdicionarMensagemErro until a successful call replaces it with the service reply.
            NFeAutorizacaoResult retornoEnvio = NFeAutorizacaoResult.Empty();

            for (int i = 0; i < nfeList.Count; i++)
            {
                // AdicionarMensagemErro appends to text already present, so clearing it here keeps
                // a previous note's error out of this note's events. Without it, a second failing
                // note would report the first note's message followed by its own.
                retornoEnvio.Mensagem = string.Empty;
                var nfeElretec = nfeList[i];
                var serie = FormatSerie(nfeElretec.Serie);
                var numero = FormatNumero(nfeElretec.Numero);

                // Generation is optional per note. When it runs and fails, GerarXmlNFe has already
                // saved the note as Rejeitada, and the continue skips authorization for that note.
                if (PodeGerarXmlNFe(nfeElretec))
                {
                    try
                    {
                        OnGerarNFeInit(modelo, serie, numero, database, empresaId);

                        // The inner catch covers lookups, service creation and XML generation, and
                        // its continue skips OnGerarNFeSucess. The outer catch covers failures
                        // raised by OnGerarNFeInit and OnGerarNFeSucess themselves. Both report
                        // through the generation error event, not the authorization one.
                        try
                        {
                            EmpresaVW empresa;
                            TipoAmbiente ambiente;
                            PacoteLiberacao pacoteLiberacao;
                            // This entity manager is disposed before the web call, so no
                            // connection stays open while the tax authority responds. The
                            // authorization block below opens its own manager again, rather than
                            // reusing these values, because GerarXmlNFe may have replaced nfeElretec.
                            using (var em = CreateEntityManager(database))
                            {
                                // GetEmitente throws when the company row is missing, and that
                                // exception lands in the inner catch below as a generation error
                                // for this note.
                                empresa = GetEmitente(em, nfeElretec.Empresa.Id.Value);
                                // The environment written in the note's XML is used when present,
                                // otherwise the company preference, so generation and
                                // authorization read the environment the same way.
                                ambiente = GetAmbiente(em, nfeElretec.Xml, empresa);
                                pacoteLiberacao = GetPacoteLiberacao(em, empresa);
                            }
                            var service = GetService(pacoteLiberacao, ambiente, GetUf(empresa), preferences.GravarNFeLog);
                            // GerarXmlNFe returns the fully loaded entity. The reassignment makes
                            // the authorization block below work on that instance and its new XML
                            // instead of the projected row from the ready list.
                            nfeElretec = GerarXmlNFe(database, nfeElretec, service);

                        }
                        catch (Exception ex)
                        {
                            AdicionarMensagemErro(ex, ref retornoEnvio);

                            NotificarErroGeracao(serie, numero, modelo, database, empresaId, retornoEnvio);
                            continue;
                        }
                        OnGerarNFeSucess(modelo, serie, numero, database, empresaId);
                    }
                    catch (Exception ex)
                    {
                        AdicionarMensagemErro(ex, ref retornoEnvio);

                        NotificarErroGeracao(serie, numero, modelo, database, empresaId, retornoEnvio);
                        continue;
                    }
                }

                // Authorization runs for every note that reaches this point, whether generation
                // ran in this pass or was skipped by PodeGerarXmlNFe.
                try
                {
                    OnAutorizarNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        EmpresaVW empresa;
                        TipoAmbiente ambiente;
                        PacoteLiberacao pacoteLiberacao;
                        X509Certificate2 certificado;
                        using (var em = CreateEntityManager(database))
                        {
                            empresa = GetEmitente(em, nfeElretec.Empresa.Id.Value);
                            ambiente = GetAmbiente(em, nfeElretec.Xml, empresa);
                            pacoteLiberacao = GetPacoteLiberacao(em, empresa);

                            // The certificate preference is read through em, so it is loaded
                            // inside the using block, while the web call below runs after the
                            // manager is disposed.
                            certificado = GetCertificado(em, empresa, preferences);
                        }

                        var service = GetService(pacoteLiberacao, ambiente, GetUf(empresa), preferences.GravarNFeLog);
                        try
                        {
                            // The finally below runs before any of the catch blocks that follow,
                            // so the certificate is reset whether the call returns or throws.
                            retornoEnvio = await AutorizarNFe(database, nfeElretec, service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }

                    }
                    catch (WebException ex)
                    {
                        // Network failures are reported as authorization errors and the loop moves
                        // on to the next note.
                        AdicionarMensagemErro(ex, ref retornoEnvio);

                        NotificarErroAutorizacao(serie, numero, modelo, database, empresaId, retornoEnvio);
                        continue;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // The error is reported here and rethrown. The outer handler for the same
                        // type rethrows again without a second event, so it is reported once and
                        // the whole pass stops.
                        AdicionarMensagemErro(ex, ref retornoEnvio);

                        NotificarErroAutorizacao(serie, numero, modelo, database, empresaId, retornoEnvio);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        AdicionarMensagemErro(ex, ref retornoEnvio);

                        NotificarErroAutorizacao(serie, numero, modelo, database, empresaId, retornoEnvio);
                        continue;
                    }
                    // These steps run only after a call that returned. The authorization message
                    // goes through FormatMotivo before it reaches the disk step and the success
                    // event, and the same status code selects the stock recalculation below.
                    var cStat = retornoEnvio.cStat;
                    var motivo = FormatMotivo(retornoEnvio.Mensagem);
                    GravarXmlNFeDisco(database, empresaId, nfeElretec, preferences, cStat, motivo, task.Tarefa);
                    OnAutorizarNFeSucess(modelo, serie, numero, database, empresaId, cStat, motivo);

                    // Each stock helper also checks the entity's Estado, so both the reply code
                    // and the in-memory state must match before stock is recalculated. Failures in
                    // the disk step or the success event fall into the outer catch blocks below.
                    if (IsCancelada(cStat))
                    {
                        CalcularEstoqueCancelamento(database, nfeElretec);
                    }
                    else if (IsAutorizada(cStat))
                    {
                        CalcularEstoqueAutorizacao(database, nfeElretec);
                    }

                }
                catch (WebException ex)
                {
                    // The outer handlers catch what is raised outside the inner try:
                    // OnAutorizarNFeInit, GravarXmlNFeDisco, OnAutorizarNFeSucess and the stock
                    // helpers. They report it as an authorization error and continue.
                    AdicionarMensagemErro(ex, ref retornoEnvio);

                    NotificarErroAutorizacao(serie, numero, modelo, database, empresaId, retornoEnvio);
                    continue;
                }
                catch (InvalidOperationException)
                {
                    // Rethrown without another event. When it came from the call, the inner
                    // handler has already reported it.
                    throw;
                }
                catch (Exception ex)
                {
                    AdicionarMensagemErro(ex, ref retornoEnvio);

                    NotificarErroAutorizacao(serie, numero, modelo, database, empresaId, retornoEnvio);
                    continue;
                }
            }

            return nfeList.Count;
        }

        /// <summary>
        /// Copies the identifying fields, key, XML and receipt number of a note into the sending
        /// arguments. Series and number become strings through Convert.ToString, so a number 42
        /// becomes "42" with no zero padding.
        /// </summary>
        private static EnviarNFeArgs ToEnviarNFeArgs(NotaFiscalPropriaVO nfeElretec)
        {
            return new EnviarNFeArgs
            {
                Modelo = nfeElretec.Modelo.Id,
                Serie = Convert.ToString(nfeElretec.Serie),
                Numero = Convert.ToString(nfeElretec.Numero),
                Chave = nfeElretec.Chave,
                Emissao = nfeElretec.DataEmissao,
                XmlNFe = nfeElretec.Xml,
                NumeroRecibo = nfeElretec.NumeroRecibo
            };
        }

        /// <summary>
        /// Same per-model loop as authorization, for notes waiting for cancellation. The total
        /// counts notes fetched, and an InvalidOperationException ends the loop before later
        /// models.
        /// </summary>
        protected override async Task<int> CancelarNFeAsync(TaskCancelaNFe task)
        {
            int result = 0;

            foreach (var modelo in modelos)
            {
                var cancelarNFe = await CancelarNFe(task, modelo).ConfigureAwait(false);
                result += cancelarNFe;
            }

            return result;
        }

        /// <summary>
        /// Sends the cancellation event for each fetched note of one model, with lookups and the
        /// web call following the same pattern as authorization. The inner CancelarNFe has already
        /// saved the new state before it returns, so the steps after it only write files, raise the
        /// success event and adjust stock.
        /// </summary>
        private async Task<int> CancelarNFe(TaskImpl task, string modelo)
        {
            var database = task.Database;
            var empresaId = task.EmpresaId;
            var nfeList = GetNFeProntaCancelarList(database, empresaId, modelo);
            if (nfeList.Count == 0) return 0;

            var preferences = task.Empresa;
            NFeRecepcaoEventoCancelamentoResult retornoCanelamento = NFeRecepcaoEventoCancelamentoResult.Empty();

            foreach (var nfeElretec in nfeList)
            {
                // Cleared per note for the same reason as in authorization, since
                // AdicionarMensagemErro appends to text already present.
                retornoCanelamento.Mensagem = string.Empty;
                var serie = FormatSerie(nfeElretec.Serie);
                var numero = FormatNumero(nfeElretec.Numero);
                try
                {
                    OnCancelarNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        EmpresaVW empresa;
                        TipoAmbiente ambiente;
                        PacoteLiberacao pacoteLiberacao;
                        X509Certificate2 certificado;
                        using (var em = CreateEntityManager(database))
                        {
                            empresa = GetEmitente(em, nfeElretec.Empresa.Id.Value);
                            ambiente = GetAmbiente(em, nfeElretec.Xml, empresa);
                            pacoteLiberacao = GetPacoteLiberacao(em, empresa);
                            certificado = GetCertificado(em, empresa, preferences);
                        }

                        var service = GetService(pacoteLiberacao, ambiente, GetUf(empresa), preferences.GravarNFeLog);
                        try
                        {
                            // GetCnpj(empresa) supplies the issuer CNPJ for the event. It is null
                            // when the company has no legal-entity person, and the call is made
                            // with that null value.
                            retornoCanelamento = await CancelarNFe(database, nfeElretec, GetCnpj(empresa), service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }
                    }
                    catch (WebException ex)
                    {
                        // The inner CancelarNFe turns the client's InvalidOperationException into
                        // a WebException after saving ProntaParaEnvioCancelamento, so those
                        // failures arrive here, are reported and skipped.
                        AdicionarMensagemErro(ex, ref retornoCanelamento);

                        NotificarErroCancelamento(serie, numero, modelo, database, empresaId, retornoCanelamento);
                        continue;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // A client abort arrives here as InvalidOperationException, because the
                        // inner CancelarNFe converts it. It is reported once and rethrown, and the
                        // outer handler passes it on, ending the pass.
                        AdicionarMensagemErro(ex, ref retornoCanelamento);

                        NotificarErroCancelamento(serie, numero, modelo, database, empresaId, retornoCanelamento);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        AdicionarMensagemErro(ex, ref retornoCanelamento);

                        NotificarErroCancelamento(serie, numero, modelo, database, empresaId, retornoCanelamento);
                        continue;
                    }

                    // xMotivo is the raw reply message here, while authorization passes its
                    // message through FormatMotivo first.
                    var cStat = retornoCanelamento.cStat;
                    var xMotivo = retornoCanelamento.Mensagem;
                    GravarXmlNFeDisco(database, empresaId, nfeElretec, preferences, cStat, xMotivo, task.Tarefa);
                    OnCancelarNFeSucess(modelo, serie, numero, database, empresaId, cStat, xMotivo);

                    // Stock is recalculated only when the inner call saved the note as Cancelada.
                    // A refused cancellation leaves the note Autorizada, and this call does
                    // nothing.
                    CalcularEstoqueCancelamento(database, nfeElretec);
                }
                catch (WebException ex)
                {
                    AdicionarMensagemErro(ex, ref retornoCanelamento);

                    NotificarErroCancelamento(serie, numero, modelo, database, empresaId, retornoCanelamento);
                    continue;
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    AdicionarMensagemErro(ex, ref retornoCanelamento);

                    NotificarErroCancelamento(serie, numero, modelo, database, empresaId, retornoCanelamento);
                    continue;
                }
            }

            return nfeList.Count;
        }

        /// <summary>
        /// Sends the cancellation event and records the result. Exceptions are translated by kind.
        /// A network failure, or an InvalidOperationException from the client, puts the note back
        /// in ProntaParaEnvioCancelamento and surfaces as a WebException, which the caller treats as
        /// retryable. An NFeAbortException becomes an InvalidOperationException, which stops the
        /// whole pass.
        /// </summary>
        private async Task<NFeRecepcaoEventoCancelamentoResult> CancelarNFe(string database, NotaFiscalPropriaVO nfeElretec, string cnpj, ISefazServico service, X509Certificate2 certificado)
        {
            try
            {
                var protocolo = nfeElretec.NumeroProtocolo;
                var chave = nfeElretec.Chave;
                var retorno = await NFeRecepcaoEventoCancelamentoHelper.CancelarNFeAsync(service, protocolo, chave, cnpj, certificado).ConfigureAwait(false);

                // When Motivo is empty, the authorization data in XmlProcesso is written to the
                // row first: state Autorizada, authorization date, Motivo and IsGravarXml cleared.
                // This runs after the web call returned, whatever the reply code was, and before
                // the reply's own state is applied.
                if (string.IsNullOrEmpty(nfeElretec.Motivo))
                {
                    GravarAutorizacaoUsoNFeBancoDados(database, nfeElretec);
                }

                var cStat = retorno.cStat;
                // An accepted cancellation stores the event protocol, the full event XML (null
                // when the reply carries no document) and the reply message, and saves exactly
                // those four columns with the new state.
                if (IsCancelada(cStat))
                {
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Cancelada;
                    nfeElretec.NumeroProtocoloCancelamento = retorno.nProt;
                    nfeElretec.XmlCancelamento = retorno.ProcEventoNFeCancelamentoXml?.OuterXml;

                    nfeElretec.Motivo = retorno.Mensagem;
                    Save(database, nfeElretec, () => nfeElretec.NumeroProtocoloCancelamento, () => nfeElretec.XmlCancelamento, () => nfeElretec.Estado, () => nfeElretec.Motivo);
                }
                else
                {
                    // Any other reply puts the note back to Autorizada. It no longer matches the
                    // cancellation query's state filter, so it is not picked up again by later
                    // cancellation passes.
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Autorizada;
                    Save(database, nfeElretec, () => nfeElretec.Estado);
                }

                return retorno;
            }
            catch (WebException)
            {
                // Only the state is saved, so the note matches the cancellation query again on a
                // later run.
                nfeElretec.Estado = NotaFiscalPropriaEstado.ProntaParaEnvioCancelamento;
                Save(database, nfeElretec, () => nfeElretec.Estado);

                throw;
            }
            catch (InvalidOperationException ex)
            {
                nfeElretec.Estado = NotaFiscalPropriaEstado.ProntaParaEnvioCancelamento;
                Save(database, nfeElretec, () => nfeElretec.Estado);

                throw new WebException(ex.Message);
            }
            catch (NFeAbortException ex)
            {
                // An abort saves nothing and becomes InvalidOperationException, which the caller
                // reports and rethrows to stop the pass. NFeAbortException cannot derive from
                // either type caught above, since C# rejects a catch clause already covered by an
                // earlier one.
                throw new InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Loads at most five notes of one company and model that wait for cancellation and already
        /// have an authorization protocol, ordered by series. The projection carries what the later
        /// steps read: Xml for the environment, XmlProcesso and Motivo for the authorization copy,
        /// Chave and NumeroProtocolo for the event, and Cfop and Operacao for the stock procedure.
        /// </summary>
        private static IList<NotaFiscalPropriaVO> GetNFeProntaCancelarList(string database, int empresaId, string modelo)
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
                        , () => nfeElretecVO.DataAutorizacao
                        , () => nfeElretecVO.Motivo
                        , () => nfeElretecVO.Estado
                        , () => nfeElretecVO.Chave
                        , () => nfeElretecVO.NumeroRecibo
                        , () => nfeElretecVO.NumeroProtocolo
                        , () => nfeElretecVO.Xml
                        , () => nfeElretecVO.XmlProcesso
                        , () => nfeElretecVO.Cfop.Id
                        , () => nfeElretecVO.Operacao.Id
                    ));

                var where = select.Where(DetachedCriteria.New(() => nfeElretecVO.Empresa.Id == empresaId
                       , () => nfeElretecVO.Modelo.Id == modelo
                       , () => nfeElretecVO.Estado == NotaFiscalPropriaEstado.ProntaParaEnvioCancelamento
                       , () => nfeElretecVO.NumeroProtocolo != null
                ));

                var orderBy = where.OrderBy(OrderBy.New(() => nfeElretecVO.Serie));
                // Max(5) caps each pass. The remaining notes are picked up on later runs, because
                // each one leaves ProntaParaEnvioCancelamento once processed.
                var max = orderBy.Max(5);

                var result = max.ToArray<NotaFiscalPropriaVO>();

                return result;
            }
        }

        /// <summary>
        /// Same per-model loop for notes whose numbers are waiting to be voided; the count is of
        /// notes fetched, and an InvalidOperationException stops the loop.
        /// </summary>
        protected override async Task<int> InutilizarNFeAsync(TaskInutilizaNFe task)
        {
            int result = 0;

            foreach (var modelo in modelos)
            {
                var inutilizarNFe = await InutilizarNFe(task, modelo).ConfigureAwait(false);
                result += inutilizarNFe;
            }

            return result;
        }

        /// <summary>
        /// Voids the number of each fetched note of one model. The inner InutilizarNFe has already
        /// stored whatever status the authority reported, so the steps after it only handle files,
        /// the success event and stock.
        /// </summary>
        private async Task<int> InutilizarNFe(TaskImpl task, string modelo)
        {
            var database = task.Database;
            var empresaId = task.EmpresaId;
            var nfeList = GetNFeProntaInutilizarList(database, empresaId, modelo);
            if (nfeList.Count == 0) return 0;

            var preferences = task.Empresa;
            NFeInutilizacaoResult retornoInutilizacao = NFeInutilizacaoResult.Empty();

            foreach (var nfeElretec in nfeList)
            {
                // Cleared per note so the appended error text of one note never leaks into the
                // next note's events.
                retornoInutilizacao.Mensagem = string.Empty;

                var serie = FormatSerie(nfeElretec.Serie);
                var numero = FormatNumero(nfeElretec.Numero);

                try
                {
                    OnInutilizarNFeInit(modelo, serie, numero, database, empresaId);
                    try
                    {
                        EmpresaVW empresa;
                        TipoAmbiente ambiente;
                        PacoteLiberacao pacoteLiberacao;
                        X509Certificate2 certificado;
                        using (var em = CreateEntityManager(database))
                        {
                            empresa = GetEmitente(em, nfeElretec.Empresa.Id.ToDouble());
                            // The environment comes only from the company preference here; the
                            // voiding query does not project the note's Xml, so there is no XML
                            // environment to prefer.
                            ambiente = GetAmbiente(em, empresa);
                            pacoteLiberacao = GetPacoteLiberacao(em, empresa);
                            certificado = GetCertificado(em, empresa, preferences);
                        }

                        var service = GetService(pacoteLiberacao, ambiente, GetUf(empresa), preferences.GravarNFeLog);
                        try
                        {
                            retornoInutilizacao = await InutilizarNFe(database, nfeElretec, GetCnpj(empresa), service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }
                    }
                    catch (WebException ex)
                    {
                        // Network failures, and client InvalidOperationException converted by the
                        // inner InutilizarNFe after saving ProntaParaEnvioInutilizacao, are
                        // reported and skipped.
                        AdicionarMensagemErro(ex, ref retornoInutilizacao);

                        NotificarErroInutilizacao(serie, numero, modelo, database, empresaId, retornoInutilizacao);
                        continue;
                    }
                    catch (InvalidOperationException ex)
                    {
                        // A converted abort is reported once and rethrown; the outer handler
                        // passes it on without another event, ending the pass.
                        AdicionarMensagemErro(ex, ref retornoInutilizacao);

                        NotificarErroInutilizacao(serie, numero, modelo, database, empresaId, retornoInutilizacao);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        AdicionarMensagemErro(ex, ref retornoInutilizacao);

                        NotificarErroInutilizacao(serie, numero, modelo, database, empresaId, retornoInutilizacao);
                        continue;
                    }

                    var cStat = retornoInutilizacao.cStat;
                    var xMotivo = retornoInutilizacao.Mensagem;
                    GravarXmlNFeDisco(database, empresaId, nfeElretec, preferences, cStat, xMotivo, task.Tarefa);
                    OnInutilizarNFeSucess(modelo, serie, numero, database, empresaId, cStat, xMotivo);

                    // Stock is recalculated only when the inner call saved the note as
                    // Inutilizada. Every other outcome, including a reply showing the number was
                    // authorized or cancelled, leaves stock alone in this step.
                    CalcularEstoqueInutilizacao(database, nfeElretec);
                }
                catch (WebException ex)
                {
                    AdicionarMensagemErro(ex, ref retornoInutilizacao);

                    NotificarErroInutilizacao(serie, numero, modelo, database, empresaId, retornoInutilizacao);
                    continue;
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    AdicionarMensagemErro(ex, ref retornoInutilizacao);

                    NotificarErroInutilizacao(serie, numero, modelo, database, empresaId, retornoInutilizacao);
                    continue;
                }
            }

            return nfeList.Count;
        }

        /// <summary>
        /// Voids the number at the authority. The reply can reveal that the number was in fact
        /// authorized, cancelled or denied, so each outcome is stored with its own protocol field.
        /// Anything else is marked NFeRejeitada. Exception translation matches CancelarNFe, with
        /// ProntaParaEnvioInutilizacao as the retry state.
        /// </summary>
        private async Task<NFeInutilizacaoResult> InutilizarNFe(string database, NotaFiscalPropriaVO nfeElretec, string cnpj, ISefazServico service, X509Certificate2 certificado)
        {
            try
            {
                var serie = nfeElretec.Serie;

                var numero = Convert.ToInt32(nfeElretec.Numero);
                var modelo = nfeElretec.Modelo.Id;

                // Supplies the access key to the voiding helper only when it belongs to the note's
                // emission month: the year-month read from the key must equal the emission date
                // formatted as yyMM. A blank key, or a key whose year-month differs from the
                // emission's, yields null. Whether and when the delegate is called is up to the
                // helper.
                Func<string> fncObterChaveAcesso = () =>
                {
                    if (StringUtils.IsEmpty(nfeElretec.Chave)) return null;

                    var anoMesChave = NFeUtils.GetAnoMesFromChave(nfeElretec.Chave);
                    var anoMesEmissao = FormaterUtils.FormatDate(nfeElretec.DataEmissao, "yyMM");

                    if (anoMesChave == anoMesEmissao)
                    {
                        var chaveAcesso = nfeElretec.Chave;
                        return chaveAcesso;
                    }
                    return null;
                };

                // The reply reveals the number's actual status. Each branch below stores the
                // protocol field that matches that status and saves only the columns it changed.
                var retorno = await NFeInutilizacaoHelper.InutilizarNFeAsync(service, serie, numero, cnpj, certificado, modelo, fncObterChaveAcesso).ConfigureAwait(false);

                var cStat = retorno.cStat;
                if (IsInutilizada(cStat))
                {
                    // A voided number keeps its voiding protocol, the voiding process XML (null
                    // when the reply has none) and the reply message.
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Inutilizada;
                    nfeElretec.NumeroProtocoloInutilizacao = retorno.nProtInutNFe;
                    nfeElretec.XmlInutilizacao = retorno.ProcInutNFe?.OuterXml;
                    nfeElretec.Motivo = retorno.Mensagem;

                    Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.NumeroProtocoloInutilizacao, () => nfeElretec.XmlInutilizacao, () => nfeElretec.Motivo);
                }
                else if (IsAutorizada(cStat))
                {
                    // A number that the authority reports as authorized gets its authorization
                    // protocol, turning the note into an ordinary authorized note.
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Autorizada;
                    nfeElretec.NumeroProtocolo = retorno.nProt;
                    nfeElretec.Motivo = retorno.Mensagem;

                    Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.NumeroProtocolo, () => nfeElretec.Motivo);
                }
                else if (IsCancelada(cStat))
                {
                    // A cancelled number stores the cancellation event protocol taken from the
                    // voiding reply.
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Cancelada;
                    nfeElretec.NumeroProtocoloCancelamento = retorno.nProtEventoNFeCancelamento;
                    nfeElretec.Motivo = retorno.Mensagem;

                    Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.NumeroProtocoloCancelamento, () => nfeElretec.Motivo);
                }
                else if (IsDenegada(cStat))
                {
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Denegada;
                    nfeElretec.NumeroProtocolo = retorno.nProt;
                    nfeElretec.Motivo = retorno.Mensagem;

                    Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.NumeroProtocolo, () => nfeElretec.Motivo);
                }
                else
                {
                    // Any other code marks the note Rejeitada with the reply message. It no longer
                    // matches the voiding query's state filter, so later passes do not send it
                    // again.
                    nfeElretec.Estado = NotaFiscalPropriaEstado.Rejeitada;
                    nfeElretec.Motivo = retorno.Mensagem;

                    Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.Motivo);
                }

                return retorno;
            }
            catch (WebException)
            {
                // As in cancellation, only the state is restored, so the next run picks the note
                // up again.
                nfeElretec.Estado = NotaFiscalPropriaEstado.ProntaParaEnvioInutilizacao;
                Save(database, nfeElretec, () => nfeElretec.Estado);

                throw;
            }
            catch (InvalidOperationException ex)
            {
                nfeElretec.Estado = NotaFiscalPropriaEstado.ProntaParaEnvioInutilizacao;
                Save(database, nfeElretec, () => nfeElretec.Estado);

                throw new WebException(ex.Message);
            }
            catch (NFeAbortException ex)
            {
                throw new InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Loads at most five notes of one company and model that wait to be voided and have no
        /// authorization protocol, ordered by series. Only identifiers, key, emission date, CFOP
        /// and operation are projected, so the caller reads the environment from the company
        /// preference.
        /// </summary>
        private static IList<NotaFiscalPropriaVO> GetNFeProntaInutilizarList(string database, int empresaId, string modelo)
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
                        , () => nfeElretecVO.Chave
                        , () => nfeElretecVO.DataEmissao
                        , () => nfeElretecVO.Cfop.Id
                        , () => nfeElretecVO.Operacao.Id
                    ));

                var where = select.Where(DetachedCriteria.New(() => nfeElretecVO.Empresa.Id == empresaId
                       , () => nfeElretecVO.Modelo.Id == modelo
                       , () => nfeElretecVO.Estado == NotaFiscalPropriaEstado.ProntaParaEnvioInutilizacao
                       , () => nfeElretecVO.NumeroProtocolo == null
                ));

                var orderBy = where.OrderBy(OrderBy.New(() => nfeElretecVO.Serie));
                var max = orderBy.Max(5);

                var result = max.ToArray<NotaFiscalPropriaVO>();

                return result;
            }
        }

        /// <summary>
        /// Same per-model loop for archiving authorized notes; the total counts notes fetched,
        /// whether or not their files were written.
        /// </summary>
        protected override async Task<int> GravarXmlNFeDiscoAsync(TaskGravaXmlNFeDisco task)
        {
            int result = 0;

            foreach (var modelo in modelos)
            {
                var gravarXmlNFeDisco = await GravarXmlNFeDisco(task, modelo).ConfigureAwait(false);
                result += gravarXmlNFeDisco;
            }

            return result;
        }

        /// <summary>
        /// Archives notes that are already Autorizada and still flagged for XML writing. A note
        /// without XmlProcesso first goes back to the authorization call to obtain it. The
        /// authorization data is then copied from XmlProcesso to the row, which clears IsGravarXml,
        /// and GravarXmlNFeDisco writes files with the code read from the XML.
        /// </summary>
        private async Task<int> GravarXmlNFeDisco(TaskImpl task, string modelo)
        {
            var database = task.Database;
            var empresaId = task.EmpresaId;
            var nfeList = GetNFeProntaGravarXmlDiscoList(database, empresaId, modelo);
            if (nfeList.Count == 0) return 0;

            var preferences = task.Empresa;

            foreach (var nfeElretec in nfeList)
            {
                var serie = FormatSerie(nfeElretec.Serie);
                var numero = FormatNumero(nfeElretec.Numero);

                if (string.IsNullOrEmpty(nfeElretec.XmlProcesso))
                {
                    try
                    {
                        EmpresaVW empresa;
                        TipoAmbiente ambiente;
                        PacoteLiberacao pacoteLiberacao;
                        X509Certificate2 certificado;
                        using (var em = CreateEntityManager(database))
                        {
                            empresa = GetEmitente(em, nfeElretec.Empresa.Id.Value);
                            ambiente = GetAmbiente(em, nfeElretec.Xml, empresa);
                            pacoteLiberacao = GetPacoteLiberacao(em, empresa);
                            certificado = GetCertificado(em, empresa, preferences);
                        }

                        var service = GetService(pacoteLiberacao, ambiente, GetUf(empresa), preferences.GravarNFeLog);
                        var retornoEnvio = default(NFeAutorizacaoResult);
                        try
                        {
                            retornoEnvio = await AutorizarNFe(database, nfeElretec, service, certificado).ConfigureAwait(false);
                        }
                        finally
                        {
                            certificado?.Reset();
                        }

                        // Only a returned reply reaches this check, because a throwing call goes
                        // to the catch below. A reply that is not Autorizada skips the note before
                        // the step below that clears IsGravarXml.
                        if (retornoEnvio.Estado != NFeEstado.Autorizada)
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while obtaining the protocol is only logged. The note still
                        // goes on to the database step, which records 999 if reading XmlProcesso
                        // throws.
                        LogErrorGravarProtocoloNFeNoBancoDados(modelo, serie, numero, database, empresaId, ex);
                    }
                }

                var cStat = 0;
                var xMotivo = string.Empty;

                try
                {
                    (cStat, xMotivo) = GravarAutorizacaoUsoNFeBancoDados(database, nfeElretec);
                }
                catch (Exception ex)
                {
                    // When reading or saving fails, cStat becomes 999 and xMotivo the exception
                    // text, and the note still goes through GravarXmlNFeDisco with those values.
                    cStat = 999;
                    xMotivo = ex.Message;

                    LogErrorGravarProtocoloNFeNoBancoDados(modelo, serie, numero, database, empresaId, ex);
                }

                GravarXmlNFeDisco(database, empresaId, nfeElretec, preferences, cStat, xMotivo, task.Tarefa);
            }

            return nfeList.Count;
        }

        /// <summary>
        /// Acts on the final status code of every flow. The checks run in order, so a code matching
        /// several predicates takes the first branch: cancelled, 102, voided in another request,
        /// authorized or denied, and then everything else. Each disk, attachment and e-mail step
        /// catches and logs its own exception, so a failure in one does not stop the next.
        /// Unmatched codes end in a user notification chosen by tarefa.
        /// </summary>
        private void GravarXmlNFeDisco(string database, int empresaId, NotaFiscalPropriaVO nfeElretec, Empresa preferences, int cStat, string xMotivo, Tarefa tarefa)
        {
            var modelo = nfeElretec.Modelo.Id;
            var serie = FormatSerie(nfeElretec.Serie);
            var numero = FormatSerie(nfeElretec.Numero);
            // This lookup sits outside any try, so a missing company propagates to the caller's
            // per-note catch blocks.
            var emitente = GetEmitente(database, empresaId);
            // The CPF or CNPJ stored on the note is used when present, otherwise the company's
            // CNPJ. The voiding branch below always passes the company's CNPJ.
            var emitenteCpfCnpj = nfeElretec.EmitenteCpfCnpj ?? GetCnpj(emitente);

            if (IsCancelada(cStat))
            {
                try
                {
                    GravarProcessoCancelamentoNFeNoDisco(modelo, serie, numero, nfeElretec.Chave, nfeElretec.DataEmissao, emitenteCpfCnpj, nfeElretec.XmlCancelamento);
                }
                catch (Exception ex)
                {
                    LogErrorGravarProcessoCancelamentoNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }
            }
            else if (cStat == 102)
            {
                // Code 102 writes the voiding record from XmlInutilizacao, which the voiding flow
                // set on this same instance just before.
                try
                {
                    GravarProcessoInutilizacaoNFeNoDisco(modelo, serie, numero, nfeElretec.DataEmissao, GetCnpj(emitente), nfeElretec.XmlInutilizacao);
                }
                catch (Exception ex)
                {
                    LogErrorGravarProcessoInutilizacaoNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }
            }
            else if (IsInutilizadaEmOutroPedido(cStat))
            {
                // Only a warning with the reply message is logged; nothing is written to disk and
                // no one is notified.
                LogWarnNFe(modelo, serie, numero, database, empresaId, xMotivo);
            }
            else if (IsAutorizada(cStat) || IsDenegada(cStat))
            {
                // Stays null when the ERP path is configured or the write throws.
                // GravarAnexosNFeDisco then writes its own copy of the process XML.
                string xmlProcessoFileName = null;
                try
                {
                    xmlProcessoFileName = GravarXmlNFeDisco(nfeElretec, emitenteCpfCnpj, preferences.ERPPath);
                }
                catch (Exception ex)
                {
                    LogErrorGravarProcessoNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }

                ProcessoDestinatarioNFeBusinessArgs processoDestinatarioNFeArgs;
                try
                {
                    processoDestinatarioNFeArgs = GravarAnexosNFeDisco(database, nfeElretec, emitente, xmlProcessoFileName, preferences);
                }
                catch (Exception ex)
                {
                    processoDestinatarioNFeArgs = null;
                    LogErrorGravarAnexosNFeNoDisco(modelo, serie, numero, database, empresaId, ex);
                }

                // E-mail records are created only for authorized notes with at least one collected
                // address; denied notes get files but no e-mail.
                if (IsAutorizada(cStat) && processoDestinatarioNFeArgs?.Emails?.Any() == true)
                {
                    try
                    {
                        processoDestinatarioNFeArgs.Modelo = modelo;
                        AgendarEnvioEmail(database, processoDestinatarioNFeArgs, emitente);
                    }
                    catch (Exception ex)
                    {
                        LogErrorEnviarEmailNFe(modelo, serie, numero, database, empresaId, ex);
                    }
                }
            }
            else
            {
                // Here tarefa selects the message text sent to the configured receiving user.
                // During authorization a batch still in processing produces no notification, and
                // task values outside these three produce none either.
                switch (tarefa)
                {
                    case Tarefa.AutorizacaoNFe:
                        if (!IsLoteEmProcessamento(cStat))
                        {
                            EnviarNotificacaoUsuario(database, preferences.UsuarioReceptorMensagens, FormatNotificacaoUsuarioAoAutorizarNFe(modelo, serie, numero, database, empresaId, xMotivo));
                        }

                        break;
                    case Tarefa.CancelamentoNFe:
                        EnviarNotificacaoUsuario(database, preferences.UsuarioReceptorMensagens, FormatNotificacaoUsuarioAoCancelarNFe(modelo, serie, numero, database, empresaId, xMotivo));
                        break;
                    case Tarefa.InutilizacaoNFe:
                        EnviarNotificacaoUsuario(database, preferences.UsuarioReceptorMensagens, FormatNotificacaoUsuarioAoInutilizarNFe(modelo, serie, numero, database, empresaId, xMotivo));
                        break;
                }
            }
        }

        /// <summary>
        /// With an ERP path configured, writing is handed to the business layer and null is
        /// returned, which makes GravarAnexosNFeDisco write its own copy. Without one, the file
        /// name is built from model, series, formatted number, key, emission date and CNPJ with
        /// that null or empty path, and XmlProcesso is saved as UTF-8 without indentation. The name
        /// is returned for the attachment step.
        /// </summary>
        private static string GravarXmlNFeDisco(NotaFiscalPropriaVO nfeElretec, string cnpj, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                NotaFiscalPropriaBusiness.GravarDiscoXML(path, nfeElretec, false, false);
                return null;
            }

            var xmlProcessoFileName = GetXmlProcessoFileName(nfeElretec.Modelo.Id, nfeElretec.Serie, FormaterUtils.FormatInteger(nfeElretec.Numero), nfeElretec.Chave, nfeElretec.DataEmissao, cnpj, path);
            var xmlProcesso = XmlUtils.LoadXml(nfeElretec.XmlProcesso);

            using (var xmlTextWriter = new XmlTextWriter(xmlProcessoFileName, Encoding.UTF8))
            {
                xmlTextWriter.Formatting = Formatting.None;
                xmlProcesso.Save(xmlTextWriter);
            }
            return xmlProcessoFileName;
        }

        /// <summary>
        /// Loads at most five notes of one company and model that are Autorizada with both
        /// IsGravarXml and IsPDV set, ordered by series. Because GravarAutorizacaoUsoNFeBancoDados
        /// clears IsGravarXml, each archived note drops out of later results. The projection
        /// includes the recipient person and the emitter CPF/CNPJ used by the disk and e-mail
        /// steps.
        /// </summary>
        private static IList<NotaFiscalPropriaVO> GetNFeProntaGravarXmlDiscoList(string database, int empresaId, string modelo)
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
                        , () => nfeElretecVO.Chave
                        , () => nfeElretecVO.DataEmissao
                        , () => nfeElretecVO.DataAutorizacao
                        , () => nfeElretecVO.NumeroRecibo
                        , () => nfeElretecVO.NumeroProtocolo
                        , () => nfeElretecVO.NumeroProtocoloCancelamento
                        , () => nfeElretecVO.NumeroProtocoloInutilizacao
                        , () => nfeElretecVO.Xml
                        , () => nfeElretecVO.XmlProcesso
                        , () => nfeElretecVO.Estado
                        , () => nfeElretecVO.Motivo
                        , () => nfeElretecVO.IsGravarXml
                        , () => nfeElretecVO.IsPDV
                        , () => nfeElretecVO.EmitenteCpfCnpj
                        , () => nfeElretecVO.Cfop.Id
                        , () => nfeElretecVO.Operacao.Id
                        , () => nfeElretecVO.Operacao.Empresa.Id
                        , () => nfeElretecVO.DestinatarioPessoa.Id
                    ));

                var where = select.Where(DetachedCriteria.New(() => nfeElretecVO.Empresa.Id == empresaId
                       , () => nfeElretecVO.Modelo.Id == modelo
                       , () => nfeElretecVO.Estado == NotaFiscalPropriaEstado.Autorizada
                       , () => nfeElretecVO.IsGravarXml == true
                       , () => nfeElretecVO.IsPDV == true
                ));

                var orderBy = where.OrderBy(OrderBy.New(() => nfeElretecVO.Serie));
                var max = orderBy.Max(5);

                var result = max.ToArray<NotaFiscalPropriaVO>();

                return result;
            }
        }

        /// <summary>
        /// Reads status code, reason and receipt time from XmlProcesso and records them on the row:
        /// state Autorizada, DataAutorizacao from the receipt time, and IsGravarXml cleared. For a
        /// code c and reason r, Motivo becomes "&lt;receipt&gt; - c - r". Only these four columns
        /// are saved, the code and reason are returned for GravarXmlNFeDisco, and a parsing failure
        /// propagates to the caller.
        /// </summary>
        private (int cStat, string xMotivo) GravarAutorizacaoUsoNFeBancoDados(string database, NotaFiscalPropriaVO nfeElretec)
        {
            var (cStat, xMotivo, dhRecbto) = GetAutorizacaoUsoNFeFromXml(nfeElretec.XmlProcesso);

            nfeElretec.Estado = NotaFiscalPropriaEstado.Autorizada;
            nfeElretec.DataAutorizacao = dhRecbto;
            nfeElretec.Motivo = string.Format("{0} - {1} - {2}", dhRecbto, cStat, xMotivo);
            nfeElretec.IsGravarXml = false;

            Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.Motivo, () => nfeElretec.DataAutorizacao, () => nfeElretec.IsGravarXml);
            return (cStat, xMotivo);
        }

        /// <summary>
        /// Builds the note's XML in one transaction and returns the fully loaded entity. On any
        /// failure the transaction is rolled back, then the note is saved as Rejeitada with the
        /// exception message through a separate Save, and the exception is rethrown so the caller
        /// raises the generation error event.
        /// </summary>
        private NotaFiscalPropriaVO GerarXmlNFe(string database, NotaFiscalPropriaVO nfeElretec, ISefazServico service)
        {
            try
            {
                using (var em = CreateEntityManager(database))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The emission type from the key wins. Without a key, a note whose
                        // previous attempt ended in ErroNaoCatalogado is regenerated
                        // as offline contingency. Everything else is Normal.
                        TipoEmissao pTipoEmissao()
                        {
                            var tipoEmissao = NFeUtils.GetTipoEmissaoFromChave(nfeElretec.Chave);
                            if (tipoEmissao != null) return tipoEmissao.Value;

                            if (nfeElretec.Estado.In(NotaFiscalPropriaEstado.ErroNaoCatalogado))
                                return TipoEmissao.ContingenciaOffLine;

                            return TipoEmissao.Normal;
                        }

                        var tipoEmissaoNFe = pTipoEmissao();
                        // FillEntity loads the full row through em. From here nfeElretec is the
                        // instance GerarNFe works on and the one returned, while the emission type
                        // above was decided from the projected instance.
                        nfeElretec = nfeElretec.FillEntity(em);
                        var estado = nfeElretec.Estado;
                        NotaFiscalPropriaBusiness.GerarNFe(em, service, nfeElretec, (int)tipoEmissaoNFe, true, false);
                        // If generation moved a note out of ProntaParaEnvio, that state is
                        // restored and saved, so the note keeps its waiting state after this step.
                        if (nfeElretec.Estado != estado && estado == NotaFiscalPropriaEstado.ProntaParaEnvio)
                        {
                            nfeElretec.Estado = estado;
                            em.Save(nfeElretec, () => nfeElretec.Estado);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback undoes both the generation and any restored state before the
                        // outer catch marks the note Rejeitada outside this transaction.
                        em.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                nfeElretec.Estado = NotaFiscalPropriaEstado.Rejeitada;
                nfeElretec.Motivo = ex.Message;

                Save(database, nfeElretec, () => nfeElretec.Estado, () => nfeElretec.Motivo);

                throw;
            }

            return nfeElretec;
        }

        /// <summary>
        /// Opens a manager for a single issuer lookup, for callers such as GravarXmlNFeDisco that
        /// have no manager open.
        /// </summary>
        private static EmpresaVW GetEmitente(string database, double empresaId)
        {
            using (var em = CreateEntityManager(database))
            {
                return GetEmitente(em, empresaId);
            }
        }

        /// <summary>
        /// Loads only the issuer fields this integrator reads: id, names, CpfCnpj, RgIe and the
        /// municipality's Sigla, which GetUf returns. A missing company throws a plain Exception
        /// naming the id, which the per-note handlers report as an ordinary error.
        /// </summary>
        private static EmpresaVW GetEmitente(IEntityManager em, double empresaId)
        {
            EmpresaVW emitente = new EmpresaVW();
            var selectExpressionList = ExpressionList.New(() => emitente.Id, () => emitente.PessoaJuridica.Pessoa.NomeRazao, () => emitente.PessoaJuridica.Pessoa.ApelidoFantasia, () => emitente.PessoaJuridica.Pessoa.CpfCnpj, () => emitente.PessoaJuridica.Pessoa.RgIe, () => emitente.Endereco.Municipio.Sigla);
            emitente = EntityUtils.GetEntityByCriteria(em, emitente, selectExpressionList, DetachedCriteria.New(() => emitente.Id == empresaId));

            if (emitente == null)
            {
                throw new Exception(string.Format("Empresa {0} não encontrada.", empresaId));
            }

            return emitente;
        }

        /// <summary>
        /// Any failure reading the release package preference falls back to the highest
        /// PacoteLiberacao value from EnumUtils.GetMax.
        /// </summary>
        private static PacoteLiberacao GetPacoteLiberacao(IEntityManager em, EmpresaVW emitente)
        {
            try
            {
                return PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(em, emitente, true).GetEnumByValue<PacoteLiberacao>();
            }
            catch
            {
                return EnumUtils.GetMax<PacoteLiberacao>();
            }
        }

        /// <summary>
        /// Any failure reading the environment preference falls back to TipoAmbiente.Producao.
        /// </summary>
        private static TipoAmbiente GetAmbiente(IEntityManager em, EmpresaVW emitente)
        {
            try
            {
                return PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(em, emitente, true).GetEnumByValue<TipoAmbiente>();
            }
            catch
            {
                return TipoAmbiente.Producao;
            }
        }

        /// <summary>
        /// The environment written in the XML wins; the company preference is read only when
        /// GetAmbiente(xml) returns null.
        /// </summary>
        private static TipoAmbiente GetAmbiente(IEntityManager em, string xml, EmpresaVW emitente)
        {
            var tipoAmbiente = GetAmbiente(xml);
            return tipoAmbiente ?? GetAmbiente(em, emitente);
        }

        /// <summary>
        /// Reads the certificate serial from the company's preference and resolves it with
        /// GetCertificadoDigital; a missing preference passes a null serial. Callers reset the
        /// certificate in a finally block after the web call.
        /// </summary>
        private static X509Certificate2 GetCertificado(IEntityManager em, EmpresaVW emitente, Empresa preferences)
        {
            var certificadoDigitalVO = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalNFe(em, emitente, false);
            var certificado = GetCertificadoDigital(certificadoDigitalVO?.Serial, preferences);

            return certificado;
        }

        /// <summary>
        /// Returns an empty array when the person or its id is null, so callers loop without
        /// checks; otherwise every e-mail row of that person, with only the address loaded.
        /// </summary>
        private static IList<PessoaEmailVO> GetPessoaEmails(IEntityManager em, PessoaVO pessoa)
        {
            if (pessoa?.Id == null)
            {
                return new PessoaEmailVO[0];
            }

            var pessoaEmail = new PessoaEmailVO();

            return em.GetAllArray(pessoaEmail
                , ExpressionList.New(() => pessoaEmail.Email)
                , DetachedCriteria.New(() => pessoaEmail.Pessoa.Id == pessoa.Id)
            );
        }

        private ProcessoDestinatarioNFeBusinessArgs GravarAnexosNFeDisco(string database, NotaFiscalPropriaVO nfeElretec, EmpresaVW emitente, string xmlProcessoFileName, Empresa preferences)
        {
            using (var em = CreateEntityManager(database))
            {
                return GravarAnexosNFeDisco(em, nfeElretec, emitente, xmlProcessoFileName, preferences);
            }
        }

        /// <summary>
        /// Collects recipients, writes the attachments and returns what AgendarEnvioEmail needs, or
        /// null when there is nothing to send. Recipients come from three sources in order: the
        /// address in the process XML, the recipient person's e-mails when that person is not the
        /// general consumer client, and accountant e-mails when the preference asks for them. The
        /// sender address is lowercased and also serves as the SMTP user name.
        /// </summary>
        private ProcessoDestinatarioNFeBusinessArgs GravarAnexosNFeDisco(IEntityManager em, NotaFiscalPropriaVO nfeElretec, EmpresaVW emitente, string xmlProcessoFileName, Empresa preferences)
        {
            var smptEmail = PreferenciaEmpresaEFDBusiness.GetSmtpEmail(em, emitente, true)?.ToLower();
            // A missing or invalid sender address ends the step before any file is written, so the
            // note gets no attachments.
            if (StringUtils.IsEmpty(smptEmail) || !ValidatorHelper.ValidarEmail(smptEmail)) return null;

            var emails = new List<EmailConfig>();

            // 1 - Enviar para o endereco do xml destinatario
            var xmlProcesso = nfeElretec.XmlProcesso;
            var email = GetEmailDestinatarioFromXml(xmlProcesso);
            emails.AddEmail(email, true);

            // 2 - Enviar para o email do destinatario
            {
                ClienteVW clienteConsumidor = new ClienteVW();
                clienteConsumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, emitente, ExpressionList.New(() => clienteConsumidor.Pessoa.Id), true);
                // diferenteConsumidor is true only when both ids are known and differ, so an
                // unknown consumer client or recipient skips this source.
                var diferenteConsumidor = nfeElretec.DestinatarioPessoa?.Id != null && clienteConsumidor?.Pessoa?.Id != null && nfeElretec.DestinatarioPessoa.Id != clienteConsumidor.Pessoa.Id;
                if (diferenteConsumidor)
                {
                    var pessoaEmailList = GetPessoaEmails(em, nfeElretec.DestinatarioPessoa);
                    foreach (var pessoaEmail in pessoaEmailList)
                    {
                        emails.AddEmail(pessoaEmail.Email, true);
                    }
                }
            }

            // 3 - Enviar para o email do contador
            {
                // Accountant records are read with no criteria, legal-entity first and then
                // individual, and their persons' addresses are added.
                if (PreferenciaEmpresaEFDBusiness.IsEnviarEmailContador(em, emitente, true))
                {
                    var contabilistaPj = new ContabilistaPessoaJuridicaVO();
                    var contabilistaPessoaJuridicaPessoas = em.GetAllArray(contabilistaPj, ExpressionList.New(() => contabilistaPj.PessoaJuridica.Pessoa.Id)).Select(p => p.PessoaJuridica.Pessoa);
                    var pessoaEmailsContabilistaPessoaJuridica = GetPessoaEmails(em, contabilistaPessoaJuridicaPessoas);
                    foreach (var pessoaEmail in pessoaEmailsContabilistaPessoaJuridica)
                    {
                        emails.AddEmail(pessoaEmail?.Email);
                    }

                    var contabilistaPf = new ContabilistaPessoaFisicaVO();
                    contabilistaPessoaJuridicaPessoas = em.GetAllArray(contabilistaPf, ExpressionList.New(() => contabilistaPf.PessoaFisica.Pessoa.Id)).Select(p => p.PessoaFisica.Pessoa);
                    var pessoaEmailsContabilistaPessoaFisica = GetPessoaEmails(em, contabilistaPessoaJuridicaPessoas);
                    foreach (var pessoaEmail in pessoaEmailsContabilistaPessoaFisica)
                    {
                        emails.AddEmail(pessoaEmail?.Email);
                    }
                }
            }

            // When no source produced an address, null is returned and no attachment files are
            // written.
            if (!emails.Any())
            {
                return null;
            }

            var modelo = nfeElretec.Modelo.Id;
            var serie = FormaterUtils.FormatInteger(nfeElretec.Serie);
            var numero = FormaterUtils.FormatInteger(nfeElretec.Numero);
            var chave = nfeElretec.Chave;
            var emissao = nfeElretec.DataEmissao;
            var cnpj = emitente.PessoaJuridica.Pessoa.CpfCnpj;
            var path = GetPathDestinatarioPelnoDex(preferences.ERPPath);

            // isGravarPdf depends only on the XML address: with no address there, no PDF is
            // written even when person or accountant addresses exist.
            var isGravarPdf = !string.IsNullOrEmpty(email);
            // When the earlier disk step returned no file name, the process XML is written here
            // under the attachment path, UTF-8 without indentation.
            if (string.IsNullOrEmpty(xmlProcessoFileName))
            {
                xmlProcessoFileName = GetXmlProcessoFileName(modelo, serie, numero, chave, emissao, cnpj, path);

                var xmlDocument = XmlUtils.LoadXml(xmlProcesso);
                using (var xmlTextWriter = new XmlTextWriter(xmlProcessoFileName, Encoding.UTF8))
                {
                    xmlTextWriter.Formatting = Formatting.None;
                    xmlDocument.Save(xmlTextWriter);
                }
            }

            var args = new GravarAnexosNFeNoDiscoArgs
            {
                Modelo = modelo,
                Serie = serie,
                Numero = numero,
                Chave = chave,
                Emissao = emissao,
                Cnpj = cnpj,
                XmlProcessoNFe = xmlProcesso,
                XmlProcessoFileName = xmlProcessoFileName,
                Path = path,
                IsGravarPdf = isGravarPdf,
                ModeloPapelDanfe = preferences.GetModeloPapelDanfe()
            };

            // The file names returned here become the attachment names and paths of the e-mail
            // records.
            var xmlNFeAnexoResult = GravarAnexosNFeNoDisco(args);

            // SMTP settings come from the company's preferences and go through
            // FormaterUtils.FormatString before use.
            var smtpPassword = PreferenciaEmpresaEFDBusiness.GetSmtpPasswordNFe(em, emitente, true);
            var smtpHost = PreferenciaEmpresaEFDBusiness.GetSmtpHostNFe(em, emitente, true);
            var smtpPort = PreferenciaEmpresaEFDBusiness.GetSmtpPortNFe(em, emitente, true);

            var emitenteNFe = new EmitenteNFeBusinessArgs
            {
                Razao = emitente.PessoaJuridica.Pessoa.NomeRazao,
                Email = FormaterUtils.FormatString(smptEmail),
                SmtpHost = FormaterUtils.FormatString(smtpHost),
                SmtpUserName = FormaterUtils.FormatString(smptEmail),
                SmtpPassword = FormaterUtils.FormatString(smtpPassword),
                SmtpPort = smtpPort
            };

            var processoDestinatarioNFeArgs = new ProcessoDestinatarioNFeBusinessArgs
            {
                Modelo = modelo,
                Chave = chave,
                Serie = serie,
                Numero = numero,
                XmlNFeDestinatarioFileName = xmlNFeAnexoResult.XmlNFeDestinatarioFileName,
                PdfNFeDestinatarioFileName = xmlNFeAnexoResult.PdfNFeDestinatarioFileName,
                XmlNFeFileName = xmlNFeAnexoResult.XmlNFeFileName,
                PdfNFeFileName = xmlNFeAnexoResult.PdfNFeFileName,
                Emitente = emitenteNFe,
                Emails = emails
            };

            return processoDestinatarioNFeArgs;
        }

        /// <summary>
        /// Adds a notification log entry for the user whose login is configured to receive
        /// messages. Nothing happens when no login is configured or no user has that login. Every
        /// failure is rolled back and logged, so notifications never interrupt a pass.
        /// </summary>
        private void EnviarNotificacaoUsuario(string database, string usuarioReceptorMensagens, string mensagem)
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

                        var destinatario = new UsuarioVO();
                        destinatario = EntityUtils.GetEntityByCriteria(em, destinatario, DetachedCriteria.New(() => destinatario.Login == usuarioReceptorMensagens));
                        if (destinatario != null)
                        {
                            // The sender is a UsuarioVO built with EntityUtils.NewLoaded and id 0,
                            // not read from the database.
                            var remetente = EntityUtils.NewLoaded<UsuarioVO>(0);
                            var page = new PageVO { Id = 285 };
                            var menu = new MenuVO();
                            // The menu entry for page 285 is looked up, and menu id 1 is used when
                            // it is absent.
                            menu = EntityUtils.GetEntityByCriteria(em, menu, DetachedCriteria.New(() => menu.Page.Id == page.Id)) ?? new MenuVO { Id = 1 };

                            NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(em, remetente, destinatario, $"Monitor NFe:{NewLine(1)}{mensagem}", menu.Id.ToInteger());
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

        /// <summary>
        /// Creates, in one transaction, the attachment records and one automatic e-mail record per
        /// address, linking each e-mail to the XML attachment and, when IsEnviarPdf is set for that
        /// address, to the PDF attachment. Any failure rolls back every record and is logged with
        /// model, series and number, so it never interrupts the note's processing.
        /// </summary>
        private void AgendarEnvioEmail(string database, ProcessoDestinatarioNFeBusinessArgs processoDestinatarioNFeArgs, EmpresaVO empresa)
        {
            try
            {
                var emails = processoDestinatarioNFeArgs.Emails;
                if (!emails.Any())
                {
                    return;
                }

                using (var em = CreateEntityManager(database))
                {
                    try
                    {
                        em.BeginTransaction();

                        var emailAnexo = new EmailAnexoVO()
                        {
                            Empresa = empresa,
                            NomeAnexo = processoDestinatarioNFeArgs.XmlNFeFileName,
                            PathAnexo = processoDestinatarioNFeArgs.XmlNFeDestinatarioFileName,
                        };
                        em.Save(emailAnexo);

                        var pdfEmailAnexo = new EmailAnexoVO();
                        // The PDF attachment row is saved only when a PDF file name exists.
                        if (!string.IsNullOrEmpty(processoDestinatarioNFeArgs.PdfNFeFileName))
                        {
                            pdfEmailAnexo.Empresa = empresa;
                            pdfEmailAnexo.NomeAnexo = processoDestinatarioNFeArgs.PdfNFeFileName;
                            pdfEmailAnexo.PathAnexo = processoDestinatarioNFeArgs.PdfNFeDestinatarioFileName;
                            em.Save(pdfEmailAnexo);
                        }

                        var usuario = EntityUtils.NewLoaded<UsuarioVO>(0);

                        // Model "55" is labelled NF-e and any other model NFC-e, so the subject
                        // reads "NF-e" or "NFC-e" followed by the key.
                        var nfe = processoDestinatarioNFeArgs.Modelo == "55" ? "NF-e" : "NFC-e";
                        foreach (var email in emails)
                        {
                            var isEnviarPdf = email.IsEnviarPdf;
                            var emailAddress = email.Email;

                            // The body names both XML and PDF only for addresses with IsEnviarPdf
                            // set.
                            var arquivoEnviado = isEnviarPdf ? "os arquivos (XML e PDF) refêrentes" : "o arquivo XML refêrente";
                            var emailArgs = new EmailArgs
                            {
                                EmailTo = emailAddress,
                                Subject = $"{nfe} {processoDestinatarioNFeArgs.Chave}",
                                Body = $"Segue em anexo {arquivoEnviado} a {nfe} {processoDestinatarioNFeArgs.Chave}",
                                Empresa = empresa,
                                Usuario = usuario,
                                Funcao = ConvertibleFuncao.Padrao
                            };

                            var emailEnviado = EmailUtils.GerarRegistroEmailAutomatico(em, emailArgs);

                            var anexoPorEmail = new AnexoPorEmailVO
                            {
                                EmailEnviado = emailEnviado,
                                EmailAnexo = emailAnexo
                            };
                            em.Save(anexoPorEmail);

                            if (isEnviarPdf)
                            {
                                var pdfAnexoPorEmail = new AnexoPorEmailVO
                                {
                                    EmailEnviado = emailEnviado,
                                    EmailAnexo = pdfEmailAnexo
                                };

                                em.Save(pdfAnexoPorEmail);
                            }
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
                LogErrorEnviarEmailNFe(processoDestinatarioNFeArgs.Modelo, processoDestinatarioNFeArgs.Serie, processoDestinatarioNFeArgs.Numero, database, Convert.ToInt32(empresa.Id), ex);
            }
        }

        /// <summary>
        /// Returns null for an empty base path; otherwise the EmailAnexos folder inside it, created
        /// if missing. Path.Combine adds the separator, so a base with or without a trailing
        /// separator gives the same folder.
        /// </summary>
        private static string GetPathDestinatarioPelnoDex(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            var pathDestinatarioPelnoDex = Path.Combine(path, "EmailAnexos");
            FileUtils.CreateDirectoryIfNotExists(pathDestinatarioPelnoDex);

            return pathDestinatarioPelnoDex;
        }

        /// <summary>
        /// Returns null when any link in the chain is missing, and callers pass that null on.
        /// </summary>
        private static string GetCnpj(EmpresaVW empresa)
        {
            return empresa?.PessoaJuridica?.Pessoa?.CpfCnpj;
        }

        /// <summary>
        /// Returns the municipality's Sigla, or null when the address chain is incomplete;
        /// GetService receives it as the state.
        /// </summary>
        private static string GetUf(EmpresaVW empresa)
        {
            return empresa?.Endereco?.Municipio?.Sigla;
        }

        private static NotaFiscalPropriaEstado GetEstado(NFeEstado estado) => NotaFiscalPropriaBusiness.GetEstado(estado);

        /// <summary>
        /// The three guards tie stock recalculation to the entity's in-memory Estado, so a reply
        /// that did not set the matching state triggers no recalculation.
        /// </summary>
        private void CalcularEstoqueAutorizacao(string database, NotaFiscalPropriaVO nfeElretec)
        {
            if (nfeElretec.Estado == NotaFiscalPropriaEstado.Autorizada)
            {
                CalcularEstoque(database, nfeElretec);
            }
        }

        private void CalcularEstoqueCancelamento(string database, NotaFiscalPropriaVO nfeElretec)
        {
            if (nfeElretec.Estado == NotaFiscalPropriaEstado.Cancelada)
            {
                CalcularEstoque(database, nfeElretec);
            }
        }

        private void CalcularEstoqueInutilizacao(string database, NotaFiscalPropriaVO nfeElretec)
        {
            if (nfeElretec.Estado == NotaFiscalPropriaEstado.Inutilizada)
            {
                CalcularEstoque(database, nfeElretec);
            }
        }

        /// <summary>
        /// Recalculates stock for the distinct product packagings on the note's items, found by
        /// company, model, series and number through a separate manager. A note with no items
        /// returns early. The procedure runs for the Vendas operation type with the emission date
        /// inside a transaction, and every failure is logged with the method and note identity and
        /// swallowed, so stock errors never fail the note.
        /// </summary>
        private void CalcularEstoque(string database, NotaFiscalPropriaVO nfeElretec)
        {
            try
            {
                var notaFiscalPropriaItemVO = new NotaFiscalPropriaItemVO();

                var notaFiscalPropriaItemVOList = GetAll(database, notaFiscalPropriaItemVO,
                    ExpressionList.New(() => notaFiscalPropriaItemVO.ProdutoEmbalagem.Id),
                    DetachedCriteria.New(() => notaFiscalPropriaItemVO.NotaFiscalPropria.Empresa.Id == nfeElretec.Empresa.Id,
                        () => notaFiscalPropriaItemVO.NotaFiscalPropria.Modelo.Id == nfeElretec.Modelo.Id,
                        () => notaFiscalPropriaItemVO.NotaFiscalPropria.Serie == nfeElretec.Serie,
                        () => notaFiscalPropriaItemVO.NotaFiscalPropria.Numero == nfeElretec.Numero));

                // Distinct passes each packaging once even when several items share it. The
                // sequence is deferred, so Any and the procedure call each enumerate the item
                // list.
                var produtoEmbalagemIdList = notaFiscalPropriaItemVOList.Select(x => x.ProdutoEmbalagem.Id).Distinct();
                var isAny = produtoEmbalagemIdList.Any();
                if (!isAny)
                {
                    return;
                }

                var tipoOperacaoEstoqueEnumList = new[] { TipoOperacaoEstoqueEnum.Vendas };
                var data = (DateTime?)nfeElretec.DataEmissao;

                using (var em = CreateEntityManager(database))
                {
                    try
                    {
                        em.BeginTransaction();

                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, nfeElretec.Empresa, nfeElretec.Operacao.Id, produtoEmbalagemIdList, tipoOperacaoEstoqueEnumList, nfeElretec.Cfop, data);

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
                LogError(string.Format("Falha ao executar procedimento {0} no envio da NF-e modelo {1} série {2} número {3}", MethodBase.GetCurrentMethod(), nfeElretec.Modelo.Id, nfeElretec.Serie, nfeElretec.Numero), ex);
            }
        }

        /// <summary>
        /// Binds the base class's manager factory to this integrator's entity type. Each call
        /// returns a new manager, and every caller here disposes it with using.
        /// </summary>
        private static IEntityManager CreateEntityManager(string database)
        {
            return Integrator.CreateEntityManager(database, typeof(PelnoDexEntity));
        }

        /// <summary>
        /// Delegates to the base Save for this entity type. Every call in this class lists only the
        /// properties it changed.
        /// </summary>
        private void Save(string database, IManagedEntity entity, params Expression<Func<object>>[] expressions)
        {
            Integrator.Save(database, typeof(PelnoDexEntity), entity, expressions);
        }

        /// <summary>
        /// Runs the query in its own manager and returns the result list after that manager is
        /// disposed.
        /// </summary>
        private IList<T> GetAll<T>(string database, T entity, IEnumerable<Expression<Func<object>>> expressionList, DetachedCriteria criteria) where T : IManagedEntity
        {
            using (var em = CreateEntityManager(database))
            {
                return GetAll(em, entity, expressionList, criteria);
            }
        }

        public override string ToString()
        {
            return "Veltatec ERP";
        }

        /// <summary>
        /// The first error becomes the message; later ones are appended after NewLine(1). A timeout
        /// followed by a save failure leaves both texts, one per line. The same rule is repeated
        /// below for the cancellation and voiding result types.
        /// </summary>
        private static void AdicionarMensagemErro(Exception ex, ref NFeAutorizacaoResult retorno)
        {
            if (StringUtils.IsEmpty(retorno.Mensagem))
            {
                retorno.Mensagem = ex.Message;
            }
            else
            {
                retorno.Mensagem = retorno.Mensagem + NewLine(1) + ex.Message;
            }
        }

        private static void AdicionarMensagemErro(Exception ex, ref NFeRecepcaoEventoCancelamentoResult retorno)
        {
            if (StringUtils.IsEmpty(retorno.Mensagem))
            {
                retorno.Mensagem = ex.Message;
            }
            else
            {
                retorno.Mensagem = retorno.Mensagem + NewLine(1) + ex.Message;
            }
        }

        private static void AdicionarMensagemErro(Exception ex, ref NFeInutilizacaoResult retorno)
        {
            if (StringUtils.IsEmpty(retorno.Mensagem))
            {
                retorno.Mensagem = ex.Message;
            }
            else
            {
                retorno.Mensagem = retorno.Mensagem + NewLine(1) + ex.Message;
            }
        }

        /// <summary>
        /// Raises the authorization error event with the result's code and message. The parameter
        /// order here is serie, numero, modelo, while the event takes modelo, serie, numero.
        /// </summary>
        private void NotificarErroAutorizacao(string serie, string numero, string modelo, string database, int empresaId, NFeAutorizacaoResult retorno)
        {
            OnAutorizarNFeError(modelo, serie, numero, database, empresaId, retorno.cStat, retorno.Mensagem);
        }

        /// <summary>
        /// Raises the generation error event with the same argument reordering as the authorization
        /// helper.
        /// </summary>
        private void NotificarErroGeracao(string serie, string numero, string modelo, string database, int empresaId, NFeAutorizacaoResult retorno)
        {
            OnGerarNFeError(modelo, serie, numero, database, empresaId, retorno.cStat, retorno.Mensagem);
        }

        /// <summary>
        /// Raises the cancellation error event with the cancellation result's code and appended
        /// message.
        /// </summary>
        private void NotificarErroCancelamento(string serie, string numero, string modelo, string database, int empresaId, NFeRecepcaoEventoCancelamentoResult retorno)
        {
            OnCancelarNFeError(modelo, serie, numero, database, empresaId, retorno.cStat, retorno.Mensagem);
        }

        /// <summary>
        /// Raises the voiding error event with the voiding result's code and appended message.
        /// </summary>
        private void NotificarErroInutilizacao(string serie, string numero, string modelo, string database, int empresaId, NFeInutilizacaoResult retorno)
        {
            OnInutilizarNFeError(modelo, serie, numero, database, empresaId, retorno.cStat, retorno.Mensagem);
        }
    }
}
