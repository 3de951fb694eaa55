/*
 * Code-behind for a page that forms sale prices from a supplier invoice. LoadNotaFiscal loads the
 * invoice by primary key and copies its identifying values into hidden fields and lookup controls,
 * then locks those controls. On the first request it also fills the billing freight, tax and
 * other-cost fields, and makes sure a price-formation header exists for the invoice, creating one
 * with a new operation in a single transaction when none is found. The Get methods read a header
 * or item by primary key, either with their own entity manager or with one the caller passes.
 * GetFormacaoPrecoBase turns one invoice item and its packaging's tax rule into a per-unit
 * price-formation base. The menu and grid handlers both open the price-formation step and turn its
 * exceptions into error notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Criteria;

using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Fiscal;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.Generic;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {
        #region Métodos de comunicação com a CadastroPessoa

        /// <summary>
        /// Load the NotaFiscalFornecedor from the data source with values provided via primaryKey
        /// </summary>
        /// <param name="primaryKey">The primary key of the NotaFiscalFornecedor</param>
        private void LoadNotaFiscal(string primaryKey)
        {
            var notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            // Loads the invoice with only the listed properties, including the modelo, CFOP,
            // recipient and carrier references, the tax and total amounts and the billing freight,
            // tax and other-cost values and percentages, and stores it in the page's
            // NotaFiscalFornecedor property for the steps below.
            NotaFiscalFornecedor = EntityUtils.FillEntity(notaFiscalFornecedor, primaryKey,
                ExpressionList.New(() => notaFiscalFornecedor.Numero,
                                   () => notaFiscalFornecedor.Modelo.Id,
                                   () => notaFiscalFornecedor.Modelo.Descricao,
                                   () => notaFiscalFornecedor.Empresa.Id,
                                   () => notaFiscalFornecedor.DataEmissao,
                                   () => notaFiscalFornecedor.Xml,
                                   () => notaFiscalFornecedor.XmlProcesso,
                                   () => notaFiscalFornecedor.Chave,
                                   () => notaFiscalFornecedor.Cfop.Id,
                                   () => notaFiscalFornecedor.Cfop.Descricao,
                                   () => notaFiscalFornecedor.DestinatarioPessoa.Id,
                                   () => notaFiscalFornecedor.DestinatarioPessoa.NomeRazao,
                                   () => notaFiscalFornecedor.DataLancamento,
                                   () => notaFiscalFornecedor.DataSaida,
                                   () => notaFiscalFornecedor.HoraSaida,
                                   () => notaFiscalFornecedor.Observacao,
                                   () => notaFiscalFornecedor.TransportadoraPessoa.Pessoa.Id,
                                   () => notaFiscalFornecedor.TransportadoraEspecie,
                                   () => notaFiscalFornecedor.TransportadoraMarcaVolumes,
                                   () => notaFiscalFornecedor.TransportadoraModalidadeFrete,
                                   () => notaFiscalFornecedor.TransportadoraNumeracao,
                                   () => notaFiscalFornecedor.TransportadoraPesoLiquido,
                                   () => notaFiscalFornecedor.TransportadoraPesoBruto,
                                   () => notaFiscalFornecedor.TransportadoraQuantidade,
                                   () => notaFiscalFornecedor.BaseCalculoIcmsValor,
                                   () => notaFiscalFornecedor.BaseCalculoIcmsStValor,
                                   () => notaFiscalFornecedor.IcmsValor,
                                   () => notaFiscalFornecedor.IcmsDesoneradoValor,
                                   () => notaFiscalFornecedor.IcmsStValor,
                                   () => notaFiscalFornecedor.IpiValor,
                                   () => notaFiscalFornecedor.PisValor,
                                   () => notaFiscalFornecedor.CofinsValor,
                                   () => notaFiscalFornecedor.TotalProdutosValor,
                                   () => notaFiscalFornecedor.FreteValor,
                                   () => notaFiscalFornecedor.DescontoValor,
                                   () => notaFiscalFornecedor.SeguroValor,
                                   () => notaFiscalFornecedor.OutrasDespesasValor,
                                   () => notaFiscalFornecedor.TotalNotaValor,
                                   () => notaFiscalFornecedor.NumeroProtocolo,
                                   () => notaFiscalFornecedor.NumeroProtocoloCancelamento,
                                   () => notaFiscalFornecedor.Estado,
                                   () => notaFiscalFornecedor.FreteFaturamentoValor,
                                   () => notaFiscalFornecedor.ImpostosFaturamentoValor,
                                   () => notaFiscalFornecedor.OutrosFaturamentoValor,
                                   () => notaFiscalFornecedor.FreteFaturamentoPercentual,
                                   () => notaFiscalFornecedor.ImpostosFaturamentoPercentual,
                                   () => notaFiscalFornecedor.OutrosFaturamentoPercentual));

            // The primary key is stored encrypted, while empresa, pessoa, modelo, serie and numero
            // are stored as they are, so later requests can find the same invoice again.
            this.hiddenNotaPrimaryKey.StatelessValue = NotaFiscalFornecedor.PrimaryKey.Encrypt();
            this.hiddenEmpresa.StatelessValue = NotaFiscalFornecedor.Empresa.Id;
            this.hiddenPessoa.StatelessValue = NotaFiscalFornecedor.Pessoa.Id;
            this.hiddenModelo.StatelessValue = NotaFiscalFornecedor.Modelo.Id;
            this.hiddenSerie.StatelessValue = NotaFiscalFornecedor.Serie;
            this.hiddenNumero.StatelessValue = NotaFiscalFornecedor.Numero;

            // FillEntity is called with a null key on the invoice's pessoa and modelo, and each
            // result is shown in its search field. Serie and numero are written as plain text.
            this.txtPessoa.SearchEntity(EntityUtils.FillEntity(NotaFiscalFornecedor.Pessoa, (string)null));
            this.txtModelo.SearchEntity(EntityUtils.FillEntity(NotaFiscalFornecedor.Modelo, (string)null));
            this.txtSerie.SetTextValue(NotaFiscalFornecedor.Serie);
            this.txtNumero.SetTextValue(NotaFiscalFornecedor.Numero);

            // Runs on every load, including postbacks, so the fields that identify the invoice
            // stay read-only and the confirm button stays enabled.
            this.DisablePrimaryControls();

            // On a postback the text fields already hold what the user typed, so the stored
            // billing values and the header check are applied only on the first request.
            if (!this.IsPostBack)
            {
                this.txtFreteFaturamentoValor.SetTextValue(NotaFiscalFornecedor.FreteFaturamentoValor);
                this.txtImpostosFaturamentoValor.SetTextValue(NotaFiscalFornecedor.ImpostosFaturamentoValor);
                this.txtOutrosFaturamentoValor.SetTextValue(NotaFiscalFornecedor.OutrosFaturamentoValor);

                this.txtFreteFaturamentoPercentual.SetTextValue(NotaFiscalFornecedor.FreteFaturamentoPercentual);
                this.txtImpostosFaturamentoPercentual.SetTextValue(NotaFiscalFornecedor.ImpostosFaturamentoPercentual);
                this.txtOutrosFaturamentoPercentual.SetTextValue(NotaFiscalFornecedor.OutrosFaturamentoPercentual);

                // The header is looked up with the invoice's own primary key, so an invoice has at
                // most one header under that key. A null result means none exists yet.
                var formacaoPrecoCabecalho = this.GetNotaFiscalFormacaoPreco(NotaFiscalFornecedor.PrimaryKey);
                if (formacaoPrecoCabecalho == null)
                {
                    // The logged-in company and user come from the page and are needed to generate
                    // the operation that the new header refers to.
                    var empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                    var usuario = PageUtils.GetUsuarioLogado(this.Page);

                    // A separate entity manager is opened for the insert, and the using block
                    // disposes it whether the commit succeeds or fails.
                    using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        try
                        {
                            em.BeginTransaction();

                            formacaoPrecoCabecalho = new NotaFiscalFornecedorFormacaoPrecoVO();
                            formacaoPrecoCabecalho.NotaFiscalFornecedor = NotaFiscalFornecedor;
                            // GerarOperacao builds the operation from the logged-in company and
                            // user with the flag set to true. Its description then names the
                            // invoice by its DefaultText.
                            formacaoPrecoCabecalho.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            formacaoPrecoCabecalho.Operacao.Descricao = string.Format("Formação de Preço em Nota Fiscal de Fornecedor: {0}", NotaFiscalFornecedor.DefaultText);

                            // The operation is saved before the header, so the header refers to an
                            // operation that has already been saved in the same transaction.
                            em.Save(formacaoPrecoCabecalho.Operacao);

                            em.Save(formacaoPrecoCabecalho);

                            // The commit makes the operation and the header persist together.
                            em.CommitTransaction();
                        }
                        catch
                        {
                            // The rollback discards both saves if either fails, and the rethrow
                            // passes the error on to the caller unchanged.
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }
            }

            // Both grids are reloaded last, after the header is known to exist on a first request,
            // so they show the current invoice's products and price formations.
            this.gridProdutos.Reload();
            this.gridFormacoesPreco.Reload();
        }
        #endregion

        #region Métodos de comunicação com o banco
        /// <summary>
        /// Get a NotaFiscalFornecedorFormacaoPreco filled with the values from the database. The entity can be filled partially
        /// </summary>
        /// <param name="primaryKey">The primary key entity to get from the database</param>
        /// <returns>The NotaFiscalFornecedorFormacaoPreco with the data retrieved from the database</returns>
        public NotaFiscalFornecedorFormacaoPrecoVO GetNotaFiscalFormacaoPreco(string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // This overload opens a short-lived entity manager, and the using block disposes it
            // when the read returns.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    return GetNotaFiscalFormacaoPreco(em, primaryKey, expressions);
                }
                catch
                {
                    // The exception is rethrown unchanged, and the using block still disposes the
                    // manager.
                    throw;
                }
            }
        }

        /// <summary>
        /// Get a NotaFiscalFornecedorFormacaoPreco filled with the values from the database. The entity can be filled partially
        /// </summary>
        /// <param name="em">The EntityManager used for load the entity</param>
        /// <param name="primaryKey">The primary key entity to get from the database</param>
        /// <returns>The NotaFiscalFornecedorFormacaoPreco with the data retrieved from the database</returns>
        public NotaFiscalFornecedorFormacaoPrecoVO GetNotaFiscalFormacaoPreco(IEntityManager em, string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // The empty instance only serves to build the criteria from the primary key and the
            // default expression. The returned entity comes from GetEntityByCriteria.
            var notaFiscalFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoVO();

            if (expressions == null)
            {
                // With no expressions, only the linked invoice's Numero is asked for.
                // LoadNotaFiscal uses this to test whether the header exists.
                return EntityUtils.GetEntityByCriteria(em, notaFiscalFormacaoPreco,
                                             ExpressionList.New(() => notaFiscalFormacaoPreco.NotaFiscalFornecedor.Numero),
                                             DetachedCriteria.NewFromKeys(notaFiscalFormacaoPreco, primaryKey));
            }
            else
            {
                // With caller-supplied expressions, the entity is filled only with those
                // properties, still filtered by the same primary key.
                return EntityUtils.GetEntityByCriteria(em, notaFiscalFormacaoPreco, expressions, DetachedCriteria.NewFromKeys(notaFiscalFormacaoPreco, primaryKey));
            }
        }
        #endregion


        #region Métodos de comunicação com o banco
        /// <summary>
        /// Get a NotaFiscalFornecedorFormacaoPrecoItem filled with the values from the database. The entity can be filled partially
        /// </summary>
        /// <param name="primaryKey">The primary key entity to get from the database</param>
        /// <returns>The NotaFiscalFornecedorFormacaoPrecoItem with the data retrieved from the database</returns>
        public NotaFiscalFornecedorFormacaoPrecoItemVO GetNotaFiscalFormacaoPrecoItem(string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // Same pattern as the header read: a short-lived manager that is disposed when the
            // read returns, used when the caller has no open manager or transaction.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // Calling the manager overload keeps the query logic in one place, so callers
                    // that already hold a transaction can pass its manager instead.
                    return GetNotaFiscalFormacaoPrecoItem(em, primaryKey, expressions);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Get a NotaFiscalFornecedorFormacaoPrecoItem filled with the values from the database. The entity can be filled partially
        /// </summary>
        /// <param name="em">The EntityManager used for load the entity</param>
        /// <param name="primaryKey">The primary key entity to get from the database</param>
        /// <returns>The NotaFiscalFornecedorFormacaoPrecoItem with the data retrieved from the database</returns>
        public NotaFiscalFornecedorFormacaoPrecoItemVO GetNotaFiscalFormacaoPrecoItem(IEntityManager em, string primaryKey, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // The instance serves as the template for the key criteria and for the default
            // expression.
            var notaFiscalFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();

            if (expressions == null)
            {
                // With no expressions, the default expression points at the whole item rather than
                // at single properties, unlike the header read, which asks only for the invoice
                // number.
                return EntityUtils.GetEntityByCriteria(em, notaFiscalFormacaoPrecoItem,
                                             ExpressionList.New(() => notaFiscalFormacaoPrecoItem),
                                             DetachedCriteria.NewFromKeys(notaFiscalFormacaoPrecoItem, primaryKey));
            }
            else
            {
                // Caller-supplied expressions narrow what is loaded, and the filter is still the
                // item's primary key.
                return EntityUtils.GetEntityByCriteria(em, notaFiscalFormacaoPrecoItem, expressions, DetachedCriteria.NewFromKeys(notaFiscalFormacaoPrecoItem, primaryKey));
            }
        }
        #endregion

        #region Métodos auxiliares da interface

        /// <summary>
        /// Configures the components that are considered primary in the screen
        /// </summary>
        private void DisablePrimaryControls()
        {
            // Serie and numero identify the invoice, together with pessoa and modelo, so all four
            // stay read-only once an invoice is loaded.
            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;
            // Confirm is turned on at the same time, because an invoice is loaded whenever this
            // runs.
            this.btnConfirmar.Disabled = false;
        }

        public void EnablePanels(bool value)
        {
            // The products panel is disabled when value is false and enabled when it is true.
            this.pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Builds the price-formation input for one item. Entry rates and the unit price come
        /// straight from the item, exit rates come from the packaging's tax rule, and invoice
        /// amounts are spread per unit.
        /// </summary>
        public FormacaoPrecoBaseVO GetFormacaoPrecoBase(NotaFiscalFornecedorItemVO notaFiscalFornecedorItem)
        {
            // The exit rates below are read from the tax rule, so a packaging without one stops
            // the process here with its EAN in the message.
            if (notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria == null)
            {
                throw new Exception(string.Format("Embalagem {0} sem regra tributária.", notaFiscalFornecedorItem.ProdutoEmbalagem.Ean));
            }

            var formacaoPrecoBase = new FormacaoPrecoBaseVO();

            formacaoPrecoBase.ProdutoEmbalagem = notaFiscalFornecedorItem.ProdutoEmbalagem;
            // The unit gross value is the purchase price and also the base for the entry
            // percentages derived further down.
            formacaoPrecoBase.PrecoCompra = notaFiscalFornecedorItem.ValorUnitarioBruto;
            formacaoPrecoBase.AliquotaReducaoIcmsEntradaPercentual = notaFiscalFornecedorItem.ReducaoIcmsPercentual;
            formacaoPrecoBase.AliquotaIcmsEntradaPercentual = notaFiscalFornecedorItem.IcmsPercentual;
            formacaoPrecoBase.AliquotaIcmsStCreditoEntradaPercentual = notaFiscalFornecedorItem.IcmsStCreditoPercentual;
            formacaoPrecoBase.AliquotaReducaoIcmsStEntradaPercentual = notaFiscalFornecedorItem.ReducaoIcmsStPercentual;
            formacaoPrecoBase.AliquotaIcmsStEntradaPercentual = notaFiscalFornecedorItem.IcmsStPercentual;
            formacaoPrecoBase.MvaEntradaPercentual = notaFiscalFornecedorItem.MvaPercentual;
            formacaoPrecoBase.AliquotaIpiEntradaPercentual = notaFiscalFornecedorItem.IpiPercentual;
            formacaoPrecoBase.AliquotaPisEntradaPercentual = notaFiscalFornecedorItem.PisPercentual;
            formacaoPrecoBase.AliquotaCofinsEntradaPercentual = notaFiscalFornecedorItem.CofinsPercentual;

            // Income tax, CSLL, CPP, functional cost, commission and both profit rates start at
            // zero here and are not filled from the invoice or the tax rule.
            formacaoPrecoBase.ImpostoRendaSaidaPercentual = 0;
            formacaoPrecoBase.AliquotaCsllSaidaPercentual = 0;
            formacaoPrecoBase.AliquotaCppSaidaPercentual = 0;
            // Every exit rate, from ICMS through COFINS, is copied from the packaging's tax rule
            // and not from the invoice item.
            formacaoPrecoBase.AliquotaIcmsSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsSaida;
            formacaoPrecoBase.AliquotaReducaoIcmsSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.AliquotaReducaoIcmsSaida;
            formacaoPrecoBase.AliquotaIcmsStSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.AliquotaIcmsStSaida;
            formacaoPrecoBase.MvaSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.MvaSaida;
            formacaoPrecoBase.AliquotaIpiSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.AliquotaIpiSaida;
            formacaoPrecoBase.AliquotaPisSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.AliquotaPisSaida;
            formacaoPrecoBase.AliquotaCofinsSaidaPercentual = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria.AliquotaCofinsSaida;
            formacaoPrecoBase.CustoFuncionalPercentual = 0;
            formacaoPrecoBase.ComissaoSaidaPercentual = 0;
            formacaoPrecoBase.LucroPercentual = 0;
            formacaoPrecoBase.LucroAtacadoPercentual = 0;

            // Item totals are split per unit and rounded to two decimals. For example, a freight
            // of 10.00 over 3 units gives 3.33.
            formacaoPrecoBase.FreteValorEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.FreteValor / notaFiscalFornecedorItem.Quantidade, 2);
            // The percentage is taken from the rounded per-unit value against the unit gross
            // price, so any rounding in that value carries into the percentage.
            formacaoPrecoBase.FreteValorEntradaPercentual = FinancialsUtils.GetPercentualValue(notaFiscalFornecedorItem.ValorUnitarioBruto, formacaoPrecoBase.FreteValorEntradaValor);
            formacaoPrecoBase.OutrasDespesasEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.OutrasDespesas / notaFiscalFornecedorItem.Quantidade, 2);
            // Other expenses use the same per-unit split and percentage against the unit gross
            // price as freight.
            formacaoPrecoBase.OutrasDespesasEntradaPercentual = FinancialsUtils.GetPercentualValue(notaFiscalFornecedorItem.ValorUnitarioBruto, formacaoPrecoBase.OutrasDespesasEntradaValor);
            formacaoPrecoBase.DescontoValorEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.DescontoValor / notaFiscalFornecedorItem.Quantidade, 2);
            // The discount is spread the same way, so its percentage uses the same base as freight
            // and other expenses.
            formacaoPrecoBase.DescontoValorEntradaPercentual = FinancialsUtils.GetPercentualValue(notaFiscalFornecedorItem.ValorUnitarioBruto, formacaoPrecoBase.DescontoValorEntradaValor);
            // Only the per-unit ICMS value is computed here, because the ICMS entry rate was
            // already copied from the item.
            formacaoPrecoBase.AliquotaIcmsEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IcmsValor / notaFiscalFornecedorItem.Quantidade, 2);
            formacaoPrecoBase.IcmsDesoneradoEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IcmsDesoneradoValor / notaFiscalFornecedorItem.Quantidade, 2);
            // Exempted ICMS gets a derived percentage because the item has no rate for it to copy.
            formacaoPrecoBase.IcmsDesoneradoEntradaPercentual = FinancialsUtils.GetPercentualValue(notaFiscalFornecedorItem.ValorUnitarioBruto, formacaoPrecoBase.IcmsDesoneradoEntradaValor);
            // The ICMS-ST credit is spread per unit and rounded like the neighbouring entry values.
            formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IcmsStCreditoValor / notaFiscalFornecedorItem.Quantidade, 2);
            // ICMS-ST follows the same pattern: per-unit value here and rate copied from the item.
            formacaoPrecoBase.AliquotaIcmsStEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IcmsStValor / notaFiscalFornecedorItem.Quantidade, 2);

            // The per-unit pauta value is rounded to two decimals like the other entry values, and
            // no percentage is derived for it.
            formacaoPrecoBase.PautaEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.PautaValor / notaFiscalFornecedorItem.Quantidade, 2);
            // IPI, PIS and COFINS each get only a per-unit value, because their entry rates were
            // copied from the item.
            formacaoPrecoBase.AliquotaIpiEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.IpiValor / notaFiscalFornecedorItem.Quantidade, 2);
            formacaoPrecoBase.AliquotaPisEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.PisValor / notaFiscalFornecedorItem.Quantidade, 2);
            formacaoPrecoBase.AliquotaCofinsEntradaValor = MathUtils.Round(notaFiscalFornecedorItem.CofinsValor / notaFiscalFornecedorItem.Quantidade, 2);

            // The billing freight, tax and other-cost shares come from
            // NotaFiscalFornecedorBusiness for this item and are used as they are returned,
            // without rounding or a per-unit split here.
            formacaoPrecoBase.FreteFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetFreteFaturamentoProporcional(notaFiscalFornecedorItem);
            formacaoPrecoBase.ImpostosFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetImpostosFaturamentoProporcional(notaFiscalFornecedorItem);
            formacaoPrecoBase.OutrosFaturamentoEntradaValor = NotaFiscalFornecedorBusiness.GetOutrosFaturamentoProporcional(notaFiscalFornecedorItem);

            // Callers receive a new, unsaved base object. Nothing in this method writes to the
            // database.
            return formacaoPrecoBase;
        }

        /// <summary>
        /// Menu entry that opens the price-formation step for the chosen product.
        /// </summary>
        public void menuFormarPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.ShowFormarPreco(sender, e);
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user as an error notification with its message and
                // is not thrown on from the direct event.
                ControlUtils.ShowNotificationError(ex.Message, null, 0);
            }            
        }

        /// <summary>
        /// A double-click on a product row does the same as the menu entry, with the same error
        /// handling.
        /// </summary>
        private void gridProdutos_RowDblClick(object sender, DirectEventArgs e)
        {
            try
            {
                this.ShowFormarPreco(sender, e);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message, null, 0);
            }
        }
        #endregion
    }
}
