/*
 * Opens and closes a sale at the point of sale. IniciarVenda checks its arguments, loads the
 * default customer, the operator and the open register session, then saves the OperacaoVO and the
 * new VendaVO in one transaction, taking NumCOO from the operation's Id. FinalizarVenda must be
 * called with a sale whose items and payments are already saved. It recomputes totals, spreads any
 * sale-level discount, surcharge and freight over the item rows, and settles fuel dispensing and
 * gourmet or delivery records. It then checks that payments cover ValorTotal, posts register
 * movements and saves the final state. The overload without an entity manager wraps that work in
 * its own transaction; the other relies on the caller's.
 */
using System;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.NFe.Util;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;

namespace PelnoDex.PDV.Business.Operacoes.Venda
{
    public static partial class VendaBusiness
    {
        /// <summary>
        /// Lookups use a read-only entity manager that is closed before any write begins. All
        /// inserts then share a second manager and a single transaction, so a failure leaves
        /// neither the operation nor the sale saved.
        /// </summary>
        public static VendaVO IniciarVenda(IniciarVendaBusinessArgs args)
        {
            // Validações

            if (string.IsNullOrEmpty(args.NumSerie))
            {
                // Validation runs before any database access, so a bad argument costs no lookup.
                throw new InvalidOperationException("Número de Série inválido.");
            }

            if (string.IsNullOrEmpty(args.Modelo))
            {
                throw new InvalidOperationException("Modelo inválido.");
            }

            if (string.IsNullOrEmpty(args.Modelo))
            {
                throw new InvalidOperationException("Modelo inválido.");
            }

            if (string.IsNullOrEmpty(args.Serie))
            {
                throw new InvalidOperationException("Série inválida.");
            }

            ClienteVO cliente;
            OperadorVO operador;
            VendedorVO vendedor;
            AtendimentoTempVW atendimentoOuPreVenda;
            FinanceiroRegistradoraAberturaVO abertura;

            using (IEntityManager em01 = EntityManagerHelper.CreateEntityManager<PdvEntity>())
            {
                cliente = new ClienteVO();
                // The placeholder instance gives the field-selector lambdas a typed target, and
                // the list limits the load to NomeRazao and CpfCnpj. The reassignment replaces the
                // placeholder with the result, which is null when the id is not found.
                cliente = ClienteBusiness.GetClienteVOById(args.ClienteConsumidorId, new List<Expression<Func<object>>>() { () => cliente.NomeRazao, () => cliente.CpfCnpj });

                if (cliente == null)
                {
                    throw new InvalidOperationException(string.Format("Cliente consumidor padrão '{0}' inválido.", args.ClienteConsumidorId));
                }

                // The operator must carry both a Registradora and a Vendedor; the checks below
                // reject the sale before anything is written.
                operador = VendedorBusiness.GetOperadorById(em01, args.OperadorId);

                if (operador == null)
                {
                    throw new InvalidOperationException(string.Format("Operador '{0}' inválido.", args.OperadorId));
                }

                if (operador.Registradora == null)
                {
                    throw new InvalidOperationException(string.Format("Registradora do operador '{0}' inválida.", args.OperadorId));
                }

                if (operador.Vendedor == null)
                {
                    throw new InvalidOperationException(string.Format("Vendedor do operador '{0}' inválido.", args.OperadorId));
                }

                // A seller passed in args takes precedence; otherwise the operator's own seller is
                // used.
                vendedor = args.Vendedor ?? operador.Vendedor;

                abertura = new FinanceiroRegistradoraAberturaVO();
                // Only the Id of the unclosed opening is loaded. The result is not checked for
                // null and is stored on the sale exactly as returned.
                abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em01, operador, new List<Expression<Func<object>>>() { () => abertura.Id });
            }

            // Every value copied from the attendance or pre-sale uses null-propagation. A plain
            // sale with no attendance gets null ids, null texts and a freight of 0, and its type
            // comes from MapVendaTipoFromAtendimento(null).
            atendimentoOuPreVenda = args.AtendimentoOuPreVenda;

            double? preVendaId = atendimentoOuPreVenda?.Id;
            double? davId = atendimentoOuPreVenda?.DavId;
            double? comandaId = atendimentoOuPreVenda?.Comanda?.Id;
            string comprador = atendimentoOuPreVenda?.Comprador;
            string preVendaObs = atendimentoOuPreVenda?.Observacoes?.TrimStart();
            VendaTipoEnum tipo = MapVendaTipoFromAtendimento(atendimentoOuPreVenda);
            decimal freteValor = atendimentoOuPreVenda?.FreteValor ?? 0;

            VendaVO venda;
            using (IEntityManager em02 = EntityManagerHelper.CreateEntityManager<PdvEntity>())
            {
                try
                {
                    em02.BeginTransaction();

                    //Gerar Operacao que será usada para a venda

                    OperacaoVO operacao = OperacaoBusiness.GerarOperacao(operador, "Venda");
                    // The operation is saved first so that its generated Id exists and can become
                    // the sale's NumCOO.
                    em02.Save(operacao);

                    venda = new VendaVO();
                    venda.NumCOO = operacao.Id.ToInteger();
                    venda.NumeroSerie = args.NumSerie;
                    venda.Tipo = tipo;
                    venda.PreVendaId = preVendaId;
                    venda.DavId = davId;
                    venda.ComandaId = comandaId;
                    venda.Comprador = comprador;
                    venda.PreVendaObservacoes = preVendaObs;
                    venda.PontoVendaId = args.PontoVendaId;
                    venda.CanalVendaId = args.CanalVendaId;
                    venda.ScanntechCaixaId = args.ScanntechCaixaId;

                    venda.FreteValor = freteValor;

                    venda.Operador = operador;
                    venda.Vendedor = vendedor;
                    venda.Cliente = cliente;
                    venda.Registradora = operador.Registradora;
                    venda.DataHora = DateTime.Now;
                    venda.DataMovimento = args.DataMovimento;
                    venda.Md5ArquivoListaAutenticados = args.Md5ArquivoListaAutenticados;
                    venda.ModeloInicial = args.Modelo;
                    venda.Modelo = args.Modelo;
                    venda.Serie = args.Serie;
                    venda.Estado = VendaEstadoEnum.Aberta;
                    // Only modelos other than "55" and "65", with a serial that does not contain
                    // "NF", count as cupom fiscal. For example, Modelo "X" with NumSerie "ABC1"
                    // gives true, while NumSerie "ABCNF1" gives false. This flag later decides
                    // whether FinalizarVenda applies the dynamic per-item discount.
                    venda.IsCupomFiscal = args.Modelo != "55" && args.Modelo != "65" && !args.NumSerie.Contains("NF");
                    venda.RegistradoraAbertura = abertura;
                    venda.Operacao = operacao;

                    // The explicit field list controls which columns this insert writes.
                    // Observacoes is left out because it is computed from the saved sale in the
                    // next step.
                    em02.Save(venda, new List<Expression<Func<object>>>()
                    {
                        () => venda.NumCOO,
                        () => venda.NumeroSerie,
                        () => venda.Tipo,
                        () => venda.PreVendaId,
                        () => venda.DavId,
                        () => venda.ComandaId,
                        () => venda.Comprador,
                        () => venda.PreVendaObservacoes,
                        () => venda.PontoVendaId,
                        () => venda.CanalVendaId,
                        () => venda.ScanntechCaixaId,
                        () => venda.FreteValor,
                        () => venda.Operador,
                        () => venda.Vendedor,
                        () => venda.Cliente,
                        () => venda.Registradora,
                        () => venda.DataHora,
                        () => venda.DataMovimento,
                        () => venda.Md5ArquivoListaAutenticados,
                        () => venda.ModeloInicial,
                        () => venda.Modelo,
                        () => venda.Serie,
                        () => venda.Estado,
                        () => venda.IsCupomFiscal,
                        () => venda.RegistradoraAbertura,
                        () => venda.Operacao
                    });

                    //Planilha 13.
                    venda.Observacoes = FormatVendaModelo(venda, args.Modelo);

                    // A second save writes only Observacoes, after FormatVendaModelo has produced
                    // it from the sale as saved.
                    em02.Save(venda, new List<Expression<Func<object>>>() { () => venda.Observacoes });

                    // Alterar a Nota em orderm Venda x Descrição
                    operacao.Descricao = string.Format("Venda {0} - Regisgradora {1} ({2})", venda.Id, operador.Registradora.Id, operador.Registradora.DefaultText);
                    operacao.VendaOrigemId = venda.Id;
                    // The operation's description and VendaOrigemId need venda.Id, which only
                    // exists after the first save of the sale. That is why the operation is
                    // updated last.
                    em02.Save(operacao, new List<Expression<Func<object>>>()
                    {
                        ()=> operacao.Descricao,
                        ()=> operacao.VendaOrigemId
                    });

                    em02.CommitTransaction();
                }
                catch
                {
                    em02.RollbackTransaction();
                    // A bare throw rethrows the original exception with its stack trace after the
                    // rollback.
                    throw;
                }
            }

            return venda;
        }

        /// <summary>
        /// Owns the transaction for a standalone close. Any exception, including the underpaid-sale
        /// check, rolls back every item, freight, fuel and sale update made by the inner overload.
        /// </summary>
        public static void FinalizarVenda(VendaVO venda, VendaEstadoEnum estado = VendaEstadoEnum.Fechada)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager<PdvEntity>())
            {
                try
                {
                    em.BeginTransaction();

                    FinalizarVenda(em, venda, estado);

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
        /// Does no transaction handling of its own. Every save and delete goes through em, so the
        /// caller decides whether the work commits. The order of steps matters: item prices and
        /// taxes are settled first, then the discount or surcharge spread, then the freight spread,
        /// which uses the spread discount as part of its base.
        /// </summary>
        public static void FinalizarVenda(IEntityManager em, VendaVO venda, VendaEstadoEnum estado = VendaEstadoEnum.Fechada)
        {
            // Desconto Dinâmico por Item
            if (!venda.IsCupomFiscal)
            {
                // The dynamic per-item discount runs only for sales that are not cupom fiscal.
                GerarAplicarDescontoDinamicoVendaItem(venda);
            }

            CalcularAplicarPrecoUnitarioTributavel(em, venda);

            decimal vendaValorTotalBruto = GetValorTotalBruto(em, venda);

            decimal vendaDescontoValorTotalProdutos = GetDescontoValorTotalItens(em, venda);
            decimal vendaDescontoPercentualTotalProdutos = FinancialsUtils.GetPercentualValue(vendaValorTotalBruto, vendaDescontoValorTotalProdutos, 3);
            decimal vendaAcrescimoValorTotalProdutos = GetAcrescimoValorTotalItens(em, venda);
            decimal vendaAcrescimoPercentualTotalProdutos = FinancialsUtils.GetPercentualValue(vendaValorTotalBruto, vendaAcrescimoValorTotalProdutos, 3);

            // The product-level discount value is rounded to 2 places and both percentages to 3,
            // while AcrescimoValorProdutos is stored unrounded.
            venda.DescontoValorProdutos = MathUtils.Round(vendaDescontoValorTotalProdutos, 2);
            venda.DescontoPercentualProdutos = MathUtils.Round(vendaDescontoPercentualTotalProdutos, 3);
            venda.AcrescimoValorProdutos = vendaAcrescimoValorTotalProdutos;
            venda.AcrescimoPercentualProdutos = MathUtils.Round(vendaAcrescimoPercentualTotalProdutos, 3);

            //// Verificar a diferença entre o ValorTotal realmente dos produtos, considerar o Desconto ou Acréscimo total no ValorTotal
            decimal vendaValorTotalProdutos = MathUtils.Round(venda.ValorTotal - venda.AcrescimoValor + venda.DescontoValor, 2);
            decimal diferencaTotalDevidoArredondamento = venda.ValorTotal - vendaValorTotalProdutos;

            if (diferencaTotalDevidoArredondamento < 0)
            {
                venda.DescontoValor = Math.Abs(diferencaTotalDevidoArredondamento);
                venda.DescontoPercentual = FinancialsUtils.GetPercentualValue(vendaValorTotalProdutos, venda.DescontoValor, 3);
                venda.AcrescimoValor = 0;
                venda.AcrescimoPercentual = 0;
            }
            else if (diferencaTotalDevidoArredondamento > 0)
            {
                venda.DescontoValor = 0;
                venda.DescontoPercentual = 0;
                venda.AcrescimoValor = diferencaTotalDevidoArredondamento;
                venda.AcrescimoPercentual = FinancialsUtils.GetPercentualValue(vendaValorTotalProdutos, venda.AcrescimoValor, 3);
            }

            //// Distribuir o desconto ou acréscimo total aos Itens de de forma igualitaria - rateio
            if (venda.DescontoPercentual > 0 || venda.AcrescimoPercentual > 0)
            {
                VendaItemVO vendaItem = new VendaItemVO();

                // For a discount, only items that are not cancelled, allow a sale discount, have
                // no active promotion and use the normal price type take a share. For a surcharge,
                // every item that is not cancelled does. Items load in ascending PrecoTotal order,
                // so the largest item comes last and absorbs the rounding remainder.
                var vendaItens = venda.DescontoPercentual > 0
                    ? em.GetAllList<VendaItemVO>(vendaItem, OrderBy.New(() => vendaItem.PrecoTotal),
                        GetVendaItemImpostoExpressionList(vendaItem),
                        DetachedCriteria.New<VendaItemVO>(() => vendaItem.Venda.Id == venda.Id,
                            () => vendaItem.Cancelado == false,
                            () => vendaItem.IsPermiteDescontoNaVenda == true,
                            () => vendaItem.IsPromocaoAtiva == false,
                            () => vendaItem.TipoPreco == TipoPrecoEnum.Normal))
                    : em.GetAllList<VendaItemVO>(vendaItem, OrderBy.New(() => vendaItem.PrecoTotal),
                        GetVendaItemImpostoExpressionList(vendaItem),
                        DetachedCriteria.New<VendaItemVO>(() => vendaItem.Venda.Id == venda.Id,
                            () => vendaItem.Cancelado == false));

                if (vendaItens.Count == 0)
                {
                    // If a discount exists but no item qualifies, the close fails rather than
                    // leaving the discount unassigned.
                    throw new InvalidOperationException("Não foi possível aplicar desconto ou acrécimo na venda.");
                }

                decimal vendaDescontoValorRateioVendaItem = 0;
                decimal vendaAcrescimoValorRateioVendaItem = 0;

                decimal vendaItemTotalProdutos = vendaItens.Sum(x => x.PrecoTotal);
                // One percentage per kind is computed over the eligible items' summed PrecoTotal
                // at 3 decimals. It is then applied to each item's PrecoTotal minus its own
                // discount plus its own surcharge.
                decimal vendaItemTotalPercentualDescontoRateio = FinancialsUtils.GetPercentualValue(vendaItemTotalProdutos, venda.DescontoValor, 3);
                decimal vendaItemTotalPercentualAcrescimoRateio = FinancialsUtils.GetPercentualValue(vendaItemTotalProdutos, venda.AcrescimoValor, 3);

                for (int i = 0; i < vendaItens.Count; i++)
                {
                    vendaItem = vendaItens[i];

                    decimal vendaItemValorParaDesconto = vendaItem.PrecoTotal - vendaItem.DescontoValor + vendaItem.AcrescimoValor;

                    decimal vendaItemValorTotalDescontoRateio = FinancialsUtils.GetRealValue(vendaItemValorParaDesconto, vendaItemTotalPercentualDescontoRateio);
                    decimal vendaItemValorTotalAcrescimoRateio = FinancialsUtils.GetRealValue(vendaItemValorParaDesconto, vendaItemTotalPercentualAcrescimoRateio);

                    vendaDescontoValorRateioVendaItem += vendaItemValorTotalDescontoRateio;
                    vendaAcrescimoValorRateioVendaItem += vendaItemValorTotalAcrescimoRateio;

                    vendaItem.DescontoValorRateioVenda = vendaItemValorTotalDescontoRateio;
                    vendaItem.DescontoPercentualRateioVenda = vendaItemTotalPercentualDescontoRateio;
                    vendaItem.AcrescimoValorRateioVenda = vendaItemValorTotalAcrescimoRateio;
                    vendaItem.AcrescimoPercentualRateioVenda = vendaItemTotalPercentualAcrescimoRateio;

                    // The share loop stops at the last item, or sooner at the first item where the
                    // running total exceeds the sale value. That item then takes the signed
                    // difference, so the shares always add up exactly to DescontoValor and
                    // AcrescimoValor. Items after a stop keep their earlier spread values.
                    // Example: 1.00 spread as 0.33, 0.33 and 0.33 leaves the third item 0.34.
                    bool isToTakeWhatIfPasIt = vendaItens.Count == 1 ||
                                               vendaItens.Count > 1 && i + 1 == vendaItens.Count ||
                                               venda.DescontoValor < vendaDescontoValorRateioVendaItem ||
                                               venda.AcrescimoValor < vendaAcrescimoValorRateioVendaItem;

                    //// A última rateio deve pegar a diferença
                    if (isToTakeWhatIfPasIt)
                    {
                        var difDescRateio = venda.DescontoValor - vendaDescontoValorRateioVendaItem;
                        var difAcrRateio = venda.AcrescimoValor - vendaAcrescimoValorRateioVendaItem;

                        vendaItem.DescontoValorRateioVenda += difDescRateio;
                        vendaItem.AcrescimoValorRateioVenda += difAcrRateio;
                    }

                    decimal vendaItemDescontoValorTotal = vendaItem.DescontoValor + vendaItem.DescontoValorRateioVenda;
                    decimal vendaItemAcrescimoValorTotal = vendaItem.AcrescimoValor + vendaItem.AcrescimoValorRateioVenda;

                    // Taxes are recalculated from the item's own discount and surcharge plus its
                    // new share, before the share fields are saved.
                    CalcularGravarImpostosVendaItem(em, vendaItem, vendaItem.PrecoTotal, vendaItemDescontoValorTotal, vendaItemAcrescimoValorTotal, venda.Modelo);

                    em.Save(vendaItem, new List<Expression<Func<object>>>()
                    {
                        () => vendaItem.DescontoValorRateioVenda,
                        () => vendaItem.DescontoPercentualRateioVenda,
                        () => vendaItem.AcrescimoValorRateioVenda,
                        () => vendaItem.AcrescimoPercentualRateioVenda
                    });

                    if (isToTakeWhatIfPasIt)
                    {
                        break;
                    }
                }
            }

            if (venda.FreteValor > 0)
            {
                if (venda.FretePercentual == 0)
                {
                    // A freight percentage that is already set is reused. Only a zero percentage
                    // is derived, from the base given by GetValorTotalVendaBaseCalculoFrete.
                    decimal total = GetValorTotalVendaBaseCalculoFrete(venda);

                    venda.FretePercentual = FinancialsUtils.GetPercentualValue(total, venda.FreteValor);
                }

                VendaItemVO vendaItem = new VendaItemVO();

                // Only PrecoTotal and the two discount fields are loaded, since they are all the
                // freight base needs.
                var vendaItens = em.GetAllList<VendaItemVO>(vendaItem, OrderBy.New(() => vendaItem.PrecoTotal),
                    ExpressionList.New<VendaItemVO>(() => vendaItem.PrecoTotal, () => vendaItem.DescontoValor, () => vendaItem.DescontoValorRateioVenda),
                    DetachedCriteria.New<VendaItemVO>(() => vendaItem.Venda.Id == venda.Id,
                        () => vendaItem.Cancelado == false));

                decimal distributedTotalValorFrete = 0;
                decimal venda_FretePercentual = venda.FretePercentual;

                for (int i = 0; i < vendaItens.Count; i++)
                {
                    vendaItem = vendaItens[i];

                    // The freight base for each item is PrecoTotal minus its own discount and its
                    // discount share, saved just above. Example: at 10% freight, bases of 30 and
                    // 70 give 3 and 7. Any rounding remainder goes to the last item, or to the
                    // first item where the running total goes past FreteValor, and the loop stops
                    // there.
                    decimal vendaItemValorParaRateioFrete = vendaItem.PrecoTotal - vendaItem.DescontoValor -
                        vendaItem.DescontoValorRateioVenda;
                    decimal vendaItemValorTotalFreteRateio = FinancialsUtils.GetRealValue(vendaItemValorParaRateioFrete, venda_FretePercentual);

                    distributedTotalValorFrete += vendaItemValorTotalFreteRateio;
                    vendaItem.FreteValor = vendaItemValorTotalFreteRateio;
                    vendaItem.FretePercentual = venda_FretePercentual;

                    bool isToTakeWhatIfPasIt = vendaItens.Count == 1 ||
                                               vendaItens.Count > 1 && i + 1 == vendaItens.Count ||
                                               venda.FreteValor < distributedTotalValorFrete;

                    //// O último rateio pega a diferença
                    if (isToTakeWhatIfPasIt)
                    {
                        vendaItem.FreteValor += venda.FreteValor - distributedTotalValorFrete;
                    }

                    em.Save(vendaItem, new List<Expression<Func<object>>>()
                    {
                        () => vendaItem.FreteValor,
                        () => vendaItem.FretePercentual
                    });

                    if (isToTakeWhatIfPasIt)
                    {
                        break;
                    }
                }
            }

            //// Salvar o vendedor caso haja abastecimento
            AbastecimentoTempVO abastecimentoTemp = new AbastecimentoTempVO();
            // Fuel dispensing records still held in the temporary table for this sale are matched
            // to their permanent rows by OrigemId and DataHora.
            var abastecimentos = em.GetAllArray(abastecimentoTemp,
                ExpressionList.New<AbastecimentoTempVO>(() => abastecimentoTemp.OrigemId, () => abastecimentoTemp.DataHora, () => abastecimentoTemp.Vendedor.Id),
                DetachedCriteria.New<AbastecimentoTempVO>(() => abastecimentoTemp.VendaId == venda.Id));

            if (abastecimentos.Length > 0)
            {
                // When fuel was dispensed, the first temporary record's seller replaces the sale's
                // seller, unless that record has no seller.
                VendedorVO abastecimentoVendedor = abastecimentos.FirstOrDefault()?.Vendedor;

                if (abastecimentoVendedor != null)
                {
                    venda.Vendedor = abastecimentoVendedor;
                }

                foreach (var abastecimentoTemp1 in abastecimentos)
                {
                    // Recupear o Abastecimento da tabela temporia na tabela definitiva
                    AbastecimentoVO abastecimentoVO = new AbastecimentoVO();
                    AbastecimentoVO abastecimento = EntityUtils.GetEntityByCriteria<AbastecimentoVO>(em, abastecimentoVO,
                        ExpressionList.New<AbastecimentoVO>(() => abastecimentoVO.Id),
                        DetachedCriteria.New<AbastecimentoVO>(() => abastecimentoVO.OrigemId == abastecimentoTemp1.OrigemId, () => abastecimentoVO.DataHora == abastecimentoTemp1.DataHora));
                    if (abastecimento != null)
                    {
                        abastecimento.Estado = AbastecimentoEstadoEnum.Vendido;
                        em.Save(abastecimento, new List<Expression<Func<object>>>() { () => abastecimento.Estado });
                    }

                    // Each temporary record is deleted even when no permanent row matched, so only
                    // matched rows are marked Vendido.
                    em.Delete(abastecimentoTemp1);
                }
            }

            //// Gerenciar o Atendimento Gourmet (Mesclagem de Atendimento/Mesa)
            if (IsAtendimentoGourmet(venda))
            {
                // These .Value reads need PreVendaId and ComandaId to be set whenever
                // IsAtendimentoGourmet is true; otherwise they throw.
                double atendimentoId = venda.PreVendaId.Value;
                double comanda = venda.ComandaId.Value;

                var atendimentoMesclados = AtendimentoGourmetBusiness.ConcluirAtendimentoMesclagem(em, venda, atendimentoId, comanda);

                if (atendimentoMesclados.Count > 0)
                {
                    string comandasObservacoes = "Comandas Mescladas: ";
                    // Builds a list of the merged comandas. The Substring drops the final "| ", so
                    // comandas 5 and 7 give "Comandas Mescladas: 5 | 7 " with a trailing space.
                    // With no merged comandas, the text is just the comanda number.
                    comandasObservacoes = atendimentoMesclados.Aggregate(comandasObservacoes, (current, atendimentoMesclado) => current + String.Format("{0} | ", atendimentoMesclado.Comanda.Id));
                    comandasObservacoes = comandasObservacoes.Substring(0, comandasObservacoes.Length - 2);
                    venda.ComandaObservacoes = comandasObservacoes;
                }
                else
                {
                    venda.ComandaObservacoes = string.Format("Comanda: {0}", comanda);
                }

                // The gourmet attendance is removed within the same transaction, and Observacoes
                // is rebuilt after ComandaObservacoes is assigned.
                AtendimentoGourmetBusiness.ExcluirAtendimento(em, atendimentoId);

                venda.Observacoes = FormatVendaModelo(venda, venda.Modelo);
            }

            //// Observação do pedido de delivery
            if (IsVendaDelivery(venda))
            {
                // Observacoes is rebuilt only after DeliveryObservacoes has been set.
                venda.DeliveryObservacoes = "Pedido Ze: " + venda.DeliveryPedidoId;
                venda.Observacoes = FormatVendaModelo(venda, venda.Modelo);
            }

            decimal valorTotalPago = GetValorTotalPago(em, venda);

            // Overpayment is allowed, but any shortfall throws. Under the wrapper overload this
            // undoes everything saved above.
            if (valorTotalPago < venda.ValorTotal)
            {
                throw new InvalidOperationException("Valor Total Pago (" + FormaterUtils.FormatDecimal(valorTotalPago) + ") não atinge o Valor Total da venda (" + FormaterUtils.FormatDecimal(venda.ValorTotal) + ").");
            }

            //Processa movimentações da VendaPagamento se não for pré-venda
            if (!IsPreVendaGerada(venda))
            {
                // A sale that produced a pre-sale posts no register movements for its payments.
                FinanceiroRegistradoraMovimentoBusiness.IncluirMovimentacaoVendaPagamento(em, venda);
            }

            // The target state is applied only after every check has passed. It defaults to
            // Fechada, but callers may pass another state.
            venda.Estado = estado;

            // Only the listed columns are written. FreteValor and the sale totals are not saved
            // here, and the per-item spreads were saved earlier in the loops.
            em.Save(venda, new List<Expression<Func<object>>>()
            {
                () => venda.Vendedor,
                () => venda.Observacoes,
                () => venda.ComandaObservacoes,
                () => venda.DeliveryObservacoes,
                () => venda.Estado,
                () => venda.DescontoValorProdutos,
                () => venda.DescontoPercentualProdutos,
                () => venda.DescontoValor,
                () => venda.DescontoPercentual,
                () => venda.AcrescimoValorProdutos,
                () => venda.AcrescimoPercentualProdutos,
                () => venda.AcrescimoValor,
                () => venda.AcrescimoPercentual,
                () => venda.FretePercentual
            });
        }
    }
}
