/*
 * Builds a report filter form at run time from the parameter list of a FastReport template, then
 * prints, exports, prints on the server, shows help and sends e-mail using the values entered.
 * Page_Load reads TabId, ReportId and an optional base64 JSON reportParameters from the query
 * string. It then raises OnFrmLoad so a subscriber can supply the report entity and an encrypted
 * URL, loads the template from ~/Rpt/, and adds one Ext.Net control per visible parameter to
 * pnlPrincipal. The handlers walk pnlPrincipal with AddAllParameters, keying each value by control
 * ID and building an order-by string; ReportUtils turns these into a query string appended to
 * reportUrl. The e-mail flow stores a report uid in hiddenReportUid so the attachment callback can
 * attach a logged PDF or, failing that, rebuild the report. Page_Load builds the controls and sets
 * the fields on every request, postbacks included, which the handlers rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelnoDex.Business.Preferencias.Usuario.Email;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using FastReport;
using FastReport.Data;
using FastReport.Web;
using System.IO;
using Veltatec.Base.Enums;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Business.Reports;
using System.Web.Services;
using System.Text;
using Ext.Net;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Converters;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.Util;
using System.Net.Mail;
using PelnoDex.Business.Utils;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.UI.Entity.Extensions;
using System.Reflection;
using PelnoDex.Core;
using PelnoDex.Business;

namespace PelnoDex.Web.Relatorios.Master
{
    public partial class WMReport : WMGenericClass
    {
        /// <summary>
        /// Decrypted base URL of the report, set in Page_Load of the same request when OnFrmLoad
        /// supplies a report; while it is empty, btnImprimir_DirectClick does nothing.
        /// </summary>
        string reportUrl = "";
        /// <summary>
        /// Full disk path of the loaded template, set alongside reportUrl.
        /// </summary>
        string reportFileName = "";
        string tabPanelId = "";
        string reportId = "";

        #region Private Methods

        /// <summary>
        /// E-mail dialog created again in every Page_Load and added to the viewport, so its
        /// attachment and completion callbacks are wired before any of its DirectEvents run.
        /// </summary>
        protected UcEmailOperacao ucEmailOperacao { get; set; }

        /// <summary>
        /// Runs on first load and on every DirectEvent postback, so the dynamic form is rebuilt
        /// each time with the same IDs. This lets posted values and handlers find their controls.
        /// Any exception stops the build and is shown with ShowApplicationError; controls already
        /// added stay on the page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // With no query string, tabPanelId, reportId and reportParameters keep their
                // defaults; reportParameters stays null, which the text box prefill checks for.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection q = Page.Request.QueryString;
                    tabPanelId = q["TabId"];
                    reportId = q["ReportId"];

                    string param = q["reportParameters"];

                    if (param != null)
                    {
                        // The parameter is base64 of JSON text, decoded with the platform default
                        // encoding and deserialized into a name-to-value map. For example, a map
                        // holding "Ano" → 2020 fills the text box whose parameter name is "Ano".
                        string paramDecoded = System.Text.Encoding.Default.GetString(Convert.FromBase64String(param));

                        reportParameters = VeltatecJsonMediaTypeFormatter.Deserialize<Dictionary<string,object>>(paramDecoded);
                    }
                }

                // Must run after reportId is read above, because ConfigureButtons checks e-mail
                // permission for that report ID.
                ConfigureButtons();

                UsuarioVO UsuarioLogado = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO EmpresaLogada = PageUtils.GetEmpresaLogada(Page);    

                // Reloads the logged company with only Id and NomeRazao filled; this copy prefills
                // company search fields on first load.
                EmpresaLogada = EntityUtils.FillEntity<EmpresaVO>(EmpresaLogada, ExpressionList.New(() => EmpresaLogada.Id, () => EmpresaLogada.PessoaJuridica.Pessoa.NomeRazao));

                // Without a subscriber, or when the subscriber leaves ReportEntity null, no
                // parameter controls are built, but the e-mail control and client script below are
                // still set up.
                if (OnFrmLoad != null)
                {
                    FrmReportLoadEventArgs args = new FrmReportLoadEventArgs();
                    OnFrmLoad(args);

                    if (args.ReportEntity != null)
                    {
                        // The subscriber hands over the URL encrypted; the decrypted value is the
                        // prefix that every print or export query string is appended to.
                        reportUrl = EncryptUtils.Decrypt(args.ReportURL);

                        Report report = new Report();

                        // ReportEntity.Path is resolved under the application's ~/Rpt/ folder.
                        FileInfo report_load = new FileInfo(Server.MapPath("~/Rpt/" + args.ReportEntity.Path));
                        reportFileName = report_load.FullName;

                        report.Load(report_load.FullName);

                        List<FastReport.Data.Parameter> parameters = report.Parameters.Cast<FastReport.Data.Parameter>().ToList();

                        // Holds the ordering controls while the loop runs; they are added only
                        // after every other parameter control, so ordering appears last whatever
                        // its place in the template.
                        CompositeField cpField = null;

                        foreach (FastReport.Data.Parameter parameter in parameters)
                        {
                            // A parameter's child parameters act as settings read by name: TYPE,
                            // TB and ENUM. A TYPE of HIDE, compared after upper-casing, drops the
                            // parameter with no control.
                            if (parameter.Parameters.Count > 0)
                            {
                                FastReport.Data.Parameter paramVisible = parameter.Parameters.FindByName("TYPE");

                                if (paramVisible != null)
                                {
                                    string typeControlParms = paramVisible.Description.ToUpper();

                                    if (typeControlParms == "HIDE")
                                    {
                                        continue;
                                    }
                                }
                            }

                            string entityTableName = "";
                            string controlType = "";
                            string controlEnum = "";
                            bool isEntEmpresa = false;

                            // TB names the entity table for COMBO and SEARCH, TYPE picks the
                            // control, and ENUM names the enum type for COMBO_ENUM; a missing
                            // child leaves an empty string.
                            var entityTb = parameter.Parameters?.FindByName("TB");

                            if (entityTb != null)
                            {
                              entityTableName = entityTb.Description;
                            }

                            var entityType = parameter.Parameters?.FindByName("TYPE");

                            if (entityType != null)
                            {
                                controlType = entityType.Description;
                            }

                            var entityEnum = parameter.Parameters?.FindByName("ENUM");

                            if (entityEnum != null)
                            {
                              controlEnum = entityEnum.Description;
                            }

                            // These reserved parameter names get no control.
                            if (parameter.Name == "AutoHeader")
                            {
                                continue;
                            }
                            else if (parameter.Name == "AutoFooter")
                            {
                                continue;
                            }
                            else if (parameter.Name == "ReportDescription")
                            {
                                continue;
                            }
                            else if (parameter.Name == "cUsuario")
                            {
                                continue;
                            }
                            else if (parameter.Name == "cEmpresa")
                            {
                                // The company parameter looks up every company the logged user may
                                // access, even when TB is set. With no TB and exactly one
                                // accessible company, the parameter gets no control. With any
                                // other count it becomes a SEARCH over EmpresaVO's table. With TB
                                // set, its own TYPE is kept and it is only marked for prefill.
                                UsuarioAcessoEmpresaVO uae = new UsuarioAcessoEmpresaVO();

                                IList<UsuarioAcessoEmpresaVO> lstEmpresaAcesso = EntityUtils.GetAll<UsuarioAcessoEmpresaVO>(uae, ExpressionList.New(() => uae.Empresa.Id), DetachedCriteria.New(() => uae.Usuario.Id == UsuarioLogado.Id));

                                if (entityTableName.IsEmpty())
                                {
                                    if (lstEmpresaAcesso.Count==1)
                                    {
                                      continue;
                                    }
                                    else
                                    {
                                      entityTableName = new EmpresaVO().TableAttribute.Name;
                                      controlType = "SEARCH";
                                      isEntEmpresa = true;

                                      // An empty description is set to "Empresa" and the template
                                      // file on disk is saved, so later loads already carry the
                                      // label.
                                      if (parameter.Description.IsEmpty())
                                      {
                                        parameter.Description = "Empresa";
                                        report.Save(report.FileName);
                                      }
                                    }
                                }
                                else
                                {
                                    isEntEmpresa = true;
                                }
                            }

                            // cEmpresa falls through to this second chain and, when not skipped
                            // above, reaches the generic else branch below.
                            if (parameter.Name == "Filtros1")
                            {
                                continue;
                            }
                            else if (parameter.Name == "AutoHeaderLandscape")
                            {
                                continue;
                            }
                            else if (parameter.Name == "AutoFooterLandscape")
                            {
                                continue;
                            }
                            else if (parameter.Name == "OrderBy")
                            {
                                // The OrderBy parameter's children are the sort options:
                                // Description is shown and Name is the value. The first option is
                                // selected and Asc is checked by default. AddAllParameters matches
                                // the IDs OrderBy, radioOrderByAsc and radioOrderByDesc literally,
                                // so renaming them here breaks ordering.
                                cpField = new CompositeField();
                                cpField.Width = 400;
                                cpField.LabelSeparator = ":";
                                cpField.FieldLabel = "Ordenação";

                                PComboBox cbOrderBy = new PComboBox();
                                cbOrderBy.Width = 150;
                                cbOrderBy.ID = "OrderBy";

                                foreach (FastReport.Data.Parameter parmOrder in parameter.Parameters)
                                {
                                    Ext.Net.ListItem item = new Ext.Net.ListItem();
                                    item.Text = parmOrder.Description;
                                    item.Value = parmOrder.Name;

                                    cbOrderBy.Items.Add(item);
                                }

                                cbOrderBy.SelectedIndex = 0;

                                RadioGroup rbGrupoOrderBy = new RadioGroup();
                                rbGrupoOrderBy.ID = "checkboxGroupOrderBy";
                                rbGrupoOrderBy.Width = 100;

                                rbGrupoOrderBy.Items.Add(new Radio() {ID="radioOrderByAsc", BoxLabel = "Asc", Checked = true});
                                rbGrupoOrderBy.Items.Add(new Radio() {ID="radioOrderByDesc", BoxLabel = "Desc"});

                                cpField.Items.Add(cbOrderBy);
                                cpField.Items.Add(rbGrupoOrderBy);
                            }
                            else
                            {
                                // Upper-casing makes TYPE and TB case-insensitive, so "search"
                                // selects the same branch as "SEARCH".
                                entityTableName = ((string)entityTableName).ToUpper();
                                controlType = ((string)controlType).ToUpper();

                                // A missing table for COMBO or SEARCH aborts the rest of the form
                                // build through the outer catch and shows this message.
                                if ((controlType.Equals("COMBO") || controlType.Equals("SEARCH")) && entityTableName.Equals(""))
                                {
                                    throw new Exception(String.Format("O parâmetro {0} requer uma tabela.", parameter.Name));
                                }

                                DataType fieldDataType = DataType.TEXT;
                                Type ctlType;

                                // Maps TYPE to a control class and a data type. Any other value,
                                // including empty and LONGTEXT, falls back to a TEXT text box.
                                switch (controlType)
                                {
                                    case "COMBO":
                                        ctlType = typeof(PComboBox);
                                        break;

                                    case "SEARCH":
                                        ctlType = typeof(PEntitySearchField);
                                        fieldDataType = DataType.LINK;
                                        break;

                                    case "DATE":
                                        ctlType = typeof(PDateBox);
                                        fieldDataType = DataType.DATE;
                                        break;

                                    case "CHECK":
                                        ctlType = typeof(PCheckBox);
                                        fieldDataType = DataType.BOOLEAN;
                                        break;

                                    case "INTEGER":
                                        ctlType = typeof(PTextBox);
                                        fieldDataType = DataType.INTEGER;
                                        break;

                                    case "NUMBER":
                                        ctlType = typeof(PTextBox);
                                        fieldDataType = DataType.NUMBER;
                                        break;
                                        
                                    case "COMBO_NULL":
                                        ctlType = typeof(PComboBox);
                                        fieldDataType = DataType.BOOLEAN;
                                        break;  
                                    case "COMBO_ENUM":
                                        ctlType = typeof(PComboBox);
                                        fieldDataType = DataType.ENUM;
                                        break;               

                                    default:
                                        ctlType = typeof(PTextBox);
                                        fieldDataType = DataType.TEXT;
                                        break;
                                }

                                if (ctlType == typeof(PTextBox))
                                {
                                    PTextBox tbField = new PTextBox();

                                    // LONGTEXT only widens the text box, 355 against the default
                                    // 100.
                                    if (controlType == "LONGTEXT")
                                    {
                                        tbField.Width = 355;
                                    }
                                    else
                                    {
                                        tbField.Width = 100;
                                    }

                                    tbField.ID = parameter.Name;
                                    tbField.FieldLabel = parameter.Description;
                                    tbField.TipoDeDado = fieldDataType;
                                  
                                    // The template parameter's .NET type overrides the
                                    // TYPE-derived data type. For example, an int parameter with
                                    // no TYPE becomes INTEGER, which AddAllParameters later sends
                                    // as type System.Double, with a null value when empty.
                                    if (parameter.DataType == typeof(int))
                                    {
                                        tbField.TipoDeDado = DataType.INTEGER;
                                    }
                                    else if (parameter.DataType == typeof(DateTime))
                                    {
                                        tbField.TipoDeDado = DataType.DATE;
                                    }
                                    else if (parameter.DataType == typeof(decimal))
                                    {
                                        tbField.TipoDeDado = DataType.NUMBER;
                                    }
                                      
                                    else if (parameter.DataType == typeof(double))
                                    {
                                        tbField.TipoDeDado = DataType.NUMBER;
                                    }         
                                    

                                    // Prefills from the decoded query-string map by exact
                                    // parameter name; only text boxes are prefilled this way.
                                    if (reportParameters!=null&&reportParameters.Keys.Contains(parameter.Name))
                                    {
                                      object value = reportParameters[parameter.Name];
                                      tbField.SetValue(value);
                                    }
                                    
                                    pnlPrincipal.Items.Add(tbField);
                                }
                                else if (ctlType == typeof(PEntitySearchField))
                                {
                                    PelnoDexEntity entity = null; 
                             
                                    try
                                    {
                                        // Resolves the entity class from the upper-cased table
                                        // name; any failure is rethrown with the table name so the
                                        // form build stops with a readable message.
                                        entity = EntityUtils.InitializeEntityFromTableName<PelnoDexEntity>(entityTableName);
                                    }
                                    catch
                                    {
                                        throw new Exception(String.Format("Tabela inixistente [{0}].", entityTableName));
                                    }
                                    
                                    
                                    CompositeField compoEntSearch = new CompositeField() {Width = 400, LabelSeparator=":", FieldLabel=parameter.Description};
                                    
                                    PTextBox tbDescricao = new PTextBox();
                                    // The description box is disabled, so AddAllParameters skips
                                    // it and only the search field's own value is sent. Its ID is
                                    // the parameter name plus DefaultTextControl.
                                    tbDescricao.ControleDeDado = DataControl.DISABLE;  
                                    tbDescricao.Disabled = true;                                    
                                    tbDescricao.Width = 250;
                                    tbDescricao.ID = parameter.Name+"DefaultTextControl";

                                    PEntitySearchField sfField = new PEntitySearchField();
                                    sfField.TipoDeDado = DataType.LINK;
                                    sfField.TriggerIcon = TriggerIcon.Search;
                                    sfField.Width = 100;
                                    sfField.ID = parameter.Name;
                                    sfField.DefaultTextControl = tbDescricao;
                                    
                                    sfField.TipoDeDado = fieldDataType;

                                    Type entType = entity.GetType();
                                    
                                    // The lookup page is found by the MD5 of the entity's full
                                    // type name. Its Url becomes the search target, and when it
                                    // names EntityTypeConsulta, that type replaces the entity type
                                    // the field searches.
                                    Domain.Entities.Sistema.PageVO rulePage = Core.Repository.PaginasByEntityMd5[EncryptUtils.EncryptMd5(entType.FullName)];

                                    sfField.ConsultaUrl = rulePage.Url;
                                  
                                    if (rulePage.EntityTypeConsulta!=null)
                                    {
                                        entity = EntityUtils.InitializeEntity<PelnoDexEntity>(rulePage.EntityTypeConsulta);
                                        entType = entity.GetType();
                                    }
                                    
                                    sfField.EntityType = entType;
                                    sfField.EntityFullName = entType.FullName;
                                    // Both trigger click and special key open the lookup through
                                    // the shared search-field handlers.
                                    sfField.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                                    sfField.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                                    compoEntSearch.Items.Add(sfField);
                                    compoEntSearch.Items.Add(tbDescricao);
                                    
                                    pnlPrincipal.Items.Add(compoEntSearch);


                                    // The logged company is filled in only on first load, so a
                                    // company the user picked is not overwritten on postbacks.
                                    if ((isEntEmpresa) && (!IsPostBack))
                                    {
                                        sfField.SearchEntityWithoutSearch<EmpresaVO>(EmpresaLogada);
                                    }
                                    
                                }
                                else if (ctlType == typeof(PComboBox))
                                {
                                    PComboBox cbOption = new PComboBox();
                                    cbOption.Width = 100;
                                    
                                    cbOption.ID = parameter.Name;
                                    cbOption.FieldLabel = parameter.Description;
                                    
                                    // COMBO_NULL arrives here as BOOLEAN: its items are the
                                    // children of the ITEMS sub-parameter, with Description as the
                                    // text and Name as the value.
                                    if (fieldDataType == DataType.BOOLEAN)
                                    {
                                        FastReport.Data.ParameterCollection options = parameter.Parameters.FindByName("ITEMS").Parameters;

                                        foreach (FastReport.Data.Parameter op in options)
                                        {
                                            Ext.Net.ListItem item = new Ext.Net.ListItem();
                                            item.Text = op.Description;
                                            item.Value = op.Name;
                                            cbOption.Items.Add(item);
                                        }
                                    }
                                    else if (fieldDataType == DataType.ENUM)
                                    {
                                        Type fromEnum = null;

                                        // The ENUM type name is tried in five assemblies in turn,
                                        // and the first assembly that knows the type wins.
                                        Assembly assem = Assembly.GetAssembly(typeof(Domain.Main));
                                        fromEnum = assem.GetType(controlEnum);

                                        if (fromEnum == null)
                                        {
                                            assem = Assembly.GetAssembly(typeof(Veltatec.Base.Main));
                                            fromEnum = assem.GetType(controlEnum);
                                        }
                                        if (fromEnum == null)
                                        {
                                            assem = Assembly.GetAssembly(typeof(PelnoDex.Resources.Main));
                                            fromEnum = assem.GetType(controlEnum);
                                        }
                                        if (fromEnum == null)
                                        {
                                            assem = Assembly.GetAssembly(typeof(Veltatec.NFe.Model.Main));
                                            fromEnum = assem.GetType(controlEnum);
                                        }
                                        if (fromEnum == null)
                                        {
                                            assem = Assembly.GetAssembly(typeof(Veltatec.NFe.Url.Main));
                                            fromEnum = assem.GetType(controlEnum);
                                        }
                                      
                                        {
                                            Ext.Net.ListItem item = new Ext.Net.ListItem();
                                            item.Text = "Todos";
                                            item.Value = "";
                                            cbOption.Items.Add(item);
                                        }

                                        cbOption.FillFromEnum(fromEnum);
                                    }
                                    // Each combo starts on its first item.
                                    cbOption.SelectedIndex = 0;
                                    pnlPrincipal.Items.Add(cbOption);
                                }
                                else if (ctlType == typeof(PDateBox))
                                {
                                    PDateBox dbField = new PDateBox();
                                    dbField.ID = parameter.Name;
                                    dbField.Width = 100;
                                    dbField.FieldLabel = parameter.Description;
                                    dbField.TipoDeDado = fieldDataType;
                                    
                                    pnlPrincipal.Items.Add(dbField);
                                }
                                else if (ctlType == typeof(PCheckBox))
                                {
                                    PCheckBox chkField = new PCheckBox();
                                    chkField.ID = parameter.Name;
                                    chkField.FieldLabel = parameter.Description;
                                    
                                    pnlPrincipal.Items.Add(chkField);
                                }
                            }
                        }

                        // Two 19-pixel empty display fields act as spacing before the ordering
                        // controls, which go last in the panel.
                        if (cpField != null)
                        {
                            pnlPrincipal.Items.Add(new DisplayField {StyleSpec = "height: 19px;"});
                            pnlPrincipal.Items.Add(new DisplayField { StyleSpec = "height: 19px;" });
                            pnlPrincipal.Items.Add(cpField);
                        }
                    }
                }
                // Passing false and the method callbacks ties attachment building and dialog
                // closing to this page instance.
                ucEmailOperacao = new UcEmailOperacao(false);
                ucEmailOperacao.ID = "ucMailOperacaoReport";
                ucEmailOperacao.AdicionarAnexo = new Action<MailMessage>(ucEmailOperacao_AdicionarAnexo);
                ucEmailOperacao.EmailFinalizado = new Action(ucEmailOperacao_EmailFinalizado);
                das.Controls.Add(ucEmailOperacao);
                
                // Registers the report-guide script formatted with the preview iframe's client ID;
                // the e-mail button later evaluates getReportGuide() on the client to send the
                // printed report's guide.
                ControlUtils.Call(String.Format(ReportLogUtils.getReportGuideJS, pnlPreview.ClientID + "_IFrame"));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reuses the master's first two buttons as Imprimir and help and adds buttons to
        /// toolbarReport in this order: Imprimir, Exportar, E-Mail when allowed, Voltar, help.
        /// EXCEL and HTML both go to the print handler with an export extra parameter. The
        /// server-print item and the e-mail button appear only when the user preference and the
        /// e-mail permission for reportId allow them.
        /// </summary>
        private void ConfigureButtons()
        {
            UsuarioVO UsuarioLogado = PageUtils.GetUsuarioLogado(Page);
            
            // Buttons[0] and Buttons[1] are read from the master only after this call.
            Master.SetButtonsConfirmarSair();

                PButton btnImprimir = Buttons[0];
                btnImprimir.Text = "Imprimir";
                btnImprimir.IconCls = "css-class-icon-print-relatorio";
                btnImprimir.StyleSpec = "margin-top:7px;";
                btnImprimir.DirectClick += btnImprimir_DirectClick;

                toolbarReport.Items.Add(btnImprimir);
                PButton btnExportar = new PButton();
                btnExportar.Text = "Exportar";
                btnExportar.IconCls = "css-class-icon-Download";
                btnExportar.StyleSpec = "margin-top:7px;";
                toolbarReport.Items.Add(btnExportar);

                Ext.Net.Menu menuExportar = new Ext.Net.Menu();
                menuExportar.ID = "menuExportar";
                btnExportar.Menu.Add(menuExportar);

                PMenuItem miExcel = new PMenuItem();
                miExcel.ID = "menuExcel";
                miExcel.Text = "EXCEL";
                // The export value, excel or html, reaches PrepareQueryString; a plain Imprimir
                // click carries no export parameter, so export stays null there.
                miExcel.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("export", "excel"));
                miExcel.DirectEvents.Click.Event += btnImprimir_DirectClick;
                btnExportar.Menu.Primary.Add(miExcel);

                PMenuItem miHtml = new PMenuItem();
                miHtml.ID = "menuHtml";
                miHtml.Text = "HTML";
                miHtml.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("export", "html"));
                miHtml.DirectEvents.Click.Event += btnImprimir_DirectClick;
                btnExportar.Menu.Primary.Add(miHtml);

                if (PreferenciaUsuarioEmailBusiness.IsImprimirRelatoriosPeloServidor(PageUtils.GetEmpresaLogada(Page), UsuarioLogado))
                {
                    PMenuItem miImprimirServidor = new PMenuItem();
                    miImprimirServidor.ID = "menuImprimirServidor";
                    miImprimirServidor.Text = "Imprimir pelo Servidor";
                    miImprimirServidor.DirectEvents.Click.Event += menuImprimirServidor_DirectClick;
                    btnExportar.Menu.Primary.Add(miImprimirServidor);
                }
                if (Business.Utils.EmailUtils.HasEmailPermisson(reportId, PageUtils.GetEmpresaLogada(Page), UsuarioLogado))
                {        
                    PButton btnEnviarEmail = new PButton();
                    btnEnviarEmail.Text = "Enviar E-Mail";
                    btnEnviarEmail.IconCls = "css-class-btnEnviarEmail";
                    btnEnviarEmail.StyleSpec = "margin-top:7px;";
                    btnEnviarEmail.DirectEvents.Click.Event += btnEnviarEmail_Click;
                    // ParameterMode.Raw makes the client evaluate getReportGuide() and send its
                    // result, instead of sending the literal text.
                    btnEnviarEmail.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("reportGuide", "getReportGuide()", ParameterMode.Raw));
                    toolbarReport.Items.Add(btnEnviarEmail);
                }
                PButton btnVoltar = new PButton();
                btnVoltar.Text = "Voltar";
                btnVoltar.IconCls = "css-class-btnVoltar";
                btnVoltar.StyleSpec = "margin-top:7px;";
                // Voltar runs only on the client and destroys the parent control, without a server
                // round trip.
                btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");
                toolbarReport.Items.Add(btnVoltar);

                PButton btnHelp = Buttons[1];
                btnHelp.Text = "";
                btnHelp.IconCls = "css-class-icon-interrogacao";
                btnHelp.StyleSpec = "margin-top:7px;";
                btnHelp.DirectClick += btnHelp_DirectClick;
                toolbarReport.Items.Add(btnHelp);
        }
        
        /// <summary>
        /// Walks the control tree, adding one entry per value control keyed by control ID and
        /// building orderByString. The combo prepends its value and a checked radio appends ;ASC or
        /// ;DESC, so either visiting order gives the same text. For example, combo value NOME with
        /// Desc checked gives NOME then NOME;DESC, or ;DESC then NOME;DESC. With no ordering
        /// controls, orderByString stays null.
        /// </summary>
        private void AddAllParameters(System.Web.UI.Control container, Dictionary<string, ParameterItem> parameterList, ref string orderByString)
        {
            if (container != null)
            {
                ControlCollection listaControles = container.Controls;

                foreach (System.Web.UI.Control control in listaControles)
                {
                    if (control.ID == "OrderBy")
                    {
                        PComboBox cbOrderBy = (PComboBox)control;
                        if (orderByString == null)
                        {
                            orderByString = cbOrderBy.SelectedItem.Value;
                        }
                        else
                        {
                            orderByString = cbOrderBy.SelectedItem.Value + orderByString;
                        }
                    }
                    else if (control.ID == "radioOrderByAsc")
                    {
                        Radio radioAsc = (Radio) control;
                        if (radioAsc.Checked)
                        {
                            if (orderByString == null)
                            {
                                orderByString = ";ASC";
                            }
                            else
                            {
                                orderByString = orderByString + ";ASC";
                            }
                        }
                    }
                    else if (control.ID == "radioOrderByDesc")
                    {
                        Radio radioAsc = (Radio) control;
                        if (radioAsc.Checked)
                        {
                            if (orderByString == null)
                            {
                                orderByString = ";DESC";
                            }
                            else
                            {
                                orderByString = orderByString + ";DESC";
                            }
                        }
                    }
                    else
                    {
                        string keyValue = "";
                        ParameterItem item = new ParameterItem();
                        // Types are matched exactly, so a subclass of these controls is not read
                        // as a value and is only recursed into if it has children. A duplicate ID
                        // makes Dictionary.Add throw.
                        Type controlType = control.GetType();
                        
                        if (controlType == typeof(PTextBox))
                        {
                            PTextBox tbTexto = (PTextBox) control;
                            
                            // Disabled text boxes, such as a search field's description box,
                            // contribute nothing.
                            if (!tbTexto.Disabled)
                            {
                                keyValue = tbTexto.ID;
                                switch (tbTexto.TipoDeDado)
                                {
                                    case DataType.INTEGER:
                                    case DataType.NUMBER:
                                    case DataType.DECIMAL:
                                    case DataType.CURRENCY:
                                    case DataType.LINK:
                                    case DataType.PERCENT:
                                        // Numeric and link data are typed System.Double and sent
                                        // as null when the box is empty; any other data type is
                                        // sent as System.String with the raw text, even when
                                        // empty.
                                        item.Type = typeof (double).ToString();
                                        item.Value = tbTexto.IsEmpty ? null : tbTexto.Text;
                                        break;
                                    default:
                                        item.Type = typeof (string).ToString();
                                        item.Value = tbTexto.Text;
                                        break;
                                }
                            }
                        }
                        else if (controlType == typeof(PEntitySearchField))
                        {
                            PEntitySearchField pEntSearch = (PEntitySearchField) control;
                            
                            keyValue = pEntSearch.ID;
                            item.Type = typeof (string).ToString();
                            item.Value = pEntSearch.Text;
                            // Text carries the search field's text and ValueDetail its value
                            // formatted as a string; String.Format turns a null value into an
                            // empty string.
                            item.ValueDetail = String.Format("{0}", pEntSearch.Value);
                        }
                        else if (controlType == typeof(PDateBox))
                        {
                            PDateBox pDateBox = (PDateBox) control;

                            string value = pDateBox.Text.ToDateTime().ToShortDateString();
                            keyValue = pDateBox.ID;
                            // A date whose short-date text is 01/01/0001 is sent as an empty
                            // string.
                            item.Value = value.Equals("01/01/0001") ? "" : value;
                            item.Type = typeof (DateTime).ToString();
                        }
                        else if (controlType == typeof(PComboBox))
                        {
                            PComboBox pCombo = (PComboBox) control;

                            var valueCb = pCombo.SelectedItem;

                            keyValue = pCombo.ID;
                            item.Type = typeof (string).ToString();
                            // A combo with no value on its selected item is sent as "0".
                            item.Value = valueCb.Value??"0";
                        }
                        else if (controlType == typeof(PCheckBox))
                        {
                            item.Type = typeof (bool).ToString();
                            PCheckBox chkBox = (PCheckBox) control;

                            keyValue = chkBox.ID;
                            item.Value = chkBox.Value.ToString();
                        }
                        else if (control.Controls.Count > 0)
                        {
                            // Only controls that are not value controls are recursed into, which
                            // reaches fields nested in composites and containers.
                            AddAllParameters(control, parameterList, ref orderByString);
                        }

                        if (!keyValue.Equals(""))
                        {
                            parameterList.Add(keyValue, item);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Starts orderByString at null and a fresh dictionary, then fills both from the container
        /// tree.
        /// </summary>
        private Dictionary<string, ParameterItem> GetRelatorioParemetersAndPreferences(System.Web.UI.Control container, int reportId, out string orderByString)
        {
            Dictionary<string, ParameterItem> parameterList = new Dictionary<string, ParameterItem>();
            orderByString = null;
            AddAllParameters(container, parameterList, ref orderByString);

            return parameterList;
        }

        /// <summary>
        /// Used when the e-mail attachment has to be rebuilt: ReportId comes from the query string,
        /// the form is pnlPrincipal, and no export format is given.
        /// </summary>
        private StringBuilder PrepareQueryString()
        {
            int reportId = Convert.ToInt32(Page.Request.QueryString["ReportId"]);
            return PrepareQueryString(pnlPrincipal, reportId, null);
        }

        private StringBuilder PrepareQueryString(System.Web.UI.Control container, int reportId, string export)
        {
            string orderByString;
            Dictionary<string, ParameterItem> parameterList = GetRelatorioParemetersAndPreferences(container, reportId, out orderByString);
        
            // ReportUtils turns the report ID, export format, collected values and ordering into
            // the query-string text that is appended to reportUrl.
            return ReportUtils.PrepareQueryString(reportId, export, parameterList, orderByString);
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised in Page_Load; the subscriber fills ReportEntity, whose Path locates the template,
        /// and ReportURL, encrypted.
        /// </summary>
        public event FrmReportLoadEventHandler OnFrmLoad;

        /// <summary>
        /// Exposes the master page as WMGenericBase so the button setup can reach its button
        /// configuration and Buttons list.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }

        public List<PelnoDex.Web.UI.Entity.Controls.PButton> Buttons
        {
            get
            {
                return this.Master.Buttons;
            }
        }

        /// <summary>
        /// Values decoded from the reportParameters query argument; null when absent. Used only to
        /// prefill text boxes.
        /// </summary>
        public Dictionary<String, Object> reportParameters { get; set; }

        /// <summary>
        /// Handles Imprimir and both export items. The preview URL is reportUrl plus the current
        /// form's query string, passed through ControlUtils.PrintReport. NoCache forces a fresh
        /// load each time, and LoadContent reloads the preview panel. Only a plain print, with no
        /// export value, shows the Carregando mask.
        /// </summary>
        private void btnImprimir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(reportUrl))
                {
                    String export = null;
            
                    // Ext.Net delivers the export value only from the menu items; the Imprimir
                    // button leaves it null.
                    if (e?.ExtraParams?["export"] != null)
                    {
                      export = e?.ExtraParams?["export"];                      
                    }

                    int reportId = Convert.ToInt32(Page.Request.QueryString["ReportId"]);

                    pnlPreview.AutoLoad.Url = ControlUtils.PrintReport(Page, reportUrl + PrepareQueryString(pnlPrincipal, reportId, export));
                    pnlPreview.AutoLoad.NoCache = true;
                    
                    if (export.IsEmpty())
                    {
                      pnlPreview.AutoLoad.MaskMsg = "Carregando";
                      pnlPreview.AutoLoad.ShowMask = true;
                    }
                    
                    pnlPreview.LoadContent();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Loads the report by the ReportId in the query string and shows its Observacao in the
        /// help window. Newlines become &lt;br&gt;, an empty note shows a centred placeholder, and
        /// a missing report raises "Relatório inexistente.".
        /// </summary>
        private void btnHelp_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                int reportId = Convert.ToInt32(Page.Request.QueryString["ReportId"]);
                RelatorioVO relatorio = new RelatorioVO();
                relatorio = EntityUtils.GetEntityByCriteria<RelatorioVO>(relatorio, () => relatorio.Id == (double)reportId);

                if (relatorio == null)
                {                  
                    throw new Exception("Relatório inexistente.");
                }

                string observacao = !relatorio.Observacao.IsEmpty()?relatorio.Observacao.Replace(Environment.NewLine, "<br>"):"<center>Não há observações.<center>";

                pnlObservacao.Html = "<span style=\"font-family:Arial;font-size:14px;font-style:normal;\">" + observacao + "</span>";

                windowHelp.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
      
      /// <summary>
      /// The client sends the guide of the report currently shown in the preview. An empty guide
      /// means nothing has been printed, so sending is refused; otherwise the uid derived from it
      /// is stored in hiddenReportUid, where AdicionarAnexo reads it later.
      /// </summary>
      private void btnEnviarEmail_Click(object sender, DirectEventArgs e)
      {
        try
        {
          string reportGuide = Convert.ToString(e.ExtraParams["reportGuide"]);

          if (!reportGuide.IsEmpty())
          {
            string reportUid = ReportLogUtils.GetReportUid(reportGuide);
            hiddenReportUid.StatelessValue = reportUid;
          }
          else
          {
            throw new System.Exception("Só é possivel enviar por E-Mail relatórios Impressos.");
          }
          
          EnviarEmailClick();
        }
        catch (Exception ex)
        {
              ControlUtils.ShowNotificationError(ex);
        }
      }

      /// <summary>
      /// Loads only Descricao and Titulo of the report named by reportId and opens the e-mail
      /// dialog with Titulo as the subject.
      /// </summary>
      private void EnviarEmailClick()
      {
          RelatorioVO relatorio = new RelatorioVO();
          relatorio = EntityUtils.GetEntityByCriteria<RelatorioVO>(relatorio, ExpressionList.New(() => relatorio.Descricao, () => relatorio.Titulo), DetachedCriteria.New(() => relatorio.Id==reportId.ToDouble()));

          var args = new EmailOperacaoArgs();
          args.Subject = relatorio.Titulo;
          ucEmailOperacao.Show(args, true);
      }
      /// <summary>
      /// Runs when the e-mail dialog builds its message; attachment errors are shown as a
      /// notification.
      /// </summary>
      private void ucEmailOperacao_AdicionarAnexo(MailMessage mailMessage)
      {
          try
          {
              AdicionarAnexo(mailMessage);
          }
          catch (Exception ex)
          {
              ControlUtils.ShowNotificationError(ex);
          }
      }
      /// <summary>
      /// With a stored uid, the logged PDF bytes for this company, report and uid are attached
      /// under the report title. Without one, and only when the request has a query string, the
      /// report is prepared again from the current form values, rendered to a PDF stream and
      /// attached. A failure in that rebuild is shown and leaves the message without the
      /// attachment.
      /// </summary>
      private void AdicionarAnexo(MailMessage mailMessage)
      {
          string usuarioId = PageUtils.GetUsuarioLogado(Page).Id.ToString();
          string empresaId = PageUtils.GetEmpresaLogada(Page).Id.ToString();

          if (!hiddenReportUid.StatelessValue.ToString().IsEmpty())
          {
              byte[] file = ReportLogUtils.GetReportLog( empresaId.ToDouble(), reportId.ToDouble(), hiddenReportUid.StatelessValue.ToString());

              Business.Utils.EmailUtils.AddAttachment(mailMessage, ReportUtils.ReportTitle(reportId.ToDouble()), new MemoryStream(file), "application/pdf");
          }
          else
          {

              ReportArgs reportArgs = new ReportArgs(Server);
              
              if (Request.QueryString.Count > 0)
              {
                  try
                  {
                      reportArgs.UsuarioLogadoId = usuarioId;
                      reportArgs.EmpresaLogadaId = empresaId;
                      reportArgs.ReportId = reportId;

                      // The form's query-string text is parsed back into name-value pairs so the
                      // report can be prepared the same way the print URL would.
                      Report report = ReportUtils.GetReportPrepared(HttpUtility.ParseQueryString(PrepareQueryString().ToString()), reportArgs, false);
                      
                      Business.Utils.EmailUtils.AddAttachment(mailMessage, ReportUtils.ReportTitle(reportId.ToDouble()), ReportBusinessUtils.ReportToPDFStream(report), "application/pdf");
                  }
                  catch (Exception ex)
                  {
                      ControlUtils.ShowApplicationError(ex.Message);
                  }
              }
          }
      }
      /// <summary>
      /// Called by the e-mail dialog when it has finished, and closes it.
      /// </summary>
      private void ucEmailOperacao_EmailFinalizado()
      {
          try
          {
              ucEmailOperacao.Hide();
          }
          catch (Exception ex)
          {
              ControlUtils.ShowNotificationError(ex);
          }
          
      }
      
      /// <summary>
      /// Loads the report, collects the form values and ordering exactly as printing does, and
      /// passes them to ReportUtils.CallJSShowImpressoras; errors are shown as a notification.
      /// </summary>
      private void menuImprimirServidor_DirectClick(object sender, DirectEventArgs e)
      {
        try
        {
          PelnoDex.Domain.Entities.Sistema.Relatorio.RelatorioVO relatorio = PelnoDex.Web.Util.ReportUtils.GetRelatorio(reportId.ToInteger(), true);
          
          string orderByString;
          Dictionary<string, ParameterItem> parameterList = GetRelatorioParemetersAndPreferences(pnlPrincipal, relatorio.Id.ToInteger(), out orderByString);
          
          PelnoDex.Web.Util.ReportUtils.CallJSShowImpressoras(relatorio, parameterList, orderByString); 
        }
        catch (Exception ex)
        {
          ControlUtils.ShowNotificationError(ex);
        }  
      }
      #endregion

    }
}
