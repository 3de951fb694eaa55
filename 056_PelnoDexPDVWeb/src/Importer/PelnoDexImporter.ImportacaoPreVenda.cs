/*
 * Receives a checkout terminal's pre-sale and writes it to the back-office records in a fixed
 * order. The order (atendimento) comes first, then its pre-sale, then its items with their tax
 * calculation, then one billing record per payment with its installments. The base
 * ImportarPreVenda unpacks the payload, and EntidadesVendaPdv exposes the sale and its
 * collections. Because the order is looked up by the terminal's origin id, a resend overwrites the
 * same order instead of adding another. All reads and writes share one entity manager and
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Imports one pre-sale sent by a checkout terminal as a service order with its pre-sale,
        /// items and payments. Every write happens in one transaction, so a failure anywhere leaves
        /// nothing partly saved. Errors are never thrown to the caller; they come back through
        /// ResultComErro.
        /// </summary>
        public override WsResult ImportarPreVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The base call reports unpacking problems through Erro instead of throwing; a
            // non-empty Erro is turned into an exception here so it reaches the outer catch and
            // ResultComErro.
            var wsResult = base.ImportarPreVenda(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    throw new InvalidOperationException(wsResult.Erro);
                }

                // Result is expected to be the entity list; any other type makes this cast throw,
                // and that also ends in ResultComErro.
                var entities = (IList<PdvEntity>)wsResult.Result;

                // An empty payload is rejected before the entity manager is opened, so nothing is
                // read or written.
                if (entities.Count == 0) { throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO); }

                // Everything the rest of the method reads comes from this wrapper: the sale
                // header, its items, payments, installments, cheque and card records, and the
                // consumer identification.
                var entitiesVenda = new EntidadesVendaPdv(entities);
                var venda = entitiesVenda.Venda;
                var itemCollection = entitiesVenda.VendaItemCollection;
                // Payments are processed in ascending Sequencia, so billing records are created in
                // the terminal's payment order; the other collections keep the order they arrive
                // in.
                var vendaPagamentoCollection = entitiesVenda.VendaPagamentoCollection.OrderBy(p => p.Sequencia).ToArray();
                var vendaPagamentoParcelaCollection = entitiesVenda.VendaPagamentoParcelaCollection;
                var vendaPagamentoChequeParcelaCollection = entitiesVenda.VendaPagamentoChequeParcelaCollection;
                var vendaPagamentoCartaoCollection = entitiesVenda.VendaPagamentoCartaoCollection;
                var identificaConsumidor = entitiesVenda.IdentificaConsumidor;

                // Declared outside the using block so that its Id can still be read when the reply
                // is built after the entity manager is disposed.
                AtendimentoVO atendimentoElretec = null;

                using (var entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // The transaction opens before the first read, so every lookup, delete and
                        // save below runs under it. The catch at the end rolls it back and
                        // rethrows, and the outer catch turns the failure into the error result.
                        entityManager.BeginTransaction();

                        // Company, seller and operator are built from ids without this entity
                        // manager. The seller object is also the fallback for items that carry no
                        // seller of their own.
                        var empresaElretec = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                        var vendedorElretec = PelnoDexIntegratorBusiness.NewVendedorLoaded(venda.Vendedor);
                        var usuarioElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(venda.Operador);
                        var clienteElretec = GetCliente(entityManager, venda.Cliente);
                        // idPdv is used in three ways: as the lookup key for an earlier import, as
                        // the IdOrigemPdv stored on the order, and inside the description of a
                        // newly created order.
                        var idPdv = FormatAtendimentoIdOrigemPdv(venda);
                        PreVendaVO preVendaElretec = null;

                        // The order is looked up by the terminal's origin id. When it already
                        // exists the sale is being sent again, so the order and its pre-sale are
                        // updated in place instead of new ones being created.
                        atendimentoElretec = GetAtendimento(entityManager, empresaId, idPdv);

                        if (atendimentoElretec == null)
                        {
                            // A first import creates the order through GravarNovoAtendimento;
                            // preVendaElretec stays null on this path, so a new pre-sale is built
                            // further down.
                            atendimentoElretec = GravarNovoAtendimento(entityManager, empresaElretec, usuarioElretec, clienteElretec, vendedorElretec, $"Atendimento PDV ({idPdv})");
                        }
                        else
                        {
                            // On a resend the existing pre-sale is fetched so that its row is
                            // updated; if none is found, a new one is created below, as for a
                            // first import.
                            preVendaElretec = PelnoDexIntegratorBusiness.GetPreVenda(entityManager, atendimentoElretec);
                        }

                        // The customer from GetCliente is replaced here by the identification sent
                        // for this sale, and the order is then saved with this identified
                        // customer.
                        clienteElretec = PelnoDexIntegratorBusiness.GetClienteIdentificacao(entityManager, atendimentoElretec, identificaConsumidor);

                        atendimentoElretec.Cliente = clienteElretec;
                        atendimentoElretec.Vendedor = vendedorElretec;
                        atendimentoElretec.IdOrigemPdv = idPdv;
                        // The sale timestamp is split in two: DataHora keeps only the date at
                        // midnight and Hora keeps the time of day. A sale at 14:30 stores that day
                        // at 00:00 plus 14:30:00.
                        atendimentoElretec.DataHora = venda.DataHora.Date;
                        atendimentoElretec.Hora = venda.DataHora.TimeOfDay;
                        atendimentoElretec.ValorTotalLiquido = venda.ValorTotal;
                        // The gross total is rebuilt from the net total: add back the discount and
                        // take off the surcharge. Example: net 90 with discount 15 and surcharge 5
                        // gives gross 90 + 15 - 5 = 100.
                        atendimentoElretec.ValorTotalBruto = venda.ValorTotal + venda.DescontoRealValorTotal - venda.AcrescimoRealValorTotal;
                        // The product-level totals are copied from the order totals just set, so
                        // both levels hold the same figures.
                        atendimentoElretec.ValorTotalLiquidoProduto = atendimentoElretec.ValorTotalLiquido;
                        atendimentoElretec.ValorTotalBrutoProduto = atendimentoElretec.ValorTotalBruto;
                        atendimentoElretec.DescontoValor = venda.DescontoValor;
                        atendimentoElretec.DescontoPercentual = venda.DescontoPercentual;
                        // Product-level discount and surcharge come from the sale's ...Produtos
                        // fields, while the plain fields take the sale-wide values.
                        atendimentoElretec.DescontoProdutoValor = venda.DescontoValorProdutos;
                        atendimentoElretec.DescontoProdutoPercentual = venda.DescontoPercentualProdutos;
                        atendimentoElretec.AcrescimoValor = venda.AcrescimoValor;
                        atendimentoElretec.AcrescimoPercentual = venda.AcrescimoPercentual;
                        atendimentoElretec.AcrescimoProdutoValor = venda.AcrescimoValorProdutos;
                        atendimentoElretec.AcrescimoProdutoPercentual = venda.AcrescimoPercentualProdutos;
                        atendimentoElretec.FreteValor = venda.FreteValor;
                        atendimentoElretec.FretePercentual = venda.FretePercentual;
                        // Product-level freight is forced to zero on the order; only the sale's
                        // own freight value and percentage are kept.
                        atendimentoElretec.FreteProdutoValor = 0;
                        atendimentoElretec.FreteProdutoPercentual = 0;
                        // The order is marked as closed by sale and flagged as coming from a
                        // checkout terminal, with the terminal's sale id kept in IdVendaOrigemPdv.
                        atendimentoElretec.Estado = AtendimentoEstadoEnum.EncerradoVenda;
                        atendimentoElretec.IsPdv = true;
                        atendimentoElretec.IdVendaOrigemPdv = venda.Id;
                        atendimentoElretec.Comprador = venda.Comprador;
                        atendimentoElretec.Fone = venda.CompradorFone;
                        // Observations are trimmed, and a null value stays null because of the
                        // null-conditional call.
                        atendimentoElretec.Observacoes = venda.Observacoes?.Trim();

                        // Only the listed properties are written. A field assigned above but left
                        // out of this list is not stored.
                        entityManager.Save(atendimentoElretec, () => atendimentoElretec.Cliente, () => atendimentoElretec.Vendedor, () => atendimentoElretec.IdOrigemPdv, () => atendimentoElretec.DataHora, () => atendimentoElretec.Hora, () => atendimentoElretec.ValorTotalLiquido, () => atendimentoElretec.ValorTotalBruto, () => atendimentoElretec.ValorTotalLiquidoProduto, () => atendimentoElretec.ValorTotalBrutoProduto, () => atendimentoElretec.DescontoValor, () => atendimentoElretec.DescontoPercentual, () => atendimentoElretec.DescontoProdutoValor, () => atendimentoElretec.DescontoProdutoPercentual, () => atendimentoElretec.AcrescimoValor, () => atendimentoElretec.AcrescimoPercentual, () => atendimentoElretec.AcrescimoProdutoValor, () => atendimentoElretec.AcrescimoProdutoPercentual, () => atendimentoElretec.FreteValor, () => atendimentoElretec.FretePercentual, () => atendimentoElretec.FreteProdutoValor, () => atendimentoElretec.FreteProdutoPercentual, () => atendimentoElretec.Estado, () => atendimentoElretec.IsPdv, () => atendimentoElretec.IdVendaOrigemPdv, () => atendimentoElretec.Comprador, () => atendimentoElretec.Fone, () => atendimentoElretec.Observacoes);

                        // This is either the pre-sale fetched for a resend or a new one; in both
                        // cases the fields below overwrite what it held.
                        preVendaElretec = (preVendaElretec ?? new PreVendaVO());
                        preVendaElretec.Atendimento = atendimentoElretec;
                        // Company and operation are taken from the order, which gets them from
                        // GetAtendimento or GravarNovoAtendimento because this method never
                        // assigns them. The item delete below also relies on the order's Empresa
                        // being present.
                        preVendaElretec.Empresa = atendimentoElretec.Empresa;
                        preVendaElretec.Operacao = atendimentoElretec.Operacao;
                        // The pre-sale is stored as concluded by sale, with the same date and time
                        // split as the order plus the full timestamp.
                        preVendaElretec.Estado = PreVendaEstadoEnum.ConcluidoVenda;
                        preVendaElretec.Data = venda.DataHora.Date;
                        preVendaElretec.Hora = venda.DataHora.TimeOfDay;
                        preVendaElretec.DataHora = venda.DataHora;
                        // This save also writes only the fields in its list.
                        entityManager.Save(preVendaElretec, () => preVendaElretec.Atendimento, () => preVendaElretec.Empresa, () => preVendaElretec.Operacao, () => preVendaElretec.Estado, () => preVendaElretec.Data, () => preVendaElretec.Hora, () => preVendaElretec.DataHora);

                        // This instance only gives the Delete criteria a typed expression; a fresh
                        // object is created for every item in the loop.
                        var atendimentoItemElretec = new AtendimentoItemVO();

                        // On a re-import the order's earlier items are deleted before the
                        // terminal's items are inserted again, so sending the same sale twice
                        // replaces its items instead of duplicating them. The criteria match both
                        // the order id and its company id.
                        entityManager.Delete(atendimentoItemElretec,
                            DetachedCriteria.New(() => atendimentoItemElretec.Atendimento.Id == atendimentoElretec.Id,
                                () => atendimentoItemElretec.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id));

                        // Items are processed in the order the wrapper returns them, and a throw
                        // on any item rolls back the items already saved.
                        foreach (var item in itemCollection)
                        {
                            // A missing or zero price-table id on the item falls back to the
                            // company's default price table. If there is no default table, the id
                            // stays null.
                            var tabelaPrecoId = (item.TabelaPreco?.IdGestor == null || item.TabelaPreco?.IdGestor == 0) ? PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(entityManager, empresaElretec, true)?.Id : item.TabelaPreco?.IdGestor;
                            var produtoEmbalagem = new ProdutoEmbalagemVO();
                            // Only the description and the ids of the tax rule and its
                            // non-taxpayer rule are loaded, which is all the item and the tax-rule
                            // choice below use.
                            produtoEmbalagem = PelnoDexIntegratorBusiness.GetProdutoEmbalagem(entityManager, item.ProdutoId, ExpressionList.New(() => produtoEmbalagem.Descricao,
                                                                                                                                                () => produtoEmbalagem.RegraTributaria.Id,
                                                                                                                                                () => produtoEmbalagem.RegraTributaria.RegraTributariaNaoContribuinte.Id));

                            // Any item whose packaging cannot be loaded aborts the whole import.
                            if (produtoEmbalagem == null) { throw new InvalidOperationException($"Produto '{item.ProdutoId}' ({item.Descricao} - EAN: {item.Ean}) sem informações suficientes (tributos, preços ou estoque) para venda."); }

                            // The stored description comes from GetVendaItemDescricao, which is
                            // given the terminal's text and the packaging's description and id.
                            var descricao = GetVendaItemDescricao(item.Descricao, produtoEmbalagem.Descricao, produtoEmbalagem.Id.Value);
                            // If the item has no seller of its own, the sale's seller is used.
                            var vendedorItemId = item.VendedorIdOrigem ?? vendedorElretec.Id;

                            atendimentoItemElretec = new AtendimentoItemVO();
                            atendimentoItemElretec.Atendimento = atendimentoElretec;
                            atendimentoItemElretec.ProdutoEmbalagem = produtoEmbalagem;
                            atendimentoItemElretec.Ean = item.Ean;
                            atendimentoItemElretec.Descricao = descricao;
                            atendimentoItemElretec.Quantidade = item.Quantidade;
                            // Purchase and cost prices come from the item's product and fall back
                            // to 0 when the item has no product or the price is null.
                            atendimentoItemElretec.PrecoCompra = (item.Produto?.PrecoCompra ?? 0);
                            atendimentoItemElretec.PrecoCusto = (item.Produto?.PrecoCusto ?? 0);
                            atendimentoItemElretec.PrecoVenda = item.PrecoVenda;
                            atendimentoItemElretec.PrecoAtacado = item.PrecoAtacado;
                            atendimentoItemElretec.QtdeMinimaPrecoAtacado = item.QuantidadeAtacado;
                            // The terminal's price-type value is mapped onto
                            // AtendimentoItemTipoPrecoEnum by value.
                            atendimentoItemElretec.TipoPreco = EnumUtils.GetEnumByValue<AtendimentoItemTipoPrecoEnum>(item.TipoPreco);
                            atendimentoItemElretec.IdTabelaPreco = tabelaPrecoId;
                            // Unit prices are computed by GetPrecoUnitarioLiquido and
                            // GetPrecoUnitarioBruto from the terminal item, and the line totals
                            // below are built from them.
                            atendimentoItemElretec.ValorUnitarioLiquido = GetPrecoUnitarioLiquido(item);
                            atendimentoItemElretec.ValorUnitarioBruto = GetPrecoUnitarioBruto(item);
                            // Line totals are the unit price times the quantity. Example: unit net
                            // 2.50 times quantity 4 gives 10.00.
                            atendimentoItemElretec.ValorTotalLiquido = atendimentoItemElretec.ValorUnitarioLiquido * atendimentoItemElretec.Quantidade;
                            // The gross total uses the same rule: a unit gross of 3.00 times
                            // quantity 4 gives 12.00.
                            atendimentoItemElretec.ValorTotalBruto = atendimentoItemElretec.ValorUnitarioBruto * atendimentoItemElretec.Quantidade;
                            // The RateioVenda fields hold this item's share of the discount or
                            // surcharge on the whole sale. The plain fields hold the item's own
                            // discount or surcharge.
                            atendimentoItemElretec.DescontoValor = item.DescontoValorRateioVenda;
                            atendimentoItemElretec.DescontoPercentual = item.DescontoPercentualRateioVenda;
                            atendimentoItemElretec.DescontoProdutoValor = item.DescontoValor;
                            atendimentoItemElretec.DescontoProdutoPercentual = item.DescontoPercentual;
                            atendimentoItemElretec.AcrescimoValor = item.AcrescimoValorRateioVenda;
                            atendimentoItemElretec.AcrescimoPercentual = item.AcrescimoPercentualRateioVenda;
                            atendimentoItemElretec.AcrescimoProdutoValor = item.AcrescimoValor;
                            atendimentoItemElretec.AcrescimoProdutoPercentual = item.AcrescimoPercentual;
                            atendimentoItemElretec.FreteValor = item.FreteValor;
                            atendimentoItemElretec.FretePercentual = item.FretePercentual;
                            // Product-level freight on the item is always zero, matching the
                            // order-level fields set earlier.
                            atendimentoItemElretec.FreteProdutoValor = 0;
                            atendimentoItemElretec.FreteProdutoPercentual = 0;
                            // Every imported item is saved as valid, and its inclusion time is the
                            // sale's full timestamp, not the import time.
                            atendimentoItemElretec.Estado = AtendimentoItemEstadoEnum.Valido;
                            atendimentoItemElretec.DataInclusao = venda.DataHora;
                            // The seller is rebuilt from vendedorItemId for each item, so a seller
                            // id sent on an item is stored as given.
                            atendimentoItemElretec.Vendedor = PelnoDexIntegratorBusiness.NewVendedorLoaded(vendedorItemId);
                            // Here too only the listed fields are stored.
                            entityManager.Save(atendimentoItemElretec, () => atendimentoItemElretec.Atendimento, () => atendimentoItemElretec.ProdutoEmbalagem, () => atendimentoItemElretec.Ean, () => atendimentoItemElretec.Descricao, () => atendimentoItemElretec.Quantidade, () => atendimentoItemElretec.PrecoCompra, () => atendimentoItemElretec.PrecoCusto, () => atendimentoItemElretec.PrecoVenda, () => atendimentoItemElretec.PrecoAtacado, () => atendimentoItemElretec.QtdeMinimaPrecoAtacado, () => atendimentoItemElretec.TipoPreco, () => atendimentoItemElretec.IdTabelaPreco, () => atendimentoItemElretec.ValorUnitarioLiquido, () => atendimentoItemElretec.ValorUnitarioBruto, () => atendimentoItemElretec.ValorTotalLiquido, () => atendimentoItemElretec.ValorTotalBruto, () => atendimentoItemElretec.DescontoValor, () => atendimentoItemElretec.DescontoPercentual, () => atendimentoItemElretec.DescontoProdutoValor, () => atendimentoItemElretec.DescontoProdutoPercentual, () => atendimentoItemElretec.AcrescimoValor, () => atendimentoItemElretec.AcrescimoPercentual, () => atendimentoItemElretec.AcrescimoProdutoValor, () => atendimentoItemElretec.AcrescimoProdutoPercentual, () => atendimentoItemElretec.FreteValor, () => atendimentoItemElretec.FretePercentual, () => atendimentoItemElretec.FreteProdutoValor, () => atendimentoItemElretec.FreteProdutoPercentual, () => atendimentoItemElretec.Estado, () => atendimentoItemElretec.DataInclusao, () => atendimentoItemElretec.Vendedor);

                            // When the product has a tax rule for non-taxpayers, that rule is
                            // used; otherwise the product's main tax rule applies. The item must
                            // already be saved before the call below computes its costs, profit
                            // and taxes.
                            var regraTributaria = produtoEmbalagem.RegraTributaria?.RegraTributariaNaoContribuinte ?? produtoEmbalagem.RegraTributaria;
                            // The calculation gets the same entity manager, so whatever it writes
                            // belongs to the open transaction and is rolled back with it on
                            // failure.
                            AtendimentoBusiness.CalcularDespesasLucroImpostosAtendimentoItem(entityManager, atendimentoElretec, atendimentoItemElretec, regraTributaria);
                        }

                        // A pre-sale must have at least one payment.
                        if (vendaPagamentoCollection.Length == 0) { throw new InvalidOperationException($"Pré-Venda '{venda.Id}' não contém faturamento(s)."); }

                        // Earlier billing records are cleared the same way before the payments are
                        // rebuilt. This call comes after the empty-payment check above, so a sale
                        // with no payments fails before anything is deleted.
                        PelnoDexIntegratorBusiness.ExcluirAtendimentoFaturamento(entityManager, atendimentoElretec);

                        foreach (var vendaPagamento in vendaPagamentoCollection)
                        {
                            var pdvFormaPagamento = vendaPagamento.FormaPagamento;
                            // GetVendaPagamentoParcelas picks, from all installment records, those
                            // that belong to this payment.
                            var vendaPagamentoParcelaCollectionAux = GetVendaPagamentoParcelas(vendaPagamentoParcelaCollection, vendaPagamento);

                            // Every payment must have at least one installment record from the
                            // terminal, even when it is paid in cash.
                            if (vendaPagamentoParcelaCollectionAux.Count == 0) { throw new InvalidOperationException($"Forma de Pagamento '{pdvFormaPagamento.DefaultText}' não contém dados sobre o parcelamento."); }

                            // The payment-type flags come from the terminal's payment method, not
                            // from the back-office method loaded next.
                            var pdvMeioPagamento = vendaPagamento.FormaPagamento.MeioPagamento;
                            // The back-office payment method is loaded by the terminal method's
                            // id; a null id makes Id.Value throw, which ends the import.
                            var formaPagamento = GetFormaPagamento(entityManager, pdvFormaPagamento.Id.Value);
                            var centroCusto = formaPagamento.CentroCusto;

                            // The payment method must have a cost centre in the back-office
                            // system.
                            if (centroCusto == null) { throw new InvalidOperationException($"É necessário informar um centro de custo para a forma de pagamento '{formaPagamento.DefaultText}' no Sistema Gestor."); }

                            // One billing record is created for each terminal payment and linked
                            // to the order.
                            var atendimentoFaturamentoElretec = new AtendimentoFaturamentoVO();
                            atendimentoFaturamentoElretec.Atendimento = atendimentoElretec;
                            atendimentoFaturamentoElretec.FormaPagamento = formaPagamento;
                            // QtdParcelas counts the terminal's installment records for this
                            // payment, whichever branch saves installments below.
                            atendimentoFaturamentoElretec.QtdParcelas = vendaPagamentoParcelaCollectionAux.Count;
                            // Invoice, paid and product-paid values all take the payment value, so
                            // each payment is recorded as fully paid; a payment of 50 gives 50 in
                            // all three.
                            atendimentoFaturamentoElretec.ValorFatura = vendaPagamento.Valor;
                            atendimentoFaturamentoElretec.ValorPago = vendaPagamento.Valor;
                            atendimentoFaturamentoElretec.ValorPagoProduto = vendaPagamento.Valor;
                            // Billing records start as neither generated nor confirmed, and this
                            // method never changes those flags.
                            atendimentoFaturamentoElretec.IsGerado = false;
                            atendimentoFaturamentoElretec.IsConfirmado = false;
                            // The billing record is saved once here, before its type is set, so
                            // that the installments created below can refer to it. The second Save
                            // after the branches writes the type and the card and transfer fields.
                            entityManager.Save(atendimentoFaturamentoElretec);

                            // Cash, store credit, voucher and instant transfer are each stored as
                            // one installment for the full amount, issued and due on the sale
                            // date. Deferred, card and cheque payments keep the terminal's own
                            // installments.
                            if (pdvMeioPagamento.Dinheiro)
                            {
                                // The cash installment takes its value from the billing record,
                                // not from the terminal's installment records, so it is saved once
                                // even when the terminal sent several records.
                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Dinheiro;

                                var parcela = new AtendimentoFaturamentoParcelaVO();
                                parcela.Valor = atendimentoFaturamentoElretec.ValorFatura;
                                parcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                                parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                parcela.Emissao = venda.DataHora.Date;
                                parcela.Vencimento = venda.DataHora.Date;
                                parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                entityManager.Save(parcela);
                            }
                            else if (pdvMeioPagamento.Prazo)
                            {
                                // The flags are tested in this else-if order, so a payment with
                                // more than one flag set is handled by the first branch that
                                // matches. Deferred payments become Duplicata, with one
                                // installment per terminal record.
                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Duplicata;

                                foreach (var vendaPagamentoParcela in vendaPagamentoParcelaCollectionAux)
                                {
                                    var parcela = new AtendimentoFaturamentoParcelaVO();
                                    // Each installment keeps the terminal's value as both Valor
                                    // and ValorProduto, and its issue and due timestamps are cut
                                    // to the date. Two terminal records of 60 give two rows of 60.
                                    parcela.Valor = vendaPagamentoParcela.Valor;
                                    parcela.ValorProduto = vendaPagamentoParcela.Valor;
                                    parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                    parcela.Emissao = vendaPagamentoParcela.Emissao.Date;
                                    parcela.Vencimento = vendaPagamentoParcela.Vencimento.Date;
                                    parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                    entityManager.Save(parcela);
                                }
                            }
                            else if (pdvMeioPagamento.Cartao || pdvMeioPagamento.TEF)
                            {
                                // Card and TEF payments share one branch and are both stored as
                                // Cartao. GetVendaPagamentoCartao looks up this payment's card
                                // record, which can be null.
                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Cartao;

                                var cartao = GetVendaPagamentoCartao(vendaPagamentoCartaoCollection, vendaPagamento);

                                // If the card has no card data, the billing record is still
                                // created, just without authorization, network or brand details.
                                if (cartao != null)
                                {
                                    atendimentoFaturamentoElretec.IsTEF = cartao.IsTef;
                                    // IsCredito comes from the terminal payment method's
                                    // credit-card flag and is false when the method is missing.
                                    atendimentoFaturamentoElretec.IsCredito = (vendaPagamento.FormaPagamento?.IsCartaoCredito ?? false);
                                    atendimentoFaturamentoElretec.NumeroAutorizacao = cartao.NrAutorizacao;
                                    atendimentoFaturamentoElretec.NumeroDoc = cartao.NrDoc;
                                    // Network and brand are resolved through GetRedeCartao and
                                    // GetBandeiraCartao, each given the card's linked object and
                                    // its text value.
                                    atendimentoFaturamentoElretec.RedeCartao = GetRedeCartao(entityManager, cartao.RedeCartao, cartao.Rede);
                                    atendimentoFaturamentoElretec.BandeiraCartao = GetBandeiraCartao(entityManager, cartao.BandeiraCartao, cartao.Administradora);
                                }

                                foreach (var vendaPagamentoParcela in vendaPagamentoParcelaCollectionAux)
                                {
                                    var parcela = new AtendimentoFaturamentoParcelaVO();
                                    parcela.Valor = vendaPagamentoParcela.Valor;
                                    parcela.ValorProduto = vendaPagamentoParcela.Valor;
                                    parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                    parcela.Emissao = vendaPagamentoParcela.Emissao.Date;
                                    parcela.Vencimento = vendaPagamentoParcela.Vencimento.Date;
                                    parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                    entityManager.Save(parcela);
                                }
                            }
                            else if (pdvMeioPagamento.Cheque)
                            {
                                // Cheques follow the terminal's installments one to one, like
                                // deferred payments, adding only the cheque number.
                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Cheque;

                                foreach (var vendaPagamentoParcela in vendaPagamentoParcelaCollectionAux)
                                {
                                    // The cheque for an installment is matched by payment and
                                    // installment number. If no cheque matches, the installment is
                                    // saved without a cheque number.
                                    var cheque = GetVendaPagamentoChequeParcela(vendaPagamentoChequeParcelaCollection, vendaPagamento, vendaPagamentoParcela.Parcela);
                                    var parcela = new AtendimentoFaturamentoParcelaVO();
                                    parcela.Valor = vendaPagamentoParcela.Valor;
                                    parcela.ValorProduto = vendaPagamentoParcela.Valor;
                                    parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                    parcela.Emissao = vendaPagamentoParcela.Emissao.Date;
                                    parcela.Vencimento = vendaPagamentoParcela.Vencimento.Date;
                                    parcela.NumeroCheque = cheque?.NumeroCheque;
                                    parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                    entityManager.Save(parcela);
                                }
                            }
                            else if (pdvMeioPagamento.Credito)
                            {
                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Credito;

                                var parcela = new AtendimentoFaturamentoParcelaVO();
                                parcela.Valor = atendimentoFaturamentoElretec.ValorFatura;
                                parcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                                parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                parcela.Emissao = venda.DataHora.Date;
                                parcela.Vencimento = venda.DataHora.Date;
                                parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                entityManager.Save(parcela);
                            }
                            else if (pdvMeioPagamento.Vale)
                            {
                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Vale;

                                var parcela = new AtendimentoFaturamentoParcelaVO();
                                parcela.Valor = atendimentoFaturamentoElretec.ValorFatura;
                                parcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                                parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                parcela.Emissao = venda.DataHora.Date;
                                parcela.Vencimento = venda.DataHora.Date;
                                parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                entityManager.Save(parcela);
                            }
                            else if (pdvMeioPagamento.Pix)
                            {
                                // The Pix account is resolved for this company from the payment's
                                // bank-account id, which is null when the payment carries no
                                // account. The account and the payer description reach the
                                // database through the second save below.
                                var contaBancariaPixId = vendaPagamento.ContaBancaria?.Id;
                                var contaBancariaPix = GetContaBancariaPix(entityManager, empresaId, contaBancariaPixId);

                                atendimentoFaturamentoElretec.Tipo = FaturamentoTipoEnum.Pix;
                                atendimentoFaturamentoElretec.ContaBancaria = contaBancariaPix;
                                atendimentoFaturamentoElretec.DescricaoPagador = vendaPagamento.DescricaoPagador;

                                var parcela = new AtendimentoFaturamentoParcelaVO();
                                parcela.Valor = atendimentoFaturamentoElretec.ValorFatura;
                                parcela.ValorProduto = atendimentoFaturamentoElretec.ValorPagoProduto;
                                parcela.AtendimentoFaturamento = atendimentoFaturamentoElretec;
                                parcela.Emissao = venda.DataHora.Date;
                                parcela.Vencimento = venda.DataHora.Date;
                                parcela.Tipo = atendimentoFaturamentoElretec.Tipo;
                                entityManager.Save(parcela);
                            }
                            else
                            {
                                // A payment type not handled above aborts the import and rolls
                                // back the transaction.
                                throw new InvalidOperationException($"Meio de pagamento '{pdvMeioPagamento.Descricao}' inválido no Sistema Gestor.");
                            }

                            // Only the listed fields are written on this second save. A new field
                            // set inside one of the branches must be added to this list, or it is
                            // not stored.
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

                        // Commit happens only after every item and payment has been written; any
                        // throw before this point goes to the catch below instead.
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback also undoes the deletes, so a failed resend leaves the earlier
                        // items and billing records in place. The rethrow passes the original
                        // exception to the outer catch.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // The reply pairs the terminal's sale id with the back-office order id, so the
                // terminal can link the two records.
                wsResult.Result = Compress(new VendaEnviadaResult { VendaPdvId = venda.Id, VendaGestorId = atendimentoElretec?.Id });
                // Count is 1 on success, for the one imported sale.
                wsResult.Count = 1;
            }
            catch (Exception ex)
            {
                // Every failure, including the validation messages thrown above, comes back as an
                // error result named after this method.
                return ResultComErro(nameof(ImportarPreVenda), ex);
            }

            return wsResult;
        }
    }
}
