/*
 * Turns the confirmed items of a conditional return (CondicionalDevolucao) into a new Atendimento,
 * deletes a return that is being cancelled, loads or starts the current return, opens the product
 * confirmation window and saves single items with a quantity check. These methods share the page
 * properties Condicional, CondicionalDevolucao and Atendimento, along with the hidden field
 * hiddenCondicionalDevolucaoPrimaryKey that holds the return's key between requests.
 * GerarNovoAtendimento reads CondicionalDevolucao.Id and Condicional.Atendimento without loading
 * them, so both must already be set, for example through VerificaCondicionalDevolucao.
 * CancelarOperacao and SaveCondicionalItem open their own entity manager and transaction.
 * GerarNovoAtendimento works inside the manager it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;


namespace PelnoDex.Web.Operacoes.Atendimento
{
	public partial class FrmCondicionalOperacao : WPGenerica
	{
        /// <summary>
        /// Builds the new Atendimento and its items inside the caller's entity manager; it neither
        /// begins nor commits a transaction, so the caller decides whether the header and item
        /// saves persist together.
        /// </summary>
        private void GerarNovoAtendimento(IEntityManager em)
        {
            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            var atendimentoItens = new HashSet<AtendimentoItemVO>();
            var condicionalItemVO = new CondicionalItemVO();

            // Only QuantidadeConfirmada and the source AtendimentoItem Id are loaded for every
            // item of the current return; items with a zero confirmed quantity are included here
            // and skipped in the loop.
            var lstCondicionalItensConfirmados = em.GetAll(condicionalItemVO,
                 ExpressionList.New(() => condicionalItemVO.QuantidadeConfirmada, () => condicionalItemVO.AtendimentoItem.Id),
                 DetachedCriteria.New(() => condicionalItemVO.CondicionalDevolucao.Id == CondicionalDevolucao.Id)
            );

            // This check runs before anything is created, so an empty list leaves no partial
            // Atendimento. A list whose items all have zero confirmed quantity still passes, and
            // yields an Atendimento with no items and zero totals.
            if (lstCondicionalItensConfirmados.Count <= 0)
            { 
                throw new Exception("Não há itens confirmados.");
            }

            // The new header copies company, customer, salesperson and operation from the
            // conditional's original Atendimento and is stored in the page property, which each
            // new item references and which receives the totals below.
            Atendimento = AtendimentoBusiness.GravarNovoAtendimento(em, Condicional.Atendimento.Empresa, usuarioLogado, Condicional.Atendimento.Cliente, Condicional.Atendimento.Vendedor,
                AtendimentoTipoEnum.Atendimento, Condicional.Atendimento.Operacao);

            foreach (CondicionalItemVO condicionalItem in lstCondicionalItensConfirmados)
            {
                if (condicionalItem.QuantidadeConfirmada > 0)
                {
                    var atendimentoItemVO = new AtendimentoItemVO();
                    // Reloads the source item with its prices, its discount, surcharge and
                    // other-expense fields, and its original Quantidade, which is the divisor for
                    // prorating the monetary amounts below.
                    var atendimentoItemConsulta = EntityUtils.GetEntityByCriteria(em, atendimentoItemVO,
                        ExpressionList.New(
                            () => atendimentoItemVO.ProdutoEmbalagem.Id,
                            () => atendimentoItemVO.ProdutoEmbalagem.Descricao,
                            () => atendimentoItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                            () => atendimentoItemVO.Descricao,
                            () => atendimentoItemVO.Ean,
                            () => atendimentoItemVO.PrecoCompra,
                            () => atendimentoItemVO.PrecoCusto,
                            () => atendimentoItemVO.PrecoVenda,
                            () => atendimentoItemVO.PrecoAtacado,
                            () => atendimentoItemVO.ValorTotalLiquido,
                            () => atendimentoItemVO.Quantidade,
                            () => atendimentoItemVO.QtdeMinimaPrecoAtacado,
                            () => atendimentoItemVO.IdTabelaPreco,
                            () => atendimentoItemVO.ValorUnitarioBruto,
                            () => atendimentoItemVO.DescontoProdutoValor,
                            () => atendimentoItemVO.DescontoProdutoPercentual,
                            () => atendimentoItemVO.DescontoValor,
                            () => atendimentoItemVO.DescontoPercentual,
                            () => atendimentoItemVO.AcrescimoProdutoValor,
                            () => atendimentoItemVO.AcrescimoProdutoPercentual,
                            () => atendimentoItemVO.AcrescimoValor,
                            () => atendimentoItemVO.AcrescimoPercentual,
                            () => atendimentoItemVO.OutrasDespesasProdutoValor,
                            () => atendimentoItemVO.OutrasDespesasProdutoPercentual,
                            () => atendimentoItemVO.OutrasDespesasValor,
                            () => atendimentoItemVO.OutrasDespesasPercentual,
                            () => atendimentoItemVO.Vendedor.Id
                        ),
                        DetachedCriteria.New(() => atendimentoItemVO.Id == condicionalItem.AtendimentoItem.Id)
                    );

                    // Prices and percentages are copied unchanged, while every monetary amount is
                    // prorated as source value / source quantity * confirmed quantity and rounded
                    // to 2 places. For example, DescontoValor 10.00 on 4 units with 3 confirmed
                    // gives 10 / 4 * 3 = 7.50. ValorTotalBruto is confirmed quantity times unit
                    // gross and is not rounded.
                    var atendimentoItem = new AtendimentoItemVO
                    {
                        DataInclusao = DateTime.Now,
                        Atendimento = Atendimento,
                        Vendedor = atendimentoItemConsulta.Vendedor,
                        ProdutoEmbalagem = atendimentoItemConsulta.ProdutoEmbalagem,
                        Descricao = atendimentoItemConsulta.Descricao,
                        Ean = atendimentoItemConsulta.Ean,
                        PrecoCompra = atendimentoItemConsulta.PrecoCompra,
                        PrecoCusto = atendimentoItemConsulta.PrecoCusto,
                        PrecoVenda = atendimentoItemConsulta.PrecoVenda,
                        PrecoAtacado = atendimentoItemConsulta.PrecoAtacado,
                        QtdeMinimaPrecoAtacado = atendimentoItemConsulta.QtdeMinimaPrecoAtacado,
                        IdTabelaPreco = atendimentoItemConsulta.IdTabelaPreco,
                        Quantidade = condicionalItem.QuantidadeConfirmada,
                        ValorUnitarioBruto = atendimentoItemConsulta.ValorUnitarioBruto,
                        ValorTotalBruto = condicionalItem.QuantidadeConfirmada * atendimentoItemConsulta.ValorUnitarioBruto,
                        DescontoProdutoValor = MathUtils.RoundD(atendimentoItemConsulta.DescontoProdutoValor / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                        DescontoProdutoPercentual = atendimentoItemConsulta.DescontoProdutoPercentual,
                        DescontoValor = MathUtils.RoundD(atendimentoItemConsulta.DescontoValor / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                        DescontoPercentual = atendimentoItemConsulta.DescontoPercentual,
                        AcrescimoProdutoValor = MathUtils.RoundD(atendimentoItemConsulta.AcrescimoProdutoValor / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                        AcrescimoProdutoPercentual = atendimentoItemConsulta.AcrescimoProdutoPercentual,
                        AcrescimoValor = MathUtils.RoundD(atendimentoItemConsulta.AcrescimoValor / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                        AcrescimoPercentual = atendimentoItemConsulta.AcrescimoPercentual,
                        OutrasDespesasProdutoValor = MathUtils.RoundD(atendimentoItemConsulta.OutrasDespesasProdutoValor / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                        OutrasDespesasProdutoPercentual = atendimentoItemConsulta.OutrasDespesasProdutoPercentual,
                        OutrasDespesasValor = MathUtils.RoundD(atendimentoItemConsulta.OutrasDespesasValor / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                        OutrasDespesasPercentual = atendimentoItemConsulta.OutrasDespesasPercentual,
                        ValorTotalLiquido = MathUtils.RoundD(atendimentoItemConsulta.ValorTotalLiquido / atendimentoItemConsulta.Quantidade * condicionalItem.QuantidadeConfirmada, 2),
                    };
                    // The unit net value comes from the already rounded net total, and the divisor
                    // is never zero because of the check above. For example, a source net total of
                    // 100.00 on 4 units with 3 confirmed gives 75.00, then 75.00 / 3 = 25.00.
                    atendimentoItem.ValorUnitarioLiquido = MathUtils.RoundD(atendimentoItem.ValorTotalLiquido / atendimentoItem.Quantidade, 2);

                    // Each item is saved as soon as it is built, so a failure later in the loop
                    // leaves earlier items pending in the caller's transaction.
                    em.Save(atendimentoItem);

                    // The set keeps the built items so the header totals are summed from exactly
                    // the values that were saved.
                    atendimentoItens.Add(atendimentoItem);
                }
            }

            Atendimento.MakeLoaded();
            // Header amounts are sums of the rounded item amounts, so they can differ by cents
            // from the source Atendimento's own totals.
            Atendimento.ValorTotalBruto = atendimentoItens.Sum(x => x.ValorTotalBruto);
            Atendimento.ValorTotalLiquido = atendimentoItens.Sum(x => x.ValorTotalLiquido);
            Atendimento.DescontoProdutoValor = atendimentoItens.Sum(x => x.DescontoProdutoValor);
            Atendimento.DescontoValor = atendimentoItens.Sum(x => x.DescontoValor);
            Atendimento.AcrescimoProdutoValor = atendimentoItens.Sum(x => x.AcrescimoProdutoValor);
            Atendimento.AcrescimoValor = atendimentoItens.Sum(x => x.AcrescimoValor);
            Atendimento.OutrasDespesasProdutoValor = atendimentoItens.Sum(x => x.OutrasDespesasProdutoValor);
            Atendimento.OutrasDespesasValor = atendimentoItens.Sum(x => x.OutrasDespesasValor);

            // Percentages are recomputed from the summed amounts against the gross total and
            // rounded to 2 places, rather than taken from any item, because items may carry
            // different percentages.
            if (Atendimento.ValorTotalBruto > 0)
            {
                Atendimento.DescontoProdutoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(Atendimento.ValorTotalBruto, Atendimento.DescontoProdutoValor), 2);
                Atendimento.DescontoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(Atendimento.ValorTotalBruto, Atendimento.DescontoValor), 2);
                Atendimento.AcrescimoProdutoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(Atendimento.ValorTotalBruto, Atendimento.AcrescimoProdutoValor), 2);
                Atendimento.AcrescimoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(Atendimento.ValorTotalBruto, Atendimento.AcrescimoValor), 2);
                Atendimento.OutrasDespesasProdutoPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(Atendimento.ValorTotalBruto, Atendimento.OutrasDespesasProdutoValor), 2);
                Atendimento.OutrasDespesasPercentual = MathUtils.RoundD(FinancialsUtils.GetPercentualValue(Atendimento.ValorTotalBruto, Atendimento.OutrasDespesasValor), 2);
            }
            else
            {
                // With a zero gross total no percentage is computed over it, and only these three
                // percentage fields are assigned here.
                Atendimento.DescontoProdutoPercentual = 0;
                Atendimento.AcrescimoProdutoPercentual = 0;
                Atendimento.OutrasDespesasPercentual = 0;
            }

            // The header is saved last, after its totals reflect every item added in this call.
            em.Save(Atendimento);
        }

        /// <summary>
        /// Deletes the current return and its unconfirmed items in one transaction of its own; any
        /// failure rolls back every delete and is rethrown.
        /// </summary>
        private void CancelarOperacao()
        {
            // With no key in the hidden field there is no stored return to remove, so nothing
            // happens.
            if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue)))
            {
                return;
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // When the page property has not been set in this request, only the Id is
                    // loaded from the hidden key, which is all the delete criteria need.
                    if (CondicionalDevolucao == null)
                    {
                        var condicionalDevolucaoVO = new CondicionalDevolucaoVO();
                        var condicionalDevolucaoConsulta = EntityUtils.GetEntityByCriteria(em, condicionalDevolucaoVO,
                            ExpressionList.New(() => condicionalDevolucaoVO.Id),
                            DetachedCriteria.NewFromKeys(condicionalDevolucaoVO, FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue))
                        );

                        CondicionalDevolucao = condicionalDevolucaoConsulta;
                    }

                    var condicionalItensVO = new CondicionalItemVO();

                    // Only items with IsConfirmado false are selected, so this method deletes no
                    // confirmed item.
                    var lstCondicionalItensDelete = em.GetAll(condicionalItensVO,
                        ExpressionList.New(() => condicionalItensVO.Id),
                        DetachedCriteria.New(() => condicionalItensVO.CondicionalDevolucao.Id == CondicionalDevolucao.Id,
                                                () => condicionalItensVO.IsConfirmado == false)
                    );

                    foreach (IManagedEntity condicionalItemDelete in lstCondicionalItensDelete)
                    {
                        em.Delete(condicionalItemDelete);
                    }

                    // The return itself is deleted after its items and before the commit.
                    em.Delete(CondicionalDevolucao);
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
        /// Ensures CondicionalDevolucao is set: an existing value is kept, an empty hidden key
        /// leads to GerarNovaDevolucao, and otherwise the return is loaded by that key.
        /// </summary>
        private void VerificaCondicionalDevolucao()
        {
            if (CondicionalDevolucao != null)
            {
                return;
            }

            if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue)))
            {
                GerarNovaDevolucao();
            }
            else
            {
                var condicionalDevolucaoVO = new CondicionalDevolucaoVO();

                // This overload takes no entity manager, and it loads the ids the other methods
                // dereference, such as the conditional's company, customer and salesperson, plus
                // the destination Atendimento and confirmation flag.
                CondicionalDevolucao = EntityUtils.GetEntityByCriteria(condicionalDevolucaoVO,
                    ExpressionList.New(() => condicionalDevolucaoVO.Id,
                                       () => condicionalDevolucaoVO.Condicional.Id,
                                       () => condicionalDevolucaoVO.Condicional.Empresa.Id,
                                       () => condicionalDevolucaoVO.Condicional.Atendimento.Cliente.Id,
                                       () => condicionalDevolucaoVO.Condicional.Atendimento.Vendedor.Id,
                                       () => condicionalDevolucaoVO.AtendimentoDestino.Id,
                                       () => condicionalDevolucaoVO.AtendimentoDestino.Empresa.Id,
                                       () => condicionalDevolucaoVO.DataCondicionalDevolucao,
                                       () => condicionalDevolucaoVO.UsuarioLogado.Id,
                                       () => condicionalDevolucaoVO.IsConfirmado),
                    DetachedCriteria.NewFromKeys(condicionalDevolucaoVO, FormaterUtils.FormatString(hiddenCondicionalDevolucaoPrimaryKey.StatelessValue))
                );
            }
        }

        /// <summary>
        /// Prepares and shows the confirmation window. With no grid row selected, the window opens
        /// with the product field left empty from the clearing step.
        /// </summary>
        private void ConfirmarProduto()
        {
            // Clearing first ensures values from a previous confirmation do not remain when no row
            // is selected.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowConfirmacao);

            var condicionalItemGridPanel = gridVisaoGeral.RowSelecionModel;
            if (condicionalItemGridPanel.SelectedIndex >= 0)
            {
                var condicionalItemControleVW = new CondicionalItemControleVW();

                // The selected record ID is used as the key of the control view, and only the
                // product packaging code is read from it.
                var condicionalItemControle = EntityUtils.GetEntityByCriteria(condicionalItemControleVW,
                    ExpressionList.New(() => condicionalItemControleVW.CodProdutoEmbalagem),
                    DetachedCriteria.NewFromKeys(condicionalItemControleVW, condicionalItemGridPanel.SelectedRecordID));

                var produtoEmbalagemVO = new ProdutoEmbalagemVO();

                var produtoEmbalagem = EntityUtils.GetEntityByCriteria(produtoEmbalagemVO,
                   ExpressionList.New(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.Descricao),
                   DetachedCriteria.New(() => produtoEmbalagemVO.Id == condicionalItemControle.CodProdutoEmbalagem)
                );

                // The product field is filled through its search, using the packaging Id and
                // Descricao just loaded.
                txtProdutoEmbalagem.SearchEntity(produtoEmbalagem);
            }

            // Both quantity fields always start at 0, whether or not a product was pre-filled.
            txtQuantidadeConfirmacao.SetTextValue(0, false);
            txtQuantidadeDevolucao.SetTextValue(0, false);

            windowConfirmacao.Show();
        }

        /// <summary>
        /// Saves one conditional item, then validates the accumulated quantities through the
        /// control view in the same transaction, so the view's query runs after the item has been
        /// saved.
        /// </summary>
        private void SaveCondicionalItem(CondicionalItemVO condicionalItem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    em.Save(condicionalItem);

                    var condicionalItemControleVW = new CondicionalItemControleVW();

                    // The view row is matched on company, Atendimento, Atendimento item and
                    // conditional, all taken from the item being saved, so those references must
                    // be loaded on it.
                    var condicionalItemControle = EntityUtils.GetEntityByCriteria(em, condicionalItemControleVW,
                        ExpressionList.New(() => condicionalItemControleVW.QuantidadeConfirmada, () => condicionalItemControleVW.QuantidadeDevolvida, () => condicionalItemControleVW.QuantidadeRestante, () => condicionalItemControleVW.Quantidade),
                        DetachedCriteria.New(() => condicionalItemControleVW.CodEmpresa == condicionalItem.AtendimentoItem.Atendimento.Empresa.Id,
                                             () => condicionalItemControleVW.CodAtendimento == condicionalItem.AtendimentoItem.Atendimento.Id,
                                             () => condicionalItemControleVW.CodAtendimentoItem == condicionalItem.AtendimentoItem.Id,
                                             () => condicionalItemControleVW.Condicional.Id == condicionalItem.CondicionalDevolucao.Condicional.Id,
                                             () => condicionalItemControleVW.Condicional.Empresa.Id == condicionalItem.CondicionalDevolucao.Condicional.Empresa.Id)
                    );

                    // Confirmed plus returned may equal the original quantity but not exceed it.
                    // For example, quantity 5 with 3 confirmed and 3 returned gives 6 > 5 and
                    // throws, while 3 and 2 pass.
                    if (condicionalItemControle.QuantidadeConfirmada + condicionalItemControle.QuantidadeDevolvida > condicionalItemControle.Quantidade)
                    {
                        // Focus is set on the return quantity field before throwing. The exception
                        // then reaches the catch, which rolls back the save of the item.
                        txtQuantidadeDevolucao.Focus();
                        throw new Exception("A quantidade para confirmação excede a quantidade do Atendimento." + "\n" +
                            " (Quantidade Atendimento: " + FormaterUtils.FormatDoubleOrLong(condicionalItemControle.Quantidade, 4) + ")"
                        );
                    }

                    em.CommitTransaction();

                    // The grid reloads only after a successful commit, so a rejected quantity
                    // leaves it unchanged.
                    gridVisaoGeral.Reload();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
    }
}
