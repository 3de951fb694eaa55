/*
 * Supplies the boleto part of the payable billing form hosted by the
 * WMOperacaoFaturamentoPagarDocumento master page. On load it hands the master its
 * installment-value box and subscribes to the master's events. Through those events it limits the
 * payment-form lookup to boleto and adds document number, nosso numero and linha digitavel columns
 * to the installment grid. It moves those three values between the boxes and the selected
 * installment, and adds the fee into the master's validation total. When the billing is launched,
 * it stamps the boleto type and the fee.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Enums;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums.Financeiro;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarBoleto : WPGenerica
    {
        public PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento Master
        {
            get { return (PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscriptions are made on every load because the page and master are new instances
            // on each request and keep no handlers from earlier ones.
            this.Master.TxtValorParcela = txtValorParcela;
            this.Master.PrepareControls += new Action(PrepareControls);
            this.Master.LancarFaturamento += GridBoletoParcelas_LancarFaturamento;
            this.Master.ValidateForm += new Func<bool>(ValidateForm);
            this.Master.FillControls += new Action<OperacaoFaturamentoPagarVO>(FillControls);
            this.Master.AlterarParcelaClick += new Action<OperacaoFaturamentoPagarParcelaVO>(AlterarParcelaClick);
            this.Master.GridParcelasRowSelect += new Action<OperacaoFaturamentoPagarParcelaVO>(GridParcelasRowSelect);
            this.Master.OnLoadGrid += new UI.Entity.Controls.Grids.GridDetail.Delegates.LoadGridEventHandler(OnLoadGrid);
            this.Master.BeginValidateForm += OnBeginValidateForm;

            // Seeds ValorTotal with the fee as read at load time. OnBeginValidateForm and the
            // launch handler read the box again, so later edits are picked up there.
            this.Master.ValorTotal = this.txtTaxaValor.GetDecimalValue();
        }

        /// <summary>
        /// Adds the fee to the amount the master passes by reference. For example, 100.00 from the
        /// master plus 2.50 in txtTaxaValor leaves 102.50.
        /// </summary>
        private void OnBeginValidateForm(ref decimal valor)
        {
            valor += this.txtTaxaValor.GetDecimalValue();
        }

        #region PreencherControlesPage
        protected void FillControls(OperacaoFaturamentoPagarVO atendimentoFaturamentoPagar)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region OperacaoFaturamentoPagarParcelaGrid

        /// <summary>
        /// Appends three columns. The throwaway instance only gives the property lambdas an object
        /// to point at.
        /// </summary>
        private void OnLoadGrid(LoadGridEventArgs args)
        {
            var operacaoFaturamentoPagarParcelaEntityInstance = new OperacaoFaturamentoPagarParcelaVO();

            ControlUtils.AddColumn(
                args.Configure,
                () => operacaoFaturamentoPagarParcelaEntityInstance.NumeroDocumento, new ColumnMetaData() { },
                null
            );

            ControlUtils.AddColumn(
                args.Configure,
                () => operacaoFaturamentoPagarParcelaEntityInstance.NossoNumero, new ColumnMetaData() { },
                null
            );

            ControlUtils.AddColumn(
                args.Configure,
                () => operacaoFaturamentoPagarParcelaEntityInstance.LinhaDigitavel, new ColumnMetaData() { },
                null
            );

        }

        /// <summary>
        /// Document number and nosso numero are stored as typed, while the linha digitavel passes
        /// through StringUtils.OnlyNumericChars. Since GridParcelasRowSelect writes values back
        /// unchanged, a selected row shows the filtered form rather than the original input.
        /// </summary>
        private void AlterarParcelaClick(OperacaoFaturamentoPagarParcelaVO pagarParcela)
        {
            pagarParcela.NumeroDocumento = this.txtNumeroDocumento.Text;
            pagarParcela.NossoNumero = this.txtNossoNumero.Text;
            pagarParcela.LinhaDigitavel = StringUtils.OnlyNumericChars(this.txtLinhaDigitavel.Text);
        }

        private void GridParcelasRowSelect(OperacaoFaturamentoPagarParcelaVO pagarParcela)
        {
            this.txtNumeroDocumento.Text = pagarParcela.NumeroDocumento;
            this.txtNossoNumero.Text = pagarParcela.NossoNumero;
            this.txtLinhaDigitavel.Text = pagarParcela.LinhaDigitavel;
        }

        #endregion

        #region FormValidates

        /// <summary>
        /// Adds no checks; the fee takes part in validation only through OnBeginValidateForm.
        /// </summary>
        private bool ValidateForm()
        {
            return true;
        }

        #endregion

        #region PrepareControls

        protected void PrepareControls()
        {
            try
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                // Keeps only payment forms whose MeioPagamento.Id equals MeioPagamentoEnum.Boleto;
                // the new VO exists only so the lambda can name that path.
                this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Boleto);

                this.Master.PnlDados.Title = "Boleto";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Marks the billing and every installment as FaturamentoTipoEnum.Boleto and stores the fee
        /// read at this moment. The entity manager is unused, an empty list changes only the
        /// header, and the result is always true.
        /// </summary>
        private bool GridBoletoParcelas_LancarFaturamento(IEntityManager em, OperacaoFaturamentoPagarVO operacaoFaturamentoPagar, List<OperacaoFaturamentoPagarParcelaVO> parcelaList)
        {
            operacaoFaturamentoPagar.Tipo = FaturamentoTipoEnum.Boleto;
            operacaoFaturamentoPagar.TaxaValor = txtTaxaValor.GetDecimalValue();

            foreach (OperacaoFaturamentoPagarParcelaVO parcela in parcelaList)
            {
                parcela.Tipo = FaturamentoTipoEnum.Boleto;
            }

            return true;
        }

        #endregion
    }
}
