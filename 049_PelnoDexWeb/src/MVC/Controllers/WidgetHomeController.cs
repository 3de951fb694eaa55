/*
 * Serves the home-page widget dashboard as a set of POST endpoints that read the current user and
 * company from the authenticated base controller. Configuration endpoints pass widget visibility,
 * positions and a JSON settings blob between view models and DTOs handled by WidgetBusiness. Most
 * data endpoints build an entity or view object, name the columns to fetch and a company filter,
 * and hand them to SelectWrapper. SelectWrapper adds client-requested sorting and paging before
 * querying through EntityUtils.GetAll. Two endpoints reshape their rows into a fixed twelve-month
 * series, and the agenda endpoints also filter by the current user.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Sistema;
using Veltatec.Business.Cadastros.Seguranca;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Agenda;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Entities.Widget.Comanda;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.Presentation.Generic;
using PelnoDex.Web.Presentation.Widgets;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.ViewModels.Generic;
using PelnoDex.Web.ViewModels.Widgets.Home;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;

namespace PelnoDex.Web.MVC.Controllers
{
    /// <summary>
    /// Usuario and Empresa are members inherited from BaseAuthenticatedApiController. No endpoint
    /// here reads identity from the request body, so scoping by user and company rests on those
    /// members.
    /// </summary>
    public class WidgetHomeController : BaseAuthenticatedApiController
    {
        #region Constants

        /// <summary>
        /// Page identifier that GetConfig passes when loading the user's widget configuration;
        /// GetWidgetUsuarioConfig takes its page id from the request instead.
        /// </summary>
        public const int WIDGET_PAGE_ID = 1;
        /// <summary>
        /// Rows per page that SelectWrapper uses when the search model is null or carries no
        /// PageSize.
        /// </summary>
        public const int DEFAULT_PAGE_SIZE = 50;

        #endregion Constants

        #region Public Methods

        #region Config

        [HttpPost]
        public IHttpActionResult GetConfig()
        {
            // Loads the current user's widget settings for the fixed page, then turns each setting
            // into its widget model. The object list is serialized as it is, so its shape is
            // whatever GetWidgetModelList builds.
            IEnumerable<UsuarioConfigWidgetVO> widgetConfigList = WidgetBusiness.GetWidgetConfig(Usuario, WIDGET_PAGE_ID);

            List<object> responseViewModelList = WidgetBusiness.GetWidgetModelList(widgetConfigList);

            return Json(responseViewModelList);
        }

        [HttpPost]
        public IHttpActionResult GetWidgetUsuarioConfig([FromBody] Presentation.Generic.WidgetUsuarioAcessoPresentation? widgetAcessoConfigPresentation)
        {
            // A missing or unparsable body binds to null. The method throws rather than returning
            // a validation result, and each null-checked endpoint below does the same.
            if (widgetAcessoConfigPresentation == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            // Uses the page id from the request, not WIDGET_PAGE_ID, so this endpoint can serve
            // any widget page.
            List<WidgetUsuarioConfigDTO> widgetAcessoConfig = WidgetBusiness.GetWidgetUsuarioAcessoConfig(Usuario, widgetAcessoConfigPresentation.WidgetPageId);
            List<WidgetUsuarioConfigViewModel> widgetUsuarioConfigViewModelList = new List<WidgetUsuarioConfigViewModel>();

            // The count guard only skips the loop; an empty source still yields an empty JSON
            // array, never null.
            if (widgetAcessoConfig.Count > 0)
            {
                foreach (WidgetUsuarioConfigDTO config in widgetAcessoConfig)
                {
                    // Only the key, the description and the Exibir flag reach the client.
                    widgetUsuarioConfigViewModelList.Add(new WidgetUsuarioConfigViewModel()
                    {
                        PrimaryKey = config.PrimaryKey,
                        Descricao = config.Descricao,
                        Exibir = config.Exibir
                    });
                }
            }

            return Json(widgetUsuarioConfigViewModelList);
        }

        [HttpPost]
        public IHttpActionResult SaveWidgetUsuarioConfig([FromBody] List<WidgetUsuarioConfigViewModel>? widgetUsuarioConfigViewModelList)
        {
            if (widgetUsuarioConfigViewModelList == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            // Maps the posted rows back to DTOs one to one, in posted order; duplicate keys in the
            // body are passed through unchanged.
            List<WidgetUsuarioConfigDTO> widgetConfigDTOList = new List<WidgetUsuarioConfigDTO>();

            foreach (WidgetUsuarioConfigViewModel model in widgetUsuarioConfigViewModelList)
            {
                widgetConfigDTOList.Add(new WidgetUsuarioConfigDTO()
                {
                    PrimaryKey = model.PrimaryKey,
                    Descricao = model.Descricao,
                    Exibir = model.Exibir
                });
            }

            // Any failure inside the business call propagates, and the success response is built
            // only after the call returns.
            WidgetBusiness.SaveWidgetUsuarioAcessoConfig(widgetConfigDTOList);

            // Answers with a ResponseViewModel carrying "Sucesso", the same success shape the
            // other save endpoints use.
            return Json(new ResponseViewModel("Sucesso"));
        }

        [HttpPost]
        public IHttpActionResult SaveWidgetUsuarioPosition([FromBody] List<WidgetUsuarioPositionViewModel>? widgetUsuarioPositionViewModelList)
        {
            if (widgetUsuarioPositionViewModelList == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            // Each posted widget name, with its X and Y coordinates, becomes one DTO, and the
            // whole list is saved for the current user in one call.
            List<WidgetUsuarioPositionDTO> widgetConfigDTOList = new List<WidgetUsuarioPositionDTO>();
            foreach (WidgetUsuarioPositionViewModel model in widgetUsuarioPositionViewModelList)
            {
                widgetConfigDTOList.Add(new WidgetUsuarioPositionDTO()
                {
                    WidgetName = model.WidgetName,
                    PositionX = model.PositionX,
                    PositionY = model.PositionY
                });
            }

            WidgetBusiness.SaveWidgetUsuarioPosition(Usuario, widgetConfigDTOList);

            return Json(new ResponseViewModel("Sucesso"));
        }

        [HttpPost]
        public IHttpActionResult SaveResumoVendasConfig([FromBody] WidgetResumoVendasConfigViewModel widgetResumoVendasViewModel)
        {
            if (widgetResumoVendasViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            // This widget name is the key shared with GetResumoVendasConfig; both methods must use
            // the same text or the saved settings are not read back.
            string widgetName = "WidgetResumoVendas";

            // The whole view model is stored as a JSON string, so a property added to
            // WidgetResumoVendasConfigViewModel is persisted without changes here. Reading back
            // restores only QuantidadeDias.
            WidgetBusiness.SetWidgetConfig(Usuario, widgetName, Newtonsoft.Json.JsonConvert.SerializeObject(widgetResumoVendasViewModel));

            return Json(new ResponseViewModel("Sucesso"));
        }

        [HttpPost]
        public IHttpActionResult ReorganizarWidget()
        {
            // Hands the rearranging of the current user's widgets to the business layer; nothing
            // from the request is read.
            WidgetBusiness.ReorganizarWidget(Usuario);

            return Json(new ResponseViewModel("Sucesso"));
        }

        [HttpPost]
        public IHttpActionResult GetResumoVendasConfig()
        {
            string widgetName = "WidgetResumoVendas";

            // Reads back the JSON saved by SaveResumoVendasConfig as a DTO. When nothing is stored
            // the DTO is null, and the endpoint answers with a JSON null instead of an object.
            WidgetResumoVendasConfigDTO? widgetResumoVendasConfigDTO = WidgetBusiness.GetWidgetJsonConfig(Usuario, widgetName);

            WidgetResumoVendasConfigViewModel? widgetResumoVendasConfigViewModel = null;

            if (widgetResumoVendasConfigDTO != null)
            {
                // Only QuantidadeDias is copied; GetResumoVendas reads a value of the same name to
                // set its page size.
                widgetResumoVendasConfigViewModel = new WidgetResumoVendasConfigViewModel()
                {
                    QuantidadeDias = widgetResumoVendasConfigDTO.QuantidadeDias,
                };
            }

            return Json(widgetResumoVendasConfigViewModel);
        }

        #endregion Config

        #region Calendar

        [HttpPost]
        public IHttpActionResult HasAcessoAgenda([FromBody] WidgetCalendarPresentation? calendarPresentation)
        {
            if (calendarPresentation == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            WidgetCalendarDTO calendarDTO = new WidgetCalendarDTO()
            {
                DateTime = calendarPresentation.DateTime
            };

            // Asks the business layer for the agenda form to open for the posted date. A null
            // result falls through to the generic success response, so the client tells the two
            // outcomes apart by the shape of the JSON.
            FormUrlDTO? formUrlDTO = WidgetBusiness.GetFormAgendaUrl(Usuario, Empresa, calendarDTO);

            if (formUrlDTO != null)
            {
                // Builds tab data for the client. Id is "idClt" plus the menu id. Descricao
                // prefers DescricaoAba over Descricao, trims it and appends the id in brackets;
                // for example, DescricaoAba null, Descricao " Agenda " and id 12 give "Agenda
                // [12]".
                WidgetOpenFormViewModel openFormViewModel = new WidgetOpenFormViewModel()
                {
                    Id = string.Format("idClt{0}", formUrlDTO.MenuVO.Id),
                    Descricao = string.Format("{0} [{1}]", (formUrlDTO.MenuVO.DescricaoAba ?? formUrlDTO.MenuVO.Descricao).Trim(), formUrlDTO.MenuVO.Id),
                    Url = ControlUtils.ConfigureScriptAddTabOnTabPanelPrincipal(Request, formUrlDTO.MenuVO),
                    QueryString = formUrlDTO.QueryString
                };

                return Json(openFormViewModel);
            }

            return Json(new ResponseViewModel("Sucesso"));
        }

        [HttpPost]
        public IHttpActionResult GetAgendaCompromissos([FromBody] WidgetCalendarPresentation? calendarPresentation)
        {
            if (calendarPresentation == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            DateTime currentDateTime = calendarPresentation.DateTime;

            // The range covers the whole month that contains the posted date, from its first to
            // its last day as DateTimeUtils computes them, so any day of a month returns the same
            // result.
            DateTime dateFirstMonthDay = DateTimeUtils.GetMonthFirstDayDate(currentDateTime);
            DateTime dateLastMonthDay = DateTimeUtils.GetMonthLastDayDate(currentDateTime);

            // Only Id and DataInicio are fetched, and inactive compromissos are excluded. No
            // paging applies, so every matching row in the month is returned.
            AgendaCompromissoVO agendaCompromissoVO = new AgendaCompromissoVO();
            // The filter restricts by company and user, like GetListaAgendaCompromisso.
            var resultList = EntityUtils.GetAll(agendaCompromissoVO,
                                                ExpressionList.New(() => agendaCompromissoVO.Id, () => agendaCompromissoVO.DataInicio),
                                                DetachedCriteria.New(() => agendaCompromissoVO.Empresa.Id == Empresa.Id,
                                                                     () => agendaCompromissoVO.Usuario.Id == Usuario.Id,
                                                                     () => agendaCompromissoVO.DataInicio >= dateFirstMonthDay,
                                                                     () => agendaCompromissoVO.DataInicio <= dateLastMonthDay,
                                                                     () => agendaCompromissoVO.IsInativo == false));

            // An empty month answers with an empty JSON string rather than an empty array, so the
            // client must handle both shapes.
            if (resultList.Count < 1)
            {
                return Json("");
            }

            // One date is added per compromisso, so two on the same day produce two entries. The
            // list keeps the order GetAll returned, since no sort is requested.
            List<DateTime> resultListDate = new List<DateTime>();
            foreach (AgendaCompromissoVO model in resultList)
            {
                DateTime dataFormatada = ConvertibleUtils.ToDateTime(model.DataInicio);

                resultListDate.Add(dataFormatada);
            }

            return Json(resultListDate);
        }

        #endregion Calendar

        #region PageLoad

        [HttpPost]
        public IHttpActionResult GetClienteResumoDiario([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetClienteResumoDiarioVW();

            // Selects only Cliente and Quantidade, with paging and optional sorting taken from the
            // posted search model.
            IList<WidgetClienteResumoDiarioVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Cliente,
                                                                               () => entity.Quantidade));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetContasReceberResumo([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetContasReceberResumoVW();

            // Fetches the Vencidas, VenceHoje, Avencer and Total columns per Tipo for the current
            // company, paged by the posted search model.
            IList<WidgetContasReceberResumoVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Tipo,
                                                                               () => entity.Vencidas,
                                                                               () => entity.VenceHoje,
                                                                               () => entity.Avencer,
                                                                               () => entity.Total),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetContasReceberResumoAutorizacao([FromBody] WidgetContasReceberResumoAutorizacaoPresentation? widgetContasReceberResumoAutorizacaoPresentation)
        {
            // Tipo is read with a null-conditional operator, so a null body passes null to
            // GetWidgetMenu instead of throwing here; what that call does with null decides the
            // outcome.
            MenuVO? menuVO = ContasReceberRecebimentoBusiness.GetWidgetMenu(widgetContasReceberResumoAutorizacaoPresentation?.Tipo);

            // Menu não encontrado.
            if (menuVO == null)
            {
                return NotFound();
            }

            // Access is checked per menu for the current user, with the menu id converted to
            // double for the lookup.
            UsuarioAcessoMenuVO? usuarioAcessoMenuVO = UsuarioBusiness.GetUsuarioAcessoMenu(Usuario, ConvertibleUtils.ToDouble(menuVO.Id));

            // Usuário não possui acesso ao formulário.
            if (usuarioAcessoMenuVO == null)
            {
                return Unauthorized();
            }

            string scheme = Request.RequestUri.Scheme;
            string authority = Request.RequestUri.Authority;
            string pageUrl = ControlUtils.GetRelativeUrl(Request, menuVO.Page.Url) ?? string.Empty;
            string url = $"{scheme}://{authority}{pageUrl}";

            // Usuário possui acesso ao formulário.
            return Json(new WidgetContasReceberResumoAutorizacaoModel()
            {
                MenuId = ConvertibleUtils.ToInteger(menuVO.Id),
                PageId = ConvertibleUtils.ToInteger(menuVO.Page.Id),
                PageUrl = url,
                Descricao = menuVO.DescricaoAba ?? menuVO.Descricao,
            });
        }

        [HttpPost]
        public IHttpActionResult GetContasPagarResumo([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetContasPagarResumoVW();

            // Uses the same column set and company filter as the receivable summary, applied to
            // the payable view.
            IList<WidgetContasPagarResumoVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Tipo,
                                                                               () => entity.Vencidas,
                                                                               () => entity.VenceHoje,
                                                                               () => entity.Avencer,
                                                                               () => entity.Total),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetResumoRegistradora([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetResumoRegistradoraVW();

            // Lists the current company's registers with their dates and SaldoTotal, without
            // filtering on IsEncerrada. GetRegistradoraSaldoEspecie reads the same view but keeps
            // only registers that are not closed.
            IList<WidgetResumoRegistradoraVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.IsEncerrada,
                                                                               () => entity.CodRegistradora,
                                                                               () => entity.Descricao,
                                                                               () => entity.DataAbertura,
                                                                               () => entity.DataEncerramento,
                                                                               () => entity.SaldoTotal),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetResumoComanda([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetResumoComandaVW();

            // Selects Situacao, Quantidade, TotalConsumo and Media for the current company.
            IList<WidgetResumoComandaVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Situacao,
                                                                               () => entity.Quantidade,
                                                                               () => entity.TotalConsumo,
                                                                               () => entity.Media),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetEmbalagemProximosVencimentos([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetEmbalagemProximosVencimentosVW();

            // Returns code, description and DataVencimento per row for the current company. No
            // default order is passed, so rows are sorted only when the client sends a valid
            // OrderBy.
            IList<WidgetEmbalagemProximosVencimentosVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Codigo,
                                                                               () => entity.Descricao,
                                                                               () => entity.DataVencimento),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetVendasRecebimentosDiario([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var widgetVendasRecebimentosDiario = new WidgetVendasRecebimentosDiarioVW();

            // Fetches one row per Tipo, with amounts in the Dinheiro, Duplicata, Cheque and Cartao
            // columns plus ValorTotal, limited to the current company.
            IList<WidgetVendasRecebimentosDiarioVW> entities = this.SelectWrapper(widgetVendasRecebimentosDiario, dataTableSearchViewModel,
                                                            ExpressionList.New(() => widgetVendasRecebimentosDiario.Tipo,
                                                                               () => widgetVendasRecebimentosDiario.Dinheiro,
                                                                               () => widgetVendasRecebimentosDiario.Duplicata,
                                                                               () => widgetVendasRecebimentosDiario.Cheque,
                                                                               () => widgetVendasRecebimentosDiario.Cartao,
                                                                               () => widgetVendasRecebimentosDiario.ValorTotal),
                                                            DetachedCriteria.New(() => widgetVendasRecebimentosDiario.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetDocumentosRecebidos([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            // No null check precedes this call. SelectWrapper accepts a null search model, using
            // DEFAULT_PAGE_SIZE and no client sort.
            var widgetDocumentosRecebidos = new WidgetDocumentosRecebidosVW();

            IList<WidgetDocumentosRecebidosVW> entities = this.SelectWrapper(widgetDocumentosRecebidos, dataTableSearchViewModel,
                                                                             ExpressionList.New(() => widgetDocumentosRecebidos.Empresa,
                                                                                                () => widgetDocumentosRecebidos.Mes,
                                                                                                () => widgetDocumentosRecebidos.Ano,
                                                                                                () => widgetDocumentosRecebidos.Total),
                                                                             DetachedCriteria.New(() => widgetDocumentosRecebidos.Empresa == Empresa.Id));

            // Starts eleven months back from today, so the loop covers twelve consecutive months
            // ending with the current one. For example, when the current month is March, the
            // series runs from April of the previous year to March.
            DateTime dataAtual = DateTime.Now.Date.AddMonths(-11);

            List<WidgetDocumentosRecebidosViewModel> documentosRecebidos = new List<WidgetDocumentosRecebidosViewModel>();

            // The counter only fixes the number of iterations at twelve; the month itself advances
            // through dataAtual.
            for (int i = 12; i >= 1; i--)
            {
                // Each month is matched by month number, year and company. If several rows match,
                // only the first is used. A missing month yields a new empty view object, so the
                // series still has twelve entries.
                WidgetDocumentosRecebidosVW entity = entities.Where(x => x.Mes == dataAtual.Month)
                                                             .Where(x => x.Ano == dataAtual.Year)
                                                             .Where(x => x.Empresa == Empresa.Id)
                                                             .FirstOrDefault() ?? new WidgetDocumentosRecebidosVW();

                // Mes becomes the month name from DateTimeUtils. Ano keeps the two characters at
                // index 2 of the formatted year, so that string must have at least four
                // characters.
                WidgetDocumentosRecebidosViewModel documentosRecebidosViewModel = new WidgetDocumentosRecebidosViewModel()
                {
                    Mes = DateTimeUtils.GetMesExtenso(dataAtual.Month),
                    Ano = FormaterUtils.FormatInteger(dataAtual.Year).Substring(2, 2),
                    ValorTotal = entity.Total
                };

                documentosRecebidos.Add(documentosRecebidosViewModel);

                dataAtual = dataAtual.AddMonths(1);
            }

            return Json(documentosRecebidos);
        }

        [HttpPost]
        public IHttpActionResult GetUltimasVendas([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            var widgetUltimasVendas = new WidgetUltimasVendasVW();

            // Fetches monthly Valor rows for the current company; the rows are reshaped below into
            // the same twelve-month series as in GetDocumentosRecebidos.
            IList<WidgetUltimasVendasVW> entities = this.SelectWrapper(widgetUltimasVendas, dataTableSearchViewModel,
                                                                       ExpressionList.New(() => widgetUltimasVendas.Empresa,
                                                                                          () => widgetUltimasVendas.Mes,
                                                                                          () => widgetUltimasVendas.Ano,
                                                                                          () => widgetUltimasVendas.Valor),
                                                                       DetachedCriteria.New(() => widgetUltimasVendas.Empresa == Empresa.Id));

            // Uses the same window as GetDocumentosRecebidos: eleven months back through the
            // current month.
            DateTime dataAtual = DateTime.Now.Date.AddMonths(-11);

            List<WidgetUltimasVendasViewModel> ultimasVendas = new List<WidgetUltimasVendasViewModel>();

            for (int i = 12; i >= 1; i--)
            {
                // A missing month falls back to an empty view object, so its ValorTotal is
                // whatever Valor that object holds by default.
                WidgetUltimasVendasVW entity = entities.Where(x => x.Mes == dataAtual.Month)
                                                       .Where(x => x.Ano == dataAtual.Year)
                                                       .Where(x => x.Empresa == Empresa.Id)
                                                       .FirstOrDefault() ?? new WidgetUltimasVendasVW();

                WidgetUltimasVendasViewModel ultimasVendasViewModel = new WidgetUltimasVendasViewModel()
                {
                    Mes = DateTimeUtils.GetMesExtenso(dataAtual.Month),
                    Ano = FormaterUtils.FormatInteger(dataAtual.Year).Substring(2, 2),
                    ValorTotal = entity.Valor
                };

                ultimasVendas.Add(ultimasVendasViewModel);

                dataAtual = dataAtual.AddMonths(1);
            }

            return Json(ultimasVendas);
        }

        [HttpPost]
        public IHttpActionResult GetRecebimentoDia([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetRecebimentoDiaVW();

            // Fetches Tipo, Quantidade and Valor for the current company, paged by the search
            // model.
            IList<WidgetRecebimentoDiaVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Tipo,
                                                                               () => entity.Quantidade,
                                                                               () => entity.Valor),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetResumoVendas([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            // The configured QuantidadeDias replaces whatever PageSize the client posted, and 5 is
            // used when no config exists. With rows ordered by Data descending, a value of 7 on
            // the first page returns the seven most recent rows, unless a valid client OrderBy
            // replaces that order inside SelectWrapper.
            WidgetResumoVendasConfigDTO? config = WidgetBusiness.GetWidgetResumoVendasJsonConfig(Usuario);

            if (config != null)
            {
                dataTableSearchViewModel.PageSize = config.QuantidadeDias;
            }
            else
            {
                dataTableSearchViewModel.PageSize = 5;
            }

            var entity = new WidgetResumoVendasVW();

            IList<WidgetResumoVendasVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Data,
                                                                               () => entity.Valor),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id),
                                                            OrderByDesc.NewArray(() => entity.Data));

            return Json(entities);
        }

        [HttpPost]
        public IHttpActionResult GetListaAgendaCompromisso([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var agendaCompromisso = new AgendaCompromissoVO();

            // Returns upcoming compromissos of the current user and company. Inactive ones are
            // dropped, and DataInicio must fall on or after today's midnight by the server clock,
            // so compromissos that began earlier today still appear.
            IList<AgendaCompromissoVO> entities = this.SelectWrapper(agendaCompromisso, dataTableSearchViewModel,
                                                            ExpressionList.New(() => agendaCompromisso.DataInicio,
                                                                               () => agendaCompromisso.DataFinal,
                                                                               () => agendaCompromisso.Titulo,
                                                                               () => agendaCompromisso.Observacao),
                                                            DetachedCriteria.New(() => agendaCompromisso.Empresa.Id == Empresa.Id,
                                                                                 () => agendaCompromisso.Usuario.Id == Usuario.Id,
                                                                                 () => agendaCompromisso.IsInativo == false,
                                                                                 () => agendaCompromisso.DataInicio >= DateTime.Now.Date));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetRegistradoraSaldoEspecie([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetResumoRegistradoraVW();

            // Reads the same view as GetResumoRegistradora, but keeps only registers that are not
            // closed and selects IsPDV and SaldoEspecie instead of closing data and SaldoTotal.
            IList<WidgetResumoRegistradoraVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.IsPDV,
                                                                               () => entity.CodRegistradora,
                                                                               () => entity.Descricao,
                                                                               () => entity.DataAbertura,
                                                                               () => entity.SaldoEspecie),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id,
                                                                                 () => entity.IsEncerrada == false));

            var result = this.Json(entities);

            return result;
        }

        [HttpPost]
        public IHttpActionResult GetResumoSaldo([FromBody] DataTableSearchPresentation? dataTableSearchViewModel)
        {
            if (dataTableSearchViewModel == null)
            {
                throw new Exception("Parâmetros Nulos");
            }

            var entity = new WidgetResumoSaldoVW();

            // Fetches Descricao and Saldo per row for the current company.
            IList<WidgetResumoSaldoVW> entities = this.SelectWrapper(entity, dataTableSearchViewModel,
                                                            ExpressionList.New(() => entity.Descricao,
                                                                               () => entity.Saldo),
                                                            DetachedCriteria.New(() => entity.Empresa == Empresa.Id));

            var result = this.Json(entities);

            return result;
        }

        #endregion PageLoad

        #endregion Public Methods

        #region Search Methods

        /// <summary>
        /// Overload for queries without criteria or a default order; it forwards nulls for both to
        /// the full overload.
        /// </summary>
        public IList<T> SelectWrapper<T>(T entity, DataTableSearchPresentation? dataTableSearchViewModel, ICollection<System.Linq.Expressions.Expression<Func<Object>>> expressionList) where T : PelnoDexEntity
        {
            return this.SelectWrapper<T>(entity, dataTableSearchViewModel, expressionList, null, null);
        }

        /// <summary>
        /// Overload with criteria but no default order; the client's OrderBy can still add a sort.
        /// </summary>
        public IList<T> SelectWrapper<T>(T entity, DataTableSearchPresentation? dataTableSearchViewModel, ICollection<System.Linq.Expressions.Expression<Func<Object>>> expressionList, DetachedCriteria detachedCriteria) where T : PelnoDexEntity
        {
            return this.SelectWrapper<T>(entity, dataTableSearchViewModel, expressionList, detachedCriteria, null);
        }

        /// <summary>
        /// Runs a paged, optionally sorted GetAll over the given entity. A client sort applies only
        /// when OrderBy names a public instance property of the entity, as checked by
        /// IsEntityProperty. It then replaces any caller-supplied order, and it is descending only
        /// when Order is exactly "desc". The sort path joins the name of the type held by the
        /// entity's table attribute, the dialect's alias separator and the posted property name as
        /// sent. Paging treats Page as one-based: PageSize 50 and Page 3 give offset 100 and 50
        /// rows.
        /// </summary>
        public IList<T> SelectWrapper<T>(T entity, DataTableSearchPresentation? dataTableSearchViewModel, ICollection<System.Linq.Expressions.Expression<Func<Object>>> expressionList, DetachedCriteria detachedCriteria, OrderBy[] orderBy) where T : PelnoDexEntity
        {
            if (dataTableSearchViewModel != null && !string.IsNullOrEmpty(dataTableSearchViewModel.OrderBy) && IsEntityProperty(entity, dataTableSearchViewModel.OrderBy))
            {
                if (dataTableSearchViewModel.Order == "desc")
                {
                    // The cast to ManagedEntity throws InvalidCastException if the entity passed
                    // in does not derive from it.
                    orderBy = OrderByDesc.NewArray(((ManagedEntity)entity).TableAttribute.Type.Name + Dialect.Universal.InternalAliasSeparator + dataTableSearchViewModel.OrderBy);
                }
                else
                {
                    orderBy = OrderBy.NewArray(((ManagedEntity)entity).TableAttribute.Type.Name + Dialect.Universal.InternalAliasSeparator + dataTableSearchViewModel.OrderBy);
                }
            }

            // PageSize falls back to DEFAULT_PAGE_SIZE when either the model or its PageSize is
            // null.
            int pageSize = ConvertibleUtils.ToInteger(dataTableSearchViewModel?.PageSize ?? DEFAULT_PAGE_SIZE);
            // Page is converted and shifted to zero-based, so page 1 means offset 0.
            int page = ConvertibleUtils.ToInteger(dataTableSearchViewModel?.Page) - 1;

            // The offset is pageSize times the zero-based page, and pageSize is also the row
            // limit.
            return EntityUtils.GetAll(entity,
                                      expressionList,
                                      detachedCriteria,
                                      orderBy,
                                      pageSize * page,
                                      pageSize);
        }

        /// <summary>
        /// Matches a public instance property by name, ignoring case, so "saldo" is accepted for
        /// Saldo. The sort path in SelectWrapper still uses the client's spelling, not the
        /// property's.
        /// </summary>
        private static bool IsEntityProperty(object entity, string propertyName)
        {
            return entity.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null;
        }

        #endregion Search Methods
    }
}
