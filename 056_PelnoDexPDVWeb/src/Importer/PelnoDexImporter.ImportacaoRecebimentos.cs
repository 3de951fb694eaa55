/*
 * Imports a batch of receivable settlements sent by a sales terminal and records them as one
 * receipt in the management database. The base importer unpacks the zipped batch. This override
 * then sorts the entities into the non-fiscal entry, the instalments being paid and the payments
 * grouped by payment operation. Inside one transaction it matches each instalment to a
 * management-side instalment, starts a receipt for those still open, records each payment by its
 * means of payment, and then writes the totals and confirms the receipt. The reply carries the
 * entry id and the receipt id, compressed into the result; any failure rolls back and becomes an
 * error result.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using OperacaoPagamentoVO = PelnoDex.PDV.Domain.Entities.Operacao.Pagamento.OperacaoPagamentoVO;
namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : PelnoDex.PDV.Web.Importer.Importer
    {
        #region Methods

        /// <summary>
        /// Returns the base call's result object with its Result replaced by the compressed ids, or
        /// an error result from ResultComErro when any step throws. Every management-side write
        /// happens between BeginTransaction and CommitTransaction. A failure in any payment
        /// therefore undoes the receipt, movements and documents already saved for earlier
        /// payments.
        /// </summary>
        public override WsResult ImportarRecebimentos(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The base import decompresses and deserializes the batch. Errors it reports come back
            // in Erro rather than as exceptions, so they are checked next.
            WsResult result = base.ImportarRecebimentos(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                // A base error is rethrown so that it reaches the outer catch and is returned
                // through ResultComErro like any other failure.
                if (!string.IsNullOrEmpty((string)result.Erro))
                {
                    throw new InvalidOperationException(result.Erro);
                }

                // The base result is expected to hold the imported entities as IList<PdvEntity>. A
                // different type makes this cast throw, and a null makes the count check throw;
                // both end in the outer catch.
                IList<PdvEntity> importedEntities = (IList<PdvEntity>)result.Result;

                // An empty batch is rejected before any database work starts.
                if (importedEntities.Count == 0)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // Starts as an empty entry so that later reads of Operador, Registradora,
                // Abertura, DataHora and Id work on a default object if the batch carries no
                // entry. When several entries arrive, the last one in the list wins.
                EcfLancamentoNaoFiscalVO lancamentoNaoFiscalVO = new EcfLancamentoNaoFiscalVO();
                // A set, so an instalment that appears twice is kept once, as far as the type's
                // equality treats the two as equal.
                HashSet<FinanceiroContasReceberBaixaVO> contasReceberPdvs = new HashSet<FinanceiroContasReceberBaixaVO>();
                // Payments are keyed by their payment operation id, so the entities of one
                // operation are merged into a single argument object. For example, three card
                // entities whose operation id is 7 give one entry whose instalment list holds all
                // three.
                Dictionary<double, OperacaoPagamentoArgs> pagamentos = new Dictionary<double, OperacaoPagamentoArgs>();

                foreach (PdvEntity entity in importedEntities)
                {
                    if (entity is EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
                    {
                        lancamentoNaoFiscalVO = lancamentoNaoFiscal;
                    }
                    else if (entity is FinanceiroContasReceberBaixaVO contasReceber)
                    {
                        contasReceberPdvs.Add(contasReceber);
                    }
                    else if (entity is OperacaoPagamentoGenericVO operacaoPagamentoGeneric)
                    {
                        // Every entity of the same payment operation maps to this key.
                        double operacaoId = operacaoPagamentoGeneric.OperacaoPagamento.Id.ToDouble();

                        // Only the first entity of an operation creates the entry. Its
                        // OperacaoPagamento becomes the payment recorded later; later entities of
                        // the same operation only add instalments.
                        if (!pagamentos.ContainsKey(operacaoId))
                        {
                            pagamentos.Add(operacaoId, new OperacaoPagamentoArgs(operacaoPagamentoGeneric.OperacaoPagamento));
                        }

                        // Only cash, card, cheque and Pix entities are kept as instalments. Other
                        // generic payment entities still create the operation entry above but add
                        // nothing to its list, so the branches below that read the list find it
                        // empty for them.
                        if (operacaoPagamentoGeneric is OperacaoPagamentoDinheiroVO ||
                            operacaoPagamentoGeneric is OperacaoPagamentoCartaoVO ||
                            operacaoPagamentoGeneric is OperacaoPagamentoChequeVO ||
                            operacaoPagamentoGeneric is OperacaoPagamentoPixVO)
                        {
                            pagamentos[operacaoId].OperacaoPagamentoParcelas.Add(operacaoPagamentoGeneric);
                        }
                    }
                }

                // A batch with no instalments to settle is rejected the same way as an empty
                // batch.
                if (contasReceberPdvs.Count == 0)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // The client comes from whichever instalment the set enumerates first. The lookup
                // below filters by this client, so an instalment of another client is not found
                // and is only logged.
                double? clienteId = contasReceberPdvs.FirstOrDefault()?.ClienteId;

                if (clienteId == null)
                {
                    throw new InvalidOperationException("Baixa de título com cliente inválido no Sistema Gestor.");
                }

                // Stays null when nothing is settled here. It is set from an earlier receipt when
                // an instalment is already settled, and it is overwritten by the new receipt's
                // operation id when open instalments are settled.
                double? recebimentoId = null;

                // The entity manager is disposed when the block ends, after either the commit or
                // the rollback.
                using (IEntityManager emElretec = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        // Everything from here to the commit runs in one transaction; the catch
                        // below rolls it back and rethrows on any exception.
                        emElretec.BeginTransaction();

                        ClienteVW clienteElretec = GetCliente(emElretec, clienteId.Value);

                        // Management-side instalments that are still open. This list is filled in
                        // step with the terminal list below, so each management instalment sits at
                        // the same position as its terminal copy.
                        List<DocumentoParcelaReceberVO> contasReceberPajes = new List<DocumentoParcelaReceberVO>();
                        // Terminal-side copies of the open instalments. Only these feed the totals
                        // passed to the confirmation.
                        List<FinanceiroContasReceberBaixaVO> contasReceberPdvsAbertas = new List<FinanceiroContasReceberBaixaVO>();

                        foreach (FinanceiroContasReceberBaixaVO contasReceberPdv in contasReceberPdvs)
                        {
                            DocumentoParcelaReceberVO contasReceberParcelaElretecVO = new DocumentoParcelaReceberVO();

                            // Looks up the management instalment by the terminal instalment's id
                            // and loads only the listed columns. The lookup is restricted to this
                            // company, this client and the DevolucaoCredito document type; no
                            // match yields null.
                            DocumentoParcelaReceberVO contasReceberParcelaElretec = EntityUtils.GetEntityByCriteria(
                                emElretec,
                                contasReceberParcelaElretecVO,
                                ExpressionList.New(
                                    () => contasReceberParcelaElretecVO.NumeroDocumento,
                                    () => contasReceberParcelaElretecVO.OperacaoRecebimento.Id,
                                    () => contasReceberParcelaElretecVO.DataVencimento,
                                    () => contasReceberParcelaElretecVO.DataRecebimento,
                                    () => contasReceberParcelaElretecVO.ValorCapitalTotal,
                                    () => contasReceberParcelaElretecVO.Situacao.Id,
                                    () => contasReceberParcelaElretecVO.DocumentoContratoReceber.Empresa.Id,
                                    () => contasReceberParcelaElretecVO.DocumentoContratoReceber.Cliente.Id
                                    ),
                                DetachedCriteria.New(
                                    () => contasReceberParcelaElretecVO.DocumentoContratoReceber.Empresa.Id == empresaId,
                                    () => contasReceberParcelaElretecVO.DocumentoContratoReceber.Cliente.Id == clienteElretec.Id,
                                    () => contasReceberParcelaElretecVO.Id == contasReceberPdv.Id,
                                    () => contasReceberParcelaElretecVO.Tipo == DocumentoTipoEnum.DevolucaoCredito
                                    )
                                );

                            // Instalments that are not found are only logged and skipped. They
                            // do not count in the totals passed to the confirmation below.
                            if (contasReceberParcelaElretec == null)
                            {
                                // The warning shows the terminal's document number and its value
                                // formatted to two decimals.
                                LoggerUtils.LogWarn(GetLogger(),
                                    $"Documento '{contasReceberPdv.NumeroDocumento}' ({FormaterUtils.FormatCurrency(contasReceberPdv.Valor, 2)}) não encontrado no Sistema Gestor.");
                            }
                            else if (contasReceberParcelaElretec.Situacao?.Id == 2 ||
                                contasReceberParcelaElretec.Situacao?.Id == 6)
                            {
                                // Situation ids 2 and 6 are handled as already settled, as the
                                // warning below states. Only the first such instalment for which a
                                // receipt line is found supplies the earlier receipt's operation
                                // id; later ones are just logged.
                                if (recebimentoId == null)
                                {
                                    DocumentoRecebimentoParcelaVO recebimentoParcela = new DocumentoRecebimentoParcelaVO();

                                    // Finds the receipt line that settled this instalment and
                                    // loads only its receipt's operation id. If no line is found,
                                    // recebimentoId stays null, and the next settled instalment
                                    // tries again.
                                    recebimentoParcela = EntityUtils.GetEntityByCriteria(
                                            emElretec,
                                            recebimentoParcela,
                                            ExpressionList.New(
                                                () => recebimentoParcela.DocumentoRecebimento.Operacao.Id
                                                ),
                                            DetachedCriteria.New(
                                                () => recebimentoParcela.DocumentoParcelaReceber.Id == contasReceberParcelaElretec.Id
                                                )
                                            );

                                    recebimentoId = recebimentoParcela?.DocumentoRecebimento?.Operacao?.Id;
                                }
                                
                                // Settled instalments are logged with their settlement date and
                                // left out of the new receipt and its totals.
                                LoggerUtils.LogWarn(GetLogger(), $"Documento '{contasReceberPdv.NumeroDocumento}' ({FormaterUtils.FormatCurrency(contasReceberPdv.Valor, 2)}) baixado no Sistema Gestor dia {FormaterUtils.FormatDate(contasReceberParcelaElretec.DataRecebimento)}.");
                            }
                            else
                            {
                                // Any other situation counts as open, and the instalment is
                                // settled by this receipt.
                                contasReceberPajes.Add(contasReceberParcelaElretec);
                                contasReceberPdvsAbertas.Add(contasReceberPdv);
                            }
                        }

                        // When every instalment was missing or already settled, no receipt is
                        // started and no payment is recorded; the commit follows directly. The
                        // reply then carries the earlier receipt's id or null.
                        if (contasReceberPajes.Count > 0)
                        {
                            // Company and user objects used by every record written below. The
                            // user is the entry's operator, so an import without an entry uses the
                            // default object's operator.
                            EmpresaVO empresaElretec = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                            UsuarioVO usuarioElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(lancamentoNaoFiscalVO.Operador);

                            DocumentoRecebimentoVO recebimento = null;

                            try
                            {
                                // Starts one receipt covering all open instalments. Its Operacao
                                // is the parent of every receipt operation, movement and document
                                // created below.
                                recebimento = ContasReceberRecebimentoBusiness.IniciarRecebimento(emElretec, contasReceberPajes, empresaElretec, usuarioElretec, false, false);
                            }
                            catch (Exception e)
                            {
                                // Only the message of the failure is kept. The new exception still
                                // reaches the transaction catch and rolls back.
                                throw new InvalidOperationException(e.Message);
                            }

                            FinanceiroRegistradoraVO registradoraElretec = PelnoDexIntegratorBusiness.NewRegistradoraLoaded(lancamentoNaoFiscalVO.Registradora);

                            // The entry's opening may carry the id of the matching management-side
                            // register opening. The id is null when the entry has no opening, and
                            // null is then passed on to the lookup.
                            double? registradoraAberturaId = lancamentoNaoFiscalVO.Abertura?.RegistradoraAberturaGestorId;
                            RegistradoraAberturaVO registradoraAbertura = GetRegistradoraAbertura(emElretec, registradoraElretec, lancamentoNaoFiscalVO.DataHora.Date, registradoraAberturaId);

                            // Each payment operation becomes one receipt operation. The branch is
                            // chosen by the flags of its means of payment, with cash checked
                            // first.
                            foreach (var pagamentoArgs in pagamentos.Values)
                            {
                                OperacaoPagamentoVO pagamento = pagamentoArgs.OperacaoPagamento;

                                PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroMeioPagamentoVO meioPagamento = pagamento.FormaPagamento.MeioPagamento;
                                PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamentoVO = pagamento.FormaPagamento;

                                // A zero or negative payment aborts the whole import and rolls
                                // back what earlier payments wrote.
                                if (pagamento.Valor <= 0)
                                {
                                    throw new InvalidOperationException($"Pagamento ({pagamento.FormaPagamento}) com valor '{FormaterUtils.FormatDecimal(pagamento.Valor)}' inválido.");
                                }

                                if (meioPagamento.Dinheiro)
                                {
                                    // The document number of the first open instalment labels the
                                    // movement and its note; a dot is used when it has none.
                                    string numeroDocumento = contasReceberPajes.FirstOrDefault()?.NumeroDocumento ?? ".";
                                    string observacao = $"Pag. Doc. (PDV): {numeroDocumento} - {clienteElretec.Pessoa.DefaultText}";

                                    // Cash produces an at-sight receipt operation of the register
                                    // cash type under the receipt's operation.
                                    OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(emElretec, recebimento.Operacao, pagamento.Valor, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.RegistradoraEspecie);
                                    operacaoRecebimento.Persisted = true;
                                    emElretec.Save(operacaoRecebimento);

                                    FinanceiroCentroCustoVO centroCusto = operacaoRecebimento.FormaPagamento.CentroCusto;

                                    // Records a cash movement in the register opening found above.
                                    // It credits the payment value with a zero second amount and
                                    // uses the cost centre of the receipt operation's form of
                                    // payment.
                                    RegistradoraMovimentacaoEspecieVO movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(emElretec, empresaElretec, usuarioElretec, recebimento.Operacao, clienteElretec.Pessoa, registradoraAbertura, pagamento.Valor, 0, centroCusto,
                                        observacao, numeroDocumento, true, lancamentoNaoFiscalVO.DataHora);
                                    // The movement is linked to the receipt operation, and its
                                    // date and time are set from the entry's timestamp. It is then
                                    // saved naming just these three properties.
                                    movimentacao.OperacaoRecebimento = operacaoRecebimento;
                                    movimentacao.Data = lancamentoNaoFiscalVO.DataHora.Date;
                                    movimentacao.Hora = lancamentoNaoFiscalVO.DataHora.TimeOfDay;
                                    emElretec.Save(movimentacao, () => movimentacao.OperacaoRecebimento, () => movimentacao.Data, () => movimentacao.Hora);
                                }
                                else
                                {
                                    // Defaults to duplicate. The checks below replace both values,
                                    // in the order card or TEF, cheque, credit, Pix. A means that
                                    // matches none of these keeps the duplicate values, and the
                                    // later branch chain decides whether it is accepted.
                                    TipoOperacaoFinanceiraEnum tipoManutencao = TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber;
                                    FaturamentoTipoEnum faturamentoTipo = FaturamentoTipoEnum.Duplicata;

                                    // TEF is treated like a card here and again in the document
                                    // branch below.
                                    if (meioPagamento.Cartao || meioPagamento.TEF)
                                    {
                                        tipoManutencao = TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber;
                                        faturamentoTipo = FaturamentoTipoEnum.Cartao;
                                    }
                                    else if (meioPagamento.Cheque)
                                    {
                                        tipoManutencao = TipoOperacaoFinanceiraEnum.InclusaoChequeReceber;
                                        faturamentoTipo = FaturamentoTipoEnum.Cheque;
                                    }
                                    else if (meioPagamento.Credito)
                                    {
                                        tipoManutencao = TipoOperacaoFinanceiraEnum.Credito;
                                        faturamentoTipo = FaturamentoTipoEnum.Credito;
                                    }
                                    else if (meioPagamento.Pix)
                                    {
                                        tipoManutencao = TipoOperacaoFinanceiraEnum.Pix;
                                        faturamentoTipo = FaturamentoTipoEnum.Pix;
                                    }

                                    string numeroDocumento = contasReceberPajes.FirstOrDefault()?.NumeroDocumento ?? ".";
                                    string observacao = $"Pag. Doc. (PDV): {numeroDocumento} - {clienteElretec.Pessoa.DefaultText}";

                                    // Reads the management form of payment by the terminal form's
                                    // id; Value throws if the id is null.
                                    FinanceiroFormaPagamentoVO formaPagamentoElretec = GetFormaPagamento(emElretec, pagamento.FormaPagamento.Id.Value, null);

                                    // Instalment count and spacing come from the form of payment
                                    // only when UsaMaxParcelas is set; otherwise both are 0. For
                                    // example, a form with UsaMaxParcelas, 3 instalments and 30
                                    // days gives 3 and 30 to the receipt operation, and 3 to the
                                    // document movement and the contracts.
                                    int quantidadeParcelass = formaPagamentoElretec.UsaMaxParcelas ? formaPagamentoElretec.QuantidadeParcelas : 0;
                                    int diasEntreParcelas = formaPagamentoElretec.UsaMaxParcelas ? formaPagamentoElretec.DiasEntreParcelas : 0;

                                    // Unlike cash, this receipt operation carries the form of
                                    // payment, the maintenance type chosen above and the
                                    // instalment plan.
                                    OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(recebimento.Operacao, formaPagamentoElretec, pagamento.Valor, TipoOperacaoFinanceiraEnum.Recebimento, tipoManutencao, quantidadeParcelass, diasEntreParcelas);
                                    operacaoRecebimento.Persisted = true;
                                    emElretec.Save(operacaoRecebimento);

                                    // Every non-cash payment, term included, gets a register
                                    // document movement that credits its value. It is stamped with
                                    // the entry's timestamp and typed by the billing type chosen
                                    // above. Card and cheque instalments and the credit debit link
                                    // back to it, and Pix and credit reuse its document number.
                                    RegistradoraMovimentacaoDocumentoVO movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
                                    movimentacaoDocumento.Operacao = recebimento.Operacao;
                                    movimentacaoDocumento.OperacaoRecebimento = operacaoRecebimento;
                                    movimentacaoDocumento.Usuario = usuarioElretec;
                                    movimentacaoDocumento.DataHora = lancamentoNaoFiscalVO.DataHora;
                                    movimentacaoDocumento.Data = lancamentoNaoFiscalVO.DataHora.Date;
                                    movimentacaoDocumento.Hora = lancamentoNaoFiscalVO.DataHora.TimeOfDay;
                                    movimentacaoDocumento.QtdParcelas = quantidadeParcelass;
                                    movimentacaoDocumento.Credito = pagamento.Valor;
                                    movimentacaoDocumento.Debito = 0;
                                    movimentacaoDocumento.RegistradoraAbertura = registradoraAbertura;
                                    movimentacaoDocumento.CentroCusto = formaPagamentoElretec.CentroCusto;
                                    movimentacaoDocumento.Pessoa = clienteElretec.Pessoa;
                                    movimentacaoDocumento.NumeroDocumento = numeroDocumento;
                                    movimentacaoDocumento.Observacao = observacao;
                                    movimentacaoDocumento.Tipo = faturamentoTipo;
                                    movimentacaoDocumento.Persisted = true;

                                    // The note passes through FormatValues before the movement is
                                    // saved.
                                    EntityUtils.FormatValues(movimentacaoDocumento, e => e.Observacao);
                                    emElretec.Save(movimentacaoDocumento);

                                    if (meioPagamento.Cartao || meioPagamento.TEF)
                                    {
                                        // One card inclusion record per receipt operation and
                                        // company. An existing one is reused, so several card
                                        // payments in the same receipt share it.
                                        CartaoReceberOperacaoInclusaoVO operacaoInclusao = new CartaoReceberOperacaoInclusaoVO();
                                        operacaoInclusao = EntityUtils.GetEntityByCriteria(emElretec, operacaoInclusao,
                                            DetachedCriteria.New(
                                                () => operacaoInclusao.Operacao.Id == recebimento.Operacao.Id,
                                                () => operacaoInclusao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                )
                                            );

                                        // When none exists, one is created holding only the
                                        // receipt operation.
                                        if (operacaoInclusao == null)
                                        {
                                            operacaoInclusao = new CartaoReceberOperacaoInclusaoVO();
                                            operacaoInclusao.Operacao = recebimento.Operacao;
                                            operacaoInclusao.Persisted = true;
                                            emElretec.Save(operacaoInclusao);
                                        }

                                        // The contract and each card instalment all start in the
                                        // open situation.
                                        DocumentoSituacaoVO situacao = PelnoDexIntegratorBusiness.NewDocumentoSituacaoLoaded(PelnoDex.Business.Enums.DocumentoSituacaoEnum.Aberto);

                                        // The kept entities of a card payment are read as card
                                        // instalments. The first one supplies the contract's due
                                        // date, its authorization and document numbers, and the
                                        // network and brand.
                                        OperacaoPagamentoCartaoVO[] operacoesPagamentoCartao = pagamentoArgs.OperacaoPagamentoParcelas.Cast<OperacaoPagamentoCartaoVO>().ToArray();

                                        OperacaoPagamentoCartaoVO operacaoPagamentoCartao = operacoesPagamentoCartao.FirstOrDefault();

                                        // One contract per card payment holds the payment total.
                                        // Its per-instalment value comes from that total and the
                                        // instalment count of the form of payment, not from the
                                        // number of card entities.
                                        DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
                                        documentoContratoReceberVO.OperacaoRecebimento = operacaoRecebimento;
                                        documentoContratoReceberVO.Cliente = clienteElretec;
                                        documentoContratoReceberVO.DataEmissao = lancamentoNaoFiscalVO.DataHora.Date;
                                        documentoContratoReceberVO.HoraEmissao = lancamentoNaoFiscalVO.DataHora.TimeOfDay;
                                        documentoContratoReceberVO.DataVencimento = operacaoPagamentoCartao.Vencimento.Date;
                                        documentoContratoReceberVO.HoraVencimento = operacaoPagamentoCartao.Vencimento.TimeOfDay;
                                        documentoContratoReceberVO.Empresa = empresaElretec;
                                        documentoContratoReceberVO.QuantidadeParcelas = quantidadeParcelass;
                                        documentoContratoReceberVO.ValorTotal = pagamento.Valor;
                                        documentoContratoReceberVO.ValorPorParcela = ContaReceberDocumentoParcelaBusiness.GetValorParcela(documentoContratoReceberVO.ValorTotal, documentoContratoReceberVO.QuantidadeParcelas);
                                        documentoContratoReceberVO.Observacao = observacao;
                                        documentoContratoReceberVO.Situacao = situacao;
                                        documentoContratoReceberVO.Persisted = true;
                                        emElretec.Save(documentoContratoReceberVO);

                                        CartaoContratoReceberVO cartaoContratoReceber = new CartaoContratoReceberVO();
                                        cartaoContratoReceber.DocumentoContratoReceber = documentoContratoReceberVO;
                                        cartaoContratoReceber.NumeroAutorizacao = operacaoPagamentoCartao.NrAutorizacao;
                                        cartaoContratoReceber.NumeroDoc = operacaoPagamentoCartao.NrDoc;
                                        cartaoContratoReceber.Persisted = true;
                                        emElretec.Save(cartaoContratoReceber);

                                        // Network and brand are resolved once from the first
                                        // instalment and reused for every instalment of this
                                        // payment.
                                        FinanceiroRedeCartaoVO redeCartao = GetRedeCartao(emElretec, operacaoPagamentoCartao.RedeCartao, operacaoPagamentoCartao.Rede);
                                        FinanceiroBandeiraCartaoVO bandeiraCartao = GetBandeiraCartao(emElretec, operacaoPagamentoCartao.BandeiraCartao, operacaoPagamentoCartao.Administradora);

                                        // One open receivable instalment per card entity, each
                                        // with its own due date, number and value. Nothing is
                                        // settled yet, so the full value is still due.
                                        foreach (OperacaoPagamentoCartaoVO pag in operacoesPagamentoCartao)
                                        {
                                            DocumentoParcelaReceberVO documentoParcelaReceber = new DocumentoParcelaReceberVO();
                                            documentoParcelaReceber.DocumentoRecebimentoOrigem = recebimento;
                                            documentoParcelaReceber.Situacao = situacao;
                                            documentoParcelaReceber.DataEmissao = lancamentoNaoFiscalVO.DataHora.Date;
                                            documentoParcelaReceber.HoraEmissao = lancamentoNaoFiscalVO.DataHora.TimeOfDay;
                                            documentoParcelaReceber.DataVencimento = pag.Vencimento.Date;
                                            documentoParcelaReceber.HoraVencimento = pag.Vencimento.TimeOfDay;
                                            documentoParcelaReceber.Parcela = pag.Parcela;
                                            documentoParcelaReceber.ValorLiquidado = 0;
                                            documentoParcelaReceber.ValorCapitalTotal = pag.Valor;
                                            documentoParcelaReceber.ValorRestante = pag.Valor;
                                            documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                                            documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                                            documentoParcelaReceber.CentroCusto = formaPagamentoElretec.CentroCusto;
                                            documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceberVO;
                                            documentoParcelaReceber.Tipo = DocumentoTipoEnum.Cartao;
                                            // The daily interest rate is read from the company's
                                            // financial preferences for each instalment.
                                            documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(emElretec, empresaElretec, false);
                                            documentoParcelaReceber.Persisted = true;
                                            documentoParcelaReceber.Observacoes = observacao + " Parcela " + documentoParcelaReceber.Parcela.ToString();
                                            documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaReceber);
                                            documentoParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                                            documentoParcelaReceber.Portador = GetPortador(emElretec, formaPagamentoVO);

                                            // The financial record is assigned before the
                                            // instalment is saved.
                                            FinanceiroBusiness.AtribuirRegistroFinanceiro(emElretec, empresaElretec, documentoParcelaReceber);

                                            emElretec.Save(documentoParcelaReceber);

                                            // The card detail row ties the instalment to the card
                                            // contract. The fee is looked up per instalment from
                                            // the network, the brand, the form of payment and that
                                            // instalment's credit flag.
                                            CartaoParcelaReceberVO cartaoParcelaReceber = new CartaoParcelaReceberVO();
                                            cartaoParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                                            cartaoParcelaReceber.CartaoContratoReceber = cartaoContratoReceber;
                                            cartaoParcelaReceber.IsTEF = pag.FormaPagamento.MeioPagamento.TEF;
                                            cartaoParcelaReceber.RedeCartao = redeCartao;
                                            cartaoParcelaReceber.BandeiraCartao = bandeiraCartao;
                                            cartaoParcelaReceber.IsCredito = pag.IsCredito;
                                            cartaoParcelaReceber.TaxaCartao = ContaReceberCartaoBusiness.GetTaxaCartao(emElretec, empresaElretec, cartaoParcelaReceber.RedeCartao, cartaoParcelaReceber.BandeiraCartao, formaPagamentoElretec, cartaoParcelaReceber.IsCredito);
                                            cartaoParcelaReceber.Persisted = true;
                                            emElretec.Save(cartaoParcelaReceber);
                                        }
                                    }
                                    else if (meioPagamento.Cheque)
                                    {
                                        // Cheques follow the card pattern: one shared inclusion
                                        // record per receipt operation, one contract per payment
                                        // and one open instalment per cheque entity.
                                        ChequeReceberOperacaoInclusaoVO operacaoInclusao = new ChequeReceberOperacaoInclusaoVO();
                                        operacaoInclusao = EntityUtils.GetEntityByCriteria(emElretec, operacaoInclusao,
                                            DetachedCriteria.New(
                                                () => operacaoInclusao.Operacao.Id == recebimento.Operacao.Id,
                                                () => operacaoInclusao.Operacao.Empresa.Id == recebimento.Operacao.Empresa.Id
                                                )
                                            );

                                        if (operacaoInclusao == null)
                                        {
                                            operacaoInclusao = new ChequeReceberOperacaoInclusaoVO();
                                            operacaoInclusao.Operacao = recebimento.Operacao;
                                            operacaoInclusao.Persisted = true;
                                            emElretec.Save(operacaoInclusao);
                                        }

                                        DocumentoSituacaoVO situacao = PelnoDexIntegratorBusiness.NewDocumentoSituacaoLoaded(PelnoDex.Business.Enums.DocumentoSituacaoEnum.Aberto);

                                        // The first cheque only supplies the contract's due date;
                                        // each cheque supplies its own instalment.
                                        OperacaoPagamentoChequeVO[] operacoesPagamentoCheque = pagamentoArgs.OperacaoPagamentoParcelas.Cast<OperacaoPagamentoChequeVO>().ToArray();

                                        OperacaoPagamentoChequeVO operacaoPagamentoCheque = operacoesPagamentoCheque.FirstOrDefault();

                                        DocumentoContratoReceberVO documentoContratoReceberVO = new DocumentoContratoReceberVO();
                                        documentoContratoReceberVO.OperacaoRecebimento = operacaoRecebimento;
                                        documentoContratoReceberVO.Cliente = clienteElretec;
                                        documentoContratoReceberVO.DataEmissao = lancamentoNaoFiscalVO.DataHora.Date;
                                        documentoContratoReceberVO.HoraEmissao = lancamentoNaoFiscalVO.DataHora.TimeOfDay;
                                        documentoContratoReceberVO.DataVencimento = operacaoPagamentoCheque.Vencimento.Date;
                                        documentoContratoReceberVO.HoraVencimento = operacaoPagamentoCheque.Vencimento.TimeOfDay;
                                        documentoContratoReceberVO.Empresa = empresaElretec;
                                        documentoContratoReceberVO.QuantidadeParcelas = quantidadeParcelass;
                                        documentoContratoReceberVO.ValorTotal = pagamento.Valor;
                                        documentoContratoReceberVO.ValorPorParcela = ContaReceberDocumentoParcelaBusiness.GetValorParcela(documentoContratoReceberVO.ValorTotal, documentoContratoReceberVO.QuantidadeParcelas);
                                        documentoContratoReceberVO.Observacao = observacao;
                                        documentoContratoReceberVO.Situacao = situacao;
                                        documentoContratoReceberVO.Persisted = true;
                                        emElretec.Save(documentoContratoReceberVO);

                                        // Unlike the card contract, the cheque contract carries no
                                        // authorization or document number.
                                        ChequeContratoReceberVO chequeContratoReceber = new ChequeContratoReceberVO();
                                        chequeContratoReceber.DocumentoContratoReceber = documentoContratoReceberVO;
                                        chequeContratoReceber.Persisted = true;
                                        emElretec.Save(chequeContratoReceber);

                                        foreach (OperacaoPagamentoChequeVO pag in operacoesPagamentoCheque)
                                        {
                                            DocumentoParcelaReceberVO documentoParcelaReceber = new DocumentoParcelaReceberVO();
                                            documentoParcelaReceber.DocumentoRecebimentoOrigem = recebimento;
                                            documentoParcelaReceber.Situacao = situacao;
                                            documentoParcelaReceber.DataEmissao = lancamentoNaoFiscalVO.DataHora.Date;
                                            documentoParcelaReceber.HoraEmissao = lancamentoNaoFiscalVO.DataHora.TimeOfDay;
                                            documentoParcelaReceber.DataVencimento = pag.Vencimento.Date;
                                            documentoParcelaReceber.HoraVencimento = pag.Vencimento.TimeOfDay;
                                            documentoParcelaReceber.Parcela = pag.Parcela;
                                            documentoParcelaReceber.ValorLiquidado = 0;
                                            documentoParcelaReceber.ValorCapitalTotal = pag.Valor;
                                            documentoParcelaReceber.ValorRestante = pag.Valor;
                                            documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                                            documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                                            documentoParcelaReceber.CentroCusto = formaPagamentoElretec.CentroCusto;
                                            documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceberVO;
                                            documentoParcelaReceber.Tipo = DocumentoTipoEnum.Cheque;
                                            documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(emElretec, empresaElretec, false);
                                            documentoParcelaReceber.Persisted = true;
                                            documentoParcelaReceber.Observacoes = observacao + " Parcela " + documentoParcelaReceber.Parcela.ToString();
                                            documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(documentoParcelaReceber);
                                            documentoParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                                            documentoParcelaReceber.Portador = GetPortador(emElretec, formaPagamentoVO);

                                            FinanceiroBusiness.AtribuirRegistroFinanceiro(emElretec, empresaElretec, documentoParcelaReceber);

                                            emElretec.Save(documentoParcelaReceber);

                                            // Cheque details come from each entity. A missing bank
                                            // id makes the bank load with id 0.
                                            ChequeParcelaReceberVO chequeParcelaReceber = new ChequeParcelaReceberVO();
                                            chequeParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                                            chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;
                                            chequeParcelaReceber.Persisted = true;
                                            chequeParcelaReceber.Agencia = pag.Agencia;
                                            chequeParcelaReceber.Banco = PelnoDexIntegratorBusiness.NewBancoLoaded(pag?.Banco?.Id ?? 0);
                                            chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;
                                            chequeParcelaReceber.CpfCnpjEmitente = pag.TitularCpfCnpj;
                                            chequeParcelaReceber.Emitente = pag.TitularNome;
                                            chequeParcelaReceber.Fone = pag.TitularFone;
                                            chequeParcelaReceber.NumeroConta = pag.NumeroConta;
                                            chequeParcelaReceber.NumeroCheque = pag.NumeroCheque;
                                            chequeParcelaReceber.Persisted = true;
                                            emElretec.Save(chequeParcelaReceber);
                                        }
                                    }
                                    else if (meioPagamento.Prazo)
                                    {
                                        // A term payment stops after its receipt operation and
                                        // document movement are saved; continue moves on to the
                                        // next payment.
                                        continue;
                                    }
                                    else if (meioPagamento.Pix)
                                    {
                                        // Both stay null when the first kept instalment is missing
                                        // or is not a Pix entity, and a null account id is then
                                        // passed to the account lookup.
                                        double? contaBancariaId = null;
                                        string descricaoPagador = null;

                                        OperacaoPagamentoGenericVO operacaoPagamentoGeneric = pagamentoArgs.OperacaoPagamentoParcelas.FirstOrDefault();
                                        OperacaoPagamentoPixVO operacaoPagamentoPixVO = operacaoPagamentoGeneric as OperacaoPagamentoPixVO;

                                        if (operacaoPagamentoPixVO != null)
                                        {
                                            contaBancariaId = operacaoPagamentoPixVO.ContaBancaria?.Id;
                                            descricaoPagador = operacaoPagamentoPixVO.DescricaoPagador;
                                        }

                                        FinanceiroContaBancariaVO contaBancariaPix = PelnoDexIntegratorBusiness.GetContaBancariaPix(emElretec, empresaId, contaBancariaId);

                                        // The payer description is appended to this payment's note
                                        // only. The note is declared inside the loop for each
                                        // payment, so the text does not carry over to the next
                                        // one.
                                        if (!string.IsNullOrEmpty(descricaoPagador))
                                        {
                                            observacao += $" ({descricaoPagador}) ";
                                        }

                                        // Records the Pix value as a bank account movement
                                        // numbered with the document movement's number, then links
                                        // it to the receipt operation.
                                        ContaBancariaMovimentacaoEspecieVO movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(emElretec, empresaElretec, usuarioElretec, recebimento.Operacao, clienteElretec.Pessoa, contaBancariaPix, pagamento.Valor,
                                            formaPagamentoElretec.CentroCusto, observacao, movimentacaoDocumento.NumeroDocumento, true, lancamentoNaoFiscalVO.DataHora);

                                        movimentacao.OperacaoRecebimento = operacaoRecebimento;

                                        emElretec.Save(movimentacao, () => movimentacao.OperacaoRecebimento);
                                    }
                                    else if (meioPagamento.Credito)
                                    {
                                        // The client's credit balance is read with an empty
                                        // criteria before debiting. For example, a balance of 30
                                        // against a payment of 50 throws, and the whole import is
                                        // rolled back.
                                        decimal saldo = CreditoBusiness.GetSaldo(emElretec, new DetachedCriteria(), clienteElretec.Pessoa);

                                        if (saldo < pagamento.Valor)
                                        {
                                            throw new InvalidOperationException($"Cliente '{clienteElretec.Id}' ({clienteElretec.DefaultText}) com crédito ({saldo}) insuficiente.");
                                        }

                                        // The debit is linked to both the receipt operation and
                                        // the document movement, and it is then saved naming those
                                        // two properties.
                                        CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirDebito(emElretec, empresaElretec, usuarioElretec, recebimento.Operacao, clienteElretec.Pessoa, pagamento.Valor,
                                        formaPagamentoElretec.CentroCusto, observacao, movimentacaoDocumento.NumeroDocumento, true, lancamentoNaoFiscalVO.DataHora, null);

                                        movimentacao.OperacaoRecebimento = operacaoRecebimento;

                                        movimentacao.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                                        emElretec.Save(movimentacao, () => movimentacao.OperacaoRecebimento, () => movimentacao.RegistradoraMovimentacaoDocumento);
                                    }
                                    else
                                    {
                                        // A means with no matching flag, including one that kept
                                        // the duplicate defaults, aborts the import.
                                        throw new InvalidOperationException("Baixa de título com meio de pagamento '" + meioPagamento.DefaultText + "' inválido.");
                                    }
                                }
                            }

                            // All totals come from the values the terminal sent for the
                            // instalments still open and settled by this receipt.
                            decimal valorRecebido = contasReceberPdvsAbertas.Sum(x => x.ValorPago);
                            decimal valorCapital = contasReceberPdvsAbertas.Sum(x => x.Valor);
                            decimal valorJuros = contasReceberPdvsAbertas.Sum(x => x.ValorPagoJuros);
                            // The interest and fine percentages are derived from the capital total
                            // by FinancialsUtils.
                            decimal percentualJuros = FinancialsUtils.GetPercentualValue(valorCapital, valorJuros);
                            decimal valorMulta = contasReceberPdvsAbertas.Sum(x => x.ValorPagoMulta);
                            decimal percentualMulta = FinancialsUtils.GetPercentualValue(valorCapital, valorMulta);

                            // The maximum interest and fine are the sums of the instalments' own
                            // interest and fine, kept separate from the amounts actually paid.
                            decimal valorJurosMaximo = contasReceberPdvsAbertas.Sum(x => x.ValorJuros);
                            decimal valorMultaMaximo = contasReceberPdvsAbertas.Sum(x => x.ValorMulta);

                            // The total is capital plus paid interest; the fine is passed
                            // separately. For example, open instalments of 100 and 50 with paid
                            // interest of 2 and 1 give capital 150, interest 3 and total 153.
                            decimal valorTotal = valorCapital + valorJuros;

                            // The confirmation declares nothing left to pay and no discount. It
                            // uses the same document type as the lookup filter and the receipt's
                            // own date.
                            ConfirmarRecebimentoArgs args = new ConfirmarRecebimentoArgs
                            {
                                Usuario = usuarioElretec,
                                Recebimento = recebimento,
                                DataRecebimento = recebimento.DataRecebimento,
                                DocTipo = DocumentoTipoEnum.DevolucaoCredito,
                                ValorCapital = valorCapital,
                                ValorTotal = valorTotal,
                                ValorRestante = 0,
                                ValorRecebido = valorRecebido,
                                ValorDescontoCapital = 0,
                                PercentualDescontoCapital = 0,
                                ValorJuros = valorJuros,
                                PercentualJuros = percentualJuros,
                                ValorMulta = valorMulta,
                                PercentualMulta = percentualMulta,
                                ValorJurosMaximo = valorJurosMaximo,
                                ValorMultaMaximo = valorMultaMaximo,
                            };

                            try
                            {
                                // Values are written before the receipt is recorded. A failure in
                                // either call keeps the original exception as the inner one and
                                // then rolls back.
                                ContasReceberRecebimentoBusiness.GravarValores(emElretec, args);
                                ContasReceberRecebimentoBusiness.GravarRecebimento(emElretec, args);
                            }
                            catch (Exception e)
                            {
                                throw new InvalidOperationException(e.Message, e);
                            }

                            // The new receipt's id replaces any id found for an instalment settled
                            // earlier.
                            recebimentoId = recebimento.Operacao.Id;
                        }

                        // The commit also runs when no open instalments were found, so the reply
                        // can report the earlier receipt.
                        emElretec.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure above, including a validation throw inside a payment branch,
                        // undoes the whole receipt before the exception reaches the outer catch.
                        emElretec.RollbackTransaction();

                        throw;
                    }
                }

                // The reply pairs the terminal entry's id with the management receipt id. The
                // receipt id is null when nothing was settled and no earlier receipt was found.
                ExportarRecebimentoResult exportarRecebimentoResult = new ExportarRecebimentoResult()
                {
                    LancamentoNaoFiscalId = lancamentoNaoFiscalVO.Id,
                    RecebimentoGestorId = recebimentoId
                };
                // The compressed reply replaces the imported entity list in the same result object
                // that is returned below.
                result.Result = Compress(exportarRecebimentoResult);
            }
            catch (Exception e)
            {
                // Every exception, from the base error check to a rethrow after rollback, is
                // turned into an error result named after this operation.
                return ResultComErro("ImportarRecebimentos", e);
            }

            return result;
        }

        #endregion
    }
}
