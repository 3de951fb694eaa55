/*
 * Fills the product window of the counter-service form with the values of an existing service item
 * so it can be edited, or only viewed when the operation is not Editar. Editing first calls the
 * routine that clears the service's final discount, surcharge and other-expense figures and its
 * billing, then enables the window's fields; any other operation disables them. The product code,
 * description and the grade and equivalence buttons are always locked, so the product itself
 * cannot change. When the company uses the wholesale-by-minimum-quantity preference, the table
 * price and the hidden wholesale fields come from a product lookup; otherwise the item's own sale
 * price is shown.
 */
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using Veltatec.Serialization;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        #region Methods

        /// <summary>
        /// operacaoTipo defaults to Editar, so callers that omit it get an editable window.
        /// </summary>
        public void AbrirWindowAtendimentoItemParaEdicao(AtendimentoItemVO atendimentoItem, OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar)
        {
            try
            {
                decimal precoTabela;

                if (operacaoTipo == OperacaoTipoEnum.Editar)
                {
                    AtendimentoVO atendimento = atendimentoItem.Atendimento;

                    // Runs before any field is filled, passing the item's parent service and true.
                    ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentosEAtualizarInterface(atendimento, true);

                    ControlUtils.HabilitaTodosOsCamposNoContainer(this.windowProduto, true);
                }
                else
                {
                    ControlUtils.HabilitaTodosOsCamposNoContainer(this.windowProduto, false);
                }

                Configurar_btnExibirPontoEquilibrioItem();

                // Keeps the edited item's key in a hidden field on the page.
                hiddenProdutoPrimaryKey.StatelessValue = atendimentoItem.PrimaryKey;

                txtProdutoConsulta.Text = atendimentoItem.ProdutoEmbalagem.Id.FormatInteger();
                txtProdutoConsultaDescricao.Text = atendimentoItem.ProdutoEmbalagem.Descricao;
                txtProdutoConsulta.Disabled = true;
                txtProdutoConsultaDescricao.Disabled = true;
                ControlUtils.CallJavascript(ExtHelper.SetEnable(btnProdutoGrade, false));
                ControlUtils.CallJavascript(ExtHelper.SetEnable(btnProdutoEquivalencia, false));

                // Falls back to the service's seller when the item has none.
                txtVendedorItem.SearchEntity(atendimentoItem.Vendedor ?? atendimentoItem.Atendimento.Vendedor);
                txtServicoItem.SearchEntity(atendimentoItem.ServicoItem);

                // Default shown table price; it changes only on the wholesale path below.
                precoTabela = atendimentoItem.PrecoVenda;

                if (PreferenciaEmpresaAtendimentoBusiness.IsUtilizarPrecoAtacadoQtdMinima(PageUtils.GetEmpresaLogada(this.Page)))
                {
                    ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
                    // Reads only the minimum quantity, sale price and wholesale price for this
                    // packaging, price table and company.
                    produtoConsulta = EntityUtils.GetEntityByCriteria<ProdutoConsultaVW>(produtoConsulta, ExpressionList.New(() => produtoConsulta.QtdeMinimaPrecoAtacado, () => produtoConsulta.PrecoVenda, () => produtoConsulta.PrecoAtacado), DetachedCriteria.New(() => produtoConsulta.ProdutoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id, () => produtoConsulta.TabelaPreco.Id == atendimentoItem.IdTabelaPreco, () => produtoConsulta.Empresa.Id == atendimentoItem.Atendimento.Empresa.Id));

                    decimal qtdeMinimaPrecoAtacado = decimal.Zero;
                    decimal valorPrecoAtacado = decimal.Zero;

                    // Wholesale counts only when both values are positive and cheaper than retail,
                    // e.g. minimum 10, wholesale 8.00, retail 10.00.
                    if (produtoConsulta.QtdeMinimaPrecoAtacado > decimal.Zero &&
                        produtoConsulta.PrecoAtacado > decimal.Zero &&
                        produtoConsulta.PrecoAtacado < produtoConsulta.PrecoVenda)
                    {
                        // With that example, an item of quantity 12 shows the item's stored
                        // wholesale price as its table price, while quantity 5 keeps PrecoVenda.
                        if (produtoConsulta.QtdeMinimaPrecoAtacado > decimal.Zero &&
                            atendimentoItem.Quantidade >= produtoConsulta.QtdeMinimaPrecoAtacado)
                        {
                            precoTabela = atendimentoItem.PrecoAtacado;
                        }

                        qtdeMinimaPrecoAtacado = produtoConsulta.QtdeMinimaPrecoAtacado;
                        valorPrecoAtacado = produtoConsulta.PrecoAtacado;
                    }

                    // The hidden minimum and wholesale price stay zero when the rule above fails;
                    // the retail price is stored either way.
                    hiddenProdutoQtdMinimaAtacado.SetValue(qtdeMinimaPrecoAtacado);
                    hiddenProdutoValorAtacado.SetValue(valorPrecoAtacado);
                    hiddenProdutoValorVenda.SetValue(produtoConsulta.PrecoVenda);
                }

                txtProdutoQuantidade.SetTextValue(atendimentoItem.Quantidade, false);
                txtProdutoPrecoTabela.SetTextValue(precoTabela, false);
                txtProdutoDescontoPercentualPermitido.SetTextValue(atendimentoItem.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual, false);
                txtProdutoPreco.SetTextValue(atendimentoItem.ValorUnitarioLiquido, false);
                txtProdutoDescontoPercentual.SetTextValue(atendimentoItem.DescontoProdutoPercentual, false);
                // Unit fields are the item totals divided by quantity, e.g. a discount of 6.00
                // over 3 units shows 2.00; a zero quantity throws DivideByZeroException here and
                // on the surcharge and other-expense lines. The percentage is the same for the
                // unit and total fields.
                txtProdutoDescontoValor.SetTextValue(atendimentoItem.DescontoProdutoValor / atendimentoItem.Quantidade, false);
                txtProdutoDescontoPercentualTotal.SetTextValue(atendimentoItem.DescontoProdutoPercentual, false);
                txtProdutoDescontoValorTotal.SetTextValue(atendimentoItem.DescontoProdutoValor, false);
                txtProdutoAcrescimoPercentual.SetTextValue(atendimentoItem.AcrescimoProdutoPercentual, false);
                txtProdutoAcrescimoValor.SetTextValue(atendimentoItem.AcrescimoProdutoValor / atendimentoItem.Quantidade, false);
                txtProdutoAcrescimoPercentualTotal.SetTextValue(atendimentoItem.AcrescimoProdutoPercentual, false);
                txtProdutoAcrescimoValorTotal.SetTextValue(atendimentoItem.AcrescimoProdutoValor, false);
                txtProdutoOutrasDespesasPercentual.SetTextValue(atendimentoItem.OutrasDespesasProdutoPercentual, false);
                txtProdutoOutrasDespesasValor.SetTextValue(atendimentoItem.OutrasDespesasProdutoValor / atendimentoItem.Quantidade, false);
                txtProdutoOutrasDespesasPercentualTotal.SetTextValue(atendimentoItem.OutrasDespesasProdutoPercentual, false);
                txtProdutoOutrasDespesasValorTotal.SetTextValue(atendimentoItem.OutrasDespesasProdutoValor, false);
                txtProdutoPrecoLiquido.SetTextValue(atendimentoItem.ValorTotalLiquido, false);
                chkEntrega.Checked = atendimentoItem.IsEntrega;
                // The product reader box always starts unchecked when an item is opened.
                chkLeitorProduto.Checked = false;

                // Shows the window and focuses the product code field in one script call.
                ControlUtils.Call(ExtHelper.Show(windowProduto) +
                                  txtProdutoConsulta.SetFocus());
            }
            catch
            {
                // Rethrows with the original stack, so any failure reaches the caller unchanged.
                throw;
            }
        }

        #endregion
    }
}
