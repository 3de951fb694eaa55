/*
 * Handles two jobs on the counter-service screen: confirming a product line, and starting the
 * cancellation of a product or service line. ConfirmarProduto runs the stock, price-table and
 * discount checks first. It then opens one transaction and inserts, merges or updates an
 * AtendimentoItemVO from the form fields and the produtoConsulta snapshot, computes its gross,
 * percentage and net values, saves it and commits. Grids, billing values and the atendimento are
 * refreshed only after the commit. The cancel paths reload the atendimento's state, refuse a
 * non-open atendimento or a selected line that is not Valido, and pass the line key to
 * ucDesistenciaMotivo. All of them read the HiddenAtendimento key and replace this.Atendimento,
 * and ConfirmarProduto uses hiddenProdutoPrimaryKey to tell an edit from a new line.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        #region Evento Produto*

        /// <summary>
        /// Evento responsável pela inserção de um produto na gridItens(Ateração)
        /// </summary>
        public void ConfirmarProduto()
        {
            // Every failure below ends in the catch at the bottom, including the validation
            // exceptions thrown on purpose, and that catch shows only ex.Message; the finally
            // block runs on success and failure alike.
            try
            {
                // Runs before anything is read or saved, so if it throws nothing is written and
                // its message is shown to the user.
                VerificarProdutoEstoque();

                AtendimentoVO atendimentoConsulta = new AtendimentoVO();

                // Reads the atendimento keyed by HiddenAtendimento with only its id, company and
                // total/discount columns. This copy is what VerificarTabelaPreco and the reset
                // below receive, before any transaction exists.
                AtendimentoVO atendimento = EntityUtils.GetEntityByCriteria(
                    atendimentoConsulta,
                    ExpressionList
                        .New(
                            () => atendimentoConsulta.Id,
                            () => atendimentoConsulta.Empresa.Id,
                            () => atendimentoConsulta.ValorTotalLiquido,
                            () => atendimentoConsulta.ValorTotalLiquidoProduto,
                            () => atendimentoConsulta.ValorTotalLiquidoServico,
                            () => atendimentoConsulta.DescontoProdutoValor,
                            () => atendimentoConsulta.DescontoProdutoValorFinal,
                            () => atendimentoConsulta.DescontoServicoValor,
                            () => atendimentoConsulta.DescontoServicoValorFinal),
                    DetachedCriteria.NewFromKeys(atendimentoConsulta, HiddenAtendimento.StatelessValue.FormatString()));

                VerificarTabelaPreco(atendimento);

                // Called with the atendimento read above and false, before the entityManager below
                // is opened and without it, so the inner rollback does not cover this call.
                ucAtendimentoDescontoAcrescimoOutrasDespesas.ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentos(atendimento, false);

                TabelaPrecoVO tabela_preco_desconto = new TabelaPrecoVO();
                // The price table comes from txtTabelaPreco's key, and only Id, Descricao and
                // IsNaoPermiteDesconto are filled, which is all the discount rule below needs.
                ManagedEntityUtils.SetPrimaryKey(tabela_preco_desconto, txtTabelaPreco.TextKey);

                tabela_preco_desconto = EntityUtils.FillEntity(
                    tabela_preco_desconto,
                    ExpressionList
                    .New(
                        () => tabela_preco_desconto.Id,
                        () => tabela_preco_desconto.Descricao,
                        () => tabela_preco_desconto.IsNaoPermiteDesconto));

                decimal descontoValor = txtProdutoDescontoValor.GetDecimalValue();

                // A table flagged IsNaoPermiteDesconto rejects any positive value typed in
                // txtProdutoDescontoValor, while exactly zero passes. For example, table 3 with a
                // discount of 0.01 throws here, before the transaction opens, so the formatted
                // message is shown and nothing is saved.
                if (tabela_preco_desconto.IsNaoPermiteDesconto && descontoValor > 0)
                    throw new Exception(String.Format("Tabela de preços [{0:0}] ({1}) não permite desconto.",
                        tabela_preco_desconto.Id,
                        tabela_preco_desconto.Descricao));

                // Everything from here to the commit shares one transaction; any exception inside
                // is rolled back by the inner catch and rethrown to the outer one for display.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), (DbConnectionInfo)null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                        bool isLeitorProduto = chkLeitorProduto.Checked;
                        // A non-empty hiddenProdutoPrimaryKey means an existing line is being
                        // edited; an empty one means a new line or a merge into an existing one.
                        // The key is cleared at the end of a successful run.
                        bool isUpdate = !hiddenProdutoPrimaryKey.StatelessValue.FormatString().IsEmpty();

                        AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

                        // Reloads the atendimento inside the transaction with the vendedor fields
                        // and keeps it in this.Atendimento, which the item query lambdas and the
                        // vendedor reset after the commit read.
                        this.Atendimento = EntityUtils.FillEntity<AtendimentoVO>(
                            atendimento,
                            entityManager,
                            AtendimentoVendedorExpressionList);

                        // A non-open atendimento shows a message, closes the parent window and
                        // then throws. The transaction is rolled back and the outer catch shows a
                        // second message with the exception text.
                        if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                        {
                            ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");

                            ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));

                            throw new Exception("O atendimento foi fechado.");
                        }

                        if (isUpdate)
                        {
                            // On update the item is built from its key alone and marked loaded;
                            // its stored fields are not read here, so it carries only the key and
                            // the values assigned below.
                            ManagedEntityUtils.SetPrimaryKey(
                                atendimentoItem,
                                hiddenProdutoPrimaryKey.StatelessValue.FormatString());

                            atendimentoItem.MakeLoaded();
                        }
                        else
                        {
                            // DataInclusao is assigned only on the insert path.
                            atendimentoItem.DataInclusao = DateTime.Now;
                        }
                        atendimentoItem.Atendimento = this.Atendimento;

                        if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto && isUpdate)
                        {
                            const AtendimentoItemLogTipoEnum alteracaoAtendimentoItem = AtendimentoItemLogTipoEnum.Edicao;

                            atendimentoItem = EntityUtils.FillEntity(
                                atendimentoItem,
                                entityManager,
                                AtendimentoBusiness.GetAtendimentoItemExpression());

                            AtendimentoItemLogVO logAlteracao = AtendimentoBusiness.GerarLogItem(
                                entityManager,
                                empresa,
                                usuario,
                                atendimentoItem,
                                alteracaoAtendimentoItem);

                            entityManager.Save(logAlteracao);
                        }

                        // The line's vendedor falls back to the atendimento header's vendedor
                        // field when txtVendedorItem has no key.
                        VendedorVO vendedorItem = txtVendedorItem.GetEntityOnlyWithKeys<VendedorVO>() ?? txtVendedor.GetEntityOnlyWithKeys<VendedorVO>();
                        ServicoItemVO servicoItem = txtServicoItem.GetEntityOnlyWithKeys<ServicoItemVO>();

                        decimal quantidade = txtProdutoQuantidade.GetDecimalValue();

                        // In scanner mode, or when the company preference sets one product per
                        // atendimento, a new entry is merged into an existing line. The query
                        // takes the lowest-Id Valido line of this atendimento with the same
                        // ProdutoEmbalagem and vendedor, limited to one row.
                        if (!isUpdate && (isLeitorProduto || PreferenciaEmpresaAtendimentoBusiness.IsInserirApenasUmProdutoPorAtendimento(empresa)))
                        {
                            AtendimentoItemVO atendimentoItemTemp = entityManager
                            .GetAllList(
                                atendimentoItem,
                                OrderBy
                                .New(() => atendimentoItem.Id),
                                AtendimentoBusiness.AtedimentoItemExpressionList,
                                DetachedCriteria.New(
                                    () => atendimentoItem.Atendimento.Id == Atendimento.Id,
                                    () => atendimentoItem.Atendimento.Empresa.Id == Atendimento.Empresa.Id,
                                    () => atendimentoItem.ProdutoEmbalagem.Id == produtoConsulta.ProdutoEmbalagem.Id,
                                    () => atendimentoItem.Vendedor.Id == vendedorItem.Id,
                                    () => atendimentoItem.Estado == AtendimentoItemEstadoEnum.Valido),
                                1)
                            .FirstOrDefault();

                            // With no match the fresh item is kept. Example: an existing valid
                            // line with Quantidade 2 plus a scan of quantity 1 ends as one line
                            // with Quantidade 3.
                            atendimentoItem = atendimentoItemTemp ?? atendimentoItem;

                            if (atendimentoItem.Estado == AtendimentoItemEstadoEnum.Cancelado)
                            {
                                atendimentoItem.Quantidade = quantidade;
                            }
                            else
                            {
                                atendimentoItem.Quantidade += quantidade;
                            }
                        }
                        else
                        {
                            // Edits, and new lines outside the merge rule, take the typed quantity
                            // as it is rather than adding to it.
                            atendimentoItem.Quantidade = quantidade;
                        }

                        // On update the item was built from its key only, so ProdutoEmbalagem is
                        // taken from produtoConsulta unless already set. On insert or merge it
                        // always comes from produtoConsulta, which for a merged line is the
                        // embalagem the query matched.
                        if (!isUpdate || atendimentoItem.ProdutoEmbalagem == null)
                        {
                            atendimentoItem.ProdutoEmbalagem = produtoConsulta.ProdutoEmbalagem;
                        }

                        // Description and EAN come from the line's embalagem. Purchase, cost, sale
                        // and wholesale prices, the wholesale minimum and the price table id are
                        // copied from produtoConsulta at confirmation time.
                        atendimentoItem.Descricao = atendimentoItem.ProdutoEmbalagem.Descricao;
                        atendimentoItem.Ean = atendimentoItem.ProdutoEmbalagem.Ean;
                        atendimentoItem.PrecoCompra = produtoConsulta.ProdutoEmbalagem.PrecoCompra;
                        atendimentoItem.PrecoCusto = produtoConsulta.PrecoCusto;
                        atendimentoItem.PrecoVenda = produtoConsulta.PrecoVenda;
                        atendimentoItem.PrecoAtacado = produtoConsulta.PrecoAtacado;
                        atendimentoItem.QtdeMinimaPrecoAtacado = produtoConsulta.QtdeMinimaPrecoAtacado;
                        atendimentoItem.IdTabelaPreco = produtoConsulta.TabelaPreco.Id;

                        atendimentoItem.ValorUnitarioBruto = GetProdutoValorUnitarioBruto();
                        // Gross total is the unit gross times the final quantity, so a merged line
                        // is priced over its whole quantity: 10.00 × 3 = 30.00.
                        atendimentoItem.ValorTotalBruto = atendimentoItem.ValorUnitarioBruto * atendimentoItem.Quantidade;

                        atendimentoItem.DescontoProdutoValor = GetProdutoDescontoValor();
                        // The percentage fields are derived, not typed. Each product-level
                        // discount, surcharge and other-expense value is converted against
                        // ValorTotalBruto by FinancialsUtils.GetPercentualValue and rounded to two
                        // places.
                        atendimentoItem.DescontoProdutoPercentual = MathUtils.RoundD(
                            FinancialsUtils.GetPercentualValue(
                            atendimentoItem.ValorTotalBruto,
                            atendimentoItem.DescontoProdutoValor), 2);

                        // The general, non-product discount, surcharge and other-expense columns
                        // are zeroed on every confirmation, so only the product-level values feed
                        // the net total below.
                        atendimentoItem.DescontoValor = decimal.Zero;
                        atendimentoItem.DescontoPercentual = decimal.Zero;

                        atendimentoItem.AcrescimoProdutoValor = GetProdutoAcrescimoValor();
                        atendimentoItem.AcrescimoProdutoPercentual = MathUtils.RoundD(
                            FinancialsUtils.GetPercentualValue(
                            atendimentoItem.ValorTotalBruto,
                            atendimentoItem.AcrescimoProdutoValor), 2);

                        atendimentoItem.AcrescimoValor = decimal.Zero;
                        atendimentoItem.AcrescimoPercentual = decimal.Zero;

                        atendimentoItem.OutrasDespesasProdutoValor = GetProdutoOutrasDespesasValor();
                        atendimentoItem.OutrasDespesasProdutoPercentual = MathUtils.RoundD(
                            FinancialsUtils.GetPercentualValue(
                            atendimentoItem.ValorTotalBruto,
                            atendimentoItem.OutrasDespesasProdutoValor), 2);

                        atendimentoItem.OutrasDespesasValor = decimal.Zero;
                        atendimentoItem.OutrasDespesasPercentual = decimal.Zero;

                        atendimentoItem.Vendedor = vendedorItem;
                        atendimentoItem.ServicoItem = servicoItem;

                        // The delivery flag and date follow chkEntrega; when it is unchecked, any
                        // earlier delivery date on the line is cleared.
                        if (chkEntrega.Checked)
                        {
                            atendimentoItem.DataEntrega = DateTime.Now;
                            atendimentoItem.IsEntrega = true;
                        }
                        else
                        {
                            atendimentoItem.DataEntrega = null;
                            atendimentoItem.IsEntrega = false;
                        }

                        // Net total is gross minus discounts plus surcharges plus other expenses,
                        // rounded to two places. With the general columns zeroed above, 30.00 −
                        // 3.00 + 1.00 + 0.50 gives 28.50.
                        decimal vtl = MathUtils.Round(atendimentoItem.ValorTotalBruto -
                            atendimentoItem.DescontoProdutoValor -
                            atendimentoItem.DescontoValor +
                            atendimentoItem.AcrescimoProdutoValor +
                            atendimentoItem.AcrescimoValor +
                            atendimentoItem.OutrasDespesasProdutoValor +
                            atendimentoItem.OutrasDespesasValor, 2);

                        atendimentoItem.ValorTotalLiquido = vtl;
                        atendimentoItem.Comissao = produtoConsulta.ProdutoEmbalagem.Comissao;
                        // The net unit value is read straight from txtProdutoPreco, not derived by
                        // dividing the net total by the quantity.
                        atendimentoItem.ValorUnitarioLiquido = txtProdutoPreco.GetDecimalValue(); ;

                        if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto && !isUpdate)
                        {
                            const AtendimentoItemLogTipoEnum novoAtendimentoItem = AtendimentoItemLogTipoEnum.Inclusao;

                            AtendimentoItemLogVO logAlteracao = AtendimentoBusiness.GerarLogItem(
                                entityManager,
                                empresa,
                                usuario,
                                atendimentoItem,
                                novoAtendimentoItem);

                            entityManager.Save(logAlteracao);
                        }

                        // With the wholesale preference on, the price type becomes wholesale once
                        // the final quantity reaches a positive minimum: a minimum of 12 with
                        // quantity 12 gives PrecoAtacado, 11 gives PrecoVenda, and a minimum of
                        // zero gives PrecoVenda. With the preference off, TipoPreco is not
                        // assigned here.
                        if (PelnoDex.Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaAtendimentoBusiness.IsUtilizarPrecoAtacadoQtdMinima(empresa))
                        {
                            if (produtoConsulta.QtdeMinimaPrecoAtacado > decimal.Zero &&
                                atendimentoItem.Quantidade >= produtoConsulta.QtdeMinimaPrecoAtacado)
                            {
                                atendimentoItem.TipoPreco = AtendimentoItemTipoPrecoEnum.PrecoAtacado;
                            }
                            else
                            {
                                atendimentoItem.TipoPreco = AtendimentoItemTipoPrecoEnum.PrecoVenda;
                            }
                        }

                        // Each confirmed line is saved as Valido, whether new, merged or edited,
                        // and the commit follows directly.
                        atendimentoItem.Estado = AtendimentoItemEstadoEnum.Valido;
                        entityManager.Save(atendimentoItem, ExpressionArrayAtendimentoItem);

                        entityManager.CommitTransaction();

                        // The screen refreshes below run only after a successful commit. Billing
                        // values are reloaded with IsLoadedValores cleared, the new faturamento is
                        // revalidated silently, and both grids are reloaded with the saved line
                        // selected by its key.
                        ucAtendimentoFaturamento.IsLoadedValores = false;
                        ucAtendimentoFaturamento.LoadValores(ucAtendimentoFaturamento.IsLoadedValores);
                        ucAtendimentoFaturamento.SilentValidateNovoFaturamento();
                        gridAtendimentoItens.ReloadGrid();
                        gridAtendimentoItens.GridPanel.RowSelecionModel.SelectById(atendimentoItem.PrimaryKey);

                        gridProdutos.ReloadGrid();

                        // SaveAtendimento is called after the item transaction has already
                        // committed, so it is not part of that transaction.
                        SaveAtendimento();

                        // Without the scanner, the window stays open for the next item only when
                        // the items tab is active, with its fields cleared and focus back on the
                        // product search; otherwise the window is hidden.
                        if (!isLeitorProduto)
                        {
                            if (this.tabAtendimento.ActiveTab == this.pnlItens)
                            {
                                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

                                txtProdutoConsulta.Focus();
                            }
                            else
                            {
                                windowProduto.Hide();
                            }
                        }
                        else
                        {
                            // In scanner mode the window is cleared, then chkLeitorProduto is
                            // restored and the quantity reset to 1. Focus returns to the search
                            // field after a 300 ms timeout, so the next scan lands there.
                            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

                            this.chkLeitorProduto.Checked = isLeitorProduto;

                            this.txtProdutoQuantidade.SetTextValue(1);

                            ControlUtils.Call(ExtHelper
                                .SetTimeout(ExtHelper
                                .SetFocus(this.txtProdutoConsulta), 300));
                        }

                        // After each confirmation the item vendedor field is reset to the
                        // atendimento's own vendedor, with its name filled for display.
                        txtVendedorItem.SearchEntity(
                               EntityUtils
                                    .FillEntity(
                                        this.Atendimento.Vendedor,
                                        VendedorNomeExpressionList));

                        // chkEntrega is checked again when the default-delivery option is on;
                        // otherwise it keeps whatever the clearing above left.
                        if (this.chkEntregaDefault.Checked)
                            this.chkEntrega.Checked = true;

                        // An edit always closes the window, even where the branches above would
                        // have kept it open.
                        if (isUpdate)
                            windowProduto.Hide();

                        // Clearing the key makes the next confirmation an insert.
                        hiddenProdutoPrimaryKey.StatelessValue = null;
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
            finally
            {
                // On every exit, validation failures included, hiddenTipoFinalizacao is cleared
                // and the footer's balance display is turned off.
                hiddenTipoFinalizacao.StatelessValue = null;
                ucAtendimentoInformacoesFooter.MostrarEquilibrioValor(false);
            }
        }

        /// <summary>
        /// Cancelling a service line changes no data here. It re-reads only the atendimento's state
        /// and blocks a non-open atendimento the same way as ConfirmarProduto. It then requires the
        /// selected line to be Valido and hands its key to ucDesistenciaMotivo with the
        /// service-item cancellation type. Errors here go through ShowApplicationError rather than
        /// ShowMessageBox.
        /// </summary>
        protected void menuCancelarServicoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.Atendimento = new AtendimentoVO();
                ManagedEntityUtils.SetPrimaryKey(this.Atendimento, HiddenAtendimento.StatelessValue.FormatString());
                // Only the state columns are loaded, which is all the open check needs, and
                // this.Atendimento is replaced with this reduced copy.
                this.Atendimento = EntityUtils.FillEntity(this.Atendimento, AtendimentoEstadoExpressionList);

                if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");

                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));

                    throw new Exception("O atendimento foi fechado.");
                }

                ServicoItemVO servicoSelecionado = new ServicoItemVO();
                servicoSelecionado = gridServicoItens.GridPanel.GetSelectedEntity<ServicoItemVO>(ServicoItemEstadoExpressionList);

                if (servicoSelecionado.Estado != ServicoItemEstadoEnum.Valido)
                    throw new Exception("Apenas itens válidos podem ser cancelados.");

                ucDesistenciaMotivo.ShowAtendimento(servicoSelecionado.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoServicoItem);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuCancelarVendaItem_Click(object sender, DirectEventArgs e)
        {
            // The menu click and the client-side direct call share the same cancellation path.
            CancelarVendaItem();
        }

        /// <summary>
        /// Exposed as an Ext.NET DirectMethod in the page namespace, so client script can call it
        /// directly; ShowMask masks the page while the call runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void CancelarVendaItem()
        {
            try
            {
                this.Atendimento = new AtendimentoVO();
                ManagedEntityUtils.SetPrimaryKey(this.Atendimento, HiddenAtendimento.StatelessValue.FormatString());
                // As in the service path, only the state columns are filled, and this.Atendimento
                // now holds this reduced copy.
                this.Atendimento = EntityUtils.FillEntity(this.Atendimento, AtendimentoEstadoExpressionList);

                if (this.Atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    ControlUtils.ShowMessageBox("Não é possível alterar um atendimento que não está aberto.");

                    ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));

                    throw new Exception("O atendimento foi fechado.");
                }

                AtendimentoItemVO atendimentoSelecionado = new AtendimentoItemVO();
                // The selected grid row is read with only its state columns, which the Valido
                // check below uses.
                atendimentoSelecionado = gridAtendimentoItens.GridPanel.GetSelectedEntity<AtendimentoItemVO>(AtendimentoItemEstadoExpressionList);

                // Only active product lines may be cancelled. The reason is collected with the
                // product item's cancellation type; services use their own.
                if (atendimentoSelecionado.Estado != AtendimentoItemEstadoEnum.Valido)
                    throw new Exception("Apenas itens válidos podem ser cancelados.");

                ucDesistenciaMotivo.ShowAtendimento(atendimentoSelecionado.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimentoItem);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}
