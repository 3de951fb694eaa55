#if !NETCOREAPP

using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using System.Drawing;
using PelnoDex.Web.UI.Enum;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;



namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
    {

        #region Simplificada

        private void ProcessarCarregamentoPrecoCompletoFormacaoSimplificada(string selectedValue = null)
        {
            selectedValue = selectedValue ?? cmbEmbalagensFormacaoSimplificada.SelectedItem.Value;

            ProdutoEmbalagemVO embalagemSelecionada = new ProdutoEmbalagemVO();
            embalagemSelecionada = EntityUtils.GetEntityByCriteria(embalagemSelecionada, ExpressionList.New(() => embalagemSelecionada.Id, () => embalagemSelecionada.QtdeEmbalagem, () => embalagemSelecionada.Comissao, () => embalagemSelecionada.Descricao
              , () => embalagemSelecionada.Produto.Descricao, () => embalagemSelecionada.ProdutoUnidade.Sigla, () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual), DetachedCriteria.NewFromKeys(embalagemSelecionada, selectedValue));
            txtProdutoEmbalagemFormacaoSimplificada.SearchEntityWithoutSearch(embalagemSelecionada);

            EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(this.Page);

            TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);
            if (tabelaPrecoPadrao == null)
            {
                ControlUtils.ShowNotificationError("É necessário configurar uma tabela de preço padrão.");
                return;
            }

            NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
            notaFiscalFornecedorItem = EntityUtils.FillEntity(notaFiscalFornecedorItem, Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(hiddenNotaFiscalFornecedorItemSimplificadaNovo.StatelessValue))
                , ExpressionList.New(() => notaFiscalFornecedorItem
                , () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoValor
                , () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoValor
                , () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoValor
                , () => notaFiscalFornecedorItem.NotaFiscalFornecedor.FreteFaturamentoPercentual
                , () => notaFiscalFornecedorItem.NotaFiscalFornecedor.ImpostosFaturamentoPercentual
                , () => notaFiscalFornecedorItem.NotaFiscalFornecedor.OutrosFaturamentoPercentual
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.Descricao
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Id
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao
                , () => notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria));

            LimparFormacaoPrecoSimplificadaAnterior();
            LimparFormacaoPrecoSimplificadaNovo();

            FormacaoPrecoVO formacaoPrecoAnterior = new FormacaoPrecoVO();
            formacaoPrecoAnterior = EntityUtils.GetEntityByCriteria(formacaoPrecoAnterior, ExpressionList.New(() => formacaoPrecoAnterior)
                                                                , DetachedCriteria.New(() => formacaoPrecoAnterior.TabelaPreco.Id == tabelaPrecoPadrao.Id, 
                                                                                       () => formacaoPrecoAnterior.ProdutoEmbalagem.Id == embalagemSelecionada.Id));

            FormacaoPrecoBaseVO formacaoPrecoBase = GetFormacaoPrecoBase(notaFiscalFornecedorItem);

            NotaFiscalFornecedorFormacaoPrecoVO notaFiscalFornecedorFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoVO();
            notaFiscalFornecedorFormacaoPreco.SetPrimaryKey(Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

            NotaFiscalFornecedorFormacaoPrecoItemVO notaItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();
            notaItem.NotaFiscalFornecedorFormacaoPreco = notaFiscalFornecedorFormacaoPreco;
            notaItem.TabelaPreco = tabelaPrecoPadrao;
            notaItem.ProdutoEmbalagem = embalagemSelecionada;

            string primaryKey = notaItem.PrimaryKey;

            NotaFiscalFornecedorFormacaoPrecoItemVO notaFiscalFormacaoPrecoItem = GetNotaFiscalFormacaoPrecoItem(primaryKey);
            FormacaoPrecoBaseVO formacaoPreco = notaFiscalFormacaoPrecoItem;

            TabelaPrecoVO tabelaPrecoDois = new TabelaPrecoVO();
            tabelaPrecoDois = EntityUtils.GetEntityByCriteria(tabelaPrecoDois, ExpressionList.New(() => tabelaPrecoDois.Id), DetachedCriteria.New(() => tabelaPrecoDois.Id == 2));

            FormacaoPrecoVO formacaoPrecoDois = null;
            if (tabelaPrecoDois != null)
            {
                formacaoPrecoDois = new FormacaoPrecoVO();
                formacaoPrecoDois = EntityUtils.GetEntityByCriteria(formacaoPrecoDois, ExpressionList.New(() => formacaoPrecoDois.PrecoVenda), DetachedCriteria.New(() => formacaoPrecoDois.TabelaPreco.Id == tabelaPrecoDois.Id, () => formacaoPrecoDois.ProdutoEmbalagem.Id == embalagemSelecionada.Id));
            }

            if (formacaoPrecoAnterior != null)
            {
                CustomTextRenderer customTextRenderer = new CustomTextRenderer
                {
                    Color = ColorTranslator.FromHtml("#FFFFFF"),
                    FontSize = 14,
                    FontWeight = FontWeight.Bold,
                    TextRenderer = new DoubleRenderer()
                };

                windowFormacaoPrecoSimplificada.Title = string.Format("Formação de Preço - Preço Atual: {0}", customTextRenderer.Print(formacaoPrecoAnterior.PrecoVenda));
                CarregarFormacaoPrecoSimplificadaAnterior(formacaoPrecoAnterior, formacaoPrecoDois);
            }
            else
            {
                windowFormacaoPrecoSimplificada.Title = string.Format("Formação de Preço");
            }

            if (formacaoPreco == null)
            {
                RegraTributariaVO regraTributaria = notaFiscalFornecedorItem.ProdutoEmbalagem.RegraTributaria;
                formacaoPreco = new FormacaoPrecoBaseVO();
                formacaoPreco.AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida;
                formacaoPreco.AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
                formacaoPreco.AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida;
                formacaoPreco.MvaSaidaPercentual = regraTributaria.MvaSaida;
                formacaoPreco.AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida;
                formacaoPreco.AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida;
                formacaoPreco.AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida;
                if (formacaoPrecoAnterior != null)
                {
                    formacaoPreco.MarkUpPercentual = formacaoPrecoAnterior.MarkUpPercentual;
                }
            }

            FormacaoPrecoBaseVO precoBase = notaFiscalFormacaoPrecoItem ?? formacaoPrecoBase ?? new FormacaoPrecoBaseVO();
            NotaFiscalFornecedorFormacaoPrecoItemVO itemFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoItemVO();

            itemFormacaoPreco.PrecoCompra = precoBase.PrecoCompra;
            itemFormacaoPreco.FreteValorEntradaPercentual = precoBase.FreteValorEntradaPercentual;
            itemFormacaoPreco.OutrasDespesasEntradaPercentual = precoBase.OutrasDespesasEntradaPercentual;
            itemFormacaoPreco.DescontoValorEntradaPercentual = precoBase.DescontoValorEntradaPercentual;
            itemFormacaoPreco.AliquotaIcmsEntradaPercentual = precoBase.AliquotaIcmsEntradaPercentual;
            itemFormacaoPreco.IcmsDesoneradoEntradaPercentual = precoBase.IcmsDesoneradoEntradaPercentual;
            itemFormacaoPreco.AliquotaIcmsStCreditoEntradaPercentual = precoBase.AliquotaIcmsStCreditoEntradaPercentual;
            itemFormacaoPreco.AliquotaReducaoIcmsEntradaPercentual = precoBase.AliquotaReducaoIcmsEntradaPercentual;
            itemFormacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = precoBase.AliquotaReducaoIcmsStEntradaPercentual;
            itemFormacaoPreco.AliquotaIcmsStEntradaPercentual = precoBase.AliquotaIcmsStEntradaPercentual;
            itemFormacaoPreco.MvaEntradaPercentual = precoBase.MvaEntradaPercentual;
            itemFormacaoPreco.PautaEntradaValor = precoBase.PautaEntradaValor;
            itemFormacaoPreco.AliquotaIpiEntradaPercentual = precoBase.AliquotaIpiEntradaPercentual;
            itemFormacaoPreco.AliquotaPisEntradaPercentual = precoBase.AliquotaPisEntradaPercentual;
            itemFormacaoPreco.AliquotaCofinsEntradaPercentual = precoBase.AliquotaCofinsEntradaPercentual;
            itemFormacaoPreco.PrecoCusto = precoBase.PrecoCusto;

            itemFormacaoPreco.FreteValorEntradaValor = precoBase.FreteValorEntradaValor;
            itemFormacaoPreco.OutrasDespesasEntradaValor = precoBase.OutrasDespesasEntradaValor;
            itemFormacaoPreco.DescontoValorEntradaValor = precoBase.DescontoValorEntradaValor;
            itemFormacaoPreco.AliquotaIcmsEntradaValor = precoBase.AliquotaIcmsEntradaValor;
            itemFormacaoPreco.IcmsDesoneradoEntradaValor = precoBase.IcmsDesoneradoEntradaValor;
            itemFormacaoPreco.AliquotaIcmsStCreditoEntradaValor = precoBase.AliquotaIcmsStCreditoEntradaValor;
            itemFormacaoPreco.AliquotaReducaoIcmsEntradaValor = precoBase.AliquotaReducaoIcmsEntradaValor;
            itemFormacaoPreco.AliquotaReducaoIcmsStEntradaValor = precoBase.AliquotaReducaoIcmsStEntradaValor;
            itemFormacaoPreco.AliquotaIcmsStEntradaValor = precoBase.AliquotaIcmsStEntradaValor;
            itemFormacaoPreco.MvaEntradaValor = precoBase.MvaEntradaValor;
            itemFormacaoPreco.PautaEntradaValor = precoBase.PautaEntradaValor;
            itemFormacaoPreco.AliquotaIpiEntradaValor = precoBase.AliquotaIpiEntradaValor;
            itemFormacaoPreco.AliquotaPisEntradaValor = precoBase.AliquotaPisEntradaValor;
            itemFormacaoPreco.AliquotaCofinsEntradaValor = precoBase.AliquotaCofinsEntradaValor;
            itemFormacaoPreco.FreteFaturamentoEntradaValor = precoBase.FreteFaturamentoEntradaValor;
            itemFormacaoPreco.ImpostosFaturamentoEntradaValor = precoBase.ImpostosFaturamentoEntradaValor;
            itemFormacaoPreco.OutrosFaturamentoEntradaValor = precoBase.OutrosFaturamentoEntradaValor;
            itemFormacaoPreco.PrecoCusto = precoBase.PrecoCusto;

            itemFormacaoPreco.ImpostoRendaSaidaPercentual = formacaoPreco.ImpostoRendaSaidaPercentual;
            itemFormacaoPreco.AliquotaCsllSaidaPercentual = formacaoPreco.AliquotaCsllSaidaPercentual;
            itemFormacaoPreco.AliquotaCppSaidaPercentual = formacaoPreco.AliquotaCppSaidaPercentual;
            itemFormacaoPreco.AliquotaIcmsSaidaPercentual = formacaoPreco.AliquotaIcmsSaidaPercentual;
            itemFormacaoPreco.AliquotaReducaoIcmsSaidaPercentual = formacaoPreco.AliquotaReducaoIcmsSaidaPercentual;
            itemFormacaoPreco.AliquotaReducaoIcmsStSaidaPercentual = formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual;
            itemFormacaoPreco.AliquotaIcmsStSaidaPercentual = formacaoPreco.AliquotaIcmsStSaidaPercentual;
            itemFormacaoPreco.MvaSaidaPercentual = formacaoPreco.MvaSaidaPercentual;
            itemFormacaoPreco.AliquotaIpiSaidaPercentual = formacaoPreco.AliquotaIpiSaidaPercentual;
            itemFormacaoPreco.AliquotaPisSaidaPercentual = formacaoPreco.AliquotaPisSaidaPercentual;
            itemFormacaoPreco.AliquotaCofinsSaidaPercentual = formacaoPreco.AliquotaCofinsSaidaPercentual;
            itemFormacaoPreco.CustoFuncionalPercentual = formacaoPreco.CustoFuncionalPercentual;
            itemFormacaoPreco.ComissaoSaidaPercentual = formacaoPreco.ComissaoSaidaPercentual;
            itemFormacaoPreco.LucroPercentual = formacaoPreco.LucroPercentual;
            itemFormacaoPreco.LucroAtacadoPercentual = formacaoPreco.LucroAtacadoPercentual;

            itemFormacaoPreco.ImpostoRendaSaidaValor = formacaoPreco.ImpostoRendaSaidaValor;
            itemFormacaoPreco.AliquotaCsllSaidaValor = formacaoPreco.AliquotaCsllSaidaValor;
            itemFormacaoPreco.AliquotaCppSaidaValor = formacaoPreco.AliquotaCppSaidaValor;
            itemFormacaoPreco.AliquotaIcmsSaidaValor = formacaoPreco.AliquotaIcmsSaidaValor;
            itemFormacaoPreco.AliquotaReducaoIcmsSaidaValor = formacaoPreco.AliquotaReducaoIcmsSaidaValor;
            itemFormacaoPreco.AliquotaReducaoIcmsStSaidaValor = formacaoPreco.AliquotaReducaoIcmsStSaidaValor;
            itemFormacaoPreco.AliquotaIcmsStSaidaValor = formacaoPreco.AliquotaIcmsStSaidaValor;
            itemFormacaoPreco.MvaSaidaValor = formacaoPreco.MvaSaidaValor;
            itemFormacaoPreco.PautaSaidaValor = formacaoPreco.PautaSaidaValor;
            itemFormacaoPreco.AliquotaIpiSaidaValor = formacaoPreco.AliquotaIpiSaidaValor;
            itemFormacaoPreco.AliquotaPisSaidaValor = formacaoPreco.AliquotaPisSaidaValor;
            itemFormacaoPreco.AliquotaCofinsSaidaValor = formacaoPreco.AliquotaCofinsSaidaValor;
            itemFormacaoPreco.CustoFuncionalValor = formacaoPreco.CustoFuncionalValor;
            itemFormacaoPreco.ComissaoSaidaValor = formacaoPreco.ComissaoSaidaValor;
            itemFormacaoPreco.LucroValor = formacaoPreco.LucroValor;
            itemFormacaoPreco.LucroAtacadoValor = formacaoPreco.LucroAtacadoValor;

            itemFormacaoPreco.PrecoVenda = formacaoPreco.PrecoVenda;
            itemFormacaoPreco.QtdeMinimaPrecoAtacado = formacaoPreco.QtdeMinimaPrecoAtacado;
            itemFormacaoPreco.PrecoAtacado = formacaoPreco.PrecoAtacado;
            itemFormacaoPreco.PrecoEquilibrio = formacaoPreco.PrecoEquilibrio;
            itemFormacaoPreco.PrecoEquilibrioFiscal = formacaoPreco.PrecoEquilibrioFiscal;
            itemFormacaoPreco.MarkUpPercentual = formacaoPreco.MarkUpPercentual;
            itemFormacaoPreco.MarkUpPrecoCompraPercentual = formacaoPreco.MarkUpPrecoCompraPercentual;

            decimal qtdeMultiplicador = 1M;
            if (notaFiscalFormacaoPrecoItem == null)
            {
                qtdeMultiplicador =
                    embalagemSelecionada.QtdeEmbalagem.ToDecimal()
                    / notaFiscalFornecedorItem.ProdutoEmbalagem.QtdeEmbalagem.ToDecimal();
            }

            CarregarFormacaoPrecoSimplificadaNovo(itemFormacaoPreco, qtdeMultiplicador);

            if (notaFiscalFormacaoPrecoItem == null)
            {
                if (formacaoPrecoAnterior != null)
                {
                    if (
                    (itemFormacaoPreco.PrecoCompra * qtdeMultiplicador).Round(2)
                        < formacaoPrecoAnterior.PrecoCompra.Round(2))
                    {
                        ControlUtils.ShowNotificationError(
                            "O preço de compra da nota fiscal é menor que o preço atual faturado.");
                    }
                }
                CalcularValoresSimplificadaNovo(true);

                if (tabelaPrecoDois != null)
                {
                    if (formacaoPrecoAnterior != null)
                    {
                        decimal precoCusto = txtPrecoCustoSimplificadaNovo.GetDecimalValue();
                        txtPrecoVendaSugeridoSimplificadaNovo.SetTextValue(formacaoPrecoAnterior.PrecoVenda);
                        txtPrecoVendaSimplificadaNovo.SetTextValue(formacaoPrecoAnterior.PrecoVenda);

                        if (precoCusto > 0)
                        {
                            decimal valor = (formacaoPrecoAnterior.PrecoVenda - precoCusto);
                            decimal percentual = (valor * 100) / precoCusto;

                            txtMarkUpPercentualSimplificadaNovo.SetTextValue(percentual);
                            txtMarkUpValorSimplificadaNovo.SetTextValue(valor);
                        }
                    }
                    if (formacaoPrecoDois != null)
                    {
                        txtPrecoVendaTabelaDoisSimplificadaNovo.SetTextValue(formacaoPrecoDois.PrecoVenda);
                    }
                }
            }
        }

        #endregion
    }
}

#endif
