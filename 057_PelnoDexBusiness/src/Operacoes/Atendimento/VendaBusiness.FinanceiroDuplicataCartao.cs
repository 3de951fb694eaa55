/*
 * Turns one payment of a sale (args.AtendimentoFaturamento) into saved financial records through
 * the entity manager. A cash payment becomes a receipt operation plus a cash movement on a
 * register. A duplicata or card payment follows a longer chain, in order: receipt operation,
 * register document movement, an inclusion row for the sale operation if none exists yet, and a
 * receivable contract with its type-specific extension. It then adds one receivable installment
 * and one link row for each entry of args.AtendimentoFaturamentoParcelaList. Each method throws
 * when args.CentroCusto is null, and it does so before saving anything.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Records a cash payment. It picks the register and the amount, builds a description,
        /// saves a receipt operation of type RegistradoraEspecie, and inserts a cash movement that
        /// is then linked back to that operation.
        /// </summary>
        public static void GerarFinanceiroRegistradora(IEntityManager em, AtendimentoFaturamentoArgs args)
        {
            RegistradoraAberturaVO registradoraAbertura = args.RegistradoraAbertura;
            // Change payments (IsTroco) are posted to args.RegistradoraAberturaTroco instead of
            // args.RegistradoraAbertura. When no change register is open, the method throws before
            // any save.
            if (args.AtendimentoFaturamento.IsTroco)
            {
                if (args.RegistradoraAberturaTroco == null)
                {
                    throw new Exception("Não há nenhuma registradora aberta para o troco.");
                }
                registradoraAbertura = args.RegistradoraAberturaTroco;
            }
            decimal valor = 0m;
            // A zero ValorFatura falls back to ValorPago. For example, ValorFatura 0 with
            // ValorPago 50 gives 50, while ValorFatura -20 gives -20 and ValorPago is ignored.
            if (args.AtendimentoFaturamento.ValorFatura == decimal.Zero)
            {
                valor = args.AtendimentoFaturamento.ValorPago;
            }
            else
            {
                valor = args.AtendimentoFaturamento.ValorFatura;
            }
            // The 0.00 format always prints two decimals, so 12.5 becomes 12.50, and the decimal
            // separator follows the current culture.
            string descricao = $"Venda [{args.Venda.Id}] Dinheiro R${valor:0.00}";
            // A negative amount is a change outflow, so the description becomes "Troco Venda [...]
            // Dinheiro R$-20.00" for the -20 case.
            if (valor < decimal.Zero)
            {
                descricao = "Troco " + descricao;
            }
            FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
            // The check reads args.CentroCusto, not the local copy, and runs before anything is
            // saved, so a missing cost center leaves no records from this call.
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }
            // The receipt operation carries the amount chosen above, which is possibly negative,
            // and its parcel count is then overwritten with QtdParcelas from the payment.
            OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, valor, args.TipoOrigem, TipoOperacaoFinanceiraEnum.RegistradoraEspecie);
            operacaoRecebimento.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
            (operacaoRecebimento as PelnoDexPersistableEntity).Persisted = true;
            em.Save(operacaoRecebimento);
            // The movement is tied to the sale's operation and to the client's Pessoa reached
            // through Venda.Atendimento.Cliente, and its document code is "VE" followed by
            // FormaterUtils.FormatInteger of the sale id. This cash path uses a different
            // formatter for the code than the duplicata and card paths.
            RegistradoraMovimentacaoEspecieVO movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(em, args.Empresa, args.Usuario, args.Venda.Operacao, args.Venda.Atendimento.Cliente.Pessoa, registradoraAbertura, valor, decimal.Zero, centroCusto, descricao, "VE" + FormaterUtils.FormatInteger(args.Venda.Id), true);
            // The link to the receipt operation is set only after InserirMovimentacaoEspecie
            // returns. The movement is then saved a second time, with the OperacaoRecebimento
            // property expression passed to em.Save.
            movimentacao.OperacaoRecebimento = operacaoRecebimento;
            em.Save(movimentacao, () => movimentacao.OperacaoRecebimento);
        }
        /// <summary>
        /// Records a duplicata (receivable bill) payment as a contract with one installment per
        /// entry of the installment list. Unlike the cash path, it uses ValorPago as the amount
        /// throughout.
        /// </summary>
        public static void GerarFinanceiroDuplicata(IEntityManager em, AtendimentoFaturamentoArgs args)
        {
            string observacoes = $"Venda Duplicata No.: {args.Venda.Id}";
            FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }
            OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.InclusaoDuplicataReceber);
            operacaoRecebimento.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
            (operacaoRecebimento as PelnoDexPersistableEntity).Persisted = true;
            // With UsaMaxParcelas, the parcel count comes from the installment list rather than
            // QtdParcelas. For example, QtdParcelas 3 with four list entries saves 4. The days
            // between parcels is also copied from the payment form.
            if (args.AtendimentoFaturamento.FormaPagamento.UsaMaxParcelas)
            {
                operacaoRecebimento.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
                operacaoRecebimento.DiasEntreParcelas = args.AtendimentoFaturamento.FormaPagamento.DiasEntreParcelas;
            }
            em.Save(operacaoRecebimento);
            // args.OperacaoRecebimento is assigned before GerarRegistradoraMovimentacaoDocumento
            // is called with the same args object.
            args.OperacaoRecebimento = operacaoRecebimento;

            // The 0 format on the integer sale id prints plain digits, giving codes such as VE123.
            // The description shows ValorPago with two decimals.
            RegistradoraMovimentacaoDocumentoVO movimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args, $"VE{args.Venda.Id:0}", $"Venda [{args.Venda.Id}] Duplicata R${args.AtendimentoFaturamento.ValorPago:0.00}", FaturamentoTipoEnum.Duplicata);
            em.Save(movimentacaoDocumento);
            DuplicataReceberOperacaoInclusaoVO duplicataInclusaoElretec = new DuplicataReceberOperacaoInclusaoVO();
            // Looks up an existing inclusion row by the sale operation's id and company id. A new
            // one is created and saved only when none matches, so repeated calls for the same
            // operation reuse a single row.
            duplicataInclusaoElretec = EntityUtils.GetEntityByCriteria(em, duplicataInclusaoElretec, EntityUtils.GetCriteria(() => duplicataInclusaoElretec.Operacao.Id == args.Venda.Operacao.Id, () => duplicataInclusaoElretec.Operacao.Empresa.Id == args.Venda.Operacao.Empresa.Id));
            if (duplicataInclusaoElretec == null)
            {
                duplicataInclusaoElretec = new DuplicataReceberOperacaoInclusaoVO();
                duplicataInclusaoElretec.Operacao = args.Venda.Operacao;
                (duplicataInclusaoElretec as PelnoDexPersistableEntity).Persisted = true;
                em.Save(duplicataInclusaoElretec);
            }

            // The situation with id 1 is built in memory and marked loaded instead of being
            // queried. The same instance is shared by the contract and every installment created
            // below.
            DocumentoSituacaoVO situacaoNaoQuitada = new DocumentoSituacaoVO();
            situacaoNaoQuitada.SetEntityId(1);
            situacaoNaoQuitada.MakeLoaded();

            DocumentoContratoReceberVO documentoContrato = new DocumentoContratoReceberVO();
            documentoContrato.OperacaoRecebimento = operacaoRecebimento;
            documentoContrato.Cliente = args.Cliente;
            documentoContrato.DataEmissao = DateTime.Now;
            documentoContrato.HoraEmissao = DateTime.Now.TimeOfDay;
            // Last() throws InvalidOperationException on an empty installment list, so a non-empty
            // list is a precondition. This throw happens after the receipt operation, movement and
            // inclusion rows have already been saved. The contract's due date is the last entry's
            // Vencimento, which assumes the list is ordered by due date.
            documentoContrato.DataVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento;
            documentoContrato.HoraVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento.TimeOfDay;

            documentoContrato.Empresa = args.Empresa;
            documentoContrato.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
            documentoContrato.ValorTotal = args.AtendimentoFaturamento.ValorPago;
            // The per-parcel value is a plain decimal division with no rounding. For example, 100
            // / 3 gives 33.3333…. Installment amounts are taken from each list entry instead, so
            // their sum need not equal ValorPorParcela times the count.
            documentoContrato.ValorPorParcela = (documentoContrato.ValorTotal / documentoContrato.QuantidadeParcelas);
            documentoContrato.Observacao = observacoes;
            documentoContrato.Situacao = situacaoNaoQuitada;
            (documentoContrato as PelnoDexPersistableEntity).Persisted = true;
            em.Save(documentoContrato);

            DuplicataContratoReceberVO duplicataContrato = new DuplicataContratoReceberVO();
            duplicataContrato.DocumentoContratoReceber = documentoContrato;
            (duplicataContrato as PelnoDexPersistableEntity).Persisted = true;
            em.Save(duplicataContrato);
            // One receivable installment and one duplicata link row are saved per list entry, and
            // all of them share the contract, receipt operation, movement and situation created
            // above.
            foreach (AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcela in args.AtendimentoFaturamentoParcelaList)
            {
                DateTime emissao = atendimentoFaturamentoParcela.Emissao;
                DateTime vencimento = atendimentoFaturamentoParcela.Vencimento;
                // Only the gap between the entry's Emissao and Vencimento is kept, and the due
                // date is rebuilt from today's date. An entry emitted on day 1 and due on day 31
                // gives 30, so the installment falls due today plus 30 days. Any fractional part
                // of the gap is kept by AddDays.
                double dias = DateTimeUtils.GetDaysBetween(emissao, vencimento);
                DocumentoParcelaReceberVO duplicataParcelaReceber = new DocumentoParcelaReceberVO();
                duplicataParcelaReceber.Situacao = situacaoNaoQuitada;
                duplicataParcelaReceber.DataEmissao = DateTime.Now.Date;
                duplicataParcelaReceber.HoraEmissao = DateTime.Now.TimeOfDay;
                duplicataParcelaReceber.DataVencimento = duplicataParcelaReceber.DataEmissao.AddDays(dias);
                // The due time is the current time of day, not the entry's Vencimento time.
                duplicataParcelaReceber.HoraVencimento = DateTime.Now.TimeOfDay;
                duplicataParcelaReceber.Parcela = atendimentoFaturamentoParcela.Parcela;
                // Nothing is paid yet, so liquidated starts at zero and both capital total and
                // remaining start at the entry's Valor.
                duplicataParcelaReceber.ValorLiquidado = decimal.Zero;
                duplicataParcelaReceber.ValorCapitalTotal = atendimentoFaturamentoParcela.Valor.ToDecimal();
                duplicataParcelaReceber.ValorRestante = atendimentoFaturamentoParcela.Valor.ToDecimal();
                duplicataParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                duplicataParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                duplicataParcelaReceber.CentroCusto = centroCusto;
                duplicataParcelaReceber.DocumentoContratoReceber = documentoContrato;
                duplicataParcelaReceber.Tipo = DocumentoTipoEnum.Duplicata;
                // The company's daily interest rate is fetched again on every iteration, once per
                // installment.
                duplicataParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa);
                (duplicataParcelaReceber as PelnoDexPersistableEntity).Persisted = true;
                duplicataParcelaReceber.Observacoes = observacoes + " Parcela " + duplicataParcelaReceber.Parcela.ToString();
                // The document number generator receives the installment after its parcel, type,
                // observations and other fields above have been set.
                duplicataParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(duplicataParcelaReceber);
                duplicataParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                // The financial register is assigned before the installment is saved, and the link
                // row below references the installment saved here.
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, duplicataParcelaReceber);

                em.Save(duplicataParcelaReceber);
                // Joins the saved installment to the duplicata contract. One such row is written
                // per installment.
                DuplicataParcelaReceberVO duplicataContratoReceberOperacaoParcela = new DuplicataParcelaReceberVO();
                duplicataContratoReceberOperacaoParcela.DocumentoParcelaReceber = duplicataParcelaReceber;
                duplicataContratoReceberOperacaoParcela.DuplicataContratoReceber = duplicataContrato;
                (duplicataContratoReceberOperacaoParcela as PelnoDexPersistableEntity).Persisted = true;
                em.Save(duplicataContratoReceberOperacaoParcela);

            }

        }

        /// <summary>
        /// Records a card payment using the same chain as the duplicata path. It also requires a
        /// card network, stores the brand and authorization on the card contract, and gives each
        /// installment link a credit flag and a card fee.
        /// </summary>
        public static void GerarFinanceiroCartao(IEntityManager em, AtendimentoFaturamentoArgs args)
        {
            string observacoes = $"Venda a Cartão No.: {args.Venda.Id}";
            FinanceiroCentroCustoVO centroCusto = args.CentroCusto;
            if (args.CentroCusto == null)
            {
                throw new Exception("Centro de custo inválido para esta forma de pagamento.");
            }
            // The network is needed later for the per-installment fee lookup. It is checked
            // together with the cost center, before anything is saved.
            if (args.AtendimentoFaturamento.RedeCartao == null)
            {
                throw new Exception("Não é possível lançar parcelas de cartões sem configurar a rede do cartão.");
            }
            OperacaoRecebimentoVO operacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimento(args.Venda.Operacao, args.AtendimentoFaturamento.FormaPagamento, args.AtendimentoFaturamento.ValorPago, args.TipoOrigem, TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber);
            operacaoRecebimento.QuantidadeParcelas = args.AtendimentoFaturamento.QtdParcelas;
            (operacaoRecebimento as PelnoDexPersistableEntity).Persisted = true;
            // As in the duplicata path, UsaMaxParcelas replaces QtdParcelas with the list count
            // and copies the days between parcels.
            if (args.AtendimentoFaturamento.FormaPagamento.UsaMaxParcelas)
            {
                operacaoRecebimento.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
                operacaoRecebimento.DiasEntreParcelas = args.AtendimentoFaturamento.FormaPagamento.DiasEntreParcelas;
            }
            em.Save(operacaoRecebimento);
            args.OperacaoRecebimento = operacaoRecebimento;
            RegistradoraMovimentacaoDocumentoVO movimentacaoDocumento = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(args, $"VE{args.Venda.Id:0}", $"Venda [{args.Venda.Id}] Cartão R${args.AtendimentoFaturamento.ValorPago:0.00}", FaturamentoTipoEnum.Cartao);
            em.Save(movimentacaoDocumento);
            CartaoReceberOperacaoInclusaoVO cartaoInclusaoElretec = new CartaoReceberOperacaoInclusaoVO();
            // Reuses the card inclusion row for this sale operation and company when one exists,
            // and creates and saves one otherwise.
            cartaoInclusaoElretec = EntityUtils.GetEntityByCriteria(em, cartaoInclusaoElretec, EntityUtils.GetCriteria(() => cartaoInclusaoElretec.Operacao.Id == args.Venda.Operacao.Id, () => cartaoInclusaoElretec.Operacao.Empresa.Id == args.Venda.Operacao.Empresa.Id));
            if (cartaoInclusaoElretec == null)
            {
                cartaoInclusaoElretec = new CartaoReceberOperacaoInclusaoVO();
                cartaoInclusaoElretec.Operacao = args.Venda.Operacao;
                (cartaoInclusaoElretec as PelnoDexPersistableEntity).Persisted = true;
                em.Save(cartaoInclusaoElretec);
            }

            DocumentoSituacaoVO situacaoNaoQuitada = new DocumentoSituacaoVO();
            situacaoNaoQuitada.SetEntityId(1);
            situacaoNaoQuitada.MakeLoaded();

            DocumentoContratoReceberVO documentoContrato = new DocumentoContratoReceberVO();
            documentoContrato.OperacaoRecebimento = operacaoRecebimento;
            documentoContrato.Cliente = args.Cliente;
            documentoContrato.DataEmissao = DateTime.Now;
            documentoContrato.HoraEmissao = DateTime.Now.TimeOfDay;
            // An empty installment list makes Last() throw here, after the receipt operation,
            // movement and inclusion rows are already saved.
            documentoContrato.DataVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento;
            documentoContrato.HoraVencimento = args.AtendimentoFaturamentoParcelaList.Last().Vencimento.TimeOfDay;

            documentoContrato.Empresa = args.Empresa;
            documentoContrato.QuantidadeParcelas = args.AtendimentoFaturamentoParcelaList.Count;
            documentoContrato.ValorTotal = args.AtendimentoFaturamento.ValorPago;
            documentoContrato.ValorPorParcela = (documentoContrato.ValorTotal / documentoContrato.QuantidadeParcelas);
            documentoContrato.Observacao = observacoes;
            documentoContrato.Situacao = situacaoNaoQuitada;
            (documentoContrato as PelnoDexPersistableEntity).Persisted = true;
            em.Save(documentoContrato);

            // The card contract takes the brand from args and the authorization and document
            // numbers from the payment. Every installment link below also repeats the brand and
            // network.
            CartaoContratoReceberVO cartaoContratoReceber = new CartaoContratoReceberVO();
            cartaoContratoReceber.DocumentoContratoReceber = documentoContrato;
            cartaoContratoReceber.BandeiraCartao = args.BandeiraCartao;
            cartaoContratoReceber.NumeroAutorizacao = args.AtendimentoFaturamento.NumeroAutorizacao;
            cartaoContratoReceber.NumeroDoc = args.AtendimentoFaturamento.NumeroDoc;
            (cartaoContratoReceber as PelnoDexPersistableEntity).Persisted = true;
            em.Save(cartaoContratoReceber);

            // Each entry yields a receivable installment of type Cartao plus a card link row that
            // carries the credit flag and fee.
            foreach (AtendimentoFaturamentoParcelaVO atendimentoFaturamentoParcela in args.AtendimentoFaturamentoParcelaList)
            {
                DateTime emissao = atendimentoFaturamentoParcela.Emissao;
                DateTime vencimento = atendimentoFaturamentoParcela.Vencimento;
                // The due date is today plus the entry's Emissao-to-Vencimento gap, as in the
                // duplicata loop, so every schedule is rebuilt starting from today.
                double dias = DateTimeUtils.GetDaysBetween(emissao, vencimento);
                DocumentoParcelaReceberVO cartaoParcelaReceber = new DocumentoParcelaReceberVO();
                cartaoParcelaReceber.Situacao = situacaoNaoQuitada;
                cartaoParcelaReceber.DataEmissao = DateTime.Now.Date;
                cartaoParcelaReceber.HoraEmissao = DateTime.Now.TimeOfDay;
                cartaoParcelaReceber.DataVencimento = cartaoParcelaReceber.DataEmissao.AddDays(dias);
                cartaoParcelaReceber.HoraVencimento = DateTime.Now.TimeOfDay;
                cartaoParcelaReceber.Parcela = atendimentoFaturamentoParcela.Parcela;
                cartaoParcelaReceber.ValorLiquidado = decimal.Zero;
                cartaoParcelaReceber.ValorCapitalTotal = atendimentoFaturamentoParcela.Valor.ToDecimal();
                cartaoParcelaReceber.ValorRestante = atendimentoFaturamentoParcela.Valor.ToDecimal();
                cartaoParcelaReceber.OperacaoRecebimento = operacaoRecebimento;
                cartaoParcelaReceber.OperacaoGeradora = operacaoRecebimento.Operacao;
                cartaoParcelaReceber.CentroCusto = centroCusto;
                cartaoParcelaReceber.DocumentoContratoReceber = documentoContrato;
                cartaoParcelaReceber.Tipo = DocumentoTipoEnum.Cartao;
                cartaoParcelaReceber.PercentualJurosDiario = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(em, args.Empresa);
                (cartaoParcelaReceber as PelnoDexPersistableEntity).Persisted = true;
                cartaoParcelaReceber.Observacoes = observacoes + " Parcela " + cartaoParcelaReceber.Parcela.ToString();
                cartaoParcelaReceber.NumeroDocumento = ContaReceberDocumentoParcelaBusiness.GerarNumeroDocumento(cartaoParcelaReceber);
                cartaoParcelaReceber.RegistradoraMovimentacaoDocumento = movimentacaoDocumento;
                FinanceiroBusiness.AtribuirRegistroFinanceiro(em, args.Empresa, cartaoParcelaReceber);

                em.Save(cartaoParcelaReceber);

                CartaoParcelaReceberVO cartaoContratoReceberOperacaoParcela = new CartaoParcelaReceberVO();
                cartaoContratoReceberOperacaoParcela.DocumentoParcelaReceber = cartaoParcelaReceber;
                cartaoContratoReceberOperacaoParcela.CartaoContratoReceber = cartaoContratoReceber;
                cartaoContratoReceberOperacaoParcela.BandeiraCartao = args.BandeiraCartao;
                cartaoContratoReceberOperacaoParcela.RedeCartao = args.AtendimentoFaturamento.RedeCartao;
                // DataVencimento sits at midnight because it is built from DateTime.Now.Date, and
                // TimeSpan.Days truncates. Run at 14:00, a 30-day gap gives 29 and so IsCredito is
                // true. A 6-day gap gives 5 days 10 hours, which is 5 and not above 5, so
                // IsCredito is false. A same-day gap gives a negative value and also false.
                if ((cartaoContratoReceberOperacaoParcela.DocumentoParcelaReceber.DataVencimento - DateTime.Now).Days > 5)
                    cartaoContratoReceberOperacaoParcela.IsCredito = true;
                else
                    cartaoContratoReceberOperacaoParcela.IsCredito = false;
                // The fee depends on the credit flag set just above, together with the network,
                // brand and payment form, so this lookup must stay after IsCredito is assigned.
                cartaoContratoReceberOperacaoParcela.TaxaCartao = ContaReceberCartaoBusiness.GetTaxaCartao(em, args.Empresa, cartaoContratoReceberOperacaoParcela.RedeCartao, cartaoContratoReceberOperacaoParcela.BandeiraCartao, args.AtendimentoFaturamento.FormaPagamento, cartaoContratoReceberOperacaoParcela.IsCredito);

                (cartaoContratoReceberOperacaoParcela as PelnoDexPersistableEntity).Persisted = true;
                em.Save(cartaoContratoReceberOperacaoParcela);
            }

        }
    }
}
