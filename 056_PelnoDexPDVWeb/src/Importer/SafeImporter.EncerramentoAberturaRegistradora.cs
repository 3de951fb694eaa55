/*
 * Closes PDV register sessions in the Safe management database and decides whether a register may
 * open, on top of the results of the base Importer methods. ImportarEncerramentoRegistradora takes
 * the entity list from the base result and separates out the opening record and the nozzle
 * movement views. Inside one transaction it closes the matching Safe opening, closes that
 * opening's shift, adds to each nozzle's daily measurement and stores a final reading per nozzle.
 * ChecarSePodeEfetuarAberturaRegistradora compares the PDV opening with any unclosed Safe opening
 * for the same register and operator. Both methods report any exception as an error result through
 * ResultComErro.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Safe.Data.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Safe.Domain.Entities.Operacao.Registradora;
using Safe.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Operacao.Abastecimento;
using Safe.Domain.Entities.Operacao.Turno;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.PDV.Web.Importer {
    public partial class SafeImporter : Importer {
        public override WsResult ImportarEncerramentoRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection) {
            WsResult ret = base.ImportarEncerramentoRegistradora(empresaId, zippedEntitySerializableObjectCollection);
            try {
                // A base error is rethrown so that it leaves through the same ResultComErro path
                // as any other failure.
                if (!string.IsNullOrEmpty(ret.Erro))
                    throw new InvalidOperationException(ret.Erro);
                var @object = (IList<PdvEntity>)ret.Result;
                FinanceiroRegistradoraAberturaVO aberturaPdv = new FinanceiroRegistradoraAberturaVO();
                // Movements that the view type's equality judges equal are kept only once, so each
                // is applied a single time.
                HashSet<AbastecimentoBicoMovimentacaoVW> encerranteLeituraFinalPdv = new HashSet<AbastecimentoBicoMovimentacaoVW>();
                // If the list holds several opening records, the last one replaces the earlier
                // ones.
                foreach (var obj in @object) {
                    if (obj is FinanceiroRegistradoraAberturaVO)
                        aberturaPdv = (FinanceiroRegistradoraAberturaVO)obj;
                    else if (obj is AbastecimentoBicoMovimentacaoVW)
                        encerranteLeituraFinalPdv.Add((AbastecimentoBicoMovimentacaoVW)obj);
                }
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId)) {
                    try {
                        // The opening, shift and measurement updates are committed together, or
                        // all rolled back by the catch below.
                        em.BeginTransaction();
                        double registradoraId = aberturaPdv.Registradora.Id;
                        double operadorId = aberturaPdv.Operador.Id;
                        double? registradoraAberturaGestorId = aberturaPdv.RegistradoraAberturaGestorId;
                        bool isValidarAberturaRegistradora = Preferences.IsValidarAberturaRegistradora;
                        RegistradoraAberturaPdvVO registradoraAberturaSafe = SafeIntegratorBusiness.GetRegistradoraAberturaEncerramento(em, registradoraId, operadorId, aberturaPdv.DataHoraAbertura, aberturaPdv.SaldoInicial, registradoraAberturaGestorId, isValidarAberturaRegistradora, null);
                        // With validation off, a missing Safe opening is not an error: nothing is
                        // updated, the empty transaction commits and the PDV opening id is still
                        // returned.
                        if (registradoraAberturaSafe == null && isValidarAberturaRegistradora)
                            throw new InvalidOperationException(string.Format("A registradora '{0}' não possui uma abertura no Sistema Gestor.", registradoraId));
                        else if (registradoraAberturaSafe?.Encerrada == false) {
                            registradoraAberturaSafe.Encerrada = true;
                            registradoraAberturaSafe.DataHoraEncerramento = Convert.ToDateTime(aberturaPdv.DataHoraEncerramento);
                            // The closing IP and PC name come from the PDV record's opening
                            // fields.
                            registradoraAberturaSafe.IpEncerramento = aberturaPdv.IpAbertura;
                            registradoraAberturaSafe.NomePcEncerramento = aberturaPdv.NomePcAbertura;
                            // Only the listed properties are written to the stored row.
                            em.Save(registradoraAberturaSafe, () => registradoraAberturaSafe.Encerrada,
                                () => registradoraAberturaSafe.DataHoraEncerramento,
                                () => registradoraAberturaSafe.IpEncerramento,
                                () => registradoraAberturaSafe.NomePcEncerramento);
                            TurnoVO turnoSafe = SafeIntegratorBusiness.GetTurno(em, registradoraAberturaSafe);
                            if (turnoSafe != null) {
                                // The shift gets the closing day and the closing time cut to
                                // minutes, so a closing at 18:45:30 stores "18:45", and Situacao
                                // "F".
                                turnoSafe.DataF = aberturaPdv.DataHoraEncerramento.Value.Date;
                                turnoSafe.HoraF = FormaterUtils.FormatDate(aberturaPdv.DataHoraEncerramento, "HH:mm");
                                turnoSafe.UsuarioF = GetUsuarioNome(em, operadorId);
                                turnoSafe.Situacao = "F";
                                em.Save(turnoSafe, () => turnoSafe.DataF, () => turnoSafe.HoraF, () => turnoSafe.UsuarioF,
                                    () => turnoSafe.Situacao);
                            }
                            foreach (AbastecimentoBicoMovimentacaoVW abastecimentoEncerranteLeituraFinalPdv in encerranteLeituraFinalPdv) {
                                // Each PDV nozzle is matched to the Safe nozzle by its id and
                                // nozzle number.
                                AbastecimentoBicoVO bicoSafe = GetBombaBico(em, abastecimentoEncerranteLeituraFinalPdv.Bico.Id, abastecimentoEncerranteLeituraFinalPdv.Bico.Bico);
                                // A nozzle with no product, or product 0, aborts the whole import,
                                // and the transaction is rolled back.
                                if (bicoSafe.ProdutoId == null || bicoSafe.ProdutoId == 0)
                                    throw new InvalidOperationException(string.Format("Produto '{0}' inválido no Sistema Gestor.", bicoSafe.ProdutoId ?? 0));
                                double produtoSafeId = bicoSafe.ProdutoId.ToDouble();
                                BicosMedicaoVO bicoMedicaoSafe = new BicosMedicaoVO();
                                // One measurement row is kept per nozzle, product and calendar day
                                // of the final reading, and only the listed columns are loaded.
                                bicoMedicaoSafe = EntityUtils.GetEntityByCriteria(em, bicoMedicaoSafe, ExpressionList.New(() => bicoMedicaoSafe.BicoId,
                                     () => bicoMedicaoSafe.ProdutoId,
                                     () => bicoMedicaoSafe.LeituraAbertura,
                                     () => bicoMedicaoSafe.Data,
                                     () => bicoMedicaoSafe.VolumeAfericao,
                                     () => bicoMedicaoSafe.VolumeVenda),
                                     DetachedCriteria.New(() => bicoMedicaoSafe.BicoId == bicoSafe.Id,
                                     () => bicoMedicaoSafe.ProdutoId == produtoSafeId,
                                     () => bicoMedicaoSafe.Data == abastecimentoEncerranteLeituraFinalPdv.DataHoraFinal.Date));
                                // On the first closing of that day, a new row starts with the PDV
                                // initial meter reading as its opening reading.
                                if (bicoMedicaoSafe == null)
                                {
                                    bicoMedicaoSafe = new BicosMedicaoVO();
                                    bicoMedicaoSafe.BicoId = bicoSafe.Id.ToDouble();
                                    bicoMedicaoSafe.ProdutoId = produtoSafeId;
                                    bicoMedicaoSafe.Data = abastecimentoEncerranteLeituraFinalPdv.DataHoraFinal.Date;
                                    bicoMedicaoSafe.LeituraAbertura = abastecimentoEncerranteLeituraFinalPdv.EncerranteInicial;
                                }
                                // The closing reading is overwritten while the volumes are added,
                                // so several closings on one day add up: 100 sold earlier plus 40
                                // now stores 140.
                                bicoMedicaoSafe.LeituraFechamento = abastecimentoEncerranteLeituraFinalPdv.EncerranteFinal;
                                bicoMedicaoSafe.VolumeAfericao += abastecimentoEncerranteLeituraFinalPdv.VolumeTotalAfericao;
                                bicoMedicaoSafe.VolumeVenda += abastecimentoEncerranteLeituraFinalPdv.VolumeTotalVenda;
                                em.Save(bicoMedicaoSafe);
                                // Unlike the daily row, this record holds only this closing's
                                // volumes and links them to the Safe opening id.
                                EncerranteLeituraFinalBicoPdvVO encerranteLeituraFinalBicoPdvVO = new EncerranteLeituraFinalBicoPdvVO { BicoId = bicoSafe.Id.ToDouble(),
                                    ProdutoId = produtoSafeId,
                                    RegistradoraAberturaId = registradoraAberturaSafe.Id.ToDouble(),
                                    Encerrante = abastecimentoEncerranteLeituraFinalPdv.EncerranteFinal,
                                    Data = abastecimentoEncerranteLeituraFinalPdv.DataHoraFinal.Date,
                                    VolumeAfericao = abastecimentoEncerranteLeituraFinalPdv.VolumeTotalAfericao,
                                    VolumeVenda = abastecimentoEncerranteLeituraFinalPdv.VolumeTotalVenda,
                                };
                                em.Save(encerranteLeituraFinalBicoPdvVO);
                            }
                        }
                        em.CommitTransaction();
                    } catch {
                        // The exception is rethrown after rollback so the outer catch turns it
                        // into an error result.
                        em.RollbackTransaction();
                        throw;
                    }
                }
                // On success the result is replaced by the PDV opening id.
                ret.Result = aberturaPdv.Id;
            } catch (Exception ex) {
                return ResultComErro("ImportarEncerramentoRegistradora", ex);
            }
            return ret;
        }

        public override WsResult ChecarSePodeEfetuarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObject) {
            WsResult ret = base.ChecarSePodeEfetuarAberturaRegistradora(empresaId, zippedEntitySerializableObject);
            try {
                if (!string.IsNullOrEmpty(ret.Erro))
                    throw new Exception(ret.Erro);
                bool isValidarAberturaRegistradora = Preferences.IsValidarAberturaRegistradora;
                // With validation off, every opening is allowed without querying the database.
                if (!isValidarAberturaRegistradora) {
                    ret.Result = true;
                    return ret;
                }

                FinanceiroRegistradoraAberturaVO regAberturaPdv = (FinanceiroRegistradoraAberturaVO)ret.Result;
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId)) {
                    double registradoraId = regAberturaPdv.Registradora.Id;
                    double operadorId = regAberturaPdv.Operador.Id;
                    // Looks up an opening for this register and operator that has not been closed
                    // yet.
                    RegistradoraAberturaPdvVO aberturaPdv = SafeIntegratorBusiness.GetRegistradoraAberturaNaoEncerradaPorRegistradora(em, registradoraId, operadorId, isValidarAberturaRegistradora);
                    // Allowed by default, which is the answer when no unclosed opening exists.
                    ret.Result = true;
                    if (aberturaPdv != null) {
                        string dataHoraAberturaPdv = FormaterUtils.FormatDate(regAberturaPdv.DataHoraAbertura);
                        string horaAberturaPdv = FormaterUtils.FormatTime(regAberturaPdv.DataHoraAbertura);
                        // The unclosed opening counts as this same opening, so it may proceed,
                        // when its formatted date and time, its initial balance and its IP all
                        // equal the PDV's. Any mismatch blocks the opening and returns a message
                        // that describes the pending one.
                        bool isRegistradoraComAberturaNaoEncerrada = FormaterUtils.FormatDate(aberturaPdv.DataHoraAbertura) == dataHoraAberturaPdv &&
                                                                        FormaterUtils.FormatTime(aberturaPdv.DataHoraAbertura) == horaAberturaPdv &&
                                                                        aberturaPdv.SaldoInicial == regAberturaPdv.SaldoInicial &&
                                                                        aberturaPdv.IpAbertura == regAberturaPdv.IpAbertura;
                        if (!isRegistradoraComAberturaNaoEncerrada) {
                            ret.Result = false;
                            ret.Mensagem = GetExcecaoRegistradoraComAberturaNaoEncerrada(aberturaPdv);
                        }
                    }
                }
            } catch (Exception ex) {
                return ResultComErro("ChecarSePodeEfetuarAberturaRegistradora", ex);
            }
            return ret;
        }

        private string FormatBaixaContasReceberIdOrigemPdv(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal) {
            // Builds an origin key from the COO passed through PadLeftZero(6), the date and time
            // as ddMMyyyyHHmm, the entry id and the opening id, both without decimals. A missing
            // opening gives 0, so an entry with id 45.0 and no opening ends in "|45|0".
            return string.Format("{0}|{1:ddMMyyyyHHmm}|{2:0}|{3:0}", lancamentoNaoFiscal.NumCOO.PadLeftZero(6), lancamentoNaoFiscal.DataHora, lancamentoNaoFiscal.Id, lancamentoNaoFiscal.Abertura?.Id ?? 0);
        }
    }
}
