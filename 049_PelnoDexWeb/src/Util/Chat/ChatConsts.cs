using System;
using System.Collections.Generic;
using System.Web;
using Ext.Net;

namespace PelnoDex.Web.Util.Chat
{
    /// <summary>
    /// What the chat pages (web and mobile) share: the avatar images a user picks from (UsuarioVO.Avatar
    /// is the index), the client scripts of the member filter and of the message box's Enter key, and the
    /// HTML of one message.
    /// </summary>
    public static class ChatConsts
    {
        /// <summary>Number of avatars offered.</summary>
        public const int AVATAR_COUNT = 12;

        /// <summary>The avatar images of the web pages, by index (0 is the default avatar).</summary>
        public static readonly IDictionary<int, string> AVATAR_IMG_DICT = BuildAvatarDictionary("~/Resources/Images/Chat/Avatar/avatar{0:00}.png");

        /// <summary>The avatar images of the mobile pages (smaller ones), by the same index.</summary>
        public static readonly IDictionary<int, string> AVATAR_IMG_DICT_MOBILE = BuildAvatarDictionary("~/Resources/Images/Chat/Avatar/Mobile/avatar{0:00}.png");

        private static IDictionary<int, string> BuildAvatarDictionary(string format)
        {
            var dictionary = new Dictionary<int, string>();
            for (var i = 0; i < AVATAR_COUNT; i++)
            {
                dictionary.Add(i, (HttpRuntime.AppDomainAppVirtualPath ?? "/").TrimEnd('/') + string.Format(format, i).Substring(1));
            }
            return dictionary;
        }

        /// <summary>
        /// Script that filters the member tree by the text typed in the filter field: on each key,
        /// the nodes whose text does not contain the typed text (case-insensitive) are hidden; the
        /// group nodes stay, with their matching children.
        /// </summary>
        public static string FilterTree(Component tree, Component filterField)
        {
            return string.Format(@"
                (function () {{
                    var tree = {0}, field = {1};
                    var filtrar = function () {{
                        var texto = (field.getValue() || '').toString().toLowerCase();
                        var mostrar = function (node) {{
                            var visivel = texto === '' || (node.text || '').toString().toLowerCase().indexOf(texto) >= 0;
                            var algumFilho = false;
                            if (node.childNodes) {{
                                for (var i = 0; i < node.childNodes.length; i++) {{
                                    if (mostrar(node.childNodes[i])) algumFilho = true;
                                }}
                            }}
                            var ui = node.getUI ? node.getUI() : null;
                            if (ui && node !== tree.getRootNode()) {{
                                if (visivel || algumFilho) {{ ui.show(); }} else {{ ui.hide(); }}
                            }}
                            return visivel || algumFilho;
                        }};
                        mostrar(tree.getRootNode());
                    }};
                    field.on('keyup', filtrar);
                    field.enableKeyEvents = true;
                }})();", tree.ClientID, filterField.ClientID);
        }

        /// <summary>
        /// Script that makes Enter in the message box send the message (a click on the send
        /// button) and Shift+Enter break the line.
        /// </summary>
        public static string TextAreaEnterControl(Component textArea, Component sendButton)
        {
            return string.Format(@"
                (function () {{
                    var area = {0}, botao = {1};
                    area.enableKeyEvents = true;
                    area.on('specialkey', function (field, e) {{
                        if (e.getKey() === e.ENTER && !e.shiftKey) {{
                            e.stopEvent();
                            if (!botao.disabled) {{ botao.fireEvent('click', botao); }}
                        }}
                    }});
                }})();", textArea.ClientID, sendButton.ClientID);
        }

        /// <summary>
        /// The HTML of one message: the sender's avatar, the group member's name (group chats
        /// only), the text (already HTML-encoded by the caller, line breaks as &lt;br /&gt;) and the
        /// date and time. classMessage marks the user's own messages, flagLogIsMineEntry the side
        /// of the timestamp.
        /// </summary>
        public static string GetMessageBody(string mensagem, string data, string hora, string classMessage, string flagLogIsMineEntry, string imgAvatar, string nomeMembroGrupo)
        {
            var nome = string.IsNullOrEmpty(nomeMembroGrupo)
                ? string.Empty
                : string.Format("<div class=\"css-class-chat-log-member\">{0}</div>", nomeMembroGrupo);

            return string.Format(
                "<div class=\"classMessage css-class-chat-log-entry{0}\">" +
                "<img class=\"css-class-chat-log-avatar\" src=\"{1}\" alt=\"\" />" +
                "<div class=\"css-class-chat-log-body\">{2}<div class=\"css-class-chat-log-text\">{3}</div>" +
                "<div class=\"{4}\">{5} {6}</div></div></div>",
                classMessage, HttpUtility.HtmlAttributeEncode(imgAvatar ?? string.Empty), nome, mensagem, flagLogIsMineEntry, data, hora);
        }
    }
}
