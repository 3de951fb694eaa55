/*
 * Sums what has already been posted for an atendimento across eight payment types, separately for
 * products and services, and records single-installment cash, credit and voucher billings. Each
 * GerarFaturamento method has two overloads: a wrapper that opens its own entity manager and
 * transaction, and one that works inside a transaction the caller already holds. The inner
 * overloads fill an AtendimentoFaturamentoVO, pass it to FormaPagamentoBusiness.SetValorRateio and
 * save it. They then build one AtendimentoFaturamentoParcelaVO pointing at that header, pass it to
 * SerValorRateioParcela, date it and save it.
 */
using System;
using System.Collections.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using Veltatec.Data;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Sistema;

namespace PelnoDex.Business.Operacoes.Atendimento
{
	public static partial class AtendimentoFaturamentoBusiness
	{
		#region GetTotalLancado

			#region Produto
				/// <summary>
				/// Adds eight per-type totals (dinheiro, duplicata, cheque, boleto, cartão,
				/// crédito, vale, pix), each read through the caller's entity manager. isConfirmado
				/// and isGerado go unchanged to every helper, so a null filter means whatever each
				/// helper does with null.
				/// </summary>
				public static decimal GetTotalLancadoProduto(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
				{
					decimal totalLancadoDinheiro = GetTotalLancadoDinheiroProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoDuplicata = GetTotalLancadoDuplicataProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoCheque = GetTotalLancadoChequeProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoBoleto = GetTotalLancadoBoletoProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoCartao = GetTotalLancadoCartaoProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoCredito = GetTotalLancadoCreditoProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoVale = GetTotalLancadoValeProduto(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoPix = GetTotalLancadoPixProduto(em, atendimento, isConfirmado, isGerado);
					
					// Example: 50 in dinheiro, 30 in pix and zero elsewhere gives 80. An amount of
					// a type none of these eight helpers reads adds nothing here.
					decimal totalLancado = totalLancadoDinheiro + totalLancadoDuplicata + totalLancadoCheque + totalLancadoBoleto + 
											totalLancadoCartao + totalLancadoCredito + totalLancadoVale + totalLancadoPix;
					
					return totalLancado;
				}
			#endregion

			#region Servico
				/// <summary>
				/// Same eight-type sum for services, but it calls helper overloads that take no
				/// entity manager.
				/// </summary>
				public static decimal GetTotalLancadoServico(AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
				{
					decimal totalLancadoDinheiro = GetTotalLancadoDinheiroServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoDuplicata = GetTotalLancadoDuplicataServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoCheque = GetTotalLancadoChequeServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoBoleto =GetTotalLancadoBoletoServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoCartao =GetTotalLancadoCartaoServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoCredito = GetTotalLancadoCreditoServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoVale = GetTotalLancadoValeServico(atendimento, isConfirmado, isGerado);
					decimal totalLancadoPix = GetTotalLancadoPixServico(atendimento, isConfirmado, isGerado);

                    decimal totalLancado = totalLancadoDinheiro + totalLancadoDuplicata + totalLancadoCheque + totalLancadoBoleto +
											totalLancadoCartao + totalLancadoCredito + totalLancadoVale + totalLancadoPix;
					
					return totalLancado;
				}

				/// <summary>
				/// Service sum with every helper given the caller's entity manager, so the amounts
				/// are read in that manager's context and transaction.
				/// </summary>
				public static decimal GetTotalLancadoServico(IEntityManager em, AtendimentoVO atendimento, bool? isConfirmado = null, bool? isGerado = null)
				{
					decimal totalLancadoDinheiro = GetTotalLancadoDinheiroServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoDuplicata = GetTotalLancadoDuplicataServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoCheque = GetTotalLancadoChequeServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoBoleto =GetTotalLancadoBoletoServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoCartao =GetTotalLancadoCartaoServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoCredito = GetTotalLancadoCreditoServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoVale = GetTotalLancadoValeServico(em, atendimento, isConfirmado, isGerado);
					decimal totalLancadoPix = GetTotalLancadoPixServico(em, atendimento, isConfirmado, isGerado);

                    decimal totalLancado = totalLancadoDinheiro + totalLancadoDuplicata + totalLancadoCheque + totalLancadoBoleto +
											totalLancadoCartao + totalLancadoCredito + totalLancadoVale + totalLancadoPix;
					
					return totalLancado;
				}
			#endregion
		#endregion


		#region GerarFaturamentoDinheiro
			/// <summary>
			/// Standalone entry point: the whole cash billing is committed as one unit, or nothing
			/// is kept.
			/// </summary>
			public static void GerarFaturamentoDinheiro(AtendimentoVO atendimento, decimal valorPago, decimal valorFatura, bool isConfirmado = true, bool isTroco = false)
			{
				using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						// Both saves in the inner overload run inside this transaction, so the
						// header and its installment commit together.
						em.BeginTransaction();

						GerarFaturamentoDinheiro(em, atendimento, valorPago, valorFatura, isConfirmado, isTroco);

						em.CommitTransaction();
					}
					catch
					{
						// Any exception undoes both saves. The bare throw then rethrows it with
						// its original stack. The using block disposes the manager either way.
						em.RollbackTransaction();
						throw;
					}
				}
			}

			/// <summary>
			/// Works in the caller's transaction and never commits. The caller must commit or roll
			/// back.
			/// </summary>
			public static void GerarFaturamentoDinheiro(IEntityManager em, AtendimentoVO atendimento, decimal valorPago, decimal valorFatura, bool isConfirmado = true, bool isTroco = false)
			{
				AtendimentoFaturamentoVO fatAtendimento = new AtendimentoFaturamentoVO();
				fatAtendimento.Atendimento = atendimento;
				// Cash always uses the à vista payment form, in a single installment.
				fatAtendimento.FormaPagamento = FormaPagamentoBusiness.GetFormaAvista();
				fatAtendimento.QtdParcelas = 1;
				fatAtendimento.Tipo = FaturamentoTipoEnum.Dinheiro;
				fatAtendimento.ValorPago = valorPago;
				fatAtendimento.ValorFatura = valorFatura;
				
				// Change is recorded only on overpayment. For example, paid 100 on a bill of 80
				// gives ValorTroco 20. When paid is 80 or less, ValorTroco is left at whatever the
				// new object already holds.
				if (valorPago > valorFatura)
				{
					fatAtendimento.ValorTroco = (valorPago - valorFatura);
				}
				// Called after ValorPago, ValorFatura and ValorTroco are assigned, so the rateio
				// helper sees the final amounts.
				FormaPagamentoBusiness.SetValorRateio(em, fatAtendimento);

				fatAtendimento.IsConfirmado = isConfirmado;
							
				// The flag simply mirrors the isTroco argument.
				if (isTroco)
				{
					fatAtendimento.IsTroco = true;
				}
				else
				{
					fatAtendimento.IsTroco = false;
				}

				// The header is saved before the installment is built, and the installment then
				// references this same object.
				em.Save(fatAtendimento);


				AtendimentoFaturamentoParcelaVO fatAtendimentoParcela = new AtendimentoFaturamentoParcelaVO();

				fatAtendimentoParcela.AtendimentoFaturamento = fatAtendimento;
				// The installment holds the amount paid, not the bill amount. With 100 paid on 80,
				// it holds 100, while the header shows 20 as change.
				fatAtendimentoParcela.Valor = valorPago;

				List<AtendimentoFaturamentoParcelaVO> fatAtendimentoParcelas = new List<AtendimentoFaturamentoParcelaVO>();
				fatAtendimentoParcelas.Add(fatAtendimentoParcela);

				// The rateio helper takes a list even though a single installment is ever built
				// here.
				FormaPagamentoBusiness.SerValorRateioParcela(em, fatAtendimentoParcelas);

				// The dates are assigned after the rateio helper runs, so the installment is
				// issued and due at once. DateTime.Now is read twice, so the two values may differ
				// slightly.
				fatAtendimentoParcela.Emissao = DateTime.Now;
				fatAtendimentoParcela.Vencimento = DateTime.Now;
				fatAtendimentoParcela.Tipo = FaturamentoTipoEnum.Dinheiro;

				em.Save(fatAtendimentoParcela);
			}
		#endregion

		#region GerarFaturamentoCredito
			/// <summary>
			/// Wrapper for credit billing, with the same commit-or-rollback handling as the cash
			/// wrapper.
			/// </summary>
			public static void GerarFaturamentoCredito(AtendimentoVO atendimento, decimal valorPago, decimal valorFatura, bool isConfirmado = true, bool isTroco = false)
			{
				using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();
						
						GerarFaturamentoCredito(em, atendimento, valorPago, valorFatura, isConfirmado, isTroco);
						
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
			/// Same steps as the cash version, but with the credit payment form and type Credito.
			/// </summary>
			public static void GerarFaturamentoCredito(IEntityManager em, AtendimentoVO atendimento, decimal valorPago, decimal valorFatura, bool isConfirmado = true, bool isTroco = false)
			{
				AtendimentoFaturamentoVO fatAtendimento = new AtendimentoFaturamentoVO();
				fatAtendimento.Atendimento = atendimento;
				fatAtendimento.FormaPagamento = FormaPagamentoBusiness.GetFormaCredito();
				
				// The credit form may be missing. The check stops here before any save, so nothing
				// is written for this billing.
				if (fatAtendimento.FormaPagamento == null)
				{
					throw new Exception("Não há nenhuma forma de pagamento de crédito cadastrada");
				}

				fatAtendimento.QtdParcelas = 1;
				fatAtendimento.Tipo = FaturamentoTipoEnum.Credito;
				fatAtendimento.ValorPago = valorPago;
				fatAtendimento.ValorFatura = valorFatura;
				
				// Change uses the same rule. For example, 50 paid on 40 records 10, and 40 paid on
				// 40 records none.
				if (valorPago > valorFatura)
				{
					fatAtendimento.ValorTroco = (valorPago - valorFatura);
				}

				FormaPagamentoBusiness.SetValorRateio(em, fatAtendimento);

				fatAtendimento.IsConfirmado = isConfirmado;
							
				if (isTroco)
				{
					fatAtendimento.IsTroco = true;
				}
				else
				{
					fatAtendimento.IsTroco = false;
				}

				em.Save(fatAtendimento);


				AtendimentoFaturamentoParcelaVO fatAtendimentoParcela = new AtendimentoFaturamentoParcelaVO();

				fatAtendimentoParcela.AtendimentoFaturamento = fatAtendimento;
				// As with cash, the single installment holds valorPago.
				fatAtendimentoParcela.Valor = valorPago;

				List<AtendimentoFaturamentoParcelaVO> fatAtendimentoParcelas = new List<AtendimentoFaturamentoParcelaVO>();
				fatAtendimentoParcelas.Add(fatAtendimentoParcela);

				FormaPagamentoBusiness.SerValorRateioParcela(em, fatAtendimentoParcelas);

				fatAtendimentoParcela.Emissao = DateTime.Now;
				fatAtendimentoParcela.Vencimento = DateTime.Now;
				// The installment type matches the header type Credito.
				fatAtendimentoParcela.Tipo = FaturamentoTipoEnum.Credito;

				em.Save(fatAtendimentoParcela);
			}
		#endregion

		#region GerarFaturamentoVale
			/// <summary>
			/// Wrapper for voucher billing, with one transaction around both saves and rollback
			/// plus rethrow on failure.
			/// </summary>
			public static void GerarFaturamentoVale(AtendimentoVO atendimento, decimal valorPago, decimal valorFatura, bool isConfirmado = true, bool isTroco = false)
			{
				using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();
						
						GerarFaturamentoVale(em, atendimento, valorPago, valorFatura, isConfirmado, isTroco);
						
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
			/// Same steps as the credit version, using the vale payment form and type Vale.
			/// </summary>
			public static void GerarFaturamentoVale(IEntityManager em, AtendimentoVO atendimento, decimal valorPago, 
													decimal valorFatura, bool isConfirmado = true, bool isTroco = false)
			{
				AtendimentoFaturamentoVO fatAtendimento = new AtendimentoFaturamentoVO();
				fatAtendimento.Atendimento = atendimento;
				fatAtendimento.FormaPagamento = FormaPagamentoBusiness.GetFormaVale();
				
				// With no vale form registered, this throws before the header or installment is
				// saved.
				if (fatAtendimento.FormaPagamento == null)
				{
					throw new Exception("Não há nenhuma forma de pagamento de vale cadastrada");
				}

				fatAtendimento.QtdParcelas = 1;
				fatAtendimento.Tipo = FaturamentoTipoEnum.Vale;
				fatAtendimento.ValorPago = valorPago;
				fatAtendimento.ValorFatura = valorFatura;
				
				if (valorPago > valorFatura)
				{
					fatAtendimento.ValorTroco = (valorPago - valorFatura);
				}
				// As in the other two methods, the rateio helper runs once the paid, billed and
				// change amounts are in place.
				FormaPagamentoBusiness.SetValorRateio(em, fatAtendimento);

				fatAtendimento.IsConfirmado = isConfirmado;
							
				if (isTroco)
				{
					fatAtendimento.IsTroco = true;
				}
				else
				{
					fatAtendimento.IsTroco = false;
				}

				em.Save(fatAtendimento);

				AtendimentoFaturamentoParcelaVO fatAtendimentoParcela = new AtendimentoFaturamentoParcelaVO();

				fatAtendimentoParcela.AtendimentoFaturamento = fatAtendimento;
				// The voucher installment holds the full amount paid, whether or not change was
				// recorded.
				fatAtendimentoParcela.Valor = valorPago;

				List<AtendimentoFaturamentoParcelaVO> fatAtendimentoParcelas = new List<AtendimentoFaturamentoParcelaVO>();
				fatAtendimentoParcelas.Add(fatAtendimentoParcela);

				FormaPagamentoBusiness.SerValorRateioParcela(em, fatAtendimentoParcelas);

				fatAtendimentoParcela.Emissao = DateTime.Now;
				fatAtendimentoParcela.Vencimento = DateTime.Now;
				// The type is set after the rateio helper runs, alongside the dates, and matches
				// the header's Vale type.
				fatAtendimentoParcela.Tipo = FaturamentoTipoEnum.Vale;

				em.Save(fatAtendimentoParcela);
			}
		#endregion
	}
}
