/*
 * Edit form for GasProdutoVO records. Page_Load runs the WPCadastroOperacao base load and attaches
 * Master_OnFrmLoad to the master's OnFrmLoad event, and that handler does all the setup. It binds
 * plain text boxes to the product's code, description, unit value and the ICMS, PIS and COFINS
 * rates. It then configures five search fields (CFOP, unit and the three CST codes), giving each a
 * bound property, a companion description box, a lookup page and the shared trigger handlers.
 */
using System;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Gas.Tabelas
{
    public partial class FrmCad_GasProdutoOperacao : WPCadastroOperacao
    {
        #region Propriedades

        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }

        #endregion

        #region Page_Load

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The handler is attached after base.Page_Load on each request, so the bindings below
            // are only created once the master raises OnFrmLoad.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        #endregion

        #region Master Events

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is only the typed target of the lambdas; each SetDataColumn call ties
            // a control to one VO property by expression.
            var valueObject = new GasProdutoVO();

            txtCodigo.SetDataColumn(() => valueObject.Id);
            txtDescricao.SetDataColumn(() => valueObject.Descricao);
            txtValorUnitario.SetDataColumn(() => valueObject.ValorUnitario);
            txtAliquotaIcms.SetDataColumn(() => valueObject.AliquotaIcms);
            txtAliquotaPis.SetDataColumn(() => valueObject.AliquotaPis);
            txtAliquotaCofins.SetDataColumn(() => valueObject.AliquotaCofins);
            
            // Like valueObject, this instance only gives the filter lambda below a typed EfdCfopVO
            // property to point at.
            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => valueObject.Cfop);
            // Pre-filters the CFOP lookup on IsEntrada, pairing that property with the value true.
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            // txtCfopDescricao is the companion box declared next to txtCfop; each search field
            // below gets the same kind of pairing with its own description box.
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            // The same two UserControlsExtension handlers serve every search field on this form,
            // covering both the trigger button and special keys.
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

        #endregion
    }
}
