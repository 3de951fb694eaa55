/*
 * Receives PDV data for three back-office operations: cancelling a receipt, recording dispensings
 * in the AbastecimentoEstadoEnum.Afericao state, and setting the blocked flag on a dispensing.
 * Recharge import is rejected outright. Each override first calls its base implementation and
 * treats a non-empty Erro as a failure. It then works on the base Result inside a single entity
 * manager transaction, committing at the end or rolling back and rethrowing. Every exception,
 * including the validation ones thrown here, is turned into an error WsResult by ResultComErro
 * with the method name, so callers receive a result instead of an exception.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.Domain.Enums.PostoCombustivel;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VO = PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Takes the operation id from a payoff record and loads the matching OperacaoVO for this
        /// company. It then finds the DocumentoRecebimentoVO of that operation and, when one
        /// exists, cancels it through ContasReceberRecebimentoBusiness. The reply carries the id of
        /// the non-fiscal entry.
        /// </summary>
        public override WsResult CancelarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            WsResult wsResult = base.CancelarRecebimentos(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                // Base failures are rethrown so that the outer catch reports them the same way as
                // local validation errors.
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                // The explicit cast throws InvalidCastException if Result holds another type; that
                // exception is reported like any other.
                IList<PdvEntity> pdvEntities = (IList<PdvEntity>)wsResult.Result;

                if (pdvEntities.Count == 0)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                // Starts as an empty instance so the later reads of Operador and Id do not fail
                // when no non-fiscal entry arrived. If several arrive, the last one in the list
                // wins.
                EcfLancamentoNaoFiscalVO ecfLancamentoNaoFiscal = new EcfLancamentoNaoFiscalVO();
                // The set drops payoffs that are equal under the type's equality; only its count
                // and one element are used afterwards.
                HashSet<FinanceiroContasReceberBaixaVO> contasReceberBaixa = new HashSet<FinanceiroContasReceberBaixaVO>();

                foreach (var pdvEntity in pdvEntities)
                {
                    if (pdvEntity is EcfLancamentoNaoFiscalVO ecfLancamentoNaoFiscalVO)
                    {
                        ecfLancamentoNaoFiscal = ecfLancamentoNaoFiscalVO;
                        continue;
                    }
                    if (pdvEntity is FinanceiroContasReceberBaixaVO financeiroContasReceberBaixaVO)
                    {
                        contasReceberBaixa.Add(financeiroContasReceberBaixaVO);
                        continue;
                    }
                }

                // Non-fiscal entries alone are not enough: at least one payoff must be present.
                if (contasReceberBaixa.Count == 0)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                // The operation id comes from whichever payoff the set enumerates first. A null
                // IdGestor aborts the cancellation before any database work.
                double? operacaoId = contasReceberBaixa.FirstOrDefault()?.IdGestor;
                if (!operacaoId.HasValue)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        OperacaoVO operacaoGestor = new OperacaoVO();
                        // Only Id and Empresa.Id are loaded, and the filter uses both the id and
                        // empresaId, so an operation belonging to another company counts as not
                        // found.
                        operacaoGestor = entityManager.GetEntityByCriteria(operacaoGestor,
                            ExpressionList.New(() => operacaoGestor.Id, () => operacaoGestor.Empresa.Id),
                            DetachedCriteria.New(() => operacaoGestor.Id == operacaoId, () => operacaoGestor.Empresa.Id == empresaId));

                        if (operacaoGestor == null)
                            throw new InvalidOperationException($"Operação de Baixa de Título '{operacaoId}' inválida no Sistema Gestor.");

                        DocumentoRecebimentoVO recebimento = new DocumentoRecebimentoVO();
                        recebimento = entityManager.GetEntityByCriteria(recebimento,
                            () => recebimento.Operacao.Id == operacaoGestor.Id, () => recebimento.Operacao.Empresa.Id == operacaoGestor.Empresa.Id);

                        // A missing receipt is not an error: the transaction commits with no
                        // change and the call still returns success.
                        if (recebimento != null)
                        {
                            EmpresaVO empresaElretec = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                            // The user comes from the non-fiscal entry's Operador; if no entry
                            // arrived, this is the Operador of the empty instance created above.
                            UsuarioVO usuarioElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(ecfLancamentoNaoFiscal.Operador);

                            ContasReceberRecebimentoBusiness.CancelarRecebimento(entityManager, empresaElretec, usuarioElretec, recebimento);
                        }

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback precedes the rethrow so the outer catch never sees a
                        // half-applied cancellation.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // Set only after the commit, so a failed commit leaves the error result from
                // ResultComErro instead.
                wsResult.Result = ecfLancamentoNaoFiscal.Id;
            }
            catch (Exception e)
            {
                return ResultComErro(nameof(CancelarRecebimentos), e);
            }

            return wsResult;
        }

        public override WsResult ImportarRecargaCelular(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The throw happens inside no try block, so unlike the other overrides this reaches
            // the caller as an exception rather than as an error WsResult.
            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(ImportarRecargaCelular)));
        }

        /// <summary>
        /// Writes each PDV dispensing into the back office with state Afericao, linked to the
        /// register opening for its date. The reply is the compressed list of the PDV dispensing
        /// ids together with their count. One failing item rolls back the whole batch.
        /// </summary>
        public override WsResult ImportarAfericoes(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            WsResult wsResult = base.ImportarAfericoes(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                // Cast<VO> throws when any entity is not a PDV AbastecimentoVO, which aborts the
                // import before the transaction starts.
                VO[] vos = ((IList<PdvEntity>)wsResult.Result).Cast<VO>().ToArray();

                if (vos.Length == 0)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();
                        // Collects ids only for the reply; it is filled in input order.
                        List<double> idsAbastecimentos = new List<double>(vos.Length);

                        foreach (VO abastecimento in vos)
                        {
                            // This is the PDV register type; the unqualified
                            // FinanceiroRegistradoraVO used below is the back-office one, produced
                            // by NewRegistradoraLoaded.
                            PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroRegistradoraVO registradora = abastecimento?.Abertura?.Registradora;
                            if (registradora == null)
                            {
                                // When Abertura itself is null, the message shows opening 0.
                                double? aberturaId = abastecimento?.Abertura?.Id;
                                double aberturaIdValor = aberturaId.GetValueOrDefault();
                                StringBuilder erro = new StringBuilder();
                                erro.AppendFormat($"Abertura PDV '{aberturaIdValor}' com registradora inválida.{Environment.NewLine}{Environment.NewLine}");
                                erro.AppendFormat($"Abastecimento: {abastecimento.Id}{Environment.NewLine}");
                                erro.AppendFormat($"Volume total: {FormaterUtils.FormatDoubleOrLong(abastecimento.VolumeTotal, -1)}{Environment.NewLine}");
                                erro.AppendFormat($"Valor total: {FormaterUtils.FormatCurrency(abastecimento.PrecoTotal, 2)}{Environment.NewLine}");
                                throw new InvalidOperationException(erro.ToString());
                            }

                            FinanceiroRegistradoraVO registradoraGestor = PelnoDexIntegratorBusiness.NewRegistradoraLoaded(registradora);
                            double? registradoraAberturaGestorId = abastecimento.Abertura?.RegistradoraAberturaGestorId;
                            // The opening is resolved from the dispensing's date (time dropped)
                            // and the back-office opening id carried by the PDV opening, which may
                            // be null.
                            RegistradoraAberturaVO registradoraAbertura = GetRegistradoraAbertura(entityManager, registradoraGestor, abastecimento.DataHora.Date, registradoraAberturaGestorId);

                            // Manual or local dispensings get a new back-office record; all others
                            // are looked up with GetAbastecimento and updated in place.
                            if (abastecimento.IsLancamentoManual || abastecimento.IsLancamentoLocal)
                            {
                                // The number from GerarNumCoo is used only for the duplicate
                                // check; the saved record keeps the raw NumCOO.
                                int numCOO = GerarNumCoo(abastecimento.NumCOO, 1);
                                bool jaExisteAfericaoManual = ChecarSeAbastecimentoManualExiste(entityManager, abastecimento, numCOO, empresaId);

                                // An existing record is skipped without an error, and its id is
                                // still added to the reply as imported.
                                if (!jaExisteAfericaoManual)
                                {
                                    EmpresaVO empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                                    PostoCombustivelBombaBicoVO bombaBico = GetBombaBico(entityManager, empresaId, abastecimento.Bico.Id, abastecimento.Bico?.Bico);
                                    // "0" is stored as the identification when the dispensing has
                                    // no seller.
                                    string cartaoId = abastecimento?.Vendedor != null ? abastecimento.Vendedor.CartaoID : "0";

                                    // Unit price is derived as total price over volume: PrecoTotal
                                    // 50 with VolumeTotal 10 gives 5. The tank is taken from the
                                    // located nozzle.
                                    var afericaoManual = new AbastecimentoVO
                                    {
                                        Empresa = empresa,
                                        Bico = bombaBico,
                                        PrecoUnitario = abastecimento.PrecoTotal / abastecimento.VolumeTotal,
                                        PrecoTotal = abastecimento.PrecoTotal,
                                        VolumeTotal = abastecimento.VolumeTotal,
                                        Encerrante = abastecimento.Encerrante,
                                        DataHora = abastecimento.DataHora,
                                        Estado = AbastecimentoEstadoEnum.Afericao,
                                        IsLancamentoManual = abastecimento.IsLancamentoManual,
                                        IdentificacaoId = cartaoId,
                                        RegistradoraAbertura = registradoraAbertura,
                                        NumeroCOO = abastecimento.NumCOO,
                                        Tanque = bombaBico.Tanque,
                                        IsPdv = true,
                                        IsBloqueado = false
                                    };

                                    entityManager.Save(afericaoManual);
                                }
                            }
                            else
                            {
                                // The existing record receives the Afericao state, the register
                                // opening and the PDV COO number.
                                AbastecimentoVO abastecimentoElretec = GetAbastecimento(entityManager, abastecimento);
                                abastecimentoElretec.Estado = AbastecimentoEstadoEnum.Afericao;
                                abastecimentoElretec.RegistradoraAbertura = registradoraAbertura;
                                abastecimentoElretec.NumeroCOO = abastecimento.NumCOO;

                                // Only the three listed properties are written, leaving the other
                                // columns of the stored dispensing as they were.
                                entityManager.Save(abastecimentoElretec,
                                    () => abastecimentoElretec.Estado,
                                    () => abastecimentoElretec.RegistradoraAbertura,
                                    () => abastecimentoElretec.NumeroCOO);
                            }

                            // Id.Value throws InvalidOperationException when the PDV dispensing
                            // has no id, rolling back the whole batch.
                            idsAbastecimentos.Add(abastecimento.Id.Value);
                        }

                        entityManager.CommitTransaction();

                        // Built after the commit, so ids are reported only when every item has
                        // been saved.
                        wsResult.Result = Compress(idsAbastecimentos);
                        wsResult.Count = idsAbastecimentos.Count;
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                return ResultComErro(nameof(ImportarAfericoes), e);
            }

            return wsResult;
        }

        /// <summary>
        /// Copies the IsBloqueado flag from the received dispensing model to the stored dispensing
        /// found by GetAbastecimento, and replies with the model's id and a count of 1.
        /// </summary>
        public override WsResult BloquearDesbloquearAbastecimento(int empresaId, byte[] zippedAbastecimentoMdl)
        {
            WsResult wsResult = base.BloquearDesbloquearAbastecimento(empresaId, zippedAbastecimentoMdl);

            try
            {
                // A plain Exception is used here, but the outer catch handles it exactly like the
                // InvalidOperationException used in the other methods.
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new Exception(wsResult.Erro);

                // The "as" cast yields null when Result is of another type, and that case is
                // reported as invalid information.
                var abastecimento = wsResult.Result as AbastecimentoDto;
                if (abastecimento == null)
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        AbastecimentoVO afericaoManual = GetAbastecimento(entityManager, abastecimento);
                        afericaoManual.IsBloqueado = abastecimento.IsBloqueado;
                        // Only IsBloqueado is persisted; the other fields of the loaded record are
                        // not written.
                        entityManager.Save(afericaoManual,
                            () => afericaoManual.IsBloqueado);

                        // Set before the commit; if the commit throws, the outer catch returns the
                        // error result instead of this one.
                        wsResult.Result = abastecimento.Id;
                        wsResult.Count = 1;

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                return ResultComErro(nameof(BloquearDesbloquearAbastecimento), e);
            }

            return wsResult;
        }
    }
}
