/*
 * Gathers everything that settled one payment document into detail rows grouped under display
 * captions, and picks a menu for a payables summary widget. GetPagamentoDetalhes first loads the
 * register, treasury, bank-account and supplier-credit movements for the payment. It then fetches
 * the settled installments, the card, cheque and duplicata contracts with their installments, and
 * the rebilled installments. Each section turns its records into DetalhePagamento rows in a list
 * of its own, and adds that list under a fixed caption only when it has rows. GetWidgetMenu maps
 * the summary's Tipo text to an entry of Repository.Menus.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Widget.View;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public static partial class ContasPagarPagamentoBusiness
    {
        /// <summary>
        /// Detalhes da quitação do pagamento, na seguinte ordem:
        /// 1 – Parcelas Pagas
        /// 2 – Registradora
        /// 3 – Tesouraria
        /// 4 – Contas Bancárias
        /// 5 – Cartão
        /// 6 – Cheque
        /// 7 - Duplicata
        /// 8 - Crédito
        /// 9 - Refaturadas Geradas
        /// </summary>
        public static Dictionary<String, List<DetalhePagamento>> GetPagamentoDetalhes(Veltatec.Data.Framework.Manager.IEntityManager em, DocumentoPagamentoVO pagamento)
        {
            #region declarações
            // Result keyed by caption. Each section adds at most once under its own distinct
            // literal caption, so Dictionary.Add never sees a duplicate key here. A payment with
            // no related records yields an empty dictionary, not null.
            var detalhes = new Dictionary<String, List<DetalhePagamento>>();
            // This variable is reassigned to a new list before every later section. Each list
            // already added is held by the dictionary, so clearing and reusing it would empty a
            // group that was already stored.
            var detalhePagamento = new List<DetalhePagamento>();

            // These four lookups run before any row is built. Their results are only read in
            // sections 2, 3, 4 and 8.
            var registradoraMovimentacao = GetRegistradoraMovimentacao(em, pagamento);
            var tesourariaMovimentacaoEspecie = GetTesourariaMovimentacaoEspecie(em, pagamento);
            var contaBancariaMovimentacaoEspecie = GetContaBancariaMovimentacaoEspecie(em, pagamento);
            var creditos = GetCreditoMovimentacao(em, pagamento);

            #endregion

            // A template instance used only inside the lambdas below. ExpressionList.New receives
            // the installment itself plus its Situacao and Tipo paths, which are the members the
            // loop reads.
            DocumentoParcelaPagarVO parcelaEnvolvidaVO = new DocumentoParcelaPagarVO();

            IList<DocumentoParcelaPagarVO> parcelaEnvolvidas =
                GetParcelasEnvolvidas(em, pagamento, ExpressionList.New(
                () => parcelaEnvolvidaVO, 
                () => parcelaEnvolvidaVO.Situacao, 
                () => parcelaEnvolvidaVO.Tipo));

            #region 1 Parcelas Pagas

                // Rows for settled installments use ValorLiquidado, the amount settled, while the
                // other installment sections use ValorCapitalTotal. The 0 custom format prints
                // numbers without decimals, so contract Id 15 and Parcela 3 give "Contrato: 15 -
                // Parcela: 3".
                foreach (DocumentoParcelaPagarVO parcelaEnvolvidaVO2 in parcelaEnvolvidas)
                {
                    // Only this section fills TipoDocumentoPago, taken from the installment's
                    // Tipo. Its Tipo field is left unset, whereas the movement sections set Tipo
                    // to their movement kind.
                    detalhePagamento.Add(new DetalhePagamento
                    {
                        PrimaryKey = parcelaEnvolvidaVO2.PrimaryKey,
                        Valor = parcelaEnvolvidaVO2.ValorLiquidado,
                        DataEmissao = parcelaEnvolvidaVO2.DataEmissao,
                        HoraEmissao = parcelaEnvolvidaVO2.HoraEmissao,
                        Descricao = String.Format("Contrato: {0:0} - Parcela: {1:0}", parcelaEnvolvidaVO2.DocumentoContratoPagar.Id, parcelaEnvolvidaVO2.Parcela),
                        Situacao = parcelaEnvolvidaVO2.Situacao.Descricao,
                        TipoDocumentoPago = parcelaEnvolvidaVO2.Tipo
                    });
                }

                // An empty group is skipped, so callers see no "Parcelas Pagas" key at all rather
                // than an empty list.
                if (detalhePagamento.Count > 0)
                {
                    detalhes.Add("Parcelas Pagas", detalhePagamento);
                }

            #endregion
            #region 2 Registradora

            // Fresh list for the register group, because the previous one may now belong to the
            // dictionary.
            detalhePagamento = new List<DetalhePagamento>();

            // Each register movement becomes one row valued at its Saldo. The description joins
            // the formatted register Id, the register description in brackets and the movement's
            // Observacao, following the pattern "Registradora: id [descrição] - observação".
            foreach (RegistradoraMovimentacaoVW registradoraMovimentacaoVO in registradoraMovimentacao)
            {
                detalhePagamento.Add(new DetalhePagamento
                {
                    PrimaryKey = registradoraMovimentacaoVO.PrimaryKey,
                    Descricao = String.Format("Registradora: {0} [{1}] - {2}", FormaterUtils.FormatInteger(registradoraMovimentacaoVO.RegistradoraAbertura.Registradora.Id)
                                   , registradoraMovimentacaoVO.RegistradoraAbertura.Registradora.Descricao, registradoraMovimentacaoVO.Observacao),
                    Valor = registradoraMovimentacaoVO.Saldo,
                    DataEmissao = registradoraMovimentacaoVO.Data,
                    HoraEmissao = registradoraMovimentacaoVO.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Registradora
                });
            }

            // Added only when at least one register movement exists.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Lançamentos em Registradoras", detalhePagamento);
            }

            #endregion
            #region 3 Tesouraria

            // Fresh list for the treasury group.
            detalhePagamento = new List<DetalhePagamento>();

            // Same shape as the register rows: Saldo as the value and movement Data and Hora as
            // emission date and time. The description carries the treasury Id, description and the
            // observation.
            foreach (TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoEspecieVO in tesourariaMovimentacaoEspecie)
            {
                detalhePagamento.Add(new DetalhePagamento
                {
                    PrimaryKey = tesourariaMovimentacaoEspecieVO.PrimaryKey,
                    Descricao = String.Format("Tesouraria: {0} [{1}] - {2}", FormaterUtils.FormatInteger(tesourariaMovimentacaoEspecieVO.Tesouraria.Id)
                                   , tesourariaMovimentacaoEspecieVO.Tesouraria.Descricao, tesourariaMovimentacaoEspecieVO.Observacao),
                    Valor = tesourariaMovimentacaoEspecieVO.Saldo,
                    DataEmissao = tesourariaMovimentacaoEspecieVO.Data,
                    HoraEmissao = tesourariaMovimentacaoEspecieVO.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Tesouraria
                });
            }

            // Added only when at least one treasury movement exists.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Lançamentos em Tesourarias", detalhePagamento);
            }

            #endregion
            #region 4 Conta Bancária

            // Fresh list for the bank-account group.
            detalhePagamento = new List<DetalhePagamento>();

            // Bank rows put the account description, agency and account number inside the
            // brackets. For example, a description "Caixa", agency 0123 and account 4567 give
            // "[Caixa 0123/4567]", followed by the observation.
            foreach (ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoEspecieVO in contaBancariaMovimentacaoEspecie)
            {
                detalhePagamento.Add(new DetalhePagamento
                {
                    PrimaryKey = contaBancariaMovimentacaoEspecieVO.PrimaryKey,
                    Descricao = String.Format("Conta: {0} [{1} {2}/{3}] - {4}", FormaterUtils.FormatInteger(contaBancariaMovimentacaoEspecieVO.ContaBancaria.Id)
                                                                                , contaBancariaMovimentacaoEspecieVO.ContaBancaria.Descricao
                                                                                , contaBancariaMovimentacaoEspecieVO.ContaBancaria.Agencia
                                                                                , contaBancariaMovimentacaoEspecieVO.ContaBancaria.NumeroConta
                                                                                , contaBancariaMovimentacaoEspecieVO.Observacao),
                    Valor = contaBancariaMovimentacaoEspecieVO.Saldo,
                    DataEmissao = contaBancariaMovimentacaoEspecieVO.Data,
                    HoraEmissao = contaBancariaMovimentacaoEspecieVO.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.ContaBancaria
                });
            }

            // Added only when at least one bank movement exists.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Lançamentos em Contas Bancárias", detalhePagamento);
            }

            #endregion
            #region 5 Cartão

            // Fresh list for the card group.
            detalhePagamento = new List<DetalhePagamento>();

            // 1. Procura pelos contratos que foram criados para aquela conta
            IList<CartaoContratoPagarVO> cartaoContratoLancados = GetCartaoContratoLancados(em, pagamento);

            // Each contract triggers its own installment query, so the number of queries grows
            // with the number of card contracts. Installments from all contracts are flattened
            // into one group.
            foreach (CartaoContratoPagarVO contrato in cartaoContratoLancados)
            {
                IList<CartaoParcelaPagarVO> cartaoParcelaVOs =
                    ContaPagarCartaoBusiness.GetCartaoContratoParcelas(em, contrato);

                foreach (CartaoParcelaPagarVO cartaoParcelaVO in
                    cartaoParcelaVOs)
                {
                    // The value, dates and Situacao come from the linked DocumentoParcelaPagar
                    // rather than the card installment itself. String.Format without arguments
                    // just returns "Cartão", so card rows are told apart only by key, value and
                    // dates.
                    detalhePagamento.Add(new DetalhePagamento
                         {
                             PrimaryKey = cartaoParcelaVO.PrimaryKey,
                             Descricao = String.Format("Cartão"),
                             Valor = cartaoParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                             DataEmissao = cartaoParcelaVO.DocumentoParcelaPagar.DataEmissao,
                             HoraEmissao = cartaoParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                             Situacao = cartaoParcelaVO.DocumentoParcelaPagar.Situacao.Descricao,
                             Tipo = TipoMovimentacaoFinanceiraEnum.Cartao
                         });
                }
            }

            // Added only when some card contract has installments; contracts without installments
            // add nothing.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Cartões", detalhePagamento);
            }

            #endregion
            #region 6 Cheque

            // Fresh list for the cheque group.
            detalhePagamento = new List<DetalhePagamento>();

            IList<ChequeContratoPagarVO> ChequeContratoLancados = GetChequeContratoLancados(em, pagamento);

            // Same pattern as cards: one installment query per cheque contract, with all
            // installments flattened into one group.
            foreach (ChequeContratoPagarVO contrato in ChequeContratoLancados)
            {
                IList<ChequeParcelaPagarVO> chequeParcelaVOs =
                    ContaPagarChequeBusiness.GetChequeContratoParcelas(em, contrato);

                foreach (ChequeParcelaPagarVO chequeParcelaVO in
                    chequeParcelaVOs)
                {
                    // The value is the linked installment's ValorCapitalTotal, and the fixed
                    // description "Cheque" carries no identifying data.
                    detalhePagamento.Add(new DetalhePagamento
                    {
                        PrimaryKey = chequeParcelaVO.PrimaryKey,
                        Descricao = String.Format("Cheque"),
                        Valor = chequeParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                        DataEmissao = chequeParcelaVO.DocumentoParcelaPagar.DataEmissao,
                        HoraEmissao = chequeParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                        Situacao = chequeParcelaVO.DocumentoParcelaPagar.Situacao.Descricao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Cheque
                    });
                }
            }

            // Added only when at least one cheque installment was found.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Cheques", detalhePagamento);
            }

            #endregion
            #region 7 Duplicata

            // Fresh list for the duplicata group.
            detalhePagamento = new List<DetalhePagamento>();

            IList<DuplicataContratoPagarVO> duplicataContratoLancados = GetDuplicataContratoLancados(em, pagamento);

            // Same pattern as cards and cheques, using the duplicata contracts and one installment
            // query per contract.
            foreach (DuplicataContratoPagarVO contrato in duplicataContratoLancados)
            {
                IList<DuplicataParcelaPagarVO> duplicataParcelaVOs =
                    ContaPagarDuplicataBusiness.GetDuplicataContratoParcelas(em, contrato);

                foreach (DuplicataParcelaPagarVO duplicataParcelaVO in
                    duplicataParcelaVOs)
                {
                    // The value, dates and Situacao again come from the linked
                    // DocumentoParcelaPagar.
                    detalhePagamento.Add(new DetalhePagamento
                    {
                        PrimaryKey = duplicataParcelaVO.PrimaryKey,
                        Descricao = String.Format("Duplicata"),
                        Valor = duplicataParcelaVO.DocumentoParcelaPagar.ValorCapitalTotal,
                        DataEmissao = duplicataParcelaVO.DocumentoParcelaPagar.DataEmissao,
                        HoraEmissao = duplicataParcelaVO.DocumentoParcelaPagar.HoraEmissao,
                        Situacao = duplicataParcelaVO.DocumentoParcelaPagar.Situacao.Descricao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Duplicata
                    });
                }
            }

            // Added only when at least one duplicata installment was found.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Duplicatas", detalhePagamento);
            }

            #endregion
            #region 8 Crédito

            // Fresh list for the supplier-credit group.
            detalhePagamento = new List<DetalhePagamento>();

            // Credit rows describe the supplier by Id and NomeRazao, for example "42 - Nome", and
            // take Saldo as the value.
            foreach (CreditoFornecedorMovimentacaoVO creditoFornecedorMovimentacaoPagarVO2 in creditos)
            {
                detalhePagamento.Add(new DetalhePagamento()
                {
                    PrimaryKey = creditoFornecedorMovimentacaoPagarVO2.PrimaryKey,
                    Descricao = String.Format("{0} - {1}", creditoFornecedorMovimentacaoPagarVO2.Pessoa.Id, creditoFornecedorMovimentacaoPagarVO2.Pessoa.NomeRazao),
                    Valor = creditoFornecedorMovimentacaoPagarVO2.Saldo,
                    DataEmissao = creditoFornecedorMovimentacaoPagarVO2.Data,
                    HoraEmissao = creditoFornecedorMovimentacaoPagarVO2.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Credito
                });
            }

            // Added only when at least one credit movement exists.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Crédito", detalhePagamento);
            }

            #endregion
            #region 9 Refaturadas geradas

            // Template for the rebilled-installment query. Only Situacao is listed besides the
            // installment, since these rows read no Tipo.
            DocumentoParcelaPagarVO parcelaRefaturadaGeradaPeloPagamentoVO = new DocumentoParcelaPagarVO();

            IList<DocumentoParcelaPagarVO> parcelasRefaturadasGeradasPeloPagamento =
                GetParcelasRefaturadasGeradasPeloPagamento(em, pagamento, ExpressionList.New(
                                                                           () => parcelaRefaturadaGeradaPeloPagamentoVO,
                                                                           () => parcelaRefaturadaGeradaPeloPagamentoVO.Situacao
                                                                           ));

            // Fresh list for the rebilled group.
            detalhePagamento = new List<DetalhePagamento>();

            // Unlike settled installments, these rows use ValorCapitalTotal and leave both Tipo
            // and TipoDocumentoPago unset. The description appends " - REFATURADA", for example
            // "Contrato: 15 - Parcela: 4 - REFATURADA".
            foreach (DocumentoParcelaPagarVO parcelPagarVO in parcelasRefaturadasGeradasPeloPagamento)
            {
                detalhePagamento.Add(new DetalhePagamento
                {
                    PrimaryKey = parcelPagarVO.PrimaryKey,
                    Valor = parcelPagarVO.ValorCapitalTotal,
                    DataEmissao = parcelPagarVO.DataEmissao,
                    HoraEmissao = parcelPagarVO.HoraEmissao,
                    Descricao = String.Format("Contrato: {0:0} - Parcela: {1:0} - REFATURADA", parcelPagarVO.DocumentoContratoPagar.Id, parcelPagarVO.Parcela),
                    Situacao = parcelPagarVO.Situacao.Descricao
                });
            }

            // Added last and only when the payment produced rebilled installments.
            if (detalhePagamento.Count > 0)
            {
                detalhes.Add("Refaturadas Geradas", detalhePagamento);
            }

            #endregion

            // The returned groups are keyed by caption, and keys exist only for the sections that
            // produced rows.
            return detalhes;
        }

        /// <summary>
        /// Retorna o menu relacionado ao resumo clicado
        /// </summary>
        public static MenuVO GetWidgetMenu(WidgetContasPagarResumoVW contasPagarResumoVW)
        {
            // The match is exact and case- and accent-sensitive, so "Cartão" and "Crédito" need
            // their accents. Any other value, including a null Tipo, falls to default and returns
            // null, and callers must handle that.
            switch (contasPagarResumoVW.Tipo)
            {
                // Each case reads a fixed double key from Repository.Menus. Cheque maps to 222 and
                // Duplicata to 223, so the keys do not follow the case order.
                case "Boleto":
                    return Repository.Menus[221d];
                case "Duplicata":
                    return Repository.Menus[223d];
                case "Cheque":
                    return Repository.Menus[222d];
                case "Cartão":
                    return Repository.Menus[224d];
                case "Crédito":
                    return Repository.Menus[317d];
                default:
                    return null;
            }
        }
    }
}
