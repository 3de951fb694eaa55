/*
 * Turns cash withdrawals, cash supplies and register openings received from the point of sale into
 * records of the management system. Each method first lets the base importer unpack the zipped
 * payload, then writes everything inside one transaction per call. Withdrawals and supplies each
 * become a cash-account entry, plus a mirrored entry on a treasury account when one applies, and
 * the reply carries the compressed ids of the received items. A register opening becomes an
 * opening record, its shift and its initial nozzle meter readings, unless an open one already
 * exists, in which case it may be checked for a match. A failure inside the transaction rolls back
 * the whole batch and is returned as an error result.
 */
#region References
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using Safe.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Safe.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Web.IntegratorBusiness;
#endregion

namespace PelnoDex.PDV.Web.Importer {
    public partial class SafeImporter : Importer {
        #region Public Methods
        /// <summary>
        /// Books each received withdrawal as a debit on its register's cash account. The base
        /// result must carry no error and at least one item. Its Result is then replaced by the
        /// compressed ids and Count by the number of items received, which includes items skipped
        /// by the type settings or the duplicate check.
        /// </summary>
        public override WsResult ImportarSangrias(int empresaId, byte[] zippedEntitySerializableObjectCollection) {
            try {
                WsResult importarSangriasResult = base.ImportarSangrias(empresaId, zippedEntitySerializableObjectCollection);
                if (!string.IsNullOrEmpty(importarSangriasResult.Erro)) {
                    throw new InvalidOperationException(importarSangriasResult.Erro);
                }
                // The cast expects every unpacked item to be a non-fiscal entry; any other type
                // makes Cast throw, and the outer catch turns that into an error result.
                EcfLancamentoNaoFiscalVO[] sangrias = ((IList<PdvEntity>) importarSangriasResult.Result).Cast<EcfLancamentoNaoFiscalVO>().ToArray();
                if (sangrias.Length == 0) {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }
                // Ids are collected before any filtering, so skipped withdrawals are still
                // reported back as processed. A null Id makes Value throw and rolls back the whole
                // batch.
                List<double> idsExportaveis = new List<double>(sangrias.Length);
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId)) {
                    try {
                        em.BeginTransaction();
                        // Default cost centre, read once per batch and used when a withdrawal
                        // brings no cost centre of its own.
                        double centroCustoSangriaId = GetCentroCustoSangriaId(em);
                        foreach (EcfLancamentoNaoFiscalVO sangria in sangrias) {
                            idsExportaveis.Add(sangria.Id.Value);
                            // For these payment kinds a per-company setting decides whether they
                            // reach the cash account. A continue inside the switch jumps to the
                            // next withdrawal, and kinds not listed here are always booked.
                            switch (sangria.TipoLancamento) {
                                case Domain.Enums.TipoLancamentoEnum.Cartao:
                                    if (!SafeIntegratorBusiness.IsLancarCartaoCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Cheque:
                                    if (!SafeIntegratorBusiness.IsLancarChequeCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Prazo:
                                    if (!SafeIntegratorBusiness.IsLancarPrazoCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Vale:
                                    if (!SafeIntegratorBusiness.IsLancarValeCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Estorno:
                                    if (!SafeIntegratorBusiness.IsLancarEstornoCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Deposito:
                                    if (!SafeIntegratorBusiness.IsLancarDepositoCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Credito:
                                    if (!SafeIntegratorBusiness.IsLancarCreditoCaixa(em))
                                        continue;
                                    break;
                                case Domain.Enums.TipoLancamentoEnum.Pix:
                                    if (!SafeIntegratorBusiness.IsLancarPixCaixa(em))
                                        continue;
                                    break;
                            }
                            // Null when the withdrawal has no opening, so the entry is then saved
                            // without a register session.
                            double? gestorSangriaAberturaId = sangria.Abertura?.RegistradoraAberturaGestorId;
                            double centroCustoId = sangria.CentroCustoGestor?.Id ?? centroCustoSangriaId;
                            // The document number uses the operation id when present, otherwise
                            // the COO; e.g. no operation and COO 4512 gives "Opr No.: 4512".
                            double operacao = sangria.Operacao?.Id ?? sangria.NumCOO;
                            // Skips the item if a debit entry with the same account, cost centre,
                            // COO, date and time, amount and opening already exists, so sending a
                            // batch again does not book it twice.
                            if (ChecarSeLancCaixaContaDebitoExiste(em, sangria.Registradora.Id, centroCustoId, sangria.NumCOO, sangria.DataHora, sangria.ValorDebito, gestorSangriaAberturaId)) {
                                continue;
                            }
                            PdvVendaPagamentoDinheiroVO vendaPagamentoDebito = new PdvVendaPagamentoDinheiroVO {
                                NumeroDocumento = String.Format("Opr No.: {0}", operacao),
                                Data = sangria.DataHora.Date,
                                Hora = FormaterUtils.FormatTime(sangria.DataHora),
                                CaixaConta = sangria.Registradora.Id,
                                CentroCusto = centroCustoId,
                                ValorDebito = sangria.ValorDebito,
                                Observacoes = sangria.Observacoes,
                                NumCoo = sangria.NumCOO,
                                AberturaPdv = gestorSangriaAberturaId
                            };
                            // Only Observacoes is formatted before saving.
                            EntityUtils.FormatValues(vendaPagamentoDebito, e => e.Observacoes);
                            em.Save(vendaPagamentoDebito);
                            // When the withdrawal goes to a treasury, the saved instance is
                            // unloaded, its id is cleared and it is reused as the counterpart.
                            // E.g. a withdrawal of 150 debits the register's account by 150, then
                            // credits 150 to the treasury account, with debit 0, under the
                            // treasury's cost centre.
                            if (SangriaComTesouraria(em, sangria, centroCustoId, out double? caixaContaTesouraria, out double? centroCustoTesouraria)) {
                                vendaPagamentoDebito.MakeUnloaded();
                                vendaPagamentoDebito.SetEntityId(null);
                                vendaPagamentoDebito.CaixaConta = caixaContaTesouraria;
                                vendaPagamentoDebito.ValorCredito = sangria.ValorDebito;
                                vendaPagamentoDebito.ValorDebito = 0;
                                vendaPagamentoDebito.CentroCusto = centroCustoTesouraria;
                                em.Save(vendaPagamentoDebito);
                            }
                        }
                        // Commit happens only after every item, so one failing item leaves none of
                        // the batch booked.
                        em.CommitTransaction();
                    } catch {
                        // Rollback then rethrow, so the outer catch turns the exception into an
                        // error result after the transaction is undone.
                        em.RollbackTransaction();
                        throw;
                    }
                }
                // The caller receives the compressed ids of all received withdrawals, not the
                // entries that were created.
                importarSangriasResult.Result = Compress(idsExportaveis);
                importarSangriasResult.Count = sangrias.Length;
                return importarSangriasResult;
            } catch (Exception ex) {
                return ResultComErro(nameof(ImportarSangrias), ex);
            }
        }
        /// <summary>
        /// Books each received supply as a credit on its register's cash account, always under the
        /// default supply cost centre. Unlike withdrawals, there is no filter by payment kind. The
        /// base result is checked the same way, and ids and Count are reported the same way.
        /// </summary>
        public override WsResult ImportarSuprimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection) {
            try {
                WsResult importarSuprimentosResult = base.ImportarSuprimentos(empresaId, zippedEntitySerializableObjectCollection);
                if (!string.IsNullOrEmpty(importarSuprimentosResult.Erro)) {
                    throw new InvalidOperationException(importarSuprimentosResult.Erro);
                }
                EcfLancamentoNaoFiscalVO[] suprimentos = ((IList<PdvEntity>) importarSuprimentosResult.Result).Cast<EcfLancamentoNaoFiscalVO>().ToArray();
                if (suprimentos.Length == 0) {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }
                List<double> idsExportaveis = new List<double>(suprimentos.Length);
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId)) {
                    try {
                        em.BeginTransaction();
                        double centroCustoSuprimentoId = GetCentroCustoSuprimentoId(em);
                        foreach (EcfLancamentoNaoFiscalVO suprimento in suprimentos) {
                            // As with withdrawals, the id is recorded before the duplicate check,
                            // so skipped supplies are still reported.
                            idsExportaveis.Add(suprimento.Id.Value);
                            double? gestorSuprimentoAberturaId = suprimento.Abertura?.RegistradoraAberturaGestorId;
                            double operacao = suprimento.Operacao?.Id ?? suprimento.NumCOO;
                            // Duplicate check against existing credit entries, keyed like the
                            // withdrawal check but using the credit amount and the default cost
                            // centre.
                            if (ChecarSeLancCaixaContaCreditoExiste(em, suprimento.Registradora.Id, centroCustoSuprimentoId, suprimento.NumCOO, suprimento.DataHora, suprimento.ValorCredito, gestorSuprimentoAberturaId)) {
                                continue;
                            }
                            PdvVendaPagamentoDinheiroVO vendaPagamentoCredito = new PdvVendaPagamentoDinheiroVO {
                                NumeroDocumento = String.Format("Opr No.: {0}", operacao),
                                Data = suprimento.DataHora.Date,
                                Hora = FormaterUtils.FormatTime(suprimento.DataHora),
                                CaixaConta = suprimento.Registradora.Id,
                                CentroCusto = centroCustoSuprimentoId,
                                ValorCredito = suprimento.ValorCredito,
                                Observacoes = suprimento.Observacoes,
                                NumCoo = suprimento.NumCOO,
                                AberturaPdv = gestorSuprimentoAberturaId
                            };
                            EntityUtils.FormatValues(vendaPagamentoCredito, e => e.Observacoes);
                            em.Save(vendaPagamentoCredito);
                            // Treasury counterpart: the reused instance debits the treasury
                            // account with the supplied amount and zeroes the credit. The cost
                            // centre is not reassigned, so it keeps the default supply cost
                            // centre.
                            if (suprimento.Tesouraria != null) {
                                vendaPagamentoCredito.MakeUnloaded();
                                vendaPagamentoCredito.SetEntityId(null);
                                vendaPagamentoCredito.CaixaConta = suprimento.Tesouraria.Id;
                                vendaPagamentoCredito.ValorDebito = suprimento.ValorCredito;
                                vendaPagamentoCredito.ValorCredito = 0;
                                em.Save(vendaPagamentoCredito);
                            }
                        }
                        em.CommitTransaction();
                    } catch {
                        em.RollbackTransaction();
                        throw;
                    }
                }
                importarSuprimentosResult.Result = Compress(idsExportaveis);
                importarSuprimentosResult.Count = suprimentos.Length;
                return importarSuprimentosResult;
            } catch (Exception ex) {
                return ResultComErro(nameof(ImportarSuprimentos), ex);
            }
        }
        /// <summary>
        /// Registers a point-of-sale register opening in the management system and returns the
        /// opening's id with Count 1. The base call sits outside the try, so an exception it throws
        /// propagates instead of becoming an error result.
        /// </summary>
        public override WsResult ImportarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection) {
            WsResult importarAberturaRegistradoraResult = base.ImportarAberturaRegistradora(empresaId, zippedEntitySerializableObjectCollection);
            try {
                if (!string.IsNullOrEmpty(importarAberturaRegistradoraResult.Erro)) {
                    throw new InvalidOperationException(importarAberturaRegistradoraResult.Erro);
                }
                IList<PdvEntity> objetosRecebidos = (IList<PdvEntity>) importarAberturaRegistradoraResult.Result;
                FinanceiroRegistradoraAberturaVO aberturaRegistradora = new FinanceiroRegistradoraAberturaVO();
                HashSet<AbastecimentoEncerranteLeituraInicialVO> encerrantes = new HashSet<AbastecimentoEncerranteLeituraInicialVO>();
                // The payload mixes an opening with initial meter readings. If several openings
                // arrive the last one wins, and the HashSet drops readings that compare equal.
                foreach (PdvEntity pdv in objetosRecebidos) {
                    FinanceiroRegistradoraAberturaVO registradoraAbertura = pdv as FinanceiroRegistradoraAberturaVO;
                    if (null != registradoraAbertura) {
                        aberturaRegistradora = registradoraAbertura;
                        continue;
                    }
                    AbastecimentoEncerranteLeituraInicialVO encerrante = pdv as AbastecimentoEncerranteLeituraInicialVO;
                    if (null != encerrante) {
                        encerrantes.Add(encerrante);
                    }
                }

                // If no opening object arrived, the empty placeholder created above is what gets
                // validated here.
                double? registradoraId = aberturaRegistradora.Registradora?.Id;
                if (!registradoraId.HasValue) {
                    throw new InvalidOperationException("Abertura com registradora inválida.");
                }
                double? operadorId = aberturaRegistradora.Operador?.Id;
                if (!operadorId.HasValue) {
                    throw new InvalidOperationException("Abertura com operador inválido.");
                }
                using (IEntityManager em = SafeEntityUtils.CreateEntityManager(empresaId)) {
                    try {
                        em.BeginTransaction();
                        // This preference is passed to the lookup of an open session. It also
                        // decides whether an existing session must match the incoming data.
                        bool validarAberturaRegistradora = Config.Preferences.IsValidarAberturaRegistradora;

                        //Checar e salvar abertura da registradora
                        Safe.Domain.Entities.Operacao.Registradora.RegistradoraAberturaPdvVO registradoraAberturaSafe = SafeIntegratorBusiness.GetRegistradoraAberturaNaoEncerradaPorRegistradora(em, registradoraId.Value, operadorId.Value, validarAberturaRegistradora, null);
                        // With no open session found, the opening, its shift and its meter
                        // readings are all created. With one found, nothing is saved and its id is
                        // returned.
                        if(null == registradoraAberturaSafe) {
                            //Abertura
                            registradoraAberturaSafe = new Safe.Domain.Entities.Operacao.Registradora.RegistradoraAberturaPdvVO();
                            registradoraAberturaSafe.RegistradoraId = registradoraId.Value;
                            registradoraAberturaSafe.OperadorId = operadorId.Value;
                            registradoraAberturaSafe.SaldoInicial = aberturaRegistradora.SaldoInicial;
                            registradoraAberturaSafe.DataHoraAbertura = aberturaRegistradora.DataHoraAbertura;
                            registradoraAberturaSafe.Encerrada = false;
                            registradoraAberturaSafe.IpAbertura = aberturaRegistradora.IpAbertura;
                            registradoraAberturaSafe.NomePcAbertura = aberturaRegistradora.NomePcAbertura;
                            // Only the listed properties are persisted for the new opening.
                            em.Save(registradoraAberturaSafe, () => registradoraAberturaSafe.Id,
                                                              () => registradoraAberturaSafe.RegistradoraId,
                                                              () => registradoraAberturaSafe.OperadorId,
                                                              () => registradoraAberturaSafe.SaldoInicial,
                                                              () => registradoraAberturaSafe.DataHoraAbertura,
                                                              () => registradoraAberturaSafe.Encerrada,
                                                              () => registradoraAberturaSafe.IpAbertura,
                                                              () => registradoraAberturaSafe.NomePcAbertura);

                            //Checar e salvar turno
                            Safe.Domain.Entities.Operacao.Turno.TurnoVO turnoSafe = SafeIntegratorBusiness.GetTurno(em, registradoraAberturaSafe, null);
                            if(null != turnoSafe) {
                                throw new InvalidOperationException(string.Format("Duplicidade '{0}' de Turno no Sistema Gestor.", turnoSafe.Id));
                            }
                            turnoSafe = new Safe.Domain.Entities.Operacao.Turno.TurnoVO();
                            // Relies on the Save above having set Id; Value throws if it is still
                            // null.
                            turnoSafe.AberturaPdv = registradoraAberturaSafe.Id.Value;
                            turnoSafe.DataA = aberturaRegistradora.DataHoraAbertura.Date;
                            // Time is kept as hours and minutes only, e.g. 07:05:59 becomes
                            // "07:05".
                            turnoSafe.HoraA = aberturaRegistradora.DataHoraAbertura.ToString("HH:mm");
                            turnoSafe.UsuarioA = GetUsuarioNome(em, operadorId.Value);
                            turnoSafe.SaldoI = aberturaRegistradora.SaldoInicial;
                            turnoSafe.Situacao = "A";
                            turnoSafe.Caixa = registradoraId.Value;
                            em.Save(turnoSafe, () => turnoSafe.Id,
                                               () => turnoSafe.AberturaPdv,
                                               () => turnoSafe.DataA,
                                               () => turnoSafe.HoraA,
                                               () => turnoSafe.UsuarioA,
                                               () => turnoSafe.SaldoI,
                                               () => turnoSafe.Situacao,
                                               () => turnoSafe.Caixa);

                            //Salvar Encerrante da Abertura da Registradora
                            foreach (AbastecimentoEncerranteLeituraInicialVO abastecimentoEncerranteLeituraInicialVo in encerrantes) {
                                Safe.Domain.Entities.Cadastro.Abastecimento.AbastecimentoBicoVO bicoVo = GetBombaBico(em, abastecimentoEncerranteLeituraInicialVo.Bico.Id, abastecimentoEncerranteLeituraInicialVo.Bico.Bico);
                                // A nozzle without a product, or with product 0, aborts the
                                // import. The message shows 0 when the product is missing.
                                if (!bicoVo.ProdutoId.HasValue || 0 == bicoVo.ProdutoId.Value) {
                                    throw new InvalidOperationException(string.Format("Produto '{0}' inválido no Sistema Gestor.", bicoVo.ProdutoId.GetValueOrDefault()));
                                }
                                Safe.Domain.Entities.Operacao.Abastecimento.EncerranteLeituraInicialBicoPdvVO encerranteLeituraInicialBicoSafe = new Safe.Domain.Entities.Operacao.Abastecimento.EncerranteLeituraInicialBicoPdvVO();
                                encerranteLeituraInicialBicoSafe.BicoId = bicoVo.Id.ToDouble();
                                encerranteLeituraInicialBicoSafe.ProdutoId = bicoVo.ProdutoId.ToDouble();
                                encerranteLeituraInicialBicoSafe.RegistradoraAberturaId = registradoraAberturaSafe.Id.ToDouble();
                                encerranteLeituraInicialBicoSafe.Encerrante = abastecimentoEncerranteLeituraInicialVo.Encerrante;
                                // Only the date part of the reading's timestamp is stored.
                                encerranteLeituraInicialBicoSafe.Data = abastecimentoEncerranteLeituraInicialVo.DataHora.Date;
                                em.Save(encerranteLeituraInicialBicoSafe);
                            }
                        } else if(validarAberturaRegistradora) {
                            string dataHoraAberturaRegistradoraPdvFormatada = FormaterUtils.FormatDate(aberturaRegistradora.DataHoraAbertura);
                            string horaAberturaRegistradoraPdvFormatada = FormaterUtils.FormatTime(aberturaRegistradora.DataHoraAbertura);
                            bool compativelAberturaRegistradoraSafe = FormaterUtils.FormatDate(registradoraAberturaSafe.DataHoraAbertura) == dataHoraAberturaRegistradoraPdvFormatada 
                                                                   && FormaterUtils.FormatTime(registradoraAberturaSafe.DataHoraAbertura) == horaAberturaRegistradoraPdvFormatada 
                                                                   && registradoraAberturaSafe.SaldoInicial == aberturaRegistradora.SaldoInicial
                                                                   && registradoraAberturaSafe.IpAbertura == aberturaRegistradora.IpAbertura;
                            if (!compativelAberturaRegistradoraSafe) {
                                string mensagemErro = GetExcecaoRegistradoraComAberturaNaoEncerrada(registradoraAberturaSafe);
                                throw new InvalidOperationException(mensagemErro);
                            }
                        }
                        // Result and Count are set only after the commit succeeds; on failure, the
                        // error result returned below replaces them.
                        em.CommitTransaction();
                        importarAberturaRegistradoraResult.Result = registradoraAberturaSafe.Id;
                        importarAberturaRegistradoraResult.Count = 1;
                    } catch {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            } catch (Exception ex) {
                return ResultComErro(nameof(ImportarAberturaRegistradora), ex);
            }
            // Reached only on success, when Result holds the opening id rather than the unpacked
            // entities.
            return importarAberturaRegistradoraResult;
        }
        #endregion
    }
}
