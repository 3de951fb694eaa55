/*
 * Answers a search by finding the menu functions and reports a user may open whose description
 * contains, or whose id begins with, the typed text. It returns JavaScript that adds up to twenty
 * of them as items to a client-side menu. The query string supplies the company, user, tab panel,
 * search text and target menu. A criteria filter loads matching view rows, menu rows are checked
 * against the company's menus in Repository, and each kept row becomes a destroy-then-add script
 * fragment. Any failure ends the request without writing output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Util.Sistema
{
    public class FuncaoHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            // The empty catch below swallows every exception, including a company with no entry in
            // MenusPorEmpresa, so the client gets no output instead of an error.
            try
            {
                #region Consistência

                // A zero company id ends the request with nothing written, and the user id check
                // below does the same.
                double empresaId = ConvertibleUtils.ToDouble(context.Request.QueryString["empresaId"]);
                if (empresaId == 0)
                {
                    return;
                }

                double usuarioId = ConvertibleUtils.ToDouble(context.Request.QueryString["usuarioId"]);
                if (usuarioId == 0)
                {
                    return;
                }

                string tbId = context.Request.QueryString["tbId"];
                string value = context.Request.QueryString["value"];
                string menuFuncao = context.Request.QueryString["menuFuncao"];

                #endregion  

                var empresa = new EmpresaVO { Id = empresaId };

                var funcaoRelatorioMenu = new FuncaoRelatorioMenuVW();

                var filter = new DetachedCriteria
                {
                    Disjunction = Restrictions.Disjunction(),
                    Conjunction = Restrictions.Conjunction()
                };

                // The flag joins the disjunction with the conjunction, so a row must match one of
                // the four alternatives and also belong to the user added below. Each alternative
                // pairs a text test with a menu page or a report path being present. For example,
                // value "12" matches id 125 and also the description "Lote 12".
                filter.IsAndBetweenJunctions = true;

                ((Junction)filter.Disjunction).Add(
                ((Junction)Restrictions.Conjunction()).Add(() => funcaoRelatorioMenu.Descricao.IsLike(string.Format("%{0}%", value)), () => funcaoRelatorioMenu.Menu.Page != null),
                ((Junction)Restrictions.Conjunction()).Add(() => funcaoRelatorioMenu.Descricao.IsLike(string.Format("%{0}%", value)), () => funcaoRelatorioMenu.Relatorio.Path != null),
                ((Junction)Restrictions.Conjunction()).Add(() => funcaoRelatorioMenu.Id.IsLike(string.Format("{0}%", value)), () => funcaoRelatorioMenu.Menu.Page != null),
                ((Junction)Restrictions.Conjunction()).Add(() => funcaoRelatorioMenu.Id.IsLike(string.Format("{0}%", value)), () => funcaoRelatorioMenu.Relatorio.Path != null));

                filter.Add(() => funcaoRelatorioMenu.Usuario.Id == usuarioId);

                // Only the listed columns are loaded, and either Menu or Relatorio may be null
                // depending on what the row refers to.
                IList<FuncaoRelatorioMenuVW> func = funcaoRelatorioMenu.GetAll<FuncaoRelatorioMenuVW>(
                    ExpressionList.New(() => funcaoRelatorioMenu.Menu.Id,
                    () => funcaoRelatorioMenu.Menu.Descricao,
                    () => funcaoRelatorioMenu.Menu.DescricaoAba,
                    () => funcaoRelatorioMenu.Menu.QueryString,
                    () => funcaoRelatorioMenu.Menu.Page.Id,
                    () => funcaoRelatorioMenu.Menu.Page.Url,
                    () => funcaoRelatorioMenu.Menu.Page.TituloAba,
                    () => funcaoRelatorioMenu.Menu.Page.TituloPage,
                    () => funcaoRelatorioMenu.Relatorio.Id,
                    () => funcaoRelatorioMenu.Relatorio.Titulo), filter);

                if (func.Count == 0)
                {
                    return;
                }

                StringBuilder outputHtml = new StringBuilder();

                // The finally block counts every visited row, including menu rows skipped by
                // continue. So at most twenty rows are examined, and fewer than twenty items may
                // be written.
                int qtd = 0;
                foreach (FuncaoRelatorioMenuVW item in func)
                {
                    try
                    {
                        if (qtd >= 20)
                            break;

                        if (item.Menu != null)
                        {
                            double menuId = ConvertibleUtils.ToDouble(item.Menu.Id);

                            // Menus missing from the company's menu set in Repository are skipped,
                            // which keeps items the company does not have off the list.
                            if (!Repository.MenusPorEmpresa[empresa.PrimaryKey].ContainsKey(menuId))
                            {
                                continue;
                            }
                        }

                        if (item.Menu != null)
                        {
                            // Any component with the same id is destroyed first, so repeating a
                            // search does not leave duplicate ids. Doubled braces are literal
                            // braces. The text is JavaScript-encoded, so menu 12 "Vendas" shows
                            // "12 - Vendas".
                            outputHtml.AppendFormat(@"
                            Ext.net.ResourceMgr.destroyCmp('{0}');

                            {3}.addAndDoLayout({{
                                id: '{0}',
                                handler: {2},
                                text: '{1}'
                            }});", "MenuItem" + item.Menu.Id.ToString(), HttpUtility.JavaScriptStringEncode(string.Format("{0:0} - {1}", item.Menu.Id, item.Menu.Descricao.Trim())), new JFunction(ControlUtils.ConfigureScriptAddTabByIdOnTabPanelPrincipal(context.Request, item.Menu, tbId)).ToScript(), menuFuncao);
                        }
                        else if (item.Relatorio != null)
                        {
                            // Reports use the "R" prefix in the id, the text and the tab key, so
                            // report 7 "Estoque" shows "R7 - Estoque" and opens
                            // FrmLoadReport.aspx?ReportId=7.
                            outputHtml.AppendFormat(@"
                            Ext.net.ResourceMgr.destroyCmp('{0}');

                            {3}.addAndDoLayout({{
                                id: '{0}',
                                handler: {2},
                                text: '{1}'
                            }});", "MenuFavoritoRelatorio" + item.Relatorio.Id.ToString(), HttpUtility.JavaScriptStringEncode(string.Format("R{0:0} - {1}", item.Relatorio.Id, item.Relatorio.Titulo.Trim())), new JFunction(ControlUtils.ConfigureScriptAddTabRelatorio(context.Request, "R" + item.Relatorio.Id.ToString(), item.Relatorio.Titulo, string.Format("~/{0}/FrmLoadReport.aspx?ReportId={1}", "Relatorios", item.Relatorio.Id), tbId)).ToScript(), menuFuncao);
                        }
                    }
                    finally
                    {
                        qtd++;
                    }
                }

                HttpResponse response = context.Response;
                // The script fragments are sent as plain text in one write after the loop.
                response.ContentType = "text/plain";
                response.Write(outputHtml);
            }
            catch { }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
