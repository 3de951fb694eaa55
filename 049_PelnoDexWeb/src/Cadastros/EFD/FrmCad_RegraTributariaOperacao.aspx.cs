/*
 * Code-behind for a form that creates and edits RegraTributariaVO tax rules, driven by events
 * raised by its WMCadastroOperacao master page. Page_Load attaches four handlers. Master_OnFrmLoad
 * binds each control to a rule property or lookup page and turns off the automatic fill and save.
 * Master_OnManualFillForm then copies the loaded rule into the controls, and
 * Master_OnManualSaveEntity copies them back, links the CalreLia rule, stamps the date and saves.
 * Master_OnValidateFormFields checks the company, then the entry, exit and SaidaFora tax groups
 * through ValidacaoTributariaBusiness. _abriuTelaParaEdicao carries the first-load edit state from
 * Page_Load to the fill handler.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments.EFD;
using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia;
using PelnoDex.Domain.Enums.EFD;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Cadastros.EFD
{
    public partial class FrmCad_RegraTributariaOperacao : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Set only in Page_Load, on a first request opened in Editar mode. ASP.NET builds a new
        /// page instance for every request, so on each postback this starts again as false and the
        /// fill handler does not touch the confirm button.
        /// </summary>
        private bool _abriuTelaParaEdicao = false;

        /// <summary>
        /// Runs on every request. It calls the base load, wires the master's events to this page
        /// and gives the master its main tab panel. On the first request of an edit, it also checks
        /// whether the rule is linked to a CalreLia rule.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Event subscriptions do not survive between requests, so all four handlers are
            // attached again on each postback. The master can only reach them once they are
            // attached here.
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnValidateFormFields += Master_OnValidateFormFields;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;

            // The same tabPanel is also passed to every ShowNotificationError call in the
            // validation methods, together with the index of the tab to point at.
            Master.MainTabPanel = tabPanel;

            // Postbacks skip this block, so the mode check and the flag below happen once per
            // opening of the form.
            if (!IsPostBack)
            {
                // Only Editar is inspected. A new rule, or a request already in another mode,
                // skips the lookup.
                if (Master.OperacaoTipoEnum == Gui.Enumeradores.OperacaoTipoEnum.Editar)
                {
                    // The flag is recorded before the mode may change below. That way
                    // Master_OnManualFillForm still knows the form was opened for editing, even
                    // when the operation ends up as Detalhar.
                    _abriuTelaParaEdicao = true;

                    // The new instance only gives the lambdas below a typed root. It is replaced
                    // by the lookup result on the next statement.
                    RegraTributariaVO regraTributaria = new RegraTributariaVO();
                    // Only CalreLiaRegraTributaria.Id is loaded, and the lookup uses the keys the
                    // master received. This call only needs to know whether the rule is linked to
                    // an i-Mendes rule.
                    regraTributaria = EntityUtils.GetEntityByCriteria(regraTributaria,
                                                                      ExpressionList.New(() => regraTributaria.CalreLiaRegraTributaria.Id),
                                                                      DetachedCriteria.NewFromKeys(regraTributaria, Master.EntityKeyValuesSerialized));
                    // A rule with a CalreLia link is switched from Editar to Detalhar. A rule
                    // without one stays in Editar.
                    if (regraTributaria.CalreLiaRegraTributaria != null)
                    {
                        Master.OperacaoTipoEnum = Gui.Enumeradores.OperacaoTipoEnum.Detalhar;
                    }
                }
            }
        }


        #region Eventos customizados

        /// <summary>
        /// Configures the form before any data is copied. It turns off the master's automatic
        /// entity and form copies and binds each control to a RegraTributariaVO property. It also
        /// wires each lookup field to its search page. On the first request only, it fills the
        /// three ST modality combos and shows the CalreLia field when the logged-in company has
        /// that module.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is only the root of the lambda expressions that name each bound
            // property. None of its values is read in this method.
            RegraTributariaVO regraTributaria = new RegraTributariaVO();

            // With both automatic copies off and IsManualSave on, this page does its own copying.
            // Master_OnManualFillForm moves values into the controls and Master_OnManualSaveEntity
            // moves them back, so a new control has to be handled in both.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            // regra tributária
            txtDescricao.SetDataColumn(() => regraTributaria.Descricao);

            // Pattern used by every reference lookup on this form. SetDataColumn names the
            // property and DefaultTextControl is the box beside the field that holds the
            // description. ConsultaUrl is the search page, and both the trigger click and the
            // special key go to the shared handlers in UserControlsExtension.
            txtEmpresa.SetDataColumn(() => regraTributaria.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEmpresa.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // Bound to the rule itself rather than to a property, and handled separately in fill
            // and save. The devolution rule is kept only as the numeric
            // IdRegraTributariaDevolucao: the fill handler loads it by id, and the save handler
            // parses it from the text.
            txtRegraDevolucao.SetDataColumn(() => regraTributaria);
            txtRegraDevolucao.DefaultTextControl = txtRegraDevolucaoDescricao;
            // All three rule lookups open the same rule search page, so each can pick any rule
            // listed there.
            txtRegraDevolucao.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            txtRegraDevolucao.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtRegraDevolucao.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // Unlike the devolution field, this lookup and txtRegraSimplesNacional map to
            // RegraTributariaVO navigation properties. The save handler fills them with GetEntity.
            txtRegraNaoContribuinte.SetDataColumn(() => regraTributaria);
            txtRegraNaoContribuinte.DefaultTextControl = txtRegraNaoContribuinteDescricao;
            txtRegraNaoContribuinte.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            txtRegraNaoContribuinte.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtRegraNaoContribuinte.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtRegraSimplesNacional.SetDataColumn(() => regraTributaria);
            txtRegraSimplesNacional.DefaultTextControl = txtRegraSimplesNacionalDescricao;
            txtRegraSimplesNacional.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            txtRegraSimplesNacional.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtRegraSimplesNacional.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto entrada - Cabecalho
            txtCfopEntrada.SetDataColumn(() => regraTributaria.CfopEntrada);
            // The entry CFOP and its Fora variant open the same CFOP table page. They differ only
            // in the property they fill.
            txtCfopEntrada.DefaultTextControl = txtCfopEntradaDescricao;
            txtCfopEntrada.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfopEntrada.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCfopEntrada.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCfopEntradaFora.SetDataColumn(() => regraTributaria.CfopEntradaFora);
            txtCfopEntradaFora.DefaultTextControl = txtCfopEntradaForaDescricao;
            txtCfopEntradaFora.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfopEntradaFora.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCfopEntradaFora.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto entrada - ICMS
            txtCstIcmsEntrada.SetDataColumn(() => regraTributaria.CstIcmsEntrada);
            // The ICMS, PIS, COFINS and IPI CST lookups each open their own table page. The same
            // four pages serve the entry, exit and SaidaFora groups.
            txtCstIcmsEntrada.DefaultTextControl = txtCstIcmsEntradaDescricao;
            txtCstIcmsEntrada.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtCstIcmsEntrada.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstIcmsEntrada.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // Plain numeric fields get only a data column and no lookup. Their values reach the
            // validation methods through GetDecimalValue and reach the entity through
            // SetEntityValue.
            txtAliquotaReducaoIcmsEntrada.SetDataColumn(() => regraTributaria.AliquotaReducaoIcmsEntrada);
            txtAliquotaIcmsEntrada.SetDataColumn(() => regraTributaria.AliquotaIcmsEntrada);

            // These five ST values (reduction, rate, credit rate, MVA and pauta) go to
            // ValidarIcmsEntrada together with the plain ICMS rates.
            txtAliquotaReducaoIcmsStEntrada.SetDataColumn(() => regraTributaria.AliquotaReducaoIcmsStEntrada);
            txtAliquotaIcmsStEntrada.SetDataColumn(() => regraTributaria.AliquotaIcmsStEntrada);
            txtAliquotaIcmsStCreditoEntrada.SetDataColumn(() => regraTributaria.AliquotaIcmsStCreditoEntrada);
            txtMvaEntrada.SetDataColumn(() => regraTributaria.MvaEntrada);
            txtPautaEntrada.SetDataColumn(() => regraTributaria.PautaEntrada);

            txtAliquotaIcmsEntrada.SetDataColumn(() => regraTributaria.AliquotaIcmsEntrada);


            // imposto entrada - PIS
            txtCstPisEntrada.SetDataColumn(() => regraTributaria.CstPisEntrada);
            txtCstPisEntrada.DefaultTextControl = txtCstPisEntradaDescricao;
            txtCstPisEntrada.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtCstPisEntrada.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstPisEntrada.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            // Same numeric pattern for PIS. ValidarEntrada pairs this rate with the PIS CST and
            // the regime fiscal.
            txtAliquotaPisEntrada.SetDataColumn(() => regraTributaria.AliquotaPisEntrada);


            // imposto entrada - COFINS
            txtCstCofinsEntrada.SetDataColumn(() => regraTributaria.CstCofinsEntrada);
            txtCstCofinsEntrada.DefaultTextControl = txtCstCofinsEntradaDescricao;
            txtCstCofinsEntrada.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtCstCofinsEntrada.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstCofinsEntrada.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaCofinsEntrada.SetDataColumn(() => regraTributaria.AliquotaCofinsEntrada);


            // imposto entrada - IPI
            txtCstIpiEntrada.SetDataColumn(() => regraTributaria.CstIpiEntrada);
            txtCstIpiEntrada.DefaultTextControl = txtCstIpiEntradaDescricao;
            txtCstIpiEntrada.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx";
            txtCstIpiEntrada.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstIpiEntrada.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            // IPI is the only tax whose validation arguments carry no regime fiscal.
            // ValidarEntrada sends just this rate and its CST.
            txtAliquotaIpiEntrada.SetDataColumn(() => regraTributaria.AliquotaIpiEntrada);


            // imposto entrada - informações para o lançamento contábil
            cmbModalidadeStEntrada.SetDataColumn(() => regraTributaria.ModalidadeStEntrada);


            // imposto entrada - aba conta contábil
            txtContaContabilEntrada.SetDataColumn(() => regraTributaria.ContaContabilEntrada);
            // The entry and exit account lookups open the same account page. No validation method
            // reads either of them.
            txtContaContabilEntrada.DefaultTextControl = txtContaContabilEntradaDescricao;
            txtContaContabilEntrada.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            txtContaContabilEntrada.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtContaContabilEntrada.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto entrada - Outras regras
            chkIsUsarIcmsNotaEntrada.SetDataColumn(() => regraTributaria.IsUsarIcmsNotaEntrada);
            // The six entry flags are copied with SetValue when filling and SetEntityValue when
            // saving. None of them is checked by the validation methods.
            chkIsUsarIcmsStNotaEntrada.SetDataColumn(() => regraTributaria.IsUsarIcmsStNotaEntrada);
            chkIsSomaOutrasDespesasBaseCalculoEntrada.SetDataColumn(() => regraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada);
            chkIsUsarStComoOutrasDespesasEntrada.SetDataColumn(() => regraTributaria.IsUsarStComoOutrasDespesasEntrada);
            chkIsImportarIpiNotaEntrada.SetDataColumn(() => regraTributaria.IsImportarIpiNotaEntrada);
            chkIsSomaIpiOutrasDespesasEntrada.SetDataColumn(() => regraTributaria.IsSomaIpiOutrasDespesasEntrada);


            // imposto saída - Cabecalho
            txtCfopSaida.SetDataColumn(() => regraTributaria.CfopSaida);
            // Exit header. The CFOP and CST ICMS lookups open the same table pages as their entry
            // counterparts.
            txtCfopSaida.DefaultTextControl = txtCfopSaidaDescricao;
            txtCfopSaida.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfopSaida.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCfopSaida.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCstIcmsSaida.SetDataColumn(() => regraTributaria.CstIcmsSaida);
            txtCstIcmsSaida.DefaultTextControl = txtCstIcmsSaidaDescricao;
            txtCstIcmsSaida.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtCstIcmsSaida.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstIcmsSaida.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto saída - ICMS
            txtAliquotaSimplesNacionalSaida.SetDataColumn(() => regraTributaria.AliquotaSimplesNacionalSaida);
            // The Simples Nacional, income tax, CSLL and CPP rates exist only in the exit group.
            // They are shown and saved, but ValidarSaida does not pass them to the ICMS check.
            txtAliquotaImpostoRendaSaida.SetDataColumn(() => regraTributaria.AliquotaImpostoRendaSaida);
            txtAliquotaCsllSaida.SetDataColumn(() => regraTributaria.AliquotaCsllSaida);
            txtAliquotaCppSaida.SetDataColumn(() => regraTributaria.AliquotaCppSaida);

            txtAliquotaReducaoIcmsSaida.SetDataColumn(() => regraTributaria.AliquotaReducaoIcmsSaida);
            txtAliquotaIcmsSaida.SetDataColumn(() => regraTributaria.AliquotaIcmsSaida);
            // The ECF ICMS rate is also exit-only. It is the one extra value ValidarSaida sends to
            // ValidarIcmsSaida compared with the entry check.
            txtAliquotaIcmsEcfSaida.SetDataColumn(() => regraTributaria.AliquotaIcmsEcfSaida);

            txtAliquotaReducaoIcmsStSaida.SetDataColumn(() => regraTributaria.AliquotaReducaoIcmsStSaida);
            txtAliquotaIcmsStSaida.SetDataColumn(() => regraTributaria.AliquotaIcmsStSaida);
            txtAliquotaIcmsStCreditoSaida.SetDataColumn(() => regraTributaria.AliquotaIcmsStCreditoSaida);
            txtMvaSaida.SetDataColumn(() => regraTributaria.MvaSaida);
            txtPautaSaida.SetDataColumn(() => regraTributaria.PautaSaida);


            // imposto saída - PIS
            txtCstPisSaida.SetDataColumn(() => regraTributaria.CstPisSaida);
            txtCstPisSaida.DefaultTextControl = txtCstPisSaidaDescricao;
            txtCstPisSaida.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtCstPisSaida.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstPisSaida.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaPisSaida.SetDataColumn(() => regraTributaria.AliquotaPisSaida);


            // imposto saída - COFINS
            txtCstCofinsSaida.SetDataColumn(() => regraTributaria.CstCofinsSaida);
            txtCstCofinsSaida.DefaultTextControl = txtCstCofinsSaidaDescricao;
            txtCstCofinsSaida.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtCstCofinsSaida.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstCofinsSaida.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaCofinsSaida.SetDataColumn(() => regraTributaria.AliquotaCofinsSaida);


            // imposto saída - IPI
            txtCstIpiSaida.SetDataColumn(() => regraTributaria.CstIpiSaida);
            txtCstIpiSaida.DefaultTextControl = txtCstIpiSaidaDescricao;
            txtCstIpiSaida.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx";
            txtCstIpiSaida.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstIpiSaida.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaIpiSaida.SetDataColumn(() => regraTributaria.AliquotaIpiSaida);


            // imposto saída - informações para o lançamento contábil
            cmbModalidadeStSaida.SetDataColumn(() => regraTributaria.ModalidadeStSaida);


            // imposto saída - aba conta contábil
            txtContaContabilSaida.SetDataColumn(() => regraTributaria.ContaContabilSaida);
            txtContaContabilSaida.DefaultTextControl = txtContaContabilSaidaDescricao;
            txtContaContabilSaida.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            txtContaContabilSaida.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtContaContabilSaida.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto saída - informações específicas para o bloco E
            EfdSpedIcmsTabela5_2VO efdSpedIcmsTabela5_2 = new EfdSpedIcmsTabela5_2VO();
            // This field is bound to the benefit code on the rule. Its value is copied in the
            // fill and save handlers and is not read in the validation handlers.
            txtTabelaSPEDIcms5_2.SetDataColumn(() => regraTributaria.CodigoBeneficioIcmsTabela5_2Saida);
            // The description box beside the block E code is filled by the lookup, the same way as
            // for the other reference fields.
            txtTabelaSPEDIcms5_2.DefaultTextControl = txtTabelaSPEDIcms5_2Descricao;
            txtTabelaSPEDIcms5_2.ConsultaUrl = "FrmCad_EFD_TabelaSpedIcms_5_2";
            txtTabelaSPEDIcms5_2.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtTabelaSPEDIcms5_2.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto saída - outras regras
            chkIsUsarIcmsComoCreditoIcmsStZerarIcmsSaida.SetDataColumn(() => regraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida);


            // imposto saída fora - Cabecalho
            txtCfopSaidaFora.SetDataColumn(() => regraTributaria.CfopSaidaFora);
            // The SaidaFora group repeats the exit layout with its own properties. It has no
            // account lookup, no block E code and no flag, and no Simples Nacional, income tax,
            // CSLL, CPP or ECF rates.
            txtCfopSaidaFora.DefaultTextControl = txtCfopSaidaForaDescricao;
            txtCfopSaidaFora.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfopSaidaFora.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCfopSaidaFora.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtCstIcmsSaidaFora.SetDataColumn(() => regraTributaria.CstIcmsSaidaFora);
            txtCstIcmsSaidaFora.DefaultTextControl = txtCstIcmsSaidaForaDescricao;
            txtCstIcmsSaidaFora.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtCstIcmsSaidaFora.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstIcmsSaidaFora.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);


            // imposto saída - ICMS
            txtAliquotaReducaoIcmsSaidaFora.SetDataColumn(() => regraTributaria.AliquotaReducaoIcmsSaidaFora);
            txtAliquotaIcmsSaidaFora.SetDataColumn(() => regraTributaria.AliquotaIcmsSaidaFora);

            txtAliquotaIcmsStCreditoSaidaFora.SetDataColumn(() => regraTributaria.AliquotaIcmsStCreditoSaidaFora);
            txtAliquotaReducaoIcmsStSaidaFora.SetDataColumn(() => regraTributaria.AliquotaReducaoIcmsStSaidaFora);
            txtAliquotaIcmsStSaidaFora.SetDataColumn(() => regraTributaria.AliquotaIcmsStSaidaFora);
            txtMvaSaidaFora.SetDataColumn(() => regraTributaria.MvaSaidaFora);
            txtPautaSaidaFora.SetDataColumn(() => regraTributaria.PautaSaidaFora);


            // imposto saída fora - PIS
            txtCstPisSaidaFora.SetDataColumn(() => regraTributaria.CstPisSaidaFora);
            txtCstPisSaidaFora.DefaultTextControl = txtCstPisSaidaForaDescricao;
            txtCstPisSaidaFora.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtCstPisSaidaFora.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstPisSaidaFora.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaPisSaidaFora.SetDataColumn(() => regraTributaria.AliquotaPisSaidaFora);


            // imposto saída fora - COFINS
            txtCstCofinsSaidaFora.SetDataColumn(() => regraTributaria.CstCofinsSaidaFora);
            txtCstCofinsSaidaFora.DefaultTextControl = txtCstCofinsSaidaForaDescricao;
            txtCstCofinsSaidaFora.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtCstCofinsSaidaFora.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstCofinsSaidaFora.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaCofinsSaidaFora.SetDataColumn(() => regraTributaria.AliquotaCofinsSaidaFora);


            // imposto saída fora - IPI
            txtCstIpiSaidaFora.SetDataColumn(() => regraTributaria.CstIpiSaidaFora);
            txtCstIpiSaidaFora.DefaultTextControl = txtCstIpiSaidaForaDescricao;
            txtCstIpiSaidaFora.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_IPI.aspx";
            txtCstIpiSaidaFora.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCstIpiSaidaFora.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtAliquotaIpiSaidaFora.SetDataColumn(() => regraTributaria.AliquotaIpiSaidaFora);


            // imposto saída fora - informações para o lançamento contábil
            cmbModalidadeStSaidaFora.SetDataColumn(() => regraTributaria.ModalidadeStSaidaFora);


            // Combo items and the company-dependent field are set once, on the first request.
            // Postbacks do not refill them here.
            if (!IsPostBack)
            {
                // The logged-in company decides whether the CalreLia field is shown, not the
                // company chosen in txtEmpresa.
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);


                // preenche modalidade de ST do imposto de entrada
                cmbModalidadeStEntrada.FillFromEnum<ModalidadeSt>();
                // Index 0 preselects the first item FillFromEnum adds. On a fresh form, the
                // validation methods therefore find a SelectedItem to convert into a ModalidadeSt.
                cmbModalidadeStEntrada.SelectedIndex = 0;


                // preenche modalidade ST IMPOSTO SAIDA
                cmbModalidadeStSaida.FillFromEnum<ModalidadeSt>();
                cmbModalidadeStSaida.SelectedIndex = 0;


                // preenche modalidade ST IMPOSTO SAIDA FORA
                cmbModalidadeStSaidaFora.FillFromEnum<ModalidadeSt>();
                cmbModalidadeStSaidaFora.SelectedIndex = 0;


                // calrelia
                if (ModuloBusiness.HasModuloCalreLia(empresaLogada))
                {
                    // Without the module, the field keeps the visibility it has in the markup.
                    compositeFieldCalreLia.Hidden = false;
                }
            }
        }

        /// <summary>
        /// Copies the loaded rule into every control and reports success. It does no validation,
        /// and it sets IsOperationOk to true on every path that does not throw.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            // Re-enables confirm whenever the form was opened with Editar, including a rule that
            // Page_Load switched to Detalhar. On postbacks the flag is false and the button is
            // left as the master set it.
            if (_abriuTelaParaEdicao)
            {
                Master.BtnConfirmar.Disabled = false;
            }

            // The master supplies the entity. Any other type here throws InvalidCastException.
            RegraTributariaVO regraTributaria = (RegraTributariaVO)args.EntityInstance;

            // preenche o campo de consulta de regra de devolução
            if (regraTributaria.IdRegraTributariaDevolucao != null)
            {
                // Only a stored id links the devolution rule, so this fetch loads just its Id and
                // Descricao to give the lookup a code and a description. With a null id the whole
                // step is skipped and the field is not filled.
                RegraTributariaVO regraTributariaDevolucao = new RegraTributariaVO();
                regraTributariaDevolucao = EntityUtils.GetEntityByCriteria(regraTributariaDevolucao,
                                                          ExpressionList.New(() => regraTributariaDevolucao.Id,
                                                                             () => regraTributariaDevolucao.Descricao),
                                                          DetachedCriteria.New(() => regraTributariaDevolucao.Id
                                                                               == regraTributaria.IdRegraTributariaDevolucao));

                // Puts the fetched rule into the lookup and its description box.
                txtRegraDevolucao.SearchEntityWithoutSearch(regraTributariaDevolucao);
            }


            // cabeçalho
            regraTributaria.SetTextValue(txtCodigo);
            
            // The null-conditional ?. passes null when the rule has no CalreLia link. On save, an
            // empty code box turns back into a null link.
            textBoxCodigoCalreLia.SetTextValue(regraTributaria.CalreLiaRegraTributaria?.Id);
            // Reference values use control.SetTextValue(value). Plain rule fields use the reverse
            // form regraTributaria.SetTextValue(control), which receives the whole rule and no
            // property name.
            txtEmpresa.SetTextValue(regraTributaria.Empresa);
            txtRegraNaoContribuinte.SetTextValue(regraTributaria.RegraTributariaNaoContribuinte);
            txtRegraSimplesNacional.SetTextValue(regraTributaria.RegraTributariaSimplesNacional);
            // txtDescricao receives the whole rule here, not the Descricao string.
            txtDescricao.SetTextValue(regraTributaria);
            // Display only. The save handler never reads txtDataAlteracao; it stamps
            // DataUltimaAlteracao with the current time instead.
            txtDataAlteracao.SetTextValue(regraTributaria.DataUltimaAlteracao);


            // aba imposto entrada
            // cfop
            txtCfopEntrada.SetTextValue(regraTributaria.CfopEntrada);
            // The entry Fora CFOP is filled right after the plain one, following the same tab
            // layout as the binding in Master_OnFrmLoad.
            txtCfopEntradaFora.SetTextValue(regraTributaria.CfopEntradaFora);


            // cst ICMS
            txtCstIcmsEntrada.SetTextValue(regraTributaria.CstIcmsEntrada);


            // aliquota ICMS
            regraTributaria.SetTextValue(txtAliquotaReducaoIcmsEntrada);
            regraTributaria.SetTextValue(txtAliquotaIcmsEntrada);


            // modalidade ST
            regraTributaria.SetTextValue(cmbModalidadeStEntrada);


            // aliquota ICMS ST
            regraTributaria.SetTextValue(txtAliquotaReducaoIcmsStEntrada);
            // Entry ICMS ST values use the reverse form, like the plain ICMS rates above.
            regraTributaria.SetTextValue(txtAliquotaIcmsStEntrada);
            regraTributaria.SetTextValue(txtAliquotaIcmsStCreditoEntrada);
            regraTributaria.SetTextValue(txtMvaEntrada);
            regraTributaria.SetTextValue(txtPautaEntrada);


            // aliquota ICMS - aba informações para o lançamento contábil
            regraTributaria.SetTextValue(txtAliquotaIcmsEntrada);


            // cst pis
            txtCstPisEntrada.SetTextValue(regraTributaria.CstPisEntrada);


            // aliquota pis
            regraTributaria.SetTextValue(txtAliquotaPisEntrada);


            // cst cofins
            txtCstCofinsEntrada.SetTextValue(regraTributaria.CstCofinsEntrada);


            // aliquota cofins
            regraTributaria.SetTextValue(txtAliquotaCofinsEntrada);


            // cst ipi
            txtCstIpiEntrada.SetTextValue(regraTributaria.CstIpiEntrada);


            // aliquota ipi
            regraTributaria.SetTextValue(txtAliquotaIpiEntrada);


            // aba outras regras
            chkIsUsarIcmsNotaEntrada.SetValue(regraTributaria.IsUsarIcmsNotaEntrada);
            // Checkboxes take their bool through SetValue rather than SetTextValue.
            chkIsUsarIcmsStNotaEntrada.SetValue(regraTributaria.IsUsarIcmsStNotaEntrada);
            chkIsSomaOutrasDespesasBaseCalculoEntrada.SetValue(regraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada);
            chkIsUsarStComoOutrasDespesasEntrada.SetValue(regraTributaria.IsUsarStComoOutrasDespesasEntrada);
            chkIsImportarIpiNotaEntrada.SetValue(regraTributaria.IsImportarIpiNotaEntrada);
            chkIsSomaIpiOutrasDespesasEntrada.SetValue(regraTributaria.IsSomaIpiOutrasDespesasEntrada);


            // aba conta contábil
            txtContaContabilEntrada.SetTextValue(regraTributaria.ContaContabilEntrada);


            // cfop
            txtCfopSaida.SetTextValue(regraTributaria.CfopSaida);


            // cst ICMS
            txtCstIcmsSaida.SetTextValue(regraTributaria.CstIcmsSaida);


            // aliquota ICMS
            regraTributaria.SetTextValue(txtAliquotaSimplesNacionalSaida);
            // These four exit-only rates are shown here and written back in
            // Master_OnManualSaveEntity. No validation method reads them.
            regraTributaria.SetTextValue(txtAliquotaImpostoRendaSaida);
            regraTributaria.SetTextValue(txtAliquotaCsllSaida);
            regraTributaria.SetTextValue(txtAliquotaCppSaida);

            regraTributaria.SetTextValue(txtAliquotaReducaoIcmsSaida);
            regraTributaria.SetTextValue(txtAliquotaIcmsSaida);
            // The ECF rate is shown with the other exit ICMS rates.
            regraTributaria.SetTextValue(txtAliquotaIcmsEcfSaida);


            // modalidade ST
            regraTributaria.SetTextValue(cmbModalidadeStSaida);


            // aliquota ICMS ST
            regraTributaria.SetTextValue(txtAliquotaReducaoIcmsStSaida);
            // Exit ST values follow the same reverse form as the entry ones.
            regraTributaria.SetTextValue(txtAliquotaIcmsStSaida);
            regraTributaria.SetTextValue(txtAliquotaIcmsStCreditoSaida);
            regraTributaria.SetTextValue(txtMvaSaida);
            regraTributaria.SetTextValue(txtPautaSaida);

            regraTributaria.SetTextValue(txtAliquotaIcmsSaida);


            // cst pis
            txtCstPisSaida.SetTextValue(regraTributaria.CstPisSaida);


            // aliquota pis
            regraTributaria.SetTextValue(txtAliquotaPisSaida);


            // cst cofins
            txtCstCofinsSaida.SetTextValue(regraTributaria.CstCofinsSaida);


            // aliquota cofins
            regraTributaria.SetTextValue(txtAliquotaCofinsSaida);


            // cst ipi
            txtCstIpiSaida.SetTextValue(regraTributaria.CstIpiSaida);


            // aliquota ipi
            regraTributaria.SetTextValue(txtAliquotaIpiSaida);


            // aba conta contábil
            txtContaContabilSaida.SetTextValue(regraTributaria.ContaContabilSaida);


            // imposto saída - aba outras regras
            chkIsUsarIcmsComoCreditoIcmsStZerarIcmsSaida.SetValue(regraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida);

            // imposto saída - informações específicas para o bloco E
            txtTabelaSPEDIcms5_2.SetTextValue(regraTributaria.CodigoBeneficioIcmsTabela5_2Saida);


            // cfop
            txtCfopSaidaFora.SetTextValue(regraTributaria.CfopSaidaFora);


            // cst ICMS
            txtCstIcmsSaidaFora.SetTextValue(regraTributaria.CstIcmsSaidaFora);


            // FISCAL - IMPOSTO SAIDA FORA - ICMS
            // aliquota ICMS            
            regraTributaria.SetTextValue(txtAliquotaReducaoIcmsSaidaFora);
            // SaidaFora values are filled with the same two call forms as the exit group, using
            // their own properties.
            regraTributaria.SetTextValue(txtAliquotaIcmsSaidaFora);


            // modalidade ST
            regraTributaria.SetTextValue(cmbModalidadeStSaidaFora);


            // FISCAL - IMPOSTO SAIDA FORA - ICMS ST                
            // aliquota ICMS ST
            regraTributaria.SetTextValue(txtAliquotaReducaoIcmsStSaidaFora);
            // SaidaFora ST values: reduction, rate, credit rate, MVA and pauta.
            regraTributaria.SetTextValue(txtAliquotaIcmsStSaidaFora);
            regraTributaria.SetTextValue(txtAliquotaIcmsStCreditoSaidaFora);
            regraTributaria.SetTextValue(txtMvaSaidaFora);
            regraTributaria.SetTextValue(txtPautaSaidaFora);

            regraTributaria.SetTextValue(txtAliquotaIcmsSaidaFora);


            // cst pis
            txtCstPisSaidaFora.SetTextValue(regraTributaria.CstPisSaidaFora);


            // aliquota pis
            regraTributaria.SetTextValue(txtAliquotaPisSaidaFora);


            // cst cofins
            txtCstCofinsSaidaFora.SetTextValue(regraTributaria.CstCofinsSaidaFora);


            // aliquota cofins
            regraTributaria.SetTextValue(txtAliquotaCofinsSaidaFora);


            // cst ipi
            txtCstIpiSaidaFora.SetTextValue(regraTributaria.CstIpiSaidaFora);


            // aliquota ipi
            regraTributaria.SetTextValue(txtAliquotaIpiSaidaFora);


            // Reached only if every copy above returns without throwing.
            args.IsOperationOk = true;
        }
        
        /// <summary>
        /// Copies the controls back into the master's rule and resolves the devolution and CalreLia
        /// links. It refuses a duplicate on insert, stamps the change time and saves through
        /// args.EntityManager. It then refreshes the change date of linked products. Any exception
        /// leaves this method unchanged, carrying its own message.
        /// </summary>
        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                // Properties not copied below keep whatever value the instance already holds.
                RegraTributariaVO regraTributaria = (RegraTributariaVO)args.EntityInstance;


                // cabeçalho
                if (StringUtils.IsEmpty(txtRegraDevolucao.Text) == false)
                {
                    // Non-empty text is read as the devolution rule id, for example "15" becomes
                    // 15.0. Empty text sets the link to null, which removes any existing
                    // devolution rule.
                    regraTributaria.IdRegraTributariaDevolucao = txtRegraDevolucao.Text.ToDouble();
                }
                else
                {
                    regraTributaria.IdRegraTributariaDevolucao = null;
                }

                // These two links are resolved from their lookups into RegraTributariaVO entities,
                // while the devolution link above is stored only as an id.
                regraTributaria.RegraTributariaNaoContribuinte = txtRegraNaoContribuinte.GetEntity<RegraTributariaVO>(ExpressionList.New(() => regraTributaria));
                regraTributaria.RegraTributariaSimplesNacional = txtRegraSimplesNacional.GetEntity<RegraTributariaVO>(ExpressionList.New(() => regraTributaria));
                // Empresa must be set before the CalreLia lookup further down, which filters on
                // regraTributaria.Empresa.Id. Master_OnValidateFormFields refuses a form with no
                // company.
                regraTributaria.SetEntityValue(txtEmpresa);
                regraTributaria.SetEntityValue(txtDescricao);


                // aba imposto entrada
                // cfop
                regraTributaria.SetEntityValue(txtCfopEntrada);
                // Each entry CFOP, CST and rate is written back with SetEntityValue, mirroring the
                // fill handler.
                regraTributaria.SetEntityValue(txtCfopEntradaFora);


                // cst ICMS
                regraTributaria.SetEntityValue(txtCstIcmsEntrada);


                // aliquota ICMS
                regraTributaria.SetEntityValue(txtAliquotaReducaoIcmsEntrada);
                regraTributaria.SetEntityValue(txtAliquotaIcmsEntrada);


                // modalidade ST
                regraTributaria.SetEntityValue(cmbModalidadeStEntrada);


                // aliquota ICMS - aba icms ST
                regraTributaria.SetEntityValue(txtAliquotaReducaoIcmsStEntrada);
                regraTributaria.SetEntityValue(txtAliquotaIcmsStEntrada);
                regraTributaria.SetEntityValue(txtAliquotaIcmsStCreditoEntrada);
                regraTributaria.SetEntityValue(txtMvaEntrada);
                regraTributaria.SetEntityValue(txtPautaEntrada);


                // aliquota ICMS - aba informações para o lançamento contábil
                regraTributaria.SetEntityValue(txtAliquotaIcmsEntrada);


                // cst pis
                regraTributaria.SetEntityValue(txtCstPisEntrada);


                // aliquota PIS
                regraTributaria.SetEntityValue(txtAliquotaPisEntrada);


                // cst cofins
                regraTributaria.SetEntityValue(txtCstCofinsEntrada);


                // aliquota cofins
                regraTributaria.SetEntityValue(txtAliquotaCofinsEntrada);


                // cst ipi
                regraTributaria.SetEntityValue(txtCstIpiEntrada);


                // aliquota ipi
                regraTributaria.SetEntityValue(txtAliquotaIpiEntrada);


                // aba outras regras
                regraTributaria.SetEntityValue(chkIsUsarIcmsNotaEntrada);
                // The six entry flags are read back from the checkboxes that SetValue filled.
                regraTributaria.SetEntityValue(chkIsUsarIcmsStNotaEntrada);
                regraTributaria.SetEntityValue(chkIsSomaOutrasDespesasBaseCalculoEntrada);
                regraTributaria.SetEntityValue(chkIsUsarStComoOutrasDespesasEntrada);
                regraTributaria.SetEntityValue(chkIsImportarIpiNotaEntrada);
                regraTributaria.SetEntityValue(chkIsSomaIpiOutrasDespesasEntrada);


                // aba conta contábil
                regraTributaria.SetEntityValue(txtContaContabilEntrada);


                // cfop
                regraTributaria.SetEntityValue(txtCfopSaida);


                // cst ICMS
                regraTributaria.SetEntityValue(txtCstIcmsSaida);


                // aliquota ICMS
                regraTributaria.SetEntityValue(txtAliquotaSimplesNacionalSaida);
                // The exit-only rates are written back here even though no validation method
                // covers them.
                regraTributaria.SetEntityValue(txtAliquotaImpostoRendaSaida);
                regraTributaria.SetEntityValue(txtAliquotaCsllSaida);
                regraTributaria.SetEntityValue(txtAliquotaCppSaida);

                regraTributaria.SetEntityValue(txtAliquotaIcmsSaida);
                regraTributaria.SetEntityValue(txtAliquotaIcmsEcfSaida);
                regraTributaria.SetEntityValue(txtAliquotaReducaoIcmsSaida);


                // modalidade ST
                regraTributaria.SetEntityValue(cmbModalidadeStSaida);


                // aliquota ICMS - aba ICMS ST
                regraTributaria.SetEntityValue(txtAliquotaReducaoIcmsStSaida);
                // Exit ST values are written back in the same order as on the entry side.
                regraTributaria.SetEntityValue(txtAliquotaIcmsStSaida);
                regraTributaria.SetEntityValue(txtAliquotaIcmsStCreditoSaida);
                regraTributaria.SetEntityValue(txtMvaSaida);
                regraTributaria.SetEntityValue(txtPautaSaida);

                regraTributaria.SetEntityValue(txtAliquotaIcmsSaida);


                // cst pis
                regraTributaria.SetEntityValue(txtCstPisSaida);


                // aliquota pis
                regraTributaria.SetEntityValue(txtAliquotaPisSaida);


                // cst cofins
                regraTributaria.SetEntityValue(txtCstCofinsSaida);


                // aliquota cofins
                regraTributaria.SetEntityValue(txtAliquotaCofinsSaida);


                // cst ipi
                regraTributaria.SetEntityValue(txtCstIpiSaida);


                // aliquota ipi
                regraTributaria.SetEntityValue(txtAliquotaIpiSaida);


                // aba conta contábil
                regraTributaria.SetEntityValue(txtContaContabilSaida);


                // aba outras regras
                regraTributaria.SetEntityValue(chkIsUsarIcmsComoCreditoIcmsStZerarIcmsSaida);

                // informações específicas para o bloco E
                regraTributaria.SetEntityValue(txtTabelaSPEDIcms5_2);


                // cfop
                regraTributaria.SetEntityValue(txtCfopSaidaFora);


                // cst ICMS
                regraTributaria.SetEntityValue(txtCstIcmsSaidaFora);


                // FISCAL - IMPOSTO SAIDA FORA - ICMS
                // aliquota ICMS
                regraTributaria.SetEntityValue(txtAliquotaIcmsSaidaFora);
                // The SaidaFora ICMS values are written back for their own properties.
                regraTributaria.SetEntityValue(txtAliquotaReducaoIcmsSaidaFora);


                // modalidade ST
                regraTributaria.SetEntityValue(cmbModalidadeStSaidaFora);


                // FISCAL - IMPOSTO SAIDA FORA - ICMS ST                
                // aliquota ICMS ST
                regraTributaria.SetEntityValue(txtAliquotaReducaoIcmsStSaidaFora);
                // SaidaFora ST values: reduction, rate, credit rate, MVA and pauta.
                regraTributaria.SetEntityValue(txtAliquotaIcmsStSaidaFora);
                regraTributaria.SetEntityValue(txtAliquotaIcmsStCreditoSaidaFora);
                regraTributaria.SetEntityValue(txtMvaSaidaFora);
                regraTributaria.SetEntityValue(txtPautaSaidaFora);

                regraTributaria.SetEntityValue(txtAliquotaIcmsSaidaFora);


                // cst pis
                regraTributaria.SetEntityValue(txtCstPisSaidaFora);


                // aliquota pis
                regraTributaria.SetEntityValue(txtAliquotaPisSaidaFora);


                // cst cofins
                regraTributaria.SetEntityValue(txtCstCofinsSaidaFora);


                // aliquota cofins
                regraTributaria.SetEntityValue(txtAliquotaCofinsSaidaFora);


                // cst ipi
                regraTributaria.SetEntityValue(txtCstIpiSaidaFora);


                // aliquota ipi
                regraTributaria.SetEntityValue(txtAliquotaIpiSaidaFora);


                // i-Mendes
                int? calreliaRegraTributariaId = textBoxCodigoCalreLia.GetIntegerNullValue();
                // An empty code box gives no value. calreliaRegraTributaria then stays null, and
                // the assignment below removes any existing link.
                CalreLiaRegraTributariaVO calreliaRegraTributaria = null;
                if (calreliaRegraTributariaId.HasValue)
                {
                    calreliaRegraTributaria = new CalreLiaRegraTributariaVO();
                    
                    // Looks the CalreLia rule up in the save's own EntityManager and only among
                    // rules of the chosen company. An id that exists only for another company does
                    // not match this criteria. Only Id is loaded, which is what the reference
                    // needs.
                    calreliaRegraTributaria = EntityUtils.GetEntityByCriteria(args.EntityManager, calreliaRegraTributaria,
                                                                             ExpressionList.New(() => calreliaRegraTributaria.Id),
                                                                             DetachedCriteria.New(() => calreliaRegraTributaria.Id == calreliaRegraTributariaId,
                                                                                                  () => calreliaRegraTributaria.Empresa.Id == regraTributaria.Empresa.Id));
                }

                // Always assigned, so the saved link follows the code box: the lookup result when
                // a code was typed, or null when the box is empty.
                regraTributaria.CalreLiaRegraTributaria = calreliaRegraTributaria;

                
                // valida a operação incluir
                if (args.Operation == Veltatec.Data.Framework.Enum.Operation.Insert)
                {
                    // Only inserts check for an existing rule, and ExistsRegraTributaria decides
                    // what counts as the same rule. Updates skip this check.
                    if (RegraTributariaBusiness.ExistsRegraTributaria(args.EntityManager, regraTributaria))
                    {
                        args.IsOperationOk = false;
                        // IsOperationOk is set to false before the throw. The exception carries
                        // the Portuguese message to whoever handles it above.
                        throw new Exception("Esta regra tributária já existe.");
                    }
                }


                // salva
                regraTributaria.DataUltimaAlteracao = DateTime.Now;
                // The server's local time is assigned just before the save so the stored rule
                // carries it. After the save, AtualizarDataAlteracaoProdutos runs with the same
                // EntityManager to refresh the change date of the products linked to this rule.
                args.EntityManager.Save(regraTributaria);

                // atualiza a data de alteração dos produtos vinculados
                RegraTributariaBusiness.AtualizarDataAlteracaoProdutos(args.EntityManager, regraTributaria);

                // Set only after both the save and the product update return.
                args.IsOperationOk = true;
            }
            catch
            {
                // Rethrows the caught exception unchanged, keeping its stack trace. Nothing is
                // logged or undone here.
                throw;
            }
        }
        
        /// <summary>
        /// Runs the checks in a fixed order: company, then ValidarRegras, ValidarEntrada,
        /// ValidarSaida and ValidarSaidaFora. Each failure shows one notification and sets
        /// args.IsCanceled, and the first failing group returns early. At most one message is
        /// therefore shown per attempt.
        /// </summary>
        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            // A null result means the company lookup holds no company.
            EmpresaVO empresa = txtEmpresa.GetEntity<EmpresaVO>();


            // valida os campos principais
            if (empresa == null)
            {
                // Tab index 0 points the notification at the first tab of tabPanel, while the tax
                // checks point at pnlImpostos.
                ControlUtils.ShowNotificationError("Selecione uma empresa.", tabPanel, 0);
                args.IsCanceled = true;
                return;
            }
            else
            {
                // ValidarRegras always returns true, so this early return is never taken.
                if (ValidarRegras(args) == false)
                {
                    return;
                }


                // A failed entry check has already shown its message and set args.IsCanceled.
                // Returning here skips the exit and SaidaFora checks.
                if (ValidarEntrada(args) == false)
                {
                    return;
                }


                // Same early stop for the exit group, which skips only the SaidaFora check.
                if (ValidarSaida(args) == false)
                {
                    return;
                }


                // ValidarSaidaFora runs last, so its return value decides nothing further here.
                // Whatever it does to args on a failure happens inside it.
                if (ValidarSaidaFora(args) == false)
                {
                    // continua, pois, a validação não se faz obrigatória
                }
            }
        }



        #endregion


        #region Métodos de validação de campos

        /// <summary>
        /// Returns true without reading args or any control.
        /// </summary>
        private bool ValidarRegras(ValidateFormFieldsEventArgs args)
        {
            // segue a validação, pois, esses campos não são obrigatórios
            return true;
        }
        
        /// <summary>
        /// Validates the entry group as four tax checks in a fixed order: ICMS, PIS, COFINS, then
        /// IPI. The first failing check shows the first message of its result on the pnlImpostos
        /// tab, sets args.IsCanceled and returns false. Later checks are then not run.
        /// </summary>
        private bool ValidarEntrada(ValidateFormFieldsEventArgs args)
        {
            // The regime fiscal comes from the EFD preferences of the logged-in company, not from
            // the company picked in txtEmpresa.
            EfdRegimeFiscalVO regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page));
            ValidacaoTributariaResult validacaoIcmsResult;
            ValidacaoTributariaResult validacaoPisResult;
            ValidacaoTributariaResult validacaoCofinsResult;
            ValidacaoTributariaResult validacaoIpiResult;


            // imposto entrada - aba ICMS
            ValidacaoIcmsArgs validacaoIcmsArgs = new ValidacaoIcmsArgs();
            // The ICMS args collect the five rates, the CFOP and CST entities, the ST modality,
            // the MVA, the pauta and the regime fiscal.
            validacaoIcmsArgs.AliquotaReducaoIcms = txtAliquotaReducaoIcmsEntrada.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcms = txtAliquotaIcmsEntrada.GetDecimalValue();
            validacaoIcmsArgs.AliquotaReducaoIcmsSt = txtAliquotaReducaoIcmsStEntrada.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcmsSt = txtAliquotaIcmsStEntrada.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcmsStCredito = txtAliquotaIcmsStCreditoEntrada.GetDecimalValue();

            validacaoIcmsArgs.Cfop = txtCfopEntrada.GetEntity<EfdCfopVO>();
            validacaoIcmsArgs.CstIcms = txtCstIcmsEntrada.GetEntity<EfdCstIcmsVO>();
            // SelectedItem.Value is converted with ToEnum. The first-load preset of the combo
            // keeps a selection available on a fresh form.
            validacaoIcmsArgs.ModalidadeSt = cmbModalidadeStEntrada.SelectedItem.Value.ToEnum<ModalidadeSt>();
            validacaoIcmsArgs.Mva = txtMvaEntrada.GetDecimalValue();
            validacaoIcmsArgs.Pauta = txtPautaEntrada.GetDecimalValue();
            validacaoIcmsArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page));

            // Entry, exit and SaidaFora each call their own ValidacaoTributariaBusiness method
            // with the same args type.
            validacaoIcmsResult = ValidacaoTributariaBusiness.ValidarIcmsEntrada(validacaoIcmsArgs);

            // Only the first message of a failed result is shown. First throws
            // InvalidOperationException if a failed result has no messages.
            if (validacaoIcmsResult.IsOk == false)
            {
                // pnlImpostos.TabIndex is given as the target tab for every tax error, whichever
                // sub-tab holds the failing field.
                ControlUtils.ShowNotificationError(validacaoIcmsResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto entrada - aba PIS
            ValidacaoPisArgs validacaoPisArgs = new ValidacaoPisArgs();
            // PIS args carry only the rate, the CST entity and the regime fiscal.
            validacaoPisArgs.AliquotaPis = txtAliquotaPisEntrada.GetDecimalValue();
            validacaoPisArgs.CstPis = txtCstPisEntrada.GetEntity<EfdCstPisVO>();
            validacaoPisArgs.RegimeFiscal = regimeFiscal;

            validacaoPisResult = ValidacaoTributariaBusiness.ValidarPisEntrada(validacaoPisArgs);

            if (validacaoPisResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoPisResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto entrada - aba COFINS
            ValidacaoCofinsArgs validacaoCofinsArgs = new ValidacaoCofinsArgs();
            // COFINS args mirror the PIS ones.
            validacaoCofinsArgs.AliquotaCofins = txtAliquotaCofinsEntrada.GetDecimalValue();
            validacaoCofinsArgs.CstCofins = txtCstCofinsEntrada.GetEntity<EfdCstCofinsVO>();
            validacaoCofinsArgs.RegimeFiscal = regimeFiscal;

            validacaoCofinsResult = ValidacaoTributariaBusiness.ValidarCofinsEntrada(validacaoCofinsArgs);

            if (validacaoCofinsResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoCofinsResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }

            // imposto entrada - aba IPI
            ValidacaoIpiArgs validacaoIpiArgs = new ValidacaoIpiArgs();
            // IPI args have no regime fiscal, only the rate and the CST entity.
            validacaoIpiArgs.AliquotaIpi = txtAliquotaIpiEntrada.GetDecimalValue();
            validacaoIpiArgs.CstIpi = txtCstIpiEntrada.GetEntity<EfdCstIpiVO>();

            validacaoIpiResult = ValidacaoTributariaBusiness.ValidarIpiEntrada(validacaoIpiArgs);

            if (validacaoIpiResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoIpiResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }

            // Reached only when ICMS, PIS, COFINS and IPI all pass, in that order.
            return true;
        }

        /// <summary>
        /// Validates the exit group with the same four ordered checks and the same failure handling
        /// as ValidarEntrada, using the exit controls and the exit business methods.
        /// </summary>
        private bool ValidarSaida(ValidateFormFieldsEventArgs args)
        {
            // Each group method fetches the regime fiscal of the logged-in company on its own.
            EfdRegimeFiscalVO regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page));
            ValidacaoTributariaResult validacaoIcmsResult;
            ValidacaoTributariaResult validacaoPisResult;
            ValidacaoTributariaResult validacaoCofinsResult;
            ValidacaoTributariaResult validacaoIpiResult;


            // imposto SAIDA - aba ICMS
            ValidacaoIcmsArgs validacaoIcmsArgs = new ValidacaoIcmsArgs();
            validacaoIcmsArgs.AliquotaReducaoIcms = txtAliquotaReducaoIcmsSaida.GetDecimalValue();
            // The exit ICMS args add AliquotaIcmsEcf, which ValidarEntrada does not set.
            validacaoIcmsArgs.AliquotaIcmsEcf = txtAliquotaIcmsEcfSaida.GetDecimalValue();
            validacaoIcmsArgs.AliquotaReducaoIcms = txtAliquotaReducaoIcmsSaida.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcms = txtAliquotaIcmsSaida.GetDecimalValue();
            validacaoIcmsArgs.AliquotaReducaoIcmsSt = txtAliquotaReducaoIcmsStSaida.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcmsSt = txtAliquotaIcmsStSaida.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcmsStCredito = txtAliquotaIcmsStCreditoSaida.GetDecimalValue();

            validacaoIcmsArgs.Cfop = txtCfopSaida.GetEntity<EfdCfopVO>();
            validacaoIcmsArgs.CstIcms = txtCstIcmsSaida.GetEntity<EfdCstIcmsVO>();
            validacaoIcmsArgs.ModalidadeSt = cmbModalidadeStSaida.SelectedItem.Value.ToEnum<ModalidadeSt>();
            validacaoIcmsArgs.Mva = txtMvaSaida.GetDecimalValue();
            validacaoIcmsArgs.Pauta = txtPautaSaida.GetDecimalValue();
            validacaoIcmsArgs.RegimeFiscal = regimeFiscal;

            // ValidarIcmsSaida gets the ECF rate on top of the fields the entry check receives.
            validacaoIcmsResult = ValidacaoTributariaBusiness.ValidarIcmsSaida(validacaoIcmsArgs);

            if (validacaoIcmsResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoIcmsResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto SAIDA - aba PIS
            ValidacaoPisArgs validacaoPisArgs = new ValidacaoPisArgs();
            // Exit PIS args: rate, CST entity and regime fiscal.
            validacaoPisArgs.AliquotaPis = txtAliquotaPisSaida.GetDecimalValue();
            validacaoPisArgs.CstPis = txtCstPisSaida.GetEntity<EfdCstPisVO>();
            validacaoPisArgs.RegimeFiscal = regimeFiscal;

            validacaoPisResult = ValidacaoTributariaBusiness.ValidarPisSaida(validacaoPisArgs);

            if (validacaoPisResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoPisResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto SAIDA - aba COFINS
            ValidacaoCofinsArgs validacaoCofinsArgs = new ValidacaoCofinsArgs();
            validacaoCofinsArgs.AliquotaCofins = txtAliquotaCofinsSaida.GetDecimalValue();
            validacaoCofinsArgs.CstCofins = txtCstCofinsSaida.GetEntity<EfdCstCofinsVO>();
            validacaoCofinsArgs.RegimeFiscal = regimeFiscal;

            validacaoCofinsResult = ValidacaoTributariaBusiness.ValidarCofinsSaida(validacaoCofinsArgs);

            if (validacaoCofinsResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoCofinsResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto SAIDA - aba IPI
            ValidacaoIpiArgs validacaoIpiArgs = new ValidacaoIpiArgs();
            // Exit IPI args: rate and CST entity only.
            validacaoIpiArgs.AliquotaIpi = txtAliquotaIpiSaida.GetDecimalValue();
            validacaoIpiArgs.CstIpi = txtCstIpiSaida.GetEntity<EfdCstIpiVO>();

            validacaoIpiResult = ValidacaoTributariaBusiness.ValidarIpiSaida(validacaoIpiArgs);

            if (validacaoIpiResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoIpiResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }

            // Reached only when all four exit checks pass.
            return true;
        }

        /// <summary>
        /// Validates the SaidaFora controls through the SaidaFora business methods, with the same
        /// four ordered checks. A failure shows its message, sets args.IsCanceled and returns
        /// false, like the other groups.
        /// </summary>
        private bool ValidarSaidaFora(ValidateFormFieldsEventArgs args)
        {
            EfdRegimeFiscalVO regimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page));
            ValidacaoTributariaResult validacaoIcmsResult;
            ValidacaoTributariaResult validacaoPisResult;
            ValidacaoTributariaResult validacaoCofinsResult;
            ValidacaoTributariaResult validacaoIpiResult;


            // imposto SAIDA FORA- aba ICMS
            ValidacaoIcmsArgs validacaoIcmsArgs = new ValidacaoIcmsArgs();
            // SaidaFora ICMS args have no ECF rate; otherwise they match the entry set.
            validacaoIcmsArgs.AliquotaReducaoIcms = txtAliquotaReducaoIcmsSaidaFora.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcms = txtAliquotaIcmsSaidaFora.GetDecimalValue();
            validacaoIcmsArgs.AliquotaReducaoIcmsSt = txtAliquotaReducaoIcmsStSaidaFora.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcmsSt = txtAliquotaIcmsStSaidaFora.GetDecimalValue();
            validacaoIcmsArgs.AliquotaIcmsStCredito = txtAliquotaIcmsStCreditoSaidaFora.GetDecimalValue();

            validacaoIcmsArgs.Cfop = txtCfopSaidaFora.GetEntity<EfdCfopVO>();
            validacaoIcmsArgs.CstIcms = txtCstIcmsSaidaFora.GetEntity<EfdCstIcmsVO>();
            validacaoIcmsArgs.ModalidadeSt = cmbModalidadeStSaidaFora.SelectedItem.Value.ToEnum<ModalidadeSt>();
            validacaoIcmsArgs.Mva = txtMvaSaidaFora.GetDecimalValue();
            validacaoIcmsArgs.Pauta = txtPautaSaidaFora.GetDecimalValue();
            validacaoIcmsArgs.RegimeFiscal = regimeFiscal;

            // ValidarIcmsSaidaFora receives the SaidaFora values and the regime fiscal.
            validacaoIcmsResult = ValidacaoTributariaBusiness.ValidarIcmsSaidaFora(validacaoIcmsArgs);

            if (validacaoIcmsResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoIcmsResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto SAIDA FORA - aba PIS
            ValidacaoPisArgs validacaoPisArgs = new ValidacaoPisArgs();
            // SaidaFora PIS args: rate, CST entity and regime fiscal.
            validacaoPisArgs.AliquotaPis = txtAliquotaPisSaidaFora.GetDecimalValue();
            validacaoPisArgs.CstPis = txtCstPisSaidaFora.GetEntity<EfdCstPisVO>();
            validacaoPisArgs.RegimeFiscal = regimeFiscal;

            validacaoPisResult = ValidacaoTributariaBusiness.ValidarPisSaidaFora(validacaoPisArgs);

            if (validacaoPisResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoPisResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto SAIDA FORA - aba COFINS
            ValidacaoCofinsArgs validacaoCofinsArgs = new ValidacaoCofinsArgs();
            validacaoCofinsArgs.AliquotaCofins = txtAliquotaCofinsSaidaFora.GetDecimalValue();
            validacaoCofinsArgs.CstCofins = txtCstCofinsSaidaFora.GetEntity<EfdCstCofinsVO>();
            validacaoCofinsArgs.RegimeFiscal = regimeFiscal;

            validacaoCofinsResult = ValidacaoTributariaBusiness.ValidarCofinsSaidaFora(validacaoCofinsArgs);

            if (validacaoCofinsResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoCofinsResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }


            // imposto SAIDA FORA - aba IPI
            ValidacaoIpiArgs validacaoIpiArgs = new ValidacaoIpiArgs();
            // SaidaFora IPI args: rate and CST entity only.
            validacaoIpiArgs.AliquotaIpi = txtAliquotaIpiSaidaFora.GetDecimalValue();
            validacaoIpiArgs.CstIpi = txtCstIpiSaidaFora.GetEntity<EfdCstIpiVO>();

            validacaoIpiResult = ValidacaoTributariaBusiness.ValidarIpiSaidaFora(validacaoIpiArgs);

            if (validacaoIpiResult.IsOk == false)
            {
                ControlUtils.ShowNotificationError(validacaoIpiResult.Mensagens.First(), tabPanel, pnlImpostos.TabIndex);
                args.IsCanceled = true;
                return false;
            }

            // Reached only when all four SaidaFora checks pass.
            return true;
        }

        #endregion



        #region Propriedades

        /// <summary>
        /// Hides Page.Master behind a typed view of the master page. The cast throws
        /// InvalidCastException if the page runs under a master of another type, so the event
        /// wiring in Page_Load depends on it.
        /// </summary>
        public new Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return ((Gui.Master.Pages.WMCadastroOperacao)base.Master);
            }
        }

        #endregion
    }
}
