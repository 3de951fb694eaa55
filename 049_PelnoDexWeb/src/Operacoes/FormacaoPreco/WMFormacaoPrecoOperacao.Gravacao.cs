/*
 * Confirms a price formation for one product of an operation and saves it once for each price
 * table that should receive it. The confirm handler checks a hidden flag saying the values were
 * calculated and decrypts the operation key from a hidden field. It then saves one item for the
 * company's default price table and one for each table marked for cloning, clears those marks, and
 * either closes the product window or opens the next item returned by
 * GetNextFormacaoPrecoItemOrigemSemFormacaoPreco. Each save method runs in its own transaction and
 * copies the on-screen "previous" prices into the item. LimparFormacaoPrecoNovo resets the "Novo"
 * input fields.
 */
using System.Web;
using Ext.Net;

using PelnoDex.Business;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;

using System;
using System.Collections.Generic;

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;

using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao
    {
        /// <summary>
        /// Handles the confirm button. Every failure, including a rethrow from a save method, lands
        /// in the outer catch, which closes the window and shows the exception message.
        /// </summary>
        public void BtnConfirmarFormacaoPreco_Click(object sender, DirectEventArgs e)
        {
            try
            {
                bool isValoresCalculados;
                try
                {
                    // The hidden value is converted to an integer and then to a boolean; if either
                    // conversion throws, the values are treated as not calculated, so the user is
                    // asked to calculate rather than seeing an error.
                    isValoresCalculados = ConvertibleUtils.ToBoolean(ConvertibleUtils.ToInteger(hiddenIsValoresCalculadosNovo.StatelessValue));
                }
                catch (Exception ex)
                {
                    isValoresCalculados = false;
                }

                // Blocks saving until the calculation step has set the hidden flag.
                if (!isValoresCalculados)
                {
                    ControlUtils.ShowNotification("É necessário calcular os valores.", Icon.Error);

                    return;
                }

                // The operation key is kept encrypted in a hidden field and is decrypted here
                // before the operation is loaded.
                var operacao = GetOperacaoFormacaoPreco(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue)));

                var empresa = operacao.Operacao.Empresa;

                // The default table is saved first, followed by any tables marked for cloning. For
                // example, with two marked tables, three items are built and saved.
                var preferenciasTabelas = new List<TabelaPrecoVO> { PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa) };
                preferenciasTabelas.AddRange(GetTabelaPrecoParaClonagemList());

                // SaveOperacaoFormacaoPreco opens a new transaction on each call, so the tables
                // are committed one by one. If the third of three saves fails, the first two stay
                // committed, and the outer catch closes the window.
                foreach (var tabelaPreco in preferenciasTabelas)
                {
                    var formacaoPrecoItem = CreateOperacaoFormacaoPrecoItem(tabelaPreco, operacao);

                    this.SaveOperacaoFormacaoPreco(formacaoPrecoItem);
                }

                // Runs only after every table has been saved. An exception in the loop skips this
                // line, so the cloning marks stay set.
                DesmarcarTodasTabelasPrecosParaClonagem();

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // The window closes unless the user's continuous-formation preference is on and
                // the edit hidden field holds a value. Only when both hold does the flow move on
                // to the next product.
                if (!PreferenciaUsuarioEstoqueBusiness.IsFormarPrecoNotaFiscalFornecedorContinuamente(PageUtils.GetEmpresaLogada(HttpContext.Current.Session), usuarioLogado) || this.hiddenEditarFormacaoPreco.StatelessValue == null)
                {
                    this.windowProduto.Hide();

                    return;
                }

                // The same hidden key as above is decrypted again, this time as the string key for
                // the next-item lookup.
                string operacaoPk = EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue));

                var operacaoNextItenOrigemProduto = GetNextFormacaoPrecoItemOrigemSemFormacaoPreco(operacaoPk);

                // A null result means no further item is left, so the window closes instead of
                // opening an empty form.
                if (operacaoNextItenOrigemProduto == null)
                {
                    this.windowProduto.Hide();

                    return;
                }

                var formacaoPrecoTipoEnum = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresa);
                // Simples and SimplificadaTabelaDois share the simple window; any other formation
                // type opens the complete window. Both receive the base built from the next item
                // and that item's primary key.
                if (formacaoPrecoTipoEnum == FormacaoPrecoTipoEnum.Simples || formacaoPrecoTipoEnum == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
                {
                    ShowWindowFormacaoPrecoSimplesSimplificadaTabelaDois(empresa, GetFormacaoPrecoBase(operacaoNextItenOrigemProduto), operacaoNextItenOrigemProduto.PrimaryKey);
                }
                else
                {
                    ShowWindowFormacaoPrecoCompleta(empresa, GetFormacaoPrecoBase(operacaoNextItenOrigemProduto), operacaoNextItenOrigemProduto.PrimaryKey);
                }
            }
            catch (Exception ex)
            {
                // The window is hidden before the message box is shown, so the user is returned to
                // the list with the error.
                this.windowProduto.Hide();

                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Resets the "Novo" percentage, value and price fields to zero. Package quantity and
        /// expiry date are cleared instead of being set to zero.
        /// </summary>
        private void LimparFormacaoPrecoNovo()
        {
            txtPrecoCompraNovo.SetTextValue(0);
            txtProdutoQtdEmbalagemNovo.Clear();
            txtProdutoDataVencimentoNovo.Clear();

            txtFreteEntradaPercentualNovo.SetTextValue(0);
            txtOutrasDespesasEntradaPercentualNovo.SetTextValue(0);
            txtDescontoEntradaPercentualNovo.SetTextValue(0);

            txtAliquotaIcmsEntradaPercentualNovo.SetTextValue(0);
            txtIcmsDesoneradoEntradaPercentualNovo.SetTextValue(0);
            txtAliquotaIcmsStCreditoEntradaPercentualNovo.SetTextValue(0);
            txtAliquotaReducaoIcmsEntradaPercentualNovo.SetTextValue(0);
            txtAliquotaIcmsStEntradaPercentualNovo.SetTextValue(0);
            txtMvaEntradaPercentualNovo.SetTextValue(0);

            txtPautaEntradaValorNovo.SetTextValue(0);
            txtAliquotaIpiEntradaPercentualNovo.SetTextValue(0);
            txtAliquotaPisEntradaPercentualNovo.SetTextValue(0);
            txtAliquotaCofinsEntradaPercentualNovo.SetTextValue(0);

            txtFreteFaturamentoEntradaValorNovo.SetTextValue(0);
            txtImpostosFaturamentoEntradaValorNovo.SetTextValue(0);
            txtOutrosFaturamentoEntradaValorNovo.SetTextValue(0);

            txtPrecoEfetivoDeCompra.SetTextValue(0);
            txtPrecoCustoNovo.SetTextValue(0);

            txtAliquotaSimplesSaidaPercentualNovo.SetTextValue(0);
            txtImpostoRendaPercentualNovo.SetTextValue(0);
            txtAliquotaCsllPercentualNovo.SetTextValue(0);
            txtAliquotaCppPercentualNovo.SetTextValue(0);

            txtAliquotaIcmsSaidaPercentualNovo.SetTextValue(0);
            txtAliquotaReducaoIcmsSaidaPercentualNovo.SetTextValue(0);
            txtAliquotaIcmsStSaidaPercentualNovo.SetTextValue(0);
            txtMvaSaidaPercentualNovo.SetTextValue(0);
            txtPautaSaidaValorNovo.SetTextValue(0);

            txtAliquotaIpiSaidaPercentualNovo.SetTextValue(0);
            txtAliquotaPisSaidaPercentualNovo.SetTextValue(0);
            txtAliquotaCofinsSaidaPercentualNovo.SetTextValue(0);

            // Campos Correspondentes em Reais

            txtFreteEntradaValorNovo.SetTextValue(0);
            txtOutrasDespesasEntradaValorNovo.SetTextValue(0);
            txtDescontoEntradaValorNovo.SetTextValue(0);

            txtAliquotaIcmsEntradaValorNovo.SetTextValue(0);
            txtIcmsDesoneradoEntradaValorNovo.SetTextValue(0);
            txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(0);
            txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(0);
            txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(0);
            txtAliquotaIcmsStEntradaValorNovo.SetTextValue(0);
            txtMvaEntradaValorNovo.SetTextValue(0);
            txtPautaEntradaValorNovo.SetTextValue(0);
            txtFcpStEntradaValorNovo.SetTextValue(0);

            txtAliquotaIpiEntradaValorNovo.SetTextValue(0);
            txtAliquotaPisEntradaValorNovo.SetTextValue(0);
            txtAliquotaCofinsEntradaValorNovo.SetTextValue(0);

            txtPrecoEfetivoDeCompra.SetTextValue(0);
            txtPrecoCustoNovo.SetTextValue(0);

            txtAliquotaSimplesSaidaValorNovo.SetTextValue(0);
            txtImpostoRendaValorNovo.SetTextValue(0);
            txtAliquotaCsllValorNovo.SetTextValue(0);
            txtAliquotaCppValorNovo.SetTextValue(0);

            txtAliquotaIcmsSaidaValorNovo.SetTextValue(0);
            txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(0);
            txtAliquotaReducaoIcmsStSaidaValorNovo.SetTextValue(0);
            txtAliquotaIcmsStSaidaValorNovo.SetTextValue(0);

            txtMvaSaidaValorNovo.SetTextValue(0);
            txtPautaSaidaValorNovo.SetTextValue(0);

            txtAliquotaIpiSaidaValorNovo.SetTextValue(0);
            txtAliquotaPisSaidaValorNovo.SetTextValue(0);
            txtAliquotaCofinsSaidaValorNovo.SetTextValue(0);

            // Campos geral

            txtCustoFuncionalPercentualNovo.SetTextValue(0);
            txtComissaoPercentualNovo.SetTextValue(0);
            txtLucroPercentualNovo.SetTextValue(0);
            txtLucroAtacadoPercentualNovo.SetTextValue(0);

            txtCustoFuncionalValorNovo.SetTextValue(0);
            txtComissaoValorNovo.SetTextValue(0);
            txtLucroValorNovo.SetTextValue(0);
            txtLucroAtacadoValorNovo.SetTextValue(0);

            txtPrecoVendaNovo.SetTextValue(0);
            txtQtdeMinimaPrecoAtacadoNovo.SetTextValue(0);
            txtPrecoAtacadoNovo.SetTextValue(0);

            txtPrecoVendaSugeridoNovo.SetTextValue(0);
            txtPrecoAtacadoSugeridoNovo.SetTextValue(0);

            txtPrecoEquilibrioNovo.SetTextValue(0);
            txtPrecoEquilibrioFiscalNovo.SetTextValue(0);

            txtMarkUpNovo.SetTextValue(0);
            txtMarkUpPrecoCompraNovo.SetTextValue(0);
        }

        /// <summary>
        /// Saves one price formation item inside its own entity-manager transaction. A caller that
        /// already knows the item exists can pass true to skip the lookup; with the default false,
        /// the item's primary key is looked up within the same transaction.
        /// </summary>
        private void SaveOperacaoFormacaoPreco(OperacaoFormacaoPrecoItemVO formacaoPrecoItem, bool isFormacaoPrecoItemExists = false)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    if (!isFormacaoPrecoItemExists)
                    {
                        isFormacaoPrecoItemExists = GetOperacaoFormacaoPrecoItem(manager, formacaoPrecoItem.PrimaryKey) != null;
                    }

                    // Only an item that already exists is flagged with MakeLoaded before Save; a
                    // new item is passed to Save as built.
                    if (isFormacaoPrecoItemExists)
                    {
                        formacaoPrecoItem.MakeLoaded();
                    }

                    // The four previous prices are read from the complete window's "Anterior"
                    // fields. Because the confirm loop reuses these fields, every table saved in
                    // one confirmation gets the same previous values.
                    formacaoPrecoItem.PrecoEfetivoDeCompraAnterior = txtPrecoEfetivoDeCompraAnterior.GetDecimalValue();
                    formacaoPrecoItem.PrecoCustoAnterior = txtPrecoCustoAnterior.GetDecimalValue();
                    formacaoPrecoItem.PrecoCompraAnterior = txtPrecoCompraAnterior.GetDecimalValue();
                    formacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaAnterior.GetDecimalValue();

                    manager.Save(formacaoPrecoItem);

                    // Both grids are reloaded inside the try block, so an exception during the
                    // reload also rolls back this item's save.
                    this.GridFormacoesPreco.Reload();
                    this.GridProdutos.Reload();

                    manager.CommitTransaction();
                }
                catch
                {
                    // The rollback undoes this item only; the exception is rethrown so the
                    // caller's catch can hide the window and report it.
                    manager.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Works like SaveOperacaoFormacaoPreco in the same transaction order, but reads the cost,
        /// purchase and sale previous prices from the simplified window's fields.
        /// </summary>
        private void SaveOperacaoFormacaoPrecoSimplificada(OperacaoFormacaoPrecoItemVO formacaoPrecoItem, bool isFormacaoPrecoItemExists = false)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    if (!isFormacaoPrecoItemExists)
                    {
                        isFormacaoPrecoItemExists = GetOperacaoFormacaoPrecoItem(manager, formacaoPrecoItem.PrimaryKey) != null;
                    }

                    if (isFormacaoPrecoItemExists)
                    {
                        formacaoPrecoItem.MakeLoaded();
                    }

                    // The previous effective purchase price still comes from the shared field that
                    // the complete variant also uses; only the other three previous prices come
                    // from the simplified fields.
                    formacaoPrecoItem.PrecoEfetivoDeCompraAnterior = txtPrecoEfetivoDeCompraAnterior.GetDecimalValue();
                    formacaoPrecoItem.PrecoCustoAnterior = txtPrecoCustoSimplificadaAnterior.GetDecimalValue();
                    formacaoPrecoItem.PrecoCompraAnterior = txtPrecoCompraSimplificadaAnterior.GetDecimalValue();
                    formacaoPrecoItem.PrecoVendaAnterior = txtPrecoVendaSimplificadaAnterior.GetDecimalValue();

                    manager.Save(formacaoPrecoItem);

                    this.GridFormacoesPreco.Reload();
                    this.GridProdutos.Reload();

                    manager.CommitTransaction();
                }
                catch
                {
                    manager.RollbackTransaction();

                    throw;
                }
            }
        }
    }
}
