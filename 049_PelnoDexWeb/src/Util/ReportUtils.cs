namespace PelnoDex.Web.Util
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using Business;
    using Business.Reports;
    using Core;
    using Domain.Entities.Cadastro.Seguranca;
    using Domain.Entities.Cadastro.Tabelas;
    using Domain.Entities.Sistema.Etiqueta;
    using Domain.Entities.Sistema.Relatorio;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Utils;
    using FastReport;
    using FastReport.Data;
    using FastReport.Export.Pdf;
    using FastReport.Utils;
    using FastReport.Web;
    using log4net;
    using PelnoDex.Business.Utils;
    using PelnoDex.Resources;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using UI;
    using UI.Entity.Controls;
    using Veltatec.Data.Framework.Criteria;

    public static class ReportUtils
    {
        public const decimal A4_WIDTH_LANDSCAPE = 29.7m;

        /// <summary>
        /// Imprimi um único relatório em uma tab.
        /// </summary>
        /// <param name="page">A página</param>
        /// <param name="tabId">O Identificador da tab</param>
        /// <param name="tabName">O Nome da tab</param>
        /// <param name="relatorio">O relatório a ser renderizado</param>
        /// <param name="parameterDictionary">Os parametros a serem passado para o relatório</param>
        /// <param name="autoHeader">
        /// A data atual do sistema no server sera impressa no topo do relatório
        /// Null evita quebra de código = false
        /// </param>
        /// <param name="autoHeaderLandscape">A data atual do sistema no sera impressa no topo do relatório sem se importar a orientação da pagina = false</param>
        /// <param name="email">Email para ser usado com controle </param>
        /// <param name="xml">Xml quando imprimir relatório sem salvar em banco </param>
        /// <returns>Retorna a query string utilizada para chamar o aspx da impressao.</returns>
        public static string PrintReportTab(Page page, string tabId, string tabName, RelatorioVO relatorio, IDictionary<string, ParameterItem> parameterDictionary, bool autoHeader = false, bool autoHeaderLandscape = false, string email = null, string xml = null, string resource = null)
        {
            var reportDictionary = new Dictionary<string, IDictionary<string, ParameterItem>>();

            reportDictionary.Add(FormaterUtils.FormatInteger(relatorio.Id), parameterDictionary);

            return PrintReportTab(page, tabId, tabName, reportDictionary, autoHeader, autoHeaderLandscape, email, xml, resource);
        }

        /// <summary>
        /// Imprimi um único relatório em uma tab.
        /// </summary>
        /// <param name="page">A página</param>
        /// <param name="tabId">O Identificador da tab</param>
        /// <param name="tabName">O Nome da tab</param>
        /// <param name="relatorioId">O relatório a ser renderizado</param>
        /// <param name="parameterDictionary">Os parametros a serem passado para o relatório</param>
        /// <param name="autoHeader">
        /// A data atual do sistema no server sera impressa no topo do relatório
        /// Null evita quebra de código = false
        /// </param>
        /// <param name="autoHeaderLandscape">A data atual do sistema no sera impressa no topo do relatório sem se importar a orientação da pagina = false</param>
        /// <param name="email">Email para ser usado com controle </param>
        /// <param name="xml">Xml quando imprimir relatório sem salvar em banco </param>
        /// <returns>Retorna a query string utilizada para chamar o aspx da impressao.</returns>
        public static string PrintReportTab(Page page, string tabId, string tabName, double relatorioId, IDictionary<string, ParameterItem> parameterDictionary, bool autoHeader = false, bool autoHeaderLandscape = false,
            string email = null, string xml = null, string resource = null)
        {
            var reportDictionary = new Dictionary<string, IDictionary<string, ParameterItem>>();

            reportDictionary.Add(FormaterUtils.FormatInteger(relatorioId), parameterDictionary);

            return PrintReportTab(page, tabId, tabName, reportDictionary, autoHeader, autoHeaderLandscape, email, xml, resource);
        }

        /// <summary>
        /// Imprimi um ou vários relatórios em uma tab.
        /// </summary>
        /// <param name="page">A página</param>
        /// <param name="tabId">O Identificador da tab</param>
        /// <param name="tabName">O Nome da tab</param>
        /// <param name="reportDictionary">
        /// O Dicionario a ser renderizado, Key = RelatorioId, Value = Parametros
        /// Validar os parametros do relatório com o método IsReportParameterListOk
        /// </param>
        /// <param name="autoHeader">
        /// A data atual do sistema no server sera impressa no topo do relatório
        /// Null evita quebra de código = false
        /// </param>
        /// <param name="autoHeaderLandscape">A data atual do sistema no sera impressa no topo do relatório sem se importar a orientação da pagina = false</param>
        /// <param name="email">Email para ser usado com controle</param>
        /// <param name="xml">Xml quando imprimir relatório sem salvar em banco</param>
        /// <returns>Retorna a query string utilizada para chamar o aspx da impressao.</returns>
        public static string PrintReportTab(Page page, string tabId, string tabName, IDictionary<string, IDictionary<string, ParameterItem>> reportDictionary, bool autoHeader = false, bool autoHeaderLandscape = false,
            string email = null, string xml = null, string resource = null)
        {
            if (reportDictionary == null || reportDictionary.Count == 0)
            {
                throw new Exception("A lista de relatório não pode ser vazia.");
            }

            var queryString = new StringBuilder();
            var serialiser = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
            // Only the first key goes into ReportId, but the whole dictionary, with every report
            // and its parameters, is serialized and encrypted into Parameters.
            var parameters = $"?{HttpUtility.ParseQueryString($"ReportId={reportDictionary.First().Key}")}&{HttpUtility.ParseQueryString($"Parameters={EncryptUtils.Encrypt(serialiser.Serialize(reportDictionary))}")}";

            queryString.Append(parameters);
            // The autoHeaderLandscape and resource arguments are written to the query string as
            // well, so the print page receives them.
            queryString.Append($"&AutoHeader={EncryptUtils.Encrypt(FormaterUtils.FormatBoolean(autoHeader))}");
            queryString.Append($"&AutoHeaderLandscape={EncryptUtils.Encrypt(FormaterUtils.FormatBoolean(autoHeaderLandscape))}");
            if (!StringUtils.IsEmpty(resource))
            {
                queryString.Append($"&ReportResource={EncryptUtils.Encrypt(resource)}");
            }
            if (email != null)
            {
                queryString.Append($"&EmailParaEnvio={EncryptUtils.Encrypt(email)}");
            }
            if (!StringUtils.IsEmpty(xml))
            {
                queryString.Append($"&ReportXml={EncryptUtils.Encrypt(xml)}");
            }

            var links = $"~/Relatorios/FrmShellReport.aspx{queryString}";
            ControlUtils.ShowWindowImpressao(page, $"window_report_impressao_{tabId}", "Impressão", links, 600, 800, true, false);
            return links;
        }

        /// <summary>
        /// Imprimi um único relatório em uma tab.
        /// </summary>
        /// <param name="page">A página</param>
        /// <param name="tabId">O Identificador da tab</param>
        /// <param name="tabName">O Nome da tab</param>
        /// <param name="etiqueta">A etiqueta a ser renderizado</param>
        /// <returns>Retorna a query string utilizada para chamar o aspx da impressao.</returns>
        public static string PrintEtiquetaTab(Page page, string tabId, string tabName, EtiquetaVO etiqueta)
        {
            var parameterDictionary = new Dictionary<string, ParameterItem>();
            var reportDictionary = new Dictionary<string, IDictionary<string, ParameterItem>>();
            reportDictionary.Add(FormaterUtils.FormatInteger(etiqueta.Id), parameterDictionary);

            var queryString = new StringBuilder();
            var serialiser = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
            var parameters = $"?{HttpUtility.ParseQueryString($"EtiquetaId={reportDictionary.First().Key}")}&{HttpUtility.ParseQueryString($"Parameters={EncryptUtils.Encrypt(serialiser.Serialize(reportDictionary))}")}";

            queryString.Append(parameters);

            // Labels always have the automatic header turned off.
            queryString.AppendFormat("&AutoHeader={0}", EncryptUtils.Encrypt("false"));

            // An absolute URL is built from the current request's scheme and host, because the tab
            // loads the link directly.
            var links = $"{page.Request.Url.Scheme}://{page.Request.Url.Authority}{page.ResolveUrl($"~/Relatorios/FrmPrintReport.aspx{queryString}")}";

            ControlUtils.Call(ControlUtils.AddTab(tabId, tabName, tabName, links));

            return links;
        }

        /// <summary>
        /// Iniciar PathRoot de todas as imagens do report
        /// </summary>
        /// <param name="server">HttpServerUtility</param>
        public static void Init(HttpServerUtility server)
        {
            FastReport.Utils.Config.ReportSettings.ImageLocationRoot = server.MapPath("~/Rpt");
            FastReport.Utils.Config.ReportSettings.ShowProgress = false;
            FastReport.Utils.Config.ReportSettings.ShowPerformance = false;
        }

        /// <summary>
        /// Carregar arquivo do relatório
        /// </summary>
        /// <param name="relatorio">Entidade Relatorio</param>
        /// <returns>Report</returns>
        public static Report GetReportFile(RelatorioVO relatorio)
        {
            using (var fs = new FileStream(HostingEnvironment.MapPath($"~/Rpt/{relatorio.Path}"), FileMode.Open, FileAccess.Read))
            {
                var report = new Report();
                report.Load(fs);
                fs.Close();

                return report;   
            }
        }
        /// <summary>
        /// Serializar dicitonario de parâmetros
        /// </summary>
        /// <param name="parameterDictionary">Um IDictionary de string e ParameterItem</param>
        /// <returns>Um string serializado</returns>
        public static string GetParameterDicitonarySerialized(IDictionary<string, ParameterItem> parameterDictionary)
        {
            // The dictionary is copied into a plain Dictionary before it is serialized.
            var newParameterDictionary = parameterDictionary.Select(x => new { x.Key, x.Value }).ToDictionary(x => x.Key, x => x.Value);

            return Serialize(newParameterDictionary);
        }

        public static StringBuilder PrepareQueryString(int reportId, string export,
            IDictionary<string, ParameterItem> parameterList, string orderByString)
        {
            var queryString = new StringBuilder();

            //ReportId
            queryString.Append($"?{HttpUtility.ParseQueryString($"ReportId={reportId}")}");

            //Parametros
            if (parameterList.Count > 0)
            {
                // The parameter dictionary is wrapped under the report id as its key, the same
                // shape PrintReportTab builds.
                var parameters = new Dictionary<string, IDictionary<string, ParameterItem>> { { reportId.FormatInteger(), parameterList } };

                var serialiser = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
                var parametersJson = serialiser.Serialize(parameters);
                var parametersEncrypted = EncryptUtils.Encrypt(parametersJson);

                var urlParametersEncoded = $"&{HttpUtility.ParseQueryString($"Parameters={parametersEncrypted}")}";
                queryString.Append(urlParametersEncoded);
            }
            else
            {
                // An empty Parameters key is always written, so readers see the key with no value
                // and skip deserialization.
                queryString.Append($"&{HttpUtility.ParseQueryString("Parameters=")}");
            }

            //OrderBy
            if (orderByString != null)
            {
                queryString.AppendFormat("&OrderBy={0}", EncryptUtils.Encrypt(orderByString));
            }

            if (!StringUtils.IsEmpty(export))
            {
                queryString.AppendFormat("&Export={0}", export);
            }

            return queryString;
        }

        public static Report GetReportPreparedFromWebApi(HttpServerUtility httpServerUtility, EmpresaVO empresa, UsuarioVO usuario,
            RelatorioVO reltorio, IDictionary<string, ParameterItem> parameterDictionary, string orderByString = null, bool prepareReport = false)
        {
            var reportId = reltorio.Id.ToInteger();
            var queryString = PrepareQueryString(reportId, null, parameterDictionary, orderByString);

            var reportArgs = new ReportArgs(httpServerUtility);
            reportArgs.UsuarioLogadoId = usuario.Id.FormatInteger();
            reportArgs.EmpresaLogadaId = empresa.Id.FormatInteger();

            var newQueryString = HttpUtility.ParseQueryString(queryString.ToString());
            // The parameters are re-encrypted as the bare dictionary, which is the shape
            // PrepararReport deserializes. The wrapped form that PrepareQueryString produced is
            // discarded.
            newQueryString["ReportId"] = reportId.FormatString();
            newQueryString["Parameters"] = EncryptUtils.Encrypt(Serialize(parameterDictionary));

            return GetReportPrepared(newQueryString, reportArgs, prepareReport);
        }

        /// <summary>
        /// Faz o load do relatório passando a descrição do mesmo no repot e outras configurações necessárias
        /// </summary>
        /// <param name="QueryString">Query string</param>
        /// <param name="reportArgs">Parametros do relatório</param>
        /// <param name="isPrepareReport">Executar o prepare report</param>
        /// <returns>Retorna o report customizado</returns>
        public static Report GetReportPrepared(NameValueCollection QueryString, ReportArgs reportArgs, bool isPrepareReport)
        {
            if (QueryString["Parameters"] != null)
            {
                reportArgs.Parameters = QueryString["Parameters"];
            }

            if (QueryString["ReportXml"] != null)
            {
                reportArgs.ReportXml = EncryptUtils.Decrypt(QueryString["ReportXml"]);
            }

            if (QueryString["ReportResource"] != null)
            {
                reportArgs.ReportResource = EncryptUtils.Decrypt(QueryString["ReportResource"]);
            }
            else if (QueryString["EtiquetaId"] != null)
            {
                reportArgs.EtiquetaId = QueryString["EtiquetaId"];
            }
            else
            {
                if (StringUtils.IsEmpty(QueryString["ReportId"]) == false)
                {
                    reportArgs.ReportId = QueryString["ReportId"];
                }
            }

            if (QueryString.HasKey("AutoHeader"))
            {
                reportArgs.AutoHeader = EncryptUtils.Decrypt(QueryString["AutoHeader"]);
            }

            if (QueryString.HasKey("AutoHeaderLandscape"))
            {
                reportArgs.AutoHeaderLandscape = EncryptUtils.Decrypt(QueryString["AutoHeaderLandscape"]);
            }

            if (QueryString.HasKey("AutoFooter"))
            {
                reportArgs.AutoFooter = EncryptUtils.Decrypt(QueryString["AutoFooter"]);
            }

            if (QueryString.HasKey("AutoFooterLandscape"))
            {
                reportArgs.AutoFooterLandscape = EncryptUtils.Decrypt(QueryString["AutoFooterLandscape"]);
            }


            if (QueryString["OrderBy"] != null)
            {
                reportArgs.OrderBy = EncryptUtils.Decrypt(QueryString["OrderBy"]);
            }

            return PrepararReport(reportArgs, isPrepareReport);
        }

        /// <summary>
        /// Usado para prepara o report
        /// </summary>
        /// <param name="reportArgs">Informações do relatório</param>
        /// <param name="isPrepareReport">Falso quando o relatório é exportado(pdf,docx,etc) e verdadeiro quando exibido na tela da aplicação estilo .aspx</param>
        public static Report PrepararReport(ReportArgs reportArgs, bool isPrepareReport)
        {
            // The locale is set before the null check on reportArgs, so a null reportArgs throws
            // here, and the "return null" at the end is never reached for that case.
            Res.LocaleFolder = reportArgs.MapPathFastReportLocalization;
            Res.LoadLocale(Res.LocaleFolder + "/pt-BR.frl");

            if (reportArgs != null)
            {
                var reportId = 0;
                Stream manifestResourceStream = null;
                var descricao = (string)null;
                var xml = (string)null;
                var parameters = (string)null;

                if (reportArgs.Parameters != null)
                {
                    parameters = reportArgs.Parameters;
                }
                if (reportArgs.ReportXml != null)
                {
                    xml = reportArgs.ReportXml;
                }

                // Only one report source is used, in this order of precedence: an embedded
                // resource, then a label (etiqueta), then a report id. For a resource or a label,
                // reportId stays 0, which is the value given to "cRelatorio".
                if (reportArgs.ReportResource != null)
                {
                    manifestResourceStream = typeof(Main).Assembly.GetManifestResourceStream(reportArgs.ReportResource);
                }
                else if (reportArgs.EtiquetaId != null)
                {
                    //Busca o relatório de acordo com a id
                    var etiquetaId = Convert.ToInt32(reportArgs.EtiquetaId);
                    EtiquetaVO etiqueta = new EtiquetaVO();
                    etiqueta = EntityUtils.GetEntityByCriteria(etiqueta, () => etiqueta.Id == (double)etiquetaId);
                    // The label entity is dereferenced without a null check, so an unknown label
                    // id fails here rather than with a clear message. LoadRpt closes and disposes
                    // this stream.
                    manifestResourceStream = new FileStream(reportArgs.MapPathEtiquetaFolder + "/" + etiqueta.Path, FileMode.Open, FileAccess.Read);
                    descricao = etiqueta.Descricao;
                }
                else
                {
                    //Busca o Id do relatório
                    reportId = Convert.ToInt32(reportArgs.ReportId);

                    //FastReport
                    var relatorio = GetRelatorio(reportId);

                    //Lança a exception em caso de relatório inexistente
                    if (relatorio == null)
                        throw new Exception(string.Format("Relatório {0:0} inexistente.", reportId));

                    // For a report id, the template file path comes from the cached or database
                    // RelatorioVO, relative to MapPathReportFolder.
                    manifestResourceStream = new FileStream(reportArgs.MapPathReportFolder + "/" + relatorio.Path, FileMode.Open, FileAccess.Read);
                    descricao = relatorio.Descricao;
                }

                // Monta o relatório
                var report = LoadRpt(manifestResourceStream, descricao, reportId, reportArgs, xml);

                //Adiciona os parâmetros no relatório FastReport
                List<string> lFiltros = new List<string>();
                String Filtros1 = "";
                String Filtros2 = "";

                if (!string.IsNullOrEmpty(parameters))
                {
                    var serializer = new JavaScriptSerializer();
                    serializer.MaxJsonLength = Int32.MaxValue;
                    var items = serializer.Deserialize<IDictionary<string, ParameterItem>>(EncryptUtils.Decrypt(parameters));

                    foreach (KeyValuePair<string, ParameterItem> entry in items)
                    {
                        var parameterName = entry.Key;
                        var parameterObj = entry.Value;
                        // Type.GetType returns null for a type name it cannot resolve. In that
                        // case none of the typed branches match, and the parameter is only cleared
                        // without getting a value or a caption.
                        var parameterObjType = Type.GetType(parameterObj.Type);

                        bool parameterShow = true;

                        var parameter = report.GetParameter(parameterName);

                        // Every key in the incoming dictionary must name a parameter defined in
                        // the template. An unknown key aborts the whole report instead of being
                        // ignored.
                        if (parameter == null)
                        {
                            throw new Exception(string.Format("Parâmetro [{0}] inexistente no relatório.", parameterName));
                        }

                        // The template's own expression is cleared so that the value passed in
                        // takes effect rather than the one computed by the report.
                        parameter.Expression = "";

                        var parameterType = parameter.Parameters?.FindByName("TYPE");
                        if (parameterType != null)
                        {
                            // A parameter is left out of the printed filter captions when its
                            // "TYPE" sub-parameter has the description "HIDE", or when it has any
                            // sub-parameter named "HIDE". Its value is still applied either way.
                            if (parameterType.Description == "HIDE")
                            {
                                parameterShow = false;
                            }
                        }

                        var parameterHide = parameter.Parameters?.FindByName("HIDE");
                        if (parameterHide != null)
                        {
                            parameterShow = false;
                        }

                        // A null, empty or "False" value takes the else branch. That branch clears
                        // the parameter and sets it to an empty string, so the caption list gets
                        // no line for it. For a bool parameter this means a false value never
                        // reaches the branch that prints "Não".
                        if (!string.IsNullOrEmpty(entry.Value.Value) && !entry.Value.Value.Equals("False"))
                        {
                            if (parameterObjType == typeof(DateTime))
                            {
                                // DateTime values are rewritten as month.day.year text, e.g.
                                // 31/01/2024 becomes "01.31.2024". The caption line uses
                                // ValueDetail, so the user still sees the value as sent.
                                parameterObj.Value = ConvertibleUtils.ToDateTime(parameterObj.Value).ToString("MM.dd.yyyy");
                                parameter.Value = parameterObj.Value;

                                if (parameterShow)
                                    lFiltros.Add(string.Format("{0} : {1} \r\n", parameter.Description, parameterObj.ValueDetail));
                            }
                            else if (parameterObjType == typeof(double))
                            {
                                // Turns a pt-BR formatted number into invariant form by dropping
                                // the thousands dots and turning the decimal comma into a dot,
                                // e.g. "1.234,56" becomes "1234.56". A value that is already
                                // invariant, such as "1234.56", would lose its dot and become
                                // "123456".
                                var SValue = parameterObj.Value.Replace(".", "").Replace(",", ".");
                                parameterObj.Value = SValue;
                                parameter.Value = parameterObj.Value;

                                if (parameterShow)
                                    lFiltros.Add(string.Format("{0} : {1} \r\n", parameter.Description, parameterObj.ValueDetail));
                            }
                            else if (parameterObjType == typeof(string))
                            {
                                parameterObj.Value = parameterObj.Value.Trim();
                                if (parameterObj.ValueDetail.Equals("null"))
                                {
                                    parameterObj.ValueDetail = "Todos";
                                }
                                else if (parameterObj.ValueDetail.Equals("true"))
                                {
                                    parameterObj.ValueDetail = "Sim";
                                }
                                else if (parameterObj.ValueDetail.Equals("false"))
                                {
                                    parameterObj.ValueDetail = "Não";
                                }
                                parameter.Value = parameterObj.Value;

                                if (parameterShow)
                                    lFiltros.Add(string.Format("{0} : {1} \r\n", parameter.Description, parameterObj.ValueDetail));
                            }
                            else if (parameterObjType == typeof(bool))
                            {
                                parameterObj.Value = entry.Value.Value.Equals("True") ? "1" : "0";
                                parameter.Value = parameterObj.Value;
                                parameterObj.valueDetail = parameterObj.Value.Equals("1") ? "Sim" : "Não";

                                if (parameterShow)
                                    lFiltros.Add(string.Format("{0} : {1} \r\n", parameter.Description, parameterObj.ValueDetail));
                            }

                            // Clear is called after Value has been set, and a later Prepare would
                            // evaluate whatever the parameter then holds. Check the effect of this
                            // order in FastReport's Parameter.Clear before moving it.
                            parameter.Clear();
                        }
                        else
                        {
                            // The parameter is looked up again under the name with
                            // non-alphanumeric and invalid characters removed. Clear is called on
                            // the result without a null check, so a name whose cleaned form does
                            // not exist in the report throws here.
                            report.GetParameter(parameterName.OnlyAlphaNumericChars().RemoveInvalidChars()).Clear();
                            parameter.Value = "";
                        }
                    }
                }

                // A template can suppress all filter captions by declaring a parameter named
                // "HideFilterText". Only its presence is checked; its value is ignored. Filtros2
                // is never filled, so it always receives an empty string.
                var ParameterHideFilterText = report.Parameters.FindByName("HideFilterText");
                if (ParameterHideFilterText == null)
                {
                    int i = 0;
                    foreach (string linha in lFiltros)
                    {
                        Filtros1 += linha;
                        i++;
                    }
                }

                //Preenche Parâmetros Dinâmicos do FastReport
                foreach (Parameter param in report.Parameters)
                {
                    switch (param.Name)
                    {
                        case "Filtros1":
                            param.Clear();
                            param.Value = Filtros1;
                            break;
                        case "Filtros2":
                            param.Clear();
                            param.Value = Filtros2;
                            break;
                        case "cUsuario":
                            param.Clear();
                            param.Value = reportArgs.UsuarioLogadoId;
                            break;
                        case "cEmpresa":
                            param.Clear();
                            param.Value = reportArgs.EmpresaLogadaId;
                            break;
                        case "cRelatorio":
                            param.Clear();
                            param.Value = reportId;
                            break;
                        // TotalPages is reset to 0 before Prepare. Any value it held in the
                        // template is not carried into the run.
                        case "TotalPages":
                            param.Clear();
                            param.Value = 0;
                            break;
                    }
                }

                //Os relatórios diretos do FastReport quando forem exportados não serão preparados e terão o CleanReport = true
                //Os relatório que forem abertos na própria aba (aspx) terão o CleanReport marcado como false
                if (isPrepareReport)
                    report.Prepare();

                return report;
            }

            return null;
        }

        /// <summary>
        /// Busca o relatorio passado o seu Id
        /// </summary>
        /// <param name="isGetFromDb">Pega do banco ignorando do repository</param>
        public static RelatorioVO GetRelatorio(int reportId, bool isGetFromDb = false)
        {
            // The non-short-circuit | means both sides are always evaluated. The result is the
            // same as with ||, since both sides are plain reads.
            if (!Repository.RelatoriosById.ContainsKey(reportId) | isGetFromDb)
            {
                RelatorioVO relatorio = new RelatorioVO();
                // Only the listed columns are loaded, so any other property of the returned entity
                // keeps its default value. Entities read from the database are not added to
                // Repository.
                relatorio = EntityUtils.GetEntityByCriteria(relatorio, ExpressionList.New(() => relatorio.Id, () => relatorio.Path, () => relatorio.Descricao, () => relatorio.IsPersonalizado, () => relatorio.IsMatricial, () => relatorio.Titulo), DetachedCriteria.New(() => relatorio.Id == (double)reportId));

                return relatorio;
            }
            else
            {
                return Repository.RelatoriosById[reportId];
            }
        }

        /// <summary>
        /// Monta o relatório
        /// </summary>
        /// <param name="stream">Stream</param>
        /// <param name="descricao">Descrição do relatório</param>
        /// <param name="reportId">Id do relatório</param>
        /// <param name="args">Parâmetros do relatório</param>
        /// <param name="xml">Xml se for passado diretamente do método</param>
        /// <returns>Retorna o report</returns>
        public static Report LoadRpt(Stream stream, string descricao, int reportId, ReportArgs args, string xml = null)
        {
            var report = new Report();
            report.Load(stream);
            stream.Close();
            stream.Dispose();

            //Deafult
            var autoHeader = true;
            if (!StringUtils.IsEmpty(args.AutoHeader))
            {
                autoHeader = ConvertibleUtils.ToBoolean(args.AutoHeader);
            }

            var autoHeaderLandscape = false;
            if (!StringUtils.IsEmpty(args.AutoHeaderLandscape))
            {
                autoHeaderLandscape = ConvertibleUtils.ToBoolean(args.AutoHeaderLandscape);
                if (autoHeaderLandscape)
                {
                    autoHeader = false;
                }
            }

            var autoFooter = false;
            if (!StringUtils.IsEmpty(args.AutoFooter))
            {
                autoFooter = ConvertibleUtils.ToBoolean(args.AutoFooter);
            }

            var autoFooterLandscape = false;
            if (!StringUtils.IsEmpty(args.AutoFooterLandscape))
            {
                autoFooterLandscape= ConvertibleUtils.ToBoolean(args.AutoFooterLandscape);
            }

            //Ajusta o cabeçalho automatico
            var AutoHeaderParameter = report.Parameters.FindByName("AutoHeader");
            if (AutoHeaderParameter != null)
            {
                autoHeader = ConvertibleUtils.ToBoolean(AutoHeaderParameter.Description);
            }

            //Ajusta o cabeçalho automatico
            var AutoHeaderLandscapeParameter = report.Parameters.FindByName("AutoHeaderLandscape");
            if (AutoHeaderLandscapeParameter != null)
            {
                autoHeaderLandscape = ConvertibleUtils.ToBoolean(AutoHeaderLandscapeParameter.Description);
                if (autoHeaderLandscape)
                {
                    autoHeader = false;
                }
            }
            else
            {
                if (report.Pages.Count > 0)
                {
                    var firstPage = report.Pages[0] as ReportPage;
                    // When the template gives no landscape flag, a first page exactly 29.7 cm wide
                    // is taken as A4 landscape. The comparison is exact, so a width that differs
                    // by a fraction of a pixel keeps the portrait header.
                    if (ConvertibleUtils.ToDecimal(firstPage.WidthInPixels) == A4_WIDTH_LANDSCAPE * ConvertibleUtils.ToDecimal(Units.Centimeters))
                    {
                        autoHeaderLandscape = true;
                        autoHeader = false;
                    }
                }
            }

            //Ajusta o rodapé automatico
            var AutoFooterParameter = report.Parameters.FindByName("AutoFooter");
            if (AutoFooterParameter != null)
            {
                autoFooter = ConvertibleUtils.ToBoolean(AutoFooterParameter.Description);
            }

            //Ajusta o rodapé automatico
            var AutoFooterLandscapeParameter = report.Parameters.FindByName("AutoFooterLandscape");
            if (AutoFooterLandscapeParameter != null)
            {
                autoFooterLandscape = ConvertibleUtils.ToBoolean(AutoFooterLandscapeParameter.Description);

                if (autoFooterLandscape)
                {
                    autoFooter = false;
                }
            }

            //Ajusta o orderBy
            if (StringUtils.IsEmpty(args.OrderBy) == false)
            {
                // The OrderBy format is "band|column#band|column;DIR", where only a trailing
                // "DESC" sorts descending. For example, "Data1|Nome#Group1|Cod;DESC" adds a
                // descending sort on Nome to Data1 and makes Group1 descending. If there is no
                // ';', the last item is the whole string, so the order is ascending.
                var items = args.OrderBy.Split(';');
                var desc = items.Last();
                var desc2 = desc == "DESC";

                var valuesControlSort = items.First().Split(new char[] { '#' });
                foreach (var valueControlSort in valuesControlSort)
                {
                    // Each item must hold a '|'. Without one, reading index 1 throws
                    // IndexOutOfRangeException.
                    var controlSort = valueControlSort.Split(new char[] { '|' });
                    var controlName = controlSort[0];
                    var controlCol = controlSort[1];

                    // The cast throws if the name refers to an object that is not a band. An
                    // unknown name gives null, and that null matches neither branch, so the item
                    // is skipped.
                    var reportControl = (BandBase)report.FindObject(controlName);

                    if (reportControl is DataBand)
                    {
                        (reportControl as DataBand).Sort.Add(new Sort(controlCol, desc2));
                    }
                    else if (reportControl is GroupHeaderBand)
                    {
                        if (desc2)
                        {
                            (reportControl as GroupHeaderBand).SortOrder = SortOrder.Descending;
                        }
                        else
                        {
                            (reportControl as GroupHeaderBand).SortOrder = SortOrder.Ascending;
                        }
                    }
                }
            }

            //O header page do report
            Report page = null;

            //Adiciona o cabeçalho na página
            if (autoHeader)
            {
                page = ReportBusinessUtils.AddAutoHeader(report);
            }

            //Adiciona o cabeçalho na página em modo paisagem
            if (autoHeaderLandscape)
            {
                page = ReportBusinessUtils.AddAutoHeaderLandscape(report);
            }

            //Adiciona o rodapé na página
            if (autoFooter)
            {
                ReportBusinessUtils.AddAutoFooter(report);
            }

            //Adiciona o rodapé na página em modo paisagem
            if (autoFooterLandscape)
            {
                ReportBusinessUtils.AddAutoFooterautoFooterLandscape(report);
            }

            //Pega os dados do banco de dados
            if (StringUtils.IsEmpty(xml))
            {
                ReportBusinessUtils.AdjustReportConnectionsAndDataTables(report, page, autoHeader, autoHeaderLandscape);
            }
            else
            {
                //Usado quando as imagens são carregadas em runtime
                var dataset = new DataSet();
                var xmlDocument = XmlUtils.LoadXml(xml);

                using (var memoryStream = new MemoryStream())
                {
                    xmlDocument.Save(memoryStream);
                    memoryStream.Flush();
                    memoryStream.Position = 0;
                    dataset.ReadXml(memoryStream);
                    memoryStream.Close();
                }

                report.RegisterData(dataset);
            }

            //Adiciona os parametros passado no possível parametro populado no relatório
            if (report.Parameters.Count > 0)
            {
                var parameterList = report.Parameters.Cast<Parameter>().ToList();
                foreach (Parameter parameter in parameterList)
                {
                    parameter.Expression = "";

                    switch (parameter.Name)
                    {
                        case "ReportDescription":
                            parameter.Value = descricao;
                            break;
                        case "cRelatorio":
                            parameter.Value = reportId;
                            break;
                        // Recomputing autoHeader and autoFooter here has no effect, because the
                        // headers and footers were already added above.
                        case "AutoHeader":
                            autoHeader = ConvertibleUtils.ToBoolean(parameter.Description);
                            break;
                        case "AutoFooter":
                            autoFooter = ConvertibleUtils.ToBoolean(parameter.Description);
                            break;
                    }
                }
            }

            return report;
        }

        /// <summary>
        /// Retorna o titulo do relatorio para o download
        /// </summary>
        public static String ReportTitle(double reportId)
        {
            try
            {
                RelatorioVO relatorio = new RelatorioVO();
                // Any failure, including a report that does not exist, falls back to the fixed
                // file name "impressao.pdf".
                relatorio = EntityUtils.GetEntityByCriteria(relatorio, ExpressionList.New(() => relatorio.Descricao, () => relatorio.Titulo), DetachedCriteria.New(() => relatorio.Id == reportId));

                var title = StringUtils.RemoveSpecials(relatorio.Titulo).Replace(" ", "_");
                var fileName = title + ".pdf";

                return fileName;
            }
            catch
            {
                return "impressao.pdf";
            }
        }

        /// <summary>
        /// Coloca o arquivo exportado no cache e redireciona para o download.
        /// </summary>
        public static string ResponseExportVeltatec(this WebReport webReport, WebExportItem ExportItem, bool displayInline, HttpContext context, string guid = null)
        {
            ExportItem.FileName = webReport.GetExportFileName(ExportItem.Format);
            // When a guid is passed in, the file is only cached under it and no redirect is
            // issued; the caller is left to serve the download.
            var exportGuid = guid ?? FastReport.Web.WebUtils.GetGUID();
            var cache = new WebReportCache(context);
            cache.PutObject(exportGuid, ExportItem);

            if (guid == null)
            {
                FastReport.Web.WebUtils.SetupResponse(null, context);
                var url = string.Format("~/{0}?{1}={2}&displayinline={3}", "FastReport.Export.axd", "ID", exportGuid, displayInline);
                // Passing false to Redirect lets the rest of the request keep running instead of
                // ending it with an abort.
                context.Response.Redirect(url, false);
            }

            return exportGuid;
        }

        /// <summary>
        /// Exporta PDF para o browser.
        /// </summary>
        public static string ExportPdf(this WebReport webReport, List<Report> reportList, HttpContext context, bool displayInline, bool terminateRequest, string guid = null)
        {
            // Nothing is exported unless the web report has finished preparing. In that case the
            // method returns null.
            if (webReport.State == ReportState.Done)
            {
                WebExportItem webExportItem = new WebExportItem();
                PDFExport pdfExport = new PDFExport();
                pdfExport.OpenAfterExport = false;
                pdfExport.EmbeddingFonts = webReport.PdfEmbeddingFonts;
                pdfExport.Background = webReport.PdfBackground;
                pdfExport.PrintOptimized = webReport.PdfPrintOptimized;
                pdfExport.Title = webReport.PdfTitle;
                pdfExport.Author = webReport.PdfAuthor;
                pdfExport.Subject = webReport.PdfSubject;
                pdfExport.Keywords = webReport.PdfKeywords;
                pdfExport.Creator = webReport.PdfCreator;
                pdfExport.Producer = webReport.PdfProducer;
                pdfExport.Outline = webReport.PdfOutline;
                pdfExport.DisplayDocTitle = webReport.PdfDisplayDocTitle;
                pdfExport.HideToolbar = webReport.PdfHideToolbar;
                pdfExport.HideMenubar = webReport.PdfHideMenubar;
                pdfExport.HideWindowUI = webReport.PdfHideWindowUI;
                pdfExport.FitWindow = webReport.PdfFitWindow;
                pdfExport.CenterWindow = webReport.PdfCenterWindow;
                pdfExport.PrintScaling = webReport.PdfPrintScaling;
                pdfExport.UserPassword = webReport.PdfUserPassword;
                pdfExport.OwnerPassword = webReport.PdfOwnerPassword;
                pdfExport.AllowPrint = webReport.PdfAllowPrint;
                pdfExport.AllowCopy = webReport.PdfAllowCopy;
                pdfExport.AllowModify = webReport.PdfAllowModify;
                pdfExport.AllowAnnotate = webReport.PdfAllowAnnotate;

                var pdfFileList = new List<byte[]>();
                MemoryStream pdfStream = null;

                foreach (var report in reportList)
                {
                    // The same PDFExport settings are applied to every report. Each report becomes
                    // its own PDF, and they are merged in list order into one file.
                    using (pdfStream = new MemoryStream())
                    {
                        pdfExport.Export(report, pdfStream);
                        var pdfFile = pdfStream.ToArray();
                        pdfFileList.Add(pdfFile);
                    }
                }

                var pdfMergeFile = PdfUtils.MergePdf(pdfFileList);

                webExportItem.File = pdfMergeFile;
                webExportItem.Format = "pdf";
                webExportItem.ContentType = "application/pdf";

                guid = webReport.ResponseExportVeltatec(webExportItem, displayInline, context, guid);
                return guid;
            }

            return null;
        }

        /// <summary>
        /// Criar a string dos parametros do relatório
        /// </summary>
        private static string SerializeRelatorioParemeterList(IDictionary<string, ParameterItem> parameterList)
        {
            return Serialize(parameterList);
        }

        /// <summary>
        /// Abre uma aba com todas as impressoras 
        /// </summary>
        /// <param name="relatorio">Relatorio a ser impresso pelos relatórios.</param>
        /// <param name="parameterList">Parametros do relatórios.</param>
        /// <param name="orderByString">orderByString a ser usado no relatoriontorio</param>
        public static void CallJSShowImpressoras(RelatorioVO relatorio, IDictionary<string, ParameterItem> parameterList, string orderByString = null)
        {
            var parameters = SerializeRelatorioParemeterList(parameterList);
            // The JSON is placed inline as a JavaScript literal. The orderByString goes between
            // single quotes without escaping, so a quote inside it ends the string.
            var jsShowImpressoras = $"showImpressoras({relatorio.Id:0}, {parameters}, '{orderByString}');";

            ControlUtils.Call(jsShowImpressoras);
        }

        /// <summary>
        /// Serializar objeto com Json
        /// </summary>
        /// <param name="obj">Objeto que ira ser serializado</param>
        private static string Serialize(object obj)
        {
            return Ext.Net.JSON.Serialize(obj);
        }

        public static IDictionary<string, string> GetImprimiRegistrosAditionalParameters(Page page)
        {
            var empresa = PageUtils.GetEmpresaLogada(page);
            var usuario = PageUtils.GetUsuarioLogado(page);

            // When no one is logged in, the values are null rather than missing keys.
            return new Dictionary<string, string>
            {
                {"cEmpresa", empresa?.Id?.FormatInteger()},
                {"cUsuario", usuario?.Id?.FormatInteger()}
            };
        }
    }
}
