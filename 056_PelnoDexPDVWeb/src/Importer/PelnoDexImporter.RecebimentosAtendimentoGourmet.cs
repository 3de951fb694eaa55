/*
 * Imports one dining bill's payment bundle, sent as compressed bytes by a point-of-sale terminal,
 * into the back-office database. The base call unpacks the bytes. A first pass then sorts the
 * entities into the non-fiscal entry, the bill payment, the register opening, and a dictionary of
 * payment operations, each with the installment records that followed it. Inside one transaction,
 * every operation whose origin key is not yet stored gets a billing row and billing parcels. For
 * non-delivery bills it also gets a receipt operation, a cash, document or bank movement and, for
 * card, cheque and credit, a receivable contract with one receivable per installment. On success
 * the shared result object is overwritten with a compressed reply holding the terminal entry id
 * and the atendimento's operation id.
 */
namespace PelnoDex.PDV.Web.Importer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelnoDex.PDV.Domain.Contracts;
    using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
    using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
    using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
    using PelnoDex.PDV.Web.Results;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
    using Veltatec.Data.Framework.Manager;
    using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
    using PelnoDex.PDV.Web.Utils;
    using static PelnoDex.PDV.Web.IntegratorBusiness.PelnoDexIntegratorBusiness;
    using PelnoDex.Business.Operacoes.Generic;
    using PelnoDex.Business.Enums;
    using PelnoDex.Business.Preferencias.Empresa.Financeiro;
    using PelnoDex.Business.Operacoes.Financeiro;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
    using PelnoDex.Domain.Entities.Cadastro.Cliente;
    using PelnoDex.Business.Operacoes.Financeiro.Registradora;
    using Veltatec.Data;
    using Veltatec.Base.Utils;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
    using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;

    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Posts one bill's payment bundle from the terminal in a single transaction and returns
        /// the base result, filled in on success. Payment operations whose IdOrigemPdv is already
        /// stored are logged and skipped, so a resend does not post twice. Business rule failures
        /// (InvalidOperationException) come back through result.Invalid; any other exception comes
        /// back through ResultComErro.
        /// </summary>
        public override WsResult ImportarRecebimentosAtendimentoGourmet(int empresaId, byte[] 
            zippedEntitySerializableObjectCollection)
        {
            // The base method unpacks the zipped bytes and returns the result object this method
            // hands back. On success its Result and Count are overwritten further down. On a
            // business rule failure the same object is returned with Invalid applied. Only the
            // generic error path returns a different object, built by ResultComErro.
            var result = base.ImportarRecebimentosAtendimentoGourmet(empresaId, 
                zippedEntitySerializableObjectCollection);
            // This outer try sorts failures by exception type into the two catches at the end. The
            // inner try further down only rolls back the transaction and rethrows. Every throw in
            // the method, whether before the transaction or inside it, is reported by one of these
            // two catches.
            try
            {
                // An error from the base unpacking is rethrown as a plain Exception. It therefore
                // lands in the generic catch and is returned through ResultComErro, not through
                // result.Invalid.
                if (!string.IsNullOrEmpty(result.Erro)) throw new Exception(result.Erro);
                // A direct cast is used, so any Result that is not an IList<PdvEntity> throws
                // InvalidCastException. That exception is reported through ResultComErro, like the
                // other non-business errors.
                var entityCollection = (IList<PdvEntity>)result.Result;
                // An empty bundle is rejected before any database work starts.
                if (entityCollection.Count == 0) throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);

                // This starts as an empty instance, not null, so a bundle without a non-fiscal
                // entry still runs. In that case the Id, Operador, Registradora, DataHora and
                // NumCOO read later are default values.
                var lancamentoNaoFiscalPdv = new EcfLancamentoNaoFiscalVO();
                // Stays null unless the bundle contains an AtendimentoPagamentoVO, and the check
                // after the loop depends on that null to reject the bundle. If the bundle holds
                // several, each later one overwrites the earlier, so the last one read is used.
                var atendimentoPagamentoPdv = default(AtendimentoPagamentoVO);
                // Optional. When present, its RegistradoraAberturaGestorId is passed to the
                // register opening lookup; when absent, null is passed. As with the other single
                // entities, a later record of this type overwrites an earlier one.
                var registradoraAbertura = default(FinanceiroRegistradoraAberturaVO);
                // Dictionary keyed by the PDV payment operation id. Its values hold the operation
                // header plus the installment records that followed it in the bundle.
                var operacaoPagamentoPdvDict = new Dictionary<double, OperacaoPagamentoArgs>();

                // A single pass in bundle order. Order only matters for payment operations and
                // their installments, because an installment is attached to whichever entry was
                // added last when it is read. The non-fiscal entry, bill payment and register
                // opening may appear anywhere. An entity matching none of the branches is ignored
                // without error.
                foreach (var en in entityCollection)
                {
                    // Each "is" pattern tests the type and binds a typed variable in one step. The
                    // branches are exclusive and checked in this order, so an entity lands in at
                    // most one of them.
                    if (en is EcfLancamentoNaoFiscalVO pdvLancamentoNaoFiscal)
                        lancamentoNaoFiscalPdv = pdvLancamentoNaoFiscal;
                    else if (en is AtendimentoPagamentoVO pdvPagamento)
                        atendimentoPagamentoPdv = pdvPagamento;
                    else if (en is FinanceiroRegistradoraAberturaVO pdvAbertura)
                        registradoraAbertura = pdvAbertura;
                    else if (en is OperacaoPagamentoGenericVO pdvOperacaoPagamento)
                    {
                        // Operations are keyed by their PDV id. A second record with the same id
                        // does not replace the first entry; the first OperacaoPagamento wins.
                        var idGenerico = pdvOperacaoPagamento.OperacaoPagamento.Id.Value;
                        // Example: a bundle holding operation 7, two card installments of
                        // operation 7, then operation 8 and one Pix record of 8. This yields entry
                        // 7 with two installments and entry 8 with one. Every
                        // OperacaoPagamentoGenericVO reaches this check, including the installment
                        // records themselves, so an installment whose id is new also opens an
                        // entry.
                        if (!operacaoPagamentoPdvDict.ContainsKey(idGenerico))
                        {
                            // A new entry starts with only the operation header. The Add further
                            // down then appends to its OperacaoPagamentoParcelas right away, so
                            // the code relies on that list already existing when
                            // OperacaoPagamentoArgs is created. If the record just registered is
                            // itself one of the five installment types, it also becomes the first
                            // installment of the new entry.
                            operacaoPagamentoPdvDict.Add(idGenerico, new OperacaoPagamentoArgs()
                            {
                                OperacaoPagamento = pdvOperacaoPagamento.OperacaoPagamento
                            });
                        }
                        // Only these five installment types are kept as installments. Any other
                        // OperacaoPagamentoGenericVO only registers its operation, and that
                        // operation will then fail the zero-installment check further down unless
                        // it is a cash payment.
                        if (!((pdvOperacaoPagamento is OperacaoPagamentoDinheiroVO) || 
                              (pdvOperacaoPagamento is OperacaoPagamentoCartaoVO) || 
                              (pdvOperacaoPagamento is OperacaoPagamentoPrazoVO) || 
                              (pdvOperacaoPagamento is OperacaoPagamentoChequeVO) || 
                              (pdvOperacaoPagamento is OperacaoPagamentoPixVO))) continue;
                        // Installment records attach to the most recently added dictionary entry,
                        // not to the entry keyed by their own operation id. The bundle therefore
                        // has to list each payment operation right before its installments. If an
                        // operation id repeats, its installments still go to whichever entry was
                        // added last.
                        operacaoPagamentoPdvDict.LastOrDefault().Value.OperacaoPagamentoParcelas
                            .Add(pdvOperacaoPagamento);
                    }
                }

                // The bill payment record is the only entity that must be present. Without it
                // there is no atendimento to post against.
                if (atendimentoPagamentoPdv == null)
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);

                // LancamentoNaoFiscalId echoes the terminal's own entry id, so the caller can
                // match the reply to what it sent.
                var exportarRecebimentoResult = new ExportarRecebimentoResult()
                {
                    LancamentoNaoFiscalId = lancamentoNaoFiscalPdv.Id
                };

                // One entity manager, created for the PelnoDexEntity mapping, serves every lookup
                // and save below. It is disposed when the using block ends, after either the
                // commit or the rollback has run.
                using (var entityManager = EntityManagerHelper.CreateEntityManager(
                    typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    // This inner catch is deliberately broad: it catches every exception, rolls
                    // back and rethrows it unchanged. The exception type therefore still decides,
                    // at the outer catches, whether the failure is reported as invalid input or as
                    // an error.
                    try
                    {
                        // Everything from here to CommitTransaction runs in one transaction. Any
                        // exception rolls back every row saved for every payment in the bundle.
                        entityManager.BeginTransaction();
                        // The terminal's AtendimentoId is used directly as the back-office
                        // atendimento id, with no translation step.
                        var atendimentoElretecId = atendimentoPagamentoPdv.AtendimentoId;
                        // This empty instance exists only so the lambdas in the column list can
                        // name its properties. It is replaced right after by the entity
                        // GetAtendimento returns, or by null.
                        var atendimentoElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.AtendimentoVO();
                        // Only these columns are loaded for the atendimento. Code below reads
                        // Operacao, Empresa, Comanda.IsEntrega, Cliente.Pessoa and
                        // ValorTotalLiquido, so any new field read must be added to this list.
                        var atendimentoElretecParams = Veltatec.Data.Framework.Criteria.
                            ExpressionList.New(
                                () => atendimentoElretec.Operacao.Id,
                                () => atendimentoElretec.Operacao.Empresa.Id,
                                () => atendimentoElretec.Comanda.Id,
                                () => atendimentoElretec.Comanda.IsEntrega,
                                () => atendimentoElretec.Cliente.Pessoa.Id,
                                () => atendimentoElretec.Cliente.Pessoa.NomeRazao,
                                () => atendimentoElretec.ValorTotalLiquido);
                        // GetAtendimento receives the shared entity manager, so this read runs
                        // inside the transaction just begun, together with empresaId, the id and
                        // the column list. A null reply is turned into the business error just
                        // below.
                        atendimentoElretec = GetAtendimento(entityManager, empresaId, atendimentoElretecId, atendimentoElretecParams);
                        // The atendimento must exist for this company in the back-office system,
                        // and it must have a comanda, because IsEntrega decides the whole flow.
                        // Both failures are InvalidOperationException and are reported through
                        // result.Invalid.
                        if (atendimentoElretec == null)
                            throw new InvalidOperationException($"Atendimento '{atendimentoElretecId}' inválido no Sistema Gestor.");
                        if (atendimentoElretec.Comanda == null)
                            throw new InvalidOperationException($"Atendimento '{atendimentoElretecId}' com comanda inválida no Sistema Gestor.");

                        // Each dictionary entry is handled on its own: one operation can be
                        // skipped as already posted while the next is written. If the bundle held
                        // no payment operation, the loop does nothing, and the method still
                        // commits and replies with the operation id.
                        foreach (var item in operacaoPagamentoPdvDict)
                        {
                            var operacaoPagamentoPdv = item.Value.OperacaoPagamento;
                            // The installment list keeps bundle order. The first element matters,
                            // because the card, cheque, credit and Pix branches read shared fields
                            // such as authorization, customer override, contract dates and Pix
                            // account from it alone.
                            var operacaoPagamentoParcelas = item.Value.OperacaoPagamentoParcelas;
                            // The origin key is built from the non-fiscal entry and the payment
                            // operation. It is stored on the billing row and is what the duplicate
                            // check looks up.
                            var idOrigemPdv = FormatAtendimentoFaturamentoIdOrigemPdv(
                                lancamentoNaoFiscalPdv, operacaoPagamentoPdv);

                            // The same empty-instance pattern as for the atendimento. The new
                            // object only gives the criteria lambdas properties to name, and
                            // GetEntityByCriteria returns the stored billing row or null.
                            var atendimentoFaturamentoElretec = new AtendimentoFaturamentoVO();
                            // Only Id, Atendimento.Id and ValorFatura are loaded, which is exactly
                            // what the warning message reads. The filter uses IdOrigemPdv alone
                            // and does not restrict by atendimento or company, so a stored row
                            // with the same origin key under any bill counts as already posted.
                            atendimentoFaturamentoElretec = Veltatec.Data.Utils.EntityUtils
                                .GetEntityByCriteria(entityManager, atendimentoFaturamentoElretec, 
                                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                                    () => atendimentoFaturamentoElretec.Id,
                                    () => atendimentoFaturamentoElretec.Atendimento.Id,
                                    () => atendimentoFaturamentoElretec.ValorFatura),
                                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                                    () => atendimentoFaturamentoElretec.IdOrigemPdv == idOrigemPdv));

                            // IdOrigemPdv is the duplicate guard for the whole import. A match
                            // means this payment was posted by an earlier call, so nothing is
                            // written for it and the loop moves on to the next operation.
                            if (atendimentoFaturamentoElretec != null)
                            {
                                // With stored ids 12 and 345, for example, the text reads
                                // "Faturamento 12-345 (Valor: <formatted value>) existente no
                                // Sistema Gestor".
                                var message = $"Faturamento {atendimentoFaturamentoElretec.Atendimento.Id}" +
                                    $"-{atendimentoFaturamentoElretec.Id} " +
                                    $"(Valor: {atendimentoFaturamentoElretec.ValorFatura.FormatCurrency()}) existente no Sistema Gestor";
                                // Only a warning is logged and nothing is thrown. A bundle whose
                                // operations were all posted before therefore still ends as a
                                // success, with Count set to 1 and a normal reply.
                                LoggerUtils.LogWarn(GetLogger(), message);
                            }
                            else
                            {
                                // This is the terminal's payment method object. Only its Id is
                                // used to load the back-office method. MeioPagamento, DefaultText
                                // in the error messages and the argument given to GetPortador all
                                // still come from this terminal object.
                                var formaPagamentoElretec = operacaoPagamentoPdv.FormaPagamento;
                                var formaPagamentoId = formaPagamentoElretec.Id.Value;
                                // The loaded back-office payment method supplies CentroCusto,
                                // UsaMaxParcelas, DiasEntreParcelas and DefaultText in the
                                // cost-center message. It is also what gets stored on the billing
                                // row and handed to every receipt operation.
                                var formaPagamento = GetFormaPagamento(entityManager, formaPagamentoId);
                                var centroCusto = formaPagamento.CentroCusto;
                                // A payment method without a cost center stops the entire import.
                                // The cost center is stamped on every movement and receivable
                                // created below.
                                if (centroCusto == null) throw new InvalidOperationException(
                                    $"É necessário informar um centro de custo para a forma de pagamento '{formaPagamento.DefaultText}' no Sistema Gestor.");
                                // The company comes from the loaded atendimento's
                                // Operacao.Empresa, which is in the column list. It is stamped on
                                // movements, contracts, interest and fee lookups. The empresaId
                                // argument is used only for the atendimento and Pix account
                                // lookups.
                                var empresa = atendimentoElretec.Empresa;
                                // The operator recorded on the terminal entry becomes the user on
                                // the cash and document movements.
                                var usuario = NewUsuarioLoaded(lancamentoNaoFiscalPdv.Operador);
                                
                                // A fresh instance replaces the null returned by the duplicate
                                // lookup, so the row written here is always new.
                                atendimentoFaturamentoElretec = new AtendimentoFaturamentoVO();
                                atendimentoFaturamentoElretec.Atendimento = atendimentoElretec;
                                atendimentoFaturamentoElretec.FormaPagamento = formaPagamento;
                                // QtdParcelas takes the count the terminal declared on the
                                // operation. The receivables and receipt operations below use
                                // instead the number of installment records actually received, and
                                // the two numbers are never compared.
                                atendimentoFaturamentoElretec.QtdParcelas = operacaoPagamentoPdv.QuantidadeParcelas;
                                // ValorPago and ValorFatura both take the operation total. For
                                // split types the individual installment values are stored
                                // separately on the parcel rows.
                                atendimentoFaturamentoElretec.ValorPago = operacaoPagamentoPdv.Valor;
                                // Example: an operation of 100.00 split into card installments of
                                // 33.34, 33.33 and 33.33 stores 100.00 here in both fields. Each
                                // of the three billing parcels then holds its own installment
                                // value.
                                atendimentoFaturamentoElretec.ValorFatura = operacaoPagamentoPdv.Valor;
                                // Storing the origin key on the new row is what lets a later
                                // resend of the same payment match the duplicate lookup above and
                                // be skipped.
                                atendimentoFaturamentoElretec.IdOrigemPdv = idOrigemPdv;
                                // Delivery bills (IsEntrega) are stored as not generated and not
                                // confirmed. Every !isEntrega block below is skipped for them, so
                                // they get billing and installment rows but no register lookup,
                                // receipt operation, cash or document movement, or receivable.
                                atendimentoFaturamentoElretec.IsGerado = !atendimentoElretec.Comanda.IsEntrega;
                                atendimentoFaturamentoElretec.IsConfirmado = !atendimentoElretec.Comanda.IsEntrega;
                                // This first save writes the row with the fields set so far,
                                // before any parcel row is built. The parcels saved later then
                                // point to a billing row that has already been saved.
                                entityManager.Save(atendimentoFaturamentoElretec);

                                // valor is the operation total. It feeds the receipt operation,
                                // the register or document movement credit, the contract
                                // ValorTotal and the formatted amount in every note text.
                                var valor = atendimentoFaturamentoElretec.ValorFatura;
                                // Read once from the comanda. It is the same value that set
                                // IsGerado and IsConfirmado just above, and it gates every
                                // register, movement and receivable block below.
                                var isEntrega = atendimentoElretec.Comanda.IsEntrega;
                                var registradoraAberturaElretec = default(RegistradoraAberturaVO);

                                // The register opening is looked up only for non-delivery bills,
                                // using the sale date. It stays null for deliveries, which is
                                // acceptable because only the !isEntrega blocks use it.
                                if (!isEntrega)
                                {
                                    // The terminal's register id goes to NewRegistradoraLoaded.
                                    // Only the date part of DataHora is passed, so the opening is
                                    // matched by day. With no non-fiscal entry in the bundle,
                                    // DataHora is the default DateTime, and its date, 0001-01-01,
                                    // is what gets passed.
                                    var registradora = NewRegistradoraLoaded(lancamentoNaoFiscalPdv.Registradora);
                                    // The opening id the terminal sent is used when the bundle
                                    // carries an opening record; otherwise null is passed.
                                    var financeiroRegistradoraId = registradoraAbertura?.RegistradoraAberturaGestorId;
                                    registradoraAberturaElretec = GetRegistradoraAbertura(entityManager,
                                        registradora, lancamentoNaoFiscalPdv.DataHora.Date, financeiroRegistradoraId);
                                }

                                // Cash is checked first. The remaining payment methods are checked
                                // in a fixed order: card or TEF, cheque, credit, then Pix.
                                var meioPagamento = formaPagamentoElretec.MeioPagamento;
                                // Because Dinheiro is tested first, a payment method flagged both
                                // as cash and as some other means is handled as cash.
                                if (meioPagamento.Dinheiro)
                                {
                                    // Tipo is set only on the object in memory here. It reaches
                                    // the database through the final partial save of the billing
                                    // row.
                                    atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Dinheiro;

                                    // The cash path never reads operacaoPagamentoParcelas. No
                                    // zero-installment check applies, and any installment records
                                    // sent with a cash operation are ignored.
                                    var atendimentoFaturamentoParcelaElretec = new AtendimentoFaturamentoParcelaVO();
                                    // Cash always produces exactly one parcel for the full amount,
                                    // issued and due on the sale date, whatever installment
                                    // records came with it.
                                    atendimentoFaturamentoParcelaElretec.Valor = atendimentoFaturamentoElretec.ValorFatura;
                                    atendimentoFaturamentoParcelaElretec.ValorProduto = atendimentoFaturamentoElretec.ValorFatura;
                                    atendimentoFaturamentoParcelaElretec.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                    atendimentoFaturamentoParcelaElretec.Emissao = lancamentoNaoFiscalPdv.DataHora.Date;
                                    atendimentoFaturamentoParcelaElretec.Vencimento = lancamentoNaoFiscalPdv.DataHora.Date;
                                    atendimentoFaturamentoParcelaElretec.Tipo = atendimentoFaturamentoElretec.Tipo;
                                    entityManager.Save(atendimentoFaturamentoParcelaElretec);

                                    if (!isEntrega)
                                    {
                                        // Example: atendimento 12 with a net total of 150.00 and a
                                        // cash payment of 50.00 gives "Atendimento Gourmet (12 -
                                        // <150.00 formatted>) Dinheiro <50.00 formatted>". The
                                        // ":0" format prints the id with no decimal places.
                                        var observacao = $"Atendimento Gourmet ({atendimentoElretec.Id:0} - " +
                                            $"{atendimentoElretec.ValorTotalLiquido.FormatCurrency()}) Dinheiro {valor.FormatCurrency()}";
                                        // Cash uses RecebimentoEspecie as the second type and
                                        // passes no installment count or spacing. The other
                                        // payment methods pass both.
                                        var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(
                                            atendimentoElretec.Operacao,
                                            formaPagamento,
                                            valor,
                                            TipoOperacaoFinanceiraEnum.VendaPDV,
                                            TipoOperacaoFinanceiraEnum.RegistradoraEspecie);
                                        operacaoRecebimento.Persisted = true;
                                        // The receipt operation is saved before the cash movement,
                                        // because the movement is linked to it right after the
                                        // helper returns.
                                        entityManager.Save(operacaoRecebimento);
                                        //Gera Movimentação de Caixa
                                        var movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(
                                            entityManager,
                                            empresa,
                                            usuario,
                                            atendimentoElretec.Operacao,
                                            atendimentoElretec.Cliente.Pessoa,
                                            registradoraAberturaElretec,
                                            valor,
                                            decimal.Zero,
                                            centroCusto,
                                            observacao,
                                            $"COO{lancamentoNaoFiscalPdv.NumCOO}",
                                            true,
                                            lancamentoNaoFiscalPdv.DataHora);
                                        // The helper's movement is stamped with the sale date and
                                        // time and linked to the receipt operation. Only those
                                        // three fields are re-saved.
                                        movimentacao.OperacaoRecebimento = operacaoRecebimento;
                                        movimentacao.Data = lancamentoNaoFiscalPdv.DataHora.Date;
                                        movimentacao.Hora = lancamentoNaoFiscalPdv.DataHora.TimeOfDay;
                                        // This partial save writes only the link, date and time.
                                        // Every other field of the movement stays as the helper
                                        // stored it.
                                        entityManager.Save(movimentacao,
                                            () => movimentacao.OperacaoRecebimento,
                                            () => movimentacao.Data,
                                            () => movimentacao.Hora);
                                    }
                                }
                                else
                                {
                                    // The default value is never used. Every path below either
                                    // assigns a receipt type from the payment method flags or
                                    // throws.
                                    var tipoOperacaoFinanceiraEnum = default(TipoOperacaoFinanceiraEnum);
                                    // Card and TEF share the card receipt type and the card branch
                                    // below. A payment method matching none of these flags is
                                    // rejected.
                                    if (meioPagamento.Cartao || meioPagamento.TEF) tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber;
                                    else if (meioPagamento.Cheque) tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoChequeReceber;
                                    else if (meioPagamento.Prazo) tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber;
                                    else if (meioPagamento.Pix) tipoOperacaoFinanceiraEnum = TipoOperacaoFinanceiraEnum.Pix;
                                    else throw new InvalidOperationException($"Meio de pagamento '{meioPagamento.DefaultText}' não permitido para essa operação.");

                                    // The count of installment records received for this
                                    // operation. It becomes the receipt operation's installment
                                    // count, the movement's QtdParcelas, the contract's
                                    // QuantidadeParcelas and the " - NX" suffix in the note texts.
                                    var quantidadeParcelas = operacaoPagamentoParcelas.Count;
                                    // Every non-cash payment method needs at least one installment
                                    // record. An operation that arrived without any stops the
                                    // import.
                                    if (quantidadeParcelas == 0) throw new InvalidOperationException(
                                        $"Forma de Pagamento '{formaPagamentoElretec.DefaultText}' não contém dados sobre o parcelamento.");

                                    // Installment spacing is used only when the payment method has
                                    // UsaMaxParcelas set; otherwise 0 days is passed.
                                    var diasEntreParcelas = formaPagamento.UsaMaxParcelas ? formaPagamento.DiasEntreParcelas : 0;
                                    
                                    // These are the same flags, in the same order, as the receipt
                                    // type selection above, so the branch taken always matches the
                                    // receipt type chosen.
                                    if (meioPagamento.Cartao || meioPagamento.TEF)
                                    {
                                        // Cast throws InvalidCastException if any installment is
                                        // not a card record. That exception is not an
                                        // InvalidOperationException, so it comes back through
                                        // ResultComErro.
                                        var cartoesPdv = operacaoPagamentoParcelas.Cast<OperacaoPagamentoCartaoVO>().ToArray();
                                        // The authorization, document number, network, brand, TEF
                                        // and credit flags are read from the first installment
                                        // only and applied to the whole payment.
                                        var cartaoPdv = cartoesPdv.FirstOrDefault();
                                        // cartaoPdv cannot be null here, because an empty
                                        // installment list was already rejected. The values read
                                        // from it are applied to the billing row, the card
                                        // contract and every card installment.
                                        var numeroAutorizacao = cartaoPdv.NrAutorizacao;
                                        var numeroDocumento = cartaoPdv.NrDoc;
                                        var redeCartaoId = cartaoPdv.RedeCartao;
                                        var bandeiraCartaoId = cartaoPdv.BandeiraCartao;

                                        // Network and brand are resolved from the terminal's ids,
                                        // with the terminal's network and administrator names also
                                        // passed in.
                                        var redeCartao = GetRedeCartao(entityManager, redeCartaoId, cartaoPdv.Rede);
                                        var bandeiraCartao = GetBandeiraCartao(entityManager, bandeiraCartaoId, cartaoPdv.Administradora);

                                        // These card fields are set in memory only. All of them
                                        // are among the columns named in the final partial save of
                                        // the billing row.
                                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Cartao;
                                        atendimentoFaturamentoElretec.NumeroAutorizacao = numeroAutorizacao;
                                        atendimentoFaturamentoElretec.NumeroDoc = numeroDocumento;
                                        atendimentoFaturamentoElretec.RedeCartao = redeCartao;
                                        atendimentoFaturamentoElretec.BandeiraCartao = bandeiraCartao;
                                        atendimentoFaturamentoElretec.IsTEF = cartaoPdv.IsTef;
                                        atendimentoFaturamentoElretec.IsCredito = cartaoPdv.IsCredito;

                                        // One billing parcel per terminal card installment, in
                                        // bundle order. Each takes its own value, issue date and
                                        // due date, with the time parts dropped.
                                        foreach (var cartaoPdvParcela in cartoesPdv)
                                        {
                                            var atendimentoFaturamentoParcelaElretec = new AtendimentoFaturamentoParcelaVO();
                                            atendimentoFaturamentoParcelaElretec.Valor = cartaoPdvParcela.Valor;
                                            atendimentoFaturamentoParcelaElretec.ValorProduto = cartaoPdvParcela.Valor;
                                            atendimentoFaturamentoParcelaElretec.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                            atendimentoFaturamentoParcelaElretec.Emissao = cartaoPdvParcela.Emissao.Date;
                                            atendimentoFaturamentoParcelaElretec.Vencimento = cartaoPdvParcela.Vencimento.Date;
                                            atendimentoFaturamentoParcelaElretec.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            entityManager.Save(atendimentoFaturamentoParcelaElretec);
                                        }

                                        if (!isEntrega)
                                        {
                                            // The note text tells TEF from POS, for example
                                            // "Atendimento Gourmet (12 - <total>) TEF <value>".
                                            // Credit payments add the count, such as " - 3X".
                                            var observacao = atendimentoFaturamentoElretec.IsTEF ?
                                                $"Atendimento Gourmet ({atendimentoFaturamentoElretec.Atendimento.Id:0} - " +
                                                $"{atendimentoFaturamentoElretec.Atendimento.ValorTotalLiquido.FormatCurrency()}) TEF {valor.FormatCurrency()}" :
                                                $"Atendimento Gourmet ({atendimentoFaturamentoElretec.Atendimento.Id:0} - " +
                                                $"{atendimentoFaturamentoElretec.Atendimento.ValorTotalLiquido.FormatCurrency()}) POS {valor.FormatCurrency()}";
                                            // The count suffix is added only for credit card
                                            // payments.
                                            if (atendimentoFaturamentoElretec.IsCredito && quantidadeParcelas > 0)
                                                observacao += $" - {quantidadeParcelas}X";
                                            // Unlike cash, the card receipt operation carries the
                                            // card receipt type, the received installment count
                                            // and the spacing computed above.
                                            var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(
                                                atendimentoFaturamentoElretec.Atendimento.Operacao,
                                                formaPagamento,
                                                valor,
                                                TipoOperacaoFinanceiraEnum.VendaPDV,
                                                tipoOperacaoFinanceiraEnum,
                                                quantidadeParcelas,
                                                diasEntreParcelas);
                                            operacaoRecebimento.Persisted = true;
                                            entityManager.Save(operacaoRecebimento);

                                            // Card, cheque and credit each get one document
                                            // movement for the full amount, credited to the
                                            // register opening. Each receivable installment points
                                            // back to it.
                                            var movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
                                            movimentacaoDocumento.Operacao = atendimentoFaturamentoElretec.Atendimento.Operacao;
                                            movimentacaoDocumento.OperacaoRecebimento = operacaoRecebimento;
                                            movimentacaoDocumento.Usuario = usuario;
                                            movimentacaoDocumento.DataHora = lancamentoNaoFiscalPdv.DataHora;
                                            movimentacaoDocumento.Data = lancamentoNaoFiscalPdv.DataHora.Date;
                                            movimentacaoDocumento.Hora = lancamentoNaoFiscalPdv.DataHora.TimeOfDay;
                                            // The received installment count is stored on the
                                            // movement, while Credito carries the full operation
                                            // total, not a single installment.
                                            movimentacaoDocumento.QtdParcelas = quantidadeParcelas;
                                            movimentacaoDocumento.Credito = valor;
                                            movimentacaoDocumento.Debito = decimal.Zero;
                                            // Inside this !isEntrega block the opening lookup has
                                            // always run, so this holds whatever
                                            // GetRegistradoraAbertura returned for the sale date.
                                            movimentacaoDocumento.RegistradoraAbertura = registradoraAberturaElretec;
                                            movimentacaoDocumento.CentroCusto = centroCusto;
                                            // For card payments the person is always the bill's
                                            // customer. The cheque and credit branches may replace
                                            // it with a customer taken from the first installment.
                                            movimentacaoDocumento.Pessoa = atendimentoFaturamentoElretec.Atendimento.Cliente.Pessoa;
                                            // The movement number is "COO" followed by the coupon
                                            // number with no decimals, for example "COO1234".
                                            // Every receivable installment copies it into
                                            // Referencia.
                                            movimentacaoDocumento.NumeroDocumento = $"COO{lancamentoNaoFiscalPdv.NumCOO:0}";
                                            movimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            movimentacaoDocumento.Observacao = observacao;
                                            movimentacaoDocumento.Persisted = true;
                                            // FormatValues is applied to Observacao just before
                                            // saving, so the stored note may differ from the
                                            // string built above.
                                            Veltatec.Data.Utils.EntityUtils.FormatValues(movimentacaoDocumento, e => e.Observacao);
                                            entityManager.Save(movimentacaoDocumento);

                                            // One card inclusion record is kept per operation and
                                            // company. It is created only when the first card
                                            // payment of that operation is posted, and later
                                            // payments reuse it.
                                            var cartaoInclusao = new CartaoReceberOperacaoInclusaoVO();
                                            // The lookup matches both the operation id and its
                                            // company id. Two card payments in the same bundle
                                            // under the same operation therefore share one
                                            // inclusion record.
                                            cartaoInclusao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(entityManager, 
                                                cartaoInclusao, 
                                                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                                                    () => cartaoInclusao.Operacao.Id == atendimentoFaturamentoElretec.Atendimento.Operacao.Id,
                                                    () => cartaoInclusao.Operacao.Empresa.Id == atendimentoFaturamentoElretec.Atendimento.Operacao.Empresa.Id));
                                            if(cartaoInclusao == null)
                                            {
                                                cartaoInclusao = new CartaoReceberOperacaoInclusaoVO();
                                                cartaoInclusao.Operacao = atendimentoFaturamentoElretec.Atendimento.Operacao;
                                                cartaoInclusao.Persisted = true;
                                                entityManager.Save(cartaoInclusao);
                                            }

                                            // All contracts and installments created here start in
                                            // the open state.
                                            var documentoSituacao = NewDocumentoSituacaoLoaded(DocumentoSituacaoEnum.Aberto);

                                            // For card payments the contract customer is always
                                            // the bill's customer; card installments carry no
                                            // customer override.
                                            var clienteId = atendimentoFaturamentoElretec.Atendimento.Cliente.Id;
                                            var documentoContratoReceber = new DocumentoContratoReceberVO();
                                            documentoContratoReceber.OperacaoRecebimento = operacaoRecebimento;
                                            // Only the customer id is needed here, passed to
                                            // NewClienteVwLoaded.
                                            documentoContratoReceber.Cliente = NewClienteVwLoaded(clienteId);
                                            // The contract takes its issue and due date and time
                                            // from the first installment.
                                            documentoContratoReceber.DataEmissao = cartaoPdv.Emissao.Date;
                                            documentoContratoReceber.HoraEmissao = cartaoPdv.Emissao.TimeOfDay;
                                            documentoContratoReceber.DataVencimento = cartaoPdv.Vencimento.Date;
                                            documentoContratoReceber.HoraVencimento = cartaoPdv.Vencimento.TimeOfDay;
                                            documentoContratoReceber.Empresa = empresa;
                                            documentoContratoReceber.QuantidadeParcelas = quantidadeParcelas;
                                            documentoContratoReceber.ValorTotal = valor;
                                            // Per-installment value comes from the total and the
                                            // installment count through GetValorParcela. The
                                            // individual installment rows use the terminal's own
                                            // values.
                                            documentoContratoReceber.ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(
                                                documentoContratoReceber.ValorTotal, documentoContratoReceber.QuantidadeParcelas);
                                            documentoContratoReceber.Observacao = observacao;
                                            documentoContratoReceber.Situacao = documentoSituacao;
                                            documentoContratoReceber.Persisted = true;
                                            entityManager.Save(documentoContratoReceber);

                                            // The card contract links to the generic receivable
                                            // contract and holds the authorization and document
                                            // numbers taken from the first installment.
                                            var cartaoContratoReceber = new CartaoContratoReceberVO();
                                            cartaoContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
                                            cartaoContratoReceber.NumeroAutorizacao = numeroAutorizacao;
                                            cartaoContratoReceber.NumeroDoc = numeroDocumento;
                                            cartaoContratoReceber.Persisted = true;
                                            entityManager.Save(cartaoContratoReceber);

                                            // One receivable installment and one card installment
                                            // are written per terminal installment, both linked to
                                            // the same contract and movement.
                                            foreach (var cartaoPdvParcela in cartoesPdv)
                                            {
                                                // One generic receivable per card installment,
                                                // linked to the shared contract, the receipt
                                                // operation, the cost center and the document
                                                // movement.
                                                var documentoParcelaReceber = new DocumentoParcelaReceberVO();
                                                documentoParcelaReceber.Situacao = documentoSituacao;
                                                documentoParcelaReceber.DataEmissao = cartaoPdvParcela.Emissao.Date;
                                                // Issue time comes from GetHoraEmissao, not directly
                                                // from Emissao.TimeOfDay as the due time does.
                                                documentoParcelaReceber.HoraEmissao = GetHoraEmissao(cartaoPdvParcela);
                                                documentoParcelaReceber.DataVencimento = cartaoPdvParcela.Vencimento.Date;
                                                documentoParcelaReceber.HoraVencimento = cartaoPdvParcela.Vencimento.TimeOfDay;
                                                // The installment number comes from the terminal
                                                // record as sent. It is also used in Observacoes and
                                                // is set before the document number is generated.
                                                documentoParcelaReceber.Parcela = cartaoPdvParcela.Parcela;
                                                documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                                                documentoParcelaReceber.ValorCapitalTotal = cartaoPdvParcela.Valor;
                                                // Nothing is settled yet, so the remaining value
                                                // starts equal to the capital. A 33.34 installment,
                                                // for example, stores capital 33.34, remaining 33.34
                                                // and settled 0.
                                                documentoParcelaReceber.ValorRestante = cartaoPdvParcela.Valor;
                                                documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                                                documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                                                documentoParcelaReceber.CentroCusto = centroCusto;
                                                documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                                                documentoParcelaReceber.Tipo = DocumentoTipoEnum.Cartao;
                                                // Daily interest is read from company preferences
                                                // once for each installment.
                                                documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(
                                                    entityManager, empresa, false);
                                                documentoParcelaReceber.Persisted = true;
                                                // Example: the card note followed by " Parcela 2"
                                                // for the second installment.
                                                documentoParcelaReceber.Observacoes = $"{observacao} Parcela {documentoParcelaReceber.Parcela}";
                                                // The document number is generated after Parcela and
                                                // the other fields are set, because the installment
                                                // itself is passed to the generator.
                                                documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(
                                                    documentoParcelaReceber);
                                                // Every installment of this payment gets the same
                                                // reference, for example "COO1234", matching the
                                                // document movement's number.
                                                documentoParcelaReceber.Referencia = movimentacaoDocumento.NumeroDocumento;
                                                documentoParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                                                // The bearer is resolved from the terminal's payment
                                                // method object, once per installment.
                                                documentoParcelaReceber.Portador = GetPortador(entityManager, formaPagamentoElretec);
                                                // The financial record is assigned before the save,
                                                // so it is stored with the row.
                                                FinanceiroBusiness.AtribuirRegistroFinanceiro(entityManager, empresa, documentoParcelaReceber);
                                                entityManager.Save(documentoParcelaReceber);

                                                // The card installment record is the card-specific
                                                // side of the receivable just saved, and it points
                                                // to the card contract.
                                                var cartaoParcelaReceber = new CartaoParcelaReceberVO();
                                                cartaoParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                                                cartaoParcelaReceber.CartaoContratoReceber = cartaoContratoReceber;
                                                // The TEF, network, brand and credit values come
                                                // from the billing row, so every installment repeats
                                                // what the first terminal record supplied.
                                                cartaoParcelaReceber.IsTEF = atendimentoFaturamentoElretec.IsTEF;
                                                cartaoParcelaReceber.RedeCartao = atendimentoFaturamentoElretec.RedeCartao;
                                                cartaoParcelaReceber.BandeiraCartao = atendimentoFaturamentoElretec.BandeiraCartao;
                                                cartaoParcelaReceber.IsCredito = atendimentoFaturamentoElretec.IsCredito;
                                                // Card fee is looked up by company, network, brand,
                                                // payment method and credit flag, and stored on each
                                                // installment.
                                                cartaoParcelaReceber.TaxaCartao = ContaReceberCartaoBusiness.GetTaxaCartao(entityManager,
                                                    empresa, atendimentoFaturamentoElretec.RedeCartao, atendimentoFaturamentoElretec.BandeiraCartao, 
                                                    atendimentoFaturamentoElretec.FormaPagamento, atendimentoFaturamentoElretec.IsCredito);
                                                cartaoParcelaReceber.Persisted = true;
                                                entityManager.Save(cartaoParcelaReceber);
                                            }
                                        }
                                    }
                                    else if (meioPagamento.Cheque)
                                    {
                                        // As with cards, Cast throws InvalidCastException if any
                                        // installment of a cheque operation is not a cheque
                                        // record, and that error is reported through
                                        // ResultComErro.
                                        var chequesPdv = operacaoPagamentoParcelas.Cast<OperacaoPagamentoChequeVO>().ToArray();
                                        // The first cheque supplies the contract dates and the
                                        // optional customer override for the whole payment.
                                        var chequePdv = chequesPdv.FirstOrDefault();

                                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Cheque;
                                        // One billing parcel per cheque, each with its own value,
                                        // issue date and due date.
                                        foreach (var chequePdvParcela in chequesPdv)
                                        {
                                            var atendimentoFaturamentoParcelaElretec = new AtendimentoFaturamentoParcelaVO();
                                            atendimentoFaturamentoParcelaElretec.Valor = chequePdvParcela.Valor;
                                            atendimentoFaturamentoParcelaElretec.ValorProduto = chequePdvParcela.Valor;
                                            atendimentoFaturamentoParcelaElretec.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                            atendimentoFaturamentoParcelaElretec.Emissao = chequePdvParcela.Emissao.Date;
                                            atendimentoFaturamentoParcelaElretec.Vencimento = chequePdvParcela.Vencimento.Date;
                                            atendimentoFaturamentoParcelaElretec.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            entityManager.Save(atendimentoFaturamentoParcelaElretec);
                                        }

                                        if (!isEntrega)
                                        {
                                            // The count suffix is always added for cheques, even
                                            // for a single one. Two cheques totalling 80.00, for
                                            // example, end in "Cheque <80.00 formatted> - 2X".
                                            var observacao = $"Atendimento Gourmet ({atendimentoFaturamentoElretec.Atendimento.Id:0} - " +
                                                   $"{atendimentoFaturamentoElretec.Atendimento.ValorTotalLiquido.FormatCurrency()}) " +
                                                   $"Cheque {valor.FormatCurrency()} - {quantidadeParcelas}X";
                                            var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(
                                                atendimentoFaturamentoElretec.Atendimento.Operacao,
                                                formaPagamento,
                                                valor,
                                                TipoOperacaoFinanceiraEnum.VendaPDV,
                                                tipoOperacaoFinanceiraEnum,
                                                quantidadeParcelas,
                                                diasEntreParcelas);
                                            operacaoRecebimento.Persisted = true;
                                            entityManager.Save(operacaoRecebimento);

                                            //Gera Movimentação de Caixa
                                            var pagamentoPdv = chequesPdv.FirstOrDefault();
                                            var pessoa = atendimentoFaturamentoElretec.Atendimento.Cliente.Pessoa;
                                            // When the cheque names a customer, that customer's
                                            // person is put on the movement instead of the bill's
                                            // customer.
                                            if (pagamentoPdv.Cliente != null)
                                            {
                                                var clienteElretec = new ClienteVW();
                                                // GetCliente is asked to load only Pessoa.Id for the
                                                // customer the cheque names, and that person then
                                                // replaces the bill's customer.
                                                clienteElretec = GetCliente(entityManager, pagamentoPdv.Cliente, Veltatec.Data.Framework.Criteria
                                                    .ExpressionList.New(() => clienteElretec.Pessoa.Id));
                                                pessoa = clienteElretec.Pessoa;
                                            }

                                            var movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
                                            // This points at the atendimento's operation through
                                            // the loaded atendimento directly. It is the same
                                            // object the card branch reaches through the billing
                                            // row.
                                            movimentacaoDocumento.Operacao = atendimentoElretec.Operacao;
                                            movimentacaoDocumento.OperacaoRecebimento = operacaoRecebimento;
                                            movimentacaoDocumento.Usuario = usuario;
                                            movimentacaoDocumento.DataHora = lancamentoNaoFiscalPdv.DataHora;
                                            movimentacaoDocumento.Data = lancamentoNaoFiscalPdv.DataHora.Date;
                                            movimentacaoDocumento.Hora = lancamentoNaoFiscalPdv.DataHora.TimeOfDay;
                                            movimentacaoDocumento.QtdParcelas = quantidadeParcelas;
                                            movimentacaoDocumento.Credito = valor;
                                            movimentacaoDocumento.Debito = decimal.Zero;
                                            movimentacaoDocumento.RegistradoraAbertura = registradoraAberturaElretec;
                                            movimentacaoDocumento.CentroCusto = centroCusto;
                                            movimentacaoDocumento.Pessoa = pessoa;
                                            movimentacaoDocumento.NumeroDocumento = $"COO{lancamentoNaoFiscalPdv.NumCOO:0}";
                                            movimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            movimentacaoDocumento.Observacao = observacao;
                                            movimentacaoDocumento.Persisted = true;
                                            Veltatec.Data.Utils.EntityUtils.FormatValues(movimentacaoDocumento, e => e.Observacao);
                                            entityManager.Save(movimentacaoDocumento);

                                            // As with cards, one cheque inclusion record is kept
                                            // per operation and company, looked up by both ids and
                                            // created only when none exists yet.
                                            var chequeInclusao = new ChequeReceberOperacaoInclusaoVO();
                                            chequeInclusao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(entityManager, 
                                                chequeInclusao, 
                                                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                                                    () => chequeInclusao.Operacao.Id == atendimentoFaturamentoElretec.Atendimento.Operacao.Id,
                                                    () => chequeInclusao.Operacao.Empresa.Id == atendimentoFaturamentoElretec.Atendimento.Operacao.Empresa.Id));
                                            if(chequeInclusao == null)
                                            {
                                                chequeInclusao = new ChequeReceberOperacaoInclusaoVO();
                                                chequeInclusao.Operacao = atendimentoFaturamentoElretec.Atendimento.Operacao;
                                                chequeInclusao.Persisted = true;
                                                entityManager.Save(chequeInclusao);
                                            }

                                            var documentoSituacao = NewDocumentoSituacaoLoaded(DocumentoSituacaoEnum.Aberto);

                                            // The bill's customer is the default; the override on
                                            // the first cheque replaces it.
                                            var clienteId = atendimentoFaturamentoElretec.Atendimento.Cliente.Id;
                                            // The contract customer follows the same override as
                                            // the movement person.
                                            if (chequePdv.Cliente != null) clienteId = chequePdv.Cliente.Id;
                                            var documentoContratoReceber = new DocumentoContratoReceberVO();
                                            documentoContratoReceber.OperacaoRecebimento = operacaoRecebimento;
                                            documentoContratoReceber.Cliente = NewClienteVwLoaded(clienteId);
                                            documentoContratoReceber.DataEmissao = chequePdv.Emissao.Date;
                                            documentoContratoReceber.HoraEmissao = chequePdv.Emissao.TimeOfDay;
                                            documentoContratoReceber.DataVencimento = chequePdv.Vencimento.Date;
                                            documentoContratoReceber.HoraVencimento = chequePdv.Vencimento.TimeOfDay;
                                            documentoContratoReceber.Empresa = empresa;
                                            documentoContratoReceber.QuantidadeParcelas = quantidadeParcelas;
                                            documentoContratoReceber.ValorTotal = valor;
                                            documentoContratoReceber.ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(
                                                documentoContratoReceber.ValorTotal, documentoContratoReceber.QuantidadeParcelas);
                                            documentoContratoReceber.Observacao = observacao;
                                            documentoContratoReceber.Situacao = documentoSituacao;
                                            documentoContratoReceber.Persisted = true;
                                            entityManager.Save(documentoContratoReceber);

                                            // The cheque contract only links to the generic
                                            // contract. Cheque data such as bank, agency and
                                            // number is stored per installment.
                                            var chequeContratoReceber = new ChequeContratoReceberVO();
                                            chequeContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
                                            chequeContratoReceber.Persisted = true;
                                            entityManager.Save(chequeContratoReceber);

                                            // One generic receivable plus one cheque installment
                                            // per terminal cheque. They are filled the same way as
                                            // the card installments, except for Tipo and the
                                            // cheque-specific details.
                                            foreach (var chequePdvParcela in chequesPdv)
                                            {
                                                var documentoParcelaReceber = new DocumentoParcelaReceberVO();
                                                documentoParcelaReceber.Situacao = documentoSituacao;
                                                documentoParcelaReceber.DataEmissao = chequePdvParcela.Emissao.Date;
                                                documentoParcelaReceber.HoraEmissao = GetHoraEmissao(chequePdvParcela);
                                                documentoParcelaReceber.DataVencimento = chequePdvParcela.Vencimento.Date;
                                                documentoParcelaReceber.HoraVencimento = chequePdvParcela.Vencimento.TimeOfDay;
                                                documentoParcelaReceber.Parcela = chequePdvParcela.Parcela;
                                                documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                                                documentoParcelaReceber.ValorCapitalTotal = chequePdvParcela.Valor;
                                                documentoParcelaReceber.ValorRestante = chequePdvParcela.Valor;
                                                documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                                                documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                                                documentoParcelaReceber.CentroCusto = centroCusto;
                                                documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                                                // The receivable type here is Cheque. Card
                                                // installments use Cartao and credit installments
                                                // use Boleto.
                                                documentoParcelaReceber.Tipo = DocumentoTipoEnum.Cheque;
                                                documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(entityManager,
                                                    empresa, false);
                                                documentoParcelaReceber.Persisted = true;
                                                documentoParcelaReceber.Observacoes = $"{observacao} Parcela {documentoParcelaReceber.Parcela}";
                                                documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(
                                                    documentoParcelaReceber);
                                                documentoParcelaReceber.Referencia = movimentacaoDocumento.NumeroDocumento;
                                                documentoParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                                                documentoParcelaReceber.Portador = GetPortador(entityManager, formaPagamentoElretec);
                                                FinanceiroBusiness.AtribuirRegistroFinanceiro(entityManager, empresa, documentoParcelaReceber);
                                                entityManager.Save(documentoParcelaReceber);

                                                // Each cheque installment keeps its own agency,
                                                // bank, account, cheque number and holder data,
                                                // taken from the matching terminal record.
                                                var chequeParcelaReceber = new ChequeParcelaReceberVO();
                                                chequeParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                                                chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;
                                                chequeParcelaReceber.Persisted = true;
                                                chequeParcelaReceber.Agencia = chequePdvParcela.Agencia;
                                                chequeParcelaReceber.Banco = new FinanceiroBancoVO();
                                                // The bank is attached by id only and marked loaded,
                                                // so no bank row is fetched here.
                                                chequeParcelaReceber.Banco.SetEntityId(chequePdvParcela.Banco.Id);
                                                chequeParcelaReceber.Banco.MakeLoaded();
                                                chequeParcelaReceber.ChequeContratoReceber = chequeContratoReceber;
                                                chequeParcelaReceber.CpfCnpjEmitente = chequePdvParcela.TitularCpfCnpj;
                                                chequeParcelaReceber.Emitente = chequePdvParcela.TitularNome;
                                                chequeParcelaReceber.Fone = chequePdvParcela.TitularFone;
                                                chequeParcelaReceber.NumeroConta = chequePdvParcela.NumeroConta;
                                                chequeParcelaReceber.NumeroCheque = chequePdvParcela.NumeroCheque;
                                                chequeParcelaReceber.Persisted = true;
                                                entityManager.Save(chequeParcelaReceber);
                                            }
                                        }
                                    }
                                    else if (meioPagamento.Prazo)
                                    {
                                        // Credit (prazo) installments become receivables of type
                                        // Boleto, grouped under a duplicata contract.
                                        var prazosPdv = operacaoPagamentoParcelas.Cast<OperacaoPagamentoPrazoVO>().ToArray();

                                        // Credit payments are billed as Duplicata, while their
                                        // receivables are typed as Boleto further down.
                                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Duplicata;
                                        // One billing parcel per credit installment, in bundle
                                        // order, with that installment's value and dates.
                                        foreach (var prazoPdvParcela in prazosPdv)
                                        {
                                            var atendimentoFaturamentoParcelaElretec = new AtendimentoFaturamentoParcelaVO();
                                            atendimentoFaturamentoParcelaElretec.Valor = prazoPdvParcela.Valor;
                                            atendimentoFaturamentoParcelaElretec.ValorProduto = prazoPdvParcela.Valor;
                                            atendimentoFaturamentoParcelaElretec.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                            atendimentoFaturamentoParcelaElretec.Emissao = prazoPdvParcela.Emissao.Date;
                                            atendimentoFaturamentoParcelaElretec.Vencimento = prazoPdvParcela.Vencimento.Date;
                                            atendimentoFaturamentoParcelaElretec.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            entityManager.Save(atendimentoFaturamentoParcelaElretec);
                                        }

                                        if (!isEntrega)
                                        {
                                            // Example: three installments totalling 90.00 give
                                            // "Prazo <90.00 formatted> - 3X".
                                            var observacao = $"Atendimento Gourmet ({atendimentoFaturamentoElretec.Atendimento.Id:0} - " +
                                                    $"{atendimentoFaturamentoElretec.Atendimento.ValorTotalLiquido.FormatCurrency()}) " +
                                                    $"Prazo {valor.FormatCurrency()} - {quantidadeParcelas}X";
                                            
                                            var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(
                                                atendimentoFaturamentoElretec.Atendimento.Operacao,
                                                formaPagamento,
                                                valor,
                                                TipoOperacaoFinanceiraEnum.VendaPDV,
                                                tipoOperacaoFinanceiraEnum,
                                                quantidadeParcelas,
                                                diasEntreParcelas);
                                            operacaoRecebimento.Persisted = true;
                                            entityManager.Save(operacaoRecebimento);

                                            //Gera Movimentação de Caixa
                                            var pagamentoPdv = prazosPdv.FirstOrDefault();
                                            var pessoa = atendimentoFaturamentoElretec.Atendimento.Cliente.Pessoa;
                                            // The first credit installment's customer, when
                                            // present, overrides the bill's customer both for the
                                            // movement person and for the contract.
                                            if (pagamentoPdv.Cliente != null)
                                            {
                                                var clienteElretec = new ClienteVW();
                                                clienteElretec = GetCliente(entityManager, pagamentoPdv.Cliente, Veltatec.Data.Framework.Criteria
                                                    .ExpressionList.New(() => clienteElretec.Pessoa.Id));
                                                pessoa = clienteElretec.Pessoa;
                                            }

                                            var movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
                                            movimentacaoDocumento.Operacao = atendimentoFaturamentoElretec.Atendimento.Operacao;
                                            movimentacaoDocumento.OperacaoRecebimento = operacaoRecebimento;
                                            movimentacaoDocumento.Usuario = usuario;
                                            movimentacaoDocumento.DataHora = lancamentoNaoFiscalPdv.DataHora;
                                            movimentacaoDocumento.Data = lancamentoNaoFiscalPdv.DataHora.Date;
                                            movimentacaoDocumento.Hora = lancamentoNaoFiscalPdv.DataHora.TimeOfDay;
                                            movimentacaoDocumento.QtdParcelas = quantidadeParcelas;
                                            movimentacaoDocumento.Credito = valor;
                                            movimentacaoDocumento.Debito = decimal.Zero;
                                            movimentacaoDocumento.RegistradoraAbertura = registradoraAberturaElretec;
                                            movimentacaoDocumento.CentroCusto = centroCusto;
                                            movimentacaoDocumento.Pessoa = pessoa;
                                            movimentacaoDocumento.NumeroDocumento = $"COO{lancamentoNaoFiscalPdv.NumCOO:0}";
                                            movimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            movimentacaoDocumento.Observacao = observacao;
                                            movimentacaoDocumento.Persisted = true;
                                            Veltatec.Data.Utils.EntityUtils.FormatValues(movimentacaoDocumento, e => e.Observacao);
                                            entityManager.Save(movimentacaoDocumento);

                                            // As for cards and cheques, one duplicata inclusion
                                            // record is kept per operation and company and is
                                            // created only if none exists yet.
                                            var duplicataInclusao = new DuplicataReceberOperacaoInclusaoVO();
                                            duplicataInclusao = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(entityManager, 
                                                duplicataInclusao, 
                                                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                                                    () => duplicataInclusao.Operacao.Id == atendimentoFaturamentoElretec.Atendimento.Operacao.Id,
                                                    () => duplicataInclusao.Operacao.Empresa.Id == atendimentoFaturamentoElretec.Atendimento.Operacao.Empresa.Id));
                                            if(duplicataInclusao == null)
                                            {
                                                duplicataInclusao = new DuplicataReceberOperacaoInclusaoVO();
                                                duplicataInclusao.Operacao = atendimentoFaturamentoElretec.Atendimento.Operacao;
                                                duplicataInclusao.Persisted = true;
                                                entityManager.Save(duplicataInclusao);
                                            }

                                            var documentoSituacao = NewDocumentoSituacaoLoaded(DocumentoSituacaoEnum.Aberto);

                                            var clienteId = atendimentoFaturamentoElretec.Atendimento.Cliente.Id;
                                            // Same override as for the movement person: the first
                                            // installment's customer, when present, becomes the
                                            // contract customer.
                                            if (pagamentoPdv.Cliente != null) clienteId = pagamentoPdv.Cliente.Id;
                                            var documentoContratoReceber = new DocumentoContratoReceberVO();
                                            documentoContratoReceber.OperacaoRecebimento = operacaoRecebimento;
                                            documentoContratoReceber.Cliente = NewClienteVwLoaded(clienteId);
                                            documentoContratoReceber.DataEmissao = pagamentoPdv.Emissao.Date;
                                            documentoContratoReceber.HoraEmissao = pagamentoPdv.Emissao.TimeOfDay;
                                            documentoContratoReceber.DataVencimento = pagamentoPdv.Vencimento.Date;
                                            documentoContratoReceber.HoraVencimento = pagamentoPdv.Vencimento.TimeOfDay;
                                            documentoContratoReceber.Empresa = empresa;
                                            documentoContratoReceber.QuantidadeParcelas = quantidadeParcelas;
                                            documentoContratoReceber.ValorTotal = valor;
                                            documentoContratoReceber.ValorPorParcela = Veltatec.Business.Operacoes.Financeiro.ContasReceber.ContaReceberDocumentoParcelaBusiness.GetValorParcela(
                                                documentoContratoReceber.ValorTotal, documentoContratoReceber.QuantidadeParcelas);
                                            documentoContratoReceber.Observacao = observacao;
                                            documentoContratoReceber.Situacao = documentoSituacao;
                                            documentoContratoReceber.Persisted = true;
                                            entityManager.Save(documentoContratoReceber);

                                            // The duplicata contract only links to the generic
                                            // receivable contract, and each duplicata installment
                                            // below points back to it.
                                            var duplicataContratoReceber = new DuplicataContratoReceberVO();
                                            duplicataContratoReceber.DocumentoContratoReceber = documentoContratoReceber;
                                            duplicataContratoReceber.Persisted = true;
                                            entityManager.Save(duplicataContratoReceber);

                                            // One generic receivable plus one duplicata
                                            // installment per credit installment, built the same
                                            // way as in the cheque branch.
                                            foreach (var prazoPdvParcela in prazosPdv)
                                            {
                                                var documentoParcelaReceber = new DocumentoParcelaReceberVO();
                                                documentoParcelaReceber.Situacao = documentoSituacao;
                                                documentoParcelaReceber.DataEmissao = prazoPdvParcela.Emissao.Date;
                                                documentoParcelaReceber.HoraEmissao = GetHoraEmissao(prazoPdvParcela);
                                                documentoParcelaReceber.DataVencimento = prazoPdvParcela.Vencimento.Date;
                                                documentoParcelaReceber.HoraVencimento = prazoPdvParcela.Vencimento.TimeOfDay;
                                                documentoParcelaReceber.Parcela = prazoPdvParcela.Parcela;
                                                documentoParcelaReceber.ValorLiquidado = decimal.Zero;
                                                documentoParcelaReceber.ValorCapitalTotal = prazoPdvParcela.Valor;
                                                documentoParcelaReceber.ValorRestante = prazoPdvParcela.Valor;
                                                documentoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                                                documentoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                                                documentoParcelaReceber.CentroCusto = centroCusto;
                                                documentoParcelaReceber.DocumentoContratoReceber = documentoContratoReceber;
                                                documentoParcelaReceber.Tipo = DocumentoTipoEnum.Boleto;
                                                documentoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(
                                                    entityManager, empresa, false);
                                                documentoParcelaReceber.Persisted = true;
                                                documentoParcelaReceber.Observacoes = $"{observacao} Parcela {documentoParcelaReceber.Parcela}";
                                                documentoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(
                                                    documentoParcelaReceber);
                                                documentoParcelaReceber.Referencia = movimentacaoDocumento.NumeroDocumento;
                                                documentoParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                                                documentoParcelaReceber.Portador = GetPortador(entityManager, formaPagamentoElretec);
                                                FinanceiroBusiness.AtribuirRegistroFinanceiro(entityManager, empresa, documentoParcelaReceber);
                                                entityManager.Save(documentoParcelaReceber);

                                                // The duplicata installment links the receivable
                                                // just saved to the duplicata contract. It carries
                                                // no further data of its own.
                                                var duplicataParcelaReceber = new DuplicataParcelaReceberVO();
                                                duplicataParcelaReceber.DocumentoParcelaReceber = documentoParcelaReceber;
                                                duplicataParcelaReceber.DuplicataContratoReceber = duplicataContratoReceber;
                                                duplicataParcelaReceber.Persisted = true;
                                                entityManager.Save(duplicataParcelaReceber);
                                            }
                                        }
                                    }
                                    else if (meioPagamento.Pix)
                                    {
                                        // Pix allows one installment only. A payment with more is
                                        // rejected, and one with zero was already rejected above.
                                        if (quantidadeParcelas > 1) throw new InvalidOperationException(
                                            $"Forma de Pagamento '{formaPagamentoElretec.DefaultText}' contém quantidade ({quantidadeParcelas}) de parcelamento inválida.");
                                        var contaBancariaGestorId = default(double?);
                                        var descricaoPagador = default(string);
                                        // The account id and payer description are read from the
                                        // first installment only. If that installment is not a Pix
                                        // record, both stay null.
                                        var pagamentoPdv = operacaoPagamentoParcelas.FirstOrDefault();
                                        if (pagamentoPdv is OperacaoPagamentoPixVO pixPdv)
                                        {
                                            // The null-conditional leaves the account id null when
                                            // the Pix record carries no ContaBancaria.
                                            contaBancariaGestorId = pixPdv.ContaBancaria?.Id;
                                            descricaoPagador = pixPdv.DescricaoPagador;
                                        }
                                        // The bank account is resolved from the company and the
                                        // terminal's account id, which may be null.
                                        var contaBancaria = GetContaBancariaPix(entityManager, empresaId, contaBancariaGestorId);
                                        atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Pix;
                                        // The account and payer description are set in memory and
                                        // written by the final partial save, which names both
                                        // columns.
                                        atendimentoFaturamentoElretec.ContaBancaria = contaBancaria;
                                        atendimentoFaturamentoElretec.DescricaoPagador = descricaoPagador;

                                        var atendimentoFaturamentoParcelaElretec = new AtendimentoFaturamentoParcelaVO();
                                        // The Pix parcel takes the installment record's own Valor,
                                        // while the billing row holds the operation total. The two
                                        // values are not compared.
                                        atendimentoFaturamentoParcelaElretec.Valor = pagamentoPdv.Valor;
                                        atendimentoFaturamentoParcelaElretec.ValorProduto = pagamentoPdv.Valor;
                                        atendimentoFaturamentoParcelaElretec.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                        atendimentoFaturamentoParcelaElretec.Emissao = pagamentoPdv.Emissao.Date;
                                        // A Pix parcel is due on its issue date.
                                        atendimentoFaturamentoParcelaElretec.Vencimento = pagamentoPdv.Emissao.Date;
                                        atendimentoFaturamentoParcelaElretec.Tipo = atendimentoFaturamentoElretec.Tipo;
                                        entityManager.Save(atendimentoFaturamentoParcelaElretec);

                                        if (!isEntrega)
                                        {
                                            // A non-empty payer name is wrapped in parentheses
                                            // with a space on each side, for example "Pix (Ana)
                                            // <value>". When it is empty the text reads "Pix
                                            // <value>".
                                            if(!string.IsNullOrEmpty(descricaoPagador)) descricaoPagador = $" ({descricaoPagador}) ";
                                            // Example: payer "Ana" and 25.00 give "Atendimento
                                            // Gourmet (12 - <total>) Pix (Ana)  <25.00
                                            // formatted>", with two spaces before the value,
                                            // because the wrapped name ends in a space and the
                                            // template adds another.
                                            var observacao = $"Atendimento Gourmet ({atendimentoFaturamentoElretec.Atendimento.Id:0} - " +
                                                   $"{atendimentoFaturamentoElretec.Atendimento.ValorTotalLiquido.FormatCurrency()}) " +
                                                   $"Pix{descricaoPagador} {valor.FormatCurrency()}";
                                            // Here quantidadeParcelas is always 1. Pix passes the
                                            // same spacing as the other non-cash types.
                                            var operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(
                                                atendimentoFaturamentoElretec.Atendimento.Operacao,
                                                formaPagamento,
                                                valor,
                                                TipoOperacaoFinanceiraEnum.VendaPDV,
                                                tipoOperacaoFinanceiraEnum,
                                                quantidadeParcelas,
                                                diasEntreParcelas);
                                            operacaoRecebimento.Persisted = true;
                                            entityManager.Save(operacaoRecebimento);

                                            //Gera Movimentação de Caixa
                                            var pessoa = atendimentoFaturamentoElretec.Atendimento.Cliente?.Pessoa;

                                            // Pix gets a register document movement like card,
                                            // cheque and credit, but no inclusion record,
                                            // receivable contract or installments.
                                            var movimentacaoDocumento = new RegistradoraMovimentacaoDocumentoVO();
                                            movimentacaoDocumento.Operacao = atendimentoElretec.Operacao;
                                            movimentacaoDocumento.OperacaoRecebimento = operacaoRecebimento;
                                            movimentacaoDocumento.Usuario = usuario;
                                            movimentacaoDocumento.DataHora = lancamentoNaoFiscalPdv.DataHora;
                                            movimentacaoDocumento.Data = lancamentoNaoFiscalPdv.DataHora.Date;
                                            movimentacaoDocumento.Hora = lancamentoNaoFiscalPdv.DataHora.TimeOfDay;
                                            movimentacaoDocumento.QtdParcelas = quantidadeParcelas;
                                            movimentacaoDocumento.Credito = valor;
                                            movimentacaoDocumento.Debito = decimal.Zero;
                                            movimentacaoDocumento.RegistradoraAbertura = registradoraAberturaElretec;
                                            movimentacaoDocumento.CentroCusto = centroCusto;
                                            movimentacaoDocumento.Pessoa = pessoa;
                                            movimentacaoDocumento.NumeroDocumento = $"COO{lancamentoNaoFiscalPdv.NumCOO:0}";
                                            movimentacaoDocumento.Tipo = atendimentoFaturamentoElretec.Tipo;
                                            movimentacaoDocumento.Observacao = observacao;
                                            movimentacaoDocumento.Persisted = true;
                                            Veltatec.Data.Utils.EntityUtils.FormatValues(movimentacaoDocumento, e => e.Observacao);
                                            entityManager.Save(movimentacaoDocumento);

                                            // Pix also posts a bank account movement under the
                                            // same document number. This happens in addition to
                                            // the register document movement.
                                            var movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(
                                                entityManager,
                                                empresa,
                                                usuario,
                                                atendimentoElretec.Operacao,
                                                pessoa,
                                                contaBancaria,
                                                valor,
                                                centroCusto,
                                                observacao,
                                                movimentacaoDocumento.NumeroDocumento, 
                                                true,
                                                lancamentoNaoFiscalPdv.DataHora);
                                            movimentacao.OperacaoRecebimento = operacaoRecebimento;
                                            // This partial save writes only the link to the
                                            // receipt operation. Date and time stay as the helper
                                            // set them, unlike the cash branch, which also
                                            // rewrites Data and Hora.
                                            entityManager.Save(movimentacao,
                                                () => movimentacao.OperacaoRecebimento);
                                        }
                                    }
                                }

                                // Tipo and the card, Pix and bank fields are set after the first
                                // Save of the billing row. This second partial save writes just
                                // those columns. If a new field is added in the branches above, it
                                // must also be listed here or it will not be stored.
                                entityManager.Save(atendimentoFaturamentoElretec,
                                    () => atendimentoFaturamentoElretec.Tipo,
                                    () => atendimentoFaturamentoElretec.NumeroAutorizacao,
                                    () => atendimentoFaturamentoElretec.NumeroDoc,
                                    () => atendimentoFaturamentoElretec.RedeCartao,
                                    () => atendimentoFaturamentoElretec.BandeiraCartao,
                                    () => atendimentoFaturamentoElretec.IsCredito,
                                    () => atendimentoFaturamentoElretec.IsTEF,
                                    () => atendimentoFaturamentoElretec.ContaBancaria,
                                    () => atendimentoFaturamentoElretec.DescricaoPagador);
                            }
                        }
                        
                        // The reply carries the atendimento's operation id. It is set even when
                        // every payment in the bundle was skipped as a duplicate.
                        exportarRecebimentoResult.RecebimentoGestorId = atendimentoElretec.Operacao.Id;
                        // The commit runs only after every payment operation has been processed.
                        // Result and Count are replaced only after it returns, so a failed commit
                        // goes through rollback and the outer catches with the result not yet
                        // replaced.
                        entityManager.CommitTransaction();
                        // The result is replaced with the compressed reply, and Count is set to 1
                        // for the single posted bundle.
                        result.Result = Importer.Compress(exportarRecebimentoResult);
                        // Count is 1 for every successful bundle, however many payment operations
                        // it held or skipped.
                        result.Count = 1;
                    }
                    catch
                    {
                        // Rolls back everything saved for the bundle, then rethrows so the outer
                        // catches decide how the error is reported.
                        entityManager.RollbackTransaction();
                        // A bare throw rethrows the same exception object, so the outer catches
                        // see its original type.
                        throw;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Business rule failures are returned on the original result through Invalid, not
                // treated as errors.
                result.Invalid(null, ex);
            }
            catch (Exception ex)
            {
                // Any other exception, including the base unpacking error and cast failures, is
                // returned as an error result.
                return ResultComErro(nameof(ImportarRecebimentosAtendimentoGourmet), ex);
            }
            // Reached after a successful commit and after a business rule failure; the generic
            // error path has already returned.
            return result;
        }
    }
}
