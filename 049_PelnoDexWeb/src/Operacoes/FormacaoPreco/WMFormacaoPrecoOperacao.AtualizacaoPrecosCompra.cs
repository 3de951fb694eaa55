/*
 * Carries purchase costs from an operation's origin items into the default price table and the
 * product packagings, and saves a simplified price formation entered in a popup window.
 * AtualizarPrecosCompra reads the operation key from a hidden field and loads the origin items.
 * For each item it rescales the unit price, freight, other expenses, discounts and per-unit taxes
 * to every packaging of the same product. It runs them through TributacaoBusiness.CalcularValores
 * and saves the resulting purchase, effective and cost prices.
 * BtnConfirmarFormacaoPrecoSimplificada_Click builds one OperacaoFormacaoPrecoItemVO from the
 * window's fields and saves it, while StatusPrecoRenderer colours grid rows by the direction of
 * the price change.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ext.Net;
using PelnoDex.Business.Cadastros.Grade;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Renderer = PelnoDex.Web.UI.Rendering.Renderer;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {

        /// <summary>
        /// Works on every origin item of the current operation, first the formation rows of the
        /// company's default price table and then the product's packaging rows, and shows one
        /// success notification only after all items are processed without an exception.
        /// </summary>
        private void AtualizarPrecosCompra()
        {
            EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            // The hidden field holds the operation key encrypted, so it is formatted to a string
            // and decrypted before the origin items are looked up.
            string pk = EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue));
            IList<IFormacaoPrecoItemOrigem> operacaoItensOrigem = GetItemOrigemList(pk);

            // The default table is read once, before the loop, and filters every formation query
            // below, so rows in other tables are not touched.
            TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
            foreach (var operacaoItemOrigem in operacaoItensOrigem)
            {
                FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();

                // Selects the formation rows whose packaging belongs to the same product as the
                // origin item, in any packaging size, within the default table; the expression
                // list names the packaging id and size, which the factor below reads.
                IList<FormacaoPrecoVO> formacoesPreco = EntityUtils.GetAll(formacaoPrecoVO,
                    ExpressionList.New(() => formacaoPrecoVO.ProdutoEmbalagem.Id, () => formacaoPrecoVO.ProdutoEmbalagem.QtdeEmbalagem),
                    DetachedCriteria.New(() => formacaoPrecoVO.ProdutoEmbalagem.Produto.Id == operacaoItemOrigem.ProdutoEmbalagem.Produto.Id,
                        () => formacaoPrecoVO.TabelaPreco.Id == tabelaPrecoPadrao.Id));

                foreach (var formacaoPreco in formacoesPreco)
                {
                    // The factor converts a value per origin packaging into a value per this row's
                    // packaging: with a row packaging of 12 units and an origin packaging of 6,
                    // fator is 12 / 6 = 2.
                    var fator = ConvertibleUtils.ToDecimal(formacaoPreco.ProdutoEmbalagem.QtdeEmbalagem) / ConvertibleUtils.ToDecimal(operacaoItemOrigem.ProdutoEmbalagem.QtdeEmbalagem);

                    formacaoPreco.UsuarioUltimaAlteracao = usuarioLogado;
                    formacaoPreco.DataUltimaAlteracao = DateTime.Now;

                    // Purchase price is the origin's gross unit price scaled by the factor and
                    // rounded to two places, e.g. 10.00 * 2 = 20.00.
                    formacaoPreco.PrecoCompra = MathUtils.RoundD(operacaoItemOrigem.ValorUnitarioBruto * fator, 2);

                    // The tax calculation starts from the new purchase price with both suggested
                    // sale prices at zero, so only the entry-side values in the result are used
                    // below.
                    TributacaoArgs tributacao = new TributacaoArgs();
                    tributacao.PrecoInicial = formacaoPreco.PrecoCompra;
                    tributacao.PrecoVendaSugerido = decimal.Zero;
                    tributacao.PrecoAtacadoSugerido = decimal.Zero;
                    // Freight, other expenses and discounts are totals for the item line, so each
                    // is first divided by the item quantity and then scaled: freight 30 over
                    // quantity 10 is 3 per origin packaging, times fator 2 gives 6.00.
                    tributacao.ImpostoFreteValor = MathUtils.RoundD(operacaoItemOrigem.FreteValor / operacaoItemOrigem.Quantidade * fator, 2);
                    tributacao.ImpostoOutrasDespesasValor = MathUtils.RoundD(operacaoItemOrigem.OutrasDespesas / operacaoItemOrigem.Quantidade * fator, 2);
                    tributacao.ImpostoDescontosValor = MathUtils.RoundD(operacaoItemOrigem.DescontoValor / operacaoItemOrigem.Quantidade * fator, 2);
                    // Percentages are copied unchanged, because a rate does not depend on
                    // packaging size; only money amounts are multiplied by the factor.
                    tributacao.ImpostoIcmsPercentual = operacaoItemOrigem.IcmsPercentual;
                    // Exempted ICMS, tax base (pauta) and FCP-ST amounts are scaled by the factor
                    // without dividing by quantity, unlike freight, expenses and discount above.
                    tributacao.ImpostoIcmsDesoneradoValor = MathUtils.RoundD(operacaoItemOrigem.IcmsDesoneradoValor * fator, 2);
                    tributacao.ImpostoReducaoIcmsPercentual = operacaoItemOrigem.ReducaoIcmsPercentual;
                    tributacao.ImpostoReducaoIcmsStPercentual = operacaoItemOrigem.ReducaoIcmsStPercentual;
                    tributacao.ImpostoIcmsCreditoStPercentual = operacaoItemOrigem.IcmsStCreditoPercentual;
                    tributacao.ImpostoIcmsStPercentual = operacaoItemOrigem.IcmsStPercentual;
                    tributacao.ImpostoMvaStPercentual = operacaoItemOrigem.MvaPercentual;
                    tributacao.ImpostoPautaValor = MathUtils.RoundD(operacaoItemOrigem.PautaValor * fator, 2);
                    tributacao.ImpostoFcpStValor = MathUtils.RoundD(operacaoItemOrigem.FcpStValor * fator, 2);
                    tributacao.ImpostoIpiPercentual = operacaoItemOrigem.IpiPercentual;
                    tributacao.ImpostoPisPercentual = operacaoItemOrigem.PisPercentual;
                    tributacao.ImpostoCofinsPercentual = operacaoItemOrigem.CofinsPercentual;
                    // The company's fiscal regime is looked up again for every formation row and
                    // passed by id to the tax calculation.
                    tributacao.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(empresa, false).Id;

                    TributacaoResult result = TributacaoBusiness.CalcularValores(tributacao);

                    // Percentages for freight, expenses, discounts and exempted ICMS come from the
                    // calculation result, while the tax rates below are copied straight from the
                    // origin item.
                    formacaoPreco.FreteValorEntradaPercentual = result.ImpostoFretePercentual;
                    formacaoPreco.OutrasDespesasEntradaPercentual = result.ImpostoOutrasDespesasPercentual;
                    formacaoPreco.DescontoValorEntradaPercentual = result.ImpostoDescontosPercentual;
                    formacaoPreco.AliquotaIcmsEntradaPercentual = operacaoItemOrigem.IcmsPercentual;
                    formacaoPreco.IcmsDesoneradoEntradaPercentual = result.ImpostoIcmsDesoneradoPercentual;
                    formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual = operacaoItemOrigem.IcmsStCreditoPercentual;
                    formacaoPreco.AliquotaReducaoIcmsEntradaPercentual = operacaoItemOrigem.ReducaoIcmsPercentual;
                    formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = operacaoItemOrigem.ReducaoIcmsStPercentual;
                    formacaoPreco.AliquotaIcmsStEntradaPercentual = operacaoItemOrigem.IcmsStPercentual;
                    formacaoPreco.MvaEntradaPercentual = operacaoItemOrigem.MvaPercentual;
                    // Pauta and FCP-ST entry values take the scaled inputs built above rather than
                    // values from the calculation result.
                    formacaoPreco.PautaEntradaValor = tributacao.ImpostoPautaValor;
                    formacaoPreco.FcpStEntradaValor = tributacao.ImpostoFcpStValor;
                    formacaoPreco.AliquotaIpiEntradaPercentual = operacaoItemOrigem.IpiPercentual;
                    formacaoPreco.AliquotaPisEntradaPercentual = operacaoItemOrigem.PisPercentual;
                    formacaoPreco.AliquotaCofinsEntradaPercentual = operacaoItemOrigem.CofinsPercentual;
                    formacaoPreco.FreteValorEntradaValor = result.ImpostoFreteValor;
                    formacaoPreco.OutrasDespesasEntradaValor = result.ImpostoOutrasDespesasValor;
                    formacaoPreco.DescontoValorEntradaValor = result.ImpostoDescontosValor;
                    formacaoPreco.AliquotaIcmsEntradaValor = result.ImpostoIcmsValor;
                    formacaoPreco.IcmsDesoneradoEntradaValor = result.ImpostoIcmsDesoneradoValor;
                    formacaoPreco.AliquotaIcmsStCreditoEntradaValor = result.ImpostoCreditoIcmsStValor;
                    formacaoPreco.AliquotaReducaoIcmsEntradaValor = result.ImpostoReducaoIcmsValor;
                    formacaoPreco.AliquotaReducaoIcmsStEntradaValor = result.ImpostoReducaoIcmsStValor;
                    formacaoPreco.AliquotaIcmsStEntradaValor = result.ImpostoIcmsStValor;
                    formacaoPreco.MvaEntradaValor = result.ImpostoMvaStValor;
                    formacaoPreco.AliquotaIpiEntradaValor = result.ImpostoIpiValor;
                    formacaoPreco.AliquotaPisEntradaValor = result.ImpostoPisValor;
                    formacaoPreco.AliquotaCofinsEntradaValor = result.ImpostoCofinsValor;

                    // Effective purchase price and cost price are the final outputs of the tax
                    // calculation and are stored next to the purchase price.
                    formacaoPreco.PrecoEfetivoDeCompra = result.PrecoEfetivoDeCompra;
                    formacaoPreco.PrecoCusto = result.PrecoCusto;

                    // The expressions name the properties handed to SaveSingleOperation along with
                    // the entity, one call per formation row.
                    EntityUtils.SaveSingleOperation(formacaoPreco,
                        () => formacaoPreco.FreteValorEntradaPercentual,
                        () => formacaoPreco.OutrasDespesasEntradaPercentual,
                        () => formacaoPreco.DescontoValorEntradaPercentual,
                        () => formacaoPreco.AliquotaIcmsEntradaPercentual,
                        () => formacaoPreco.IcmsDesoneradoEntradaPercentual,
                        () => formacaoPreco.IcmsDesoneradoEntradaValor,
                        () => formacaoPreco.AliquotaIcmsStCreditoEntradaPercentual,
                        () => formacaoPreco.AliquotaReducaoIcmsEntradaPercentual,
                        () => formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual,
                        () => formacaoPreco.AliquotaIcmsStEntradaPercentual,
                        () => formacaoPreco.MvaEntradaPercentual,
                        () => formacaoPreco.PautaEntradaValor,
                        () => formacaoPreco.AliquotaIpiEntradaPercentual,
                        () => formacaoPreco.AliquotaPisEntradaPercentual,
                        () => formacaoPreco.AliquotaCofinsEntradaPercentual,
                        () => formacaoPreco.FreteValorEntradaValor,
                        () => formacaoPreco.OutrasDespesasEntradaValor,
                        () => formacaoPreco.DescontoValorEntradaValor,
                        () => formacaoPreco.AliquotaIcmsEntradaValor,
                        () => formacaoPreco.AliquotaIcmsStCreditoEntradaValor,
                        () => formacaoPreco.AliquotaReducaoIcmsEntradaValor,
                        () => formacaoPreco.AliquotaReducaoIcmsStEntradaValor,
                        () => formacaoPreco.AliquotaIcmsStEntradaValor,
                        () => formacaoPreco.MvaEntradaValor,
                        () => formacaoPreco.FcpStEntradaValor,
                        () => formacaoPreco.AliquotaIpiEntradaValor,
                        () => formacaoPreco.AliquotaPisEntradaValor,
                        () => formacaoPreco.AliquotaCofinsEntradaValor,
                        () => formacaoPreco.PrecoCompra,
                        () => formacaoPreco.PrecoEfetivoDeCompra,
                        () => formacaoPreco.PrecoCusto);
                }

                // After the formation rows, the packaging records of the same product also get the
                // new purchase price, in every packaging regardless of price table.
                ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();

                // Loads every packaging of the origin item's product, with only the packaging size
                // listed, since that is all the factor needs.
                IList<ProdutoEmbalagemVO> produtosEmbalagem = EntityUtils.GetAll(produtoEmbalagemVO,
                    ExpressionList.New(() => produtoEmbalagemVO.QtdeEmbalagem),
                    DetachedCriteria.New(() => produtoEmbalagemVO.Produto.Id == operacaoItemOrigem.ProdutoEmbalagem.Produto.Id));

                foreach (var produtoEmbalagem in produtosEmbalagem)
                {
                    // Same conversion as for formation rows: the packaging's size divided by the
                    // origin packaging's size.
                    var fator = ConvertibleUtils.ToDecimal(produtoEmbalagem.QtdeEmbalagem) / ConvertibleUtils.ToDecimal(operacaoItemOrigem.ProdutoEmbalagem.QtdeEmbalagem);

                    // Only the scaled gross unit price is written here; freight, discounts and
                    // taxes are not applied to the packaging's purchase price.
                    produtoEmbalagem.PrecoCompra = MathUtils.RoundD(operacaoItemOrigem.ValorUnitarioBruto * fator, 2);

                    EntityUtils.SaveSingleOperation(produtoEmbalagem,
                        () => produtoEmbalagem.PrecoCompra);
                }
            }

            ControlUtils.ShowNotification("Preços de Compra atualizados com sucesso.", Icon.ApplicationSideListOk, 3500);
        }

        /// <summary>
        /// Picks the status icon for a formation item by comparing the new sale price with the
        /// previous one: green when it went up, red when it went down, blue in every case where
        /// neither comparison holds, such as equal prices.
        /// </summary>
        public Renderer StatusPrecoRenderer(OperacaoFormacaoPrecoItemVO entityInstance)
        {
            if (entityInstance.PrecoVenda > entityInstance.PrecoVendaAnterior)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
            }
            else if (entityInstance.PrecoVenda < entityInstance.PrecoVendaAnterior)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
            }

            return new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() };
        }

        private bool ValidateFormacaoPrecoSimplificadaNovo()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                return false;
            }
        }

        #region Formação de Preço Simpificada

        /// <summary>
        /// Saves the price formation entered in the simplified window as a new item of the current
        /// operation; any exception from lookup, saving or reloading is shown in a message box, and
        /// the window stays open in that case.
        /// </summary>
        public void BtnConfirmarFormacaoPrecoSimplificada_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Validation failure ends the handler before anything is read or saved.
                if (!ValidateFormacaoPrecoSimplificadaNovo())
                {
                    return;
                }

                // The origin item's key is kept encrypted in a hidden field of the simplified
                // window and is decrypted before lookup.
                string itemOrigemPK = EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenItemOrigemSimplificadaNovo.StatelessValue));
                IFormacaoPrecoItemOrigem itemOrigem = GetItemOrigem(itemOrigemPK);

                EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);
                TabelaPrecoVO tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                // The packaging comes from the packaging field of the window, with only its id
                // listed.
                produtoEmbalagem = txtProdutoEmbalagemFormacaoSimplificada.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id));

                // The operation key is decrypted from the same hidden field AtualizarPrecosCompra
                // uses, so the new item is attached to the operation on screen.
                var operacaoFormacaoPreco = GetOperacaoFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue)), null);

                OperacaoFormacaoPrecoItemVO operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();
                operacaoFormacaoPrecoItem.TabelaPreco = tabelaPreco;
                operacaoFormacaoPrecoItem.ProdutoEmbalagem = produtoEmbalagem;
                operacaoFormacaoPrecoItem.OperacaoFormacaoPreco = operacaoFormacaoPreco;
                operacaoFormacaoPrecoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
                operacaoFormacaoPrecoItem.DataUltimaAlteracao = DateTime.Now;
                // Entry values here are per unit of the origin item, the line total divided by its
                // quantity and rounded to two places, with no packaging factor applied, unlike
                // AtualizarPrecosCompra.
                operacaoFormacaoPrecoItem.AliquotaIpiEntradaPercentual = itemOrigem.IpiPercentual;
                operacaoFormacaoPrecoItem.AliquotaIpiEntradaValor = MathUtils.RoundD(itemOrigem.IpiValor / itemOrigem.Quantidade, 2);
                operacaoFormacaoPrecoItem.DescontoValorEntradaValor = MathUtils.RoundD(itemOrigem.DescontoValor / itemOrigem.Quantidade, 2);
                operacaoFormacaoPrecoItem.FreteValorEntradaValor = MathUtils.RoundD(itemOrigem.FreteValor / itemOrigem.Quantidade, 2);
                operacaoFormacaoPrecoItem.OutrasDespesasEntradaValor = MathUtils.RoundD(itemOrigem.OutrasDespesas / itemOrigem.Quantidade, 2);
                operacaoFormacaoPrecoItem.AliquotaIcmsStEntradaValor = MathUtils.RoundD(itemOrigem.IcmsStValor / itemOrigem.Quantidade, 2);
                // Purchase, cost, markup, previous and new sale prices are taken as typed in the
                // window rather than recalculated here.
                operacaoFormacaoPrecoItem.PrecoCompra = txtPrecoCompraSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoCusto = txtPrecoCustoSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.MarkUpPercentual = txtMarkUpPercentualSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoCustoAnterior = txtPrecoCustoSimplificadaAnterior.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoCompraAnterior = txtPrecoCompraSimplificadaAnterior.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaSimplificadaAnterior.GetDecimalValue();
                // The fiscal balance price is filled from the second sale price field of the
                // window.
                operacaoFormacaoPrecoItem.PrecoEquilibrioFiscal = txtPrecoVendaTabelaDoisSimplificadaNovo.GetDecimalValue();
                operacaoFormacaoPrecoItem.PrecoVenda = txtPrecoVendaSimplificadaNovo.GetDecimalValue();
                // Keeping the origin item's key links the saved formation back to the item it was
                // built from.
                operacaoFormacaoPrecoItem.ItemPrimaryKey = itemOrigem.PrimaryKey;

                SaveOperacaoFormacaoPrecoSimplificada(operacaoFormacaoPrecoItem, false);

                // The window is hidden and both grids reload only after the save returns, so a
                // failed save leaves the entered values on screen.
                windowFormacaoPrecoSimplificada.Hide();

                GridFormacoesPreco.Reload();
                GridProdutos.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion
    }
}
