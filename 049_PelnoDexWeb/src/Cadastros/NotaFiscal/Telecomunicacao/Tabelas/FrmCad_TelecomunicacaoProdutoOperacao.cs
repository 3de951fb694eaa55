/*
 * Edit form for TelecomunicacaoProdutoVO records. Page_Load runs the WPCadastroOperacao base load
 * and then attaches two master event handlers. Master_OnFrmLoad binds text boxes to the product's
 * code, description, unit value and tax rates. It also configures the CFOP, unit and three CST
 * search fields, each with a bound property, a description box, a lookup page and shared handlers.
 * Master_OnValidateFormFields requires a selected CFOP: it throws when none is found and otherwise
 * clears IsCanceled.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Extensions;
using System;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Telecomunicacao.Tabelas
{
    public partial class FrmCad_TelecomunicacaoProdutoOperacao : WPCadastroOperacao
    {
        #region Propriedades

        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }

        #endregion

        #region Page_Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            // Both handlers are attached on each request after the base load; validation depends
            // only on the entity selected in txtCfop.
            Master.OnValidateFormFields += Master_OnValidateFormFields;
        }

        #endregion

        #region Master Events

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is only a typed target for the binding lambdas; each SetDataColumn
            // call names one VO property.
            var valueObject = new TelecomunicacaoProdutoVO();

            txtCodigo.SetDataColumn(() => valueObject.Id);
            txtDescricao.SetDataColumn(() => valueObject.Descricao);
            txtValorUnitario.SetDataColumn(() => valueObject.ValorUnitario);
            txtAliquotaIcms.SetDataColumn(() => valueObject.AliquotaIcms);
            txtAliquotaPis.SetDataColumn(() => valueObject.AliquotaPis);
            txtAliquotaCofins.SetDataColumn(() => valueObject.AliquotaCofins);

            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => valueObject.Cfop);
            // The cfop instance above only names IsEntrada for this pre-filter, which pairs that
            // property with the value true.
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            // The trigger-click and special-key handlers come from UserControlsExtension and are
            // reused unchanged for all five search fields.
            txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtUnidade.SetDataColumn(() => valueObject.ProdutoUnidade);
            txtUnidade.DefaultTextControl = txtUnidadeDescricao;
            txtUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtUnidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtUnidade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            
            txtCstIcms.SetDataColumn(() => valueObject.CstIcms);
            txtCstIcms.DefaultTextControl = txtCstIcmsDescricao;
            txtCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtCstIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCstIcms.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCstPis.SetDataColumn(() => valueObject.CstPis);
            txtCstPis.DefaultTextControl = txtCstPisDescricao;
            txtCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtCstPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCstPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCstCofins.SetDataColumn(() => valueObject.CstCofins);
            txtCstCofins.DefaultTextControl = txtCstCofinsDescricao;
            txtCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtCstCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCstCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // GetEntity reads back the EfdCfopVO chosen through the search field; a null result is
            // treated as no CFOP chosen.
            var cfop = txtCfop.GetEntity<EfdCfopVO>();
            if (ReferenceEquals(cfop, null))
            {
                // Focus is requested before throwing so that the field to correct is the active
                // one when the error is reported; the message says a CFOP must be selected.
                txtCfop.Focus();
                throw new Exception("É necessário selecionar um CFOP.");
            }

            // This line is reached only when a CFOP entity was found, because the missing case
            // throws instead.
            args.IsCanceled = false;
        }


        #endregion
    }
}
