/*
 * Builds the JavaScript and query-string URLs that open, reload and close cadastro tabs and grid
 * panels, and either returns the text or sends it to the browser through Ext.Net or ControlUtils.
 * MenuOperacaoPessoaFisicaJuridica chains the rest: it picks the fisica or juridica URL and
 * entity, builds the URL with GetCadastroUrl, and then opens or scripts the tab through
 * SetCadastroOperacao.
 */
using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Liberacao.Model;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Serialization;

namespace PelnoDex.Web.Gui.Controls
{
    public static class CadastroUtils
    {

        /// <summary>
        /// The id is written as a JavaScript expression, not as a string. For example, "g1" with
        /// parent true gives "reloadGridPanel(parent.g1);", which names a variable in the parent
        /// window.
        /// </summary>
        public static string GetReloadGridPanelScript(Page pagina, string gridPanelId, bool parent = true)
        {
            gridPanelId = string.Format("{0}{1}", parent ? "parent." : "", gridPanelId);
            return string.Format("reloadGridPanel({0});", gridPanelId);
        }

        public static string GetCloseTabPanelScript(Page pagina, string tabPanelId, bool parent = true)
        {
            tabPanelId = string.Format("{0}{1}", parent ? "parent." : "", tabPanelId);
            return string.Format("closeTab({0});", tabPanelId);
        }

        public static string ReloadGridPanel(Page pagina, string gridPanelId, bool parent = true)
        {
            var script = GetReloadGridPanelScript(pagina, gridPanelId, parent);
            Ext.Net.ExtNet.Call(script, "");
            return script;
        }

        /// <summary>
        /// Despite its name, this sends the close script through ControlUtils.Call and also returns
        /// the text.
        /// </summary>
        public static string CloseTabPanelScript(Page pagina, string tabPanelId, bool parent = true)
        {
            var script = GetCloseTabPanelScript(pagina, tabPanelId, parent);
            ControlUtils.Call(script);
            return script;
        }

        /// <summary>
        /// Only the first two letters count, in any case. "Editar" gives Editar, "EXcluir" gives
        /// Excluir, "de..." gives Detalhar, and any other prefix gives Incluir. text needs at least
        /// two characters, or Substring throws.
        /// </summary>
        public static OperacaoTipoEnum GetOperacao(string text)
        {
            var operacao = OperacaoTipoEnum.Incluir;
            text = text.Substring(0, 2).ToLower();
            if (text.Equals("ex")) operacao = OperacaoTipoEnum.Excluir;
            else if (text.Equals("ed")) operacao = OperacaoTipoEnum.Editar;
            else if (text.Equals("de")) operacao = OperacaoTipoEnum.Detalhar;
            return operacao;
        }

        /// <summary>
        /// Here the id is quoted, as in "reloadGridPanelById('g1');", whereas
        /// GetReloadGridPanelScript passes it as a variable.
        /// </summary>
        public static string GetReloadGridPanelScriptById(string gridPanelId)
        {
            return string.Format("reloadGridPanelById('{0}');", gridPanelId);
        }

        public static void ReloadGridPanelById(string gridPanelId)
        {
            Ext.Net.ExtNet.Call(GetReloadGridPanelScriptById(gridPanelId), "");
        }

        /// <summary>
        /// The url is made absolute from the request's scheme and authority plus ResolveUrl.
        /// tabPanelId fills both the target panel and the TabId query value, while tabId only forms
        /// the 'idClt' tab id. For example, menuId 12, title " Clientes ", tabPanelId "tp" and
        /// tabId "7" give addTab('tp', 'idClt7', 'Clientes [12]',
        /// '&lt;url&gt;?MenuId=12&amp;TabId=tp', true).
        /// </summary>
        public static string ConfigureScriptAddTabOnTabPanelPrincipal(string url, string title, int menuId, Page page, string tabPanelId, string tabId)
        {
            string script = "";
            url = string.Format("{0}://{1}{2}", page.Request.Url.Scheme, page.Request.Url.Authority, page.ResolveUrl(url));
            script += string.Format("addTab('{3}', 'idClt{4}', '{1} [{0}]', '{2}?MenuId={0}&TabId={3}', true);", menuId, title.Trim(), url, tabPanelId, tabId);
            return script;
        }

        /// <summary>
        /// The operation travels as its integer value, and fatherPageId as a formatted integer.
        /// </summary>
        public static string GetCadastroUrl(string url, string entityFullName, string entityKeyValues, OperacaoTipoEnum operacao, string gridPanelId, string tabPanelId, int fatherPageId)
        {
            var queryString = QueryStringArray.New(
                QueryString.New("EntityFullName", entityFullName),
                QueryString.New("EntityKeyValues", entityKeyValues),
                QueryString.New("Operacao", FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(operacao))),
                QueryString.New("GridPanel", gridPanelId),
                QueryString.New("TabPanel", tabPanelId),
                QueryString.New("FatherPageId", FormaterUtils.FormatInteger(fatherPageId))
            );
            return queryString.Url(url);
        }

        /// <summary>
        /// For Editar and Detalhar, values must be non-empty. Its '|' characters become ':' and the
        /// last character is dropped, so "12|3|" gives the title "Edição - 12:3" and the tab id
        /// "tabCadOperacao_N_12:3", where N is the enum's integer value. Each record therefore gets
        /// its own tab, while Incluir reuses "tabCadOperacao_N". Other operations get an empty
        /// title and an id ending in "_".
        /// </summary>
        public static string SetCadastroOperacao(string tabId, Page page, string url, OperacaoTipoEnum operacaoTipoEnum, string values, bool isScript = false)
        {
            string text;
            var tabCadId = "tabCadOperacao_" + (int)operacaoTipoEnum;
            string formattedEntity = null;
            if (operacaoTipoEnum.Equals(OperacaoTipoEnum.Editar) || operacaoTipoEnum.Equals(OperacaoTipoEnum.Detalhar))
            {
                formattedEntity = values.Replace('|', ':');
                formattedEntity = formattedEntity.Substring(0, formattedEntity.Length - 1);
            }

            switch (operacaoTipoEnum)
            {
                case OperacaoTipoEnum.Incluir:
                    text = "Inclusão";
                    break;

                case OperacaoTipoEnum.Editar:
                    text = String.Format("Edição - {0}", formattedEntity);
                    break;

                case OperacaoTipoEnum.Detalhar:
                    text = String.Format("Detalhe - {0}", formattedEntity);
                    break;

                default:
                    text = "";
                    break;
            }
            if (!operacaoTipoEnum.Equals(OperacaoTipoEnum.Incluir))
            {
                tabCadId += "_" + formattedEntity;
            }
            // With isScript true, the script is returned for the caller to emit; with false, the
            // tab is shown now and null is returned.
            if(isScript)
            {
                return ControlUtils.ShowTabCadOperacaoScript(tabId, tabCadId, text, page, url);
            }
            else
            {
                ControlUtils.ShowTabCadOperacao(tabId, tabCadId, text, page, url);
                return null;
            }
            
        }

        /// <summary>
        /// Uses the namespace of the method's reflected type, not its class name. For example, a
        /// method Salvar on a type in namespace App.Ui gives "App.Ui.Salvar();".
        /// </summary>
        public static string DirectMethodCallString(Action action)
        {
            return string.Format("{0}.{1}();", action.Method.ReflectedType.Namespace, action.Method.Name);
        }


        /// <summary>
        /// Editar and Detalhar take the key and person type from args.Entity and args.Pessoa.
        /// Incluir takes the type from args.TipoPessoa and sends no key. "J" picks the juridica URL
        /// and entity; anything else, null included, picks the fisica ones. args.Page must be a
        /// WPGenerica, because its PageId becomes FatherPageId.
        /// </summary>
        public static string MenuOperacaoPessoaFisicaJuridica(OperacaoPessoaFisicaJuridicaArgs args, bool isScript = false)
        {
            string url;
            string entityFullname;
            
            string url2 = null;
            string keys = null;

            string tipoPessoa = null;

            #region "Obtendo Entidade através de chaves"
            

            if (args.OperacaoTipo == OperacaoTipoEnum.Editar || args.OperacaoTipo == OperacaoTipoEnum.Detalhar)
            {
                keys = args.Entity.PrimaryKey;
                tipoPessoa = args.Pessoa.TipoPessoa;

            }
            else if (args.OperacaoTipo == OperacaoTipoEnum.Incluir)
            {
                tipoPessoa = args.TipoPessoa;
            }
            #endregion
            
            if (tipoPessoa == "J")
            {
                url = args.UrlJuridica;
                entityFullname = args.EntityJuridica.GetType().FullName;
            }

            else
            {
                url = args.UrlFisica;
                entityFullname = args.EntityFisica.GetType().FullName;
            }
            #region "Abertura de cadastro pelo menu"

            if (args.OperacaoTipo == OperacaoTipoEnum.Editar || args.OperacaoTipo == OperacaoTipoEnum.Detalhar)
            {
                // The entity name and key are encrypted for the URL, while the plain key later
                // forms the tab title.
                url2 = GetCadastroUrl(url, entityFullname.Encrypt(), keys.Encrypt(), args.OperacaoTipo, args.GridPanelId, args.TabPanelId, ((Web.Pages.WPGenerica)args.Page).PageId);
            }
            else if (args.OperacaoTipo == OperacaoTipoEnum.Incluir)
            {
                url2 = GetCadastroUrl(url, entityFullname.Encrypt(), "", args.OperacaoTipo, args.GridPanelId, args.TabPanelId, ((Web.Pages.WPGenerica)args.Page).PageId);
            }

            #endregion

            return SetCadastroOperacao(args.TabPanelId, args.Page, url2, args.OperacaoTipo, keys, isScript);
            
        }
    }
}
