/*
 * Shows a summary footer for an atendimento: the seller and client names, item counts and weight,
 * discount, acrescimo and outras despesas totals, the gross and net totals and any partial
 * payments. AtualizarDadosAtendimentoFooter is the main entry point. It reads counts and values
 * through the business classes and fills the labels. Service totals and the produto/servico
 * tooltips are revealed only when OrdemServico permission is granted. The partial-payment labels
 * are shown only while the atendimento is open. The small public methods let the hosting page set
 * single labels or reveal optional labels directly.
 */
namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    using System;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Enums.Atendimento;
    using PelnoDex.Business.Preferencias.Empresa.Cadastro;
    using PelnoDex.Business.Operacoes.Atendimento;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using Veltatec.Base.Utils;

    public partial class UcAtendimentoInformacoesFooter : Web.Gui.Controls.Generic.CustomUserControl
    {
        public void SetInfoCliente(String infoCliente)
        {
            lblInfoCliente.SetTextValue(infoCliente);
        }
        public void SetEquilibrioValor(decimal pontoEquilibrio)
        {
            lblEquilibrioValor.SetTextValue(pontoEquilibrio);
        }
        /// <summary>
        /// The equilibrium value label is only shown or hidden here; its text is set separately
        /// through SetEquilibrioValor.
        /// </summary>
        public void MostrarEquilibrioValor(bool value)
        {
            if (value)
            {
                lblEquilibrioValor.Show();
            }
            else
            {
                lblEquilibrioValor.Hide();
            }
        }

        public void ShowTotaisServicoProduto()
        {
            this.ShowTotaisServico();
            this.ShowTotaisProduto();
        }

        private void ShowTotaisProduto()
        {
            this.lblQtdServico.Show();
            this.lblTotalItem.Show();
        }

        /// <summary>
        /// The client script displayInfoServicoShow is called first, then the service quantity and
        /// total labels are made visible.
        /// </summary>
        private void ShowTotaisServico()
        {
            ControlUtils.Call("displayInfoServicoShow();");
            this.lblQtdServicos.Show();
            this.lblTotalServico.Show();
        }

        public void ShowPesoItens()
        {
            this.lblPesoItens.Show();
        }

        /// <summary>
        /// Navigates Vendedor.PessoaFisica.Pessoa and Cliente.Pessoa, so the atendimento passed in
        /// must have these references loaded.
        /// </summary>
        public void AtualizarDadosAtendimentoFooter(AtendimentoVO atendimento)
        {
            this.lblInfoVendedor.SetTextValue(atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao);
            this.lblInfoCliente.SetTextValue(atendimento.Cliente.Pessoa.NomeRazao);

            int qtdProdutos = AtendimentoBusiness.GetCountProdutos(atendimento);
            decimal qtdItens = AtendimentoBusiness.GetCountQuantidadeItems(atendimento);
            decimal pesoItens = 0;
            // The item weight is queried only when the company preference asks for it; otherwise
            // pesoItens stays zero and the label is left untouched.
            if (PreferenciaEmpresaAtendimentoBusiness.IsExibirSomaPesoItensAtendimento(atendimento.Empresa))
            {
                pesoItens = AtendimentoBusiness.GetPesoItems(atendimento);
                lblPesoItens.SetTextValue(pesoItens);
            }

            this.lblQtdProdutos.SetTextValue(qtdProdutos);
            this.lblQtdItens.SetTextValue(qtdItens);
            if (PreferenciaEmpresaAtendimentoBusiness.IsExibirSomaPesoItensAtendimento(atendimento.Empresa))
            {
                lblPesoItens.SetTextValue(pesoItens);
            }
            this.lblDescontoValor.SetTextValue(atendimento.DescontoValorTotal);
            this.lblDescontoPercentual.SetTextValue(atendimento.DescontoPercentualTotal);
            this.lblAcrescimoValor.SetTextValue(atendimento.AcrescimoValorTotal);
            this.lblAcrescimoPercentual.SetTextValue(atendimento.AcrescimoPercentualTotal);
            this.lblOutrasDespesasValor.SetTextValue(atendimento.OutrasDespesasValorTotal);
            this.lblOutrasDespesasPercentual.SetTextValue(atendimento.OutrasDespesasPercentualTotal);
            // Permission is checked with a flag saying whether this atendimento is an
            // OrdemServico. When it is granted, the service labels are shown and the tooltips are
            // enabled with the produto/servico split.
            if (OrdemServicoBusiness.HasPermission(atendimento.Empresa, atendimento.Tipo == AtendimentoTipoEnum.OrdemServico))
            {
                ShowTotaisServicoProduto();
                int qtdServico = AtendimentoBusiness.GetCountServicos(atendimento);
                decimal qtdServicos = AtendimentoBusiness.GetCountQuantidadeServicos(atendimento);

                this.lblQtdServicos.SetTextValue(qtdServicos);
                this.lblQtdServico.SetTextValue(qtdServico);
                this.lblTotalItem.SetTextValue(atendimento.ValorTotalLiquidoProduto);
                this.lblTotalServico.SetTextValue(atendimento.ValorTotalLiquidoServico);

                this.lblDescontoValorTip.Disabled = false;
                // Each value tooltip sums the item-level and final amounts separately for products
                // and for services; for example, 5 plus 3 product discount and 2 plus 0 service
                // discount show 8 and 2.
                this.lblDescontoValorTip.Html = FrmAtendimentoBalcao.GetHtmlToolTip("Desconto", "R$", "", atendimento.DescontoProdutoValor + atendimento.DescontoProdutoValorFinal, atendimento.DescontoServicoValor + atendimento.DescontoServicoValorFinal);
                this.lblDescontoPercentualTip.Disabled = false;
                // Percentage tooltips round each part to two decimal places before display.
                this.lblDescontoPercentualTip.Html = FrmAtendimentoBalcao.GetHtmlToolTip("Desconto", "", "%", MathUtils.RoundD(AtendimentoBusiness.GetDescontoPercentualProduto(atendimento), 2), MathUtils.RoundD(AtendimentoBusiness.GetDescontoPercentualServico(atendimento), 2));
                this.lblAcrescimoValorTip.Disabled = false;
                this.lblAcrescimoValorTip.Html = FrmAtendimentoBalcao.GetHtmlToolTip("Acréscimo", "R$", "", atendimento.AcrescimoProdutoValor + atendimento.AcrescimoProdutoValorFinal, atendimento.AcrescimoServicoValor + atendimento.AcrescimoServicoValorFinal);
                this.lblAcrescimoPercentualTip.Disabled = false;
                this.lblAcrescimoPercentualTip.Html = FrmAtendimentoBalcao.GetHtmlToolTip("Acréscimo", "", "%", MathUtils.RoundD(AtendimentoBusiness.GetAcrescimoPercentualProduto(atendimento), 2), MathUtils.RoundD(AtendimentoBusiness.GetAcrescimoPercentualServico(atendimento), 2));
                this.lblOutrasDespesasValorTip.Disabled = false;
                this.lblOutrasDespesasValorTip.Html = FrmAtendimentoBalcao.GetHtmlToolTip("Outras Despesas", "R$", "", atendimento.OutrasDespesasProdutoValor + atendimento.OutrasDespesasProdutoValorFinal, atendimento.OutrasDespesasServicoValor + atendimento.OutrasDespesasServicoValorFinal);
                this.lblOutrasDespesasPercentualTip.Disabled = false;
                this.lblOutrasDespesasPercentualTip.Html = FrmAtendimentoBalcao.GetHtmlToolTip("Outras Despesas", "", "%", MathUtils.RoundD(AtendimentoBusiness.GetOutrasDespesasPercentualProduto(atendimento), 2), MathUtils.RoundD(AtendimentoBusiness.GetOutrasDespesasPercentualServico(atendimento), 2));
            }
            this.labelTotalBruto.SetTextValue(atendimento.ValorTotalBruto);            
            this.lblTotal.SetTextValue(atendimento.ValorTotalLiquido);

            AtualizarLabelsPagamentoParcial(atendimento);
        }

        private void AtualizarLabelsPagamentoParcial(AtendimentoVO atendimento)
        {
            // Partial payments are shown only for an open atendimento; in any other state these
            // labels and the panel height are left as they are.
            if (atendimento.Estado == Domain.Enums.Atendimento.AtendimentoEstadoEnum.Aberto)
            {
                // If 120 has already been entered against a net total of 300, the footer shows 120
                // paid and 180 remaining. The panel grows from 120 to 130 to fit the two extra
                // labels.
                var pagamentosParciais = Business.Operacoes.Atendimento.AtendimentoFaturamentoBusiness.GetTotalLancado(atendimento, null, true);
                if (pagamentosParciais > 0)
                {
                    lblPagamentoParcial.Show();
                    lblRestanteParcial.Show();
                    lblPagamentoParcial.SetTextValue(pagamentosParciais);
                    lblRestanteParcial.SetTextValue(atendimento.ValorTotalLiquido - pagamentosParciais);
                    panelInformacoes.Height = 130;
                }
                else
                {
                    panelInformacoes.Height = 120;
                }
                   
            }
        }
    }
}
