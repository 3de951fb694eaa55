/*
 * Form for an AguaProdutoVO record. Page_Load runs the WPCadastroOperacao base load and then
 * subscribes Master_OnFrmLoad to the master's OnFrmLoad event, where each bound control is tied to
 * an entity property. Plain text boxes get only a data column. Each PEntitySearchField (unit, CFOP
 * and the ICMS, PIS and COFINS CST fields) also gets a description box, a lookup page URL and the
 * shared trigger-click and special-key handlers from UserControlsExtension. Only the CFOP lookup
 * gets a pre-filter.
 */
namespace PelnoDex.Web.Cadastros.NotaFiscal.Agua.Tabelas
{
    using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Delegates;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Extensions;
    using System;
    using Ext.Net;
    
    public partial class FrmCad_AguaProdutoOperacao : WPCadastroOperacao
    {
        /// <summary>
        /// These protected fields receive the markup's controls by matching ID, so a name changed
        /// here must also be changed in the .aspx.
        /// </summary>
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtUnidade;
        protected PTextBox txtUnidadeDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PTextBox txtValorUnitario;
        protected CompositeField CompositeField11;
        protected PEntitySearchField txtCstIcms;
        protected PTextBox txtCstIcmsDescricao;
        protected PTextBox txtAliquotaIcms;
        protected CompositeField CompositeField13;
        protected PEntitySearchField txtCstPis;
        protected PTextBox txtCstPisDescricao;
        protected PTextBox txtAliquotaPis;
        protected CompositeField CompositeField14;
        protected PEntitySearchField txtCstCofins;
        protected PTextBox txtCstCofinsDescricao;
        protected PTextBox txtAliquotaCofins;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The handler is attached on every request, postbacks included, because the
            // subscription lives on the per-request master instance.
            this.Master.OnFrmLoad += Master_OnFrmLoad;
        }

        #region Events
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // entityInstance serves inside the lambdas, which name the AguaProdutoVO property each
            // control is bound to.
            var entityInstance = new AguaProdutoVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);

            txtValorUnitario.SetDataColumn(() => entityInstance.ValorUnitario);

            txtAliquotaIcms.SetDataColumn(() => entityInstance.AliquotaIcms);
            txtAliquotaPis.SetDataColumn(() => entityInstance.AliquotaPis);
            txtAliquotaCofins.SetDataColumn(() => entityInstance.AliquotaCofins);

            // cfop is used only so the pre-filter lambda can name EfdCfopVO.IsEntrada; the
            // pre-filter call also passes true and false as its other arguments.
            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => entityInstance.Cfop);
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true, false);
            // txtCfopDescricao is paired as the search field's text control, and each later search
            // field follows the same pattern with its own description box.
            txtCfop.DefaultTextControl = txtCfopDescricao;
            // ConsultaUrl is an app-relative lookup page. The two lines after it cast to the
            // Ext.NET TriggerField to reach DirectEvents, then attach the shared
            // UserControlsExtension handlers for trigger clicks and special keys.
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            ((TriggerField)txtCfop).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCfop).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // The unit field is wired the same way as CFOP, but no pre-filter is added here.
            txtUnidade.SetDataColumn(() => entityInstance.ProdutoUnidade);
            txtUnidade.DefaultTextControl = txtUnidadeDescricao;
            txtUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            ((TriggerField)txtUnidade).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtUnidade).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // The ICMS, PIS and COFINS CST fields repeat the lookup wiring, each pointing at its
            // own EFD table page; their rates are in the plain boxes bound above.
            txtCstIcms.SetDataColumn(() => entityInstance.CstIcms);
            txtCstIcms.DefaultTextControl = txtCstIcmsDescricao;
            txtCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            ((TriggerField)txtCstIcms).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCstIcms).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            
            txtCstPis.SetDataColumn(() => entityInstance.CstPis);
            txtCstPis.DefaultTextControl = txtCstPisDescricao;
            txtCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            ((TriggerField)txtCstPis).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCstPis).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCstCofins.SetDataColumn(() => entityInstance.CstCofins);
            txtCstCofins.DefaultTextControl = txtCstCofinsDescricao;
            txtCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            ((TriggerField)txtCstCofins).DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            ((TriggerField)txtCstCofins).DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
        }
        #endregion

        /// <summary>
        /// This hides Page.Master with a typed cast, which throws InvalidCastException if the
        /// page's master is not a WMCadastroOperacao.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
    }
}
