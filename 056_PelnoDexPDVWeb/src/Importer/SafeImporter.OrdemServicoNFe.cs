/*
 * Handles the service-order and NF-e steps that a point-of-sale terminal sends to the management
 * system's database, one company at a time. Each override except AbandonarNFe starts from the base
 * method's WsResult: a non-empty Erro is rethrown and ends in Importer.ResultComErro, otherwise
 * Result holds the unpacked entities or sale. Writes happen in an entity manager transaction
 * opened per call with CreateEntityManager(empresaId), committed at the end, and rolled back and
 * rethrown on any exception. IniciarNFe reserves or reuses a model 55 note for a sale and
 * AbandonarNFe retires it. ImportarNFe records the finished sale or OS and generates its note,
 * while the Checar methods only read and answer true or an invalid result.
 */
namespace PelnoDex.PDV.Web.Importer
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.NFe.Model;
    using Veltatec.NFe.Model.Enums;
    using PelnoDex.PDV.Domain.Contracts;
    using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Domain.Enums;
    using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
    using PelnoDex.PDV.Web.Extensions;
    using PelnoDex.PDV.Web.IntegratorBusiness;
    using PelnoDex.PDV.Web.Results;
    using Safe.Business.Operacoes.NotaFiscalPropria;
    using Safe.Data.Utils;
    using Safe.Domain.Entities.Cadastro.Empresa;
    using Safe.Domain.Entities.Operacao.NFe;
    using Safe.Domain.Entities.Operacao.OS;
    using Safe.Domain.Entities.Operacao.Venda;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// Cancels in the management database the OS matching a sale the terminal cancelled, then
        /// refreshes stock for that OS and returns the compressed pair of terminal and management
        /// ids.
        /// </summary>
        public override WsResult CancelarOrdemServico(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            var wsResult = base.CancelarOrdemServico(empresaId, zippedEntitySerializableObjectCollection);
            try
            {
                // Turning a base error into an exception sends it through the single catch below,
                // so every failure returns the same ResultComErro shape.
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);
                // Starts as an empty VendaVO so a collection without a sale still has an object to
                // read Id from; nfe stays null when no NfeVO arrives.
                var venda = new VendaVO();
                NfeVO nfe = null;
                var entities = (IList<PdvEntity>)wsResult.Result;
                foreach (var entity in entities)
                {
                    // The last VendaVO or NfeVO in the collection wins; other entity types are
                    // ignored here.
                    if (entity is VendaVO)
                        venda = entity as VendaVO;
                    else if (entity is NfeVO)
                        nfe = entity as NfeVO;
                }
                // Declared outside the using block because the stock update and the result after
                // the transaction still need it.
                PdvOsVO os;
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                    try
                    {
                        em.BeginTransaction();
                        os = this.GetOs(em, venda);
                        // When no OS matches the sale, nothing is cancelled, but the transaction
                        // still commits and the call still succeeds with VendaGestorId null.
                        if (os != null)
                            this.CancelarOs(em, os, venda, nfe);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back whatever CancelarOs wrote, then rethrows so the outer catch
                        // builds the error result.
                        em.RollbackTransaction();
                        throw;
                    }
                // Runs after the transaction has committed and the manager is disposed, with os
                // exactly as found, which may be null.
                SafeIntegratorBusiness.SpAtualizaEstoquePorOs(empresaId, os);
                // For example a terminal sale 15 matched to OS 802 returns VendaPdvId 15 and
                // VendaGestorId 802; Count 1 marks one compressed object in Result.
                wsResult.Result = Importer.Compress<VendaEnviadaResult>(new VendaEnviadaResult()
                {
                    VendaPdvId = venda.Id,
                    VendaGestorId = os?.Id
                });
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro(nameof(CancelarOrdemServico), ex);
            }
            return wsResult;
        }
        /// <summary>
        /// Returns true or throws InvalidOperationException, so callers read the message of the
        /// exception as the reason a cancel is refused.
        /// </summary>
        private bool ChecarSePodeCancelarOrdemServico(IEntityManager em, double? osSafeId)
        {
            if (!osSafeId.HasValue)
                throw new InvalidOperationException("OS não pode nula.");
            var osSafe = this.GetOs(em, osSafeId.Value);
            if (osSafe == null)
                throw new InvalidOperationException($"OS '{osSafeId}' inválida no Sistema Gestor.");
            // Only an OS dated today can be cancelled: an OS whose DataF was yesterday is refused,
            // since any date before today's midnight fails this test.
            if (osSafe.DataF < DateTime.Now.Date)
                throw new InvalidOperationException(
                    $"Cancelamento da OS '{osSafe.Id}' não permitido.{Importer.NewLine()}A mesma foi efetuada no dia {osSafe.DataF.Date.FormatDate()}."
                );
            // When the OS has a note with a state, that note's own cancel check runs; its return
            // value is ignored, so only an exception from it blocks the cancel.
            var notaFiscalProprSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaByOsId(em, osSafe.Id.Value);
            if (notaFiscalProprSafe?.Estado != null)
                ChecarSePodeCancelarNotaFiscalPropria(notaFiscalProprSafe);
            return true;
        }
        /// <summary>
        /// Answers whether the OS behind a terminal sale can be cancelled, without writing
        /// anything.
        /// </summary>
        public override WsResult ChecarSePodeCancelarOrdemServico(int empresaId, byte[] zippedVenda)
        {
            var wsResult = base.ChecarSePodeCancelarOrdemServico(empresaId, zippedVenda);
            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                // The sale's PreVendaId is the id used to look up the OS in the management system.
                var venda = (VendaVO)wsResult.Result;
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                    wsResult.Result = this.ChecarSePodeCancelarOrdemServico(em, venda.PreVendaId);
            }
            catch (InvalidOperationException ex)
            {
                // A refusal from the checks is reported through Invalid on the same WsResult
                // rather than as an error result, so the terminal can show the reason.
                wsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro(nameof(ChecarSePodeCancelarVenda), ex);
            }
            return wsResult;
        }
        /// <summary>
        /// Answers whether a terminal sale tied to an OS may be sent again; an OS that does not
        /// exist yet is no obstacle and yields true.
        /// </summary>
        public override WsResult ChecarSePodeReenviarOrdemServico(int empresaId, byte[] zippedVenda)
        {
            var wsResult = base.ChecarSePodeReenviarOrdemServico(empresaId, zippedVenda);
            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                var venda = (VendaVO)wsResult.Result;
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    // This placeholder exists only so the lambda can name the Cancelada property
                    // to load; it is replaced by what GetOs returns.
                    var osSafe = new PdvOsVO();
                    osSafe = this.GetOs(em, venda, ExpressionList.New(() => osSafe.Cancelada));
                    if (osSafe != null)
                    {
                        // Converted to double because the note lookup by OS takes the id in that
                        // type.
                        var osId = (double)osSafe.Id;
                        if (osSafe.Cancelada)
                            throw new InvalidOperationException($"OS '{osId}' encontra-se cancelada no Sistema Gestor.");
                        var notaFiscalProprSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaByOsId(em, osId);
                        if (notaFiscalProprSafe?.Estado != null)
                        {
                            var estado = Importer.GetEstadoNFe(notaFiscalProprSafe.Estado);
                            // A note that was never emitted or failed authorization never blocks a
                            // resend; any other state goes through the note's resend check, which
                            // may throw.
                            if (estado.IsNotIn(NFeEstado.NaoEmitida, NFeEstado.ErroAutorizacao))
                                this.ChecarSePodeReenviarNotaFiscalPropria(notaFiscalProprSafe);
                        }
                    }
                    wsResult.Result = true;
                }
            }
            catch (InvalidOperationException ex)
            {
                wsResult.Invalid(ex);
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro(nameof(ChecarSePodeReenviarOrdemServico), ex);
            }

            return wsResult;
        }
        /// <summary>
        /// Gives a terminal sale the model 55 series and number it will be emitted with, reusing a
        /// note already started for the sale when one exists, and returns them compressed.
        /// </summary>
        public override WsResult IniciarNFe(int empresaId, double cfopId, byte[] zippedVenda)
        {
            var wsResult = base.IniciarNFe(empresaId, cfopId, zippedVenda);
            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);
                var venda = (VendaVO)wsResult.Result;
                if (venda == null)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                var vendaEnvioResult = new NFeIniciadaResult();
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();
                        SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = null;
                        var notaFiscalJaIniciada = false;
                        // When the sale already carries a full model 55 number and series, that
                        // existing incomplete note must exist; otherwise the company's default
                        // series is used.
                        if (venda.NumeroNf.HasValue && !String.IsNullOrEmpty(venda.Serie)
                            && !String.IsNullOrEmpty(venda.Modelo) && venda.Modelo == "55")
                        {
                            notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaIncompletaById(em, venda.Modelo, venda.Serie, venda.NumeroNf.Value);
                            if (notaFiscalPropriaSafe == null)
                                throw new InvalidOperationException($"NF-e (55) número {venda.NumeroNf} série {venda.Serie} inválida no Sistema Gestor.");
                            // In this branch notaFiscalJaIniciada stays false, so the fields below
                            // are written over the found note as well.
                            SetNFeInvoiceCancelationEventTo(notaFiscalPropriaSafe);
                        }
                        else
                        {
                            var empresaSafe = new EmpresaSafeVO();
                            // Only the last NF-e number and the outgoing series are loaded from
                            // the company record.
                            empresaSafe = SafeIntegratorBusiness.GetEmpresa(em, ExpressionList.New(() => empresaSafe.NumeroUltNFE, () => empresaSafe.SerieSaidaNFE));
                            var serieSaidaNFE = empresaSafe.SerieSaidaNFE;
                            if (String.IsNullOrEmpty(serieSaidaNFE))
                                throw new InvalidOperationException($"É necessário configurar a série padrão da NF-e (55) no Sistema Gestor.");
                            // Looks for an incomplete note whose NumeroNFimp equals this sale's
                            // id, which is the link written below when a note is first started.
                            notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaIncompletaByNumeroNFimp(em, "55", serieSaidaNFE, venda.Id.Value);
                            if (notaFiscalPropriaSafe != null)
                            {
                                SetNFeInvoiceCancelationEventTo(notaFiscalPropriaSafe);
                                // A note found this way is returned as is; its stored fields are
                                // not rewritten.
                                notaFiscalJaIniciada = true;
                            }
                            else
                            {
                                // The next number is one past the highest known: if the lookup
                                // returns 120 the new note gets 121.
                                var numeroUltNFE = NotaFiscalPropriaBusiness.GetUltimoNumeroNFeSistemaGestor(
                                    em, "55", serieSaidaNFE, empresaSafe.NumeroUltNFE) + 1;
                                notaFiscalPropriaSafe = new SafeNotaFiscalPropriaVO();
                                notaFiscalPropriaSafe.Modelo = "55";
                                // The series is kept as text on the company but as a number on the
                                // note, so a configured series of "1" is stored as 1.
                                notaFiscalPropriaSafe.Serie = ConvertibleUtils.ToDouble(serieSaidaNFE);
                                notaFiscalPropriaSafe.NumeroNF = numeroUltNFE;
                            }
                        }
                        // Reached for a new note or one named by the sale; sets it as an outgoing,
                        // not yet emitted, PDV note dated today and linked to the sale through
                        // NumeroNFimp.
                        if (!notaFiscalJaIniciada)
                        {
                            notaFiscalPropriaSafe.EntradaSaida = "S";
                            notaFiscalPropriaSafe.Emissao = DateTime.Now.Date;
                            notaFiscalPropriaSafe.DataLancamento = DateTime.Now.Date;
                            notaFiscalPropriaSafe.Observacoes = $"NF-e (55) iniciada através do PDV - Venda: {venda.Id}";
                            notaFiscalPropriaSafe.Estado = (int)NFeEstado.NaoEmitida;
                            notaFiscalPropriaSafe.PDV = true;
                            // Venda and OS are zero here; the note is tied to the terminal sale
                            // only through NumeroNFimp.
                            notaFiscalPropriaSafe.Venda = 0;
                            notaFiscalPropriaSafe.OS = 0;
                            notaFiscalPropriaSafe.Usuario = venda.GetOperadorNome();
                            notaFiscalPropriaSafe.Cliente = venda.Cliente?.Id ?? 0;
                            notaFiscalPropriaSafe.Vendedor = venda.Vendedor?.Id ?? 0;
                            notaFiscalPropriaSafe.NumeroNFimp = venda.Id;
                            // Save is given the list of properties to write, so every field set
                            // above must also appear here to be stored.
                            em.Save(notaFiscalPropriaSafe, () => notaFiscalPropriaSafe.Modelo
                                , () => notaFiscalPropriaSafe.Serie
                                , () => notaFiscalPropriaSafe.NumeroNF
                                , () => notaFiscalPropriaSafe.EntradaSaida
                                , () => notaFiscalPropriaSafe.Emissao
                                , () => notaFiscalPropriaSafe.DataLancamento
                                , () => notaFiscalPropriaSafe.Observacoes
                                , () => notaFiscalPropriaSafe.Estado
                                , () => notaFiscalPropriaSafe.PDV
                                , () => notaFiscalPropriaSafe.Venda
                                , () => notaFiscalPropriaSafe.OS
                                , () => notaFiscalPropriaSafe.Usuario
                                , () => notaFiscalPropriaSafe.Cliente
                                , () => notaFiscalPropriaSafe.Vendedor
                                , () => notaFiscalPropriaSafe.NumeroNFimp
                            );
                        }
                        // The series goes back as the text of the number, so series 1 is sent as
                        // "1".
                        vendaEnvioResult.Serie = notaFiscalPropriaSafe.Serie.ToString();
                        vendaEnvioResult.Numero = notaFiscalPropriaSafe.NumeroNF;
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                // The compressed series and number are built only after the commit, so a
                // rolled-back reservation never reaches the terminal.
                wsResult.Result = Importer.Compress(vendaEnvioResult);
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro(nameof(IniciarNFe), ex);
            }
            return wsResult;
        }
        /// <summary>
        /// Retires an incomplete note by model, series and number; builds its own WsResult because
        /// there is no payload for a base call to unpack.
        /// </summary>
        public override WsResult AbandonarNFe(int empresaId, string modelo, string serie, double? numero)
        {
            var wsResult = new WsResult();
            try
            {
                // All three keys are needed to find the note, so a missing one fails before any
                // database work.
                if (String.IsNullOrEmpty(modelo) || String.IsNullOrEmpty(serie) || !numero.HasValue)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();
                        var notaFiscaPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaIncompletaById(em, modelo, serie, numero.Value);
                        // If no note matches or it has no state, nothing changes and the empty
                        // transaction commits, so the call still succeeds.
                        if (notaFiscaPropriaSafe?.Estado != null)
                        {
                            // Runs first so a note that may not be cancelled stops the whole
                            // operation before any state is changed.
                            this.ChecarSePodeCancelarNotaFiscalPropria(notaFiscaPropriaSafe);
                            var nfeEstado = Importer.GetEstadoNFe(notaFiscaPropriaSafe.Estado);
                            // Notes that never reached authorization, including already voided
                            // ones, are marked as voided.
                            if (nfeEstado.In(NFeEstado.Inutilizada, NFeEstado.NaoEmitida, NFeEstado.ErroAutorizacao, NFeEstado.Gerado))
                            {
                                notaFiscaPropriaSafe.Estado = (int)NFeEstado.Inutilizada;
                                notaFiscaPropriaSafe.NFeInutilizada = true;
                                // Zeroing NumeroNFimp stops the note from matching the sale id
                                // that IniciarNFe stores there, so a later start for that sale
                                // reserves a new number.
                                notaFiscaPropriaSafe.NumeroNFimp = 0;
                                em.Save(notaFiscaPropriaSafe
                                    , () => notaFiscaPropriaSafe.Estado
                                    , () => notaFiscaPropriaSafe.NFeInutilizada
                                    , () => notaFiscaPropriaSafe.NumeroNFimp
                                );
                            }
                            else if (nfeEstado == NFeEstado.Cancelada)
                            {
                                // An already cancelled note keeps its state and only gets its
                                // cancel flags set and its link to the sale cleared.
                                notaFiscaPropriaSafe.NFeCancelada = true;
                                notaFiscaPropriaSafe.Cancelada = true;
                                notaFiscaPropriaSafe.NumeroNFimp = 0;
                                em.Save(notaFiscaPropriaSafe
                                    , () => notaFiscaPropriaSafe.NFeCancelada
                                    , () => notaFiscaPropriaSafe.Cancelada
                                    , () => notaFiscaPropriaSafe.NumeroNFimp
                                );
                            }
                            else
                                throw new InvalidOperationException($"Contém uma NF-e modelo {modelo} série {serie} número {numero} '{nfeEstado.Description()}' no Sistema Gestor.");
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
                return Importer.ResultComErro(nameof(AbandonarNFe), ex);
            }
            return wsResult;
        }
        /// <summary>
        /// A finished sale sent by the terminal (ExportarVenda) is recorded as ImportarNFe records
        /// it, against the sale or service order its type names.
        /// </summary>
        public override WsResult ImportarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            return ImportarNFe(empresaId, zippedEntitySerializableObjectCollection);
        }

        /// <summary>
        /// Records a finished terminal sale against the matching OS or sale proposal in the
        /// management database and generates its own note there, returning the compressed pair of
        /// ids.
        /// </summary>
        public override WsResult ImportarNFe(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            var wsResult = base.ImportarNFe(empresaId, zippedEntitySerializableObjectCollection);
            try
            {
                if (!String.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);
                var entities = (IList<PdvEntity>)wsResult.Result;
                // An empty collection cannot name a sale, so it is refused before opening a
                // database connection.
                if (entities.Count == 0)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                // Each entity starts as an empty object, so a collection missing a consumer or an
                // NfeVO still passes non-null values on.
                var venda = new VendaVO();
                var vendaItemVWs = new List<VendaItemVW>();
                var vendaIdentificaConsumidor = new VendaIdentificaConsumidorVO();
                var nfe = new NfeVO();
                foreach (var entity in entities)
                {
                    if (entity is VendaVO)
                        venda = entity as VendaVO;
                    else if (entity is VendaItemVW)
                        vendaItemVWs.Add(entity as VendaItemVW);
                    else if (entity is VendaIdentificaConsumidorVO)
                        vendaIdentificaConsumidor = entity as VendaIdentificaConsumidorVO;
                    else if (entity is NfeVO)
                        nfe = entity as NfeVO;
                }
                var vendaEnvioResult = new VendaEnviadaResult();
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        em.BeginTransaction();
                        // The sale's type picks the target: an OS sale updates the OS found
                        // through the sale, any other type updates the sale proposal.
                        if (venda.Tipo == VendaTipoEnum.OS)
                        {
                            var osSafe = new PdvOsVO();
                            // Only the id, client, responsible and total are loaded; the generator
                            // receives the OS with just these fields filled.
                            osSafe = this.GetOs(em, venda, ExpressionList.New(() => osSafe.Id
                                , () => osSafe.Cliente, () => osSafe.Responsavel, () => osSafe.Total));
                            if (osSafe == null)
                                throw new InvalidOperationException($"OS '{venda.PreVendaId}' inválida no Sistema Gestor.");
                            // Terminal observations replace those on the OS, and only that column
                            // is written.
                            osSafe.Observacoes = venda.Observacoes;
                            em.Save(osSafe, () => osSafe.Observacoes);
                            // Validation does not stop the import: the validity flag and error
                            // text both go to the note generator along with the items.
                            var nfeValido = Importer.ValidarXmlNFe(nfe, out string error);
                            SafeIntegratorBusiness.GerarNotaFiscalPropriaByOs(em, osSafe, venda, nfe, this.GetVendaItensNFe(vendaItemVWs), error, nfeValido);
                            vendaEnvioResult.VendaPdvId = venda.Id;
                            vendaEnvioResult.VendaGestorId = osSafe.Id;
                        }
                        else
                        {
                            var vendaSafe = new PdvVendaVO();
                            vendaSafe = this.GetVenda(em, venda, ExpressionList.New(() => vendaSafe.Id
                                , () => vendaSafe.Cliente, () => vendaSafe.Vendedor, () => vendaSafe.ValorTotal));
                            if (vendaSafe == null)
                                throw new InvalidOperationException($"Proposta '{venda.Id}' inválida no Sistema Gestor.");
                            var usuario = venda.GetOperadorNome();
                            // The terminal's client is set first and can then be replaced by the
                            // client that GetClienteIdentificacao resolves from the consumer
                            // identification.
                            vendaSafe.Cliente = venda.Cliente.Id.Value;
                            vendaSafe.Observacoes = venda.Observacoes;
                            var clienteIdentificacao = SafeIntegratorBusiness.GetClienteIdentificacao(
                                em, vendaSafe, vendaIdentificaConsumidor, usuario);
                            if (clienteIdentificacao != vendaSafe.Cliente)
                                vendaSafe.Cliente = clienteIdentificacao;
                            // Client and observations are saved together, after the identification
                            // step has settled the final client.
                            em.Save(vendaSafe, () => vendaSafe.Cliente, () => vendaSafe.Observacoes);
                            var nfeValido = Importer.ValidarXmlNFe(nfe, out string error);
                            SafeIntegratorBusiness.GerarNotaFiscalPropriaByVenda(em, vendaSafe, venda, nfe, this.GetVendaItensNFe(vendaItemVWs), error, nfeValido);
                            vendaEnvioResult.VendaPdvId = venda.Id;
                            vendaEnvioResult.VendaGestorId = vendaSafe.Id;
                        }
                        // One commit covers both the update of the OS or proposal and the
                        // generated note, so a failure in the generator leaves neither written.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                    // The result is filled only after a successful commit; a failure rethrows
                    // before reaching here.
                    wsResult.Result = Importer.Compress(vendaEnvioResult);
                    wsResult.Count = 1;
                }
            }
            catch (Exception ex)
            {
                return Importer.ResultComErro(nameof(ImportarNFe), ex);
            }
            return wsResult;
        }
    }
}
