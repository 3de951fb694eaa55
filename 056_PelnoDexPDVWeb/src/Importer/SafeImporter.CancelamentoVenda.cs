/*
 * Cancels a sale in the Safe back-office database to match a sale cancelled on the PDV. It marks
 * the sale header cancelled with zeroed totals and flags its items cancelled. It removes or
 * reopens the fuel-dispensing rows linked to the sale. It updates the Safe own-issued fiscal note
 * according to the NF-e cancellation protocol or the note's current state, then deletes the sale's
 * payment, credit and consumer-identification rows. The short overloads of CancelarVenda and
 * CancelarOs read the register opening id, user and reason from the PDV sale and pass them to the
 * full overloads, which do all writes through the one IEntityManager they receive.
 */
using Veltatec.Api.Client;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Integrator.Lib;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Util.Utils;
using Newtonsoft.Json;
using PelnoDex.Business;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Web.IntegratorBusiness;
using Safe.Business;
using Safe.Data;
using Safe.Domain.Entities.Operacao.Abastecimento;
using Safe.Domain.Entities.Operacao.Estoque;
using Safe.Domain.Entities.Operacao.NFe;
using Safe.Domain.Entities.Operacao.OS;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using AbastecimentoVO = Safe.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO;
using CRCreditoVO = Safe.Domain.Entities.Operacao.ContasReceber.CRCreditoVO;
using NfeVO = PelnoDex.PDV.Domain.Entities.Operacao.NFe.NfeVO;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        #region CancelarVenda Methods
        /// <summary>
        /// Reads MotivoCancelamento from vendaPdv without a null check, so this overload needs a
        /// PDV sale, unlike the full overload below.
        /// </summary>
        private void CancelarVenda(IEntityManager em, PdvVendaVO vendaSafe, VendaVO vendaPdv, NfeVO nfePdv)
        {
            double? aberturaId = GetRegistradoraAberturaId(vendaPdv);
            string usuario = SafeIntegratorBusiness.GetUsuarioCancelamentoVenda(em, vendaPdv);
            string motivo = vendaPdv.MotivoCancelamento;
            CancelarVenda(em, vendaSafe, vendaPdv, nfePdv, usuario, aberturaId, motivo);
        }

        /// <summary>
        /// vendaPdv and nfePdv may be null here: vendaPdv is only read through ?. or inside a null
        /// check, and nfePdv is tested before use.
        /// </summary>
        private void CancelarVenda(IEntityManager em, PdvVendaVO vendaSafe, VendaVO vendaPdv, NfeVO nfePdv, string usuario, double? aberturaId, string motivo)
        {
            // vendaSafe.Id must hold a value; .Value throws InvalidOperationException on a sale
            // that has no id.
            double vendaSafeId = vendaSafe.Id.Value;
            // ScanntechEstado becomes 2 whenever it was set and stays null when it was not; the
            // next line tests the stored state, so a sale already sent (3) gets
            // ScanntechEstadoCancelamento 1.
            int? scanntechEstado = vendaSafe.ScanntechEstado == null ? (int?)null : 2;
            int? scanntechEstadoCancelamento = vendaSafe.ScanntechEstado == 3 ? 1 : (int?)null;
            // Falls back to the current time when there is no PDV sale or it has no cancellation
            // timestamp; only the date part is stored on the sale.
            DateTime dataCancelada = vendaPdv?.DataHoraCancelamento ?? DateTime.Now;

            // Copies the total before ValorTotal is zeroed a few lines below; reversing the order
            // would store zero. With a PDV sale present, this value is overwritten by the PDV
            // total.
            vendaSafe.ValorTotalCancelada = vendaSafe.ValorTotal;
            vendaSafe.PreVenda = false;
            vendaSafe.Fechada = true;
            vendaSafe.Cancelada = true;
            vendaSafe.TipoVenda = "CN";
            vendaSafe.ValorTotal = decimal.Zero;
            vendaSafe.DescontoValor = decimal.Zero;
            vendaSafe.AcrescimoValor = decimal.Zero;
            vendaSafe.EntradaValor = decimal.Zero;
            vendaSafe.DataCancelada = dataCancelada.Date;
            vendaSafe.Usuario = usuario;
            vendaSafe.AberturaPdv = aberturaId;
            vendaSafe.ScanntechEstado = scanntechEstado;
            vendaSafe.ScanntechEstadoCancelamento = scanntechEstadoCancelamento;
            vendaSafe.Observacoes = FormatMotivoCancelamento(motivo, vendaSafe.Observacoes);
            if (vendaPdv != null)
            {
                // Registradora is dereferenced without a check, so a PDV sale passed in must carry
                // its register.
                vendaSafe.CaixaConta = vendaPdv.Registradora.Id;
                vendaSafe.Proposta = Convert.ToString(vendaPdv.Id);
                vendaSafe.PalmPedido = FormatPedidoIdOrigemPdv(vendaPdv);
                vendaSafe.ValorTotalCancelada = vendaPdv.ValorTotal;
            }

            // Each property assigned above appears in this list and nothing else does, so a new
            // assignment to vendaSafe must also be added here to be saved.
            em.Save(vendaSafe, new[]
            {
                (Expression<Func<object>>)(() => vendaSafe.PreVenda),
                (Expression<Func<object>>)(() => vendaSafe.Fechada),
                (Expression<Func<object>>)(() => vendaSafe.Cancelada),
                (Expression<Func<object>>)(() => vendaSafe.TipoVenda),
                (Expression<Func<object>>)(() => vendaSafe.ValorTotal),
                (Expression<Func<object>>)(() => vendaSafe.DescontoValor),
                (Expression<Func<object>>)(() => vendaSafe.AcrescimoValor),
                (Expression<Func<object>>)(() => vendaSafe.EntradaValor),
                (Expression<Func<object>>)(() => vendaSafe.DataCancelada),
                (Expression<Func<object>>)(() => vendaSafe.Usuario),
                (Expression<Func<object>>)(() => vendaSafe.AberturaPdv),
                (Expression<Func<object>>)(() => vendaSafe.ScanntechEstado),
                (Expression<Func<object>>)(() => vendaSafe.ScanntechEstadoCancelamento),
                (Expression<Func<object>>)(() => vendaSafe.CaixaConta),
                (Expression<Func<object>>)(() => vendaSafe.Proposta),
                (Expression<Func<object>>)(() => vendaSafe.PalmPedido),
                (Expression<Func<object>>)(() => vendaSafe.Observacoes),
                (Expression<Func<object>>)(() => vendaSafe.ValorTotalCancelada)
            });

            // The blank item object only supplies the SET values; the WHERE clause makes this one
            // bulk update over every item of the sale. Items get today's date, not dataCancelada.
            PdvVendaItemVO vendaItemSafeVO = new PdvVendaItemVO();
            vendaItemSafeVO.Cancelada = true;
            vendaItemSafeVO.DataCancelada = DateTime.Now.Date;
            UpdateCommand vendaItemSafeCmd = UpdateCommand.Update(em, vendaItemSafeVO)
            .Set(() => vendaItemSafeVO.Cancelada, () => vendaItemSafeVO.DataCancelada)
            .Where(() => vendaItemSafeVO.Venda == vendaSafeId);
            vendaItemSafeCmd.Execute();

            // Deletes the dispensing rows of this sale that came from the PDV (IsPdv true). It
            // runs before the update below, so those rows are removed rather than reopened.
            AbastecimentoVO abastecimentoSafeVO = new AbastecimentoVO();
            em.Delete(abastecimentoSafeVO, DetachedCriteria.New(() => abastecimentoSafeVO.VendaId == vendaSafeId, () => abastecimentoSafeVO.IsPdv == true));

            // Any dispensing rows still linked to the sale are unlinked and returned to the open
            // state, with their closing date and time cleared.
            abastecimentoSafeVO = new AbastecimentoVO();
            abastecimentoSafeVO.VendaId = null;
            abastecimentoSafeVO.Fechado = false;
            abastecimentoSafeVO.DataFechado = null;
            abastecimentoSafeVO.HoraFechado = null;
            UpdateCommand abastecimentoSafeCmd = UpdateCommand.Update(em, abastecimentoSafeVO)
            .Set(() => abastecimentoSafeVO.VendaId, () => abastecimentoSafeVO.Fechado, () => abastecimentoSafeVO.DataFechado, () => abastecimentoSafeVO.HoraFechado)
            .Where(() => abastecimentoSafeVO.VendaId == vendaSafeId);
            abastecimentoSafeCmd.Execute();

            // A non-empty cancellation protocol means the PDV NF-e cancellation was registered, so
            // the Safe note is updated to match it. Without one, the else branch decides from the
            // Safe note's own state.
            if (nfePdv != null && !string.IsNullOrEmpty(nfePdv.NumeroProtocoloCancelamento))
            {
                SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropria(em, nfePdv.Modelo, nfePdv.Serie.ToDouble(), nfePdv.NumeroNf.ToDouble());

                //ATUALIZAR CASO EXISTA NO SAFE
                if (notaFiscalPropriaSafe != null)
                {
                    // Reuses scanntechEstado to hold the NF-e status. The sale was already saved
                    // above, so this does not change the sale's ScanntechEstado.
                    scanntechEstado = nfePdv.Status;

                    // A null status becomes 101, which is paired with the default reason text on
                    // the next line.
                    string cStat = FormaterUtils.FormatInteger(scanntechEstado.GetValueOrDefault(101));
                    string motivoCancelamento = nfePdv.Motivo ?? "Cancelamento de NF-e homologado";

                    // Takes the event date and time from the cancellation XML, else the current
                    // time. This reassignment comes after the sale was saved, so the sale keeps
                    // the date chosen earlier.
                    dataCancelada = NFeUtils.GetDataHoraEventoFromXml(nfePdv.XmlProcessoCancelamentoNFe) ?? DateTime.Now;

                    notaFiscalPropriaSafe.Estado = 5;
                    notaFiscalPropriaSafe.Cancelada = true;
                    notaFiscalPropriaSafe.NFeCancelada = true;
                    notaFiscalPropriaSafe.CodigoStatus = cStat;
                    // Produces "<date> - <cStat> - <reason>". For example, with no status and no
                    // reason it gives the event date, then "101", then "Cancelamento de NF-e
                    // homologado".
                    notaFiscalPropriaSafe.Motivo = string.Format("{0} - {1} - {2}", dataCancelada, cStat, motivoCancelamento);
                    notaFiscalPropriaSafe.NFeProtocoloCancelamento = nfePdv.NumeroProtocoloCancelamento;
                    notaFiscalPropriaSafe.NFeXMLCancelamento = nfePdv.XmlProcessoCancelamentoNFe;
                    // NumeroNFimp is reset to 0 in each of the three paths that update the note.
                    notaFiscalPropriaSafe.NumeroNFimp = 0;

                    em.Save(notaFiscalPropriaSafe, new[]
                    {
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.Estado),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.Cancelada),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NFeCancelada),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.CodigoStatus),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.Motivo),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NFeProtocoloCancelamento),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NFeXMLCancelamento),
                        (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NumeroNFimp)
                    });
                }
            }

            else
            {
                // Looks the note up by model, series and number from the PDV sale when all three
                // are present. Otherwise it falls back to the note linked to the Safe sale id.
                SafeNotaFiscalPropriaVO notaFiscalPropriaSafe = null;

                if (vendaPdv != null && !string.IsNullOrEmpty(vendaPdv.Modelo) && !string.IsNullOrEmpty(vendaPdv.Serie) && vendaPdv.NumeroNf != null)
                {
                    notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropria(em, vendaPdv.Modelo, vendaPdv.Serie.ToDouble(), vendaPdv.NumeroNf.ToDouble());
                }
                else
                {
                    notaFiscalPropriaSafe = SafeIntegratorBusiness.GetNotaFiscalPropriaByVendaId(em, vendaSafeId);
                }

                // A missing note or one with a null Estado is left alone, and the cancellation
                // goes on.
                if (notaFiscalPropriaSafe?.Estado != null)
                {
                    // Runs before any note field is changed in this branch.
                    ChecarSePodeCancelarNotaFiscalPropria(notaFiscalPropriaSafe);

                    // Notes not yet authorized (not issued, sent, generated or failed
                    // authorization) are set to Estado 1 and flagged NFeInutilizada.
                    NFeEstado? estado = GetEstadoNFe(notaFiscalPropriaSafe.Estado);
                    //CANCELA PARA VENDAS COM NF AINDA NÃO AUTORIZDA
                    if (estado.In(NFeEstado.NaoEmitida, NFeEstado.Enviada, NFeEstado.Gerado, NFeEstado.ErroAutorizacao, NFeEstado.Enviada))
                    {
                        notaFiscalPropriaSafe.Estado = 1;
                        notaFiscalPropriaSafe.NFeInutilizada = true;
                        notaFiscalPropriaSafe.NumeroNFimp = 0;
                        em.Save(notaFiscalPropriaSafe, new[] {
                            (Expression<Func<object>>)(() => notaFiscalPropriaSafe.Estado),
                            (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NFeInutilizada),
                            (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NumeroNFimp)
                        });
                    }
                    //CANCELA PARA AS VENDAS COM NF CANCELADA
                    else if (estado == NFeEstado.Cancelada)
                    {
                        // A note already in the Cancelada state only gets its cancellation flags
                        // and NumeroNFimp set.
                        notaFiscalPropriaSafe.NFeCancelada = true;
                        notaFiscalPropriaSafe.Cancelada = true;
                        notaFiscalPropriaSafe.NumeroNFimp = 0;
                        em.Save(notaFiscalPropriaSafe, new[] {
                            (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NFeCancelada),
                            (Expression<Func<object>>)(() => notaFiscalPropriaSafe.Cancelada),
                            (Expression<Func<object>>)(() => notaFiscalPropriaSafe.NumeroNFimp)
                        });
                    }
                    //NÃO EXECUTA ESTA AÇÃO QUANDO A VENDA TENHA NF AUTORIZADA.
                    else if (estado.IsNotIn(NFeEstado.Autorizada, NFeEstado.Denegada))
                    {
                        // The exception is raised after the sale and dispensing rows were already
                        // written through em; the payment deletions below are not reached.
                        throw new InvalidOperationException(string.Format("Contém uma NF-e modelo {0} série {1} número {2} '{3}' no Sistema Gestor.",
                            notaFiscalPropriaSafe.Modelo, notaFiscalPropriaSafe.Serie, notaFiscalPropriaSafe.NumeroNF, EnumUtils.Description(estado)));
                    }
                }
            }

            // Removes the sale's cash-drawer entries, then its general, card, term and cheque
            // payment rows, its receivable credits and its consumer-identification row, each
            // matched by the Safe sale id.
            PdvVendaPagamentoDinheiroVO lacamentoCaixaContaSafeVO = new PdvVendaPagamentoDinheiroVO();
            em.Delete(lacamentoCaixaContaSafeVO, DetachedCriteria.New(() => lacamentoCaixaContaSafeVO.Venda == vendaSafeId));

            PdvVendaPagamentoVO vendaPagamentoSafeVO = new PdvVendaPagamentoVO();
            em.Delete(vendaPagamentoSafeVO, DetachedCriteria.New(() => vendaPagamentoSafeVO.Venda == vendaSafeId));

            PdvVendaPagamentoCartaoVO vendaPagamentoCartaoSafeVO = new PdvVendaPagamentoCartaoVO();
            em.Delete(vendaPagamentoCartaoSafeVO, DetachedCriteria.New(() => vendaPagamentoCartaoSafeVO.Venda == vendaSafeId));

            PdvVendaPagamentoPrazoVO vendaPagamentoPrazoSafeVO = new PdvVendaPagamentoPrazoVO();
            em.Delete(vendaPagamentoPrazoSafeVO, DetachedCriteria.New(() => vendaPagamentoPrazoSafeVO.Venda == vendaSafeId));

            PdvVendaPagamentoChequeVO vendaPagamentoChequeSafeVO = new PdvVendaPagamentoChequeVO();
            em.Delete(vendaPagamentoChequeSafeVO, DetachedCriteria.New(() => vendaPagamentoChequeSafeVO.Venda == vendaSafeId));

            CRCreditoVO crCreditoSafeVO = new CRCreditoVO();
            em.Delete(crCreditoSafeVO, DetachedCriteria.New(() => crCreditoSafeVO.Venda == vendaSafeId));

            VendaEcfVO identificaConsumidorSafeVO = new VendaEcfVO();
            em.Delete(identificaConsumidorSafeVO, DetachedCriteria.New(() => identificaConsumidorSafeVO.Venda == vendaSafeId));
        }

        /// <summary>
        /// Works like the sale overload above, with no user lookup. It also reads
        /// vendaPdv.MotivoCancelamento directly, so it needs a non-null PDV sale.
        /// </summary>
        private void CancelarOs(IEntityManager em, PdvOsVO osSafe, VendaVO vendaPdv, NfeVO nfePdv)
        {
            double? aberturaId = GetRegistradoraAberturaId(vendaPdv);
            string motivo = vendaPdv.MotivoCancelamento;
            CancelarOs(em, osSafe, vendaPdv, nfePdv, aberturaId, motivo);
        }
        #endregion
    }
}
