/*
 * Builds, for one receipt document, a set of display rows grouped under Portuguese category
 * labels: the installments it settled, its cash register, treasury and bank account movements, the
 * card, cheque, boleto and duplicata installments it launched, credit and voucher movements split
 * by the sign of their balance, and the refactured installments it generated. Each group is read
 * through query helpers of this partial class or the per-type ContaReceber*Business classes and is
 * mapped into DetalheRecebimento rows. A group is put in the dictionary only when it has at least
 * one row. The second method opens its own entity manager, hands it to the overload that takes
 * one, and disposes it when that call returns.
 */
using System.Collections;
using System.Collections.Generic;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;

using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Generic;
namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Returns a new dictionary keyed by group label. When the receipt has no related records
        /// at all, the result is an empty dictionary, not null. Each label is added at most once,
        /// so Dictionary.Add never meets a key that is already present. Every query runs through
        /// the same entity manager.
        /// </summary>
        public static Dictionary<string, List<DetalheRecebimento>>
            GetRecebimentoDetalhes(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            Dictionary<string, List<DetalheRecebimento>> retorno
                   = new Dictionary<string, List<DetalheRecebimento>>();

            // The register, treasury, bank account and both credit lists are all read up front,
            // before any rows are built. The installment contracts further down are queried only
            // when their own group is built.
            IList<RegistradoraMovimentacaoVW> registradoras
                = GetRegistradoraMovimentacao(em, recebimento);
            IList<TesourariaMovimentacaoEspecieVO> tesourarias
                            = GetTesourariaMovimentacaoEspecie(em, recebimento);
            IList<ContaBancariaMovimentacaoEspecieVO> contasBancarias
                = GetContaBancariaMovimentacaoEspecie(em, recebimento);
            // creditosCompra comes from the query without vouchers and creditosVenda from the one
            // with vouchers. Each list is read twice below, once per balance sign, so the same
            // movements are not fetched again.
            IList<CreditoMovimentacaoVO> creditosCompra
                = GetCreditoMovimentacaoSemVale(em, recebimento);
            IList<CreditoMovimentacaoVO> creditosVenda
                            = GetCreditoMovimentacaoComVale(em, recebimento);

            // parcelaEnvolvidaVO is used only inside the lambdas given to ExpressionList.New. The
            // list names the installment together with its Situacao and Tipo, and the loop below
            // reads both through parcela.Situacao.Descricao and parcela.Tipo.
            DocumentoParcelaReceberVO parcelaEnvolvidaVO = new DocumentoParcelaReceberVO();
            IList<DocumentoParcelaReceberVO> parcelasRecebidas
                            = GetParcelasEnvolvidas(em, recebimento,
                            ExpressionList.New<object>(() => parcelaEnvolvidaVO,
                            () => parcelaEnvolvidaVO.Situacao,
                            () => parcelaEnvolvidaVO.Tipo));

            List<DetalheRecebimento> Parcelasdetalhes = new List<DetalheRecebimento>();

            foreach (DocumentoParcelaReceberVO parcela in parcelasRecebidas)
            {
                // The value shown is ValorLiquidado, the settled amount, while the refactured rows
                // at the end use ValorCapitalTotal. "{0:0}" prints the number without decimals, so
                // contract 125, installment 3 gives "Contrato: 125 - Parcela: 3". Only these rows
                // set TipoDocumentoPago, and they leave Tipo unset.
                Parcelasdetalhes.Add(new DetalheRecebimento
                {
                    PrimaryKey = parcela.PrimaryKey,
                    Valor = parcela.ValorLiquidado,
                    DataEmissao = parcela.DataEmissao,
                    HoraEmissao = parcela.HoraEmissao,
                    Descricao = string.Format("Contrato: {0:0} - Parcela: {1:0}",
                        parcela.DocumentoContratoReceber.Id, parcela.Parcela),
                    Situacao = parcela.Situacao.Descricao,
                    TipoDocumentoPago = parcela.Tipo
                });

            }

            // An empty group gets no key, so a caller can treat any key that is present as holding
            // at least one row.
            if (Parcelasdetalhes.Count > 0)
            {
                retorno.Add("Parcelas Recebidas", Parcelasdetalhes);
            }

            List<DetalheRecebimento> registradoraDetalhes = new List<DetalheRecebimento>();

            foreach (RegistradoraMovimentacaoVW mov  in registradoras)
            {
                // The description joins the register id as returned by FormatInteger, the register
                // description in brackets, and the movement's Observacao. The value is the
                // movement's Saldo, taken with its sign unchanged.
                registradoraDetalhes.Add(new DetalheRecebimento
                {
                    PrimaryKey = mov.PrimaryKey,
                    Descricao = string.Format("Registradora: {0} [{1}] - {2}",
                        Veltatec.Base.Utils.FormaterUtils.FormatInteger(mov.RegistradoraAbertura.Registradora.Id),
                        mov.RegistradoraAbertura.Registradora.Descricao, mov.Observacao),
                    Valor = mov.Saldo,
                    DataEmissao = mov.Data,
                    HoraEmissao = mov.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Registradora
                });

            }

            if (registradoraDetalhes.Count > 0)
            {
                retorno.Add("Lançamentos em Registradoras", registradoraDetalhes);
            }

            List<DetalheRecebimento> tesourariaDetalhes = new List<DetalheRecebimento>();

            foreach (TesourariaMovimentacaoEspecieVO mov in tesourarias)
            {
                // This follows the same pattern as the register rows, but reads the treasury from
                // mov.Tesouraria and tags each row as Tesouraria.
                tesourariaDetalhes.Add(new DetalheRecebimento
                {
                    PrimaryKey = mov.PrimaryKey,
                    Descricao = string.Format("Tesouraria: {0} [{1}] - {2}",
                        Veltatec.Base.Utils.FormaterUtils.FormatInteger(mov.Tesouraria.Id),
                        mov.Tesouraria.Descricao, mov.Observacao),
                    Valor = mov.Saldo,
                    DataEmissao = mov.Data,
                    HoraEmissao = mov.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.Tesouraria
                });

            }

            if (tesourariaDetalhes.Count > 0)
            {
                retorno.Add("Lançamentos em Tesourarias", tesourariaDetalhes);
            }

            List<DetalheRecebimento> contaBancariaDetalhes = new List<DetalheRecebimento>();

            foreach (ContaBancariaMovimentacaoEspecieVO mov in contasBancarias)
            {
                // The bracket holds the account description followed by agency and account number
                // separated by a slash, then the movement's Observacao. For example: "Conta: <id>
                // [<descricao> <agencia>/<numero>] - <obs>".
                contaBancariaDetalhes.Add(new DetalheRecebimento
                {
                    PrimaryKey = mov.PrimaryKey,
                    Descricao = string.Format("Conta: {0} [{1} {2}/{3}] - {4}",
                        Veltatec.Base.Utils.FormaterUtils.FormatInteger(mov.ContaBancaria.Id),
                        mov.ContaBancaria.Descricao, mov.ContaBancaria.Agencia,
                        mov.ContaBancaria.NumeroConta,  mov.Observacao),
                    Valor = mov.Saldo,
                    DataEmissao = mov.Data,
                    HoraEmissao = mov.Hora,
                    Tipo = TipoMovimentacaoFinanceiraEnum.ContaBancaria
                });

            }

            if (contaBancariaDetalhes.Count > 0)
            {
                retorno.Add("Lançamentos em Contas Bancárias", contaBancariaDetalhes);
            }

            List<DetalheRecebimento> cartaoDetalhes = new List<DetalheRecebimento>();

            // Each card contract launched by this receipt is expanded into its installments, which
            // costs one more query per contract. Every installment becomes its own row.
            IList<CartaoContratoReceberVO> cartoes
                = GetCartaoContratoLancados(em, recebimento);

            foreach (CartaoContratoReceberVO cartao in cartoes)
            {
                IList<CartaoParcelaReceberVO> parcelas
                = ContaReceberCartaoBusiness.GetCartaoContratoParcelas(em, cartao);
                foreach (CartaoParcelaReceberVO parcela in parcelas)
                {
                    // string.Format with no placeholders returns the text unchanged, so every card
                    // row has the fixed description "Cartão". Value, dates and situation come from
                    // the linked DocumentoParcelaReceber, and the value used is ValorCapitalTotal.
                    cartaoDetalhes.Add(new DetalheRecebimento
                    {
                        PrimaryKey = parcela.PrimaryKey,
                        Descricao = string.Format("Cartão"),
                        Valor = parcela.DocumentoParcelaReceber.ValorCapitalTotal,
                        DataEmissao = parcela.DocumentoParcelaReceber.DataEmissao,
                        HoraEmissao = parcela.DocumentoParcelaReceber.HoraEmissao,
                        Situacao = parcela.DocumentoParcelaReceber.Situacao.Descricao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Cartao
                    });

                }
            }

            if (cartaoDetalhes.Count > 0)
            {
                retorno.Add("Cartões", cartaoDetalhes);
            }

            // The cheque rows are built here, but they go into the dictionary only after the
            // duplicata group, further down.
            List<DetalheRecebimento> chequeDetalhes = new List<DetalheRecebimento>();

            IList<ChequeContratoReceberVO> cheques
                = GetChequeContratoLancados(em, recebimento);

            foreach (ChequeContratoReceberVO cheque in cheques)
            {
                IList<ChequeParcelaReceberVO> parcelas
                = ContaReceberChequeBusiness.GetChequeContratoParcelas(em, cheque);
                foreach (ChequeParcelaReceberVO parcela in parcelas)
                {
                    // This mirrors the card rows, with the fixed description "Cheque" and the tag
                    // Cheque.
                    chequeDetalhes.Add(new DetalheRecebimento
                    {
                        PrimaryKey = parcela.PrimaryKey,
                        Descricao = string.Format("Cheque"),
                        Valor = parcela.DocumentoParcelaReceber.ValorCapitalTotal,
                        DataEmissao = parcela.DocumentoParcelaReceber.DataEmissao,
                        HoraEmissao = parcela.DocumentoParcelaReceber.HoraEmissao,
                        Situacao = parcela.DocumentoParcelaReceber.Situacao.Descricao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Cheque
                    });

                }
            }

            // The boleto rows follow the same contract-then-installments expansion. They are added
            // after both the duplicata and the cheque groups.
            List<DetalheRecebimento> boletoDetalhes = new List<DetalheRecebimento>();

            IList<BoletoContratoReceberVO> boletos
                = GetBoletoContratoLancados(em, recebimento);

            foreach (BoletoContratoReceberVO boleto in boletos)
            {
                IList<BoletoParcelaReceberVO> parcelas
                = ContaReceberBoletoBusiness.GetBoletoContratoParcelas(em, boleto);
                foreach (BoletoParcelaReceberVO parcela in parcelas)
                {
                    boletoDetalhes.Add(new DetalheRecebimento
                    {
                        PrimaryKey = parcela.PrimaryKey,
                        Descricao = string.Format("Boleto"),
                        Valor = parcela.DocumentoParcelaReceber.ValorCapitalTotal,
                        DataEmissao = parcela.DocumentoParcelaReceber.DataEmissao,
                        HoraEmissao = parcela.DocumentoParcelaReceber.HoraEmissao,
                        Situacao = parcela.DocumentoParcelaReceber.Situacao.Descricao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Boleto
                    });

                }
            }

            // The duplicata rows follow the same pattern. They are the first of these three groups
            // to go into the dictionary.
            List<DetalheRecebimento> duplicataDetalhes = new List<DetalheRecebimento>();

            IList<DuplicataContratoReceberVO> duplicatas
                = GetDuplicataContratoLancados(em, recebimento);

            foreach (DuplicataContratoReceberVO duplicata in duplicatas)
            {
                IList<DuplicataParcelaReceberVO> parcelas
                = ContaReceberDuplicataBusiness.GetDuplicataContratoParcelas(em, duplicata);
                foreach (DuplicataParcelaReceberVO parcela in parcelas)
                {
                    duplicataDetalhes.Add(new DetalheRecebimento
                    {
                        PrimaryKey = parcela.PrimaryKey,
                        Descricao = string.Format("Duplicata"),
                        Valor = parcela.DocumentoParcelaReceber.ValorCapitalTotal,
                        DataEmissao = parcela.DocumentoParcelaReceber.DataEmissao,
                        HoraEmissao = parcela.DocumentoParcelaReceber.HoraEmissao,
                        Situacao = parcela.DocumentoParcelaReceber.Situacao.Descricao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Duplicata
                    });

                }
            }

            // The insertion order of these three groups is Duplicatas, Cheques, Boletos, which
            // differs from the order in which they were built.
            if (duplicataDetalhes.Count > 0)
            {
                retorno.Add("Duplicatas", duplicataDetalhes);
            }

            if (chequeDetalhes.Count > 0)
            {
                retorno.Add("Cheques", chequeDetalhes);
            }

            if (boletoDetalhes.Count > 0)
            {
                retorno.Add("Boletos", boletoDetalhes);
            }

            // From the movements without vouchers, only those with a negative Saldo become
            // "Crédito Utilizado". A Saldo of exactly zero lands in neither this group nor the
            // "Concedido" group below.
            List<DetalheRecebimento> creditoDetalhesUtilizados = new List<DetalheRecebimento>();
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditosCompra)
            {
                if (creditoMovimentacao.Saldo < 0)
                {
                    ClienteVW cliente = new ClienteVW();
                    // The client is looked up once per qualifying movement, matched on the
                    // movement's Pessoa.Id, and only its Id and Pessoa.NomeRazao are named. This
                    // lookup adds one query per row.
                    cliente = EntityUtils.GetEntityByCriteria(em, cliente,
                                    ExpressionList.New<object>(
                                    () => cliente.Id,
                                    () => cliente.Pessoa.NomeRazao),
                                    DetachedCriteria.New(() => (cliente.Pessoa.Id == creditoMovimentacao.Pessoa.Id)));

                    // Multiplying by -1 turns the negative balance into a positive amount used, so
                    // a Saldo of -50 is shown as 50. CodigoPessoa and NomePessoa come straight
                    // from the movement, while Descricao comes from the looked-up client.
                    creditoDetalhesUtilizados.Add(new DetalheRecebimento
                    {
                        PrimaryKey = creditoMovimentacao.PrimaryKey,
                        Descricao = string.Format("{0} - {1}", cliente.Id, cliente.Pessoa.NomeRazao),
                        Valor = creditoMovimentacao.Saldo * -1,
                        DataEmissao = creditoMovimentacao.Data,
                        HoraEmissao = creditoMovimentacao.Hora,
                        CodigoPessoa = creditoMovimentacao.Pessoa.Id,
                        NomePessoa = creditoMovimentacao.Pessoa.NomeRazao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Credito
                    });

                }
            }

            if (creditoDetalhesUtilizados.Count > 0)
            {
                retorno.Add("Crédito Utilizado", creditoDetalhesUtilizados);
            }

            // The variable is pointed at a new list rather than cleared. The list already stored
            // under "Crédito Utilizado" therefore stays intact in the dictionary.
            creditoDetalhesUtilizados = new List<DetalheRecebimento>();
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditosCompra)
            {
                if (creditoMovimentacao.Saldo > 0)
                {
                    ClienteVW cliente = new ClienteVW();
                    cliente = EntityUtils.GetEntityByCriteria(em, cliente,
                                    ExpressionList.New<object>(
                                    () => cliente.Id,
                                    () => cliente.Pessoa.NomeRazao),
                                    DetachedCriteria.New(() => (cliente.Pessoa.Id == creditoMovimentacao.Pessoa.Id)));

                    // Valor is again Saldo * -1. Since only positive balances reach this point, a
                    // Saldo of 30 is shown as -30.
                    creditoDetalhesUtilizados.Add(new DetalheRecebimento
                    {
                        PrimaryKey = creditoMovimentacao.PrimaryKey,
                        Descricao = string.Format("{0} - {1}", cliente.Id, cliente.Pessoa.NomeRazao),
                        Valor = creditoMovimentacao.Saldo * -1,
                        DataEmissao = creditoMovimentacao.Data,
                        HoraEmissao = creditoMovimentacao.Hora,
                        CodigoPessoa = creditoMovimentacao.Pessoa.Id,
                        NomePessoa = creditoMovimentacao.Pessoa.NomeRazao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Credito
                    });

                }
            }


            if (creditoDetalhesUtilizados.Count > 0)
            {
                retorno.Add("Crédito Concedido", creditoDetalhesUtilizados);
            }

            // The same split by sign is applied to the voucher movements. These rows are tagged
            // Vale instead of Credito.
            List<DetalheRecebimento> valeDetalhes = new List<DetalheRecebimento>();
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditosVenda)
            {
                if (creditoMovimentacao.Saldo < 0)
                {
                    ClienteVW cliente = new ClienteVW();
                    // Here the client is found through ValeCredito.PessoaDestino.Id, not through
                    // the movement's own Pessoa. CodigoPessoa and NomePessoa below still come from
                    // creditoMovimentacao.Pessoa, so Descricao and the person fields can name
                    // different people.
                    cliente = EntityUtils.GetEntityByCriteria(em, cliente,
                                    ExpressionList.New<object>(
                                    () => cliente.Id,
                                    () => cliente.Pessoa.NomeRazao),
                                    DetachedCriteria.New(() => (cliente.Pessoa.Id == creditoMovimentacao.ValeCredito.PessoaDestino.Id)));

                    // A Saldo of -20 becomes a row of 20 under "Vale Utilizado".
                    valeDetalhes.Add(new DetalheRecebimento
                    {
                        PrimaryKey = creditoMovimentacao.PrimaryKey,
                        Descricao = string.Format("{0} - {1}", cliente.Id, cliente.Pessoa.NomeRazao),
                        Valor = creditoMovimentacao.Saldo * -1,
                        DataEmissao = creditoMovimentacao.Data,
                        HoraEmissao = creditoMovimentacao.Hora,
                        CodigoPessoa = creditoMovimentacao.Pessoa.Id,
                        NomePessoa = creditoMovimentacao.Pessoa.NomeRazao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Vale
                    });

                }
            }

            if (valeDetalhes.Count > 0)
            {
                retorno.Add("Vale Utilizado", valeDetalhes);
            }


            // A new list is needed here for the same reason as the credit groups: reusing the
            // stored one would mix used and granted vouchers under one key.
            valeDetalhes = new List<DetalheRecebimento>();
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditosVenda)
            {
                if (creditoMovimentacao.Saldo > 0)
                {
                    ClienteVW cliente = new ClienteVW();
                    cliente = EntityUtils.GetEntityByCriteria(em, cliente,
                                    ExpressionList.New<object>(
                                    () => cliente.Id,
                                    () => cliente.Pessoa.NomeRazao),
                                    DetachedCriteria.New(() => (cliente.Pessoa.Id == creditoMovimentacao.ValeCredito.PessoaDestino.Id)));

                    // This repeats the used-voucher mapping for positive balances, so the values
                    // are negative, and the rows go under "Vale Concedido".
                    valeDetalhes.Add(new DetalheRecebimento
                    {
                        PrimaryKey = creditoMovimentacao.PrimaryKey,
                        Descricao = string.Format("{0} - {1}", cliente.Id, cliente.Pessoa.NomeRazao),
                        Valor = creditoMovimentacao.Saldo * -1,
                        DataEmissao = creditoMovimentacao.Data,
                        HoraEmissao = creditoMovimentacao.Hora,
                        CodigoPessoa = creditoMovimentacao.Pessoa.Id,
                        NomePessoa = creditoMovimentacao.Pessoa.NomeRazao,
                        Tipo = TipoMovimentacaoFinanceiraEnum.Vale
                    });

                }
            }

            if (valeDetalhes.Count > 0)
            {
                retorno.Add("Vale Concedido", valeDetalhes);
            }


            // This instance serves only as the lambda root for the expression list. The list names
            // the installment and its Situacao but not Tipo, and the rows below set neither Tipo
            // nor TipoDocumentoPago.
            DocumentoParcelaReceberVO parcelaRefaturadaGeradaPeloRecebimentoVO = new DocumentoParcelaReceberVO();

            IList<DocumentoParcelaReceberVO> parcelasGeradas
                = GetParcelasRefaturadasGeradasPeloRecebimento(em, recebimento,
                                            ExpressionList.New<object>(
                                            () => parcelaRefaturadaGeradaPeloRecebimentoVO,
                                            () => parcelaRefaturadaGeradaPeloRecebimentoVO.Situacao));
            List<DetalheRecebimento> parcelasGeradasDetalhes = new List<DetalheRecebimento>();
            foreach (DocumentoParcelaReceberVO parcelaGerada in parcelasGeradas)
            {
                // The value shown is ValorCapitalTotal, and the description carries the suffix
                // "REFATURADA", for example "Contrato: 125 - Parcela: 4 - REFATURADA".
                parcelasGeradasDetalhes.Add(new DetalheRecebimento
                {
                    PrimaryKey = parcelaGerada.PrimaryKey,
                    Valor = parcelaGerada.ValorCapitalTotal,                    
                    DataEmissao = parcelaGerada.DataEmissao,
                    HoraEmissao = parcelaGerada.HoraEmissao,
                    Descricao = string.Format("Contrato: {0:0} - Parcela: {1:0} - REFATURADA",
                        parcelaGerada.DocumentoContratoReceber.Id, parcelaGerada.Parcela),
                    Situacao = parcelaGerada.Situacao.Descricao
                });

            }

            if (parcelasGeradasDetalhes.Count > 0)
            {
                retorno.Add("Refaturadas Geradas", parcelasGeradasDetalhes);
            }
            // Every group added above belongs to this dictionary. The caller receives the lists
            // that were built here, not copies of them.
            return retorno;
        } 

        /// <summary>
        /// This overload serves callers that hold no entity manager. The manager it creates lives
        /// only for the duration of the delegated call.
        /// </summary>
        public static Dictionary<string, List<DetalheMovimentacao>>
            GetMovimentacaoDetalhes(OperacaoVO operacao)
        {
            // The entity manager is created for the PelnoDexEntity contract with a null
            // connection info, which leaves the choice of connection to EntityManagerHelper.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(
                typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), (DbConnectionInfo)null))
            {
                // The using block disposes the manager as soon as the overload that takes an
                // entity manager returns its dictionary.
                return GetMovimentacaoDetalhes(em, operacao);
            }
        }
    }
}
