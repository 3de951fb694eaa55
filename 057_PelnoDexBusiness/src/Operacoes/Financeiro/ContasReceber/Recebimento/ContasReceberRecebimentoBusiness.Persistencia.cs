/*
 * Finalizes a receipt document by loading every item recorded against it and then writing each one
 * through em. The items are card, cheque, boleto and duplicata contracts with their installments,
 * register, treasury, bank and Pix cash movements, credit movements with and without a vale, and
 * receipt operations. Most items are stamped with the receipt date. All queries run before the
 * first write, so each list reflects the state before this method saves anything. Card, cheque,
 * boleto, Pix, credit and vale items also become register movement documents through
 * RegistradoraBusiness, which need the open register session passed in.
 * ValidarRegistradoraAbertura throws only when such an item exists and that session is null, and
 * the receipt and its operation are persisted last.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Annotations;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    /// <summary>
    /// The contas receber recebimento business.
    /// </summary>
    public static partial class ContasReceberRecebimentoBusiness
    {
        #region Persist

        /// <summary>
        /// Takes em for every read and write, the usuario stamped on each generated register
        /// movement, the receipt being finished and the open register session. Nothing is returned;
        /// the result is the set of saves issued on em. There is no commit or rollback in this
        /// method, so saves made before a thrown exception are left to whatever the caller does
        /// with em.
        /// </summary>
        public static void PersistRecebimento([NotNull] IEntityManager em, [NotNull] UsuarioVO usuario, [NotNull] DocumentoRecebimentoVO recebimento, [NotNull]RegistradoraAberturaVO registradoraAbertura)
        {
            // Holds no data of its own: it only anchors the lambdas given to ExpressionList.New.
            // Those lambdas name the contract paths (Id, Empresa Id, OperacaoRecebimento Id,
            // client Pessoa Id and NomeRazao) that the card contract loop reads later.
            var cartaoContratoVO = new CartaoContratoReceberVO();
            var cartaoContratos = GetCartaoContratoLancados(em, recebimento, ExpressionList.New(() => cartaoContratoVO.DocumentoContratoReceber.Id,
                                                                                                                  () => cartaoContratoVO.DocumentoContratoReceber.Empresa.Id,
                                                                                                                  () => cartaoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Id,
                                                                                                                  () => cartaoContratoVO.DocumentoContratoReceber.Cliente.Pessoa.Id,
                                                                                                                  () => cartaoContratoVO.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                                                                                                                ));


            // Installments of every card contract are merged into one flat list. Each keeps its
            // contract Id and Empresa Id so the contract loop can pick its own installments back
            // out, and ValorCapitalTotal is the amount summed for the register movement.
            var cartaoParcelas = new List<CartaoParcelaReceberVO>();
            foreach (var cartaoContrato in cartaoContratos)
            {
                // A fresh instance is made on each pass only to anchor the installment path
                // lambdas; none of its values is read.
                var cartaoParcela = new CartaoParcelaReceberVO();
                cartaoParcelas.AddRange(ContaReceberCartaoBusiness.GetCartaoContratoParcelas(em, cartaoContrato, 
                    ExpressionList.New(() => cartaoParcela.DocumentoParcelaReceber.Id,
                                       () => cartaoParcela.DocumentoParcelaReceber.ValorCapitalTotal,
                                       () => cartaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                                       () => cartaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id
                                       )));
            }

            // Cheque contracts are fetched with the same five contract paths as card contracts,
            // because the cheque loop reads the same fields for its register movement.
            var chequeContratoVO = new ChequeContratoReceberVO();
            var chequeContratos = GetChequeContratoLancados(em, recebimento, ExpressionList.New(() => chequeContratoVO.DocumentoContratoReceber.Id,
                                                                                                                    () => chequeContratoVO.DocumentoContratoReceber.Empresa.Id,
                                                                                                                    () => chequeContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Id,
                                                                                                                    () => chequeContratoVO.DocumentoContratoReceber.Cliente.Pessoa.Id,
                                                                                                                    () => chequeContratoVO.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                                                                                                                    ));


            // Built like cartaoParcelas: one list for all cheque contracts, filtered back per
            // contract later by contract Id and Empresa Id.
            var chequeParcelas = new List<ChequeParcelaReceberVO>();
            foreach (var chequeContrato in chequeContratos)
            {
                var chequeParcela = new ChequeParcelaReceberVO();
                chequeParcelas.AddRange(ContaReceberChequeBusiness.GetChequeContratoParcelas(em, chequeContrato, 
                    ExpressionList.New(() => chequeParcela.DocumentoParcelaReceber.Id,
                                       () => chequeParcela.DocumentoParcelaReceber.ValorCapitalTotal,
                                       () => chequeParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                                       () => chequeParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id
                                       )));
            }

            // Boleto contracts load the same contract paths, used by the boleto loop for the
            // movement amount, code and description.
            var boletoContratoVO = new BoletoContratoReceberVO();
            var boletoContratos = GetBoletoContratoLancados(em, recebimento, ExpressionList.New(() => boletoContratoVO.DocumentoContratoReceber.Id,
                                                                                                                    () => boletoContratoVO.DocumentoContratoReceber.Empresa.Id,
                                                                                                                    () => boletoContratoVO.DocumentoContratoReceber.OperacaoRecebimento.Id,
                                                                                                                    () => boletoContratoVO.DocumentoContratoReceber.Cliente.Pessoa.Id,
                                                                                                                    () => boletoContratoVO.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                                                                                                                    ));


            // One shared list of boleto installments across all boleto contracts, with the same
            // four fields as the card and cheque installments.
            var boletoParcelas = new List<BoletoParcelaReceberVO>();
            foreach (var boletoContrato in boletoContratos)
            {
                var boletoParcela = new BoletoParcelaReceberVO();
                boletoParcelas.AddRange(ContaReceberBoletoBusiness.GetBoletoContratoParcelas(em, boletoContrato, 
                    ExpressionList.New(() => boletoParcela.DocumentoParcelaReceber.Id,
                                       () => boletoParcela.DocumentoParcelaReceber.ValorCapitalTotal,
                                       () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                                       () => boletoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id
                                       )));
            }


            // Duplicata contracts and installments are fetched with no path list, unlike the other
            // kinds. The duplicata loops below only persist them and set DataEmissao, and no
            // register movement is built for them.
            var duplicataContratos = GetDuplicataContratoLancados(em, recebimento);
            
            var duplicataParcelas = new List<DuplicataParcelaReceberVO>();
            foreach (var duplicataContrato in duplicataContratos)
            {
                duplicataParcelas.AddRange(ContaReceberDuplicataBusiness.GetDuplicataContratoParcelas(em, duplicataContrato));
            }


            // Register, treasury and bank cash movements need only their Id here, because their
            // loops just persist them and write Data.
            var registradoraMovimentos = new RegistradoraMovimentacaoEspecieVO();
            var registradoraMovimentoEspecies = GetRegistradoraMovimentacaoEspecie(em, recebimento, ExpressionList.New(()=> registradoraMovimentos.Id));

            var tesourariaMovimentacaoEspecieVO = new TesourariaMovimentacaoEspecieVO();
            var tesourariaMovimentacaoEspecies = GetTesourariaMovimentacaoEspecie(em, recebimento, ExpressionList.New(()=> tesourariaMovimentacaoEspecieVO.Id));

            var contaBancariaMovimentacaoEspecieVO = new ContaBancariaMovimentacaoEspecieVO();
            var contaBancariaMovimentacaoEspecies = GetContaBancariaMovimentacaoEspecie(em, recebimento, ExpressionList.New(()=> contaBancariaMovimentacaoEspecieVO.Id));

            // Pix movements also load Saldo, NumeroDocumento, Pessoa and OperacaoRecebimento,
            // because each one becomes a register movement whose amount, code and description come
            // from these fields. This uses a separate anchor of the same type as the bank movement
            // query above.
            var contaBancariaPixMovimentacaoEspecieVO = new ContaBancariaMovimentacaoEspecieVO();
            var contaBancariaPixMovimentacaoEspecies = GetContaBancariaPixMovimentacaoEspecie(em, recebimento, ExpressionList.New(
                                                                                                                      () => contaBancariaPixMovimentacaoEspecieVO.Id,
                                                                                                                      () => contaBancariaPixMovimentacaoEspecieVO.Saldo,
                                                                                                                      () => contaBancariaPixMovimentacaoEspecieVO.NumeroDocumento,
                                                                                                                      () => contaBancariaPixMovimentacaoEspecieVO.Pessoa.Id,
                                                                                                                      () => contaBancariaPixMovimentacaoEspecieVO.Pessoa.NomeRazao,
                                                                                                                      () => contaBancariaPixMovimentacaoEspecieVO.OperacaoRecebimento.Id
                                                                                                                      ));


            // Credit movements without a vale load the same fields as Pix for the same use. The
            // sign of Saldo later decides whether the description is marked as change.
            var creditoMovimentacaoVO = new CreditoMovimentacaoVO();
            var creditoMovimentacoes = GetCreditoMovimentacaoSemVale(em, recebimento, ExpressionList.New(()=> creditoMovimentacaoVO.Id,
                                                                                                              () => creditoMovimentacaoVO.Saldo,
                                                                                                              () => creditoMovimentacaoVO.NumeroDocumento,
                                                                                                              () => creditoMovimentacaoVO.Pessoa.Id,
                                                                                                              () => creditoMovimentacaoVO.Pessoa.NomeRazao,
                                                                                                              () => creditoMovimentacaoVO.OperacaoRecebimento.Id
                                                                                                              ));

            // The vale query adds ValeCredito.Id, since the vale loop saves the linked ValeCredito
            // itself with the receipt date and time.
            var creditoMovimentacaoComValeVO = new CreditoMovimentacaoVO();
            var creditoMovimentacoesComVale = GetCreditoMovimentacaoComVale(em, recebimento, ExpressionList.New(()=> creditoMovimentacaoComValeVO.Id,
                                                                                                              () => creditoMovimentacaoComValeVO.Saldo,
                                                                                                              () => creditoMovimentacaoComValeVO.NumeroDocumento,
                                                                                                              () => creditoMovimentacaoComValeVO.Pessoa.Id,
                                                                                                              () => creditoMovimentacaoComValeVO.Pessoa.NomeRazao,
                                                                                                              () => creditoMovimentacaoComValeVO.OperacaoRecebimento.Id,
                                                                                                              () => creditoMovimentacaoComValeVO.ValeCredito.Id
                                                                                                              ));


            // Only the Id of each receipt operation is needed; they are persisted near the end,
            // just before the receipt itself.
            var operacaoRecebimentoVO = new OperacaoRecebimentoVO();
            var operacaoRecebimentos = GetOperacoesRecebimento(em, recebimento, ExpressionList.New(()=> operacaoRecebimentoVO.Id));


            //OperacaoRecebimento
            recebimento.Operacao = EntityUtils.FillEntity(recebimento.Operacao, em, ExpressionList.New(() => recebimento.Operacao.Id));
            // Both cost centers come from the company preferences of recebimento.Operacao.Empresa,
            // using the Operacao that EntityUtils.FillEntity returned just above. That
            // reassignment must stay before these calls and before every description that prints
            // recebimento.Operacao.Id.
            var _CentroCustoRecebimentoDinheiro = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoDinheiro(em, recebimento.Operacao.Empresa);
            // _CentroCustoTroco is assigned only to the vale movements at the end; every other
            // generated register movement gets _CentroCustoRecebimentoDinheiro.
            var _CentroCustoTroco = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTroco(em, recebimento.Operacao.Empresa);

            // Each card contract is checked against the session, persisted, dated and turned into
            // one register movement. The check runs inside the loop, so a null session fails only
            // when at least one card contract exists; an empty list skips it entirely.
            foreach (var cartaoContrato in cartaoContratos)
            {
                // Cartões
                ValidarRegistradoraAbertura(recebimento, registradoraAbertura, "cartão");

                // Persisting comes before DataEmissao is changed, and the em.Save that follows is
                // given only DataEmissao as its property list.
                ContaReceberCartaoBusiness.PersistCartaoContrato(em, cartaoContrato);

                // The contract's emission date is replaced by the receipt date, not by the current
                // clock.
                cartaoContrato.DocumentoContratoReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(cartaoContrato.DocumentoContratoReceber, () => cartaoContrato.DocumentoContratoReceber.DataEmissao);


                // Sums ValorCapitalTotal over this contract's installments, matching both contract
                // Id and Empresa Id, so an installment whose contract shares the Id under another
                // Empresa is left out. Example: installments of 100.00 and 50.50 for contract 15
                // plus 30.00 for contract 16 give 150.50 for contract 15. With no matching
                // installment the sum is 0.
                var cartaoContratoValorTotal = cartaoParcelas.Where(x => x.DocumentoParcelaReceber.DocumentoContratoReceber.Id == cartaoContrato.DocumentoContratoReceber.Id
                                                                      && x.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == cartaoContrato.DocumentoContratoReceber.Empresa.Id).Sum(x => x.DocumentoParcelaReceber.ValorCapitalTotal);

                // The code is the prefix plus the contract Id with no decimals, so Id 15 gives
                // CA15. The description shows the amount with two decimals in the current culture
                // and stamps DateTime.Now, not DataRecebimento. The last argument is
                // cartaoParcelas.Count, the number of card installments collected for the whole
                // receipt rather than for this contract alone.
                var regMovDoc = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                                                                                            cartaoContrato.DocumentoContratoReceber.OperacaoRecebimento,
                                                                                            recebimento.Operacao,
                                                                                            usuario,
                                                                                            cartaoContratoValorTotal,
                                                                                            FaturamentoTipoEnum.Cartao,
                                                                                            string.Format("CA{0:0}", cartaoContrato.DocumentoContratoReceber.Id),
                                                                                            string.Format("Recebimento [{0}] R${1:0.00} em Cartão - {2} - {3} - {4}", recebimento.Operacao.Id, cartaoContratoValorTotal, FormaterUtils.FormatDateTime(DateTime.Now), cartaoContrato.DocumentoContratoReceber.Cliente.Pessoa.Id, cartaoContrato.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao),
                                                                                            cartaoContrato.DocumentoContratoReceber.Cliente.Pessoa,
                                                                                            cartaoParcelas.Count);

                // The generated document gets the money-receipt cost center before it is saved.
                // This em.Save takes no property list, unlike the field-limited saves above.
                regMovDoc.CentroCusto = _CentroCustoRecebimentoDinheiro;
                em.Save(regMovDoc);
            }

            // Card installments are handled only after all card contracts and their register
            // movements. Each is persisted, then given the receipt date as DataEmissao in the same
            // way as its contract.
            foreach (var cartaoParcela in cartaoParcelas)
            {
                // Cartões
                ContaReceberCartaoBusiness.PersistCartaoParcela(em, cartaoParcela);
                cartaoParcela.DocumentoParcelaReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(cartaoParcela.DocumentoParcelaReceber, () => cartaoParcela.DocumentoParcelaReceber.DataEmissao);
            }


            // Cheques follow the card sequence step for step: session check, persist, DataEmissao
            // set to the receipt date, per-contract total, then a register movement with its cost
            // center.
            foreach (var chequeContrato in chequeContratos)
            {
                ValidarRegistradoraAbertura(recebimento, registradoraAbertura, "cheque");

                ContaReceberChequeBusiness.PersistChequeContrato(em, chequeContrato);

                chequeContrato.DocumentoContratoReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(chequeContrato.DocumentoContratoReceber, () => chequeContrato.DocumentoContratoReceber.DataEmissao);

                // Same per-contract total as for cards, over chequeParcelas: contract 7 with
                // installments of 200.00 and 200.00 gives 400.00.
                var chequeContratoValorTotal = chequeParcelas.Where(x => x.DocumentoParcelaReceber.DocumentoContratoReceber.Id == chequeContrato.DocumentoContratoReceber.Id
                                                                      && x.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == chequeContrato.DocumentoContratoReceber.Empresa.Id).Sum(x => x.DocumentoParcelaReceber.ValorCapitalTotal);

                // The code is CH plus the contract Id, and the installment count passed is
                // chequeParcelas.Count for the whole receipt.
                var regMovDoc = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                                                                                           chequeContrato.DocumentoContratoReceber.OperacaoRecebimento,
                                                                                            recebimento.Operacao,
                                                                                            usuario,
                                                                                            chequeContratoValorTotal,
                                                                                            FaturamentoTipoEnum.Cheque,
                                                                                            string.Format("CH{0:0}", chequeContrato.DocumentoContratoReceber.Id),
                                                                                            string.Format("Recebimento [{0}] R${1:0.00} em Cheque - {2} - {3} - {4}", recebimento.Operacao.Id, chequeContratoValorTotal, FormaterUtils.FormatDateTime(DateTime.Now), chequeContrato.DocumentoContratoReceber.Cliente.Pessoa.Id, chequeContrato.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao),
                                                                                            chequeContrato.DocumentoContratoReceber.Cliente.Pessoa,
                                                                                            chequeParcelas.Count);

                regMovDoc.CentroCusto = _CentroCustoRecebimentoDinheiro;
                em.Save(regMovDoc);
            }

            // Cheque installments are persisted and dated only after every cheque contract and its
            // register movement have been saved.
            foreach (var chequeParcela in chequeParcelas)
            {
                ContaReceberChequeBusiness.PersistChequeParcela(em, chequeParcela);
                chequeParcela.DocumentoParcelaReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(chequeParcela.DocumentoParcelaReceber, () => chequeParcela.DocumentoParcelaReceber.DataEmissao);
            }


            // Boletos repeat the card and cheque sequence, with FaturamentoTipoEnum.Boleto on the
            // register movement.
            foreach (var boletoContrato in boletoContratos)
            {
                // Boletos
                ValidarRegistradoraAbertura(recebimento, registradoraAbertura, "boleto");
                
                ContaReceberBoletoBusiness.PersistBoletoContrato(em, boletoContrato);

                boletoContrato.DocumentoContratoReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(boletoContrato.DocumentoContratoReceber, () => boletoContrato.DocumentoContratoReceber.DataEmissao);


                // Per-contract boleto total, matched on contract Id and Empresa Id like the card
                // and cheque sums.
                var boletoContratoValorTotal = boletoParcelas.Where(x => x.DocumentoParcelaReceber.DocumentoContratoReceber.Id == boletoContrato.DocumentoContratoReceber.Id
                                                                      && x.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id == boletoContrato.DocumentoContratoReceber.Empresa.Id).Sum(x => x.DocumentoParcelaReceber.ValorCapitalTotal);


                // The code is formatted with the prefix CH and the boleto contract Id. The
                // description names Boleto, and the count is boletoParcelas.Count for the whole
                // receipt.
                var regMovDoc = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                                                                                            boletoContrato.DocumentoContratoReceber.OperacaoRecebimento,
                                                                                            recebimento.Operacao,
                                                                                            usuario,
                                                                                            boletoContratoValorTotal,
                                                                                            FaturamentoTipoEnum.Boleto,
                                                                                            string.Format("CH{0:0}", boletoContrato.DocumentoContratoReceber.Id),
                                                                                            string.Format("Recebimento [{0}] R${1:0.00} em Boleto - {2} - {3} - {4}", recebimento.Operacao.Id, boletoContratoValorTotal, FormaterUtils.FormatDateTime(DateTime.Now), boletoContrato.DocumentoContratoReceber.Cliente.Pessoa.Id, boletoContrato.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao),
                                                                                            boletoContrato.DocumentoContratoReceber.Cliente.Pessoa,
                                                                                            boletoParcelas.Count);

                regMovDoc.CentroCusto = _CentroCustoRecebimentoDinheiro;
                em.Save(regMovDoc);
            }
            // Boleto installments are persisted and given the receipt date as DataEmissao after
            // all boleto contracts are done.
            foreach (var boletoParcela in boletoParcelas)
            {
                ContaReceberBoletoBusiness.PersistBoletoParcela(em, boletoParcela);
                boletoParcela.DocumentoParcelaReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(boletoParcela.DocumentoParcelaReceber, () => boletoParcela.DocumentoParcelaReceber.DataEmissao);
            }


            // Duplicatas have no session check and produce no register movement: each contract is
            // only persisted and given the receipt date. So a receipt holding only duplicatas and
            // cash movements finishes even with a null registradoraAbertura.
            foreach (var duplicataContrato in duplicataContratos)
            {
                // Duplicata

                ContaReceberDuplicataBusiness.PersistDuplicataContrato(em, duplicataContrato);

                duplicataContrato.DocumentoContratoReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(duplicataContrato.DocumentoContratoReceber, () => duplicataContrato.DocumentoContratoReceber.DataEmissao);
            }
            // Duplicata installments get the same persist-then-date treatment as their contracts.
            foreach (var duplicataParcela in duplicataParcelas)
            {
                ContaReceberDuplicataBusiness.PersistDuplicataParcela(em, duplicataParcela);
                duplicataParcela.DocumentoParcelaReceber.DataEmissao = recebimento.DataRecebimento;
                em.Save(duplicataParcela.DocumentoParcelaReceber, () => duplicataParcela.DocumentoParcelaReceber.DataEmissao);
            }


            // Register, treasury and bank cash movements are each persisted, then their Data is
            // set to the receipt date and saved. None of the three builds a register movement
            // document or needs the session.
            foreach (var registradoraMovimentacao in registradoraMovimentoEspecies)
            {
                EntityUtils.Persist(em, registradoraMovimentacao);
                registradoraMovimentacao.Data = recebimento.DataRecebimento;
                em.Save(registradoraMovimentacao, () => registradoraMovimentacao.Data);
            }

            // Treasury movements follow the same persist, set Data, save sequence.
            foreach (var tesourariaMovimentacaoEspecie in tesourariaMovimentacaoEspecies)
            {
                EntityUtils.Persist(em, tesourariaMovimentacaoEspecie);
                tesourariaMovimentacaoEspecie.Data = recebimento.DataRecebimento;
                em.Save(tesourariaMovimentacaoEspecie, () => tesourariaMovimentacaoEspecie.Data);
            }

            // Bank movements follow the same persist, set Data, save sequence.
            foreach (var contaBancariaMovimentacaoEspecie in contaBancariaMovimentacaoEspecies)
            {
                EntityUtils.Persist(em, contaBancariaMovimentacaoEspecie);
                contaBancariaMovimentacaoEspecie.Data = recebimento.DataRecebimento;
                em.Save(contaBancariaMovimentacaoEspecie, () => contaBancariaMovimentacaoEspecie.Data);
            }

            // Each Pix movement is persisted and dated like the bank movements above, then also
            // produces one register movement for its own Saldo.
            foreach (var contaBancariaMovimentacaoPix in contaBancariaPixMovimentacaoEspecies)
            {
                EntityUtils.Persist(em, contaBancariaMovimentacaoPix);
                contaBancariaMovimentacaoPix.Data = recebimento.DataRecebimento;
                em.Save(contaBancariaMovimentacaoPix, () => contaBancariaMovimentacaoPix.Data);

                // The session check comes after this Pix movement's persist and date save. When
                // the session is null, the exception is thrown after those calls on em have
                // already been made.
                ValidarRegistradoraAbertura(recebimento, registradoraAbertura, "pix");

                // The Pix Saldo is used as it is, with no sign change, unlike the credit branches
                // below. The code is Pix plus NumeroDocumento, and the count passed is fixed at 1.
                var pixSaldoTotal = contaBancariaMovimentacaoPix.Saldo;
                var regMovDoc = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                                                                                            contaBancariaMovimentacaoPix.OperacaoRecebimento,
                                                                                            recebimento.Operacao,
                                                                                            usuario,
                                                                                            pixSaldoTotal,
                                                                                            FaturamentoTipoEnum.Pix,
                                                                                            string.Format("Pix{0:0}", contaBancariaMovimentacaoPix.NumeroDocumento),
                                                                                            string.Format("Recebimento [{0}] R${1:0.00} em Pix - {2} - {3} - {4}", recebimento.Operacao.Id, pixSaldoTotal, FormaterUtils.FormatDateTime(DateTime.Now), contaBancariaMovimentacaoPix.Pessoa.Id, contaBancariaMovimentacaoPix.Pessoa.NomeRazao),
                                                                                            contaBancariaMovimentacaoPix.Pessoa,
                                                                                            1);
                regMovDoc.CentroCusto = _CentroCustoRecebimentoDinheiro;
                em.Save(regMovDoc);
            }


            // For credit movements without a vale, the session is checked first, then the movement
            // is persisted, dated and saved, and a register movement is posted for the negated
            // balance.
            foreach (var creditoMovimentacao in creditoMovimentacoes)
            {
                ValidarRegistradoraAbertura(recebimento, registradoraAbertura, "crédito");

                EntityUtils.Persist(em, creditoMovimentacao);
                creditoMovimentacao.Data = recebimento.DataRecebimento;
                em.Save(creditoMovimentacao, () => creditoMovimentacao.Data);

                // The register amount is the credit Saldo with its sign flipped. Saldo 50.00 gives
                // -50.00, which is below zero and gets the "Troco de " prefix. Saldo -30.00 gives
                // 30.00 and Saldo 0 gives 0, and neither gets a prefix.
                var creditoSaldoTotal = (creditoMovimentacao.Saldo * -1);
                // string.Format writes a null argument as an empty string, so without a prefix the
                // description starts directly with "Recebimento".
                string prefixoTroco = null;
                if (creditoSaldoTotal < 0)
                {
                    prefixoTroco = "Troco de ";
                }

                // The code is CD plus NumeroDocumento, and the count is 1 per credit movement.
                var regMovDoc = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                                                                                            creditoMovimentacao.OperacaoRecebimento,
                                                                                            recebimento.Operacao,
                                                                                            usuario,
                                                                                            creditoSaldoTotal,
                                                                                            FaturamentoTipoEnum.Credito,
                                                                                            string.Format("CD{0:0}", creditoMovimentacao.NumeroDocumento),
                                                                                            string.Format("{0}Recebimento [{1}] R${2:0.00} em Crédito - {3} - {4} - {5}", prefixoTroco, recebimento.Operacao.Id, creditoSaldoTotal, FormaterUtils.FormatDateTime(DateTime.Now), creditoMovimentacao.Pessoa.Id, creditoMovimentacao.Pessoa.NomeRazao),
                                                                                            creditoMovimentacao.Pessoa,
                                                                                            1);
                // Credit movements take the money-receipt cost center whether or not they are
                // change; only the vale branch uses the change cost center.
                regMovDoc.CentroCusto = _CentroCustoRecebimentoDinheiro;
                em.Save(regMovDoc);
            }


            // Vale credit movements are not passed to EntityUtils.Persist. Instead, Persisted is
            // set to true directly on the movement and on its ValeCredito, and saved together with
            // the date fields.
            foreach (var creditoMovimentacaoComVale in creditoMovimentacoesComVale)
            {
                ValidarRegistradoraAbertura(recebimento, registradoraAbertura, "vale");

                // Only Data and Persisted are listed in this save of the movement.
                creditoMovimentacaoComVale.Data = recebimento.DataRecebimento;
                creditoMovimentacaoComVale.Persisted = true;
                em.Save(creditoMovimentacaoComVale, () => creditoMovimentacaoComVale.Data, () => creditoMovimentacaoComVale.Persisted);

                // The linked vale gets both the receipt date and HoraRecebimento, while the
                // movements above get only a date. It is saved with Data, Hora and Persisted
                // listed.
                var creditoVale = creditoMovimentacaoComVale.ValeCredito;
                creditoVale.Data = recebimento.DataRecebimento;
                creditoVale.Hora = recebimento.HoraRecebimento;
                creditoVale.Persisted = true;
                em.Save(creditoVale, () => creditoVale.Data, () => creditoVale.Hora, () => creditoVale.Persisted);


                // The amount is again the negated Saldo, so Saldo 20.00 gives -20.00. Unlike the
                // credit branch, the description always starts with "Troco de", whatever the sign.
                var debitoSaldoTotal = (creditoMovimentacaoComVale.Saldo * -1);
                var regMovDoc = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAbertura,
                                                                                            creditoMovimentacaoComVale.OperacaoRecebimento,
                                                                                            recebimento.Operacao,
                                                                                            usuario,
                                                                                            debitoSaldoTotal,
                                                                                            FaturamentoTipoEnum.Vale,
                                                                                            string.Format("CD{0:0}", creditoMovimentacaoComVale.NumeroDocumento),
                                                                                            string.Format("Troco de Recebimento [{0}] R${1:0.00} em Vale - {2} - {3} - {4}", recebimento.Operacao.Id, debitoSaldoTotal, FormaterUtils.FormatDateTime(DateTime.Now), creditoMovimentacaoComVale.Pessoa.Id, creditoMovimentacaoComVale.Pessoa.NomeRazao),
                                                                                            creditoMovimentacaoComVale.Pessoa,
                                                                                            1);
                // This is the only place where the change cost center read at the start is
                // applied.
                regMovDoc.CentroCusto = _CentroCustoTroco;
                em.Save(regMovDoc);
            }
            
            

            // Receipt operations, the receipt itself and then its operation are persisted last,
            // after every item linked to them has been handled.
            foreach (var opRecebimento in operacaoRecebimentos)
            {
                EntityUtils.Persist(em, opRecebimento);
            }
            EntityUtils.Persist(em, recebimento);
            // recebimento.Operacao here is the instance FillEntity returned near the start, which
            // replaced whatever object the receipt held on entry.
            EntityUtils.Persist(em, recebimento.Operacao);
        }

        #endregion

        /// <summary>
        /// A payment kind that becomes a register movement needs an open register session.
        /// </summary>
        private static void ValidarRegistradoraAbertura(DocumentoRecebimentoVO recebimento, RegistradoraAberturaVO registradoraAbertura, string tipo)
        {
            // The check is a run-time null test, and it is called only for kinds that become
            // register movements. A null session therefore causes an error only when the receipt
            // holds one of those kinds.
            if (registradoraAbertura == null)
            {
                // The message names the receipt's operation Id and the kind passed in (cartão,
                // cheque, boleto, pix, crédito or vale). The null-conditional access lets the
                // message be built even when Operacao is null, leaving the Id slot empty. A plain
                // Exception is thrown, so callers cannot tell this case apart by type.
                throw new Exception(string.Format("Não há registradora aberta para lançar o recebimento {0} em {1}.", recebimento.Operacao?.Id, tipo));
            }
        }
    }
}
