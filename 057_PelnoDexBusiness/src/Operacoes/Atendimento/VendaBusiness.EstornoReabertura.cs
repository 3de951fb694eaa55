/*
 * Cancels the money side of a sale and reopens a sale as a new attendance. CancelarVendaFinanceiro
 * finds every record tied to the sale's operation, filtered by operation id and company id:
 * receivable installments, cash-register cash and document movements, treasury, bank-account and
 * credit movements. It refuses if any installment is already settled, then cancels the
 * installments and posts offsetting entries. Every offsetting entry hangs off one new cancellation
 * operation. Reabrir duplicates the attendance and then cancels the sale; its overload without an
 * entity manager runs that inside its own transaction. GerarVendaParcial returns the attendance's
 * existing sale, or creates a concluded one.
 */
using System;
using System.Collections.Generic;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using Veltatec.Util;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Everything here runs through the caller's entity manager, so a throw part way through
        /// leaves earlier saves to the caller's transaction to keep or roll back.
        /// </summary>
        public static void CancelarVendaFinanceiro(IEntityManager em, UsuarioVO usuario, VendaVO venda)
        {
            DocumentoParcelaReceberVO documentoParcelaReceber = new DocumentoParcelaReceberVO();

            // Only Id and Situacao.Liquidado are loaded for each installment, because the check
            // below and the cancel call work from those fields.
            IList<DocumentoParcelaReceberVO> parcelasVendaReceber = (IList<DocumentoParcelaReceberVO>)em.GetAllList(documentoParcelaReceber, ExpressionList.New(() => documentoParcelaReceber.Id, () => documentoParcelaReceber.Situacao.Liquidado), DetachedCriteria.New(() => documentoParcelaReceber.OperacaoGeradora.Id == venda.Operacao.Id, () => documentoParcelaReceber.OperacaoGeradora.Empresa.Id == venda.Operacao.Empresa.Id));

            // The whole list is checked before anything is changed. For example, with three
            // installments and one liquidated, the method throws and no installment is cancelled.
            foreach (DocumentoParcelaReceberVO documentoParcelaReceberVO in parcelasVendaReceber)
            {
                if (documentoParcelaReceberVO.Situacao.Liquidado)
                {
                    throw new Exception("Não é possível cancelar uma venda com parcelas ja recebidas.");
                }
            }

            ContaReceberDocumentoParcelaBusiness.CancelarParcelas(em, venda.Empresa, usuario, parcelasVendaReceber);

            // When no general cancellation cost centre comes back (null), each offsetting entry
            // below falls back through ?? to the cost centre of the entry it offsets.
            FinanceiroCentroCustoVO centroCustoGeralVO = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoCancelamentoGeral(em, venda.Empresa, false);

            #region Estorno registradora

            // The cash and document movements are loaded with their register session (id, open and
            // close dates, register id). The loops below need those fields to decide where each
            // reversal goes.
            RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoVO = new RegistradoraMovimentacaoEspecieVO();

            IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacoes = (IList<RegistradoraMovimentacaoEspecieVO>)em.GetAllList(registradoraMovimentacaoVO, ExpressionList.New(() => registradoraMovimentacaoVO.Pessoa.Id, () => registradoraMovimentacaoVO.CentroCusto.Id, () => registradoraMovimentacaoVO.NumeroDocumento, () => registradoraMovimentacaoVO.Debito, () => registradoraMovimentacaoVO.Credito, () => registradoraMovimentacaoVO.Saldo, () => registradoraMovimentacaoVO.Observacao, () => registradoraMovimentacaoVO.RegistradoraAbertura.Id, () => registradoraMovimentacaoVO.RegistradoraAbertura.DataAbertura, () => registradoraMovimentacaoVO.RegistradoraAbertura.DataEncerramento, () => registradoraMovimentacaoVO.RegistradoraAbertura.Registradora.Id), DetachedCriteria.New(() => registradoraMovimentacaoVO.Operacao.Id == venda.Operacao.Id, () => registradoraMovimentacaoVO.Operacao.Empresa.Id == venda.Operacao.Empresa.Id));

            RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumentoVO = new RegistradoraMovimentacaoDocumentoVO();

            IList<RegistradoraMovimentacaoDocumentoVO> registradoraMovimentacoesDocumentos = (IList<RegistradoraMovimentacaoDocumentoVO>)em.GetAllList(registradoraMovimentacaoDocumentoVO, ExpressionList.New(() => registradoraMovimentacaoDocumentoVO.Pessoa.Id, () => registradoraMovimentacaoDocumentoVO.CentroCusto.Id, () => registradoraMovimentacaoDocumentoVO.NumeroDocumento, () => registradoraMovimentacaoDocumentoVO.Debito, () => registradoraMovimentacaoDocumentoVO.Credito, () => registradoraMovimentacaoDocumentoVO.Saldo, () => registradoraMovimentacaoDocumentoVO.Observacao, () => registradoraMovimentacaoDocumentoVO.Tipo, () => registradoraMovimentacaoDocumentoVO.QtdParcelas
                , () => registradoraMovimentacaoDocumentoVO.RegistradoraAbertura.Id, () => registradoraMovimentacaoDocumentoVO.RegistradoraAbertura.DataAbertura, () => registradoraMovimentacaoDocumentoVO.RegistradoraAbertura.DataEncerramento, () => registradoraMovimentacaoDocumentoVO.RegistradoraAbertura.Registradora.Id), DetachedCriteria.New(() => registradoraMovimentacaoDocumentoVO.Operacao.Id == venda.Operacao.Id, () => registradoraMovimentacaoDocumentoVO.Operacao.Empresa.Id == venda.Operacao.Empresa.Id));

            // One new operation groups every reversal of this sale. For example, with venda.Id 42
            // the description becomes "Cancelamento da Venda[42]".
            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(venda.Empresa, usuario, true);

            operacao.Descricao = string.Format("Cancelamento da Venda[{0:0}]", venda.Id);

            em.Save(operacao);

            // The cancellation document is saved right after the operation. Every reversal below
            // passes recebimentoVO.Operacao, which is this same operation.
            DocumentoCancelamentoRecebimentoVO recebimentoVO = new DocumentoCancelamentoRecebimentoVO();
            recebimentoVO.Operacao = operacao;

            em.Save(recebimentoVO);

            // The user's default treasury is read once, outside the loop. A null result only
            // matters when some cash movement has to be sent to the treasury route below.
            FinanceiroTesourariaVO preferenciaUsuario = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(em, venda.Empresa, usuario);

            // Each cash movement is offset with its Saldo negated. For example, a movement with
            // Saldo 150 produces an entry of -150.
            foreach (RegistradoraMovimentacaoEspecieVO registradoraMovimentacaoEspecieVO in registradoraMovimentacoes)
            {
                // The session returned for the movement's register is compared by Id with the
                // session the movement was recorded in.
                RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraMovimentacaoEspecieVO.RegistradoraAbertura.Registradora, null);

                // When the sessions match, the reversal is posted into that same register session.
                // Otherwise it goes to the user's default treasury.
                if (registradoraAbertura != null && registradoraAbertura.Id == registradoraMovimentacaoEspecieVO.RegistradoraAbertura.Id)
                {
                    RegistradoraMovimentacaoEspecieVO valor = RegistradoraBusiness.InserirMovimentacaoEspecie(em, venda.Empresa, usuario, recebimentoVO.Operacao, registradoraMovimentacaoEspecieVO.Pessoa, registradoraAbertura, registradoraMovimentacaoEspecieVO.Saldo * -1, 0, centroCustoGeralVO ?? registradoraMovimentacaoEspecieVO.CentroCusto, string.Format("Cancelamento da venda [{0}] ", venda.Id) + registradoraMovimentacaoEspecieVO.Observacao, registradoraMovimentacaoEspecieVO.NumeroDocumento, true, DateTime.Now, false, venda.Id);
                }
                else
                {
                    // This throws only on reaching a movement whose session no longer matches.
                    // Reversals saved in earlier iterations are left to the surrounding
                    // transaction.
                    if (preferenciaUsuario == null)
                    {
                        throw new Exception("Não é possível cancelar uma venda caso o usuário não tenha um tesouraria padrão.");
                    }

                    TesourariaMovimentacaoEspecieVO valor = TesourariaBusiness.InserirMovimentacaoEspecie(em, venda.Empresa, usuario, recebimentoVO.Operacao, registradoraMovimentacaoEspecieVO.Pessoa, preferenciaUsuario, registradoraMovimentacaoEspecieVO.Saldo * -1, centroCustoGeralVO ?? registradoraMovimentacaoEspecieVO.CentroCusto, string.Format("Cancelamento da venda [{0}] ", venda.Id) + registradoraMovimentacaoEspecieVO.Observacao, registradoraMovimentacaoEspecieVO.NumeroDocumento, true, DateTime.Now);
                }
            }

            // Document movements are offset only when their recorded session still matches the one
            // returned for the register. When it does not match, the loop creates no entry for
            // that movement.
            foreach (RegistradoraMovimentacaoDocumentoVO registradoraMovimentacaoDocumento in registradoraMovimentacoesDocumentos)
            {
                RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraMovimentacaoDocumento.RegistradoraAbertura.Registradora, null);

                if (registradoraAbertura != null && registradoraAbertura.Id == registradoraMovimentacaoDocumento.RegistradoraAbertura.Id)
                {
                    // The offsetting document movement is built by hand rather than through an
                    // insert helper. Date, time and user come from the moment of cancellation.
                    RegistradoraMovimentacaoDocumentoVO registradoraMovimentacao = new RegistradoraMovimentacaoDocumentoVO();

                    registradoraMovimentacao.Operacao = recebimentoVO.Operacao;
                    registradoraMovimentacao.Venda = venda.Id;

                    registradoraMovimentacao.Usuario = usuario;
                    registradoraMovimentacao.Data = DateTime.Now;
                    registradoraMovimentacao.Hora = DateTime.Now.TimeOfDay;
                    registradoraMovimentacao.DataHora = DateTime.Now;

                    registradoraMovimentacao.QtdParcelas = registradoraMovimentacaoDocumento.QtdParcelas;

                    registradoraMovimentacao.RegistradoraAbertura = registradoraAbertura;

                    registradoraMovimentacao.CentroCusto = centroCustoGeralVO ?? registradoraMovimentacaoDocumento.CentroCusto;
                    registradoraMovimentacao.Pessoa = registradoraMovimentacaoDocumento.Pessoa;

                    registradoraMovimentacao.NumeroDocumento = registradoraMovimentacaoDocumento.NumeroDocumento;
                    registradoraMovimentacao.Observacao = string.Format("Cancelamento da venda [{0}] ", venda.Id) + registradoraMovimentacaoDocumento.Observacao;

                    // The original credit is written as the new entry's debit, so the sides are
                    // swapped. For example, a document that credited 80 produces an entry debiting
                    // 80.
                    registradoraMovimentacao.Debito = registradoraMovimentacaoDocumento.Credito;

                    registradoraMovimentacao.Tipo = registradoraMovimentacaoDocumento.Tipo;

                    registradoraMovimentacao.Persisted = true;

                    em.Save(registradoraMovimentacao);
                }
            }

            #endregion

            #region Estorno tesouraria

            TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoVO = new TesourariaMovimentacaoEspecieVO();

            // The whole treasury movement entity is selected, since Pessoa, Tesouraria, Saldo,
            // CentroCusto, Observacao and NumeroDocumento are all copied below.
            IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacaoDocumentos = (IList<TesourariaMovimentacaoEspecieVO>)em.GetAllList(tesourariaMovimentacaoVO, ExpressionList.New(() => tesourariaMovimentacaoVO), DetachedCriteria.New(() => tesourariaMovimentacaoVO.Operacao.Id == venda.Operacao.Id, () => tesourariaMovimentacaoVO.Operacao.Empresa.Id == venda.Operacao.Empresa.Id));

            foreach (TesourariaMovimentacaoEspecieVO item in tesourariaMovimentacaoDocumentos)
            {
                // Each treasury reversal goes back into the same treasury as the original, with
                // Saldo negated.
                TesourariaMovimentacaoEspecieVO valor = TesourariaBusiness.InserirMovimentacaoEspecie(em, venda.Empresa, usuario, recebimentoVO.Operacao, item.Pessoa, item.Tesouraria, item.Saldo * -1, centroCustoGeralVO ?? item.CentroCusto, string.Format("Cancelamento da venda [{0}] ", venda.Id) + item.Observacao, item.NumeroDocumento, true, DateTime.Now);
            }

            #endregion

            #region Estorno contas banco

            ContaBancariaMovimentacaoEspecieVO contaBancariaMovimentacaoVO = new ContaBancariaMovimentacaoEspecieVO();

            // As with treasury, the full bank-account movement is loaded and each one is offset
            // into its own ContaBancaria with the Saldo negated.
            IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoDocumentos = (IList<ContaBancariaMovimentacaoEspecieVO>)em.GetAllList(contaBancariaMovimentacaoVO, ExpressionList.New(() => contaBancariaMovimentacaoVO), DetachedCriteria.New(() => contaBancariaMovimentacaoVO.Operacao.Id == venda.Operacao.Id, () => contaBancariaMovimentacaoVO.Operacao.Empresa.Id == venda.Operacao.Empresa.Id));

            foreach (ContaBancariaMovimentacaoEspecieVO item in contaBancariaMovimentacaoDocumentos)
            {
                ContaBancariaMovimentacaoEspecieVO valor = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, venda.Empresa, usuario, recebimentoVO.Operacao, item.Pessoa, item.ContaBancaria, item.Saldo * -1, centroCustoGeralVO ?? item.CentroCusto, string.Format("Cancelamento da venda [{0}] ", venda.Id) + item.Observacao, item.NumeroDocumento, true, DateTime.Now);
            }

            #endregion

            #region Estorno credito

            CreditoMovimentacaoVO creditoMovimentacaoVO = new CreditoMovimentacaoVO();

            // Credit movements of the sale's operation are re-posted under the cancellation
            // operation for the same person.
            IList<CreditoMovimentacaoVO> creditoMovimentacoes = (IList<CreditoMovimentacaoVO>)em.GetAllList(creditoMovimentacaoVO, ExpressionList.New(() => creditoMovimentacaoVO), DetachedCriteria.New(() => creditoMovimentacaoVO.Operacao.Id == venda.Operacao.Id, () => creditoMovimentacaoVO.Operacao.Empresa.Id == venda.Operacao.Empresa.Id));

            foreach (CreditoMovimentacaoVO creditoMovimentacao in creditoMovimentacoes)
            {
                // Unlike the loops above, the entry's Saldo is passed to the credit insert as it
                // stands, without multiplying by -1.
                var valor = CreditoBusiness.InserirMovimentacao(em, venda.Empresa, usuario, recebimentoVO.Operacao, creditoMovimentacao.Pessoa, creditoMovimentacao.Saldo, centroCustoGeralVO ?? creditoMovimentacao.CentroCusto, string.Format("Cancelamento da venda [{0}] ", venda.Id) + creditoMovimentacao.Observacao, creditoMovimentacao.NumeroDocumento, true, DateTime.Now, null);
            }

            #endregion
        }

        /// <summary>
        /// This overload opens its own entity manager and transaction, so all work done by
        /// Reabrir(em, …) commits together or not at all.
        /// </summary>
        public static AtendimentoVO Reabrir(UsuarioVO usuario, VendaVO venda)
        {
            AtendimentoVO atendimentonovo = null;

            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    atendimentonovo = Reabrir(em, usuario, venda);

                    em.CommitTransaction();
                }
                catch
                {
                    // Any exception rolls back everything done inside Reabrir. The bare throw then
                    // rethrows it with its original stack trace.
                    em.RollbackTransaction();
                    throw;
                }
            }

            // The new attendance is returned only after the commit succeeds. If anything fails,
            // the method throws instead.
            return atendimentonovo;
        }

        /// <summary>
        /// Callers that already hold a transaction use this overload, and the work joins their
        /// transaction.
        /// </summary>
        public static AtendimentoVO Reabrir(IEntityManager em, UsuarioVO usuario, VendaVO venda)
        {
            // The client view is built from the sale's attendance client and passed to the
            // duplication together with the original seller and attendance.
            ClienteVW clientevw = ClienteBusiness.GetClienteVW(venda.Atendimento.Cliente);

            // The attendance is duplicated before the sale is cancelled, so the copy is made while
            // the original sale has not yet been cancelled here.
            AtendimentoVO atendimentonovo = AtendimentoBusiness.DuplicarAtendimento(em, venda.Atendimento.Empresa, usuario, clientevw, venda.Atendimento.Vendedor, venda.Atendimento, true);

            // A sale that is already cancelled is not cancelled again; reopening it only produces
            // the duplicated attendance.
            if (venda.Estado != VendaEstadoEnum.Cancelada)
            {
                CancelarVenda(em, usuario, venda);
            }

            return atendimentonovo;
        }

        /// <summary>
        /// For a given attendance this is idempotent: repeated calls return the same sale once one
        /// exists for that attendance and company.
        /// </summary>
        private static VendaVO GerarVendaParcial(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento, RegistradoraAberturaVO registradoraAbertura = null)
        {
            VendaVO vendavo = new VendaVO();

            // The lookup loads only the sale Id, the client's person id and the operation id with
            // its company id. A sale returned here carries just those fields.
            VendaVO venda = em.GetEntityByCriteria(vendavo, ExpressionList.New(() => vendavo.Id, () => vendavo.Atendimento.Cliente.Pessoa.Id, () => vendavo.Operacao.Id, () => vendavo.Operacao.Empresa.Id), DetachedCriteria.New(() => vendavo.Atendimento.Id == atendimento.Id, () => vendavo.Atendimento.Empresa.Id == atendimento.Empresa.Id));

            if (venda != null)
            {
                return venda;
            }

            // A new sale starts as Concluida with the current date and time. The register session
            // is optional and stays null when no session is passed.
            venda = new VendaVO();
            venda.Atendimento = atendimento;
            venda.Empresa = atendimento.Empresa;
            venda.Operacao = OperacaoBusiness.GerarOperacao(atendimento.Empresa, usuario, true);
            venda.Operacao.Descricao = "Venda";
            venda.Estado = VendaEstadoEnum.Concluida;
            venda.DataHora = DateTime.Now;
            venda.Data = DateTime.Now.Date;
            venda.Hora = DateTime.Now.TimeOfDay;
            venda.RegistradoraAbertura = registradoraAbertura;

            // The operation is saved before the sale that references it.
            em.Save(venda.Operacao);
            em.Save(venda);

            // Expenses, profit and taxes are recalculated only when a new sale is created. The
            // early return above skips this for an existing sale.
            AtendimentoBusiness.CalcularDespesasLucroImpostos(em, atendimento);

            return venda;
        }
    }
}
