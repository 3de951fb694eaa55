/*
 * Handles the simplified price-formation dialog for one supplier-invoice item, as part of a larger
 * page class. The load methods fill two sets of text fields: the "Novo" fields, where money values
 * are scaled by a proportion, and the "Anterior" fields, which show the previous values unchanged.
 * The calculate button reads the Novo fields into TributacaoArgs, runs
 * TributacaoBusiness.CalcularValores, writes cost, markup and sale price back, and raises a hidden
 * flag. The confirm button builds a price-formation item from per-unit values of the stored
 * invoice item plus the dialog fields, saves it, closes the window and reloads both grids. All of
 * these methods share the dialog's text fields and the hidden fields that hold encrypted keys.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities;
using PelnoDex.Business;
using PelnoDex.Web.Gui.Web;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Business.Cadastros;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.SqlBuilder;
using Veltatec.NFe.Client;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Cadastros.Produto;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        /*
         * Métodos para a formação de preço simplificada
         * Inicio
         */

        #region "Dados Formação de Preço Simplificada"

        
        public void btnConfirmarFormacaoPrecoSimplificada_Click(object sender, DirectEventArgs e)
        {
            // Any exception from validation, loading or saving is shown in a message box and not
            // rethrown, so the window stays open with its values intact.
            try
            {
                // When validation fails, nothing is loaded or saved and the dialog is left as it
                // is.
                if (!ValidateFormacaoPrecoSimplificadaNovo())
                    return;

                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // The empty instance only serves as a template for the criteria expressions and is
                // replaced by the loaded entity. The key comes from the hidden field, which is
                // passed through FormatString and then decrypted, and the load also brings in the
                // item's packaging id and tax rule.
                notaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria(notaFiscalFornecedorItem,
                    ExpressionList.New(
                        () => notaFiscalFornecedorItem,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria),
                    DetachedCriteria.NewFromKeys(notaFiscalFornecedorItem,
                        EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFiscalFornecedorItemSimplificadaNovo.StatelessValue))));

                // The logged-in company decides which price table is used as the default for the
                // new item.
                EmpresaVW notaFiscalEmpresaVWLogada = PageUtils.GetEmpresaVWLogada(this.Page);

                TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(notaFiscalEmpresaVWLogada);

                ProdutoEmbalagemVO embalagemSelecionada = new ProdutoEmbalagemVO();
                // Only the Id of the packaging chosen in the selector is loaded, which is enough
                // to link it to the new item.
                embalagemSelecionada = txtProdutoEmbalagemFormacaoSimplificada.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(
                    () => embalagemSelecionada.Id));

                // Gets the invoice-level price formation that the new item belongs to, keyed by
                // the invoice's decrypted primary key.
                NotaFiscalFornecedorFormacaoPrecoVO notaFiscalFormacaoPreco = GetNotaFiscalFormacaoPreco(
                    EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

                NotaFiscalFornecedorFormacaoPrecoItemVO notaFiscalFornecedorFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
                
                // Atributos
                notaFiscalFornecedorFormacaoPrecoItem.TabelaPreco = tabelaPrecoPadrao;
                // The packaging comes from the dialog selector, not from the invoice item loaded
                // above.
                notaFiscalFornecedorFormacaoPrecoItem.ProdutoEmbalagem = embalagemSelecionada;
                notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco = notaFiscalFormacaoPreco;
                notaFiscalFornecedorFormacaoPrecoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                notaFiscalFornecedorFormacaoPrecoItem.DataUltimaAlteracao = DateTime.Now;
                // The IPI percentage is copied as is, while the values below are turned from item
                // totals into per-unit amounts.
                notaFiscalFornecedorFormacaoPrecoItem.AliquotaIpiEntradaPercentual = notaFiscalFornecedorItem.IpiPercentual;
                // Each total is divided by the item quantity and rounded to two places. For
                // example, an IpiValor of 10.00 with a quantity of 3 gives 3.333…, which is stored
                // as 3.33.
                notaFiscalFornecedorFormacaoPrecoItem.AliquotaIpiEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IpiValor / notaFiscalFornecedorItem.Quantidade, 2);
                notaFiscalFornecedorFormacaoPrecoItem.DescontoValorEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.DescontoValor / notaFiscalFornecedorItem.Quantidade, 2);
                notaFiscalFornecedorFormacaoPrecoItem.FreteValorEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.FreteValor / notaFiscalFornecedorItem.Quantidade, 2);
                notaFiscalFornecedorFormacaoPrecoItem.OutrasDespesasEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.OutrasDespesas / notaFiscalFornecedorItem.Quantidade, 2);
                notaFiscalFornecedorFormacaoPrecoItem.AliquotaIcmsStEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IcmsStValor / notaFiscalFornecedorItem.Quantidade, 2);
                // Prices and markup are taken exactly as shown in the dialog and are not
                // recalculated here, so whatever the fields hold at confirm time is what gets
                // saved.
                notaFiscalFornecedorFormacaoPrecoItem.PrecoCompra = txtPrecoCompraSimplificadaNovo.GetDecimalValue();
                notaFiscalFornecedorFormacaoPrecoItem.PrecoCusto = txtPrecoCustoSimplificadaNovo.GetDecimalValue();
                notaFiscalFornecedorFormacaoPrecoItem.MarkUpPercentual = txtMarkUpPercentualSimplificadaNovo.GetDecimalValue();
                notaFiscalFornecedorFormacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaSimplificadaAnterior.GetDecimalValue();
                // The fiscal break-even price is read from the "TabelaDois" field of the new
                // values.
                notaFiscalFornecedorFormacaoPrecoItem.PrecoEquilibrioFiscal = txtPrecoVendaTabelaDoisSimplificadaNovo.GetDecimalValue();
                notaFiscalFornecedorFormacaoPrecoItem.PrecoVenda = txtPrecoVendaSimplificadaNovo.GetDecimalValue();
                // Links the new item back to the invoice item it was formed from.
                notaFiscalFornecedorFormacaoPrecoItem.NotaFiscalFornecedorItemPrimaryKey = notaFiscalFornecedorItem.PrimaryKey;

                /*Salvar os dados na classe de negócio*/
                SaveNotaFiscalFornecedorFormacaoPrecoSimplificada(notaFiscalFornecedorFormacaoPrecoItem);

                // These steps run only after the save succeeds, so the grids show the new item and
                // a failed save leaves the window open.
                windowFormacaoPrecoSimplificada.Hide();
                gridFormacoesPreco.Reload();
                gridProdutos.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// Fills the editable Novo fields from a base formation. Purchase, discount, IPI value,
        /// other expenses, freight, ICMS ST and cost are multiplied by proporcao, while percentages
        /// and sale prices are not. For example, with proporcao 0.5 and PrecoCompra 20, the field
        /// shows 10, but PrecoVenda and MarkUpPercentual keep their base values. The default of 1
        /// leaves every value unscaled.
        /// </summary>
        private void CarregarFormacaoPrecoSimplificadaNovo(FormacaoPrecoBaseVO formacaoPrecoBase, decimal proporcao = 1)
        {
            try
            {
                txtPrecoCompraSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoCompra * proporcao, false);
                txtDescontoValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor * proporcao, false);
                txtIpiPercentualSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual, false);
                txtIpiValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor * proporcao, false);
                txtOutrasDespesasValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor * proporcao, false);
                txtFreteValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor * proporcao, false);
                txtIcmsStValorSimplificadaNovo.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor * proporcao, false);
                txtPrecoCustoSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoCusto * proporcao, false);
                txtMarkUpPercentualSimplificadaNovo.SetTextValue(formacaoPrecoBase.MarkUpPercentual, false);
                // The same unscaled PrecoVenda seeds both the sale price and the suggested sale
                // price that the calculation later reads.
                txtPrecoVendaSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda, false);
                txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoVenda, false);
                txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(formacaoPrecoBase.PrecoEquilibrioFiscal, false);
            }
            catch
            {
                // The rethrow passes errors to the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Método que efetua o calculo da markup e preço de venda do item.
        /// </summary>
        private void CalcularValoresSimplificadaNovo(bool isApenasEntrada = false)
        {
            try
            {
                ProdutoEmbalagemVO embalagemSelecionada = new ProdutoEmbalagemVO();
                // Loads the packaging with its tax rule fields, because the calculation needs the
                // rule and its ICMS ST setting.
                embalagemSelecionada = txtProdutoEmbalagemFormacaoSimplificada.GetEntity<ProdutoEmbalagemVO>(
                    ExpressionList.New(
                        () => embalagemSelecionada.Id,
                        () => embalagemSelecionada.RegraTributaria.Id,
                        () => embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id,
                        () => embalagemSelecionada.RegraTributaria.IsUsarIcmsStNotaEntrada));

                RegraTributariaVO regraTributaria = embalagemSelecionada.RegraTributaria;
                // Without a tax rule, an error notification is shown and the method returns before
                // the fields or the calculated flag are touched.
                if (regraTributaria == null)
                {
                    ControlUtils.ShowNotificationError("Regra tributaria do item inválida.");
                    return;
                }

                TributacaoArgs tributacaoArgs = new TributacaoArgs();
                tributacaoArgs.IsCalcularPrecoPorMarkUp = true;
                // The arguments mirror the Novo fields. The ICMS ST value is passed only when the
                // rule's IsUsarIcmsStNotaEntrada is set; otherwise that field is ignored.
                tributacaoArgs.PrecoInicial = txtPrecoCompraSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.PrecoVendaSugerido = txtPrecoVendaSugeridoSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoFreteValor = txtFreteValorSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoOutrasDespesasValor = txtOutrasDespesasValorSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoDescontosValor = txtDescontoValorSimplificadaNovo.GetDecimalValue();

                // Utilizar quando for referente ao produto e CST for ST
                if (regraTributaria.IsUsarIcmsStNotaEntrada)
                    tributacaoArgs.ImpostoIcmsStValor = txtIcmsStValorSimplificadaNovo.GetDecimalValue();

                tributacaoArgs.ImpostoIpiPercentual = txtIpiPercentualSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoIpiValor = txtIpiValorSimplificadaNovo.GetDecimalValue();

                // These three invoicing-cost fields are read here but are not set by the load or
                // clear methods in this part.
                tributacaoArgs.ImpostoFreteFaturamentoValor = txtFreteFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoImpostosFaturamentoValor = txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoOutrosFaturamentoValor = txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.PrecoMarkUpPercentual = txtMarkUpPercentualSimplificadaNovo.GetDecimalValue();

                // The regime fiscal id of the logged-in company is passed so the calculation can
                // apply the company's tax regime.
                tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(this.Page)).Id;

                // IsCalcularPrecoPorMarkUp is true, so the sale price is derived from the markup
                // percentage entered.
                TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

                // Only the four outputs are written back. The purchase and tax inputs stay as the
                // user typed them, and unlike the load methods these calls pass no second
                // argument.
                txtPrecoCustoSimplificadaNovo.SetTextValue(tributacaoResult.PrecoCusto);
                txtMarkUpPercentualSimplificadaNovo.SetTextValue(tributacaoResult.MarkUp);
                txtMarkUpValorSimplificadaNovo.SetTextValue(tributacaoResult.MarkUpValor);
                txtPrecoVendaSimplificadaNovo.SetTextValue(tributacaoResult.PrecoVenda);

                // The flag is set only after a calculation finishes, and it is stored as the
                // integer form of true.
                hiddenIsValoresCalculadosNovo.StatelessValue = ConvertibleUtils.ToInteger(true);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Método que limpa os valores da formacao de preço simplificada nova.
        /// </summary>
        private void LimparFormacaoPrecoSimplificadaNovo()
        {
            try
            {
                // Zeroes all thirteen Novo fields, including the markup value, which the load
                // method does not set.
                txtPrecoCompraSimplificadaNovo.SetTextValue(0, false);
                txtDescontoValorSimplificadaNovo.SetTextValue(0, false);
                txtIpiPercentualSimplificadaNovo.SetTextValue(0, false);
                txtIpiValorSimplificadaNovo.SetTextValue(0, false);
                txtOutrasDespesasValorSimplificadaNovo.SetTextValue(0, false);
                txtFreteValorSimplificadaNovo.SetTextValue(0, false);
                txtIcmsStValorSimplificadaNovo.SetTextValue(0, false);
                txtPrecoCustoSimplificadaNovo.SetTextValue(0, false);
                txtMarkUpPercentualSimplificadaNovo.SetTextValue(0, false);
                txtMarkUpValorSimplificadaNovo.SetTextValue(0, false);
                txtPrecoVendaSimplificadaNovo.SetTextValue(0, false);
                txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(0, false);
                txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(0, false);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Método que efetua o calculo da formação de preço do item na dialog simplificado.
        /// </summary>
        private void btnCalcularValoresSimplificadaNovo_GenericEvent(object sender, DirectEventArgs e)
        {
            try
            {
                // Errors from the calculation are shown as a notification instead of a message
                // box, and the dialog stays open.
                CalcularValoresSimplificadaNovo(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message, null);
            }
        }

        /// <summary>
        /// Shows the previous formation's values without scaling. The markup value field shows
        /// LucroValor. The second table's sale price is set only when a second base is given;
        /// otherwise that field keeps its earlier content, so clearing first avoids showing a stale
        /// value.
        /// </summary>
        private void CarregarFormacaoPrecoSimplificadaAnterior(FormacaoPrecoBaseVO formacaoPrecoBase, FormacaoPrecoBaseVO formacaoPrecoBaseDois)
        {
            try
            {
                txtPrecoCompraSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoCompra, false);
                txtDescontoValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor, false);
                txtIpiPercentualSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual, false);
                txtIpiValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor, false);
                txtOutrasDespesasValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor, false);
                txtFreteValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor, false);
                txtIcmsStValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor, false);
                txtPrecoCustoSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoCusto, false);
                txtMarkUpPercentualSimplificadaAnterior.SetTextValue(formacaoPrecoBase.MarkUpPercentual, false);
                txtMarkUpValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.LucroValor, false);
                txtPrecoVendaSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoVenda, false);

                if (formacaoPrecoBaseDois != null)
                {
                    txtPrecoVendaTabelaDoisSimplificadaAnterior.SetTextValue(formacaoPrecoBaseDois.PrecoVenda, false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Método que limpa os valores da formacao de preço simplificada antiga.
        /// </summary>
        private void LimparFormacaoPrecoSimplificadaAnterior()
        {
            try
            {
                // Zeroes all twelve Anterior fields, including the second table's sale price,
                // which the load method may leave untouched.
                txtPrecoCompraSimplificadaAnterior.SetTextValue(0, false);
                txtDescontoValorSimplificadaAnterior.SetTextValue(0, false);
                txtIpiPercentualSimplificadaAnterior.SetTextValue(0, false);
                txtIpiValorSimplificadaAnterior.SetTextValue(0, false);
                txtOutrasDespesasValorSimplificadaAnterior.SetTextValue(0, false);
                txtFreteValorSimplificadaAnterior.SetTextValue(0, false);
                txtIcmsStValorSimplificadaAnterior.SetTextValue(0, false);
                txtPrecoCustoSimplificadaAnterior.SetTextValue(0, false);
                txtMarkUpPercentualSimplificadaAnterior.SetTextValue(0, false);
                txtMarkUpValorSimplificadaAnterior.SetTextValue(0, false);
                txtPrecoVendaSimplificadaAnterior.SetTextValue(0, false);
                txtPrecoVendaTabelaDoisSimplificadaAnterior.SetTextValue(0, false);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        /*
         * Métodos para a formação de preço simplificada
         * Fim
         */

        public new WMGenericBase Master
        {
            get
            {
                // The cast throws InvalidCastException if the page's master is not a
                // WMGenericBase.
                return (WMGenericBase)Page.Master;
            }
        }
    }
}
