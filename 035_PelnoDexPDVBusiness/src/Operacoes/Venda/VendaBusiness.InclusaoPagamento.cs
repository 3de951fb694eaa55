/*
 * Records a sale's payments and their installments, along with card, cheque, Pix and deposit
 * details, and later marks payments as settled. Every public Incluir entry point goes through the
 * ten-argument GerarVendaPagamento. That method reuses a payment already tied to the same billing
 * origin, or else numbers, saves and confirms a new one and attaches its installments. Installment
 * lists come from the caller, from billing data, from cheque data, or are generated from the
 * payment form. The Concretizar methods mark payments as settled afterwards, either through the
 * caller's entity manager or in their own transaction.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dapper.SqlMapper;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Core builder that all the Incluir paths reach. Any early return happens before the
        /// sequence is incremented, so a repeated call for the same billing entry neither uses up a
        /// sequence number nor saves installments a second time.
        /// </summary>
        private static VendaPagamentoVO GerarVendaPagamento(IEntityManager em,
                                                            VendaVO venda,
                                                            decimal valorDocumento,
                                                            decimal valorPagamento,
                                                            int quantidadeParcelas,
                                                            FinanceiroFormaPagamentoVO formaPagamento,
                                                            ClienteVO cliente,
                                                            FinanceiroMeioPagamentoVO meioPagamentoTroco,
                                                            string idOrigemControle,
                                                            AtendimentoFaturamentoTempVO faturamento,
                                                            IList<VendaPagamentoParcelaVO> parcelas = null)
        {
            // The origin key built from the billing entry is used both to look up an existing
            // payment and to stamp the new one. A later call with the same billing entry therefore
            // finds the payment saved here.
            var faturamentoIdOrigem = AtendimentoGourmetBusiness.FormatAtendimentoFaturamentoIdOrigemGestor(faturamento);

            // If a payment with this origin key already exists, it is returned as stored. The
            // values, form and installments passed in this call are ignored, and the billing entry
            // is not confirmed again.
            var vendaPagamento = GetVendaPagamentoPorIdOrigemAtendimentoFaturamento(em, venda, faturamentoIdOrigem);
            if (vendaPagamento != null)
                return vendaPagamento;

            // The sequence is taken only when a new payment will really be created. Together with
            // the sale and the payment form, it is what the three-argument
            // ConcretizarVendaPagamento uses to find this row.
            var vendaPagamentoSequencia = IncrementarVendaPagamentoSequencia(em, venda);

            vendaPagamento = new VendaPagamentoVO();
            vendaPagamento.Venda = venda;
            vendaPagamento.FormaPagamento = formaPagamento;
            vendaPagamento.Sequencia = vendaPagamentoSequencia;
            vendaPagamento.Cliente = cliente;
            // Valor keeps the document value and ValorIntegral keeps the amount handed over.
            // Installment generation below picks between them depending on whether the means of
            // payment is cash.
            vendaPagamento.Valor = valorDocumento;
            vendaPagamento.ValorIntegral = valorPagamento;
            vendaPagamento.MeioPagamentoTroco = meioPagamentoTroco;
            vendaPagamento.IdOrigemAtendimentoFaturamento = faturamentoIdOrigem;
            vendaPagamento.IdOrigemControle = idOrigemControle;

            // Only the listed properties are written. The payment is saved here, before the
            // installments below are pointed at it and saved.
            em.Save(vendaPagamento, () => vendaPagamento.Venda,
                                    () => vendaPagamento.FormaPagamento,
                                    () => vendaPagamento.Sequencia,
                                    () => vendaPagamento.Cliente,
                                    () => vendaPagamento.Valor,
                                    () => vendaPagamento.ValorIntegral,
                                    () => vendaPagamento.MeioPagamentoTroco,
                                    () => vendaPagamento.IdOrigemAtendimentoFaturamento,
                                    () => vendaPagamento.IdOrigemControle);

            // The billing entry is confirmed only after the payment that references its origin key
            // has been saved.
            if (faturamento != null)
                AtendimentoBusiness.ConfirmarAtendimentoFaturamento(em, faturamento);

            // Installments are generated only when the caller supplied none and asked for at least
            // one. With quantidadeParcelas 0 and no list, the payment is stored with no
            // installments.
            if ((parcelas == null || parcelas.Count == 0) && quantidadeParcelas > 0)
            {
                // For cash, the installments split the document value instead of the amount handed
                // over. For example, document 80 paid with 100 in cash gives installments
                // totalling 80, while a non-cash form would split 100. This line requires
                // formaPagamento and its MeioPagamento to be non-null.
                var parcelamento = formaPagamento.MeioPagamento.Dinheiro ? valorDocumento : valorPagamento;
                parcelas = GerarVendaPagamentoParcelas(formaPagamento, parcelamento, quantidadeParcelas, venda.DataHora, cliente?.DiaVencimento);
            }

            if (parcelas != null)
            {
                // Each installment is linked to this payment before saving. Lists built by the
                // converters below are not linked to anything until this loop runs.
                foreach (var parcela in parcelas)
                {
                    parcela.VendaPagamento = vendaPagamento;
                    em.Save(parcela);
                }
            }

            return vendaPagamento;
        }

        /// <summary>
        /// Overload with no change means, no control origin and no preset installments.
        /// Installments therefore always come from quantidadeParcelas and the payment form.
        /// </summary>
        private static VendaPagamentoVO GerarVendaPagamento(IEntityManager em,
                                                            VendaVO venda,
                                                            decimal valorDocumento,
                                                            decimal valorPagamento,
                                                            int quantidadeParcelas,
                                                            FinanceiroFormaPagamentoVO formaPagamento,
                                                            ClienteVO cliente,
                                                            AtendimentoFaturamentoTempVO faturamento)
        {
            return GerarVendaPagamento(em, venda, valorDocumento, valorPagamento, quantidadeParcelas, formaPagamento, cliente, null, null, faturamento);
        }

        /// <summary>
        /// Forwards unchanged to the eight-argument overload. The Pix-specific fields are set by
        /// IncluirVendaPagamentoPix after this returns.
        /// </summary>
        private static VendaPagamentoVO GerarVendaPagamentoPix(IEntityManager em,
                                                               VendaVO venda,
                                                               decimal valorDocumento,
                                                               decimal valorPagamento,
                                                               int quantidadeParcelas,
                                                               FinanceiroFormaPagamentoVO formaPagamento,
                                                               ClienteVO cliente,
                                                               AtendimentoFaturamentoTempVO faturamento)
        {
            return GerarVendaPagamento(em, venda, valorDocumento, valorPagamento, quantidadeParcelas, formaPagamento, cliente, faturamento);
        }

        /// <summary>
        /// Deposits always ask for one installment and carry no billing entry. The origin key is
        /// whatever the formatter returns for a null billing entry.
        /// </summary>
        private static VendaPagamentoVO GerarVendaPagamentoDeposito(IEntityManager em,
                                                                    VendaVO venda,
                                                                    decimal valorDocumento,
                                                                    decimal valorPagamento,
                                                                    FinanceiroFormaPagamentoVO formaPagamento,
                                                                    ClienteVO cliente)
        {
            return GerarVendaPagamento(em, venda, valorDocumento, valorPagamento, 1, formaPagamento, cliente, null);
        }

        /// <summary>
        /// Convenience entry point: the sale's own customer becomes the payment customer. Args
        /// fields not set here keep their defaults, such as billing entry, change means,
        /// installment list and consumer options.
        /// </summary>
        public static VendaPagamentoVO IncluirVendaPagamento(IEntityManager em,
                                                             VendaVO venda,
                                                             decimal valorDocumento,
                                                             decimal valorPagamento,
                                                             int quantidadeParcelas,
                                                             FinanceiroFormaPagamentoVO formaPagamento)
        {
            var args = new IncluiVendaPagamentoBusinessArgs()
            {
                EntityManager = em,
                Venda = venda,
                ValorDocumento = valorDocumento,
                ValorPagamento = valorPagamento,
                QuantidadeParcelas = quantidadeParcelas,
                FormaPagamento = formaPagamento,
                Cliente = venda.Cliente
            };

            return IncluirVendaPagamento(args);
        }

        /// <summary>
        /// General entry point. It resolves the installment list, creates or reuses the payment,
        /// and then, for deferred means, may attach the customer to the sale.
        /// </summary>
        public static VendaPagamentoVO IncluirVendaPagamento(IncluiVendaPagamentoBusinessArgs args)
        {
            var em = args.EntityManager;
            var venda = args.Venda;
            var valorDocumento = args.ValorDocumento;
            var valorPagamento = args.ValorPagamento;
            var formaPagamento = args.FormaPagamento;
            var cliente = args.Cliente;
            var meioPagamentoTroco = args.MeioPagamentoTroco;
            var idOrigemControle = args.IdOrigemControle;
            var faturamento = args.Faturamento;
            // A missing consumer id is passed on as 0.
            var clienteConsumidorId = args.ClienteConsumidorId ?? 0;
            var quantidadeParcelas = args.QuantidadeParcelas;

            IList<VendaPagamentoParcelaVO> parcelas;
            // Installments passed in the args take priority. Otherwise they are taken and
            // validated from the billing entry. If that also yields none, GerarVendaPagamento
            // generates them from quantidadeParcelas.
            if (args.Parcelas?.Count > 0)
                parcelas = GerarVendaPagamentoParcelas(args.Parcelas);
            else
                parcelas = GerarValidarVendaPagamentoParcelas(em, faturamento);

            var vendaPagamento = GerarVendaPagamento(em, venda, valorDocumento, valorPagamento, quantidadeParcelas, formaPagamento, cliente, meioPagamentoTroco, idOrigemControle, faturamento, parcelas);

            // The means is read from the returned payment, which may be a previously stored one.
            // Its form decides the customer step below, not necessarily the form passed in.
            var meioPagamento = vendaPagamento.FormaPagamento.MeioPagamento;
            // Attaching a customer applies only to term, bank-slip or credit means, and only when
            // the caller allows consumer identification.
            if (meioPagamento.Prazo || meioPagamento.Boleto || meioPagamento.Credito)
            {
                if (args.PodeIdentificarConsumidor)
                {
                    // When no consumer is yet identified on the sale, the customer is reloaded by
                    // its primary key and assigned, optionally registering or updating it.
                    // Otherwise it is assigned only if needed. On this path cliente must be
                    // non-null because its key is read.
                    var contemConsumidorIdentificado = ContemConsumidorIdentificado(em, venda);
                    if (!contemConsumidorIdentificado)
                    {
                        cliente = EntityUtils.FillEntity(cliente, cliente.PrimaryKey);
                        AtribuirClienteVenda(em, venda, cliente, clienteConsumidorId, args.IsCadastrarAtualizarCliente);
                    }
                    else
                    {
                        AtribuirClienteVendaSeNecessario(em, venda, cliente, clienteConsumidorId);
                    }
                }
            }

            return vendaPagamento;
        }

        /// <summary>
        /// Cheque payments: each cheque installment becomes a payment installment and is also saved
        /// as its own cheque record linked to the payment.
        /// </summary>
        public static VendaPagamentoVO IncluirVendaPagamentoCheque(IncluiVendaPagamentoChequeBusinessArgs args)
        {
            var em = args.EntityManager;
            var venda = args.Venda;
            var valorDocumento = args.ValorDocumento;
            var valorPagamento = args.ValorPagamento;
            var formaPagamento = args.FormaPagamento;
            var cliente = args.Cliente;
            var meioPagamentoTroco = args.MeioPagamentoTroco;
            var idOrigemControle = args.IdOrigemControle;
            var faturamento = args.Faturamento;

            // Cheque installments are built from the cheque args and the billing entry, then
            // copied field by field into payment installments.
            var pagamentoChequeParcelasPdv = GerarVendaPagamentoChequeParcelas(em, args.PagamentoChequeArgs, faturamento);
            var parcelas = GerarVendaPagamentoParcelas(pagamentoChequeParcelasPdv);
            // The duplicate check is repeated here so that an existing payment returns before the
            // cheque records are linked and saved. Without it the loop below would save them
            // against the old payment.
            var vendaPagamentoExistente = GetVendaPagamentoPorIdOrigemAtendimentoFaturamento(em, venda, AtendimentoGourmetBusiness.FormatAtendimentoFaturamentoIdOrigemGestor(faturamento));
            if (vendaPagamentoExistente != null)
                return vendaPagamentoExistente;
            // Passing 0 installments means only the cheque-derived list is used. If that list is
            // empty, nothing is generated from the payment form.
            var vendaPagamento = GerarVendaPagamento(em, venda, valorDocumento, valorPagamento, 0, formaPagamento, cliente, meioPagamentoTroco, idOrigemControle, faturamento, parcelas);

            foreach (var pagamentoChequeParcela in pagamentoChequeParcelasPdv)
            {
                pagamentoChequeParcela.VendaPagamento = vendaPagamento;
                em.Save(pagamentoChequeParcela);
            }

            return vendaPagamento;
        }

        /// <summary>
        /// Card payments, TEF or not, optionally flagged as Pix. Values from PagamentoCartaoArgs
        /// take precedence, and the billing entry fills in any field they leave null.
        /// </summary>
        public static VendaPagamentoVO IncluirVendaPagamentoCartao(IncluiVendaPagamentoCartaoBusinessArgs args)
        {
            var faturamento = args.Faturamento;
            var pagamentoCartaoArgs = args.PagamentoCartaoArgs;

            // At least one source of card data is required. Otherwise there would be no network or
            // installment count to fall back on.
            if (faturamento == null &&
                pagamentoCartaoArgs == null)
            {
                throw new InvalidOperationException("Dados do cartão de débito ou crédito inválidos.");
            }

            var isTef = pagamentoCartaoArgs?.IsTef ?? false;
            var isPix = pagamentoCartaoArgs?.IsPix ?? false;
            var endToEndIdPix = pagamentoCartaoArgs?.EndToEndIdPix;
            var redeCartao = pagamentoCartaoArgs?.RedeCartao ?? faturamento?.RedeCartao;
            if (redeCartao == null)
                throw new InvalidOperationException("Rede de cartão inválida.");
            // Falls back from the card args to the billing entry and then to 1, and an explicit 0
            // is also raised to 1. For example, with no card args and a billing count of 0, the
            // card record stores 1 installment.
            var quantidadeParcelas = pagamentoCartaoArgs?.QuantidadeParcelas ?? faturamento?.QuantidadeParcelas ?? 1;
            if (quantidadeParcelas == 0)
                quantidadeParcelas = 1;

            var em = args.EntityManager;
            var venda = args.Venda;
            var valorDocumento = args.ValorDocumento;
            var valorPagamento = args.ValorPagamento;
            var formaPagamento = args.FormaPagamento;
            var cliente = args.Cliente;
            var meioPagamentoTroco = args.MeioPagamentoTroco;
            var idOrigemControle = args.IdOrigemControle;

            IList<VendaPagamentoParcelaVO> parcelas = null;
            // For TEF, billing installments are not read, so the list stays null.
            // GerarVendaPagamento then generates quantidadeParcelas installments from the payment
            // form.
            if (!isTef)
                parcelas = GerarValidarVendaPagamentoParcelas(em, faturamento);

            // An existing payment for the same billing origin is returned before any Pix flags or
            // card record are written, so no second card record is created.
            var vendaPagamentoExistente = GetVendaPagamentoPorIdOrigemAtendimentoFaturamento(em, venda, AtendimentoGourmetBusiness.FormatAtendimentoFaturamentoIdOrigemGestor(faturamento));
            if (vendaPagamentoExistente != null)
                return vendaPagamentoExistente;

            var vendaPagamento = GerarVendaPagamento(em, venda, valorDocumento, valorPagamento, quantidadeParcelas, formaPagamento, cliente, meioPagamentoTroco, idOrigemControle, faturamento, parcelas);
            if (vendaPagamento.FormaPagamento == null)
                throw new InvalidOperationException("Forma de pagamento inválida.");

            // The Pix fields are written in a second save limited to these three columns, after
            // the base payment has been stored.
            vendaPagamento.IsPix = isPix;
            vendaPagamento.EndToEndIdPix = endToEndIdPix;
            vendaPagamento.IsPixEstornado = false;

            em.Save(vendaPagamento, () => vendaPagamento.IsPix,
                                    () => vendaPagamento.EndToEndIdPix,
                                    () => vendaPagamento.IsPixEstornado);

            // Each card detail follows the same precedence as the network. Card number, network
            // name, administrator and receipt images come only from the card args and stay null
            // when those are absent.
            var bandeiraCartao = pagamentoCartaoArgs?.BandeiraCartao ?? faturamento?.BandeiraCartao;
            var nrAutorizacao = pagamentoCartaoArgs?.NrAutorizacao ?? faturamento?.NrAutorizacao;
            var nrDoc = pagamentoCartaoArgs?.NrNsu ?? faturamento?.NrDoc;
            var nrCartao = pagamentoCartaoArgs?.NrCartao;
            var rede = pagamentoCartaoArgs?.Rede;
            var administradora = pagamentoCartaoArgs?.Administradora;
            var fone = pagamentoCartaoArgs?.Fone ?? faturamento?.Fone;
            var imagemComprovante1aVia = pagamentoCartaoArgs?.ImagemComprovante1aVia;
            var imagemComprovante2aVia = pagamentoCartaoArgs?.ImagemComprovante2aVia;
            var imagemArquivo = pagamentoCartaoArgs?.ImagemArquivo;

            var vendaPagamentoCartao = new VendaPagamentoCartaoVO();
            vendaPagamentoCartao.VendaPagamento = vendaPagamento;
            vendaPagamentoCartao.RedeCartao = redeCartao;
            vendaPagamentoCartao.BandeiraCartao = bandeiraCartao;
            vendaPagamentoCartao.QuantidadeParcelas = quantidadeParcelas;
            vendaPagamentoCartao.NrAutorizacao = nrAutorizacao;
            vendaPagamentoCartao.NrDoc = nrDoc;
            vendaPagamentoCartao.NrCartao = nrCartao;
            vendaPagamentoCartao.Rede = rede;
            vendaPagamentoCartao.Administradora = administradora;
            vendaPagamentoCartao.Fone = fone;
            vendaPagamentoCartao.ImagemComprovante1aVia = imagemComprovante1aVia;
            vendaPagamentoCartao.ImagemComprovante2aVia = imagemComprovante2aVia;
            vendaPagamentoCartao.ImagemArquivo = imagemArquivo;
            vendaPagamentoCartao.IsTef = isTef;
            // One card record is saved per new payment, linked to it and holding the normalized
            // installment count and the TEF flag.
            em.Save(vendaPagamentoCartao);

            return vendaPagamento;
        }

        /// <summary>
        /// Pix payments: creates or reuses the payment, then writes the account, payer description
        /// and Pix identifiers over it.
        /// </summary>
        public static VendaPagamentoVO IncluirVendaPagamentoPix(IncluiVendaPagamentoPixBusinessArgs args)
        {
            var em = args.EntityManager;
            var venda = args.Venda;
            var valorDocumento = args.ValorDocumento;
            var valorPagamento = args.ValorPagamento;
            var descricaoPagador = args.DescricaoPagador;
            var quantidadeParcelas = args.QuantidadeParcelas;
            // An empty payer description is stored as null. A null one stays null, and a blank but
            // non-empty one is kept.
            if (descricaoPagador?.Length == 0)
                descricaoPagador = null;

            // If a payment already exists for the billing origin, that stored payment is the one
            // updated below with this call's Pix data.
            var vendaPagamento = GerarVendaPagamentoPix(em, venda, valorDocumento, valorPagamento, quantidadeParcelas, args.FormaPagamento, venda.Cliente, args.Faturamento);
            vendaPagamento.ContaBancaria = args.ContaBancaria;
            vendaPagamento.DescricaoPagador = descricaoPagador;
            vendaPagamento.IsPix = true;
            vendaPagamento.IsPixEstornado = false;
            vendaPagamento.IdePix = args.IdePix;
            vendaPagamento.EndToEndIdPix = args.EndToEndIdPix;
            // The description is formatted before the save that writes it.
            EntityUtils.FormatValues(vendaPagamento, e => e.DescricaoPagador);
            em.Save(vendaPagamento, () => vendaPagamento.ContaBancaria,
                                    () => vendaPagamento.DescricaoPagador,
                                    () => vendaPagamento.IsPix,
                                    () => vendaPagamento.IsPixEstornado,
                                    () => vendaPagamento.IdePix,
                                    () => vendaPagamento.EndToEndIdPix);

            return vendaPagamento;
        }

        /// <summary>
        /// Deposits use the paid amount as both document value and payment value, create one
        /// installment, and then store the bank account.
        /// </summary>
        public static VendaPagamentoVO IncluirVendaPagamentoDeposito(IncluiVendaPagamentoDepositoBusinessArgs args)
        {
            var em = args.EntityManager;
            var venda = args.Venda;
            var valorPagamento = args.ValorPagamento;            

            var vendaPagamento = GerarVendaPagamentoDeposito(em, venda, valorPagamento, valorPagamento, args.FormaPagamento, venda.Cliente);
            vendaPagamento.ContaBancaria = args.ContaBancaria;
            // Only the account column is written in this second save. The values were already
            // persisted by GerarVendaPagamentoDeposito.
            em.Save(vendaPagamento, () => vendaPagamento.ContaBancaria);

            return vendaPagamento;
        }

        /// <summary>
        /// Bulk update in the caller's entity manager and transaction: every payment of the sale
        /// still marked as not settled is set to settled.
        /// </summary>
        public static void ConcretizarVendaPagamentosPendentes(IEntityManager em, VendaVO venda)
        {
            // This instance only carries the value to write. The rows to change are chosen by the
            // criteria, not by this object's key.
            var vendaPagamento = new VendaPagamentoVO()
            {
                PagamentoConcretizado = true
            };

            var uc = UpdateCommand.Update(em, vendaPagamento, true)
                                  .Set(() => vendaPagamento.PagamentoConcretizado)
                                  .Where(DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id,
                                                              () => vendaPagamento.PagamentoConcretizado == false));
            uc.Execute();
        }

        /// <summary>
        /// Settles a single payment in its own entity manager and transaction, so the change
        /// commits independently of any transaction the caller holds. A null payment does nothing.
        /// </summary>
        public static void ConcretizarVendaPagamento(VendaPagamentoVO vendaPagamento)
        {
            if (vendaPagamento == null)
                return;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    // Only the settled flag is written. On any failure the transaction is rolled
                    // back and the original exception is rethrown.
                    em.BeginTransaction();
                    vendaPagamento.PagamentoConcretizado = true;
                    em.Save(vendaPagamento, () => vendaPagamento.PagamentoConcretizado);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Settles the payment identified by sale, payment form and sequence, which are the values
        /// GerarVendaPagamento assigns. It runs in its own transaction. It returns silently when
        /// the sale or the form is null or has no id.
        /// </summary>
        public static void ConcretizarVendaPagamento(VendaVO venda, FinanceiroFormaPagamentoVO formaPagamento, int sequencia)
        {
            if (venda == null ||
                venda.Id.HasValue == false)
            {
                return;
            }

            if (formaPagamento == null ||
                formaPagamento.Id.HasValue == false)
            {
                return;
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    var vendaPagamento = new VendaPagamentoVO();
                    vendaPagamento.PagamentoConcretizado = true;

                    // The update matches on all three keys. The result of Execute is not checked,
                    // so a combination that matches no row completes without any signal.
                    var uc = UpdateCommand.Update(em, vendaPagamento, true)
                                          .Set(() => vendaPagamento.PagamentoConcretizado)
                                          .Where(DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id,
                                                                      () => vendaPagamento.FormaPagamento.Id == formaPagamento.Id,
                                                                      () => vendaPagamento.Sequencia == sequencia));
                    uc.Execute();
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        #region REFATORAÇÃO NOVOS MÉTODOS
        /// <summary>
        /// Turns the receivables schedule computed by FinanceiroContasReceberBusiness.GerarParcelas
        /// into payment installments, copying number, issue date, due date and value. The
        /// customer's due day is passed through, and the returned items are not yet linked or
        /// saved.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GerarVendaPagamentoParcelas(FinanceiroFormaPagamentoVO formaPagamento, decimal valorPagamento, int quantidadeParcelas, DateTime emissao, int? diaVencimento)
        {
            var vendaPagamentoParcelas = new List<VendaPagamentoParcelaVO>();

            var parcelas = FinanceiroContasReceberBusiness.GerarParcelas(formaPagamento, valorPagamento, quantidadeParcelas, emissao, null, diaVencimento);
            foreach (var parcelaBusinessArg in parcelas)
            {
                var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
                vendaPagamentoParcela.Parcela = parcelaBusinessArg.Parcela;
                vendaPagamentoParcela.Emissao = parcelaBusinessArg.Emissao;
                vendaPagamentoParcela.Vencimento = parcelaBusinessArg.Vencimento;
                vendaPagamentoParcela.Valor = parcelaBusinessArg.Valor;

                vendaPagamentoParcelas.Add(vendaPagamentoParcela);
            }

            return vendaPagamentoParcelas;
        }

        /// <summary>
        /// Copies number, dates and value from each cheque installment, with no document number.
        /// The list must be non-null, and an empty list gives an empty result.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GerarVendaPagamentoParcelas(IList<VendaPagamentoChequeParcelaVO> pagamentoChequeParcelas)
        {
            var vendaPagamentoParcelas = new List<VendaPagamentoParcelaVO>();

            foreach (var pagamentoChequeParcela in pagamentoChequeParcelas)
            {
                var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
                vendaPagamentoParcela.Parcela = pagamentoChequeParcela.Parcela;
                vendaPagamentoParcela.Emissao = pagamentoChequeParcela.Emissao;
                vendaPagamentoParcela.Vencimento = pagamentoChequeParcela.Vencimento;
                vendaPagamentoParcela.Valor = pagamentoChequeParcela.Valor;

                vendaPagamentoParcelas.Add(vendaPagamentoParcela);
            }

            return vendaPagamentoParcelas;
        }

        /// <summary>
        /// Copies billing installments, including their document number and bearer id, so those
        /// values reach the saved payment installments.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GerarVendaPagamentoParcelas(IList<AtendimentoFaturamentoParcelaTempVO> faturamentoParcelas)
        {
            var vendaPagamentoParcelas = new List<VendaPagamentoParcelaVO>();

            foreach (var faturamentoParcela in faturamentoParcelas)
            {
                var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
                vendaPagamentoParcela.Parcela = faturamentoParcela.Parcela;
                vendaPagamentoParcela.Emissao = faturamentoParcela.Emissao;
                vendaPagamentoParcela.Vencimento = faturamentoParcela.Vencimento;
                vendaPagamentoParcela.Valor = faturamentoParcela.Valor;
                vendaPagamentoParcela.NumeroDocumento = faturamentoParcela.NumeroDocumento;
                vendaPagamentoParcela.PortadorId = faturamentoParcela.PortadorId;

                vendaPagamentoParcelas.Add(vendaPagamentoParcela);
            }

            return vendaPagamentoParcelas;
        }

        /// <summary>
        /// Copies caller-supplied installments. The argument's Id is stored as the installment's
        /// document number.
        /// </summary>
        public static IList<VendaPagamentoParcelaVO> GerarVendaPagamentoParcelas(IList<PagamentoParcelaBusinessArgs> parcelas)
        {
            var vendaPagamentoParcelas = new List<VendaPagamentoParcelaVO>();

            foreach (var parcela in parcelas)
            {
                var vendaPagamentoParcela = new VendaPagamentoParcelaVO();
                vendaPagamentoParcela.Parcela = parcela.Parcela;
                vendaPagamentoParcela.Emissao = parcela.Emissao;
                vendaPagamentoParcela.Vencimento = parcela.Vencimento;
                vendaPagamentoParcela.Valor = parcela.Valor;
                vendaPagamentoParcela.NumeroDocumento = parcela.Id;

                vendaPagamentoParcelas.Add(vendaPagamentoParcela);
            }

            return vendaPagamentoParcelas;
        }
        #endregion

    }
}
