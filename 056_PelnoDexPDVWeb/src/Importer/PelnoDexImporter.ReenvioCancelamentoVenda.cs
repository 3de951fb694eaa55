/*
 * Checks and applies in the management system the PDV's requests to resend or cancel a sale, and
 * adds small helpers for invoices, issue times and errors. Both request handlers read the PDV sale
 * from the compressed payload, find the matching attendance and then its sale, and look at that
 * sale's own invoice before doing anything else. The resend check only reads data, while
 * cancellation opens one transaction around the lookup, the invoice check and the business
 * cancellation. Both report refusals by throwing, and the caller receives a WsResult built from
 * the base deserialization.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Results;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Returns true when the sale may be sent again: the sale must not be imported yet, and
        /// an invoice of its attendance must allow a resend (not voided or cancelled).
        /// </summary>
        private WsResult ChecarSePodeReenviarVendaElretec(int empresaId, byte[] zippedVenda)
        {
            var wsResult = DeserializeSerializableObject(zippedVenda);
            if (!string.IsNullOrEmpty(wsResult.Erro)) throw new InvalidOperationException(wsResult.Erro);

            var vendaPdv = (VendaVO)wsResult.Result;

            ChecharSeVendaEstaImportadaNoSistemaGestor(vendaPdv);

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                var atendimentoElretec = new AtendimentoVO();
                // The empty instance only gives the lambdas a typed target that names the fields
                // to load. The variable is then replaced by the loaded attendance, or by null when
                // none matches.
                atendimentoElretec = GetAtendimento(em, empresaId, vendaPdv, ExpressionList.New(() => atendimentoElretec.Estado));
                if (atendimentoElretec != null)
                {
                    var vendaElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO();
                    vendaElretec = GetVenda(em, empresaId, atendimentoElretec,
                        ExpressionList.New(() => vendaElretec.NotaFiscalPropria.Empresa.Id
                            , () => vendaElretec.NotaFiscalPropria.Modelo.Id
                            , () => vendaElretec.NotaFiscalPropria.Serie
                            , () => vendaElretec.NotaFiscalPropria.Numero
                            , () => vendaElretec.NotaFiscalPropria.Estado));
                    // A missing sale or a sale without its own invoice puts no limit on the
                    // resend. Only an existing invoice is checked.
                    if (vendaElretec?.NotaFiscalPropria != null)
                    {
                        ChecarSePodeReenviarNotaFiscalPropria(vendaElretec.NotaFiscalPropria);
                    }
                }
            }

            // This is reached only when every check above returned without throwing. A refusal
            // therefore reaches the caller as an exception, and the result is never set to false.
            wsResult.Result = true;
            return wsResult;
        }

        /// <summary>
        /// Cancels in the management system the sale (or service order) the PDV cancelled, with
        /// its attendance and finance, by the ERP's sale cancellation. Answers the PDV sale id with
        /// the attendance id.
        /// </summary>
        private WsResult CancelarVendaElretec(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The base call unpacks the compressed collection. Its error text is turned into an
            // exception, so a bad payload stops the work before any database access.
            WsResult wsResult = base.CancelarVenda(empresaId, zippedEntitySerializableObjectCollection);
            if (!string.IsNullOrEmpty(wsResult.Erro)) throw new InvalidOperationException(wsResult.Erro);

            IList<PdvEntity> entityCollection = (IList<PdvEntity>)wsResult.Result;
            // An empty collection, or one from which EntidadesVendaPdv builds no sale, is rejected
            // with the same message.
            if (entityCollection.Count == 0) throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

            VendaVO vendaPdv = new EntidadesVendaPdv(entityCollection).Venda;
            if (vendaPdv == null) throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

            AtendimentoVO atendimentoElretec = null;
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // The lookups, the invoice check and the cancellation share this transaction.
                    // Either all of the cancellation is committed or none of it is.
                    em.BeginTransaction();

                    atendimentoElretec = new AtendimentoVO();
                    atendimentoElretec = GetAtendimento(em, empresaId, vendaPdv, ExpressionList.New(() => atendimentoElretec.Id
                        , () => atendimentoElretec.Empresa.Id, () => atendimentoElretec.IsRetirarItem));
                    if (atendimentoElretec == null)
                        throw new InvalidOperationException($"Atendimento '{FormatAtendimentoIdOrigemPdv(vendaPdv)}' inválido no Sistema Gestor.");

                    var vendaElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO();
                    vendaElretec = GetVenda(em, empresaId, atendimentoElretec,
                        ExpressionList.New(() => vendaElretec.Id
                            , () => vendaElretec.Empresa.Id
                            , () => vendaElretec.Operacao.Id
                            , () => vendaElretec.Operacao.Empresa.Id
                            , () => vendaElretec.Estado
                            , () => vendaElretec.Data
                            , () => vendaElretec.NotaFiscalPropria.Empresa.Id
                            , () => vendaElretec.NotaFiscalPropria.Modelo.Id
                            , () => vendaElretec.NotaFiscalPropria.Serie
                            , () => vendaElretec.NotaFiscalPropria.Numero
                            , () => vendaElretec.NotaFiscalPropria.Estado));
                    if (vendaElretec == null)
                        throw new InvalidOperationException($"Venda '{vendaPdv.Id}' inválida no Sistema Gestor.");

                    if (vendaElretec.NotaFiscalPropria != null)
                    {
                        // The invoice is checked before any change is made, so a blocking invoice
                        // state aborts the transaction while there is still nothing to undo.
                        ChecarSePodeCancelarNotaFiscalPropria(vendaElretec.NotaFiscalPropria);
                    }

                    // The sale receives the attendance loaded above, with its Id, Empresa.Id and
                    // IsRetirarItem fields, so VendaBusiness.CancelarVenda gets it through the
                    // sale.
                    vendaElretec.Atendimento = atendimentoElretec;
                    UsuarioVO usuarioCancelamento = GetUsuario(em, vendaPdv.UsuarioCancelamento);
                    VendaBusiness.CancelarVenda(em, usuarioCancelamento, vendaElretec);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any failure, including the checks' own exceptions, undoes the transaction
                    // and is rethrown unchanged to the caller.
                    em.RollbackTransaction();
                    throw;
                }
            }

            // The attendance cannot be null here, because a missing one threw inside the
            // transaction. The reply pairs the PDV sale id with the attendance id and always
            // reports a Count of 1.
            wsResult.Result = Compress(new VendaEnviadaResult
            {
                VendaPdvId = vendaPdv.Id,
                VendaGestorId = atendimentoElretec.Id
            });
            wsResult.Count = 1;
            return wsResult;
        }

        /// <summary>
        /// The incomplete invoice the PDV started under this number is taken as generated: the
        /// PDV goes on to issue it with the series and number returned.
        /// </summary>
        private static void ConcluirNFeIniciada(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em)
        {
            notaFiscalPropria.Estado = NotaFiscalPropriaEstado.Gerada;
            // Only the Estado field is written, so the other invoice columns keep their stored
            // values.
            em.Save(notaFiscalPropria, () => notaFiscalPropria.Estado);
        }

        private static TimeSpan GetHoraEmissao(VendaPagamentoParcelaVO vendaPagamentoParcela)
        {
            // Only the time of day is kept. For example, an Emissao at 14:30:05 gives 14:30:05
            // whatever the day.
            return vendaPagamentoParcela.Emissao.TimeOfDay;
        }

        private static TimeSpan GetHoraEmissao(OperacaoPagamentoGenericVO operacaoPagamento)
        {
            return operacaoPagamento.Emissao.TimeOfDay;
        }

        private static InvalidOperationException AtendimentoInvalidoException(double? atendimentoId)
        {
            // A null id is interpolated as an empty string, which gives the message "Atendimento
            // '' inválido…".
            return new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
        }
    }
}
