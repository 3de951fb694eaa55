/*
 * Edit form for a card rate that links an empresa, card brand, card network and payment method to
 * a rate value. On form load it reads the operation type from the query string, binds each control
 * to a FinanceiroTaxaCartaoVO column and wires the four search fields to their lookup pages. On
 * validation it requires at least one of brand, payment method or network and, when including,
 * rejects a combination already stored. TipoOperacao carries the operation type from the load
 * handler to the validation handler.
 */
using System;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroTaxaCartaoOperacao : WPCadastroOperacao
    {
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtEmpresa;
        protected PTextBox txtEmpresaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtBandeira;
        protected PTextBox txtBandeiraDescricao;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtRede;
        protected PTextBox txtRedeDescricao;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtFormaPagamento;
        protected PTextBox txtFormaPagamentoDescricao;
        protected PTextBox txtTaxa;
        /// <summary>
        /// Set from the Operacao query-string parameter in Master_OnFrmLoad and read during
        /// validation to apply the duplicate check only when including.
        /// </summary>
        public OperacaoTipoEnum TipoOperacao { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Enum.Parse throws when Operacao is absent (null) or is not an OperacaoTipoEnum
            // member name, so this handler stops at that point.
            TipoOperacao = (OperacaoTipoEnum)Enum.Parse(typeof(OperacaoTipoEnum), Page.Request.QueryString["Operacao"]);
            var taxaCartao = new FinanceiroTaxaCartaoVO();

            this.txtCodigo.SetDataColumn(() => taxaCartao.Id);
            // Each search field follows the same pattern: bind its column, show the description in
            // its paired text box, set the lookup page, and attach the shared trigger-click and
            // special-key handlers.
            this.txtEmpresa.SetDataColumn(() => taxaCartao.Empresa);
            this.txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            this.txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            this.txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtBandeira.SetDataColumn(() => taxaCartao.Bandeira);
            this.txtBandeira.DefaultTextControl = txtBandeiraDescricao;
            this.txtBandeira.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroBandeiraCartao.aspx";
            this.txtBandeira.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtBandeira.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtFormaPagamento.SetDataColumn(() => taxaCartao.FormaPagamento);
            this.txtFormaPagamento.DefaultTextControl = txtFormaPagamentoDescricao;
            this.txtFormaPagamento.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroFormaPagamento.aspx";
            this.txtFormaPagamento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFormaPagamento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtRede.SetDataColumn(() => taxaCartao.Rede);
            this.txtRede.DefaultTextControl = txtRedeDescricao;
            this.txtRede.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRedeCartao.aspx";
            this.txtRede.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRede.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTaxa.SetDataColumn(() => taxaCartao.Taxa);
            // After the rate field, focus moves to the Confirmar button.
            this.txtTaxa.SetNextFocusComponent(Master.BtnConfirmar);
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // Empresa alone is not enough. For example, with brand, payment method and network all
            // empty, the save is cancelled with a message and the duplicate check is skipped.
            if (txtBandeira.Text.IsEmpty() && txtFormaPagamento.Text.IsEmpty() && txtRede.Text.IsEmpty())
            {
                args.IsCanceled = true;
                ControlUtils.ShowMessageBox("Bandeira, Forma de Pagamento e/ou Rede devem ser preenchidos.");
            }

            else
            {
                //empresa
                var empresa = new PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO();
                // Only the Id of the selected empresa is fetched, since the duplicate filter needs
                // only that.
                empresa = txtEmpresa.GetEntity<PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO>(ExpressionList.New(() => empresa.Id));

                //bandeira
                var bandeira = new FinanceiroBandeiraCartaoVO();
                // When the lookup yields null, a new instance is used in its place, so the filter
                // below still reads an Id from an object.
                bandeira = txtBandeira.GetEntity<FinanceiroBandeiraCartaoVO>(ExpressionList.New(() => bandeira.Id)) ??
                           new FinanceiroBandeiraCartaoVO();

                //rede
                var redeCartao = new FinanceiroRedeCartaoVO();
                redeCartao = txtRede.GetEntity<FinanceiroRedeCartaoVO>(ExpressionList.New(() => redeCartao.Id)) ?? new FinanceiroRedeCartaoVO();

                //forma pagamento
                var formaPagamento = new FinanceiroFormaPagamentoVO();
                formaPagamento = txtFormaPagamento.GetEntity<FinanceiroFormaPagamentoVO>(ExpressionList.New(() => formaPagamento.Id)) ??
                                 new FinanceiroFormaPagamentoVO();

                //taxa
                var taxaExistente = new FinanceiroTaxaCartaoVO();

                // A conjunction of four equalities: an existing rate counts as a duplicate only
                // when its empresa, brand, payment method and network Ids all match the ones
                // selected.
                var filter = new DetachedCriteria();
                filter.Conjunction = Restrictions.Conjunction();

                filter.Conjunction.Add(() => taxaExistente.Empresa.Id == empresa.Id);
                filter.Conjunction.Add(() => taxaExistente.Bandeira.Id == bandeira.Id);
                filter.Conjunction.Add(() => taxaExistente.FormaPagamento.Id == formaPagamento.Id);
                filter.Conjunction.Add(() => taxaExistente.Rede.Id == redeCartao.Id);

                // Counts the stored rates that match the filter, counting their Id column.
                var countTaxa = EntityUtils.Count(taxaExistente, ExpressionList.New(() => taxaExistente.Id), filter);

                // A match blocks only Incluir; under any other operation type the same combination
                // passes this check.
                if (countTaxa > 0 && TipoOperacao == OperacaoTipoEnum.Incluir)
                {
                    ControlUtils.ShowMessageBox("Taxa já cadastrada para Bandeira, Forma de Pagamento e/ou Rede.");
                    args.IsCanceled = true;
                }
            }
        }

        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}
