/*
 * Imports a PDV pre-sale into the management system's database in a single transaction. The base
 * importer supplies the PDV entities, and EntidadesVendaPdv splits them into the sale header,
 * items, payments and their installment, cheque and card details. The sale header is written
 * first, because its Id is then used by every item, payment, cash posting and attendance row. Each
 * payment, in Sequencia order, takes a branch for its payment method that writes method-specific
 * records, then its AtendimentoFaturamentoVO and one AtendimentoFaturamentoParcelaVO per
 * installment. Any failure rolls back everything and comes back as an error WsResult, and success
 * returns the compressed pair of PDV and management-system sale ids.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Extensions;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Safe.Business.Operacoes.ContasReceber;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Financeiro;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq;
using FormaPagamentoVO = PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        /// <summary>
        /// Overrides the base import: it reuses the base result for parsing and error reporting,
        /// then persists the pre-sale and replaces Result with the compressed ids. Callers always
        /// get a WsResult back, because exceptions are turned into error results.
        /// </summary>
        public override WsResult ImportarPreVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The base call runs outside the try, so an exception thrown by it is not converted by
            // the catch below. Only errors it reports through Erro are handled here.
            var wsResult = base.ImportarPreVenda(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                // A base error is rethrown so that it goes through the same ResultComErro path as
                // every other failure in this method.
                if (!string.IsNullOrEmpty(wsResult.Erro))
                    throw new InvalidOperationException(wsResult.Erro);

                // The base Result is expected to be a list of PdvEntity. If it is not, the cast
                // throws and the outer catch turns that into an error result.
                var entities = (IList<PdvEntity>)wsResult.Result;
                // An empty payload is rejected before any database work starts, so no transaction
                // is opened for it.
                if (entities.Count == 0)
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                var info = new EntidadesVendaPdv(entities);

                var venda = info.Venda;
                var itens = info.VendaItemCollection;
                // Payments are sorted by Sequencia because their position sets the
                // AtendimentoFaturamentoId numbering below. For example, the payments with
                // Sequencia 1, 2 and 3 get ids 1, 2 and 3 in that order, whatever order they
                // arrive in.
                var pagamentos = info.VendaPagamentoCollection.OrderBy(p => p.Sequencia).ToArray();
                var pagamentosParcelas = info.VendaPagamentoParcelaCollection;
                var pagamentosChequesParcelas = info.VendaPagamentoChequeParcelaCollection;
                var pagamentosCartoes = info.VendaPagamentoCartaoCollection;
                var identificaConsumidor = info.IdentificaConsumidor;

                PdvVendaVO vendaSafe = null;

                // The entity manager is scoped to this company and is disposed at the end of the
                // using block, after the commit or the rollback.
                using (var safeEntityManager = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        // Every Save and Delete below runs inside this transaction. The sale, its
                        // items, payments and cash postings are therefore committed together at
                        // the end, or undone together by the catch.
                        safeEntityManager.BeginTransaction();

                        // The register-opening id is resolved once and stored on the sale, on
                        // every cheque, deferred-payment and card row, and in every cash posting.
                        // It must be known before any of them is saved.
                        var caixaAberturaId = GetRegistradoraAberturaId(venda);

                        #region PdvVendaVO

                        vendaSafe = new PdvVendaVO();
                        // Looks up an existing management-system sale for this PDV sale and loads
                        // only Id, Data and NumCoo. A null result means this pre-sale is being
                        // imported for the first time.
                        vendaSafe =
                            GetVenda(
                                safeEntityManager, 
                                venda, 
                                ExpressionList
                                    .New(() => vendaSafe.Id, 
                                         () => vendaSafe.Data, 
                                         () => vendaSafe.NumCoo));

                        // A new record starts empty and gets its Id when saved. An existing record
                        // keeps its Id, and ExcluirTabelasVendaReferencia runs on it before its
                        // fields are overwritten, so importing the same pre-sale again rewrites
                        // the same sale instead of creating a second one.
                        if (vendaSafe == null)
                            vendaSafe = new PdvVendaVO();
                        else
                            ExcluirTabelasVendaReferencia(safeEntityManager, vendaSafe, venda);

                        var operadorNome = venda.GetOperadorNome();

                        // A missing seller or customer is stored as 0. The customer may be
                        // replaced further down by GetClienteIdentificacao.
                        vendaSafe.Vendedor = venda.Vendedor?.Id ?? 0;
                        vendaSafe.Cliente = venda.Cliente?.Id ?? 0;
                        // The fixed value 999 is also used as CaixaId on every faturamento row. It
                        // is copied into each cheque, deferred-payment and card row through
                        // vendaSafe.CaixaConta.
                        vendaSafe.CaixaConta = 999;
                        // The sale's payment plan is derived from the payments array, which is
                        // already sorted by Sequencia.
                        vendaSafe.PlanoPagamento = GetFormaPagamentoId(pagamentos);
                        // The date is stored without its time part, and the time goes to a
                        // separate text field with hours and minutes only. For example, a
                        // timestamp at 14:37:52 is stored as Hora "14:37".
                        vendaSafe.Data = venda.DataHora.Date;
                        vendaSafe.Hora = FormaterUtils.FormatTime(venda.DataHora, "HH:mm");
                        vendaSafe.NumCoo = venda.NumCOO;
                        vendaSafe.NumeroSerie = venda.NumeroSerie;
                        // These flags record the sale as an open, not cancelled pre-sale, and not
                        // as a closed sale.
                        vendaSafe.Fechada = false;
                        vendaSafe.PreVenda = true;
                        vendaSafe.Cancelada = false;
                        // Proposta keeps the PDV sale id as text, so a PDV Id of 1532 is stored as
                        // "1532".
                        vendaSafe.Proposta = Convert.ToString(venda.Id);
                        vendaSafe.Comprador = venda.Comprador;
                        vendaSafe.CompradorFone = venda.CompradorFone;
                        vendaSafe.TipoVenda = null;
                        vendaSafe.Usuario = operadorNome;
                        vendaSafe.PalmPedido = FormatPedidoIdOrigemPdv(venda);
                        vendaSafe.AberturaPdv = caixaAberturaId;
                        vendaSafe.ValorTotal = venda.ValorTotal;
                        vendaSafe.FreteValor = venda.FreteValor;

                        // Only the listed properties are written, so columns that are not listed
                        // keep their stored values on an existing sale. Later steps read
                        // vendaSafe.Id.Value, so for a new sale this Save must leave Id populated.
                        safeEntityManager.Save(vendaSafe,
                                               () => vendaSafe.Vendedor,
                                               () => vendaSafe.Cliente,
                                               () => vendaSafe.CaixaConta,
                                               () => vendaSafe.PlanoPagamento,
                                               () => vendaSafe.Data,
                                               () => vendaSafe.Hora,
                                               () => vendaSafe.NumCoo,
                                               () => vendaSafe.NumeroSerie,
                                               () => vendaSafe.Fechada,
                                               () => vendaSafe.PreVenda,
                                               () => vendaSafe.Cancelada,
                                               () => vendaSafe.Proposta,
                                               () => vendaSafe.Comprador,
                                               () => vendaSafe.CompradorFone,
                                               () => vendaSafe.TipoVenda,
                                               () => vendaSafe.Usuario,
                                               () => vendaSafe.PalmPedido,
                                               () => vendaSafe.AberturaPdv,
                                               () => vendaSafe.ValorTotal,
                                               () => vendaSafe.FreteValor);

                        // Customer identification runs after the first save because it receives
                        // the saved sale. Its result can differ from the customer taken from the
                        // PDV.
                        var clienteSafeId =
                            SafeIntegratorBusiness
                                .GetClienteIdentificacao(safeEntityManager, vendaSafe, identificaConsumidor, operadorNome);

                        // When the identified customer differs, only the Cliente column is saved
                        // again. Payments without their own customer then fall back to this
                        // updated value.
                        if (clienteSafeId != vendaSafe.Cliente)
                        {
                            vendaSafe.Cliente = clienteSafeId;
                            safeEntityManager.Save(vendaSafe,
                                                   () => vendaSafe.Cliente);
                        }

                        #endregion

                        #region PdvVendaItemVO

                        // All stored items of this sale are deleted before they are inserted
                        // again, so a repeated import replaces the item list instead of appending
                        // to it. For a new sale nothing matches and nothing is deleted.
                        var vendaItemSafeVO = new PdvVendaItemVO();
                        safeEntityManager.Delete(vendaItemSafeVO, 
                                                 DetachedCriteria
                                                    .New(() => vendaItemSafeVO.Venda == vendaSafe.Id));

                        foreach (var item in itens)
                        {
                            var produtoSafe = new ProdutoVO();
                            // Each product must exist in the management system, and only its
                            // description and commission are loaded. A missing product throws, and
                            // the whole transaction, header included, is rolled back.
                            produtoSafe =
                                SafeIntegratorBusiness
                                    .GetProduto(safeEntityManager, 
                                                item.ProdutoId, 
                                                ExpressionList.New(() => produtoSafe.Descricao,
                                                                   () => produtoSafe.Comissao));

                            if (produtoSafe == null)
                                throw new InvalidOperationException($"Produto '{item.ProdutoId}' ({item.Descricao} - EAN: {item.Ean}) inválido no Sistema Gestor.");

                            // GetDescontoPrecoUnitario returns the item's discount both as a value
                            // and as a percentage. The two are stored side by side on the item.
                            var (vendaItemDescontoValor, vendaItemDescontoPercentual) =
                                GetDescontoPrecoUnitario(item);

                            // The stored description is produced from the PDV description, the
                            // management-system description and the product id by
                            // GetVendaItemDescricao.
                            var vendaItemDescricao =
                                GetVendaItemDescricao(
                                    item.Descricao,
                                    produtoSafe.Descricao,
                                    produtoSafe.Id.Value);

                            var vendaItemSafe = new PdvVendaItemVO();

                            vendaItemSafe.Venda = vendaSafe.Id.Value;
                            vendaItemSafe.Produto = item.ProdutoId;
                            vendaItemSafe.Numero = item.Ean;
                            vendaItemSafe.Descricao = vendaItemDescricao;
                            vendaItemSafe.Quantidade = item.Quantidade;
                            // PrecoTabela gets the PDV's PrecoVenda, while PrecoVenda gets the net
                            // unit price. The difference between them corresponds to the discount
                            // fields set below.
                            vendaItemSafe.PrecoTabela = item.PrecoVenda;
                            vendaItemSafe.PrecoVenda = item.PrecoUnitarioLiquido;
                            // A missing product reference stores purchase and cost prices as 0.
                            vendaItemSafe.PrecoCompra = item.Produto?.PrecoCompra ?? 0;
                            vendaItemSafe.PrecoCusto = item.Produto?.PrecoCusto ?? 0;
                            vendaItemSafe.DescontoValor = vendaItemDescontoValor;
                            vendaItemSafe.DescontoPercentual = vendaItemDescontoPercentual;
                            // No sale-wide discount or interest is spread over the items. Only
                            // freight is carried per item.
                            vendaItemSafe.DescontoGeralValor = 0;
                            vendaItemSafe.JurosGeralValor = 0;
                            vendaItemSafe.FreteGeralValor = item.FreteValor;
                            // Stores the item's freight per unit. For example, a freight of 10.00
                            // on a quantity of 4 gives 2.50.
                            vendaItemSafe.FreteGeralItemValor = item.FreteValor / item.Quantidade;
                            // The commission goes to the item's own seller when one is set, and
                            // otherwise to the sale's seller.
                            vendaItemSafe.VendedorComissao = item.VendedorIdOrigem ?? vendaSafe.Vendedor;
                            vendaItemSafe.ComissaoValor = 0;
                            // The commission percentage comes from the management-system product
                            // and not from the PDV. ComissaoValor is left at 0.
                            vendaItemSafe.ComissaoPercentual = produtoSafe.Comissao;
                            // A null CST stays null because of the ?. operator. A non-null CST is
                            // padded by PadLeftZero(3).
                            vendaItemSafe.Cst = item.IcmsCst?.PadLeftZero(3);
                            vendaItemSafe.Cancelada = false;

                            safeEntityManager.Save(vendaItemSafe,
                                                   () => vendaItemSafe.Venda,
                                                   () => vendaItemSafe.Produto,
                                                   () => vendaItemSafe.Numero,
                                                   () => vendaItemSafe.Descricao,
                                                   () => vendaItemSafe.Quantidade,
                                                   () => vendaItemSafe.PrecoTabela,
                                                   () => vendaItemSafe.PrecoVenda,
                                                   () => vendaItemSafe.PrecoCompra,
                                                   () => vendaItemSafe.PrecoCusto,
                                                   () => vendaItemSafe.DescontoValor,
                                                   () => vendaItemSafe.DescontoPercentual,
                                                   () => vendaItemSafe.DescontoGeralValor,
                                                   () => vendaItemSafe.JurosGeralValor,
                                                   () => vendaItemSafe.FreteGeralValor,
                                                   () => vendaItemSafe.FreteGeralItemValor,
                                                   () => vendaItemSafe.VendedorComissao,
                                                   () => vendaItemSafe.ComissaoValor,
                                                   () => vendaItemSafe.ComissaoPercentual,
                                                   () => vendaItemSafe.Cst,
                                                   () => vendaItemSafe.Cancelada);
                        }

                        #endregion

                        #region PdvVendaPagamentoVO

                        // A pre-sale without payments is rejected at this point, after the header
                        // and items were written, so the rollback removes them as well.
                        if (pagamentos.Length == 0)
                            throw new InvalidOperationException($"Pré-Venda '{venda.Id}' não contém faturamento(s).");

                        // One attendance id is taken for the whole sale and shared by every
                        // faturamento and installment row written below.
                        var atendimentoId = SafeIntegratorBusiness.IncrementarFaturamento(safeEntityManager);
                        // Faturamento ids are local to this attendance. They start at 1 and grow
                        // by 1 after each payment.
                        var atendimentoFaturamentoId = 1d;

                        foreach (var pagamento in pagamentos)
                        {
                            FormaPagamentoVO formaPagamento = pagamento.FormaPagamento;

                            // Installments are matched to their payment, and every payment needs
                            // at least one. The count also becomes QtdParcelas and sets how many
                            // rows each branch writes.
                            var pagamentosParcelasVendaPagamento =
                                GetVendaPagamentoParcelas(pagamentosParcelas, pagamento);

                            if (pagamentosParcelasVendaPagamento.Count == 0)
                                throw new InvalidOperationException($"Forma de Pagamento '{formaPagamento.DefaultText}' não contém dados sobre o parcelamento.");

                            var meioPagamento = pagamento.FormaPagamento.MeioPagamento;
                            var pagamentoValor = pagamento.Valor;

                            // Voucher, cheque, deferred and card payments use ValorIntegral, and
                            // the other methods use Valor. A payment whose method is TEF without
                            // the Cartao flag therefore takes its card branch with Valor.
                            if (meioPagamento.Vale || meioPagamento.Cheque || meioPagamento.Prazo ||
                                meioPagamento.Cartao)
                                pagamentoValor = pagamento.ValorIntegral;

                            // A payment's own customer takes precedence over the sale's customer,
                            // and the id is widened to double for the faturamento row.
                            double clienteSafeIdPagamento = (double)(pagamento.Cliente?.Id ?? vendaSafe.Cliente);

                            // ValorFatura carries the full sale total on every faturamento row,
                            // while ValorPago holds only this payment's share. Tipo and
                            // CentroCustoId are filled in by the branch below.
                            var atendimentoFaturamento = new AtendimentoFaturamentoVO
                            {
                                AtendimentoFaturamentoId = atendimentoFaturamentoId,
                                AtendimentoId = atendimentoId,
                                EmpresaId = empresaId,
                                OperacaoCodId = vendaSafe.Id.Value,
                                OperacaoTipo = 0,
                                FormaPagamentoId = formaPagamento.Id,
                                QtdParcelas = pagamentosParcelasVendaPagamento.Count,
                                ValorFatura = venda.ValorTotal,
                                ValorPago = pagamentoValor,
                                CaixaId = 999,
                                ClienteId = clienteSafeIdPagamento,
                                Usuario = operadorNome,
                                IsConfirmado = true
                            };

                            // The branches are tested in this order and only the first matching
                            // flag is handled. For example, a method flagged as both Dinheiro and
                            // Pix is treated as cash only.
                            if (meioPagamento.Dinheiro)
                            {
                                #region Lançamentos Caixa

                                // Cash always posts to the register, with no configuration check.
                                // The other branches post to the register only when their setting
                                // allows it.
                                var historico = $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) Dinheiro {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";
                                var centroCustoVendaVistaId = GetCentroCustoVendaVistaId(safeEntityManager);

                                atendimentoFaturamento.Tipo = 0;
                                atendimentoFaturamento.CentroCustoId = centroCustoVendaVistaId;

                                SafeIntegratorBusiness
                                    .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                          vendaSafe,
                                                                          centroCustoVendaVistaId,
                                                                          pagamentoValor,
                                                                          historico,
                                                                          caixaAberturaId);

                                #endregion
                            }
                            else if (meioPagamento.Cheque)
                            {
                                #region PdvVendaPagamentoChequeVO

                                var historico = $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) Cheque {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";
                                // All cheque records for this payment are collected, and the first
                                // one supplies the bank details shown on the faturamento row.
                                var vendasPagamentosChequesParcelas = GetVendaPagamentoChequeParcelaCollection(pagamentosChequesParcelas, pagamento);
                                var vendasPagamentosChequesParcelasPrimeiro = vendasPagamentosChequesParcelas?.FirstOrDefault();

                                // A cheque payment with no cheque details is rejected before
                                // anything is posted for it.
                                if (vendasPagamentosChequesParcelasPrimeiro == null)
                                    throw new InvalidOperationException($"Forma de Pagamento '{formaPagamento.DefaultText}' não contém dados sobre o parcelamento de cheque(s).");

                                var centroCustoId = GetCentroCustoVendaChequeId(safeEntityManager);
                                // The configuration decides whether a cheque payment also produces
                                // a register posting. The cheque rows below are written either
                                // way.
                                var isLancarChequeCaixa = SafeIntegratorBusiness.IsLancarChequeCaixa(safeEntityManager);

                                if (isLancarChequeCaixa)
                                {
                                    SafeIntegratorBusiness
                                        .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                              vendaSafe,
                                                                              centroCustoId,
                                                                              pagamentoValor,
                                                                              historico,
                                                                              caixaAberturaId);
                                }

                                atendimentoFaturamento.Tipo = 1;
                                atendimentoFaturamento.CentroCustoId = centroCustoId;
                                atendimentoFaturamento.BancoId = vendasPagamentosChequesParcelasPrimeiro.Banco?.Id;
                                atendimentoFaturamento.Agencia = vendasPagamentosChequesParcelasPrimeiro.Agencia;
                                atendimentoFaturamento.NumeroConta = vendasPagamentosChequesParcelasPrimeiro.NumeroConta;
                                atendimentoFaturamento.Emitente = vendasPagamentosChequesParcelasPrimeiro.TitularNome;
                                atendimentoFaturamento.CpfCnpjEmitente = vendasPagamentosChequesParcelasPrimeiro.TitularCpfCnpj;
                                atendimentoFaturamento.Fone = vendasPagamentosChequesParcelasPrimeiro.TitularFone;

                                #endregion

                                // Writes one cheque row per installment. Installment values, dates
                                // and customer come from the installment, while bank, account and
                                // holder come from the cheque record with the same Parcela number.
                                foreach (var vendaPagamentoParcela in pagamentosParcelasVendaPagamento)
                                {
                                    #region PdvVendaPagamentoChequeVO

                                    var vendaPagamentoChequeParcela =
                                        vendasPagamentosChequesParcelas.FirstOrDefault(
                                            p => p.Parcela == vendaPagamentoParcela.Parcela);

                                    // Every installment needs a cheque with the same Parcela
                                    // number. For example, installments 1, 2 and 3 with cheques
                                    // only for 1 and 2 fail on installment 3.
                                    if (vendaPagamentoChequeParcela == null)
                                        throw new InvalidOperationException($"Forma de Pagamento '{formaPagamento.DefaultText}' não contém dados sobre o parcelamento de cheque(s).");

                                    var pagamentoChequeSafe = new PdvVendaPagamentoChequeVO();

                                    pagamentoChequeSafe.Venda = vendaSafe.Id;
                                    pagamentoChequeSafe.CaixaConta = vendaSafe.CaixaConta;
                                    pagamentoChequeSafe.CentroCusto = centroCustoId;
                                    // The installment's own payment customer takes precedence, and
                                    // the payment-level customer chosen above is the fallback.
                                    pagamentoChequeSafe.Cliente = vendaPagamentoParcela.VendaPagamento?.Cliente?.Id ?? clienteSafeIdPagamento;
                                    pagamentoChequeSafe.Emissao = vendaPagamentoParcela.Emissao.Date;
                                    pagamentoChequeSafe.Vencimento = vendaPagamentoParcela.Vencimento.Date;
                                    pagamentoChequeSafe.Valor = vendaPagamentoParcela.Valor;
                                    pagamentoChequeSafe.Banco = vendaPagamentoChequeParcela.Banco.Id.ToString();
                                    pagamentoChequeSafe.Agencia = vendaPagamentoChequeParcela.Agencia;
                                    pagamentoChequeSafe.NumeroConta = vendaPagamentoChequeParcela.NumeroConta;
                                    pagamentoChequeSafe.NumeroCheque = vendaPagamentoChequeParcela.NumeroCheque;
                                    pagamentoChequeSafe.TitularNome = vendaPagamentoChequeParcela.TitularNome;
                                    pagamentoChequeSafe.TitularCpfCnpj = vendaPagamentoChequeParcela.TitularCpfCnpj;
                                    pagamentoChequeSafe.TitularFone = vendaPagamentoChequeParcela.TitularFone;
                                    // New cheques are stored as not cleared.
                                    pagamentoChequeSafe.Compensados = "N";
                                    pagamentoChequeSafe.AberturaPdv = caixaAberturaId;
                                    pagamentoChequeSafe.Observacoes = $"Venda Cheque No.: {vendaSafe.Id} - CH: {vendaPagamentoChequeParcela.NumeroCheque}";

                                    EntityUtils.FormatAllValues(pagamentoChequeSafe);

                                    safeEntityManager.Save(pagamentoChequeSafe);

                                    #endregion
                                }
                            }
                            else if (meioPagamento.Prazo)
                            {
                                #region Lançamentos Caixa e Contas a Receber

                                var historico = $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) Prazo {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";
                                // Deferred payments post to the register only when configured.
                                // Each installment always becomes a receivable row.
                                var centroCustoId = GetCentroCustoVendaPrazoId(safeEntityManager);
                                var isLancarPrazoCaixa = SafeIntegratorBusiness.IsLancarPrazoCaixa(safeEntityManager);

                                if (isLancarPrazoCaixa)
                                {
                                    SafeIntegratorBusiness
                                        .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                              vendaSafe,
                                                                              centroCustoId,
                                                                              pagamentoValor,
                                                                              historico,
                                                                              caixaAberturaId);
                                }

                                atendimentoFaturamento.Tipo = 2;
                                atendimentoFaturamento.CentroCustoId = centroCustoId;

                                foreach (var pagamentoParcela in pagamentosParcelasVendaPagamento)
                                {
                                    // The document number is built from the installment, the sale
                                    // id, the payment id and the installment count, so every
                                    // installment of the sale gets its own number.
                                    var numeroDocumento = GetNumerDocumento(
                                            pagamentoParcela, 
                                            vendaSafe.Id.Value, 
                                            pagamento.Id.Value, 
                                            pagamentosParcelasVendaPagamento.Count);

                                    // The bearer is resolved for each installment from the payment
                                    // method and that installment.
                                    var portadorId = GetPortadorId(safeEntityManager, formaPagamento, pagamentoParcela);
                                    var pagamentoPrazoSafe = new PdvVendaPagamentoPrazoVO();

                                    pagamentoPrazoSafe.Venda = vendaSafe.Id;
                                    pagamentoPrazoSafe.CaixaConta = vendaSafe.CaixaConta;
                                    pagamentoPrazoSafe.CentroCusto = centroCustoId;
                                    pagamentoPrazoSafe.Cliente = pagamentoParcela.VendaPagamento?.Cliente?.Id ?? clienteSafeIdPagamento;
                                    pagamentoPrazoSafe.Vendedor = vendaSafe.Vendedor;
                                    pagamentoPrazoSafe.Portador = portadorId;
                                    pagamentoPrazoSafe.NumeroDocumento = numeroDocumento;
                                    pagamentoPrazoSafe.Digitacao = pagamentoParcela.Emissao.Date;
                                    pagamentoPrazoSafe.Emissao = pagamentoParcela.Emissao.Date;
                                    pagamentoPrazoSafe.Vencimento = pagamentoParcela.Vencimento.Date;
                                    pagamentoPrazoSafe.Valor = pagamentoParcela.Valor;
                                    // Collection, origin and document types are stored as the
                                    // fixed code "1" on every deferred installment.
                                    pagamentoPrazoSafe.TipoCobranca = "1";
                                    pagamentoPrazoSafe.TipoOrigem = "1";
                                    pagamentoPrazoSafe.TipoDocumento = "1";
                                    pagamentoPrazoSafe.AberturaPdv = caixaAberturaId;
                                    pagamentoPrazoSafe.Observacoes = $"Venda Prazo No.: {vendaSafe.Id} - Parcela: {pagamentoParcela.Parcela}";

                                    safeEntityManager.Save(pagamentoPrazoSafe);
                                }

                                #endregion
                            }
                            else if (meioPagamento.Cartao ||
                                     meioPagamento.TEF)
                            {
                                #region PdvVendaPagamentoCartaoVO

                                // The card record is optional. Without one the payment is treated
                                // as non-TEF, labelled "POS", and no authorization, network or
                                // brand data is stored.
                                var pagamentoCartaoVendaPagamento = GetVendaPagamentoCartao(pagamentosCartoes, pagamento);
                                var isBaixaTEF = pagamentoCartaoVendaPagamento?.IsTef ?? false;
                                var history = isBaixaTEF ? 
                                    $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) TEF {FormaterUtils.FormatCurrency(pagamentoValor, 2)}" : 
                                    $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) POS {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";
                                var centroCustoId = GetCentroCustoVendaCartaoId(safeEntityManager);
                                // The PDV method's IsCartaoCredito picks which register setting
                                // applies, credit or debit. The faturamento's IsCreditoCartao, by
                                // contrast, is taken from the management-system method further
                                // down.
                                var isLancarCartaoCreditoCaixa =
                                    formaPagamento.IsCartaoCredito ?
                                        SafeIntegratorBusiness.IsLancarCartaoCaixa(safeEntityManager) :
                                        SafeIntegratorBusiness.IsLancarCartaoDebitoCaixa(safeEntityManager);

                                if (isLancarCartaoCreditoCaixa)
                                {
                                    SafeIntegratorBusiness
                                        .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                              vendaSafe,
                                                                              centroCustoId,
                                                                              pagamentoValor,
                                                                              history,
                                                                              caixaAberturaId);
                                }

                                atendimentoFaturamento.Tipo = 3;
                                atendimentoFaturamento.CentroCustoId = centroCustoId;

                                // The management-system payment method is loaded for the
                                // credit/debit check and for the operator fee lookup.
                                var formaPagamentoSafe = GetFormaPagamento(safeEntityManager, formaPagamento, null);

                                if (pagamentoCartaoVendaPagamento != null)
                                {
                                    // Here credit means a card method that is not flagged as
                                    // debit.
                                    var isCarteaCreditoSafe = formaPagamentoSafe.Cartao &&
                                                              !formaPagamentoSafe.CartaoIsDebito;

                                    atendimentoFaturamento.NumeroAutorizacao = pagamentoCartaoVendaPagamento.NrAutorizacao;
                                    atendimentoFaturamento.NumeroDoc = pagamentoCartaoVendaPagamento.NrDoc;
                                    atendimentoFaturamento.RedeCartaoId = pagamentoCartaoVendaPagamento.RedeCartao?.Id;
                                    atendimentoFaturamento.Bandeira = pagamentoCartaoVendaPagamento.BandeiraCartao?.Id;
                                    atendimentoFaturamento.IsCreditoCartao = isCarteaCreditoSafe;
                                    atendimentoFaturamento.IsTEF = isBaixaTEF;
                                }

                                // Writes one card row per installment. Each row is labelled "TEF"
                                // or "POS", both in Titular and in the observation text.
                                foreach (var vendaPagamentoParcela in pagamentosParcelasVendaPagamento)
                                {
                                    var titular = isBaixaTEF ? "TEF" : "POS";
                                    var pagamentoCartaoSafe = new PdvVendaPagamentoCartaoVO();

                                    pagamentoCartaoSafe.Venda = vendaSafe.Id;
                                    pagamentoCartaoSafe.CaixaConta = vendaSafe.CaixaConta;
                                    pagamentoCartaoSafe.CentroCusto = centroCustoId;
                                    pagamentoCartaoSafe.Emissao = vendaPagamentoParcela.Emissao.Date;
                                    pagamentoCartaoSafe.Vencimento = vendaPagamentoParcela.Vencimento.Date;
                                    pagamentoCartaoSafe.Valor = vendaPagamentoParcela.Valor;
                                    pagamentoCartaoSafe.Plano = formaPagamento.Id;
                                    pagamentoCartaoSafe.Situacao = "N";
                                    pagamentoCartaoSafe.IsTef = isBaixaTEF;
                                    pagamentoCartaoSafe.Titular = titular;
                                    pagamentoCartaoSafe.AberturaPdv = caixaAberturaId;

                                    if (pagamentoCartaoVendaPagamento != null)
                                    {
                                        // The PDV network and brand are mapped to
                                        // management-system records, using the separate Rede and
                                        // Administradora values as well. When a lookup returns
                                        // null, the ?. operators below leave the ids and
                                        // description null.
                                        var redeCartaoSafe =
                                            GetRedeCartao(safeEntityManager,
                                                          pagamentoCartaoVendaPagamento.RedeCartao,
                                                          pagamentoCartaoVendaPagamento.Rede);

                                        var bandeiraCartaoSafe =
                                            GetBandeiraCartao(safeEntityManager,
                                                              pagamentoCartaoVendaPagamento.BandeiraCartao,
                                                              pagamentoCartaoVendaPagamento.Administradora);

                                        pagamentoCartaoSafe.NrAutorizacao = pagamentoCartaoVendaPagamento.NrAutorizacao;
                                        pagamentoCartaoSafe.NrDoc = pagamentoCartaoVendaPagamento.NrDoc;
                                        pagamentoCartaoSafe.RedeCartao = redeCartaoSafe?.Id;
                                        pagamentoCartaoSafe.Bandeira = bandeiraCartaoSafe?.Id;
                                        pagamentoCartaoSafe.CartaoCreditoDescricao = bandeiraCartaoSafe?.Descricao;
                                        pagamentoCartaoSafe.Fone = pagamentoCartaoVendaPagamento.Fone;
                                        // The operator fee is taken from the receivables logic,
                                        // using the mapped network, brand and management-system
                                        // payment method.
                                        pagamentoCartaoSafe.TaxaOperadora =
                                            ContasReceberBusiness.GetTaxaCartao(
                                                safeEntityManager, 
                                                redeCartaoSafe, 
                                                bandeiraCartaoSafe, 
                                                formaPagamentoSafe);
                                    }

                                    pagamentoCartaoSafe.Observacoes = $"Venda {titular} No.: {vendaSafe.Id} - Parcela: {vendaPagamentoParcela.Parcela}";

                                    safeEntityManager.Save(pagamentoCartaoSafe);
                                }

                                #endregion
                            }
                            else if (meioPagamento.Credito)
                            {
                                #region Lançamentos Caixa

                                // Store-credit payments only produce a register posting, when
                                // configured, plus the faturamento row. No per-installment rows
                                // are written for them.
                                var historico = $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) Credito {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";

                                var centroCustoId = GetCentroCustoVendaCreditoId(safeEntityManager);

                                var isLancarCreditoCaixa = SafeIntegratorBusiness.IsLancarCreditoCaixa(safeEntityManager);

                                if (isLancarCreditoCaixa)
                                {
                                    SafeIntegratorBusiness
                                        .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                              vendaSafe,
                                                                              centroCustoId,
                                                                              pagamentoValor,
                                                                              historico,
                                                                              caixaAberturaId);
                                }

                                // Store credit and voucher both store Tipo 4 and are told apart
                                // only by their cost centre.
                                atendimentoFaturamento.Tipo = 4;
                                atendimentoFaturamento.CentroCustoId = centroCustoId;

                                #endregion
                            }
                            else if (meioPagamento.Vale)
                            {
                                #region Lançamentos Caixa

                                // Voucher payments follow the same pattern as store credit: an
                                // optional register posting and a faturamento row.
                                var historico = $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) Vale {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";

                                var centroCustoId = GetCentroCustoVendaValeId(safeEntityManager);
                                var isLancarValeCaixa = SafeIntegratorBusiness.IsLancarValeCaixa(safeEntityManager);

                                if (isLancarValeCaixa)
                                {
                                    SafeIntegratorBusiness
                                        .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                              vendaSafe,
                                                                              centroCustoId,
                                                                              pagamentoValor,
                                                                              historico,
                                                                              caixaAberturaId);
                                }

                                atendimentoFaturamento.Tipo = 4;
                                atendimentoFaturamento.CentroCustoId = centroCustoId;

                                #endregion
                            }
                            else if (meioPagamento.Pix)
                            {
                                #region Lançamentos Caixa

                                var historico = $"Venda ({vendaSafe.Id} - {FormaterUtils.FormatCurrency(venda.ValorTotal, 2)}) Pix {FormaterUtils.FormatCurrency(pagamentoValor, 2)}";

                                var centroCustoId = GetCentroCustoVendaPixId(safeEntityManager);
                                // The sale id, the Pix identifier and the end-to-end id are passed
                                // with the Pix postings, so those entries carry the transaction's
                                // identification.
                                var operacaoCodId = vendaSafe.Id.Value;

                                var contaBancariaId = pagamento.ContaBancaria?.Id;
                                // The register account for Pix is resolved from the payment's bank
                                // account, and that id may be null when the payment has none.
                                var caixaContaPix = GetCaixaContaPix(safeEntityManager, contaBancariaId);

                                var idePix = pagamento.IdePix;
                                var endToEndIdPix = pagamento.EndToEndIdPix;

                                var isLancarPixCaixa = SafeIntegratorBusiness.IsLancarPixCaixa(safeEntityManager);

                                if (isLancarPixCaixa)
                                {
                                    SafeIntegratorBusiness
                                        .LancarVendaCreditoLancCaixaContaSafe(safeEntityManager,
                                                                              vendaSafe,
                                                                              centroCustoId,
                                                                              pagamentoValor,
                                                                              historico,
                                                                              caixaAberturaId,
                                                                              operacaoCodId,
                                                                              idePix,
                                                                              endToEndIdPix);
                                }

                                atendimentoFaturamento.Tipo = 5;
                                atendimentoFaturamento.CentroCustoId = centroCustoId;

                                // Unlike the register posting above, this Pix entry is written for
                                // every Pix payment, whatever the configuration says.
                                SafeIntegratorBusiness
                                    .LancarVendaPixContaSafe(safeEntityManager, 
                                                             vendaSafe, 
                                                             caixaContaPix, 
                                                             centroCustoId, 
                                                             pagamentoValor,
                                                             historico, 
                                                             caixaAberturaId,
                                                             operacaoCodId,
                                                             idePix, 
                                                             endToEndIdPix);

                                #endregion
                            }
                            else
                                throw new InvalidOperationException($"Meio de pagamento '{meioPagamento.Descricao}' inválido no Sistema Gestor.");

                            // The faturamento row is saved only after its branch has filled in
                            // Tipo, the cost centre and any cheque or card fields.
                            safeEntityManager.Save(atendimentoFaturamento);

                            // Installment ids restart at 1 for each payment. For example, payments
                            // with 3 and 2 installments produce the pairs (1,1), (1,2), (1,3),
                            // (2,1) and (2,2).
                            var atendimentoFaturamentoParcelaId = 1d;

                            #region AtendimentoFaturamentoParcelaVO

                            foreach (var pagamentoParcela in pagamentosParcelasVendaPagamento)
                            {
                                // The cheque lookup runs for every payment method. When nothing is
                                // found, the ?. operator leaves NumeroCheque null.
                                var pagamentoParcelaChequeParcela =
                                    GetVendaPagamentoChequeParcela(pagamentosChequesParcelas, pagamento, pagamentoParcela.Parcela);

                                var atendimentoFaturamentoParcela = new AtendimentoFaturamentoParcelaVO();

                                atendimentoFaturamentoParcela.AtendimentoFaturamentoParcelaId = atendimentoFaturamentoParcelaId;
                                atendimentoFaturamentoParcela.AtendimentoFaturamentoId = atendimentoFaturamento.AtendimentoFaturamentoId;
                                atendimentoFaturamentoParcela.AtendimentoId = atendimentoFaturamento.AtendimentoId;
                                atendimentoFaturamentoParcela.EmpresaId = atendimentoFaturamento.EmpresaId;
                                atendimentoFaturamentoParcela.Emissao = pagamentoParcela.Emissao;
                                atendimentoFaturamentoParcela.Vencimento = pagamentoParcela.Vencimento;
                                atendimentoFaturamentoParcela.Valor = pagamentoParcela.Valor;
                                atendimentoFaturamentoParcela.NumeroCheque = pagamentoParcelaChequeParcela?.NumeroCheque;
                                // Each installment copies its faturamento's Tipo, user, attendance
                                // and company, so these rows are always consistent with their
                                // parent row.
                                atendimentoFaturamentoParcela.Tipo = atendimentoFaturamento.Tipo;
                                atendimentoFaturamentoParcela.Usuario = atendimentoFaturamento.Usuario;

                                safeEntityManager.Save(atendimentoFaturamentoParcela);

                                atendimentoFaturamentoParcelaId++;
                            }

                            #endregion

                            atendimentoFaturamentoId++;
                        }

                        #endregion

                        // The commit is reached only after every payment was processed without
                        // throwing.
                        safeEntityManager.CommitTransaction();
                    }
                    catch
                    {
                        // The rollback undoes the header, items and every posting. The exception
                        // is then rethrown so that the outer catch reports it.
                        safeEntityManager.RollbackTransaction();
                        throw;
                    }
                }

                // After a successful commit, Result is replaced by the compressed pair of ids: the
                // PDV sale id and the management-system sale id.
                wsResult.Result = 
                    Compress(new VendaEnviadaResult 
                    { 
                        VendaPdvId = venda.Id,
                        VendaGestorId = vendaSafe?.Id
                    });

            }
            catch (Exception ex)
            {
                // Every failure, whether from the base step, validation or the database, is
                // returned as an error result tagged "ImportarPreVenda" rather than thrown to the
                // caller.
                return ResultComErro("ImportarPreVenda", ex);
            }

            // On success the caller gets the base WsResult, with Result now holding the compressed
            // ids.
            return wsResult;
        }
    }
}
