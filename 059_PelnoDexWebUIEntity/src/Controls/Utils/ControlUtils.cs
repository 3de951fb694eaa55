/*
 * Server-side helpers for an Ext.NET WebForms UI, in three groups. Most methods build JavaScript
 * calls as strings (showWindow, addTab, addBulkGrid and others) and either return them or queue
 * them on the current Ext.NET response through Call. A second group walks a control tree
 * recursively and dispatches on the exact runtime type of each field control to set labels,
 * disable, focus, clear, check required fields, and copy values between form controls and an
 * entity through each control's DataColumn property. A third group turns column metadata and saved
 * grid settings into grid columns and JSON reader fields, and serializes entities into row JSON.
 */
namespace PelnoDex.Web.UI.Entity.Controls.Utils
{
    #region Imports
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;

    using Veltatec.Data.Framework.Manager;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using Veltatec.Domain.Contracts.Contracts;
    using Veltatec.Serialization.Serializable;
    using Veltatec.Serialization.Serializers;

    using Ext.Net;

    using Newtonsoft.Json;
    
    using PelnoDex.Common.Info;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Converters;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Utils;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Validation;
    using System.Net.Http;
    using Veltatec.Base.Enums;
    using PelnoDex.Web.UI.Utils;
    #endregion

    /// <summary>
    /// Holds no fields of its own. Every method either returns a value or acts on the Ext.NET
    /// ResourceManager and request of the current HTTP request, so these helpers only work while
    /// such a request is being processed.
    /// </summary>
    public static class ControlUtils
    {
        /// <summary>
        /// Nearly every method that queues script ends up here. The trailing newline keeps scripts
        /// queued one after another in the same request on separate lines, so a script that lacks a
        /// closing semicolon does not run into the next one.
        /// </summary>
        public static void Call(string script)
        {
            ExtNet.AddScript(script + "\n");
        }

        public static void CallOnReadyEnd(string script)
        {
            // The on-ready key is the bag's current count plus a fixed offset. With three entries
            // already in the bag the key is 1073741826, and the next call from here gets
            // 1073741827 because the count has grown by one. A semicolon is appended so that
            // adjacent scripts stay separate statements.
            ExtNet.ResourceManager.ScriptOnReadyBag.Add(ExtNet.ResourceManager.ScriptOnReadyBag.Count + 1073741823, script + ";");
        }

        /// <summary>
        /// Extension form of Call, so that a script string can queue itself, as in
        /// "doLayout();".CallJavascript(). It behaves exactly like Call, including the added
        /// newline.
        /// </summary>
        public static void CallJavascript(this string script)
        {
            Call(script);
        }

        public static void RegisterStartupScript(string key, string script)
        {
            // Unlike Call, the script is not appended to the response scripts. It is registered as
            // a client script block under the given key through the ResourceManager.
            ExtNet.ResourceManager.RegisterClientScriptBlock(key, script);
        }

        public static void ShowMessageBox(string mensagem, string parent = null)
        {
            // With parent set, the alert runs on that frame expression. For example, parent
            // "parent" gives "parent.window.alert('...')". MessageBoxScript builds the text.
            string strScript = MessageBoxScript(mensagem, parent);
            ExtNet.AddScript(strScript);
        }

        public static void ShowMessageBox(this Exception ex)
        {
            // Only ex.Message reaches the alert. The exception type, inner exceptions and stack
            // trace are not shown.
            string strScript = MessageBoxScript(ex.Message, null);
            ExtNet.AddScript(strScript);
        }

        public static void ShowApplicationError(string mensagem)
        {
            // Produces the same window.alert script as ShowMessageBox without a parent. The two
            // names lead to identical client behaviour.
            string strScript = MessageBoxScript(mensagem);
            ExtNet.AddScript(strScript);
        }

        public static void ShowApplicationError(this Exception ex)
        {
            string strScript = MessageBoxScript(ex.Message);
            ExtNet.AddScript(strScript);
        }

        public static void ShowApplicationError(IEnumerable<string> messageList)
        {
            // StringUtils.NewLine(2) is appended after every message, the last one included.
            // TrimEnd('\n') then strips trailing '\n' characters from the end of the joined text.
            // An empty list produces an alert with empty text.
            StringBuilder strBldgMensagem = new StringBuilder();

            foreach (var mensagem in messageList)
            {
                strBldgMensagem.AppendFormat("{0}{1}", mensagem, StringUtils.NewLine(2));
            }
            
            var strMensagem = strBldgMensagem.ToString().TrimEnd('\n');

            string strScript = MessageBoxScript(strMensagem);
            ExtNet.AddScript(strScript);
        }

        public static string MessageBoxScript(string mensagem, string parent = null)
        {
            // sufix is "." only when parent is non-empty, which places the dot between the frame
            // expression and window. Parent "parent" yields "parent.window.alert('x');". A null or
            // empty parent yields "window.alert('x');", because string.Format renders null as
            // empty. Only the message goes through EscapeString before it is placed between single
            // quotes; parent is inserted as given.
            string sufix = StringUtils.IsEmpty(parent) ? "" : ".";
            return string.Format("{0}{1}window.alert('{2}');", parent, sufix, mensagem.EscapeString());
        }

        /// <summary>
        /// Fecha o tab do painel principal
        /// </summary>
        public static string GetCloseTabPanelScript(string tabPanelPrincipalClientId)
        {
            // The client id is appended to "parent.", so the script looks for the tab panel as a
            // global in the parent frame. For example, "tabPrincipal" gives
            // "closeTab(parent.tabPrincipal);".
            return string.Format("closeTab(parent.{0});", tabPanelPrincipalClientId);
        }

        public static void CloseWindow()
        {
            // Queues the destroy script with no frame prefix, "parentAutoLoadControl.destroy();",
            // which acts on the parentAutoLoadControl of the window that runs the response.
            ExtNet.AddScript(GetDestroyParentControl());
        }

        public static string GetDestroyParentControl(string parent = "")
        {
            // GetDestroyParentControl, GetCloseParentControl and GetHideParentControl share the
            // same prefix rule and differ only in the method they call on parentAutoLoadControl.
            // An empty parent gives the bare name; "parent" gives
            // "parent.parentAutoLoadControl.destroy();".
            string sufix = StringUtils.IsEmpty(parent) ? "" : ".";
            return string.Format("{0}{1}parentAutoLoadControl.destroy();", parent, sufix);
        }

        public static string GetCloseParentControl(string parent = "")
        {
            string sufix = StringUtils.IsEmpty(parent) ? "" : ".";
            // Same prefix rule as GetDestroyParentControl, calling close() instead of destroy().
            return string.Format("{0}{1}parentAutoLoadControl.close();", parent, sufix);
        }

        public static string GetHideParentControl(string parent = "")
        {
            string sufix = StringUtils.IsEmpty(parent) ? "" : ".";
            // Same prefix rule again, calling hide().
            return string.Format("{0}{1}parentAutoLoadControl.hide();", parent, sufix);
        }

        public static string GetParentButtonClick(string id)
        {
            // Clicks the DOM element behind an Ext button that lives in the parent frame. For
            // example, id "btnSalvar" gives "parent.btnSalvar.btnEl.dom.click();".
            return string.Format("parent.{0}.btnEl.dom.click();", id);
        }

        public static string GetHideWindowScript(string windowClientId)
        {
            return string.Format("{0}.hide();", windowClientId); 
        }

        public static string GetSubmitButtonScript(string buttonID)
        {
            // The id is quoted and looked up with getElementById, so it must be the id that is
            // rendered in the HTML, not a server-side ID.
            return string.Format("document.getElementById('{0}').click();", buttonID);
        }

        public static string PrintReport(Page page, string webForm)
        {
            // The absolute URL is scheme, "://", the authority (host, plus port when it is not the
            // default), and the path from page.ResolveUrl. For example, "~/Rel.aspx" in an
            // application at "/app" gives "/app/Rel.aspx" after the authority. Several methods
            // below repeat this same concatenation.
            return page.Request.Url.Scheme + "://" + page.Request.Url.Authority +
                        page.ResolveUrl(webForm);
        }

        public static void ShowTabCadOperacao(string tabPanelId, string id, string title, Page page, string webForm, bool closeable = true)
        {
            string url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority +
                         page.ResolveUrl(webForm);
            // The argument tail is built first and then prefixed with "addTab(tabPanelId, ",
            // giving addTab(tabP, 'id', 'title', 'url', true);. tabPanelId is unquoted, so the
            // client reads it as a script expression. closeable is lower-cased because
            // bool.ToString gives "True" or "False".
            var scriptCode = string.Format("'{0}', '{1}', '{2}', {3});", id, title, url, closeable.ToString().ToLower());
            scriptCode = string.Format("addTab({0}, ", tabPanelId) + scriptCode;
            ControlUtils.Call(scriptCode);
        }

        public static string ShowTabCadOperacaoScript(string tabPanelId, string id, string title, Page page, string webForm, bool closeable = true)
        {
            string url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority +
                         page.ResolveUrl(webForm);
            var scriptCode = string.Format("'{0}', '{1}', '{2}', {3});", id, title, url, closeable.ToString().ToLower());
            // Builds the same script as ShowTabCadOperacao but returns it instead of queuing it.
            // The two must be kept in step.
            return string.Format("addTab({0}, ", tabPanelId) + scriptCode;
        }

        public static void AddDirectEventWithLoading(this ComponentDirectEvent componentDirectEvent, Component component, ComponentDirectEvent.DirectEventHandler directEventHandler)
        {
            // Appends to the event rather than replacing it, so any handlers and Before/Success
            // text already set are kept. Before gets "blockScreen(); " plus the disable script for
            // the component. Success gets the enable script followed by the unblock script.
            componentDirectEvent.Event += directEventHandler;
            componentDirectEvent.Before += "blockScreen(); " + ExtHelper.Disable(component);
            componentDirectEvent.Success += ExtHelper.Enable(component) + " " + ExtHelper.UnblockScreen();
        }

        public static string GetWindowConsultaMaximized(Page page, string title, string webForm, int width, int height, string inputSearchResult, string inputSearchResultDescription)
        {
            string url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority +
                         page.ResolveUrl(webForm);
            // title and url are quoted, width and height are written as numbers, and
            // inputSearchResult is written unquoted, so the client receives it as a script
            // expression.
            return string.Format("showWindowConsultaMaximized('{0}', '{1}', {2}, {3}, {4});", title, url, width, height, inputSearchResult);
        }

        public static string GetServerURL()
        {
            // Returns scheme and authority with no path and no trailing slash. It reads
            // HttpContext.Current, so it throws a NullReferenceException outside a request.
            return HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority;
        }

        public static string GetBaseURL()
        {
            // Uri.Segments keeps each segment's trailing slash. For path "/app/page.aspx" the
            // segments are "/", "app/" and "page.aspx", so the result ends in "/app/". A request
            // to the bare root has a single segment, and Segments[1] then throws
            // IndexOutOfRangeException.
            return ControlUtils.GetServerURL() + HttpContext.Current.Request.Url.Segments[0] + HttpContext.Current.Request.Url.Segments[1];
        }

        public static void ShowWindow(Page page, string id, string title, string webForm, int width, int height)
        {
            // Replace removes every "parent." occurrence, not just a leading one. For example,
            // "parent.winCad" becomes "winCad", because GetWindow writes the id as a quoted
            // string.
            if (id.Contains("parent."))
            {
                id = id.Replace("parent.","");
            }
            // A call with exactly these six arguments binds to this overload and not to the one
            // with optional parameters: C# prefers the candidate that needs no default values
            // filled in. The window opens non-maximized.
            Call(GetWindow(page, id, title, webForm, width, height, false));
        }

        public static void ShowWindow(Page page, string id, string title, string webForm, int width, int height, bool isMaximized = false, bool isResolved = false, string tabId = null, bool isParent = false)
        {
            if (id.Contains("parent."))
            {
                id = id.Replace("parent.","");
            }
            // Forwards every option to GetWindow after stripping "parent." from the id. Leaving
            // tabId null makes GetWindow use "top".
            Call(GetWindow(page, id, title, webForm, width, height, isMaximized, isResolved, tabId, isParent));
        }

        public static void ShowWindowImpressao(Page page, string id, string title, string webForm, int width, int height, bool isMaximized = false, bool isResolved = false)
        {
            if (id.Contains("parent."))
            {
                id = id.Replace("parent.","");
            }
            // Same id stripping as ShowWindow, then queues the showWindowImpressao script.
            Call(GetWindowImpressao(page, id, title, webForm, width, height, isMaximized, isResolved));
        }

        public static void AddBlockEvent(ComponentDirectEvent directEvent)
        {
            // Before is appended to, while the unblock script is put in front of the existing
            // Complete text, so unblocking runs before any Complete script that was already set.
            directEvent.Before += ExtHelper.BlockScreen();
            directEvent.Complete = ExtHelper.UnblockScreen() + directEvent.Complete;
        }

        public static string GetWindow(Page page, string id, string title, string webForm, int width, int height, bool isMaximized, 
                                       bool isResolved = false, string tabId = null, bool isParent = false)
        {
            string url;
            // With isResolved true, webForm is used verbatim and must already be a full URL.
            // Otherwise it is resolved against the page and prefixed with the request's scheme and
            // authority.
            if (isResolved)
            {
                url = webForm;
            }
            else
            {
                url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority + page.ResolveUrl(webForm);
            }
            
            if (tabId == null)
            {
                // tabId is written unquoted into the script, so the default "top" reaches the
                // client as the expression top, not as a string.
                tabId = "top";
            }

            // Sample output: showWindow('win', 'Title', 'url', 800, 600, false, top, false);. The
            // id, title and url are quoted, width and height are written as numbers, and both
            // booleans are lower-cased for JavaScript.
            return string.Format("showWindow('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, {7});", id, title, url, width, height, isMaximized.ToString().ToLower(), tabId, isParent.ToString().ToLower());
        }

        /// <summary>
        /// Uses the same URL and tabId rules as GetWindow, and adds widgetId as a quoted ninth
        /// argument to showWindowWidgetConfig.
        /// </summary>
        public static string GetWindowWidgetConfig(Page page, string id, string title, string webForm, int width, int height, string widgetId, bool isMaximized = false,
                                                   bool isResolved = false, string tabId = null, bool isParent = false)
        {
            string url;
            if (isResolved)
            {
                url = webForm;
            }
            else
            {
                url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority + page.ResolveUrl(webForm);
            }

            if (tabId == null)
            {
                tabId = "top";
            }
            
            return string.Format("showWindowWidgetConfig('{0}', '{1}', '{2}', {3}, {4}, {5}, {6}, {7}, '{8}');", id, title, url, width, height, isMaximized.ToString().ToLower(), tabId, isParent.ToString().ToLower(), widgetId);
        }

        /// <summary>
        /// Uses the same URL resolution as GetWindow but takes no tab or parent options, so
        /// showWindowImpressao receives six arguments.
        /// </summary>
        public static string GetWindowImpressao(Page page, string id, string title, string webForm, int width, int height, bool isMaximized,
                                                bool isResolved = false)
        {
            string url;
            if (isResolved)
            {
                url = webForm;
            }
            else
            {
                url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority + page.ResolveUrl(webForm);
            }

            return string.Format("showWindowImpressao('{0}', '{1}', '{2}', {3}, {4}, {5});", id, title, url, width, height, isMaximized.ToString().ToLower());
        }

        public static void ShowWindowConsultaMaximized(Page page, string title, string webForm, int width, int height, string inputSearchResult, string inputSearchResultDescription)
        {
            Call(GetWindowConsultaMaximized(page, title, webForm, width, height, inputSearchResult, inputSearchResultDescription));
        }

        public static void AddToolTip(Page page, GridPanel grid, string function)
        {
            // The tooltip is added to page.Controls only on the first load of the page. Postbacks
            // add nothing here.
            if (!page.IsPostBack)
            {
                // Target holds "={gridClientId.getView().mainBody}". The doubled braces in the
                // format string produce literal braces. Delegate limits the tip to elements with
                // class x-grid3-cell, DismissDelay is 30000 ms, and the script function named by
                // function runs on Show.
                var rowTip = new ToolTip
                {
                    ID = "RowTip",
                    DismissDelay = 30000,
                    Target = string.Format("={{{0}.getView().mainBody}}",grid.ClientID),
                    Delegate = ".x-grid3-cell",
                    Tag = grid.ClientID,
                    TrackMouse = true,
                    Listeners =
                    {
                        Show =
                        {
                            Fn = function
                        }
                    }
                };
                // Adding the grid ID as a suffix gives each grid its own tooltip ID, for example
                // "RowTip_grdItens", so several grids on one page do not share an ID.
                rowTip.ID = rowTip.ID + "_" + grid.ID;
                page.Controls.Add(rowTip);
            }
        }

        public static string GetWindowConsulta(Page page, string title, string webForm, int width, int height, string inputSearchResult, string inputSearchResultDescription)
        {
            string url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority +
                         page.ResolveUrl(webForm);
            // Same argument layout as GetWindowConsultaMaximized, but calls showWindowConsulta.
            // inputSearchResult is again written unquoted as a script expression.
            return string.Format("showWindowConsulta('{0}', '{1}', {2}, {3}, {4});", title, url, width, height, inputSearchResult);
        }

        public static string GetWindowConsulta(Page page, string title, string webForm, string inputSearchResult, string inputSearchResultDescription, string pageId, string where, string preFilters, int width, int height,
                                        bool isSearchOnly, bool isMoveNextFocusOnCloseWindow, string uniqueKeyExpression, string btnAfterSearchClienteID, bool isMaximized = false, string extraQueryString = null)
        {
            // webForm must not already carry a query string, since "?" is appended here.
            // uniqueKeyExpression and btnAfterSearchClienteID are passed through
            // EncryptUtils.Encrypt, the input ids are inserted as given, and the boolean is
            // written "True"/"False". extraQueryString is appended verbatim, so it has to start
            // with "&" to form its own parameter; null adds nothing.
            webForm += string.Format("?TipoJanela=Consulta&InputSearchResult={0}&InputSearchResultDescription={1}&IsMoveNextFocusOnCloseWindow={2}&InputUniqueKeyExpression={3}&btnAfterSearchClienteID={4}{5}",
                                        inputSearchResult,
                                        inputSearchResultDescription,
                                        Convert.ToString(isMoveNextFocusOnCloseWindow),
                                        EncryptUtils.Encrypt(uniqueKeyExpression),
                                        EncryptUtils.Encrypt(btnAfterSearchClienteID),
                                        extraQueryString);
            // Each optional parameter is added only when non-empty. where is encrypted, preFilters
            // is percent-encoded with Uri.EscapeDataString, and pageId is inserted as given.
            if (!string.IsNullOrEmpty(pageId)) webForm += "&PageId=" + pageId;
            if (!string.IsNullOrEmpty(where)) webForm += "&Where=" + EncryptUtils.Encrypt(where);
            if (!string.IsNullOrEmpty(preFilters)) webForm += "&PreFilters=" + Uri.EscapeDataString(preFilters);
            
            webForm += "&IsSearchOnly=" + Convert.ToString(isSearchOnly);
            // The maximized window is used when the current page's own query string has an
            // IsInPanel key (any value, even empty) or when isMaximized is true.
            if ((page.Request.QueryString["IsInPanel"] != null) || isMaximized)
            {
                return GetWindowConsultaMaximized(page, title, webForm, width, height, inputSearchResult, inputSearchResultDescription);
            }
            else
            {
                return GetWindowConsulta(page, title, webForm, width, height, inputSearchResult, inputSearchResultDescription);
            }
        }

        public static void ShowWindowConsulta(Page page, string title, string webForm, string inputSearchResult, string inputSearchResultDescription, string pageId, string where, string preFilters, int width, int height,
                                        bool isSearchOnly, bool isMoveNextFocusOnCloseWindow, string uniqueKeyExpression, string btnAfterSearchClienteID, bool isMaximized = false, string extraQueryString = null)
        {
            // Queues the script built by the long GetWindowConsulta overload, so the same
            // query-string and maximizing rules apply.
            Call(GetWindowConsulta(page, title, webForm, inputSearchResult, inputSearchResultDescription, pageId, where, preFilters, width, height, isSearchOnly, isMoveNextFocusOnCloseWindow, uniqueKeyExpression, btnAfterSearchClienteID, isMaximized, extraQueryString));
        }

        #region Select functions

        public static Parameter GetKeyExtraParameter()
        {
            // In Raw mode the value "e.getKey()" is emitted as a script expression and evaluated
            // on the client, so the server receives the pressed key's code under the name "key",
            // not the literal text.
            return new Parameter { Name = "key", Value = "e.getKey()", Mode = ParameterMode.Raw };
        }

        /// <summary>
        /// Matching uses GetType() ==, so only the exact types PTextBox, PTextArea,
        /// PEntitySearchField and PDateBox are handled. Subclasses fall through to the branch that
        /// recurses into children. A matched field is never descended into. Only fields marked
        /// Obrigatorio or Principal receive the separator, so a required-field marker can be set
        /// without touching the other fields.
        /// </summary>
        public static void SetLabelSeparatorDoTextBox(this Control container, string value)
        {
            if (container != null)
            {
                foreach (Control control in container.Controls)
                {
                    if (control.GetType() == typeof(PTextBox))
                    {
                        PTextBox textBox = (PTextBox)control;

                        if (textBox.ControleDeDado == DataControl.Obrigatorio ||
                            textBox.ControleDeDado == DataControl.Principal)
                        {
                            textBox.LabelSeparator = value;
                        }
                    }
                    else if (control.GetType() == typeof(PTextArea))
                    {
                        PTextArea textArea = (PTextArea)control;

                        if (textArea.ControleDeDado == DataControl.Obrigatorio ||
                            textArea.ControleDeDado == DataControl.Principal)
                        {
                            textArea.LabelSeparator = value;
                        }
                    }
                    else if (control.GetType() == typeof(PEntitySearchField))
                    {
                        PEntitySearchField triggerField = (PEntitySearchField)control;

                        if (triggerField.ControleDeDado == DataControl.Obrigatorio ||
                            triggerField.ControleDeDado == DataControl.Principal)
                        {
                            triggerField.LabelSeparator = value;
                        }
                    }
                    else if (control.GetType() == typeof(PDateBox))
                    {
                        PDateBox dateBox = (PDateBox)control;

                        if (dateBox.ControleDeDado == DataControl.Obrigatorio ||
                            dateBox.ControleDeDado == DataControl.Principal)
                        {
                            dateBox.LabelSeparator = value;
                        }
                    }
                    else if (control.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        SetLabelSeparatorDoTextBox(control, value);
                    }
                }
            }
        }

        /// <summary>
        /// Only sets Disabled = true on fields marked Inativo or Alternancia, and never re-enables
        /// anything. Unlike SetLabelSeparatorDoTextBox it also handles PTriggerField. Other
        /// controls with children are searched recursively.
        /// </summary>
        public static void SetCamposInativosNoContainer(this Control container)
        {
            if (container != null)
            {
                foreach (Control campo in container.Controls)
                {
                    if (campo.GetType() == typeof(PTextBox))
                    {
                        PTextBox textBox = (PTextBox)campo;

                        if (textBox.ControleDeDado == DataControl.Inativo ||
                            textBox.ControleDeDado == DataControl.Alternancia)
                        {
                            textBox.Disabled = true;
                        }
                    }
                    else if (campo.GetType() == typeof(PTextArea))
                    {
                        PTextArea textArea = (PTextArea)campo;

                        if (textArea.ControleDeDado == DataControl.Inativo ||
                            textArea.ControleDeDado == DataControl.Alternancia)
                        {
                            textArea.Disabled = true;
                        }
                    }
                    else if (campo.GetType() == typeof(PEntitySearchField))
                    {
                        PEntitySearchField triggerField = (PEntitySearchField)campo;

                        if (triggerField.ControleDeDado == DataControl.Inativo ||
                            triggerField.ControleDeDado == DataControl.Alternancia)
                        {
                            triggerField.Disabled = true;
                        }
                    }
                    else if (campo.GetType() == typeof(PTriggerField))
                    {
                        PTriggerField triggerField = (PTriggerField)campo;

                        if (triggerField.ControleDeDado == DataControl.Inativo ||
                            triggerField.ControleDeDado == DataControl.Alternancia)
                        {
                            triggerField.Disabled = true;
                        }
                    }
                    else if (campo.GetType() == typeof(PDateBox))
                    {
                        PDateBox dateBox = (PDateBox)campo;

                        if (dateBox.ControleDeDado == DataControl.Inativo ||
                            dateBox.ControleDeDado == DataControl.Alternancia)
                        {
                            dateBox.Disabled = true;
                        }
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        SetCamposInativosNoContainer(campo);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first in control order. The first enabled field marked Principal gets focus, with
        /// SelectText(len, len) placing a zero-length selection at the end of its text. Returning
        /// true lets every enclosing level stop its own loop at once.
        /// </summary>
        public static bool SetFocusPrincipal(this Control container)
        {
            var retorno = false;
            if (container != null)
            {
                foreach (Control control in container.Controls)
                {
                    if (control.GetType() == typeof(PTextBox))
                    {
                        var textBox = (PTextBox)control;

                        if (textBox.ControleDeDado == DataControl.Principal && !textBox.Disabled)
                        {
                            textBox.Focus();
                            textBox.SelectText(textBox.Text.Length, textBox.Text.Length);
                            retorno = true;
                            break;
                        }
                    }
                    else if (control.GetType() == typeof(PTextArea))
                    {
                        var textArea = (PTextArea)control;

                        if (textArea.ControleDeDado == DataControl.Principal && !textArea.Disabled)
                        {
                            textArea.Focus();
                            textArea.SelectText(textArea.Text.Length, textArea.Text.Length);
                            retorno = true;
                            break;
                        }
                    }
                    else if (control.GetType() == typeof(PEntitySearchField))
                    {
                        var triggerField = (PEntitySearchField)control;

                        if (triggerField.ControleDeDado == DataControl.Principal && !triggerField.Disabled)
                        {
                            triggerField.Focus();
                            triggerField.SelectText(triggerField.Text.Length, triggerField.Text.Length);
                            retorno = true;
                            break;
                        }
                    }
                    else if (control.GetType() == typeof(PDateBox))
                    {
                        var dateBox = (PDateBox)control;

                        if (dateBox.ControleDeDado == DataControl.Principal && !dateBox.Disabled)
                        {
                            dateBox.Focus();
                            dateBox.SelectText(dateBox.Text.Length, dateBox.Text.Length);
                            retorno = true;
                            break;
                        }
                    }
                    else if (control.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        if (retorno = SetFocusPrincipal(control))
                        {
                            // retorno is assigned inside the condition so that a hit found deep in
                            // a child container travels back up. A miss leaves it false and the
                            // loop goes on.
                            break;
                        }
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Unlike SetFocusPrincipal, ControleDeDado is ignored: the first field of the five exact
        /// types whose server-side Disabled is false gets focus, with the caret at the end. All
        /// five are cast to TextFieldBase, so each is expected to derive from it.
        /// </summary>
        public static bool SetFocusNoPrimeiroCampoAtivo(this Control container)
        {
            var retorno = false;
            if (container != null)
            {
                foreach (Control control in container.Controls)
                {
                    if (control.GetType() == typeof(PTextBox) ||
                        control.GetType() == typeof(PTextArea) ||
                        control.GetType() == typeof(PEntitySearchField) ||
                        control.GetType() == typeof(PDateBox) ||
                        control.GetType() == typeof(PTriggerField))
                    {
                        TextFieldBase textBox = (TextFieldBase)control;
                        if (!textBox.Disabled)
                        {
                            textBox.Focus();
                            textBox.SelectText(textBox.Text.Length, textBox.Text.Length);
                            retorno = true;
                            break;
                        }
                    }
                    else if (control.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        if (retorno = SetFocusNoPrimeiroCampoAtivo(control))
                        {
                            // Same upward propagation as in SetFocusPrincipal: a true result from
                            // a child container ends the loop here as well.
                            break;
                        }
                    }
                }
            }

            return retorno;
        }

        public static void LimpaTodosOsCamposNoContainer(this Control container)
        {
            if (container != null)
            {
                foreach (Control campo in container.Controls)
                {
                    // Invisible controls are skipped together with everything inside them, so
                    // fields in a hidden panel keep their values.
                    if (!campo.Visible) continue;

                    if (campo.GetType() == typeof(PEntitySearchField))
                    {
                        // Entity search fields are cleared on the client by two queued scripts:
                        // setValue('') and then clearEntity().
                        ControlUtils.Call(string.Format("{0}.setValue('');", campo.ClientID));
                        ControlUtils.Call(string.Format("{0}.clearEntity();", campo.ClientID));
                    }
                    else if (campo.GetType() == typeof(PTextBox)    ||
                             campo.GetType() == typeof(PTextArea)   ||
                             campo.GetType() == typeof(PDateBox)    ||
                             campo.GetType() == typeof(PTriggerField)||
                             campo.GetType() == typeof(PTimeBox))
                    {
                        ((TextFieldBase) campo).Clear();
                        // Fields with AllowBlank false get AllowBlank set to true, a client
                        // validate() call queued, and AllowBlank set back to false. The net
                        // AllowBlank value is unchanged, and the queued validate runs on the
                        // emptied field. TryFocus then focuses the field only if it is marked
                        // Principal.
                        var textFieldBase = (TextFieldBase)campo;
                        if (!textFieldBase.AllowBlank)
                        {
                            textFieldBase.AllowBlank = true;
                            textFieldBase.Validate();
                            textFieldBase.AllowBlank = false;
                            textFieldBase.TryFocus();
                        }
                    }
                    else if (campo.GetType() == typeof(PComboBox))
                    {
                        ((PComboBox)campo).SelectedIndex = -1;
                    }
                    else if (campo.GetType() == typeof(PCheckBox))
                    {
                        ((PCheckBox)campo).Checked = false;
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        LimpaTodosOsCamposNoContainer(campo);
                    }
                }
            }
        }

        public static void Validate(this TextFieldBase field)
        {
            // Only queues "{clientId}.validate();". Validation runs on the client when the
            // response executes; no result comes back to the server.
            Call(string.Format("{0}.validate();", field.ClientID));
        }

        public static void TryFocus(this TextFieldBase field)
        {
            // Fields that do not implement IEntityControl, and entity fields not marked Principal,
            // are left without focus.
            var entityControl = field as IEntityControl;

            if (entityControl != null && entityControl.ControleDeDado.Equals(DataControl.Principal))
            {
                field.Focus();
            }
        }

        public static void HabilitaTodosOsCamposNoContainer(this Control container, Boolean enabled)
        {
            if (container != null)
            {
                foreach (Control campo in container.Controls)
                {
                    // Fields marked Inativo or Alternancia are disabled whatever the value of
                    // enabled, and the continue skips both the type dispatch and any recursion
                    // into their children.
                    var entityControl = campo as IEntityControl;

                    if (entityControl != null)
                    {
                        if (entityControl.ControleDeDado == DataControl.Inativo ||
                            entityControl.ControleDeDado == DataControl.Alternancia)
                        {
                            ((Component) campo).Disabled = true;
                            continue;
                        }
                    }

                    // The remaining exact types get Disabled = !enabled: text-like fields,
                    // buttons, combos, checkboxes, links, file uploads, form buttons and small
                    // buttons. Any other control with children is searched recursively with the
                    // same flag.
                    if (campo.GetType() == typeof(PTextBox)           || 
                        campo.GetType() == typeof(PTextArea)          ||
                        campo.GetType() == typeof(PEntitySearchField) ||
                        campo.GetType() == typeof(PDateBox)           ||
                        campo.GetType() == typeof(PTriggerField))
                    {
                        ((TextFieldBase)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PButton))
                    {
                        ((PButton)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PComboBox))
                    {
                        ((PComboBox)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PCheckBox))
                    {
                        ((PCheckBox)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PLinkButton))
                    {
                        ((PLinkButton)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PFileUploadField))
                    {
                        ((PFileUploadField)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PFormButton))
                    {
                        ((PFormButton)campo).Disabled = !enabled;
                    }
                    else if (campo.GetType() == typeof(PSmallButton))
                    {
                        ((PSmallButton)campo).Disabled = !enabled;
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        HabilitaTodosOsCamposNoContainer(campo, enabled);
                    }
                }
            }
        }

        public static void ShowNotificationError(ValidationNotification validationNotification)
        {
            // The notification message is placed in Html as is. It is aligned bottom-left to
            // bottom-left with an x offset of 20 and a y offset taken from
            // validationNotification.Bottom, hides itself after 7000 ms with a close button, and
            // is shown when Init runs.
            var toNotify = new PErrorNotificationConfig
            {
                Html = validationNotification.Message
            };
            toNotify.ControlAlign(AnchorPoint.BottomLeft, AnchorPoint.BottomLeft, 20, validationNotification.Bottom);
            toNotify.AutoHideWithClose(7000);
            toNotify.Init();
        }

        public static void ShowNotificationError(string mensagem, TabPanel tabPanel = null, int tabIndex = 0)
        {
            // A new ValidationNotification is built from the message each time. When tabPanel is
            // given, the tab at tabIndex (0 by default) is activated before the notification is
            // shown.
            ValidationNotification validationNotification = new ValidationNotification(mensagem);
            if (tabPanel == null)
            {}else
                tabPanel.SetActiveTab(tabIndex);
            ShowNotificationError(validationNotification);
        }

        public static void ShowNotificationError(this Exception ex, TabPanel tabPanel = null, int tabIndex = 0)
        {
            // Uses only ex.Message, with the same optional tab switch as the string overload.
            ShowNotificationError(ex.Message, tabPanel, tabIndex);
        }

        public static void ShowNotification(string message, Icon icon = Icon.Information, int hideDelay = 3500)
        {
            // The title is "Informação" for every icon except Icon.Cancel, which uses "Erro".
            string title = "Informação";

            if (icon == Icon.Cancel)
            {
                title = "Erro";
            }

            // The box is 360 px wide, closable, hides after hideDelay ms (3500 by default), and
            // slides in and out from the right. The message is placed inside a padded div as HTML.
            Notification.Show(new NotificationConfig
            {
                Title = title,
                Icon = icon,
                Width = System.Web.UI.WebControls.Unit.Pixel(360),
                HideDelay = hideDelay,
                Closable = true,
                ShowFx = new SlideIn
                {
                    Anchor = AnchorPoint.Right
                },
                HideFx = new SlideOut
                {
                    Anchor = AnchorPoint.Right
                },
                Html = "<div style='padding: 5px; font-size: Large;'>" + message + "</div>"
            });
        }

        /// <summary>
        /// Walks up the tree from the given control and returns the first ancestor that is exactly
        /// PPanel and whose own parent is exactly PTabPanel or TabPanel, that is, the tab page
        /// holding the control. It returns null when the root is reached first. The test is made on
        /// the Parent of the control passed in, and callers pass field.Parent.
        /// </summary>
        private static Control RecursiveFindParentControlByType(Control control)
        {
            Control parent = null;

            if (control.Parent != null)
            {
                if (control.Parent.GetType() == typeof(PPanel) &&
                    (control.Parent.Parent.GetType() == typeof(PTabPanel) ||
                     control.Parent.Parent.GetType() == typeof(TabPanel)))
                {
                    parent = control.Parent;
                }
                else
                {
                    parent = RecursiveFindParentControlByType(control.Parent);
                }
            }

            return parent;
        }

        public static bool IsCampoObrigatorio(PTextBox field)
        {
            // Returns true when a required field fails. Before returning, it alerts and focuses
            // the field. Only fields marked Obrigatorio, Alternancia or Principal are checked; any
            // other field returns false.
            if (field.ControleDeDado == DataControl.Obrigatorio ||
                field.ControleDeDado == DataControl.Alternancia  ||
                field.ControleDeDado == DataControl.Principal)
            {
                var text = field.Text.Trim();

                if (field.TipoDeDado == DataType.CNPJ || field.TipoDeDado == DataType.TelefoneBR)
                {
                    // For CNPJ and TelefoneBR only digits are kept, so a value made only of mask
                    // punctuation becomes empty and is treated as unfilled.
                    text = text.OnlyNumericChars();
                }

                if (field.TipoDeDado == DataType.Email)
                {
                    var regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(.+)))$");
                    var match = regex.Match(text);
                    if (!match.Success)
                    {
                        string mensagem = " Campo " + field.FieldLabel + " está incompleto, ex: xxxxx@xxxx.xxx";
                        ShowMessageBox(mensagem);
                        field.Focus();
                        return true;
                    }
                }

                if (StringUtils.IsEmpty(text))
                {
                    // With no FieldLabel, the message refers to the field marked with an asterisk;
                    // otherwise it names the field.
                    string mensagem = StringUtils.IsEmpty(field.FieldLabel)
                        ? "O campo indicado com * (asterisco) requer o preenchimento."
                        : string.Format("O campo {0} requer o preenchimento.", field.FieldLabel);
                    ShowMessageBox(mensagem);
                    field.Focus();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Notification version of the required-field check. Returns true at the first failing
        /// field and stops there. The message is written into the shared validationNotification, so
        /// its other settings (such as Bottom) are kept. Branches use `is`, so subclasses are
        /// matched, and a control matching several tested types goes to the first branch in this
        /// order.
        /// </summary>
        public static bool IsCampoObrigatorioNoContainerWithNotification(this Control container, ValidationNotification validationNotification, TabPanel tabPanel = null)
        {
            if (container == null) return false;

            var retorno = false;
            foreach (Control campo in container.Controls)
            {
                if (campo is PTextBox)
                {
                    var control = campo as PTextBox;
                    if (control.ControleDeDado == DataControl.Obrigatorio ||
                        control.ControleDeDado == DataControl.Alternancia  ||
                        control.ControleDeDado == DataControl.Principal)
                    {
                        // Same trimming, digit stripping for CNPJ and TelefoneBR, and email
                        // pattern as IsCampoObrigatorio. On an email failure the method returns
                        // straight away, without switching tabs.
                        var text = control.Text.Trim();

                        if (control.TipoDeDado == DataType.CNPJ || control.TipoDeDado == DataType.TelefoneBR)
                        {
                            text = text.OnlyNumericChars();
                        }

                        if (control.TipoDeDado == DataType.Email)
                        {
                            var regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(.+)))$");
                            var match = regex.Match(text);
                            if (!match.Success)
                            {
                                validationNotification.Message = " Campo " + control.FieldLabel + " está incompleto, ex: xxxxx@xxxx.xxx";
                                ShowNotificationError(validationNotification);
                                control.Focus();
                                return true;
                            }
                        }

                        if (StringUtils.IsEmpty(text))
                        {
                            validationNotification.Message = StringUtils.IsEmpty(control.FieldLabel)
                                                             ? "O campo indicado com * (asterisco) requer o preenchimento."
                                                             : string.Format("O campo {0} requer o preenchimento.", control.FieldLabel);

                            if (tabPanel != null)
                            {
                                // When a tab panel is given, its active tab becomes the tab page
                                // that holds the failing field, found by
                                // RecursiveFindParentControlByType, so the notification points at
                                // a visible field.
                                tabPanel.ActiveTab = (PPanel)RecursiveFindParentControlByType(control.Parent);
                            }

                            ShowNotificationError(validationNotification);
                            control.Focus();
                            retorno = true;
                            break;
                        }
                    }
                }
                else if (campo is PTextArea)
                {
                    var control = campo as PTextArea;
                    if (control.ControleDeDado == DataControl.Obrigatorio ||
                        control.ControleDeDado == DataControl.Alternancia ||
                        control.ControleDeDado == DataControl.Principal)
                    {
                        // Text areas are tested with StringUtils.IsEmpty on the untrimmed text,
                        // not after Trim as in the text box branch.
                        if (StringUtils.IsEmpty(control.Text))
                        {
                            validationNotification.Message = StringUtils.IsEmpty(control.FieldLabel)
                                                             ? "O campo indicado com * (asterisco) requer o preenchimento."
                                                             : string.Format("O campo {0} requer o preenchimento.", control.FieldLabel);
                            if (tabPanel != null)
                            {
                                tabPanel.ActiveTab = (PPanel)RecursiveFindParentControlByType(control.Parent);
                            }
                            ShowNotificationError(validationNotification);
                            control.Focus();
                            retorno = true;
                            break;
                        }
                    }
                } 
                else if (campo is PTriggerField)
                {
                    var control = campo as PTriggerField;
                    if (control.ControleDeDado == DataControl.Obrigatorio ||
                        control.ControleDeDado == DataControl.Alternancia  ||
                        control.ControleDeDado == DataControl.Principal)
                    {
                        // For trigger fields only the digits count: text without any digit is
                        // treated as empty, so a mask-only value fails.
                        if (StringUtils.IsEmpty(StringUtils.OnlyNumericChars(control.Text)))
                        {
                            validationNotification.Message = StringUtils.IsEmpty(control.FieldLabel)
                                                             ? "O campo indicado com * (asterisco) requer o preenchimento."
                                                             : string.Format("O campo {0} requer o preenchimento.", control.FieldLabel);
                            if (tabPanel != null)
                            {
                                tabPanel.ActiveTab = (PPanel)RecursiveFindParentControlByType(control.Parent);
                            }
                            ShowNotificationError(validationNotification);
                            control.Focus();
                            retorno = true;
                            break;
                        }
                    }
                }
                else if (campo is PEntitySearchField)
                {
                    var control = campo as PEntitySearchField;

                    // Entity search fields whose Validate flag is false are skipped entirely,
                    // whatever their ControleDeDado.
                    if (!control.Validate)
                    {
                        continue;
                    }

                    if (control.ControleDeDado == DataControl.Obrigatorio ||
                        control.ControleDeDado == DataControl.Alternancia ||
                        control.ControleDeDado == DataControl.Principal)
                    {
                        if (StringUtils.IsEmpty(control.Text))
                        {
                            validationNotification.Message = StringUtils.IsEmpty(control.FieldLabel)
                                                             ? "O campo indicado com * (asterisco) requer o preenchimento."
                                                             : string.Format("O campo {0} requer o preenchimento.", control.FieldLabel);
                            if (tabPanel != null)
                            {
                                tabPanel.ActiveTab = (PPanel)RecursiveFindParentControlByType(control.Parent);
                            }
                            ShowNotificationError(validationNotification);
                            control.Focus();
                            retorno = true;
                            break;
                        }

                        // The key text may be filled while the description control is empty, for
                        // example when no record was found for the code. That case fails with an
                        // error that uses the ParentComponent's label.
                        if (StringUtils.IsEmpty(control.DefaultTextControl.Text))
                        {
                            validationNotification.Message = " Erro ao preencher campo " + control.ParentComponent.FieldLabel;
                            if (tabPanel != null)
                            {
                                tabPanel.ActiveTab = (PPanel)RecursiveFindParentControlByType(control.Parent);
                            }
                            ShowNotificationError(validationNotification);
                            control.Focus();
                            retorno = true;
                            break;
                        }
                    }
                }
                else if (campo is PDateBox)
                {
                    var control = campo as PDateBox;
                    if (control.ControleDeDado == DataControl.Obrigatorio ||
                        control.ControleDeDado == DataControl.Alternancia ||
                        control.ControleDeDado == DataControl.Principal)
                    {
                        // "01/01/0001 00:00:00" is the text of an unset DateTime
                        // (DateTime.MinValue), so a required date holding it counts as missing. An
                        // empty text does not match and passes.
                        if (control.Text.Trim().Equals("01/01/0001 00:00:00"))
                        {
                            validationNotification.Message = " Erro ao preencher campo " + control.FieldLabel;
                            if (tabPanel != null)
                            {
                                tabPanel.ActiveTab = (PPanel)RecursiveFindParentControlByType(control.Parent);
                            }
                            ShowNotificationError(validationNotification);
                            control.Focus();

                            retorno = true;
                            break;
                        }
                    }
                }
                else if (campo is Window)
                {
                    var control = campo as Window;
                    // Hidden windows are skipped with all their fields. Visible ones are checked
                    // recursively with the same notification and tab panel.
                    if (!control.Hidden)
                    {
                        retorno = IsCampoObrigatorioNoContainerWithNotification(control, validationNotification, tabPanel);
                        if (retorno)
                        {
                            break;
                        }
                    }
                }
                else if (campo.Controls.Count > 0)
                {
                    // Precorre os filhos dos panels antes de validar se esta validado.
                    retorno = IsCampoObrigatorioNoContainerWithNotification(campo, validationNotification, tabPanel);
                    // A failure found in a child container stops this level too, so only the first
                    // failing field in tree order is reported.
                    if (retorno)
                    {
                        break;
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Alert version of the required-field check: every failure shows the same generic message
        /// and focuses the field. Unlike the notification version, there is no tab switch, no check
        /// of the Validate flag, no email pattern and no PTriggerField branch.
        /// </summary>
        public static bool IsCampoObrigatorioNoContainer(this Control container)
        {
            var retorno = false;
            if (container != null)
            {
                var campos = container.Controls;

                foreach (Control campo in campos)
                {
                    if (campo is PTextBox)
                    {
                        var control = campo as PTextBox;
                        if (control.ControleDeDado == DataControl.Obrigatorio ||
                            control.ControleDeDado == DataControl.Alternancia  ||
                            control.ControleDeDado == DataControl.Principal)
                        {
                            // Text boxes count as empty only when their trimmed text is "". Mask
                            // characters are not stripped here.
                            if (control.Text.Trim().Equals(""))
                            {
                                control.Focus();
                                retorno = true;
                                ShowMessageBox("Os campos indicados com asteristico (*) requerem o preenchimento.");
                                break;
                            }
                        }
                    }
                    else if (campo is PTextArea)
                    {
                        var control = campo as PTextArea;
                        if (control.ControleDeDado == DataControl.Obrigatorio ||
                            control.ControleDeDado == DataControl.Alternancia ||
                            control.ControleDeDado == DataControl.Principal)
                        {
                            if (control.Text.Trim().Equals(""))
                            {
                                control.Focus();
                                retorno = true;
                                ShowMessageBox("Os campos indicados com asteristico (*) requerem o preenchimento.");
                                break;
                            }
                        }
                    }
                    else if (campo is PEntitySearchField)
                    {
                        var control = campo as PEntitySearchField;
                        if (control.ControleDeDado == DataControl.Obrigatorio ||
                            control.ControleDeDado == DataControl.Alternancia ||
                            control.ControleDeDado == DataControl.Principal)
                        {
                            if (control.Text.Trim().Equals(""))
                            {
                                control.Focus();
                                retorno = true;
                                ShowMessageBox("Os campos indicados com asteristico (*) requerem o preenchimento.");
                                break;
                            }
                            // A required entity search field also fails when its code is filled
                            // but its description control is still empty.
                            if (control.DefaultTextControl.Text.Trim().Equals(""))
                            {
                                control.Focus();
                                retorno = true;
                                ShowMessageBox("Os campos indicados com asteristico (*) requerem o preenchimento.");
                                break;
                            }
                        }
                        // Caso o campo de texto contendo o nome (text) esteja preenchido e o campo de texto (default text) esteja vazio
                        if (!control.Text.Trim().Equals("") && control.DefaultTextControl.Text.Trim().Equals(""))
                        {
                            // This check sits outside the required-field test, so even an optional
                            // entity search field fails when it holds a code but its description
                            // control is empty.
                            control.Focus();
                            retorno = true;
                            ShowMessageBox("Os campos indicados com asteristico (*) requerem o preenchimento.");
                            break;
                        }
                    }
                    else if (campo is PDateBox)
                    {
                        var control = campo as PDateBox;
                        if (control.ControleDeDado == DataControl.Obrigatorio ||
                            control.ControleDeDado == DataControl.Alternancia ||
                            control.ControleDeDado == DataControl.Principal)
                        {
                            // Same unset-date rule as in the notification version: the
                            // DateTime.MinValue text marks a missing date.
                            if (control.Text.Trim().Equals("01/01/0001 00:00:00"))
                            {
                                control.Focus();
                                retorno = true;
                                ShowMessageBox("Os campos indicados com asteristico (*) requerem o preenchimento.");
                                break;
                            }
                        }
                    }
                    else if (campo is Window)
                    {
                        var control = campo as Window;
                        if (!control.Hidden)
                        {
                            // The assignment inside the condition carries a failure found in a
                            // visible window back up and ends the outer loop.
                            if (retorno = IsCampoObrigatorioNoContainer(control))
                            {
                                break;
                            }
                        }
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        if (retorno = IsCampoObrigatorioNoContainer(campo))
                        {
                            break;
                        }
                    }
                }
            }
            return retorno;
        }

        /// <summary>
        /// Copies values from the entity into matching controls through each control's DataColumn
        /// property, using reflection. Exact-type dispatch: radio buttons are skipped, radio groups
        /// and other containers are searched recursively.
        /// </summary>
        public static void FillContainerFromEntityInstance(this Control container, IEntity entityInstance, bool isFillTriggerWithoutQuery = false)
        {
            if (container != null)
            {
                foreach (Control campo in container.Controls)
                {
                    if (campo.GetType() == typeof(PTextBox))
                    {
                        var control = campo as PTextBox;
                        // Text boxes and trigger fields are filled only when the DataColumn
                        // property is declared on exactly the entity's runtime type, so properties
                        // declared on a base class or on another entity are left alone. The other
                        // branches read the property without this test, so their DataColumn must
                        // belong to the entity's type.
                        if (control.DataColumn != null && control.DataColumn.Property.DeclaringType == entityInstance.GetType())
                        {
                            control.SetTextValue(entityInstance);
                        }
                    }
                    else if (campo.GetType() == typeof(PTextArea))
                    {
                        var control = campo as PTextArea;
                        if (control.DataColumn != null)
                        {
                            // DbTypeUtils.GetStringValue turns the property value into the control
                            // text. The same conversion is used for dates and combos below.
                            control.Text = DbTypeUtils.GetStringValue(control.DataColumn.Property.GetValue(entityInstance, null));
                        }
                    }
                    else if (campo.GetType() == typeof(PEntitySearchField))
                    {
                        var control = campo as PEntitySearchField;
                        if (control.DataColumn != null)
                        {
                            if (DbTypeUtils.IsEntityClass(control.DataColumn.Property))
                            {
                                var entity = (IEntity)control.DataColumn.Property.GetValue(entityInstance, null);

                                if (entity != null)
                                {
                                    // Every "|" is removed from the related entity's
                                    // IncrementalKey before it is shown. For example, "10|"
                                    // becomes "10".
                                    control.Text = entity.IncrementalKey.Replace("|", "");
                                    // With isFillTriggerWithoutQuery the already loaded related
                                    // entity is handed to SearchEntity. Otherwise
                                    // EfetuaConsultaOnTriggerTextBox queries it again, checking
                                    // the prerequisites found in the field's parent container, and
                                    // fills the description control.
                                    if (isFillTriggerWithoutQuery)
                                    {
                                        control.SearchEntity(entity);
                                    }
                                    else
                                    {
                                        EfetuaConsultaOnTriggerTextBox(control.Parent, control, control.DefaultTextControl);
                                    }
                                }
                            }
                            else
                            {
                                // A property that is not an entity class is shown as plain text in
                                // the search field, and no lookup is made.
                                control.Text = DbTypeUtils.GetStringValue(control.DataColumn.Property.GetValue(entityInstance, null));
                            }
                        }
                    }
                    else if (campo.GetType() == typeof(PTriggerField))
                    {
                        // Fill with string value
                        var control = campo as PTriggerField;
                        // Same declaring-type guard as for PTextBox. SetTextValue does the
                        // formatting.
                        if (control.DataColumn != null && control.DataColumn.Property.DeclaringType == entityInstance.GetType())
                        {
                            control.SetTextValue(entityInstance);
                        }
                    }
                    else if (campo.GetType() == typeof(PDateBox))
                    {
                        var control = campo as PDateBox;
                        if (control.DataColumn != null)
                        {
                            control.Text = DbTypeUtils.GetStringValue(control.DataColumn.Property.GetValue(entityInstance, null));
                        }
                    }
                    else if (campo.GetType() == typeof(PCheckBox))
                    {
                        var control = campo as PCheckBox;
                        if (control.DataColumn != null)
                        {
                            // The value is converted to Int16 and compared with 1. A bool true
                            // converts to 1, a null converts to 0, and any value other than 1,
                            // such as 2, leaves the box unchecked.
                            control.Checked = Convert.ToInt16(control.DataColumn.Property.GetValue(entityInstance, null)) == 1 ? true : false;
                        }
                    }
                    else if (campo.GetType() == typeof(PComboBox))
                    {
                        var control = campo as PComboBox;
                        if (control.DataColumn != null)
                        {
                            control.Text = DbTypeUtils.GetStringValue(control.DataColumn.Property.GetValue(entityInstance, null));
                        }
                    }
                    else if (campo.GetType() == typeof(RadioGroup))
                    {
                        var control = campo as RadioGroup;
                        // Radio groups are searched explicitly for their children; the radio
                        // buttons themselves are skipped by the next branch.
                        FillContainerFromEntityInstance(control, entityInstance, isFillTriggerWithoutQuery);
                    }
                    else if (campo.GetType() == typeof(PRadioButton))
                    {
                        continue;
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        FillContainerFromEntityInstance(campo, entityInstance, isFillTriggerWithoutQuery);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a field's text to the value stored for its TipoDeDado. Convert.ToInt32 and
        /// Convert.ToDateTime throw FormatException on empty or malformed text and use the current
        /// culture. CPF keeps letters and digits; CNPJ, card number and phone keep digits only.
        /// Senha is returned unchanged and is not passed through StrMax.
        /// </summary>
        public static object GetSqlValue(IEntityControl field)
        {
            switch (field.TipoDeDado)
            {
                case DataType.CPF:
                    return field.Text.OnlyAlphaNumericChars().StrMax(field.MaxLength);
                case DataType.String:
                    return field.Text.StrMax(field.MaxLength);
                case DataType.CNPJ:
                case DataType.NumeroCartaoCredito:
                case DataType.TelefoneBR:
                    return field.Text.OnlyNumericChars().StrMax(field.MaxLength);
                case DataType.Int:
                case DataType.Smallint:
                    return Convert.ToInt32(field.Text);
                case DataType.Decimal:
                case DataType.Currency:
                case DataType.Percent:
                    // Decimal, Currency and Percent are parsed with the pt-BR rules of
                    // ConvertibleUtils, so "1.234,56" reads as 1234.56.
                    return ConvertibleUtils.ToDecimalPTBR(field.Text);
                case DataType.Double:
                    return field.Text.StrToDouble();
                case DataType.Date:
                case DataType.DateTime:
                    return Convert.ToDateTime(field.Text);
                case DataType.Senha:
                    return field.Text;
                case DataType.UrlWebSite:
                    return field.Text.StrMax(field.MaxLength);
                default:
                    return field.Text.StrMax(field.MaxLength);
            }
        }

        /// <summary>
        /// Copies control values into the entity through each control's DataColumn property.
        /// Exact-type dispatch; hidden windows are skipped, and user controls are skipped without
        /// being descended into. An exception from a lookup or conversion stops the walk midway,
        /// with the fields visited so far already written to the entity.
        /// </summary>
        public static void SetEntityFromContainer(this Control container, IEntity entityInstance)
        {
            if (container != null)
            {
                foreach (Control campo in container.Controls)
                {
                    if (campo.GetType() == typeof(PTextBox))
                    {
                        var control = campo as PTextBox;
                        if (control.ControleDeDado != DataControl.Inativo)
                        {
                            if (control.DataColumn != null)
                            {
                                var valor = GetSqlValue(control);

                                // GetSqlValue gives the typed value, and ConvertUtils.ConvertType
                                // then converts it to the property type before reflection sets it.
                                // Inativo text boxes are not copied.
                                control.DataColumn.Property.SetValue(entityInstance, ConvertUtils.ConvertType(valor, control.DataColumn.Property.PropertyType), null);
                            }
                        }
                    }
                    else if (campo.GetType() == typeof(PTriggerField))
                    {
                        var control = campo as PTriggerField;
                        if (control.DataColumn != null)
                        {
                            var valor = GetSqlValue(control);
                            // Trigger fields skip ConvertType and the Inativo check, so the
                            // property type must accept GetSqlValue's result as is. An Int field
                            // yields an Int32, for example.
                            control.DataColumn.Property.SetValue(entityInstance, valor, null);
                        }
                    }
                    else if (campo.GetType() == typeof(PEntitySearchField))
                    {
                        var control = campo as PEntitySearchField;
                        // Disabled or Inativo search fields are never written, so the entity keeps
                        // whatever value it had for them.
                        if (!control.Disabled)
                        {
                            if (control.ControleDeDado != DataControl.Inativo)
                            {
                                if (control.DataColumn != null)
                                {
                                    if (DbTypeUtils.IsEntityClass(control.DataColumn.Property))
                                    {
                                        // An empty TextFullKey leaves valor null, which clears the
                                        // relation on the entity. A non-empty key loads the
                                        // related entity from a fresh instance of the property
                                        // type.
                                        string key = control.TextFullKey;
                                        IEntity valor = null;

                                        if (!string.IsNullOrEmpty(key))
                                        {
                                            Type type = control.DataColumn.Property.PropertyType;
                                            IEntity entity = EntityUtils.InitializeEntity<IEntity>(type.Assembly, type.FullName);

                                            // Ao utilizar o filtro, a chave primaria e o filtro pre-definidos na pagina.
                                            if (control.ExpressionList != null)
                                            {
                                                // The criteria are chosen in this order: the
                                                // control's ExpressionList; then, when
                                                // entityInstance has DefaultTextExpressions, the
                                                // related entity's own DefaultTextExpressions;
                                                // otherwise the key alone.
                                                valor = EntityUtils.GetEntityByCriteria(entity, control.ExpressionList, DetachedCriteria.NewFromKeys(entity, key));
                                            }
                                            else if (entityInstance.DefaultTextExpressions != null)
                                            {
                                                valor = EntityUtils.GetEntityByCriteria(entity, entity.DefaultTextExpressions, DetachedCriteria.NewFromKeys(entity, key));
                                            }
                                            else
                                            {
                                                valor = EntityUtils.GetEntityByCriteria(entity, DetachedCriteria.NewFromKeys(entity, key));
                                            }
                                        }
                                        control.DataColumn.Property.SetValue(entityInstance, valor, null);
                                    }
                                    else
                                    {
                                        object valor = ConvertUtils.ConvertType(control.Text, control.DataColumn.Property.PropertyType);
                                        control.DataColumn.Property.SetValue(entityInstance, valor, null);
                                    }

                                    // When the property is still null after being set while the
                                    // control has text, no record matched. The field, its
                                    // description and its dependent fields are cleared, focus goes
                                    // back to it, and an exception stops the whole copy.
                                    if (control.DataColumn.Property.GetValue(entityInstance, null) == null 
                                        && !string.IsNullOrEmpty(control.Text))
                                    {
                                        control.Clear();
                                        control.DefaultTextControl.Clear();
                                        control.ClearRequisiteFor(container);
                                        control.Focus();
                                        throw new Exception("Registro não encontrado.");
                                    }
                                }
                            }
                        }
                    }
                    else if (campo.GetType() == typeof(PTextArea))
                    {
                        var control = campo as PTextArea;
                        if (control.DataColumn != null)
                        {
                            object valor;
                            // A MaxLength of 0 or less means no cap, and the full text is stored.
                            if (control.MaxLength > 0)
                            {
                                valor = control.Text.StrMax(control.MaxLength);
                            }
                            else
                            {
                                valor = control.Text;
                            }
                            control.DataColumn.Property.SetValue(entityInstance, valor, null);
                        }
                    }
                    else if (campo.GetType() == typeof(PDateBox))
                    {
                        var control = campo as PDateBox;
                        if (control.DataColumn != null)
                        {
                            // Empty text stores null. Other text goes through Convert.ToDateTime,
                            // which uses the current culture and throws FormatException on
                            // malformed input.
                            object valor = StringUtils.IsEmpty(control.Text) ? (object)null : Convert.ToDateTime(control.Text);
                            control.DataColumn.Property.SetValue(entityInstance, valor, null);
                        }
                    }
                    else if (campo.GetType() == typeof(PCheckBox))
                    {
                        var control = campo as PCheckBox;
                        if (control.DataColumn != null)
                        {
                            // The boxed bool is set directly, so the property must accept a bool.
                            object valor = control.Checked;
                            control.DataColumn.Property.SetValue(entityInstance, valor, null);
                        }
                    }
                    else if (campo.GetType() == typeof(PComboBox))
                    {
                        var control = campo as PComboBox;
                        if (control.DataColumn != null)
                        {
                            // The selected item's Value is passed through StrMax and then
                            // converted to the property type.
                            object valor1 = control.SelectedItem.Value.StrMax(control.MaxLength);
                            object valor = ConvertUtils.ConvertType(valor1, control.DataColumn.Property.PropertyType);
                            control.DataColumn.Property.SetValue(entityInstance, valor, null);
                        }
                    }
                    else if (campo.GetType() == typeof(Window))
                    {
                        var control = campo as Window;
                        if (!control.Hidden)
                        {
                            // Only an exact Window type is handled here. Hidden windows are
                            // skipped together with their fields.
                            SetEntityFromContainer(control, entityInstance);
                        }
                    }
                    else if (campo is UserControl)
                    {
                        continue;
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        SetEntityFromContainer(campo, entityInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as SetEntityFromContainer, but values go into entityPlain.EntityPlainItems,
        /// keyed by the full access path of each control's DataExpression, instead of into entity
        /// properties. Unlike SetEntityFromContainer, user controls are descended into.
        /// </summary>
        public static void SetEntityPlainFromContainer(this Control container, EntitySerializablePlainObject entityPlain)
        {
            if (container != null)
            {
                foreach (Control campo in container.Controls)
                {
                    if (campo.GetType() == typeof(PTextBox))
                    {
                        var control = campo as PTextBox;
                        if (control.ControleDeDado != DataControl.Inativo)
                        {
                            if (control.DataColumn != null)
                            {
                                object valor = null;
                                // This mapping differs from GetSqlValue: String is also reduced to
                                // letters and digits, and CPF keeps letters and digits just like
                                // CNPJ and phone. Long is supported. Decimal, Currency and Percent
                                // are read as double via StrToDouble.
                                switch (control.TipoDeDado)
                                {
                                    case DataType.CPF:
                                    case DataType.CNPJ:
                                    case DataType.String:
                                    case DataType.NumeroCartaoCredito:
                                    case DataType.TelefoneBR:
                                        valor = control.Text.OnlyAlphaNumericChars().StrMax(control.MaxLength);
                                        break;
                                    case DataType.Int:
                                        valor = Convert.ToInt32(control.Text);
                                        break;
                                    case DataType.Long:
                                        valor = Convert.ToInt64(control.Text);
                                        break;
                                    case DataType.Decimal:
                                    case DataType.Currency:
                                    case DataType.Percent:
                                    case DataType.Double:
                                        valor = control.Text.StrToDouble();
                                        break;
                                    case DataType.Date:
                                    case DataType.DateTime:
                                        valor = Convert.ToDateTime(control.Text);
                                        break;
                                    case DataType.Senha:
                                        valor = control.Text;
                                        break;
                                    default:
                                        valor = control.Text.StrMax(control.MaxLength);
                                        break;
                                }
                                
                                entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = valor;
                            }
                        }
                    }
                    else if (campo.GetType() == typeof(PEntitySearchField))
                    {
                        var control = campo as PEntitySearchField;
                        if (!control.Disabled)
                        {
                            if (control.ControleDeDado != DataControl.Inativo)
                            {
                                object valor = control.Text;
                                if (control.DataColumn != null)
                                {
                                    if (DbTypeUtils.IsEntityClass(control.DataColumn.Property))
                                    {
                                        // Entity-class properties get the related entity from
                                        // GetEntityWithoutSearch, built from the control's state
                                        // without a database query. Other properties get the raw
                                        // text.
                                        entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Entity = 
                                            (IManagedEntity)control.GetEntityWithoutSearch(control.DataColumn.Property.PropertyType);
                                    }
                                    else
                                        entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = valor;

                                    // Same not-found rule as SetEntityFromContainer: an entity
                                    // item that is still null while the control has text clears
                                    // the field and its dependents, refocuses it, and throws.
                                    if (DbTypeUtils.IsEntityClass(control.DataColumn.Property)
                                        && entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Entity == null 
                                        && !string.IsNullOrEmpty(control.Text))
                                    {
                                        control.Clear();
                                        control.DefaultTextControl.Clear();
                                        control.ClearRequisiteFor(container);
                                        control.Focus();
                                        throw new Exception("Registro não encontrado.");
                                    }
                                }
                            }
                        }
                    }
                    else if (campo.GetType() == typeof(PTextArea))
                    {
                        var control = campo as PTextArea;
                        if (control.DataColumn != null)
                        {
                            object valor;
                            if (control.MaxLength > 0)
                            {
                                valor = control.Text.StrMax(control.MaxLength);
                            }
                            else
                            {
                                valor = control.Text;
                            }
                            entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = valor;
                        }
                    }
                    else if (campo.GetType() == typeof(PDateBox))
                    {
                        var control = campo as PDateBox;
                        if (control.DataColumn != null)
                        {
                            // Empty date text stores null; otherwise Convert.ToDateTime with the
                            // current culture.
                            entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = StringUtils.IsEmpty(control.Text) ? (object)null : Convert.ToDateTime(control.Text);
                        }
                    }
                    else if (campo.GetType() == typeof(PCheckBox))
                    {
                        var control = campo as PCheckBox;
                        if (control.DataColumn != null)
                        {
                            entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = control.Checked;
                        }
                    }
                    else if (campo.GetType() == typeof(PComboBox))
                    {
                        var control = campo as PComboBox;
                        if (control.DataColumn != null)
                        {
                            entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = control.SelectedItem.Value.StrMax(control.MaxLength);
                        }
                    }
                    else if (campo.GetType() == typeof(Window))
                    {
                        var control = campo as Window;
                        if (!control.Hidden)
                        {
                            SetEntityPlainFromContainer(control, entityPlain);
                        }
                    }
                    else if (campo.GetType() == typeof(PTriggerField))
                    {
                        var control = campo as PTriggerField;
                        if (control.DataColumn != null)
                        {
                            object valor = null;
                            // Same type mapping as the PTextBox branch, except Long is not listed
                            // and falls to the default text branch.
                            switch (control.TipoDeDado)
                            {
                                case DataType.CPF:
                                case DataType.CNPJ:
                                case DataType.String:
                                case DataType.NumeroCartaoCredito:
                                case DataType.TelefoneBR:
                                    valor = control.Text.OnlyAlphaNumericChars().StrMax(control.MaxLength);
                                    break;
                                case DataType.Int:
                                    valor = Convert.ToInt32(control.Text);
                                    break;
                                case DataType.Decimal:
                                case DataType.Currency:
                                case DataType.Percent:
                                case DataType.Double:
                                    valor = control.Text.StrToDouble();
                                    break;
                                case DataType.Date:
                                case DataType.DateTime:
                                    valor = Convert.ToDateTime(control.Text);
                                    break;
                                case DataType.Senha:
                                    valor = control.Text;
                                    break;
                                default:
                                    valor = control.Text.StrMax(control.MaxLength);
                                    break;
                            }

                            entityPlain.EntityPlainItems[ExpressionProcessor.GetFullQualifiedAccessPath(control.DataExpression)].Value = valor;
                        }
                    }
                    else if (campo is UserControl)
                    {
                        // User controls are descended into here, so fields inside them reach the
                        // plain object.
                        SetEntityPlainFromContainer(campo, entityPlain);
                    }
                    else if (campo.Controls.Count > 0)
                    {
                        // Precorre os filhos dos panels antes de validar se esta validado.
                        SetEntityPlainFromContainer(campo, entityPlain);
                    }
                }
            }
        }

        public static void EfetuaConsultaOnTriggerTextBox(Control container, PEntitySearchField entitySearchField, TextFieldBase targetTextBox)
        {
            // consulta com inputSearch vazio
            var result = entitySearchField.GetPreRequisitesIgnoreEmpty(container);
            // Gathers the prerequisites with GetPreRequisitesIgnoreEmpty and then runs the main
            // overload with empty campos, campoPesquisa and where.
            EfetuaConsultaOnTriggerTextBox(container, entitySearchField, targetTextBox, result, "", "", "");
        }

        public static void EfetuaConsultaOnTriggerTextBox(Control container, PEntitySearchField entitySearchField, TextFieldBase targetTextBox, PreRequisiteResult preRequisite)
        {
            if (preRequisite == null)
            {
                // A null preRequisite makes the overload above compute the prerequisites itself.
                EfetuaConsultaOnTriggerTextBox(container, entitySearchField, targetTextBox);
            }
            else
            {
                EfetuaConsultaOnTriggerTextBox(container, entitySearchField, targetTextBox, preRequisite, "", "", "");
            }
        }

        /// <summary>
        /// Looks up the entity picked by an entity search field and updates the field, its
        /// description box and its dependents. When the prerequisites are not satisfied, nothing is
        /// queried: the field and its description are cleared and focus moves to the prerequisite
        /// control that blocked the search.
        /// </summary>
        public static void EfetuaConsultaOnTriggerTextBox(Control container, PEntitySearchField entitySearchField, TextFieldBase targetTextBox, PreRequisiteResult preRequisite, string campos, string campoPesquisa, string where)
        {
            if (preRequisite.IsSatisfied)
            {
                var entityInstance = EntityUtils.InitializeEntity<PelnoDexEntity>(entitySearchField.EntityFullName);

                // The lookup source, in order: pre-filters present gives GetEntityWithoutSearch.
                // Otherwise, with an empty prerequisite Value, the unique keys or TextKey are
                // used. With a non-empty Value, either GetEntityWithoutSearch (when unique keys
                // exist) or a primary-key lookup on that Value is used.
                if (entitySearchField.PreFilters.Count > 0)
                {
                    entityInstance = entitySearchField.GetEntityWithoutSearch<PelnoDexEntity>();
                }
                else if (string.IsNullOrEmpty(preRequisite.Value))
                {
                    if (entitySearchField.UniqueKeyExpressionList != null)
                    {
                        var detachedCriteria = new DetachedCriteria();

                        detachedCriteria.Conjunction = Restrictions.Conjunction();

                        var disjunction = Restrictions.Disjunction();

                        foreach (var uniqueKey in entitySearchField.UniqueKeyExpressionList)
                        {
                            string uniqueKeyStr = ExpressionProcessor.GetFullQualifiedAccessPath(uniqueKey);
                            // Each unique key becomes an equality test on its column against the
                            // field text reduced to letters and digits. The tests are ORed, so
                            // keys Codigo and Cpf with text "12.3" match either column equal to
                            // "123".
                            disjunction.Add(Restrictions.Eq(ManagedEntityUtils.ParseDeclaringPath(uniqueKeyStr), ManagedEntityUtils.GetColumnAttribute(uniqueKeyStr).Name, entitySearchField.Text.OnlyAlphaNumericChars()));
                        }

                        detachedCriteria.Conjunction.Add(disjunction);

                        entityInstance = EfetuaConsultaOnTriggerTextBox_GetEntity(entityInstance, entitySearchField, null, detachedCriteria);
                    }
                    else
                    {
                        entityInstance = EfetuaConsultaOnTriggerTextBox_GetEntity(entityInstance, entitySearchField, entitySearchField.TextKey);
                    }
                }
                else
                {
                    if (entitySearchField.UniqueKeyExpressionList != null)
                    {
                        entityInstance = entitySearchField.GetEntityWithoutSearch<PelnoDexEntity>();
                    }
                    else
                    {
                        entityInstance = EfetuaConsultaOnTriggerTextBox_GetEntity(entityInstance, entitySearchField, preRequisite.Value);
                    }
                }

                // With a found entity and no target text box, nothing else happens: the dependents
                // are not cleared and OnSearchComplete is not raised.
                if (entityInstance != null)
                {
                    if (targetTextBox != null)
                    {
                        targetTextBox.Text = entityInstance.DefaultText;
                        entitySearchField.ClearRequisiteFor(container);
                        entitySearchField.OnSearchComplete(entityInstance);
                    }
                }
                else
                {
                    if (entitySearchField.UniqueKeyExpressionList != null)
                    {
                        // When no entity is found and unique keys exist, the trigger's click
                        // handler runs before everything is cleared, OnSearchNotFind is raised
                        // with null, and the target box shows "Registro não encontrado.".
                        entitySearchField.TriggerFieldConsultaClick_Event(new DirectEventArgs(null));
                    }
                    entitySearchField.ClearRequisiteFor(container);
                    entitySearchField.Clear();
                    entitySearchField.OnSearchNotFind(entityInstance);
                    if (targetTextBox != null)
                    {
                        targetTextBox.Text = "Registro não encontrado.";
                    }
                }
            }
            else
            {
                entitySearchField.Clear();
                if (entitySearchField.DefaultTextControl != null)
                {
                    entitySearchField.DefaultTextControl.Clear();
                }
                if (preRequisite.Control != null)
                {
                    preRequisite.Control.Focus();
                }
            }
        }

        /// <summary>
        /// Always queries from a fresh instance created from EntityFullName. The criteria are the
        /// given detachedCriteria, or else a key criteria built from primaryKey on the instance
        /// passed in. Expression lists are chosen in the order: field's ExpressionList, then the
        /// instance's DefaultTextExpressions, then none. The caller treats a null result as not
        /// found.
        /// </summary>
        private static PelnoDexEntity EfetuaConsultaOnTriggerTextBox_GetEntity(PelnoDexEntity entityInstance, PEntitySearchField entitySearchField, string primaryKey, DetachedCriteria detachedCriteria = null)
        {
            if (entitySearchField.ExpressionList != null)
            {
                entityInstance = EntityUtils.GetEntityByCriteria(EntityUtils.InitializeEntity<PelnoDexEntity>(entitySearchField.EntityFullName), entitySearchField.ExpressionList, detachedCriteria ?? DetachedCriteria.NewFromKeys(entityInstance, primaryKey));
            }
            else if (entityInstance.DefaultTextExpressions != null)
            {
                entityInstance = EntityUtils.GetEntityByCriteria(EntityUtils.InitializeEntity<PelnoDexEntity>(entitySearchField.EntityFullName), entityInstance.DefaultTextExpressions, detachedCriteria ?? DetachedCriteria.NewFromKeys(entityInstance, primaryKey));
            }
            else
            {
                entityInstance = EntityUtils.GetEntityByCriteria(EntityUtils.InitializeEntity<PelnoDexEntity>(entitySearchField.EntityFullName), detachedCriteria ?? DetachedCriteria.NewFromKeys(entityInstance, primaryKey));
            }
            return entityInstance;
        }

        /// <summary>
        /// Adiciona a coluna de Identificador
        /// </summary>
        /// <param name="configure">Lista de Colunas</param>
        public static void AddIdProperty(SearchConfig configure)
        {
            // The reader's record id and an extra record field both use the primary-key constant
            // as name and server mapping, so each JSON row carries its key next to the column
            // values.
            configure.JsonReader.IDProperty = Constants.PRIMARY_KEY_PROPERTY;

            RecordField idRecordField = new RecordField(Constants.PRIMARY_KEY_PROPERTY);
            idRecordField.ServerMapping = Constants.PRIMARY_KEY_PROPERTY;
            idRecordField.IsComplex = true;

            configure.JsonReader.Fields.Add(idRecordField);
        }

        /// <summary>
        /// Extra columns are marked IsExtra and get GridConfigPage.Hidden as their page default.
        /// Without a user grid configuration they are therefore never created, and with one they
        /// appear only where the saved configuration allows. When a control is given, its
        /// DataColumn is bound to the same expression.
        /// </summary>
        public static ColumnBase AddColumnExtra(this SearchConfig configure, Expression<Func<Object>> expression, ColumnMetaData columnMetaData, IEntityControl control = null)
        {
            var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

            columnMetaData.Expression = expression;
            columnMetaData.IsExtra = true;
            if (control != null)
            {
                control.SetDataColumn(expression);
            }

            return AddColumn(configure, accessPath, columnMetaData, GridConfigPage.Hidden);
        }

        /// <summary>
        /// Leaves gridConfigPage null, so AddColumn uses GridConfigPage.Show as the page default.
        /// </summary>
        public static ColumnBase AddColumn(this SearchConfig configure, Expression<Func<Object>> expression, ColumnMetaData columnMetaData, IEntityControl control = null)
        {
            var accessPath = ExpressionProcessor.GetFullQualifiedAccessPath(expression);

            columnMetaData.Expression = expression;

            if (control != null)
            {
                control.SetDataColumn(expression);
            }

            return AddColumn(configure, accessPath, columnMetaData);
        }

        /// <summary>
        /// Registers a column by access path. It applies saved widths, records the column for
        /// saving, decides visibility, fills in metadata, adds the grid column and always adds a
        /// JSON reader field. It returns null when the column is hidden, in which case no metadata
        /// or reader field is added.
        /// </summary>
        public static ColumnBase AddColumn(this SearchConfig configure, string accessPath, ColumnMetaData columnMetaData, GridConfigPage gridConfigPage = null)
        {
            var columnAttribute = ManagedEntityUtils.GetColumnAttribute(accessPath);
            var columnKey = configure.GetUniqueGridName(accessPath);

            // Verifica somente para grids custumizaveis
            UcGridPanel gridConfig;
            // Saved widths apply only to customizable grids. Locking grids use the pixel Width and
            // others use WidthPercent, and a saved value of 0 keeps the metadata width.
            // configure.GridPanel is cast to UcGridPanel whenever a user configuration exists.
            if (configure.GridConfigUsuario != null && configure.GridConfigUsuario.ContainsKey(columnKey))
            {
                gridConfig = (UcGridPanel) configure.GridPanel;
                if (!gridConfig.IsNotCostumizableGrid)
                {
                    if (gridConfig.IsLockingGridView)
                    {
                        if (configure.GridConfigUsuario[columnKey].Width > 0)
                        {
                            columnMetaData.Width = configure.GridConfigUsuario[columnKey].Width;
                        }
                    }
                    else
                    {
                        if (configure.GridConfigUsuario[columnKey].WidthPercent > 0)
                        {
                            columnMetaData.Width = configure.GridConfigUsuario[columnKey].WidthPercent;
                        }
                    }
                }
            }

            if (gridConfigPage == null)
            {
                gridConfigPage = GridConfigPage.Show;
            }

            ColumnBase column;
            if (configure.GridConfigPageToSave != null)
            {
                var header = StringUtils.IsEmpty(columnMetaData.ConfigLabel) ? columnMetaData.Header : columnMetaData.ConfigLabel;
                // Every column is recorded for saving before the visibility checks, so hidden
                // columns also appear in the saved configuration, under ConfigLabel when one is
                // set or else Header.
                configure.GridConfigPageToSave.Add(columnKey, new GridConfigPage(gridConfigPage.ConfigVisible, header));
            }
            // Valida se a coluna deve ser criada
            if (configure.GridConfigUsuario != null)
            {
                // For a customizable grid with a user configuration: a user entry decides
                // visibility, using ConfigVisibleConsulta in IsCadastroConsulta mode and
                // ConfigVisible otherwise. Without a user entry, a GridConfig entry decides. A
                // column absent from a non-empty GridConfig is dropped, and with an empty
                // GridConfig only extra columns are dropped. Non-customizable grids skip all these
                // checks.
                gridConfig = (UcGridPanel) configure.GridPanel;
                if (!gridConfig.IsNotCostumizableGrid)
                {
                    if (configure.GridConfigUsuario.ContainsKey(columnKey))
                    {
                        if (configure.IsCadastroConsulta)
                        {
                            if (configure.GridConfigUsuario[columnKey].ConfigVisibleConsulta == GridConfigVisibleEnum.Hidden)
                            {
                                return null;
                            }
                        }
                        else
                        {
                            if (configure.GridConfigUsuario[columnKey].ConfigVisible == GridConfigVisibleEnum.Hidden)
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                            if (configure.GridConfig.ContainsKey(columnKey))
                            {
                                if (configure.GridConfig[columnKey].ConfigVisible == GridConfigVisibleEnum.Hidden)
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                if (configure.GridConfig.Count > 0)
                                {
                                    return null;
                                }
                                else if (columnMetaData.IsExtra)
                                {
                                    return null;
                                }
                            }
                    }
                }   
            }
            else
            {
                // Without a user configuration only the page default counts, and Hidden drops the
                // column.
                if (gridConfigPage.ConfigVisible == GridConfigVisibleEnum.Hidden)
                {
                    return null;
                }
            }

            // An explicit Header wins; otherwise the column attribute's header is used, or "" when
            // the path has no column attribute.
            columnMetaData.Header = columnMetaData.Header ?? ((columnAttribute == null) ? "" : columnAttribute.Header);
            columnMetaData.AccessPath = accessPath;
            columnMetaData.ColumnAttribute = columnAttribute;

            configure.ColumnsMetaData.Add(accessPath, columnMetaData);
            configure.AddColumnMetaDataByName(columnMetaData);

            if (columnAttribute != null)
            {
                // A Boolean property rendered by CheckRenderer becomes a CheckColumn; everything
                // else becomes a plain Column.
                if (columnMetaData.ColumnAttribute.Property.PropertyType == typeof(Boolean) && columnMetaData.Renderer is CheckRenderer)
                {
                    column = AddCheckColumnToGrid(configure, columnMetaData);
                }
                else
                {
                    column = AddColumnToGrid(configure, accessPath, columnMetaData);
                }
            }
            else
            {
                // Se não for atributo de Propriedade do TABELA @Column
                column = AddColumnToGrid(configure, accessPath, columnMetaData);
            }

            // The reader field is added even when the column builder returns null for row-body
            // metadata, so that data still reaches the record.
            AddJsonRecord(configure, columnMetaData);
            return column;
        }

        /// <summary>
        /// Adiciona no Jason Reader de acordo com o AccessPath
        /// </summary>
        /// <param name="configure">GridConfigure</param>
        /// <param name="expression">Expressao</param>
        public static void AddJsonRecord(SearchConfig configure, Expression<Func<object>> expression)
        {
            // The expression is turned into its full access path, and the reader field is built
            // from that path by GetJsonRecord.
            var fatherProperty = GetFatherProperty(expression);
            AddJsonRecord(configure, expression, fatherProperty);
        }

        public static void AddJsonRecord(SearchConfig configure, Expression<Func<object>> expression, PropertyInfo fatherProperty)
        {
            configure.JsonReader.Fields.Add(GetJsonRecord(ExpressionProcessor.GetFullQualifiedAccessPath(expression)));
        }

        /// <summary>
        /// Adiciona no Jason Reader de acordo com o AccessPath
        /// </summary>
        /// <param name="configure">GridConfigure</param>
        /// <param name="accessPath">Expressão</param>
        public static void AddJsonRecord(SearchConfig configure, string accessPath)
        {
            // Same as the expression overload but starts from an access-path string.
            var fatherProperty = ManagedEntityUtils.GetFatherProperty(accessPath);
            AddJsonRecord(configure, accessPath, fatherProperty);
        }

        public static void AddJsonRecord(SearchConfig configure, string accessPath, PropertyInfo fatherProperty)
        {
            configure.JsonReader.Fields.Add(GetJsonRecord(accessPath));
        }

        public static void AddJsonRecord(SearchConfig configure, ColumnMetaData columnMetaData)
        {
            // The field name follows the same rule as the grid column's DataIndex in
            // AddColumnToGrid, DataIndex first and else Key, so reader field and column refer to
            // the same name.
            configure.JsonReader.Fields.Add(GetJsonRecord(columnMetaData.DataIndex ?? columnMetaData.Key));
        }

        /// <summary>
        /// The record keeps the raw path as its name, while ManagedEntityUtils.ParseServerMapping
        /// turns the path into the mapping used to read the JSON row. IsComplex is set on every
        /// field.
        /// </summary>
        public static RecordField GetJsonRecord(string serverMapping)
        {
            RecordField recordField = new RecordField(serverMapping);

            recordField.ServerMapping = ManagedEntityUtils.ParseServerMapping(serverMapping);

            recordField.IsComplex = true;

            return recordField;
        }

        /// <summary>
        /// Cria a coluna no Ext se ela for readable
        /// </summary>
        /// <param name="configure">GridConfigure</param>
        /// <param name="serverMapping">Nome da Propriedadada da Classe de Domínio</param>
        /// <param name="columnMetaData">Sobre a coluna , tipo do campo , cabeçalho.</param>
        /// <returns>coluna criada ou não</returns>
        public static ColumnBase AddColumnToGrid(SearchConfig configure, string serverMapping, ColumnMetaData columnMetaData)
        {
            // Row-body metadata produces no column and returns null. Other columns are built not
            // groupable, not editable and without a header menu.
            if (!(columnMetaData is RowBodyColumnMetaData))
            {
                ColumnBase nColumn = new Column();
                nColumn.Align = columnMetaData.Alignment;
                nColumn.Css = columnMetaData.Style;
                nColumn.Header = columnMetaData.Header;
                nColumn.Hidden = columnMetaData.Hidden;
                nColumn.Width = columnMetaData.Width;
                nColumn.Fixed = columnMetaData.Fixed;
                nColumn.Groupable = false;
                nColumn.Editable = false;
                nColumn.Sortable = columnMetaData.Sortable;
                nColumn.MenuDisabled = true;
                nColumn.Locked = columnMetaData.Locked;
                

                if (configure.UseClientSideRenderer)
                {
                    // When the metadata renderer supplies a client function, it is used as Fn;
                    // otherwise a handler falls back to rendererGetEntityField with the store,
                    // metadata and row index.
                    var renderer = columnMetaData.Renderer.ClientRendererFunction();
                    if (renderer != null)
                    {
                        nColumn.Renderer.Fn = (renderer ?? "");
                    }
                    else
                    {
                        nColumn.Renderer.Handler = @"
                            return rendererGetEntityField(store, metadata, rowIndex);
                        ";
                    }
                }
            
                if (columnMetaData.CustomConfig != null)
                {
                    nColumn.CustomConfig.AddRange(columnMetaData.CustomConfig);
                }

                configure.GridPanel.ColumnModel.Columns.Add(nColumn);

                // DataIndex is DataIndex or else Key, and ColumnID repeats it. The accessPath and,
                // when an order expression exists, orderAccessPath are passed to the client as
                // custom config.
                nColumn.DataIndex = columnMetaData.DataIndex ?? columnMetaData.Key;
                nColumn.ColumnID = nColumn.DataIndex;
                nColumn.CustomConfig.Add(new ConfigItem("accessPath", columnMetaData.AccessPath, ParameterMode.Value));
                if (columnMetaData.ExpressionOrder != null)
                {
                    nColumn.CustomConfig.Add(new ConfigItem("orderAccessPath", ExpressionProcessor.GetFullQualifiedAccessPath(columnMetaData.ExpressionOrder), ParameterMode.Value));
                }

                if (columnMetaData.AutoExpand)
                {
                    // The grid auto-expands this column. When several columns ask for it, the last
                    // one added wins.
                    configure.GridPanel.AutoExpandColumn = nColumn.ColumnID;
                }

                return nColumn;
            }
            return null;
        }

        public static ColumnBase AddCheckColumnToGrid(SearchConfig configure, ColumnMetaData columnMetaData)
        {
            if (!(columnMetaData is RowBodyColumnMetaData))
            {
                // Check columns are centered and editable. The other settings come from the
                // metadata as in AddColumnToGrid.
                CheckColumn column = new CheckColumn();
                column.Align = Alignment.Center;
                column.Css = columnMetaData.Style;
                column.Header = columnMetaData.Header;
                column.Hidden = columnMetaData.Hidden;
                column.Width = columnMetaData.Width;
                column.Fixed = columnMetaData.Fixed;
                column.Sortable = columnMetaData.Sortable;
                column.MenuDisabled = true;
                column.Editable = true;
                column.Locked = columnMetaData.Locked;

                configure.GridPanel.ColumnModel.Columns.Add(column);
                return column;
            }

            return null;
        }

        public static ColumnBase AddIntegerColumn(PGridPanel grid, string header, string name, int width, bool hidden, Alignment alignment)
        {
            // The column is bound to the given data index name and gets the number format "00000".
            var cId = new NumberColumn();
            cId.Header = header;
            cId.DataIndex = name;
            cId.Width = width;
            cId.Align = alignment;
            cId.Format = "00000";

            cId.Hidden = hidden;
            grid.ColumnModel.Columns.Add(cId);
            return cId;
        }

        public static ImageCommandColumn  AddImageCommandColumn(this PGridPanel grid, string header, string name, int width = 20, bool hidden = false, Alignment alignment = Alignment.Left)
        {
            // Image command columns are fixed-width, 20 pixels by default. Commands are added with
            // AddImageCommand.
            var cId = new ImageCommandColumn();
            cId.Header = header;
            cId.DataIndex = name;
            cId.Width = width;
            cId.Align = alignment;
            cId.Hidden = hidden;
            cId.Fixed = true;

            grid.ColumnModel.Columns.Add(cId);
            return cId;
        }

        public static ImageCommandColumn AddImageCommand(this ImageCommandColumn column, string iconCls, string name)
        {
            // Returns the column so calls can be chained, as in grid.AddImageCommandColumn("",
            // "acoes").AddImageCommand("icon-edit", "Editar").
            var icon = new ImageCommand
                           {
                               CommandName = name,
                               IconCls = iconCls
                           };
            column.Commands.Add(icon);
            return column;
        }

        /// <summary>
        /// Builds one row object from the given access paths only. A path with no registered column
        /// metadata is skipped. Each value is written under the metadata key through its renderer,
        /// and the primary key comes last. When the caller passes a builder, the text is appended
        /// to it and null is returned.
        /// </summary>
        public static string GetJsonDataStrict(this SearchConfig configure, IEntity entity, HashSet<string> accessPaths, StringBuilder strFunction = null, string idValue = null)
        {
            var oneBuilder = strFunction == null;
            strFunction = strFunction ?? new StringBuilder();

            strFunction.Append("{");
            
            foreach (string accessPath in accessPaths)
            {
               var campoValor = ManagedEntityUtils.GetPropertyValue(entity, accessPath);

                object metodo;

                // When the path equals the entity's type name, the renderer receives the whole
                // entity instead of a property value.
                if(accessPath == entity.GetType().Name)
                {
                    metodo = entity;
                }else
                {
                    metodo = campoValor;
                }

                // Metadata is found by a linear search comparing AccessPath, so the cost grows
                // with the number of columns.
                var current = configure.ColumnsMetaData.FirstOrDefault(x => x.Value.AccessPath == accessPath);

                if (current.Value == null)
                {
                    continue;
                }
                
                var renderer = current.Value.Renderer;

                string value = renderer.Encapsulate(metodo);

                strFunction.Append(string.Format("{0}:{1},", current.Key, value));

            }

            // Primaryk                
            strFunction.Append(Constants.PRIMARY_KEY_PROPERTY).Append(":").Append(new Renderer().Encapsulate(entity.PrimaryKey ?? idValue));
            // The primary key falls back to idValue when entity.PrimaryKey is null, so rows not
            // yet saved can still be addressed. The result looks like
            // {colA:...,colB:...,<key>:...}.
            strFunction.Append("}");


            return oneBuilder ? strFunction.ToString() : null;
        }

        public static string GetJsonData(this SearchConfig configure, IEntity entity, string idValue = null, HashSet<string> accessPaths = null, StringBuilder strFunction = null)
        {
            var oneBuilder = strFunction == null;
            strFunction = strFunction ?? new StringBuilder();

            strFunction.Append("{");
            
            // With server-side rendering, every registered column is rendered into the row under
            // its key.
            if (!configure.UseClientSideRenderer)
            {
                foreach (var column in configure.ColumnsMetaData)
                {
                    var property = column.Value.AccessPath;
                    var campoValor = ManagedEntityUtils.GetPropertyValue(entity, property);
                    object metodo;

                    if(property == entity.GetType().Name)
                    {
                        metodo = entity;
                    }else
                    {
                        metodo = campoValor;
                    }
                    var renderer = column.Value.Renderer;

                    string value = renderer.Encapsulate(metodo);

                    strFunction.AppendFormat("{0}:{1},", column.Key, value);
                }
            }
            else
            {
                // With client-side rendering, the entity is flattened to a dictionary of access
                // path to value, limited to accessPaths. It is written as JSON under the entity
                // constant, for example {"Cliente.Nome":"X"}, and the client renderers read fields
                // from there.
                Dictionary<String, Object> values = EntitySerializer.EntityPlainSerialize(entity, accessPaths)
                                                        .EntityPlainItems.ToDictionary(x => x.Key, y => y.Value.Value);

                String strEntityJson = JsonConvert.SerializeObject(values, new EnumCustomConverter());

                strFunction.Append(Constants.ENTITY_PROPERTY).Append(":").Append(strEntityJson).Append(",");

            }

            // Primaryk                
            strFunction.Append(Constants.PRIMARY_KEY_PROPERTY).Append(":").Append(new Renderer().Encapsulate(entity.PrimaryKey ?? idValue));
            strFunction.Append("}");


            return oneBuilder ? strFunction.ToString() : null;
        }

        /// <summary>
        /// Values go through FormaterUtils.FormatString and are wrapped in single quotes, while
        /// keys are written unquoted. The trailing comma is removed, so {a:'1',b:'x'} comes out, or
        /// {} for an empty dictionary. Unlike the other GetJsonData, the text is always returned,
        /// even when a builder is passed.
        /// </summary>
        public static string GetJsonData(Dictionary<string, object> data, StringBuilder strFunction = null)
        {
            
            strFunction = strFunction ?? new StringBuilder();

            strFunction.Append("{");
            
            foreach (var keyValue in data)
            {
                strFunction.Append(string.Format("{0}:'{1}',", keyValue.Key, FormaterUtils.FormatString(keyValue.Value)));
            }

            if (data.Count > 0) strFunction.Remove(strFunction.Length - 1, 1);
            strFunction.Append("}");


            return strFunction.ToString();
        }

        public static String AddBulkGridScript(PGridPanel gridPanel, Dictionary<string, Dictionary<string, object>> data, Int32 total = 0)
        {
            // The grid client id is quoted. The rows become a JSON array through GetBulkJsonData,
            // and total is written as a number.
            return string.Format("addBulkGrid('" + gridPanel.ClientID + "', {0}, {1});",  GetBulkJsonData(data), total);
        }

        public static string AddBulkGridScript(PGridPanel gridPanel, string jsonData, int total = 0)
        {
            return string.Format("addBulkGrid('" + gridPanel.ClientID + "', {0}, {1});", jsonData, total);
        }

        public static string UpdateBulkGridScript(PGridPanel gridPanel, string jsonData, int total = 0)
        {
            // Same argument layout as AddBulkGridScript but calls updateBulkGrid with JSON
            // supplied by the caller.
            return string.Format("updateBulkGrid('" + gridPanel.ClientID + "', {0}, {1});", jsonData, total);
        }

        /// <summary>
        /// Only the inner dictionaries are written; the outer keys are not. Every row is preceded
        /// by a comma, giving "[,{a:'1'},{a:'2'}", and removing the character at index 1 drops that
        /// first comma. An empty dictionary leaves "[" alone, so the length test is false and the
        /// result is "[]".
        /// </summary>
        public static String GetBulkJsonData(Dictionary<String, Dictionary<String, Object>> data)
        {
            var strBldgJsonData = new StringBuilder();
            strBldgJsonData.Append("[");

            foreach (var entry in data)
            {
                strBldgJsonData.Append(",");
                GetJsonData(entry.Value, strBldgJsonData);
            }

            if (strBldgJsonData.Length > 2)
            {
                strBldgJsonData.Remove(1, 1);
            }

            strBldgJsonData.Append("]");

            return strBldgJsonData.ToString();
        }

        public static string AddGridScript(PGridPanel gridPanel, Dictionary<string, object> data)
        {
            // Adds a single row object built by GetJsonData from the dictionary.
            return string.Format("addGrid('" + gridPanel.ClientID + "', {0});", GetJsonData(data));
        }

        public static string RemoveGridScript(PGridPanel gridPanel, string primaryKey)
        {
            // The primary key is quoted, so the client receives it as a string.
            return string.Format("removeGrid('" + gridPanel.ClientID + "', '{0}');", primaryKey);
        }

        #endregion

        #region ControlUtils

        /// <summary>
        /// For () =&gt; x.Cliente.Nome, this returns the PropertyInfo of Cliente. It returns null
        /// when the parent member is a field rather than a property, when there is no parent
        /// member, or when any step throws.
        /// </summary>
        public static PropertyInfo GetFatherProperty(Expression<Func<Object>> expression)
        {
            try
            {
                MemberExpression me = GetFatherExpression(expression);

                PropertyInfo property = me.Member as PropertyInfo;

                if (property != null)
                {
                    return property;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the member access that the innermost member is read from. When the object is a
        /// captured local variable, this is the compiler-generated closure field, so
        /// GetFatherProperty then yields null.
        /// </summary>
        public static MemberExpression GetFatherExpression(Expression<Func<Object>> expression)
        {
            try
            {
                MemberExpression me = GetChildExpression(expression);

                MemberExpression father = me.Expression as MemberExpression;

                return father;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Boxing a value-type property to object wraps the body in Convert, so () =&gt; x.Idade
        /// with an int Idade is unwrapped to x.Idade first. A body that is not a member access,
        /// such as a method call, fails the cast, and null is returned.
        /// </summary>
        public static MemberExpression GetChildExpression(Expression<Func<Object>> expression)
        {
            try
            {
                var body = expression.Body;
                while (body is UnaryExpression)
                {
                    var unary = (UnaryExpression)body;
                    body = unary.Operand;
                }
                var me = (MemberExpression)body;
                return me;
            }
            catch
            {
                return null;
            }
        }

        public static void DoLayout(ContainerBase container)
        {
            // Lays out the owner container (ownerCt) of the given container, not the container
            // itself.
            Call(string.Format("{0}.ownerCt.doLayout();", container.ClientID));
        }

        public static void LoadTabPage(this TabPanel tabPanel, string id, string title, string url, QueryStringArray @queryStringArray)
        {
            // The URL becomes absolute, and the QueryStringArray is appended through string
            // concatenation. The tab id gets the "idClt" prefix from AddTab.
            url = ResolveUrl(tabPanel.Page,  url);
            Call(ControlUtils.AddTab(tabPanel.ClientID, id, title, url + queryStringArray ));
        }

        public static void LoadPage(this PanelBase panel, string url, QueryStringArray queryStringArray)
        {
            // Shows the loading mask by default.
            LoadPage(panel, url, queryStringArray, true);
        }

        public static void LoadPage(this PanelBase panel, string url, QueryStringArray queryStringArray, bool showMask)
        {
            url = ResolveUrl(panel.Page, url);
            // The page is loaded into the panel as a frame, with the URL made absolute and the
            // query string appended.
            panel.LoadContent(new LoadConfig(url + queryStringArray, LoadMode.Frame, true) { ShowMask = showMask });
        }

        public static string AddTab(string tabPanelId, string id, string titulo, string url)
        {
            // The tab id gets the prefix "idClt" and the tab is always closable. For example,
            // AddTab("tabP", "5", "Clientes", "/u") gives addTab(tabP, 'idClt5', 'Clientes', '/u',
            // true);.
            return string.Format("addTab({3}, 'idClt{0}', '{1}', '{2}', true);", id, titulo, url, tabPanelId);
        }

        /// <summary>
        /// Adiciona um tab a partir da página passada como parâmetro
        /// </summary>
        /// <param name="page">Página que será usada para recuperar a URL base</param>
        /// <param name="tabPanelId">ID da aba que ira receber a aba nova</param>
        /// <param name="tabId">ID da aba</param>
        /// <param name="tabTitle">Título da aba nova</param>
        /// <param name="url">URL da aba nova</param>
        /// <param name="queryStringArray">QueryString de parâmetros da URL</param>
        public static void AddTab(this Page page, string tabPanelId, string tabId, string tabTitle, string url, QueryStringArray queryStringArray)
        {
            // Unlike the string AddTab, the tab id is used without the "idClt" prefix, and the
            // closable flag comes from FormaterUtils.FormatBoolean(true).
            url = ResolveUrl(page, url);

            var scriptCode = string.Format("'{0}', '{1}', '{2}', {3});", tabId, tabTitle, url + queryStringArray, FormaterUtils.FormatBoolean(true));
            
            scriptCode = string.Format("addTab({0}, ", tabPanelId) + scriptCode;
            
            Call(scriptCode);
        }

        public static string ConfigureScriptAddTabRelatorio(HttpRequest request, string id, string titulo, string url, string tabPanelPrincipalClientID)
        {
            string strScript = "";

            // The URL is built with ResolveUrl(string), so it depends on HttpContext.Current for
            // "~" paths. It must already contain "?", because MenuId, TabId and PageId are added
            // with "&". The title is JavaScript-encoded and suffixed with "[id]", and PageId is
            // always 0.
            url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(url);
            strScript += string.Format("addTabById('{3}', 'idClt{0}', '{1} [{0}]', '{2}&MenuId={0}&TabId={3}&PageId={4}', true);", id, HttpUtility.JavaScriptStringEncode(titulo.Trim()), url, tabPanelPrincipalClientID, 0);
            return strScript;
        }

        public static string ConfigureScriptAddTabRelatorioPrincipalPost(HttpRequest request, string id, string titulo, string url, string tabPanelPrincipalClientID, string param)
        {
            string strScript = "";

            url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(url);
            // Same URL layout as ConfigureScriptAddTabRelatorio, but the script targets the main
            // tab panel and param is written unquoted as the sixth argument, so the client
            // receives it as a script expression.
            strScript += string.Format("addOnTabPrincipalByIdSerializedParam('idClt{0}', '{1} [{0}]', '{2}&MenuId={0}&TabId={3}&PageId={4}', true, false, {5});",
                id,
                titulo.Trim(),
                url,
                tabPanelPrincipalClientID, 0, param);
            return strScript;

        }

        public static string ConfigureScriptAddTabByIdOnTabPanelPrincipal(HttpRequest request, MenuVO menuVO, string tabPanelPrincipalClientID)
        {
            String strScript = "";

            // An empty string is returned when the menu has no page. A non-empty QueryString is
            // added after the fixed "Q=1" with a leading "&".
            if (menuVO.Page != null)
            {
                String queryString = "";
                if (!StringUtils.IsEmpty(menuVO.QueryString))
                {
                    queryString = "&" + menuVO.QueryString;
                }

                string url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(menuVO.Page.Url);
                // For menu Id 12, page Id 40, QueryString "modo=2" and panel "tabP", the URL
                // becomes "...?Q=1&modo=2&MenuId=12&TabId=tabP&PageId=40". The title is
                // DescricaoAba, or else the trimmed Descricao, JavaScript-encoded.
                strScript +=
                    string.Format(
                        "addTabById('{3}', 'idClt{0}', '{1} [{0}]', '{2}?Q=1{5}&MenuId={0}&TabId={3}&PageId={4}', true);",
                        menuVO.Id,
                        HttpUtility.JavaScriptStringEncode(string.Format("{0}", menuVO.DescricaoAba ?? menuVO.Descricao.Trim())),
                        url,
                        tabPanelPrincipalClientID,
                        menuVO.Page == null ? 0 : menuVO.Page.Id,
                        queryString);
            }

            return strScript;
        }

        public static string ConfigureScriptAddTabOnTabPanelPrincipal(HttpRequestMessage request, MenuVO menuVO)
        {
            string strScript = "";

            if (menuVO.Page != null)
            {
                // Returns only the absolute page URL, not a script. The HttpContextBase is read
                // from the "MS_HttpContext" request property, which Web API hosted on ASP.NET
                // provides. Without that property the indexer throws.
                HttpContextBase context = (HttpContextBase)request.Properties["MS_HttpContext"];
                strScript = request.RequestUri.Scheme + "://" + request.RequestUri.Authority + ResolveUrl(context, menuVO.Page.Url);
                
            }
            
            return strScript;
        }
        
        public static string ConfigureScriptAddTabOnTabPanelPrincipal(HttpRequest request, MenuVO menuVO, string tabPanelPrincipalClientID)
        {
            string strScript = "";

            if (menuVO.Page != null)
            {
                String queryString = "";
                if (!StringUtils.IsEmpty(menuVO.QueryString))
                {
                    queryString = "&" + menuVO.QueryString;
                }

                string url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(menuVO.Page.Url);
                // tabPanelPrincipalClientID appears both as the unquoted first argument and as
                // literal text in the TabId parameter. The title is DescricaoAba, or else
                // Descricao, and is trimmed either way.
                strScript += string.Format("addTab({3}, 'idClt{0}', '{1} [{0}]', '{2}?Q=1{5}&MenuId={0}&TabId={3}&PageId={4}', true);",
                    menuVO.Id,
                    (menuVO.DescricaoAba ?? menuVO.Descricao).Trim(),
                    url,
                    tabPanelPrincipalClientID,
                    menuVO.Page == null ? 0 : menuVO.Page.Id,
                    queryString);
            }

            return strScript;
        }

        public static string ConfigureScriptAddTabOnTabPanelPrincipal(HttpRequest request, MenuVO menuVO, string tabPanelPrincipalClientID, string abaId)
        {
            string strScript = "";

            if (menuVO.Page != null)
            {
                String queryString = "";
                if (!StringUtils.IsEmpty(menuVO.QueryString))
                {
                    queryString = "&" + menuVO.QueryString;
                }

                string url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(menuVO.Page.Url);
                // abaId is written unquoted as the tab id argument, so the caller must pass a
                // quoted literal or a valid script expression.
                strScript += string.Format("addTab({3}, {6}, '{1} [{0}]', '{2}?Q=1{5}&MenuId={0}&TabId={3}&PageId={4}', true);",
                    menuVO.Id,
                    (menuVO.DescricaoAba ?? menuVO.Descricao).Trim(),
                    url,
                    tabPanelPrincipalClientID,
                    menuVO.Page == null ? 0 : menuVO.Page.Id,
                    queryString,
                    abaId);
            }

            return strScript;
        }

        public static void AddTabOnTabPanelPrincipal(HttpRequest request, MenuVO menuVO)
        {
            // The query string is "&" plus the menu's QueryString when both a page and a query
            // exist, and "" otherwise.
            String queryString = "";
            if (menuVO.Page != null)
            {
                if (!StringUtils.IsEmpty(menuVO.QueryString))
                {
                    queryString = "&" + menuVO.QueryString;
                }
            }

            AddTabOnTabPanelPrincipal(request, menuVO, queryString);
        }

        public static void AddTabOnTabPanelPrincipal(HttpRequest request, MenuVO menuVO, string queryString)
        {
            string strScript = "";
            if (menuVO.Page != null)
            {
                // The panel is always top.tabPrincipal. TabId receives the literal text
                // "top.tabPrincipal.id" inside the URL string, which is not evaluated. When the
                // menu has no page, an empty script is still queued.
                queryString = queryString ?? "";
                string url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(menuVO.Page.Url);

                strScript += string.Format("addTab(top.tabPrincipal, 'idClt{0}', '{1} [{0}]', '{2}?Q=1{4}&MenuId={0}&TabId=top.tabPrincipal.id&PageId={3}', true);",
                    menuVO.Id,
                    (menuVO.DescricaoAba ?? menuVO.Descricao).Trim(),
                    url,
                    menuVO.Page == null ? 0 : menuVO.Page.Id,
                    queryString);
            }
            Call(strScript);
        }

        public static void AddTabOnTabPanelPrincipal(HttpRequest request, MenuVO menuVO, string queryString, string tabIdPrincipal)
        {
            string strScript = "";
            if (menuVO.Page != null)
            {
                queryString = queryString ?? "";
                String url = request.Url.Scheme + "://" + request.Url.Authority + ResolveUrl(menuVO.Page.Url);

                // Same as the overload above, but the caller's tabIdPrincipal text is placed in
                // the TabId parameter.
                strScript += string.Format("addTab(top.tabPrincipal, 'idClt{0}', '{1} [{0}]', '{2}?Q=1{4}&MenuId={0}&TabId={5}&PageId={3}', true);",
                    menuVO.Id,
                    (menuVO.DescricaoAba ?? menuVO.Descricao).Trim(),
                    url,
                    menuVO.Page == null ? 0 : menuVO.Page.Id,
                    queryString,
                    tabIdPrincipal);
            }
            Call(strScript);
        }

        public static string ResolveUrl(Page page, string partialUrl, string queryString = "")
        {
            // Builds the absolute URL as elsewhere in this class and appends queryString verbatim;
            // the default "" appends nothing.
            string url = page.Request.Url.Scheme + "://" + page.Request.Url.Authority + page.ResolveUrl(partialUrl);
            return string.Format(url + "{0}", queryString);
        }

        /// <summary>
        /// Metodo identico ao que existe no page.ResolveUrl(), porem a partir do contexto da requisição.
        /// </summary>
        /// <param name="context">Contexto da requisição</param>
        /// <param name="originalUrl">Url relativa a ser convertida</param>
        public static string ResolveUrl(HttpContextBase context, string originalUrl)
        {
            // Null stays null, and a URL containing "://" is returned as is. A "~" path becomes
            // ApplicationPath plus the remainder with "//" collapsed, so "/app" and
            // "~/Pages/X.aspx" give "/app/Pages/X.aspx". A "~" path with no context throws
            // ArgumentException, and other relative paths such as "X.aspx" are returned unchanged.
            if (originalUrl == null) return (string) null;
            if (originalUrl.IndexOf("://", StringComparison.Ordinal) != -1) return originalUrl;
            if (originalUrl.StartsWith("~"))
            {
                string str;
                if (context != null)
                    str = context.Request.ApplicationPath + originalUrl.Substring(1).Replace("//", "/");
                else
                    throw new ArgumentException("Invalid URL: Relative URL not allowed.");
                return str;
            }
            return originalUrl;
        }

        public static string ResolveUrl(string originalUrl)
        {
            // Same rules as the HttpContextBase overload, but reads HttpContext.Current.
            if (originalUrl == null) return (string)null;
            if (originalUrl.IndexOf("://", System.StringComparison.Ordinal) != -1) return originalUrl;
            if (originalUrl.StartsWith("~"))
            {
                string str;
                if (HttpContext.Current != null)
                    str = HttpContext.Current.Request.ApplicationPath + originalUrl.Substring(1).Replace("//", "/");
                else
                    throw new ArgumentException("Invalid URL: Relative URL not allowed.");
                return str;
            }
            return originalUrl;
        }

        /// <summary>
        /// Retorna o link relativo com base no contexto da requisição. Pois, como estamos em uma
        /// tela que não possui codebehind, o metodo original ResolveUrl() não funciona.
        /// </summary>
        /// <param name="requestMessage">Contexto da requisição</param>
        /// <param name="originalUrl">Url relativa a ser convertida</param>
        public static string GetRelativeUrl(HttpRequestMessage requestMessage, string originalUrl)
        {
            // The context check runs before the "~" test, so even URLs that come back unchanged
            // need a valid request context; otherwise an exception is thrown. "~" paths get the
            // application path of that context as prefix.
            if (originalUrl == null) return (string)null;
            if (originalUrl.IndexOf("://", StringComparison.Ordinal) != -1) return originalUrl;
            HttpContextWrapper httpContextWrapper = RequestUtils.GetContextWrapper(requestMessage);
            if (httpContextWrapper == null)
            {
                throw new Exception("O contexto da requsição é inválido.");
            }
            string str = httpContextWrapper.ApplicationInstance.Context.Request.ApplicationPath;
            if (originalUrl.StartsWith("~"))
            {
                return str + originalUrl.Substring(1).Replace("//", "/");
            }
            return originalUrl;
        }

        /// <summary>
        /// Busca Breadth First do Controle baseado no seu Id
        /// </summary>
        /// <param name="root">Controle Root passado para ser vasculhado , ex: Page</param>
        /// <param name="id">Id do controle a ser buscado</param>
        /// <returns></returns>
        public static Control FindControlIterative(this Control root, string id)
        {
            // Lista de Controles com mais Internos a Serem Visitados
            LinkedList<Control> controlsInternos = new LinkedList<Control>();
            
            //Inicia Pesquisando a Raiz
            Control current = root;

            // Breadth-first search by ClientID with a FIFO queue. The root is tested first, then
            // each child as its parent is scanned, and only children that have children of their
            // own are queued for a later scan. The shallowest match is returned, and null is
            // returned when the queue runs empty.
            while (current != null)
            {
                // Verifica se o controle corrente é o procurado
                if (current.ClientID == id)
                {
                    return current;
                }

                // Iteracao nos Filhos
                foreach (Control child in current.Controls)
                {
                    // Verifica se o controle corrente é o procurado
                    if (child.ClientID == id)
                    {
                        // Children are tested as they are scanned, so a match one level down is
                        // found before the queue reaches deeper levels.
                        return child;
                    }
                    
                    // Todos os Filhos internos são guardados para ser verificados
                    if (child.HasControls())
                    {
                        controlsInternos.AddLast(child);
                    }
                }

                // Recupera a Primeiro elemento da lista de controles interno , que preciseia ser vasculhado
                // Coloca o controle corrente para ser Iterado
                if (controlsInternos.First != null)
                {
                    // Taking from First while adding with AddLast keeps level order. Remove
                    // deletes the first node holding that control, which is the node just read.
                    current = controlsInternos.First.Value;
                    controlsInternos.Remove(current);
                }
                else
                {
                    // Esgotaram as opções e controle não foi encontrado
                    return null;
                }
            }

            return null;
        }

        #endregion
    }
}
