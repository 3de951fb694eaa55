/*
 * Edit page for a payment method whose save runs in stages through master events. The form-load
 * handler binds every field to FinanceiroFormaPagamentoVO and sets up four lookups. The
 * manual-save handler checks the installment count and defaults an empty days-between-installments
 * box. The fill handler passes the loaded record's key to the cadEmpresa user control, and the
 * dependences handler has that control save its rows under the parent entity.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroFormaPagamentoOperacao : WPCadastroOperacao
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnSaveEntityDependences += Master_SaveEntityDependences;

            // Hands the typed master to the embedded company control on every request.
            cadEmpresa.Master = Master;
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            var entityInstance = (FinanceiroFormaPagamentoVO)args.EntityInstance;
            
            // Passes the loaded record's PrimaryKey to the company control as
            // FatherEntityKeyValuesSerialized, and nothing else is filled by hand here.
            cadEmpresa.FatherEntityKeyValuesSerialized = entityInstance.PrimaryKey;
            
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            // Rejects zero or negative installment counts: for "0", ToInteger gives 0, and 0 <= 0
            // leaves IsOperationOk false, shows the message and returns early.
            if (txtQtdeParcelas.Text.ToInteger() <= 0)
            {
                args.IsOperationOk = false;
                ControlUtils.ShowMessageBox("A quantidade de parcelas deve ser maior que zero.");
                return;
            }

            // An empty box becomes "0" before the operation is reported ok. A null Text gives a
            // null length, which is not equal to 0, so that case is left as it is.
            if (txtDiasEntreParcelas.Text?.Length == 0)
            {
                txtDiasEntreParcelas.Text = "0";
            }

            // This handler only validates and adjusts controls and does not call Save itself.
            args.IsOperationOk = true;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The instance only provides property expressions for SetDataColumn. Each of the four
            // lookup fields below gets a description box, a listing page URL and the shared
            // UserControlsExtension trigger and special-key handlers.
            FinanceiroFormaPagamentoVO entityInstance = new FinanceiroFormaPagamentoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtMeioPagamento.SetDataColumn(() => entityInstance.MeioPagamento);
            txtMeioPagamento.DefaultTextControl = txtMeioPagamentoDescricao;
            txtMeioPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroMeioPagamento.aspx";
            txtMeioPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtMeioPagamento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            txtCentroCusto.SetDataColumn(() => entityInstance.CentroCusto);
            txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
            txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
            txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            txtPortador.SetDataColumn(() => entityInstance.Portador);
            txtPortador.DefaultTextControl = txtPortadorDescricao;
            txtPortador.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroPortador.aspx";
            txtPortador.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPortador.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtRedeCartao.SetDataColumn(() => entityInstance.RedeCartao);
            txtRedeCartao.DefaultTextControl = txtRedeCartaoDescricao;
            txtRedeCartao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx";
            txtRedeCartao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRedeCartao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            // The rest are plain one-to-one bindings, though chkFlexivel binds to UsaMaxParcelas,
            // txtComissao to ComissaoPorcentagem and checkBoxMobile to Mobile.
            txtComissao.SetDataColumn(() => entityInstance.ComissaoPorcentagem);
            chkIsComissionado.SetDataColumn(() => entityInstance.IsComissionado);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            chkMensal.SetDataColumn(() => entityInstance.Mensal);
            txtQtdeParcelas.SetDataColumn(() => entityInstance.QuantidadeParcelas);
            txtValorMinimoParcela.SetDataColumn(() => entityInstance.ValorMinimoParcela);
            txtDiasEntreParcelas.SetDataColumn(() => entityInstance.DiasEntreParcelas);
            txtFormula.SetDataColumn(() => entityInstance.Formula);
            chkFlexivel.SetDataColumn(() => entityInstance.UsaMaxParcelas);
            chkVenda.SetDataColumn(() => entityInstance.Venda);
            chkCompra.SetDataColumn(() => entityInstance.Compra);
            chkCentralCredito.SetDataColumn(() => entityInstance.IsCentralCredito);
            chkConvenio.SetDataColumn(() => entityInstance.IsConvenio);
            chkInativo.SetDataColumn(() => entityInstance.IsInativo);
            chkIsRestrito.SetDataColumn(()=> entityInstance.IsRestrito);
            chkSenhaSupervisor.SetDataColumn(()=> entityInstance.IsPedirSenhaSupervisor);
            checkBoxMobile.SetDataColumn(()=> entityInstance.Mobile);
        }

        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            var entityInstance = (FinanceiroFormaPagamentoVO)args.FatherEntity;

            // The company control saves its rows with the same entity manager as the parent
            // entity, passing false as its third argument.
            cadEmpresa.SaveEntity(args.EntityManager, entityInstance, false);
            
            // Marked ok without a check once SaveEntity returns.
            args.IsOperationOk = true;
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

        #endregion
        #region Delegates

        #endregion
        #region Metodos

        #endregion
    }
}
