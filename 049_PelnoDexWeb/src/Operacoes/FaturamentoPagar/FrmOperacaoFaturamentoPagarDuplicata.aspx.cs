/*
 * Adapts the shared payable-document master page to duplicates. Page_Load gives the master this
 * page's instalment value field and subscribes handlers to the master's events. PrepareControls
 * pre-filters the payment-form lookup on the Duplicata payment method and titles the panel.
 * OnLoadGrid adds a document-number column to the instalment grid, and the row-select and alter
 * handlers copy that number between the selected instalment and txtNumeroDocumento. The
 * LancarFaturamento handler tags the billing and its instalments as Duplicata.
 */
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Operacoes.FaturamentoPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public partial class FrmOperacaoFaturamentoPagarDuplicata : Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.TxtValorParcela = this.txtValorParcela;

            // Handlers are subscribed on every load, postbacks included, because event
            // subscriptions do not survive between requests.
            this.Master.PrepareControls += this.PrepareControls;
            this.Master.LancarFaturamento += this.GridBoletoParcelas_Confirmar;
            this.Master.ValidateForm += this.ValidateForm;
            this.Master.FillControls += this.FillControls;

            this.Master.AlterarParcelaClick += this.AlterarParcelaClick;
            this.Master.GridParcelasRowSelect += this.GridParcelasRowSelect;
            this.Master.OnLoadGrid += this.OnLoadGrid;
        }

        protected void FillControls(OperacaoFaturamentoPagarVO operacaoFaturamentoPagar)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The added document-number column cannot be sorted.
        /// </summary>
        private void OnLoadGrid(LoadGridEventArgs args)
        {
            var entityInstance = new OperacaoFaturamentoPagarParcelaVO();

            ControlUtils.AddColumn(args.Configure, () => entityInstance.NumeroDocumento, new ColumnMetaData() { Sortable = false });
        }

        /// <summary>
        /// Writes the typed document number into the instalment being altered.
        /// GridParcelasRowSelect does the reverse, so editing a row goes out to txtNumeroDocumento
        /// and back.
        /// </summary>
        private void AlterarParcelaClick(OperacaoFaturamentoPagarParcelaVO pagarParcela)
        {
            pagarParcela.NumeroDocumento = this.txtNumeroDocumento.Text;
        }

        private void GridParcelasRowSelect(OperacaoFaturamentoPagarParcelaVO pagarParcela)
        {
            this.txtNumeroDocumento.Text = pagarParcela.NumeroDocumento;
        }

        /// <summary>
        /// This page adds no checks of its own, so any form passes its validation.
        /// </summary>
        private bool ValidateForm()
        {
            return true;
        }

        protected void PrepareControls()
        {
            try
            {
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                // Pre-filters the master's payment-form lookup so that MeioPagamento id equals
                // Duplicata.
                Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id
                                                      , MeioPagamentoEnum.Duplicata, false);

                Master.PnlDados.Title = "Duplicata";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Called by the master within its transaction, before saving; the billing and every
        /// instalment are marked Duplicata, and returning true lets the save continue.
        /// </summary>
        private bool GridBoletoParcelas_Confirmar(IEntityManager em, OperacaoFaturamentoPagarVO operacaoFaturamentoPagar, List<OperacaoFaturamentoPagarParcelaVO> parcelaList)
        {
            //tipo default do faturamento.
            operacaoFaturamentoPagar.Tipo = FaturamentoTipoEnum.Duplicata; 
            
            //tipo default do faturamento.
            foreach (var pagarParcela in parcelaList)
            {
                pagarParcela.Tipo = FaturamentoTipoEnum.Duplicata; 
            }
            
            return true;
        }

        public new Operacoes.FaturamentoPagar.Master.Pages.WMOperacaoFaturamentoPagarDocumento Master
        {
            get { return (WMOperacaoFaturamentoPagarDocumento)base.Master; }
        }
    }
}
