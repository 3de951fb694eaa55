/*
 * Cancels a service order and clears the rows tied to a point-of-sale sale or service order in the
 * back-office database, all through the IEntityManager the caller passes in. CancelarOs updates
 * the order, deals with its own invoice, then deletes the order's payment and credit rows.
 * ExcluirTabelasVendaReferencia and ExcluirTabelasOsReferencia both start with
 * ExcluirTabelasDeNotasFiscaisProprias, which resets or voids matching outgoing invoices and
 * deletes their items. They then delete sale or order rows, mostly only when the point-of-sale
 * sale is cancelled. The Checar methods at the end pass duplicate checks straight to
 * SafeIntegratorBusiness.
 */
using Veltatec.Api.Client;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Util.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Web.Helpers;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Safe.Domain.Entities;
using Safe.Domain.Entities.Cadastro;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Operacao.ContasReceber;
using Safe.Domain.Entities.Operacao.Financeiro;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Linq.Expressions;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;


namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// Cancels a service order in the back office and deals with its electronic invoice. There
        /// are two paths. If the point-of-sale invoice carries a cancellation protocol, the
        /// back-office invoice is marked cancelled with that protocol and XML. Otherwise the
        /// back-office invoice is either voided, confirmed as cancelled, left as it is when denied,
        /// or causes a throw. Payment and credit rows linked to the order are deleted last, so a
        /// throw above leaves them in place.
        /// </summary>
        private void CancelarOs(IEntityManager em, PdvOsVO osSafe, VendaVO vendaPdv, NfeVO nfePdv, double? aberturaId, string motivo)
        {
            // Cancelar OS
            var osSafeId = (double)osSafe.Id;
            // The order is closed, flagged cancelled and zeroed, then tied to the given opening
            // and register; aberturaId may be null and is stored as is.
            osSafe.PreVenda = false;
            osSafe.Fechada = true;
            osSafe.Cancelada = true;
            osSafe.Situacao = "C";
            osSafe.Total = 0;
            osSafe.AberturaPdv = aberturaId;
            osSafe.CaixaConta = vendaPdv.Registradora.Id;
            // The reason and the current notes go to FormatMotivoCancelamento, and its result
            // replaces the notes.
            osSafe.Observacoes = FormatMotivoCancelamento(motivo, osSafe.Observacoes);


            // Only these eight properties are named in the save; other columns of the order are
            // not listed.
            em.Save(osSafe, () => osSafe.PreVenda,
                             () => osSafe.Fechada,
                             () => osSafe.Cancelada,
                             () => osSafe.Situacao,
                             () => osSafe.Total,
                             () => osSafe.AberturaPdv,
                             () => osSafe.CaixaConta,
                             () => osSafe.Observacoes);

            // Cancelar NF-e
            if (nfePdv != null && !nfePdv.NumeroProtocoloCancelamento.IsEmpty())
            {
                // Series and number are text on the point-of-sale side and are converted to double
                // to match the back-office keys. If no invoice is found, the invoice is left alone
                // but the payment deletes below still run.
                var notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropria(em, nfePdv.Modelo, nfePdv.Serie.ToDouble(), nfePdv.NumeroNf.ToDouble());
                if (notaFiscalPropriaSafe != null)
                {
                    // Status falls back to 101 when the point-of-sale invoice has none, paired
                    // with the default text on the next line.
                    var statusCancelamento = FormaterUtils.FormatInteger(nfePdv.Status ?? 101);
                    var motivoCancelamento = nfePdv.Motivo ?? "Cancelamento de NF-e homologado";
                    // The event time is read from the cancellation XML, with the current time as
                    // fallback.
                    var dataHoraCancelamento = Veltatec.NFe.Util.Utils.NFeUtils.GetDataHoraEventoFromXml(nfePdv.XmlProcessoCancelamentoNFe) ?? DateTime.Now;

                    notaFiscalPropriaSafe.Estado = (int)NFeEstado.Cancelada;
                    notaFiscalPropriaSafe.Cancelada = true;
                    notaFiscalPropriaSafe.NFeCancelada = true;
                    notaFiscalPropriaSafe.CodigoStatus = statusCancelamento;
                    // For example, with no status or reason on the point-of-sale side, Motivo
                    // becomes "<event time> - 101 - Cancelamento de NF-e homologado".
                    notaFiscalPropriaSafe.Motivo = $"{dataHoraCancelamento} - {statusCancelamento} - {motivoCancelamento}";
                    notaFiscalPropriaSafe.NFeProtocoloCancelamento = nfePdv.NumeroProtocoloCancelamento;
                    notaFiscalPropriaSafe.NFeXMLCancelamento = nfePdv.XmlProcessoCancelamentoNFe;
                    // NumeroNFimp is set to 0.0 on every path in this method that writes the
                    // invoice.
                    notaFiscalPropriaSafe.NumeroNFimp = 0.0;

                    em.Save(notaFiscalPropriaSafe, () => notaFiscalPropriaSafe.Estado,
                                                () => notaFiscalPropriaSafe.Cancelada,
                                                () => notaFiscalPropriaSafe.NFeCancelada,
                                                () => notaFiscalPropriaSafe.CodigoStatus,
                                                () => notaFiscalPropriaSafe.Motivo,
                                                () => notaFiscalPropriaSafe.NFeProtocoloCancelamento,
                                                () => notaFiscalPropriaSafe.NFeXMLCancelamento,
                                                () => notaFiscalPropriaSafe.NumeroNFimp);
                }
            }
            else
            {
                // With no cancellation protocol, the invoice is found by the sale's model, series
                // and number when all three are present. Otherwise it is found by the order id.
                // For example, Modelo "65" with an empty Serie falls back to the order id lookup.
                SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = null;
                if (!string.IsNullOrEmpty(vendaPdv.Modelo) && !string.IsNullOrEmpty(vendaPdv.Serie) && vendaPdv.NumeroNf.HasValue)
                {
                    notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropria(em, vendaPdv.Modelo, vendaPdv.Serie.ToDouble(), vendaPdv.NumeroNf.ToDouble());
                }
                else
                {
                    notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaByOsId(em, osSafeId);
                }
                // A missing invoice, or one with a null Estado, skips all invoice handling and
                // goes straight to the deletes.
                if (notaFiscalPropriaSafe?.Estado != null)
                {
                    // This check runs before the state is read and before any write to the
                    // invoice.
                    ChecarSePodeCancelarNotaFiscalPropria(notaFiscalPropriaSafe);

                    var estado = GetEstadoNFe(notaFiscalPropriaSafe.Estado);
                    // These states get voided. A denied invoice keeps its state: the IsNotIn check
                    // below lets it through.
                    if (estado.In(NFeEstado.NaoEmitida, NFeEstado.Gerado, NFeEstado.Gerado, NFeEstado.Enviada))
                    {
                        // The invoice is marked voided: Estado is set to Inutilizada and the
                        // voided flag is set.
                        notaFiscalPropriaSafe.Estado = (int)NFeEstado.Inutilizada;
                        notaFiscalPropriaSafe.NFeInutilizada = true;
                        notaFiscalPropriaSafe.NumeroNFimp = 0.0;

                        em.Save(notaFiscalPropriaSafe, () => notaFiscalPropriaSafe.Estado,
                                                     () => notaFiscalPropriaSafe.NFeInutilizada,
                                                     () => notaFiscalPropriaSafe.NumeroNFimp);
                    }
                    else if (estado == NFeEstado.Cancelada)
                    {
                        // An invoice already in the cancelled state keeps its Estado; only the two
                        // cancel flags and NumeroNFimp are written.
                        notaFiscalPropriaSafe.NFeCancelada = true;
                        notaFiscalPropriaSafe.Cancelada = true;
                        notaFiscalPropriaSafe.NumeroNFimp = 0.0;

                        em.Save(notaFiscalPropriaSafe, () => notaFiscalPropriaSafe.NFeCancelada,
                                                     () => notaFiscalPropriaSafe.Cancelada,
                                                     () => notaFiscalPropriaSafe.NumeroNFimp);
                    }
                    else if (estado.IsNotIn(NFeEstado.Enviada, NFeEstado.Denegada))
                    {
                        // Any state not handled above, other than Enviada and Denegada, throws
                        // here. The order save above has already been issued, and the payment and
                        // credit deletes below do not run.
                        throw new InvalidOperationException($"Contém uma NF-e modelo {notaFiscalPropriaSafe.Modelo} série {notaFiscalPropriaSafe.Serie} número {notaFiscalPropriaSafe.NumeroNF} '{estado.Description()}' no Sistema Gestor.");
                    }
                }
            }

            // Excluir lancamentocaixaconta
            var lacamentoCaixaContaSafeVO = new PdvVendaPagamentoDinheiroVO();
            // These deletes match only the OS column. ExcluirTabelasOsReferencia also matches
            // CodPix for cash rows.
            em.Delete(lacamentoCaixaContaSafeVO, DetachedCriteria.New(() => lacamentoCaixaContaSafeVO.OS == osSafeId));

            // Excluir vendapagamentocartao
            var vendaPagamentoCartaoSafeVO = new PdvVendaPagamentoCartaoVO();
            em.Delete(vendaPagamentoCartaoSafeVO, DetachedCriteria.New(() => vendaPagamentoCartaoSafeVO.OS == osSafeId));

            // Excluir vendapagamentoprazo
            var vendaPagamentoPrazoSafeVO = new PdvVendaPagamentoPrazoVO();
            em.Delete(vendaPagamentoPrazoSafeVO, DetachedCriteria.New(() => vendaPagamentoPrazoSafeVO.OS == osSafeId));

            // Excluir vendapagamentocheque
            var vendaPagamentoChequeSafeVO = new PdvVendaPagamentoChequeVO();
            em.Delete(vendaPagamentoChequeSafeVO, DetachedCriteria.New(() => vendaPagamentoChequeSafeVO.OS == osSafeId));

            // Excluir crcredito
            var crCreditoSafeVO = new CRCreditoVO();
            em.Delete(crCreditoSafeVO, DetachedCriteria.New(() => crCreditoSafeVO.OS == osSafeId));
        }



        /// <summary>
        /// Only outgoing invoices ("S") whose model, series and number match the sale are handled.
        /// Finished states are skipped. Other invoices are either reset to Estado 0 and deleted, or
        /// set to Estado 1 as voided and kept. In both cases their item rows are deleted.
        /// </summary>
        private void ExcluirTabelasDeNotasFiscaisProprias(IEntityManager em, VendaVO vendaPdv)
        {
            // Only models "55" and "65" with a series and a number are handled; any other sale
            // returns without touching invoices.
            if ((vendaPdv.Modelo == "55" || vendaPdv.Modelo == "65") && !string.IsNullOrEmpty(vendaPdv.Serie) && vendaPdv.NumeroNf.HasValue)
            {
                var notaFiscalPropriaSafeVO = new SafeNotaFiscalPropriaVO();

                // Only these six columns are read. The saves below write back just the fields they
                // name, so the unread columns are not overwritten.
                var notasFiscaisPropriasSafe = em.GetAllArray(notaFiscalPropriaSafeVO, ExpressionList.New(() => notaFiscalPropriaSafeVO.Modelo,
                                                                                         () => notaFiscalPropriaSafeVO.Serie,
                                                                                         () => notaFiscalPropriaSafeVO.NumeroNF,
                                                                                         () => notaFiscalPropriaSafeVO.EntradaSaida,
                                                                                         () => notaFiscalPropriaSafeVO.Estado,
                                                                                         () => notaFiscalPropriaSafeVO.NFeProtocolo),
                                                                            DetachedCriteria.New(() => notaFiscalPropriaSafeVO.Modelo == vendaPdv.Modelo,
                                                                                                  () => notaFiscalPropriaSafeVO.Serie == vendaPdv.Serie.ToDouble(),
                                                                                                  () => notaFiscalPropriaSafeVO.NumeroNF == vendaPdv.NumeroNf,
                                                                                                  () => notaFiscalPropriaSafeVO.EntradaSaida == "S"));

                foreach (var notaFiscalPropriaSafe in notasFiscaisPropriasSafe)
                {
                    var estado = GetEstadoNFe(notaFiscalPropriaSafe.Estado);
                    // Invoices in these states are left as they are, items included.
                    if (estado != null && estado.In(NFeEstado.Inutilizada, NFeEstado.Cancelada, NFeEstado.Denegada, NFeEstado.Enviada, NFeEstado.Gerado))
                    {
                        continue;
                    }

                    // This branch is taken when the state is null or the keys differ from the
                    // sale. Otherwise the else branch resets the invoice. For example, a matching
                    // invoice with Estado NaoEmitida ends with Estado 0, loses its items and is
                    // then deleted.
                    if (estado == null || notaFiscalPropriaSafe.Modelo != vendaPdv.Modelo || notaFiscalPropriaSafe.Serie != vendaPdv.Serie.ToDouble() || notaFiscalPropriaSafe.NumeroNF != vendaPdv.NumeroNf.ToDouble())
                    {
                        // Primeira vez que tá inutilizando (pouquíissimo provável que teve problema quando tentou inutilizar a NF no checkout do PDV) e teve problema na inutilização no integrador (nesse caso o protocolo da inutilização está nulo)
                        if (notaFiscalPropriaSafe.NFeProtocolo.NotEmpty())
                        {
                            // An invoice that already has a protocol is skipped entirely: it is
                            // not saved and its items are kept.
                            continue;
                        }

                        // The invoice is set to 1, flagged voided and has NumeroNFimp zeroed. It
                        // is not deleted below, since only Estado 0 is deleted.
                        notaFiscalPropriaSafe.Estado = 1;
                        notaFiscalPropriaSafe.NumeroNFimp = 0.0;
                        notaFiscalPropriaSafe.NFeInutilizada = true;

                        em.Save(notaFiscalPropriaSafe, () => notaFiscalPropriaSafe.Estado,
                                                     () => notaFiscalPropriaSafe.NumeroNFimp,
                                                     () => notaFiscalPropriaSafe.NFeInutilizada);
                    }
                    else
                    {
                        // Matching invoices are reset to 0, which marks them for deletion after
                        // their items.
                        notaFiscalPropriaSafe.Estado = 0;
                        notaFiscalPropriaSafe.NumeroNFimp = 0.0;

                        em.Save(notaFiscalPropriaSafe, () => notaFiscalPropriaSafe.Estado,
                                                     () => notaFiscalPropriaSafe.NumeroNFimp);
                    }

                    // Items are matched on the invoice's own four key fields, so they are removed
                    // before the invoice row they belong to.
                    var notaFiscalPropriaItemSafeVO = new SafeNotaFiscalPropriaItemVO();
                    em.Delete(notaFiscalPropriaItemSafeVO, DetachedCriteria.New(() => notaFiscalPropriaItemSafeVO.Modelo == notaFiscalPropriaSafe.Modelo,
                                                                                    () => notaFiscalPropriaItemSafeVO.Serie == notaFiscalPropriaSafe.Serie,
                                                                                    () => notaFiscalPropriaItemSafeVO.NumeroNF == notaFiscalPropriaSafe.NumeroNF,
                                                                                    () => notaFiscalPropriaItemSafeVO.EntradaSaida == notaFiscalPropriaSafe.EntradaSaida));

                    // Only invoices reset to 0 in this pass are deleted. Those set to 1 stay as
                    // voided records.
                    if (notaFiscalPropriaSafe.Estado == 0)
                    {
                        em.Delete(notaFiscalPropriaSafe);
                    }
                }
            }
        }

        /// <summary>
        /// Casts the entity's Id to double and passes it to the overload below.
        /// </summary>
        private void ExcluirTabelasVendaReferencia(IEntityManager em, PdvVendaVO vendaSafe, VendaVO vendaPdv)
        {
            ExcluirTabelasVendaReferencia(em, (double)vendaSafe.Id, vendaPdv);
        }
        /// <summary>
        /// Invoices are handled first. Sale items go next, then the consumer identification rows.
        /// The table, order-slip and account rows are deleted only when the point-of-sale sale is
        /// cancelled.
        /// </summary>
        private void ExcluirTabelasVendaReferencia(IEntityManager em, double vendaSafeId, VendaVO vendaPdv)
        {
            // Excluir notafiscalpropria
            ExcluirTabelasDeNotasFiscaisProprias(em, vendaPdv);

            // Items are deleted only for sales without a pre-sale id, so sales that came from a
            // pre-sale keep their items.
            if (!vendaPdv.PreVendaId.HasValue) // Se foi iniciada no PDV, apaga os itens para re-inserí-los
            {
                // Excluir vendaitem
                var vendaItemSafeVO = new PdvVendaItemVO();
                em.Delete(vendaItemSafeVO, DetachedCriteria.New(() => vendaItemSafeVO.Venda == vendaSafeId));
            }

            // Aqui é antes da inserção da pré-venda(no Integrator), por isso exclui a identificaconsumidor relacionada também
            // Excluir identificaconsumidor
            var identificaConsumidorSafeVO = new VendaEcfVO();
            // Consumer identification rows are deleted whether or not the sale is cancelled.
            em.Delete(identificaConsumidorSafeVO, DetachedCriteria.New(() => identificaConsumidorSafeVO.Venda == vendaSafeId));

            // Se veio do atendimento gourmet, não excluiu a mesa/comanda, nem a conta caso já tenha sido excluída
            if (vendaPdv.Estado != VendaEstadoEnum.Cancelada)
            {
                // A sale that is not cancelled stops here, keeping its table, order slip and
                // account.
                return;
            }

            // Only an order-slip sale whose slip is found with Entrega equal to false counts as
            // gourmet. A missing slip or a null Entrega leaves this false, so the deletes below
            // run.
            var isAtendimentoGourmet = false;
            if (vendaPdv.Tipo == VendaTipoEnum.ComandaMesa && vendaPdv.ComandaId.HasValue)
            {
                // Only the Entrega column is loaded for the slip.
                var comandaSafe = new MesaVO(); comandaSafe = SafeIntegratorBusiness.GetComanda(em, vendaPdv.ComandaId.Value,
                                                                                                ExpressionList.New(() => comandaSafe.Entrega));

                isAtendimentoGourmet = comandaSafe?.Entrega == false; // Quando é na identificação vem  como null (* o banco ainda n tinha pronto a ligação de mesa para comanda)
            }

            // Delete mesa
            if (!isAtendimentoGourmet && vendaPdv.ComandaId.HasValue)
            {
                var mesaSafeVO = new MesaVO();
                // Deletes the MesaVO row whose Id equals the sale's ComandaId.
                em.Delete(mesaSafeVO, DetachedCriteria.New(() => mesaSafeVO.Id == vendaPdv.ComandaId));
            }

            // Delete comanda
            if (!isAtendimentoGourmet && vendaPdv.ComandaId.HasValue)
            {
                var mesaSafeVO = new MesaVO();
                em.Delete(mesaSafeVO, DetachedCriteria.New(() => mesaSafeVO.Id == vendaPdv.ComandaId));
            }

            // Delete conta
            if (!isAtendimentoGourmet && vendaPdv.ContaId.HasValue)
            {
                var contaSafeVO = new ContaVO();
                // The account is deleted by ContaId, whether or not a ComandaId is present.
                em.Delete(contaSafeVO, DetachedCriteria.New(() => contaSafeVO.Id == vendaPdv.ContaId));
            }

        }

        /// <summary>
        /// Invoices are handled first. Payment and credit rows are deleted only when the
        /// point-of-sale sale is cancelled. Cash rows also match on CodPix.
        /// </summary>
        private void ExcluirTabelasOsReferencia(IEntityManager em, double osSafeId, VendaVO vendaPdv)
        {
            // Excluir notafiscalpropria
            ExcluirTabelasDeNotasFiscaisProprias(em, vendaPdv);

            if (vendaPdv.Estado != VendaEstadoEnum.Cancelada)
            {
                return;
            }

            // Excluir lancamentocaixaconta
            var lacamentoCaixaContaSafeVO = new PdvVendaPagamentoDinheiroVO();
            // The criteria OR the two conditions. For example, with order id 42, cash rows with OS
            // 42 or CodPix 42 are deleted.
            var lacamentoCaixaContaCriteria = DetachedCriteria.New();
            var lacamentoCaixaContaDisjunction = Restrictions.Disjunction();
            lacamentoCaixaContaDisjunction.Add(() => lacamentoCaixaContaSafeVO.OS == osSafeId);
            lacamentoCaixaContaDisjunction.Add(() => lacamentoCaixaContaSafeVO.CodPix == osSafeId);
            lacamentoCaixaContaCriteria.Conjunction.Add(lacamentoCaixaContaDisjunction);
            em.Delete(lacamentoCaixaContaSafeVO, lacamentoCaixaContaCriteria);

            // Excluir vendapagamentocartao
            var vendaPagamentoCartaoSafeVO = new PdvVendaPagamentoCartaoVO();
            em.Delete(vendaPagamentoCartaoSafeVO, DetachedCriteria.New(() => vendaPagamentoCartaoSafeVO.OS == osSafeId));

            // Excluir vendapagamentoprazo
            var vendaPagamentoPrazoSafeVO = new PdvVendaPagamentoPrazoVO();
            em.Delete(vendaPagamentoPrazoSafeVO, DetachedCriteria.New(() => vendaPagamentoPrazoSafeVO.OS == osSafeId));

            // Excluir vendapagamentocheque
            var vendaPagamentoChequeSafeVO = new PdvVendaPagamentoChequeVO();
            em.Delete(vendaPagamentoChequeSafeVO, DetachedCriteria.New(() => vendaPagamentoChequeSafeVO.OS == osSafeId));

            // Excluir crcredito
            var crCreditoSafeVO = new CRCreditoVO();
            em.Delete(crCreditoSafeVO, DetachedCriteria.New(() => crCreditoSafeVO.OS == osSafeId));
        }

        // Database safe methods
        private bool ChecarSeLancCaixaContaCreditoExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal valorCredito, double? aberturaId)
        {
            // Passes all arguments unchanged to SafeIntegratorBusiness, as do the four checks
            // below. Their matching rules live there, not in this class.
            return SafeIntegratorBusiness.ChecarSeLancCaixaContaCreditoExiste(em, registradoraId, centroCustoId, numCoo, data, valorCredito, aberturaId);
        }
        private bool ChecarSeLancCaixaContaDebitoExiste(IEntityManager em, double registradoraId, double centroCustoId, int numCoo, DateTime data, decimal valorDebito, double? aberturaId)
        {
            return SafeIntegratorBusiness.ChecarSeLancCaixaContaDebitoExiste(em, registradoraId, centroCustoId, numCoo, data, valorDebito, aberturaId);
        }
        private bool ChecarSePagamentoCartaoExiste(IEntityManager em, double registradoraId, string nrDoc, string nrAutorizacao, DateTime vencimento)
        {
            return SafeIntegratorBusiness.ChecarSePagamentoCartaoExiste(em, registradoraId, nrDoc, nrAutorizacao, vencimento);
        }
        private bool ChecarSePagamentoChequeExiste(IEntityManager em, double registradoraId, string numeroCheque, string numeroConta, DateTime vencimento, decimal valor)
        {
            return SafeIntegratorBusiness.ChecarSePagamentoChequeExiste(em, registradoraId, numeroCheque, numeroConta, vencimento, valor);
        }
        private bool ChecarSePagamentoPrazoExiste(IEntityManager em, double registradoraId, string numeroDocumento, double clienteId, DateTime vencimento, decimal valor)
        {
            return SafeIntegratorBusiness.ChecarSePagamentoPrazoExiste(em, registradoraId, numeroDocumento, clienteId, vencimento, valor);
        }
    }
}
