/*
 * Runs the simplified price-formation panel of the purchase price-formation page, which has two
 * sets of fields: "Novo" and "Anterior". For the "Novo" set, the code reads the selected
 * packaging's tax rule and the cost inputs typed on the form, packs them into a TributacaoArgs,
 * and hands them to TributacaoBusiness.CalcularValores. It then writes the returned cost, markup
 * and sale price back to the form and flags a hidden field. The "Anterior" set is filled from
 * stored FormacaoPrecoBaseVO records. Each set has its own method that resets its fields to zero,
 * and the button handler turns any calculation failure into a notification.
 */
using Veltatec.Base;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain;
using Veltatec.Domain.Contracts;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Relatorio;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using PNWUtils = PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        #region [ Atributos ]

        /// <summary>
        /// Casts the page's master to WMGenericBase; if the page is hosted by a master of any other
        /// type, reading this throws InvalidCastException.
        /// </summary>
        public WMGenericBase Master => (WMGenericBase)base.Master;

        /// <summary>
        /// Computes the "Novo" values in markup mode. It returns early, without touching any field,
        /// when the selected packaging has no tax rule. Any other failure propagates to the caller.
        /// </summary>
        private void CalcularValoresSimplificadaNovo(bool isApenasEntrada = false)
        {
            try
            {
                // The local must be definitely assigned before the lambdas below capture it, so it
                // gets a throwaway instance that GetEntity's result then replaces.
                ProdutoEmbalagemVO embalagemSelecionada = new ProdutoEmbalagemVO();
                // The expression list names the property paths the calculation reads: the
                // packaging Id, the tax rule, its output ICMS CST and the entry-invoice ICMS ST
                // flag.
                embalagemSelecionada = this.txtProdutoEmbalagemFormacaoSimplificada.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => embalagemSelecionada.Id
                                                                                                                    , () => embalagemSelecionada.RegraTributaria.Id
                                                                                                                    , () => embalagemSelecionada.RegraTributaria.CstIcmsSaida.Id
                                                                                                                    , () => embalagemSelecionada.RegraTributaria.IsUsarIcmsStNotaEntrada));

                RegraTributariaVO regraTributaria = embalagemSelecionada.RegraTributaria;

                // With no rule, the user sees a notification and the hidden calculated flag keeps
                // its previous value.
                if (regraTributaria is null)
                {
                    PNWUtils.ControlUtils.ShowNotificationError("Regra tributaria do item inválida.");
                    return;
                }

                PelnoDex.Business.Cadastros.Produto.TributacaoArgs tributacaoArgs = new PelnoDex.Business.Cadastros.Produto.TributacaoArgs();

                // Selects markup-driven pricing, so the markup percentage read below is an input
                // to the sale price.
                tributacaoArgs.IsCalcularPrecoPorMarkUp = true;
                tributacaoArgs.PrecoInicial = this.txtPrecoCompraSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.PrecoVendaSugerido = this.txtPrecoVendaSugeridoSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoFreteValor = this.txtFreteValorSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoOutrasDespesasValor = this.txtOutrasDespesasValorSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoDescontosValor = this.txtDescontoValorSimplificadaNovo.GetDecimalValue();

                // When the rule takes ICMS ST from the entry invoice, the ST value typed on the
                // form is ignored and ImpostoIcmsStValor is left as TributacaoArgs initializes it.
                if (!regraTributaria.IsUsarIcmsStNotaEntrada)
                {
                    tributacaoArgs.ImpostoIcmsStValor = this.txtIcmsStValorSimplificadaNovo.GetDecimalValue();
                }

                tributacaoArgs.ImpostoIpiPercentual = this.txtIpiPercentualSimplificadaNovo.GetDecimalValue();
                tributacaoArgs.ImpostoFreteFaturamentoValor = this.txtFreteFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoImpostosFaturamentoValor = this.txtImpostosFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.ImpostoOutrosFaturamentoValor = this.txtOutrosFaturamentoEntradaValorNovo.GetDecimalValue();
                tributacaoArgs.PrecoMarkUpPercentual = this.txtMarkUpPercentualSimplificadaNovo.GetDecimalValue();
                // The fiscal regime comes from the logged-in company's EFD preferences and is
                // passed by Id.
                tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(this.Page.GetEmpresaLogada()).Id;

                PelnoDex.Business.Cadastros.Produto.TributacaoResult result = TributacaoBusiness.CalcularValores(tributacaoArgs);

                this.txtPrecoCustoSimplificadaNovo.SetTextValue(result.PrecoCusto);
                // Overwrites the markup field that supplied the input with the value the
                // calculation returns.
                this.txtMarkUpPercentualSimplificadaNovo.SetTextValue(result.MarkUp);
                this.txtMarkUpValorSimplificadaNovo.SetTextValue(result.MarkUpValor);
                this.txtPrecoVendaSimplificadaNovo.SetTextValue(result.PrecoVenda);

                // Set only after every result field is written, so an exception at any earlier
                // step leaves the flag unchanged.
                this.hiddenIsValoresCalculadosNovo.StatelessValue = Veltatec.Base.Utils.ConvertibleUtils.ToInteger(true);
            }
            catch
            {
                // Rethrows unchanged, leaving reporting to the caller, for example the button
                // handler.
                throw;
            }
        }

        /// <summary>
        /// Zeroes the "Novo" purchase, discount, IPI, other expenses, freight, ICMS ST, cost,
        /// markup, sale, suggested sale and table-two fields. The three entry billing fields and
        /// the hidden calculated flag are not touched here.
        /// </summary>
        private void LimparFormacaoPrecoSimplificadaNovo()
        {
            try
            {
                this.txtPrecoCompraSimplificadaNovo.SetTextValue(0);

                this.txtDescontoValorSimplificadaNovo.SetTextValue(0);
                this.txtIpiPercentualSimplificadaNovo.SetTextValue(0);
                this.txtIpiValorSimplificadaNovo.SetTextValue(0);
                this.txtOutrasDespesasValorSimplificadaNovo.SetTextValue(0);
                this.txtFreteValorSimplificadaNovo.SetTextValue(0);
                this.txtIcmsStValorSimplificadaNovo.SetTextValue(0);

                this.txtPrecoCustoSimplificadaNovo.SetTextValue(0);
                this.txtMarkUpPercentualSimplificadaNovo.SetTextValue(0);
                this.txtMarkUpValorSimplificadaNovo.SetTextValue(0);

                this.txtPrecoVendaSimplificadaNovo.SetTextValue(0);
                this.txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(0);

                this.txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(0);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the calculation with its default argument.
        /// </summary>
        private void btnCalcularValoresSimplificadaNovo_GenericEvent(object sender, DirectEventArgs e)
        {
            try
            {
                this.CalcularValoresSimplificadaNovo();
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the user, as a notification; the page keeps
                // whatever fields were already written.
                PNWUtils.ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Copies a stored price formation into the "Anterior" fields. formacaoPrecoBase must not
        /// be null, since its members are read directly. formacaoPrecoBaseDois is optional and
        /// supplies only the table-two sale price.
        /// </summary>
        private void CarregarFormacaoPrecoSimplificadaAnterior(FormacaoPrecoBaseVO formacaoPrecoBase, FormacaoPrecoBaseVO formacaoPrecoBaseDois)
        {
            try
            {
                this.txtPrecoCompraSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoCompra);
                this.txtDescontoValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.DescontoValorEntradaValor);
                this.txtIpiPercentualSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaPercentual);
                this.txtIpiValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIpiEntradaValor);
                this.txtOutrasDespesasValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.OutrasDespesasEntradaValor);
                this.txtFreteValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.FreteValorEntradaValor);
                this.txtIcmsStValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.AliquotaIcmsStEntradaValor);


                this.txtPrecoCustoSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoCusto);
                this.txtMarkUpPercentualSimplificadaAnterior.SetTextValue(formacaoPrecoBase.MarkUpPercentual);
                // The markup value field shows the stored LucroValor.
                this.txtMarkUpValorSimplificadaAnterior.SetTextValue(formacaoPrecoBase.LucroValor);

                this.txtPrecoVendaSimplificadaAnterior.SetTextValue(formacaoPrecoBase.PrecoVenda);

                // When the second record is null, the table-two field keeps its existing content.
                // Calling LimparFormacaoPrecoSimplificadaAnterior first makes it read zero
                // instead.
                if (formacaoPrecoBaseDois is not null)
                {
                    this.txtPrecoVendaTabelaDoisSimplificadaAnterior.SetTextValue(formacaoPrecoBaseDois.PrecoVenda);
                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Zeroes every "Anterior" field that CarregarFormacaoPrecoSimplificadaAnterior fills,
        /// including the table-two sale price.
        /// </summary>
        private void LimparFormacaoPrecoSimplificadaAnterior()
        {
            try
            {
                this.txtPrecoCompraSimplificadaAnterior.SetTextValue(0);

                this.txtDescontoValorSimplificadaAnterior.SetTextValue(0);
                this.txtIpiPercentualSimplificadaAnterior.SetTextValue(0);
                this.txtIpiValorSimplificadaAnterior.SetTextValue(0);
                this.txtOutrasDespesasValorSimplificadaAnterior.SetTextValue(0);
                this.txtFreteValorSimplificadaAnterior.SetTextValue(0);
                this.txtIcmsStValorSimplificadaAnterior.SetTextValue(0);

                this.txtPrecoCustoSimplificadaAnterior.SetTextValue(0);
                this.txtMarkUpPercentualSimplificadaAnterior.SetTextValue(0);
                this.txtMarkUpValorSimplificadaAnterior.SetTextValue(0);

                this.txtPrecoVendaSimplificadaAnterior.SetTextValue(0);

                this.txtPrecoVendaTabelaDoisSimplificadaAnterior.SetTextValue(0);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
