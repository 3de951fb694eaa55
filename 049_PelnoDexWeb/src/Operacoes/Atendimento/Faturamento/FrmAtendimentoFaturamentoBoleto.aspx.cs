/*
 * Sets up the boleto variant of an atendimento faturamento screen whose shared flow lives in the
 * `WMAtendimentoFaturamentoDocumento` master page. Page_Load hands the master the value field,
 * event handlers and delegates, and the master calls back into them to prepare controls, fill an
 * existing record, validate and confirm. The one piece of page state is the cedente search field.
 * The default cedente preference fills it on first load, `ValidateForm` requires it, and the
 * confirm handler copies it into the faturamento and marks the faturamento and every parcela as
 * Boleto. The expression lists tell the master which cedente fields to load and which to save.
 */
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Atendimento.Faturamento.Master.Pages;
using System;
using Ext.Net;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Criteria;
using System.Collections.Generic;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Preferencias;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Utils;
using PelnoDex.Business.Enums;

namespace PelnoDex.Web.Operacoes.Atendimento.Faturamento
{
    public partial class FrmAtendimentoFaturamentoBoleto : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The master's shared logic reads and writes the installment value through this page's
            // own text box.
            this.Master.TxtValorParcela = txtValorParcela;
            // These use `+=` and are re-attached on every request; the master page is a new
            // instance per request, so the handlers do not pile up.
            this.Master.PrepareControls += this.PrepareControls;
            this.Master.LancarFaturamento += this.GridBoletoParcelas_Confirmar;
            this.Master.OnValidateForm += this.ValidateForm;
            this.Master.FillControls += this.FillControls;

            // These delegates are plain assignments, so each one replaces whatever the master held
            // before rather than adding to it.
            this.Master.GetAtendimentoFaturamentoExpressionList = this.Master_GetAtendimentoFaturamentoExpressionList;
            this.Master.GetAtendimentoFaturamentoExpressionListToSave = this.Master_GetAtendimentoFaturamentoExpressionListToSave;
            this.Master.GetIsAceitaTroco = Master_GetIsAceitaTroco;

            this.Master.GetFormaPagamentoPadrao = this.GetFormaPagamentoPadrao;
            
            // The default cedente is applied only on the first GET, so a cedente the user picked
            // survives postbacks.
            if (!IsPostBack)
            {
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                FinanceiroCedenteVO cedente = Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(empresa);
                // With no configured default the field stays empty, and ValidateForm will then
                // refuse to confirm.
                if (cedente != null)
                {
                    txtCedente.SearchEntity(cedente);
                }
            }
        }

        /// <summary>
        /// Boleto payments always report that they accept change (troco).
        /// </summary>
        private bool Master_GetIsAceitaTroco()
        {
            return true;
        }

        /// <summary>
        /// Returns the company's configured boleto payment form only when its meio de pagamento
        /// really is Boleto; a preference pointing to a form of another meio yields null, as does
        /// no preference.
        /// </summary>
        private FinanceiroFormaPagamentoVO GetFormaPagamentoPadrao(EmpresaVO empresa)
        {
            FinanceiroFormaPagamentoVO formaPagamentoBoleto = Business.Preferencias.Empresa.Financeiro.PreferenciaEmpresaFinanceiroBusiness.GetFormaPagamentoBoleto(empresa);
            if (formaPagamentoBoleto != null && formaPagamentoBoleto.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Boleto))
            {
                return formaPagamentoBoleto;
            }
            return null;
        }


        /// <summary>
        /// The new instance only serves as the target of the lambdas that name property paths; the
        /// master loads the cedente id plus its bank id and description for display.
        /// </summary>
        private ICollection<System.Linq.Expressions.Expression<Func<object>>> Master_GetAtendimentoFaturamentoExpressionList()
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();
            return ExpressionList.New(() => atendimentoFaturamento.Cedente.Id,
                                      () => atendimentoFaturamento.Cedente.ContaBancaria.Banco.Id,
                                      () => atendimentoFaturamento.Cedente.ContaBancaria.Banco.Descricao);
        }

        /// <summary>
        /// Only the Cedente reference is persisted from this page.
        /// </summary>
        private ICollection<System.Linq.Expressions.Expression<Func<object>>> Master_GetAtendimentoFaturamentoExpressionListToSave()
        {
            AtendimentoFaturamentoVO atendimentoFaturamento = new AtendimentoFaturamentoVO();
            return ExpressionList.New(() => atendimentoFaturamento.Cedente);
        }

        /// <summary>
        /// The field is re-enabled and filled with the stored cedente, completed with its default
        /// text fields so the description box shows a label; any error is shown to the user instead
        /// of propagating.
        /// </summary>
        protected void FillControls(AtendimentoFaturamentoVO atendimentoFaturamento)
        {
            try
            {
                FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
                this.txtCedente.Disabled = false;                

                txtCedente.SearchEntity(EntityUtils.FillEntity(atendimentoFaturamento.Cedente, cedente.DefaultTextExpressions));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// A missing cedente is reported by throwing, after moving focus to the field; there is no
        /// false return path.
        /// </summary>
        private bool ValidateForm()
        {
            if (txtCedente.GetEntity<FinanceiroCedenteVO>() == null)
            {
                txtCedente.Focus();
                throw new Exception("Informe o cedente.");
            }

            return true;
        }

        /// <summary>
        /// Binds the search field to a cedente entity, routes its description to
        /// txtCedenteDescricao, and opens the cedente lookup page (maximized) from the trigger
        /// button or a special key. It also limits the master's payment-form lookup to forms whose
        /// meio is Boleto.
        /// </summary>
        protected void PrepareControls()
        {
            try
            {
                FinanceiroCedenteVO cedente = new FinanceiroCedenteVO();
                txtCedente.SetDataColumn(() => cedente);
                txtCedente.DefaultTextControl = this.txtCedenteDescricao;
                txtCedente.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCedente.aspx";
                txtCedente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCedente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtCedente.IsConsultaMaximized = true;

                FinanceiroFormaPagamentoVO formaPagamento = new FinanceiroFormaPagamentoVO();
                this.Master.TxtFormaPagamento.AddPreFilter(() => formaPagamento.MeioPagamento.Id, MeioPagamentoEnum.Boleto, false);
                this.Master.PnlDados.Title = "Boleto";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the master posts the faturamento: the selected cedente and the Boleto type are
        /// written onto the faturamento and onto each parcela in the list, and it always returns
        /// true.
        /// </summary>
        private bool GridBoletoParcelas_Confirmar(IEntityManager em, AtendimentoFaturamentoVO atendimentoFaturamento, List<AtendimentoFaturamentoParcelaVO> parcelaList)
        {
            atendimentoFaturamento.Cedente = txtCedente.GetEntity<FinanceiroCedenteVO>();         
            atendimentoFaturamento.Tipo = FaturamentoTipoEnum.Boleto;

            foreach (AtendimentoFaturamentoParcelaVO parcela in parcelaList)
            {
                parcela.Tipo = FaturamentoTipoEnum.Boleto;
            }

            return true;
        }

        /// <summary>
        /// Hides the base Master with a typed view so the wiring above can reach the faturamento
        /// master's members.
        /// </summary>
        public new WMAtendimentoFaturamentoDocumento Master { get { return (WMAtendimentoFaturamentoDocumento)base.Master; } }
    }
}
