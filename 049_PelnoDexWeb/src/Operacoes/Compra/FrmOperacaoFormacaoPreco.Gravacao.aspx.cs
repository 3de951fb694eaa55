using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.Compra {
    
    
    public partial class FrmOperacaoFormacaoPreco : PelnoDex.Web.Gui.Web.Pages.WPGenerica {
        private void LimparFormacaoPrecoNovo()
        {
            try
            {
                #region Entrada

                // Valores
                this.txtPrecoCompraNovo.SetTextValue(0);
                this.txtFreteEntradaPercentualNovo.SetTextValue(0);
                this.txtOutrasDespesasEntradaPercentualNovo.SetTextValue(0);
                this.txtDescontoEntradaPercentualNovo.SetTextValue(0);
                this.txtAliquotaIcmsEntradaPercentualNovo.SetTextValue(0);
                this.txtIcmsDesoneradoEntradaPercentualNovo.SetTextValue(0);
                this.txtAliquotaIcmsStCreditoEntradaPercentualNovo.SetTextValue(0);
                this.txtAliquotaReducaoIcmsEntradaPercentualNovo.SetTextValue(0);
                this.txtAliquotaIcmsStEntradaPercentualNovo.SetTextValue(0);
                this.txtMvaEntradaPercentualNovo.SetTextValue(0);
                this.txtPautaEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaIpiEntradaPercentualNovo.SetTextValue(0);
                this.txtAliquotaPisEntradaPercentualNovo.SetTextValue(0);
                this.txtAliquotaCofinsEntradaPercentualNovo.SetTextValue(0);

                this.txtFreteFaturamentoEntradaValorNovo.SetTextValue(0);
                this.txtImpostosFaturamentoEntradaValorNovo.SetTextValue(0);
                this.txtOutrosFaturamentoEntradaValorNovo.SetTextValue(0);
                this.txtPrecoCustoNovo.SetTextValue(0);
                this.txtImpostoRendaPercentualNovo.SetTextValue(0);
                this.txtAliquotaCsllPercentualNovo.SetTextValue(0);
                this.txtAliquotaCppPercentualNovo.SetTextValue(0);
                this.txtAliquotaIcmsSaidaPercentualNovo.SetTextValue(0);
                this.txtAliquotaReducaoIcmsSaidaPercentualNovo.SetTextValue(0);
                this.txtAliquotaIcmsStSaidaPercentualNovo.SetTextValue(0);
                this.txtMvaSaidaPercentualNovo.SetTextValue(0);
                this.txtPautaSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaIpiSaidaPercentualNovo.SetTextValue(0);
                this.txtAliquotaPisSaidaPercentualNovo.SetTextValue(0);
                this.txtAliquotaCofinsSaidaPercentualNovo.SetTextValue(0);
                this.txtCustoFuncionalPercentualNovo.SetTextValue(0);
                this.txtComissaoPercentualNovo.SetTextValue(0);
                this.txtLucroPercentualNovo.SetTextValue(0);
                this.txtLucroAtacadoPercentualNovo.SetTextValue(0);

                // Valores
                this.txtFreteEntradaValorNovo.SetTextValue(0);
                this.txtOutrasDespesasEntradaValorNovo.SetTextValue(0);
                this.txtDescontoEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaIcmsEntradaValorNovo.SetTextValue(0);
                this.txtIcmsDesoneradoEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaIcmsStCreditoEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaReducaoIcmsEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaReducaoIcmsStEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaIcmsStEntradaValorNovo.SetTextValue(0);
                this.txtMvaEntradaValorNovo.SetTextValue(0);
                this.txtPautaEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaIpiEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaPisEntradaValorNovo.SetTextValue(0);
                this.txtAliquotaCofinsEntradaValorNovo.SetTextValue(0);

                this.txtPrecoCustoNovo.SetTextValue(0);
                this.txtImpostoRendaValorNovo.SetTextValue(0);
                this.txtAliquotaCsllValorNovo.SetTextValue(0);
                this.txtAliquotaCppValorNovo.SetTextValue(0);
                this.txtAliquotaIcmsSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaReducaoIcmsSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaReducaoIcmsStSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaIcmsStSaidaValorNovo.SetTextValue(0);
                this.txtMvaSaidaValorNovo.SetTextValue(0);
                this.txtPautaSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaIpiSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaPisSaidaValorNovo.SetTextValue(0);
                this.txtAliquotaCofinsSaidaValorNovo.SetTextValue(0);
                this.txtCustoFuncionalValorNovo.SetTextValue(0);
                this.txtComissaoValorNovo.SetTextValue(0);
                this.txtLucroValorNovo.SetTextValue(0);
                this.txtLucroAtacadoValorNovo.SetTextValue(0);

                // Totalizadores
                this.txtPrecoVendaNovo.SetTextValue(0);
                this.txtQtdeMinimaPrecoAtacadoNovo.SetTextValue(0);
                this.txtPrecoAtacadoNovo.SetTextValue(0);
                this.txtPrecoVendaSugeridoNovo.SetTextValue(0);
                this.txtPrecoAtacadoSugeridoNovo.SetTextValue(0);
                this.txtPrecoEquilibrioNovo.SetTextValue(0);
                this.txtPrecoEquilibrioFiscalNovo.SetTextValue(0);
                this.txtMarkUpNovo.SetTextValue(0);
                this.txtMarkUpPrecoCompraNovo.SetTextValue(0);

                #endregion Entrada
            }
            catch
            {
                throw;
            }
        }




        private void SaveOperacaoFormacaoPreco(OperacaoFormacaoPrecoItemVO formacaoPrecoItem, bool isFormacaoPrecoItemExists = false)
        {
            try
            {
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        if (!isFormacaoPrecoItemExists)
                        {
                            isFormacaoPrecoItemExists = GetCompraNaoFiscalFormacaoPrecoItem(entityManager, formacaoPrecoItem.PrimaryKey) != null;
                        }

                        if (isFormacaoPrecoItemExists) { formacaoPrecoItem.MakeLoaded(); }

                        formacaoPrecoItem.PrecoCustoAnterior = this.txtPrecoCustoAnterior.GetDecimalValue();
                        formacaoPrecoItem.PrecoCompraAnterior = this.txtPrecoCompraAnterior.GetDecimalValue();
                        formacaoPrecoItem.PrecoVendaAnterior = this.txtPrecoVendaAnterior.GetDecimalValue();

                        entityManager.Save(formacaoPrecoItem);

                        this.gridFormacoesPreco.Reload();
                        this.gridProdutos.Reload();

                        entityManager.CommitTransaction();

                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void SaveNotaFiscalFornecedorFormacaoPrecoSimplificada(OperacaoFormacaoPrecoItemVO formacaoPrecoItem, bool isFormacaoPrecoItemExists = false)
        {
            try
            {
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        if (!isFormacaoPrecoItemExists)
                        {
                            isFormacaoPrecoItemExists = GetCompraNaoFiscalFormacaoPrecoItem(entityManager, formacaoPrecoItem.PrimaryKey) != null;
                        }

                        if (isFormacaoPrecoItemExists) { formacaoPrecoItem.MakeLoaded(); }

                        formacaoPrecoItem.PrecoCustoAnterior = this.txtPrecoCustoSimplificadaAnterior.GetDecimalValue();
                        formacaoPrecoItem.PrecoCompraAnterior = this.txtPrecoCompraSimplificadaAnterior.GetDecimalValue();
                        formacaoPrecoItem.PrecoVendaAnterior = this.txtPrecoVendaSimplificadaAnterior.GetDecimalValue();

                        entityManager.Save(formacaoPrecoItem);

                        this.gridFormacoesPreco.Reload();
                        this.gridProdutos.Reload();

                        entityManager.CommitTransaction();

                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private bool ValidateFormacaoPrecoNovo()
        {

            try { 

                if (!this.hiddenIsValoresCalculadosNovo.StatelessValue.ToInteger().ToBoolean())
                {
                    ControlUtils.ShowNotificationError("É necessário calcular os valores!");
                    return false;
                }

                return true;

            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);

                return false;
            }


        }

    }
}
