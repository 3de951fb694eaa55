/*
 * Cancels a supplier payment by undoing what it did. It reads every record linked to the payment
 * first: cash-register, treasury, bank-account and supplier-credit movements, plus the
 * installments the payment generated, refinanced or settled. Then it saves a new operation and a
 * cancellation document and cancels the generated and refinanced installments, which must still be
 * open. It reopens the settled installments, posts an opposite-sign counter-entry for each money
 * movement, and stamps the payment with the cancellation. The GetPagamentoDetalhes overloads wrap
 * an operation or create an entity manager, then delegate to the overload that takes an entity
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.CreditoFornecedor;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Generic;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public static partial class ContasPagarPagamentoBusiness
    {
 
		/// <summary>
		/// Returns the new cancellation operation. The movements are reversed by new negative
		/// entries, so the original movement records are not edited; only the installment and
		/// payment rows are changed in place.
		/// </summary>
		public static OperacaoVO CancelarPagamento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, DocumentoPagamentoVO pagamento)
		{
			try
			{
                #region Validação

                // Only the date part is compared, so a payment made at 23:59 yesterday is rejected
                // today even if it was one minute ago. The user preference check comes first and,
                // when it returns true, lifts the same-day rule entirely.
                if (!Preferencias.Usuario.Operacoes.Financeiro.PreferenciaUsuarioFinanceiroBusiness.IsCancelarRecebimentoOutraData(em, empresa, usuario) && pagamento.DataPagamento.Date != DateTime.Now.Date)
                {
                    throw new Exception("Apenas pagamentos do mesmo dia podem ser cancelados.");
                }
                #endregion
                #region Objetos Locais
                // This empty instance stays in place when the payment has no register movements,
                // and then the register loop below never runs. It is replaced only when a register
                // lookup succeeds.
                RegistradoraAberturaVO registradoraAbertura = new RegistradoraAberturaVO();
                #endregion
                #region Apoio
                DocumentoSituacaoVO situacaoCancelado = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Cancelado);
                DocumentoSituacaoVO situacaoAberto = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
                // All linked records are loaded before any write, so the lookups see the payment's
                // original state and not the changes this method makes.
                IList<RegistradoraMovimentacaoEspecieVO> registradoraMovimentacaoEspecie = GetRegistradoraMovimentacaoEspecie(em, pagamento);
                IList<TesourariaMovimentacaoEspecieVO> tesourariaMovimentacaoEspecie = GetTesourariaMovimentacaoEspecie(em, pagamento);
                IList<ContaBancariaMovimentacaoEspecieVO> contaBancariaMovimentacaoEspecie = GetContaBancariaMovimentacaoEspecie(em, pagamento);
                IList<CreditoFornecedorMovimentacaoVO> creditoFornecedorMovimentacao = GetCreditoMovimentacao(em, pagamento);
                DocumentoParcelaPagarVO parcelaRefaturadaGeradaPeloPagamentoVO = new DocumentoParcelaPagarVO();
                // Only the fields needed for the status check and for the error message are
                // loaded.
                IList<DocumentoParcelaPagarVO> parcelaRefaturadasGeradasPeloPagamento = GetParcelasRefaturadasGeradasPeloPagamento(em, pagamento, ExpressionList.New(
                    () => parcelaRefaturadaGeradaPeloPagamentoVO.Id,
                    () => parcelaRefaturadaGeradaPeloPagamentoVO.DataPagamento,
                    () => parcelaRefaturadaGeradaPeloPagamentoVO.ValorLiquidado,
                    () => parcelaRefaturadaGeradaPeloPagamentoVO.NumeroDocumento,
                    () => parcelaRefaturadaGeradaPeloPagamentoVO.Situacao.Id
                                ));
                DocumentoParcelaPagarVO parcelaGeradaPeloPagamentoVO = new DocumentoParcelaPagarVO();
                IList<DocumentoParcelaPagarVO> parcelasGeradasPeloPagamento = GetParcelasGeradasPeloPagamento(em, pagamento, ExpressionList.New(
                   () => parcelaGeradaPeloPagamentoVO.Id,
                   () => parcelaGeradaPeloPagamentoVO.DataPagamento,
                   () => parcelaGeradaPeloPagamentoVO.ValorLiquidado,
                   () => parcelaGeradaPeloPagamentoVO.NumeroDocumento,
                   () => parcelaGeradaPeloPagamentoVO.Situacao.Id
                               ));
                // Only Id and the total capital are loaded. Every field the reopen loop writes is
                // overwritten and saved by name, and the remaining amount is taken from the total
                // capital.
                DocumentoParcelaPagarVO parcelaEnvolvidaVO = new DocumentoParcelaPagarVO();
                // Only Id and the total capital are loaded, because every field the reopen loop
                // writes is overwritten and saved by name, and the remaining amount is taken from
                // the total capital.
                IList<DocumentoParcelaPagarVO> parcelasEnvolvidas = GetParcelasEnvolvidas(em, pagamento, ExpressionList.New(
                    () => parcelaEnvolvidaVO.Id,
                    () => parcelaEnvolvidaVO.ValorCapitalTotal
                                ));
                #endregion
                #region Processo
                #region Operacao
                // The operation is saved first so that the cancellation document and every
                // counter-entry can reference it.
                OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                operacao.Descricao = string.Format("Cancelamento do Pagamento[{0}]", pagamento.Operacao.Id);
                em.Save(operacao);
                #endregion
                #region Documento de Cancelamento do Pagamento
                DocumentoCancelamentoPagamentoVO cancelamento = new DocumentoCancelamentoPagamentoVO();
					cancelamento.Operacao = operacao;
                em.Save(cancelamento);
                #endregion
                #region Add Caixa

                // Only the first register movement is used to find the register. All register
                // counter-entries then go into that register's current opening, and none is found
                // when no register is open.
                if (registradoraMovimentacaoEspecie.Count > 0)
                {
                    // If the first movement has no opening or register, registradoraAbertura keeps
                    // its empty default and the register counter-entries are posted against it.
                    FinanceiroRegistradoraVO registradoraVO = registradoraMovimentacaoEspecie.FirstOrDefault()?.RegistradoraAbertura?.Registradora;
                    if (registradoraVO != null)
                    {
                        registradoraAbertura = Financeiro.Registradora.RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraVO);
                        if (registradoraAbertura == null)
                            throw new Exception("Não há registradora aberta para realizar o cancelamento deste pagamento.");
                    }
                }
                #endregion
                // When this preference returns a cost center, it replaces the original cost center
                // of every counter-entry below; when it returns null, each entry keeps its own.
                FinanceiroCentroCustoVO centroCustoCancelamentoGeral = Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoCancelamentoGeral(em, empresa);

                // An installment refinanced from this payment that is no longer open blocks the
                // cancellation. The exception is thrown inside the loop, after the operation, the
                // document and any earlier installments in this loop were already passed to
                // em.Save.
                foreach (DocumentoParcelaPagarVO parcelaRefaturada in parcelaRefaturadasGeradasPeloPagamento)
                {
                    // The status id is compared as a double, so the enum value is converted the
                    // same way before the check.
                    if (parcelaRefaturada.Situacao.Id == ConvertibleUtils.ToDouble(DocumentoSituacaoEnum.Aberto))
                    {
                        parcelaRefaturada.Situacao = situacaoCancelado;
                        parcelaRefaturada.DataCancelamento = DateTime.Now;
                        parcelaRefaturada.HoraCancelamento = DateTime.Now.TimeOfDay;
                        em.Save(parcelaRefaturada, () => parcelaRefaturada.Situacao, () => parcelaRefaturada.DataCancelamento, () => parcelaRefaturada.HoraCancelamento);
                    }
                    else
                    {
                        throw new Exception(
                            "Parcela '" + parcelaRefaturada.NumeroDocumento + "' (Valor Pago: " +
                            FormaterUtils.FormatDecimal(parcelaRefaturada.ValorLiquidado) + " - Data Pagamento: " +
                            FormaterUtils.FormatDate(parcelaRefaturada.DataPagamento) + ") refaturada já liquidada vinculada a este pagamento.");
                    }
                }

                // Same rule as the refinanced installments: every installment the payment
                // generated must still be open, and it is then marked cancelled with the current
                // date and time.
                foreach (DocumentoParcelaPagarVO parcela in parcelasGeradasPeloPagamento)
                {
                    if (parcela.Situacao.Id == ConvertibleUtils.ToDouble(DocumentoSituacaoEnum.Aberto))
                    {
                        parcela.Situacao = situacaoCancelado;
                        parcela.DataCancelamento = DateTime.Now;
                        parcela.HoraCancelamento = DateTime.Now.TimeOfDay;
                        em.Save(parcela, () => parcela.Situacao, () => parcela.DataCancelamento, () => parcela.HoraCancelamento);
                    }
                    else
                    {
                        throw new Exception(
                            "Parcela '" + parcela.NumeroDocumento + "' (Valor Pago: " +
                            FormaterUtils.FormatDecimal(parcela.ValorLiquidado) + " - Data Pagamento: " +
                            FormaterUtils.FormatDate(parcela.DataPagamento) + ") liquidada vinculada a este pagamento.");
                    }
                }

                // Each installment settled by the payment goes back to open and unpaid. For
                // example, capital 100 with 100 liquidated becomes remaining 100 and liquidated 0,
                // with the payment link, payment date and time cleared and the renegotiation flag
                // reset.
                foreach (DocumentoParcelaPagarVO parcela in parcelasEnvolvidas)
                {
                    parcela.DocumentoPagamento = null;
                    parcela.DataPagamento = null;
                    parcela.HoraPagamento = null;
                    parcela.Situacao = situacaoAberto;
                    parcela.ValorRestante = parcela.ValorCapitalTotal;
                    parcela.ValorLiquidado = decimal.Zero;
                    parcela.IsRenegociacao = false;
                    em.Save(parcela, () => parcela.DocumentoPagamento, () => parcela.DataPagamento, () => parcela.HoraPagamento, () => parcela.Situacao, () => parcela.ValorRestante, () => parcela.ValorLiquidado, () => parcela.IsRenegociacao);
                }

                // Each original movement gets a counter-entry with its balance negated: a balance
                // of 50 is posted as -50. In the description, {1} is the cancellation operation id
                // and {0} is the original payment's operation id, followed by the original
                // observation.
                foreach (RegistradoraMovimentacaoEspecieVO reg in registradoraMovimentacaoEspecie)
                {
                    FinanceiroCentroCustoVO centroCusto = centroCustoCancelamentoGeral ?? reg.CentroCusto;
                    RegistradoraMovimentacaoEspecieVO registro = Financeiro.Registradora.RegistradoraBusiness.InserirMovimentacaoEspecie(
                        em, empresa, usuario, cancelamento.Operacao, reg.Pessoa
                        , registradoraAbertura, reg.Saldo * -1, decimal.Zero, centroCusto, string.Format("Cancelamento código [{1}] do pagamento [{0}] ", pagamento.Operacao.Id, cancelamento.Operacao.Id) + reg.Observacao, reg.NumeroDocumento,
                        true, DateTime.Now
                        );
                    // The cost-center allocation of the new entry is generated as the counterpart
                    // of the original movement's allocation.
                    CentroCustoRateioBusiness.GerarRateioRegistroFinanceiroContraPartida(em, usuario, reg, registro);
                }

                // Treasury entries go back to the same treasury as the original movement; unlike
                // the register case, no open-period lookup is done here.
                foreach (TesourariaMovimentacaoEspecieVO tes in tesourariaMovimentacaoEspecie)
                {
                    FinanceiroCentroCustoVO centroCusto = centroCustoCancelamentoGeral ?? tes.CentroCusto;
                    TesourariaMovimentacaoEspecieVO registro = Financeiro.Tesouraria.TesourariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, cancelamento.Operacao, tes.Pessoa, tes.Tesouraria, tes.Saldo * -1, centroCusto, string.Format("Cancelamento código [{1}] do pagamento [{0}] ", pagamento.Operacao.Id, cancelamento.Operacao.Id) + tes.Observacao, tes.NumeroDocumento, true, DateTime.Now);
                    CentroCustoRateioBusiness.GerarRateioRegistroFinanceiroContraPartida(em, usuario, tes, registro);
                }

                // Bank-account entries are reversed into the account recorded on each original
                // movement.
                foreach (ContaBancariaMovimentacaoEspecieVO cb in contaBancariaMovimentacaoEspecie)
                {
                    FinanceiroCentroCustoVO centroCusto = centroCustoCancelamentoGeral ?? cb.CentroCusto;
                    ContaBancariaMovimentacaoEspecieVO registro = Financeiro.ContaBancaria.ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, cancelamento.Operacao, cb.Pessoa, cb.ContaBancaria, cb.Saldo * -1, centroCusto, string.Format("Cancelamento código [{1}] do pagamento [{0}] ", pagamento.Operacao.Id, cancelamento.Operacao.Id) + cb.Observacao, cb.NumeroDocumento, true, DateTime.Now);
                    CentroCustoRateioBusiness.GerarRateioRegistroFinanceiroContraPartida(em, usuario, cb, registro);
                }

                // Supplier-credit movements have no account or register argument; the reversal is
                // tied only to the person and the negated balance.
                foreach (CreditoFornecedorMovimentacaoVO cf in creditoFornecedorMovimentacao)
                {
                    FinanceiroCentroCustoVO centroCusto = centroCustoCancelamentoGeral ?? cf.CentroCusto;
                    CreditoFornecedorMovimentacaoVO registro = Financeiro.CreditoFornecedor.CreditoFornecedorBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, cancelamento.Operacao, cf.Pessoa, cf.Saldo * -1, centroCusto, string.Format("Cancelamento código [{1}] do pagamento [{0}] ", pagamento.Operacao.Id, cancelamento.Operacao.Id) + cf.Observacao, cf.NumeroDocumento, true, DateTime.Now);
                    CentroCustoRateioBusiness.GerarRateioRegistroFinanceiroContraPartida(em, usuario, cf, registro);
                }

                // No status is set on the payment; the cancellation is recorded through the link
                // to the cancellation document, the user and the date and time. The whole entity
                // is saved, not only these fields.
                pagamento.OperacaoCancelamentoPagamento = cancelamento;
                pagamento.UsuarioCancelamento = usuario;
                pagamento.DataCancelamento = DateTime.Now;
                pagamento.HoraCancelamento = DateTime.Now.TimeOfDay;
                em.Save(pagamento);
                #endregion
                #region Retorno
                return cancelamento.Operacao;
				#endregion
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Builds a payment object with only the operation set, so the detail lookup can find the
		/// payment by operation.
		/// </summary>
		public static Dictionary<string, List<DetalhePagamento>> GetPagamentoDetalhes(OperacaoVO operacao)
		{
			DocumentoPagamentoVO pagamentoVO = new DocumentoPagamentoVO
			{
				Operacao = operacao
			};
			return GetPagamentoDetalhes(pagamentoVO);
		}
		public static Dictionary<string, List<DetalhePagamento>> GetPagamentoDetalhes(DocumentoPagamentoVO pagamento)
		{
			// A new entity manager is created for this call and disposed as soon as the delegated
			// lookup returns.
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
			{
				return GetPagamentoDetalhes(em, pagamento);
			}
		}
	}
}
