/*
 * Undoes a receipt operation by removing what it produced: card, cheque, boleto and duplicata
 * contracts, receipt parcels, register, treasury, bank and pix movements with their financial
 * records, credit movements and vales, and finally the receipt and its operation.
 * ExcluirRecebimento first gathers every related list through the one entity manager it is given.
 * It then stops with an exception if a receivable parcel is already liquidated, detaches the
 * parcels from the receipt, and deletes each category in a fixed order. Each category that had
 * rows also loses one matching inclusion record, found by operation and company id.
 * PersistRecebimento is a short overload that forwards to a four-argument version with null as the
 * last value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Model.Enums;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Duplicata;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    public static partial class ContasReceberRecebimentoBusiness
    {
        /// <summary>
        /// Deletes one receipt and every record tied to its operation, doing all reads, saves and
        /// deletes through em. The receipt must have Operacao and Operacao.Empresa set, because
        /// nearly every query below keys on both ids and the last statement deletes Operacao
        /// itself.
        /// </summary>
        public static void ExcluirRecebimento(IEntityManager em, DocumentoRecebimentoVO recebimento)
        {
            // Loaded once so that each receivable parcel's Situacao.Id can be compared against the
            // liquidated state's id in the loop further down.
            DocumentoSituacaoVO situacaoLiquidado =
                    DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Liquidado);

            // All four contract lists, like the other lists below, are read before anything is
            // saved or deleted, so they reflect the data as it was before this method changed it.
            // Their counts later decide whether the matching inclusion record for each category is
            // looked up and removed.
            IList<CartaoContratoReceberVO> cartaoContratos = GetCartaoContratoLancados(em, recebimento);
            IList<ChequeContratoReceberVO> chequeContratos = GetChequeContratoLancados(em, recebimento);
            IList<BoletoContratoReceberVO> boletoContratos = GetBoletoContratoLancados(em, recebimento);
            IList<DuplicataContratoReceberVO> duplicataContratos = GetDuplicataContratoLancados(em, recebimento);

            // Excluindo as parcelas;
            DocumentoRecebimentoParcelaVO parcelaEnvolvida = new DocumentoRecebimentoParcelaVO();
            // parcelaEnvolvida is an empty instance that exists only so the lambda can name the
            // property path Operacao.Id. The rows returned here are deleted one by one after the
            // card, cheque and boleto contracts are gone.
            IList<DocumentoRecebimentoParcelaVO> parcelas =
                    GetRecebimentoParcelas(em, recebimento, () => parcelaEnvolvida.DocumentoRecebimento.Operacao.Id);

            // Excluindo os movimentos da registradora
            RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoVO = new RegistradoraMovimentacaoEspecieVO();
            // The expression list names the fields later code reads: Id for the delete,
            // OperacaoRecebimento.Operacao and its Empresa ids to find the inclusion record, and
            // RegistroFinanceiro ids so the financial record can be deleted along with each
            // movement.
            IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacoes =
                    GetRegistradoraMovimentacaoEspecie(em, recebimento,
                                                       ExpressionList.New(() => registradoraMovimentacaoVO.Id,
                                                                          () => registradoraMovimentacaoVO.
                                                                                        OperacaoRecebimento.Operacao.Id,
                                                                          () => registradoraMovimentacaoVO.
                                                                                        OperacaoRecebimento.Operacao.
                                                                                        Empresa.Id,
                                                                          () => registradoraMovimentacaoVO.
                                                                                        RegistroFinanceiro.Id,
                                                                          () => registradoraMovimentacaoVO.
                                                                                        RegistroFinanceiro.Empresa.
                                                                                        Id));

            // Excluindo os movimentos na tesouraria
            TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoVO = new TesourariaMovimentacaoEspecieVO();
            // Same field set as the register query, because the treasury rows go through the same
            // delete-movement-then-record steps and the same inclusion lookup further down.
            IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacoes =
                    GetTesourariaMovimentacaoEspecie(em, recebimento,
                                                     ExpressionList.New(() => tesourariaMovimentacaoVO.Id,
                                                                        () => tesourariaMovimentacaoVO.OperacaoRecebimento
                                                                                      .Operacao.Id,
                                                                        () => tesourariaMovimentacaoVO.OperacaoRecebimento
                                                                                      .Operacao.Empresa.Id,
                                                                        () => tesourariaMovimentacaoVO.RegistroFinanceiro.
                                                                                      Id,
                                                                        () => tesourariaMovimentacaoVO.RegistroFinanceiro
                                                                                      .Empresa.Id));

            // Excluindo os movimentos na conta bancária
            ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoVO = new ContaBancariaMovimentacaoEspecieVO();
            // Bank movements and the pix movements below share the
            // ContaBancariaMovimentacaoEspecieVO type but come from separate queries, so they stay
            // in separate lists and are deleted in separate loops.
            IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacoes =
                    GetContaBancariaMovimentacaoEspecie(em, recebimento,
                                                        ExpressionList.New(() => contaBancariaMovimentacaoVO.Id,
                                                                           () => contaBancariaMovimentacaoVO.
                                                                                         OperacaoRecebimento.Operacao.Id,
                                                                           () => contaBancariaMovimentacaoVO.
                                                                                         OperacaoRecebimento.Operacao.
                                                                                         Empresa.Id,
                                                                           () => contaBancariaMovimentacaoVO.
                                                                                         RegistroFinanceiro.Id,
                                                                           () => contaBancariaMovimentacaoVO.
                                                                                         RegistroFinanceiro.Empresa.Id));

            // Excluindo os movimentos na conta bancária pix
            ContaBancariaMovimentacaoEspecieVO contaBancariaPixMovimentacaoVO = new ContaBancariaMovimentacaoEspecieVO();
            // The pix query has its own template instance, so its lambdas refer only to that
            // instance and not to the one used by the bank query.
            IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaPixMovimentacoes =
                    GetContaBancariaPixMovimentacaoEspecie(
                            em, recebimento,
                            ExpressionList.New(() => contaBancariaPixMovimentacaoVO.Id,
                                               () => contaBancariaPixMovimentacaoVO.OperacaoRecebimento.Operacao.Id,
                                               () => contaBancariaPixMovimentacaoVO.OperacaoRecebimento.Operacao.Empresa.
                                                             Id,
                                               () => contaBancariaPixMovimentacaoVO.RegistroFinanceiro.Id,
                                               () => contaBancariaPixMovimentacaoVO.RegistroFinanceiro.Empresa.Id));

            // Excluindo os movimentos em crédito, que nao geram vale-crédito;
            CreditoMovimentacaoVO creditoMovimentacaoVO = new CreditoMovimentacaoVO();
            // The same creditoMovimentacaoVO template also serves the query with vale that
            // follows. That query adds ValeCredito.Id and ValeCredito.IsPDV because the delete
            // loop reads IsPDV to decide whether the vale itself is removed.
            IList<CreditoMovimentacaoVO> creditosMovimentacoesSemVale =
                    GetCreditoMovimentacaoSemVale(em, recebimento,
                                                  ExpressionList.New(() => creditoMovimentacaoVO.Id,
                                                                     () => creditoMovimentacaoVO.OperacaoRecebimento.
                                                                                   Operacao.Id,
                                                                     () => creditoMovimentacaoVO.OperacaoRecebimento.
                                                                                   Operacao.Empresa.Id,
                                                                     () => creditoMovimentacaoVO.RegistroFinanceiro.Id,
                                                                     () => creditoMovimentacaoVO.RegistroFinanceiro.
                                                                                   Empresa.Id));

            // Excluindo os movimentos em crédito, que geram vale-crédito;
            IList<CreditoMovimentacaoVO> creditosMovimentacoesComVale =
                    GetCreditoMovimentacaoComVale(em, recebimento,
                                                  ExpressionList.New(() => creditoMovimentacaoVO.Id,
                                                                     () => creditoMovimentacaoVO.OperacaoRecebimento.
                                                                                   Operacao.Id,
                                                                     () => creditoMovimentacaoVO.OperacaoRecebimento.
                                                                                   Operacao.Empresa.Id,
                                                                     () => creditoMovimentacaoVO.RegistroFinanceiro.Id,
                                                                     () => creditoMovimentacaoVO.RegistroFinanceiro.
                                                                                   Empresa.Id,
                                                                     () => creditoMovimentacaoVO.ValeCredito.Id,
                                                                     () => creditoMovimentacaoVO.ValeCredito.IsPDV));

            // These operation-receipt links are fetched now but deleted near the end, just before
            // the receipt and its operation.
            IList<OperacaoRecebimentoVO> operacoesRecebimento = GetOperacoesRecebimento(em, recebimento);

            // Template instance for the expressions of the query below; none of its own values are
            // read.
            DocumentoParcelaReceberVO parcelaEnvolvida2 = new DocumentoParcelaReceberVO();
            // Loads every receivable parcel whose DocumentoRecebimento belongs to this operation
            // and company. Only Id and Situacao.Id are requested, and those are all the loop
            // reads.
            IList<DocumentoParcelaReceberVO> parcelasEnvolvidas =
                    em.GetAllList(parcelaEnvolvida2,
                                  ExpressionList.New(() => parcelaEnvolvida2.Id, () => parcelaEnvolvida2.Situacao.Id),
                                  ComparissonList.New(
                                          () => parcelaEnvolvida2.DocumentoRecebimento.Operacao.Id ==
                                                recebimento.Operacao.Id,
                                          () => parcelaEnvolvida2.DocumentoRecebimento.Operacao.Empresa.Id ==
                                                recebimento.Operacao.Empresa.Id));
            // Each parcel is detached from the receipt instead of being deleted, so the receivable
            // remains while the receipt that pointed at it is removed at the end.
            foreach (DocumentoParcelaReceberVO parcela in parcelasEnvolvidas)
            {
                // A liquidated parcel aborts the deletion with an exception. For a parcel with Id
                // 57, the {0:0} format yields 'A parcela 57 já está como Liquidada...'. This loop
                // runs before any contract, parcel or movement deletion below.
                if (parcela.Situacao.Id == situacaoLiquidado.Id)
                {
                    throw new Exception(
                            string.Format(
                                    "A parcela {0:0} já está como Liquidada, não é possível cancelar uma operação de recebimento com parcelas já marcadas como liquidadas.",
                                    parcela.Id));
                }
                // The lambda passed to Save names DocumentoRecebimento as the property being
                // written. The parcel was loaded with only Id and Situacao.Id.
                parcela.DocumentoRecebimento = null;
                em.Save(parcela, () => parcela.DocumentoRecebimento);
            }

            // Each card contract is removed by the card business class; the inclusion lookup after
            // the loop runs only if at least one contract existed.
            foreach (CartaoContratoReceberVO cartaoContrato in cartaoContratos)
            {
                ContaReceberCartaoBusiness.ExcluirCartaoContrato(em, cartaoContrato);
            }
            // With no card contracts, nothing is looked up. With one or more, one
            // CartaoReceberOperacaoInclusaoVO matching the receipt's operation and company is
            // fetched and deleted; for example, three contracts still delete a single inclusion
            // record.
            if (cartaoContratos.Count > 0)
            {
                // The new instance is the criteria template; GetEntityByCriteria's result replaces
                // it, and that result is what gets deleted.
                CartaoReceberOperacaoInclusaoVO operacaoInclusao = new CartaoReceberOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria(em, operacaoInclusao,
                                                        () => operacaoInclusao.Operacao.Id == recebimento.Operacao.Id,
                                                        () =>
                                                        operacaoInclusao.Operacao.Empresa.Id ==
                                                        recebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Same steps as the card block: remove each cheque contract through its business
            // class, then the single cheque inclusion record for this operation and company.
            foreach (ChequeContratoReceberVO chequeContrato in chequeContratos)
            {
                ContaReceberChequeBusiness.ExcluirChequeContrato(em, chequeContrato);
            }
            // Skipped when there were no cheque contracts, so no inclusion lookup happens for an
            // operation without cheques.
            if (chequeContratos.Count > 0)
            {
                ChequeReceberOperacaoInclusaoVO operacaoInclusao = new ChequeReceberOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria(em, operacaoInclusao,
                                                        () => operacaoInclusao.Operacao.Id == recebimento.Operacao.Id,
                                                        () =>
                                                        operacaoInclusao.Operacao.Empresa.Id ==
                                                        recebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Same steps again for boletos: remove the contracts through the boleto business
            // class, then one boleto inclusion record when any existed.
            foreach (BoletoContratoReceberVO boletoContrato in boletoContratos)
            {
                ContaReceberBoletoBusiness.ExcluirBoletoContrato(em, boletoContrato);
            }
            if (boletoContratos.Count > 0)
            {
                BoletoReceberOperacaoInclusaoVO operacaoInclusao = new BoletoReceberOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria(em, operacaoInclusao,
                                                        () => operacaoInclusao.Operacao.Id == recebimento.Operacao.Id,
                                                        () =>
                                                        operacaoInclusao.Operacao.Empresa.Id ==
                                                        recebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Receipt parcels gathered at the start are deleted only after the card, cheque and
            // boleto contracts have been removed.
            foreach (DocumentoRecebimentoParcelaVO parcela in parcelas)
            {
                em.Delete(parcela);
            }

            // Each register movement is deleted before the RegistroFinanceiro it holds, so the
            // movement is gone before the record it refers to is removed.
            foreach (RegistradoraMovimentacaoEspecieVO registradoraMovimentacao in registradoraMovimentacoes)
            {
                em.Delete(registradoraMovimentacao);
                em.Delete(registradoraMovimentacao.RegistroFinanceiro);
            }
            // The inclusion lookup is keyed on the first movement's operation and company ids.
            // With three register movements, three movements and three financial records are
            // deleted, but only one inclusion record.
            if (registradoraMovimentacoes.Count > 0)
            {
                RegistradoraMovimentacaoEspecieVO registradoraMovimentacao = registradoraMovimentacoes.First();
                RegistradoraOperacaoInclusaoVO operacaoInclusao = new RegistradoraOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.
                                GetEntityByCriteria<RegistradoraOperacaoInclusaoVO>(
                                        em, operacaoInclusao,
                                        () =>
                                        operacaoInclusao.Operacao.Id == registradoraMovimentacao.OperacaoRecebimento.Operacao.
                                                                                             Id,
                                        () =>
                                        operacaoInclusao.Operacao.Empresa.Id ==
                                        registradoraMovimentacao.OperacaoRecebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Same order as the register block: first the movement, then its financial record.
            foreach (TesourariaMovimentacaoEspecieVO tesourariaMovimentacao in tesourariaMovimentacoes)
            {
                em.Delete(tesourariaMovimentacao);
                em.Delete(tesourariaMovimentacao.RegistroFinanceiro);
            }
            // The treasury inclusion record is found from the first treasury movement's operation
            // and company ids and deleted once.
            if (tesourariaMovimentacoes.Count > 0)
            {
                TesourariaMovimentacaoEspecieVO tesourariaMovimentacao = tesourariaMovimentacoes.First();
                TesourariaOperacaoInclusaoVO operacaoInclusao = new TesourariaOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria<TesourariaOperacaoInclusaoVO>(
                                em, operacaoInclusao,
                                () => operacaoInclusao.Operacao.Id == tesourariaMovimentacao.OperacaoRecebimento.Operacao.Id,
                                () =>
                                operacaoInclusao.Operacao.Empresa.Id ==
                                tesourariaMovimentacao.OperacaoRecebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Bank movements follow the same movement-then-record order.
            foreach (ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacao in contaBancariaMovimentacoes)
            {
                em.Delete(contaBancariaMovimentacao);
                em.Delete(contaBancariaMovimentacao.RegistroFinanceiro);
            }
            // One ContaBancariaOperacaoInclusaoVO is looked up from the first bank movement's
            // operation and company and deleted.
            if (contaBancariaMovimentacoes.Count > 0)
            {
                ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacao = contaBancariaMovimentacoes.First();
                ContaBancariaOperacaoInclusaoVO operacaoInclusao = new ContaBancariaOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria<ContaBancariaOperacaoInclusaoVO>(
                                em, operacaoInclusao,
                                () =>
                                operacaoInclusao.Operacao.Id == contaBancariaMovimentacao.OperacaoRecebimento.Operacao.Id,
                                () =>
                                operacaoInclusao.Operacao.Empresa.Id ==
                                contaBancariaMovimentacao.OperacaoRecebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Pix movements are removed with their financial records in the same way as bank
            // movements.
            foreach (ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoPix in contaBancariaPixMovimentacoes)
            {
                em.Delete(contaBancariaMovimentacaoPix);
                em.Delete(contaBancariaMovimentacaoPix.RegistroFinanceiro);
            }
            // The pix inclusion record is also a ContaBancariaOperacaoInclusaoVO, looked up from
            // the first pix movement's operation and company ids.
            if (contaBancariaPixMovimentacoes.Count > 0)
            {
                ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoPix = contaBancariaPixMovimentacoes.First();
                ContaBancariaOperacaoInclusaoVO operacaoInclusao = new ContaBancariaOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria<ContaBancariaOperacaoInclusaoVO>(
                                em, operacaoInclusao,
                                () =>
                                operacaoInclusao.Operacao.Id == contaBancariaMovimentacaoPix.OperacaoRecebimento.Operacao.Id,
                                () =>
                                operacaoInclusao.Operacao.Empresa.Id ==
                                contaBancariaMovimentacaoPix.OperacaoRecebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Credit movements without a vale have no inclusion record here; only the movement and
            // its financial record are deleted.
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditosMovimentacoesSemVale)
            {
                em.Delete(creditoMovimentacao);
                em.Delete(creditoMovimentacao.RegistroFinanceiro);
            }
            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditosMovimentacoesComVale)
            {
                em.Delete(creditoMovimentacao);
                em.Delete(creditoMovimentacao.RegistroFinanceiro);
                // A vale marked IsPDV is left in place; any other vale is deleted with its
                // movement. For example, two movements, one with IsPDV true and one false, delete
                // two movements, two records and one vale.
                if (!creditoMovimentacao.ValeCredito.IsPDV)
                {
                    em.Delete(creditoMovimentacao.ValeCredito);
                }
            }

            // Duplicata contracts are removed only after every movement category has been
            // processed, using the duplicata business class for each.
            foreach (DuplicataContratoReceberVO duplicataContrato in duplicataContratos)
            {
                ContaReceberDuplicataBusiness.ExcluirDuplicataContrato(em, duplicataContrato);
            }
            // As with cards, cheques and boletos, one duplicata inclusion record for the receipt's
            // operation and company is deleted when any duplicata contract existed.
            if (duplicataContratos.Count > 0)
            {
                DuplicataReceberOperacaoInclusaoVO operacaoInclusao = new DuplicataReceberOperacaoInclusaoVO();
                operacaoInclusao =
                        EntityUtils.GetEntityByCriteria(em, operacaoInclusao,
                                                        () => operacaoInclusao.Operacao.Id == recebimento.Operacao.Id,
                                                        () =>
                                                        operacaoInclusao.Operacao.Empresa.Id ==
                                                        recebimento.Operacao.Empresa.Id);
                em.Delete(operacaoInclusao);
            }

            // Operation-receipt links are deleted before the receipt itself.
            foreach (OperacaoRecebimentoVO operacaoRecebimento in operacoesRecebimento)
            {
                em.Delete(operacaoRecebimento);
            }
            // The receipt is deleted before its Operacao, which it refers to. The operation is
            // removed last, so nothing deleted later in this method points at it.
            em.Delete(recebimento);
            em.Delete(recebimento.Operacao);
        }

        /// <summary>
        /// Overload for callers with no value for the last parameter; it forwards null as the
        /// fourth argument to the other PersistRecebimento.
        /// </summary>
        public static void PersistRecebimento(IEntityManager em, UsuarioVO usuario, DocumentoRecebimentoVO recebimento)
        {
            PersistRecebimento(em, usuario, recebimento, null);
        }
    }
}
