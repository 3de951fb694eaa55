using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.UI.Entity.Utils
{
    /// <summary>
    /// Static helpers that mostly return client-side script text for Ext.NET components; callers
    /// append or run the returned string, so nothing here runs in the browser by itself.
    /// </summary>
    public static class ExtHelper
    {
        public const string MenuActiveClass = "css-class-mobile-active-menu-principal";
        private static string GetArguments(this IEnumerable<string> args, string quote = "")
        {
            // Each argument is wrapped in the quote and followed by a comma, so two IDs "a","b"
            // with quote "'" give "'a','b'," and callers must drop the trailing comma. An empty
            // sequence yields "".
            return args.Aggregate("", (current, arg) => current + string.Format("{1}{0}{1},", arg, quote));
        }

        /// <summary>
        /// The value is turned into text first and then serialized, so quotes and backslashes are
        /// escaped and the result is always a quoted JS string literal, even for numbers.
        /// </summary>
        private static string ToJsString(object value)
        {
            return Ext.Net.JSON.Serialize(Convert.ToString(value));
        }

        public static string ClearInputs(params Field[] inputFields)
        {
            string arguments = GetArguments(inputFields.Select(e => e.ClientID), "'");
            // LeftBut(1) cuts off the trailing comma left by GetArguments.
            return string.Format("ClearInputs({0});", arguments.LeftBut(1));
        }

        public static string ClearSelections(params GridPanel[] gridPanels)
        {
            string arguments = GetArguments(gridPanels.Select(e => e.ClientID), "'");
            // LeftBut(1) cuts off the trailing comma left by GetArguments.
            return string.Format("ClearSelections({0});", arguments.LeftBut(1));
        }

        public static string SetUltimaConsultaText(GridPanel gridPanel, string text)
        {
            // The text goes through ToJsString, so any quotes in it cannot end the assignment
            // early.
            return string.Format("{0}.UltimaConsultaText = {1};", gridPanel.ClientID, ToJsString(text));
        }

        public static string ValidatePassword(Field fieldPassword, Field fieldConfirmPassword)
        {
            return string.Format("ValidatePassword('{0}', '{1}');", fieldPassword.ClientID, fieldConfirmPassword.ClientID);
        }

        public static string SetActiveItemOfCardLayout(PanelBase panel, int index)
        {
            return string.Format("SetActiveItemOfCardLayout('{0}', {1});", panel.ClientID, index);
        }

        /// <summary>
        /// Posiciona o cursor no campo.
        /// </summary>
        /// <param name="field"></param>
        public static string SetFocus(this Field field)
        {
            return string.Format("SetFocus('{0}');", field.ClientID);
        }

        public static string SetFocus(this Field field, int timeMs)
        {
            // Wrapping in SetTimeout lets the focus run after the component has finished rendering
            // or changing.
            return SetTimeout(SetFocus(field), timeMs);
        }

        public static string SetFocus(this ButtonBase field)
        {
            return string.Format("SetFocus('{0}');", field.ClientID);
        }

        public static string SetFocus(this ButtonBase button, int timeMs)
        {
            return SetTimeout(SetFocus(button), timeMs);
        }

        public static string SetFocusSelect(this Field field, int timeMs)
        {
            // Focus comes before select so the selection lands in the field that now has focus.
            return SetTimeout(SetFocus(field) + Select(field), timeMs);
        }

        public static string SetFocusSelect(this Field field)
        {
            return SetFocus(field) + Select(field);
        }

        /// <summary>
        /// Retira o foco do campo.
        /// </summary>
        /// <param name="field"></param>
        public static string Blur(this Component field)
        {
            return string.Format("{0}.blur();", field.ClientID);
        }

        public static string Select(this Field field)
        {
            return string.Format("{0}.el.dom.select();", field.ClientID);
        }

        /// <summary>
        /// Desabilita o componente sem a mascara de bloqueio, 
        /// evitando a sobreposição dos componentes dos filhos da tela
        /// </summary>
        /// <param name="component"></param>
        public static void DisableWithoutMask(this Component component)
        {
            // The parent class's disable is called directly with maskDisabled off, so the
            // component is disabled without drawing its own mask.
            ControlUtils.Call(component.ClientID + ".maskDisabled = false; Ext.net.MultiField.superclass.disable.call(" + component.ClientID + ");");
        }
        /// <summary>
        /// Habilita o componente sem a mascara de bloqueio, 
        /// evitando a sobreposição dos componentes dos filhos da tela
        /// </summary>
        /// <param name="component"></param>
        public static void EnableWithoutMask(this Component component)
        {
            // Mirror of DisableWithoutMask; it uses the same parent class's enable so the mask
            // state stays in step.
            ControlUtils.Call(component.ClientID + ".maskDisabled = false; Ext.net.MultiField.superclass.enable.call(" + component.ClientID + ");");
        }

        public static string BlockScreen()
        {
            return string.Format("blockScreen();");
        }

        public static string UnblockScreen()
        {
            return string.Format("unblockScreen();");
        }

        /// <summary>
        /// Chama a função de disable do componente se não estiver desabilitado.
        /// </summary>
        /// <param name="component"></param>
        public static string Disable(Component component)
        {
            // Only components that were enabled get the isDisableForRequest flag, so Enable later
            // reopens just what this call closed and leaves components that were already disabled
            // alone.
            string retorno = "if (" + component.ClientID + ".disabled !== true) { " + component.ClientID + ".disable(); " + component.ClientID + ".isDisableForRequest = true; }";
            return retorno;
        }

        /// <summary>
        /// Chama a função de enable do componente se for disabled durante o request.
        /// </summary>
        /// <param name="component"></param>
        public static string Enable(Component component)
        {
            // Pairs with Disable: it enables only when the flag is set and then clears the flag,
            // so calling it twice does no harm.
            return string.Format("if ({0}.isDisableForRequest) {{ {0}.enable(); {0}.isDisableForRequest = false; }}", component.ClientID);
        }

        /// <summary>
        /// Limpa a seleção de um grid.
        /// </summary>
        /// <param name="selectionModel"></param>
        public static string ClearSelections(RowSelectionModel selectionModel)
        {
            return string.Format("{0}.clearSelections();", selectionModel.ClientID);
        }

        public static string ClearSelections(string gridId)
        {
            return string.Format("{0}.selModel.clearSelections();", gridId);
        }

        /// <summary>
        /// Seleciona todos os registros de um grid.
        /// </summary>
        /// <param name="selectionModel"></param>
        public static string SelectAll(RowSelectionModel selectionModel)
        {
            return string.Format("{0}.selectAll();", selectionModel.ClientID);
        }

        /// <summary>
        /// Seleciona a linha de um grid pelo id.
        /// </summary>
        /// <param name="selectionModel"></param>
        public static string SelectById(RowSelectionModel selectionModel, string id)
        {
            // A single id is quoted as a JS string, while the overload below sends a JSON array.
            return string.Format("{0}.selectById({1});", selectionModel.ClientID, ToJsString(id));
        }

        /// <summary>
        /// Seleciona a linha de um grid pelo array de ids.
        /// </summary>
        /// <param name="selectionModel"></param>
        public static string SelectById(RowSelectionModel selectionModel, IEnumerable<string> array)
        {
            return string.Format("{0}.selectById({1});", selectionModel.ClientID, Ext.Net.JSON.Serialize(array));
        }

        /// <summary>
        /// Desabilita a navegação pelas linhas do grid.
        /// </summary>
        /// <param name="selectionModel"></param>
        public static string DisableNavigation(RowSelectionModel selectionModel)
        {
            return string.Format("{0}.rowNav.disable();", selectionModel.ClientID);
        }

        /// <summary>
        /// Atualiza um Node de uma Tree pelo caminho
        /// </summary>
        /// <param name="treePanel"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string AtualizaNodeText(TreePanel treePanel, string json)
        {
            // The json goes through ToJsString, so quotes in it cannot end the string early.
            return string.Format("atualizaNodeText({0}, {1});", treePanel.ClientID, ToJsString(json));
        }

        /// <summary>
        /// Atualiza um Node de uma Tree pelo caminho mobile
        /// </summary>
        /// <param name="treePanel"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string AtualizaNodeTextMobile(TreePanel treePanel, string json)
        {
            return string.Format("atualizaNodeTextMobile({0}, {1});", treePanel.ClientID, ToJsString(json));
        }

        public static string NotificacaoAlerta(Button button)
        {
            return string.Format("notificacaoAlerta({0});", button.ClientID);
        }

        public static string Show(this Component window)
        {
            return string.Format("{0}.show();", window.ClientID);
        }

        public static string Hide(this Component window)
        {
            return string.Format("{0}.hide();", window.ClientID);
        }

        public static string ScrollMessages(string classePanel, Ext.Net.Button btnIsertTop)
        {
            // Indices 3 and 4 stand for '{' and '}', because literal braces in a format string
            // would need doubling. Scrolling to the top clicks the button, and the script then
            // scrolls to the bottom straight away.
            return string.Format("$('.{0}').on('scroll', function(){3} if($('.{0}').scrollTop() == 0) {3} $('#{1}').click();{4}{4} );{2}", classePanel, btnIsertTop.ClientID, ScrollToBotton(classePanel), '{', '}');
        }

        public static string ScrollToBotton(string classePanel)
        {
            // The scroll target is the window height plus 1000 px, which only needs to pass the
            // content height; the animation takes 500 ms.
            return string.Format(" $('.{0}').animate({{ scrollTop: $(window).height() + 1000}}, 500);", classePanel);
        }

        public static string FireClick(PButton button)
        {
            return string.Format("{0}.fireEvent('click');", button.ClientID);
        }

        public static string GridIfHasSelectionElse(string gridId, string ifCode, string elseCode = "")
        {
            string retorno = string.Format("if({0}.selModel.getSelections().length > 0) {{ {1} }}", gridId, ifCode);
            // The else branch is only added when elseCode is not empty.
            if (!elseCode.IsEmpty())
            {
                retorno += string.Format(" else {{ {0} }}", elseCode);
            }
            return retorno;
        }

        public static string ReloadGrid(string gridId)
        {
            return string.Format("{0}.reload();", gridId);
        }

        public static string ReloadGrid(GridPanel grid)
        {
            return ReloadGrid(grid.ClientID);
        }

        public static string CrashCharacters(TextArea textArea)
        {
            // A key press is cancelled when the key code is 35 and the last character already in
            // the text area has code 38.
            return $@"
                    $('#{textArea.ClientID}').keypress(function(event){{
                        if(event.keyCode == 35){{
                            if({textArea.ClientID}.el.dom.value.charCodeAt({textArea.ClientID}.el.dom.value.length-1) == 38){{
                                event.preventDefault();
                            }}
                        }}
                    }});
                    ";
        }

        public static string AddToTopVariable(string variableName, string variableValue)
        {
            // Setting the value on top makes it visible to every frame of the page. The value is
            // inserted as raw JS, so strings must arrive already quoted.
            return string.Format("top.{0} = {1};", variableName, variableValue);
        }

        /// <summary>
        /// Gera o construtor JS do próprio controle,
        /// utilizado para salvar um { } em que o objeto está sem o clientnsid e instanceof
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static string ToConstructorScript(XControl control)
        {
            const string format = "new {1}({2})";
            // Index 0 (ClientNSID) is passed in but the format string never uses it.
            string result = string.Format(format, control.ClientNSID, control.InstanceOf, control.InitialConfig);
            return result;
        }

        /// <summary>
        /// Oculta o menu principal.
        /// </summary>
        /// <returns></returns>
        public static string InactiveMenu()
        {
            return "$('.css-class-mobile-menu-principal').removeClass('css-class-mobile-active-menu-principal');";
        }

        #region Gerenciamento de tela

        /// <summary>
        /// Esconde o panel especificado que tiver heigth-cancelamento-venda e show no menu de 
        /// listagem de pedidos
        /// </summary>
        /// <param name="panelId"></param>
        /// <returns></returns>
        public static string MobileHidePanel(string panelId)
        {
            // The hide/show and toggleCollapse steps hard-code the client ID of one panel, so they
            // depend on that master page nesting staying as it is.
            return $"{panelId}.hide(); {panelId}.toggleCollapse(); " +
                "ctl00_ctl00_contentGenerico_contentGenerico_pnlNorte.show(); " +
                "ctl00_ctl00_contentGenerico_contentGenerico_pnlNorte.toggleCollapse();";
        }

        /// <summary>
        /// Mostra o panel especificado que tiver heigth-cancelamento-venda e esconde o menu de 
        /// listagem de pedidos
        /// </summary>
        /// <param name="panelId"></param>
        /// <returns></returns>
        public static string MobileShowPanel(string panelId)
        {
            // Does the reverse of MobileHidePanel using the same hard-coded panel ID; the two have
            // to stay in step.
            return $"{panelId}.show(); {panelId}.toggleCollapse(); " +
                "ctl00_ctl00_contentGenerico_contentGenerico_pnlNorte.hide(); " +
                "ctl00_ctl00_contentGenerico_contentGenerico_pnlNorte.toggleCollapse();";
        }

        /// <summary>
        /// Carrega no panel o conteúdo da url informada.
        /// </summary>
        /// <param name="panelId"></param>
        /// <param name="title"></param>
        /// <param name="url"></param>
        /// <param name="btnMenu"></param>
        /// <returns></returns>
        public static string MobileAddAjaxContent(string panelId, string title, string url, string btnMenu)
        {
            // Unlike the overload below, this one does not clear the panel before loading, and
            // btnMenu is not used.
            string retorno = $@"
                {panelId}.load({{ url:{ToJsString(url)}, scripts:true, mode: 'iframe', showMask:false }});
                {panelId}.setTitle({ToJsString(title)});
            ";
            return retorno;
        }

        public static string MobileAddAjaxContent(string panelId, string title, string url)
        {
            // Clearing first stops the old iframe content from staying visible while the new URL
            // loads.
            string retorno = $@"
                {panelId}.clearContent();
                {panelId}.load({{ url:{ToJsString(url)}, scripts:true, mode: 'iframe', showMask:false }});
                {panelId}.setTitle({ToJsString(title)});
            ";
            return retorno;
        }


        /// <summary>
        /// Esconde o botão de pesquisa na tela inicial e exibe a barra de pesquisa
        /// </summary>
        /// <returns></returns>
        public static string MobileShowMenuSearch()
        {
            return "$('.css-class-mobile-search-hide').hide(); $('#css-class-mobile-search-box').show(500);";
        }

        /// <summary>
        /// Retorna o acesso do menu search, e mostra os botões da tela home
        /// </summary>
        /// <returns></returns>
        public static string MobileHideMenuSearch()
        {
            return "$('#css-class-mobile-search-box').hide(500);$('.css-class-mobile-search-hide').show(500);";
        }

        #endregion

        #region Menu Geral

        public static string HomeMenuClick(string panelID, string funcao)
        {
            // The listener is attached to the element, so funcao must already be valid JS
            // statements.
            string retorno = panelID + ".getEl().addListener('click', function(){" + funcao + "})";
            return retorno;
        }

        /// <summary>
        /// Altera a propriedade do css da row para a coluna ter uma visualização mais bonita
        /// para o usuário 
        /// </summary>
        /// <param name="panelID"></param>
        /// <returns></returns>
        public static string WidgetSetBoldLastRow(string panelID)
        {
            return $@"$('#{panelID} .x-grid3-row-last tr td').children().children().css('font-weight','bold')";
        }

        public static string PrincipalShortcut(PButton buttonF2, PButton buttonF6)
        {
            // Key code 113 is F2, which clicks its button; 117 is F6, which toggles the menu. F6
            // alone calls preventDefault so the browser's own F6 action does not run.
            string retorno = $@"
                $(window).keydown(function(e) {{
                    if (e.keyCode === 113) {{
                        window.document.querySelector('#{buttonF2.ClientID}').click();
                    }}
                    else if(e.keyCode === 117) {{
                     e.preventDefault();  
                     if ({buttonF6.ClientID}.menu.hidden === true){{
                            {buttonF6.ClientID}.showMenu();
                        }}else{{
                            {buttonF6.ClientID}.hideMenu();
                        }}
                    }}
                }});
            ";
            return retorno;
        }

        #endregion

        #region Set Value

        /// <summary>
        /// Atualiza o campo com um valor.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public static string SetValueString(Field field, object value)
        {
            // Always sends a quoted string; SetValue below sends the value as raw JS.
            return string.Format("{0}.setValue({1});", field.ClientID, ToJsString(value));
        }

        /// <summary>
        /// Atualiza o campo com um valor.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public static string SetValue(Field field, object value)
        {
            // The value is inserted unquoted, so strings must arrive already quoted or they are
            // read as JS identifiers.
            return string.Format("{0}.setValue({1});", field.ClientID, value);
        }

        public static string SetDecimalValue(Field field, object value)
        {
            return string.Format("{0}.setDecimalValue({1});", field.ClientID, value);
        }

        /// <summary>
        /// Remove todos os registros do Store de uma combobox.
        /// </summary>
        /// <param name="field"></param>
        public static string StoreRemoveAll(this Field field)
        {
            return string.Format("{0}.getStore().removeAll();", field.ClientID);
        }

        public static string StoreSetTotalLength(Store store, int total)
        {
            return string.Format("{0}.totalLength = {1};", store.ClientID, total);
        }

        /// <summary>
        /// Remove todos os dados do Store.
        /// </summary>
        /// <param name="store"></param>
        public static string StoreRemoveAll(this Store store)
        {
            return string.Format("{0}.removeAll();", store.ClientID);
        }

        /// <summary>
        /// Atualiza os totais do grid na paginação.
        /// </summary>
        /// <param name="gridPanel"></param>
        /// <returns></returns>
        public static string GridUpdatePageInfo(GridPanel gridPanel)
        {
            // The check guards pages whose grid has no second button, so updatePageInfo is only
            // called when that button exists.
            return string.Format(@"if ({0}.buttons != undefined && {0}.buttons[1] != undefined) {{
                updatePageInfo({0}.buttons[1]);
            }}", gridPanel.ClientID);
        }

        public static string ClearField(this Field field)
        {
            return string.Format("{0}.clear();", field.ClientID);
        }


        #endregion

        /// <summary>
        /// Altera um atributo de estilo do elemento do componente.
        /// </summary>
        public static void SetStyle(this Component field, string attribute, string value)
        {
            // The value sits inside single quotes without escaping.
            ControlUtils.Call(string.Format("{0}.el.dom.style.{1} = '{2}';", field.ClientID, attribute, value));
        }

        /// <summary>
        /// Chama a função que remove todas as linhas do GridSource que estão contidas no DeletingGrid
        /// </summary>
        public static string RemoveMatchingRecords(UcGridPanel gridSource, UcGridPanel deletingGrid)
        {
            // Records of the source grid that share an id with records of the deleting grid are
            // removed from the deleting grid; the source store itself is left unchanged.
            return $@"{gridSource.ClientID}.store.each(function(record, id) {{
                var deletingRecord = {deletingGrid.ClientID}.store.getById(record.id)
                if (deletingRecord != undefined) {{
                    {deletingGrid.ClientID}.getStore().remove(deletingRecord);
                }}
            }});";
        }

        /// <summary>
        /// Chama o script para limpar o content do panel.
        /// </summary>
        /// <param name="panel"></param>
        public static string ClearContent(PanelBase panel)
        {
            return string.Format("{0}.clearContent();", panel.ClientID);
        }

        /// <summary>
        /// Gera script para setTimeout(function(){{...}} em js
        /// </summary>
        /// <param name="function">...</param>
        /// <param name="timeMs">Tempo que demora até executar o ...</param>
        /// <returns>setTimeout(function() {{...}}, ...)</returns>
        public static string SetTimeout(string function, int timeMs)
        {
            // The function text is placed in the callback as it is, so it must be complete
            // statements.
            string retorno = $@"setTimeout(function() {{
                {function}
            }}, {timeMs});";

            return retorno;
        }

        /// <summary>
        /// Chama a função para simular o evento dblClick na linha atualmente selecionada
        /// </summary>
        public static string GridRowDblClick(GridPanel gridProdutos)
        {
            return string.Format("{0}.fireEvent('rowdblclick');", gridProdutos.ClientID);
        }

        /// <summary>
        /// Chama a função que seleciona o valor na combobox
        /// </summary>
        public static void CallSetValueAndFireSelect(PComboBox cmbImpressora, string caminho)
        {
            cmbImpressora.Call("setValueAndFireSelect", caminho);
            // The invalid mark is cleared because selecting a value by code would otherwise leave
            // an earlier validation error showing.
            cmbImpressora.ClearInvalid();
        }

        /// <summary>
        /// Gera script para addListener em JS
        /// </summary>
        /// <param name="windowId">Window onde será aplicado o listener</param>
        /// <param name="eventName">Evento de disparo da função</param>
        /// <param name="fn">Função de retorno</param>
        /// <returns>script para addListener</returns>
        public static string AddListener(string windowId, string eventName, string fn)
        {
            // fn is used as a format string with the event name as {0}, so any literal braces in
            // fn must be doubled or string.Format throws.
            string retorno = $@"
                {windowId}.addListener('{eventName}', function() {{
                    {string.Format(fn, eventName)}
                }});
            ";
            return retorno;
        }

        /// <summary>
        /// Faz um script para selecionar um item do combo pelo índice.
        /// </summary>
        public static string SelectByIndex(PComboBox comboBox, int index)
        {
            return $"{comboBox.ClientID}.selectByIndex({index})";
        }

        /// <summary>
        /// Envelopar o script para que ele possa ser assíncrono, utilizando await.
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static string AsyncEncapsulate(string script)
        {
            // The async IIFE lets the script use await, which ShowCustomAlert needs.
            return @"(async function() {
                " + script + @"
            })()";
        }

        public static string ShowCustomAlert(string message)
        {
            // Serializing escapes the text and gives a complete quoted JS string literal.
            message = ToJsString(message);
            // This only works inside AsyncEncapsulate because it uses await.
            return @"await showCustomAlert(" + message + ");";
        }

        /// <summary>
        /// Habilita ou desabilita um componente.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static string SetEnable(Component component, bool isEnable = true)
        {
            var consultaScript = "{0}.enable();";
            if (!isEnable)
            {
                consultaScript = "{0}.disable();";
            }
            return string.Format(consultaScript, component.ClientID);
        }

        /// <summary>
        /// Envia as linhas k que estão no gridToBeLoaded, mas não estão no gridSelected, ou seja, não foram selecionadas.
        /// </summary>
        /// <param name="gridToBeLoaded"></param>
        /// <param name="gridSelected"></param>
        /// <returns></returns>
        public static string GetGridDataSendSelectedId(UcGridPanel gridToBeLoaded, UcGridPanel gridSelected)
        {
            // Returns an arrow function, so the grid data is read when the function is called, not
            // when the script is built.
            return $@"(() => getGridDataSendSelectedId({gridToBeLoaded.ClientID}, {gridSelected.ClientID}))";
        }


        public static void SetVisible(this Component component, bool value)
        {
            // A null component gives no script and no error.
            if (component == null)
                return;

            ControlUtils.Call(component.ClientID + ".setVisible(" + FormaterUtils.FormatBoolean(value) + ");");
        }

        public static void SetSrc(this HtmlImage htmlImage, string src)
        {
            if (htmlImage == null)
                return;
            ControlUtils.Call("document.getElementById('" + htmlImage.ClientID + "').src = " + ToJsString(src));
        }
    }
}
